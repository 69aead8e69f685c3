// The frame's part: loads a device file, creates the option board's services and runs one.
//   dotnet run --project example -- <device file> <service id> [arguments]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ArchitectureLayer.Services;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using RsxDtm.OB.DeviceServices;
using Stubs;

namespace Example
{
    /// <summary>
    /// What the frame holds for one drive with its option board in slot RsxOB1.
    /// </summary>
    public class Frame
    {
        public const string BoardSlot = "RsxOB1";
        private const string FunctionsManagerId = "#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string DriveModuleId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        private const string BoardModuleId = "#DEV#Drive$DEV#RsxOB1#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// The order is required: the drive brick must exist before the board brick that names it
        /// as parent, and Board must be set before the services are created, since each service's
        /// constructor receives it.
        /// </summary>
        public Frame(DeviceFile file)
        {
            File = file;
            // The functions manager is stored under the domain id plus FunctionsManagerId, and Add
            // replaces any element already held under that id.
            file.Kernel.ElementsProvider.Add(file.Kernel.DomainId + FunctionsManagerId, new FunctionsManagerBrick());
            // The drive has no slot and no parent; here it serves only as the board's
            // ParentDevice, sharing the file's kernel and protocols manager.
            IDeviceBrick drive = new DeviceBrick(file.Kernel, Module(DriveModuleId), file.ProtocolsManager, null, null);
            BoardParameters = Module(BoardModuleId);
            Board = new DeviceBrick(file.Kernel, BoardParameters, file.ProtocolsManager, BoardSlot, drive);

            // Every service of the services' assembly, created for the board, by service id.
            Services = typeof(OBServiceTools).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(SynchronousService)) && !type.IsAbstract)
                .Select(type => (SynchronousService)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { Board }, null))
                .ToDictionary(service => service.ServiceId);
        }

        public DeviceFile File { get; }

        public IDeviceBrick Board { get; }

        public ParametersManagerBrick BoardParameters { get; }

        /// <summary>
        /// Keyed by each service's own ServiceId; building it throws if two services share an id,
        /// or if a service has no constructor taking the board alone.
        /// </summary>
        public Dictionary<string, SynchronousService> Services { get; }

        private ParametersManagerBrick Module(string elementId)
        {
            // Returns null when the kernel holds nothing of that id as a ParametersManagerBrick,
            // so a missing Brick in the device file yields a brick with null parameters.
            return File.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(File.Kernel.DomainId + elementId);
        }

        /// <summary>
        /// The parameters of the board's models, in file order.
        /// </summary>
        public IEnumerable<Parameter> BoardParameterList()
        {
            // Walks depth-first, each child before its own children; groups keep their parameters
            // in a list rather than as children, so each parameter appears once.
            return BoardParameters.Descendants<Parameter>();
        }

        /// <summary>
        /// The arguments that the frame passes to a service, from the command line's words.
        /// </summary>
        public object[] Arguments(string serviceId, string[] words)
        {
            // Any other service id gets no arguments.
            switch (serviceId)
            {
                case "WriteSynchronizedParameter":
                    // Throws if no word is given, or if no board parameter has the first word as
                    // its id.
                    return new object[] { BoardParameterList().First(parameter => parameter.Id == words[0]) };
                case "CustomDataToPrint":
                    // The first word becomes a bool and the rest stay strings, e.g. "true" "x"
                    // gives { true, "x" }; a non-boolean first word throws.
                    return words.Select((word, i) => (i == 0) ? (object)bool.Parse(word) : word).ToArray();
            }
            return new object[0];
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit codes: 2 for bad usage, 1 for an unknown service id, 0 after the service has
            // run.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: <device file> <service id> [arguments]");
                return 2;
            }
            Frame frame = new Frame(DeviceFile.Load(XDocument.Load(args[0])));
            SynchronousService service;
            if (!frame.Services.TryGetValue(args[1], out service))
            {
                Console.Error.WriteLine("Unknown service id: " + args[1]);
                return 1;
            }

            foreach (object element in service.Execute(frame.Arguments(args[1], args.Skip(2).ToArray())))
            {
                Console.WriteLine(element);
            }
            Console.WriteLine("Board registers:");
            // Sorted by address, because a dictionary does not promise any order.
            foreach (KeyValuePair<ushort, ushort> register in frame.File.ProtocolsManager.Board.Registers.OrderBy(register => register.Key))
            {
                Console.WriteLine("  {0} = {1}", register.Key, register.Value);
            }
            Console.WriteLine("Board parameters:");
            // Only parameters that carry an mbAddress attribute are listed.
            foreach (IParameter parameter in frame.BoardParameterList().Where(parameter => parameter.GetAttribute("mbAddress") != null))
            {
                Console.WriteLine("  {0} @ {1} = {2}", parameter.Id, parameter.GetAttribute("mbAddress").AsString(), parameter.GetAttribute("Value").AsString());
            }
            return 0;
        }
    }
}
