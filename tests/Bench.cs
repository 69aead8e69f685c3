/*
 * Builds a test bench by parsing an XML device description into a DeviceFile and wrapping it in a
 * Frame. Its kernel, protocols manager and board registers are then reachable, so tests can set
 * attributes by path, run services by id and read board parameter values back. The embedded XML
 * holds topology and applicative-state attributes, two drive RAM parameters, five board parameters
 * with Modbus addresses and transfer groups, a working protocol, and a board with preset registers
 * and one file. Test parallelization is disabled for the assembly, and Console swaps the
 * process-wide Console.Out, so concurrent tests would mix their captured output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ArchitectureLayer.Architecture;
using Example;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ProtocolsManager.Architecture;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RsxDtm.OB.DeviceServices.Tests
{
    /// <summary>
    /// A drive with its option board, loaded from a device file and driven as the frame does.
    /// </summary>
    internal sealed class Bench
    {
        /// <summary>
        /// Paths are relative: Attribute prepends the kernel's domain id. This one holds the
        /// board's name, 'Ethernet' in the embedded XML, which tests change to pick the kind of
        /// board.
        /// </summary>
        public const string Name = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#RsxOB1_Current|PRM#RsxOB1_Identification|ATB#RsxOB1_Name";
        /// <summary>
        /// Firmware version string of the board, 'V2.1IE09' in the embedded XML.
        /// </summary>
        public const string Version = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board 1 Info.Version";
        /// <summary>
        /// Shared prefix of the applicative-state paths; it ends in '|' so the suffixes below
        /// concatenate directly.
        /// </summary>
        private const string States = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#Environment|";
        public const string Connected = States + "CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        /// <summary>
        /// Empty in the embedded XML; a connection id stored here is what a transfer can reuse.
        /// </summary>
        public const string ConnectionId = States + "CFG#States|CFG#ApplicativeStates|ATB#optionBoardConnectedID";
        public const string RefreshState = States + "CFG#States|CFG#ApplicativeStates|PRM#RefreshFunctionStatus|ATB#value";
        /// <summary>
        /// Ends in "PRM#", so callers append the parameter id and attribute, e.g. Drive +
        /// "AMOC|ATB#Value".
        /// </summary>
        public const string Drive = "#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#RAM|PRM#";
        /// <summary>
        /// Ends in "CFG#", so callers append configuration, parameter and attribute, e.g. Board +
        /// "Ethernet|PRM#C|ATB#editing".
        /// </summary>
        public const string Board = "#DEV#Drive$DEV#RsxOB1#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#";

        // A@100, B@101, C@103 and D@104 are on the board; E@105 is not.
        private static readonly string Xml = @"<Device domain='D'>
  <Brick id='#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel'><MDL id='Topology'><CFG id='System_Current'><CFG id='Drive_Current'>
    <PRM id='Drive_Identification'><ATB id='Drive_Option Board 1 Info.Version' type='String' value='V2.1IE09'/></PRM>
    <CFG id='RsxOB1_Current'><PRM id='RsxOB1_Identification'><ATB id='RsxOB1_Name' type='String' value='Ethernet'/>
      <ATB id='RsxOB1_Communication Board' type='String'><PPT id='SupportedValues' type='List' value='Ethernet;Profinet'/></ATB>
      <ATB id='RsxOB1_Applicative Board' type='String'><PPT id='SupportedValues' type='List' value='Controller'/></ATB></PRM></CFG>
  </CFG></CFG></MDL></Brick>
  <Brick id='#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel'><MDL id='Environment'>
    <CFG id='States'><CFG id='ApplicativeStates'><PRM id='ConnexionStatus'><ATB id='value' type='UInt32' value='0'/></PRM>
      <ATB id='optionBoardConnectedID' type='String'/>
      <PRM id='RefreshFunctionStatus'><ATB id='value' type='String' value='IDLE'/></PRM></CFG></CFG>
  </MDL></Brick>
  <Brick id='#DEV#Drive#DeviceModule.CD.ParameterModel'><MDL id='DeviceParameters'><CFG id='RAM'>
    <PRM id='AMOC'><ATB id='Value' type='UInt16' value='0'/></PRM><PRM id='AMOA'><ATB id='Value' type='UInt16' value='0'/></PRM>
  </CFG></MDL></Brick>
  <Brick id='#DEV#Drive$DEV#RsxOB1#DeviceModule.CD.ParameterModel'><MDL id='DeviceParameters'><CFG id='Ethernet'>"
            + string.Concat(new[] { "A100 1", "B101 2", "C103 3", "D104 4", "E105 5" }.Select(p => string.Format(
                "<PRM id='{0}'><ATB id='Value' type='UInt16' value='{2}'/><ATB id='mbAddress' type='UInt16' value='{1}'/><ATB id='editing' type='Boolean' value='false'/></PRM>",
                p[0], p.Substring(1, 3), p.Substring(5)))) + @"</CFG>
    <GRP id='ModbusSL_DownloadDevice' ref='D B A C'/><GRP id='ModbusSL_UploadDevice' ref='D B A C'/>
    <GRP id='ModbusSL_ParametersSynchro' ref='D B A C'/><GRP id='ModbusSL_WriteSynchronizedParameter' ref='A'/>
  </MDL></Brick>
  <Protocol working='" + ProtocolsManagerBrick.ModbusSerialId + @"' ip='127.0.0.1' port='502' slave='9'/>
  <Board slave='251'><Register address='100' value='11'/><Register address='101' value='48879'/>
    <Register address='103' value='13'/><Register address='104' value='14'/><File name='1.2.3.4' bytes='0102FF'/></Board>
</Device>";

        /// <summary>
        /// All other members read through Frame, so each new Bench carries its own independent
        /// state.
        /// </summary>
        public Bench(XDocument document)
        {
            Frame = new Frame(DeviceFile.Load(document));
        }

        /// <summary>
        /// The embedded XML is parsed anew on each call, so no two benches share a document.
        /// </summary>
        public Bench()
            : this(XDocument.Parse(Xml))
        {
        }

        /// <summary>
        /// The bench whose parameter A stands at a Modbus address outside 0..65535.
        /// </summary>
        public static Bench WithAnAddressOutOfRange()
        {
            // The string "type='UInt16' value='100'" occurs only once, in A's mbAddress: "A100 1"
            // splits into id at char 0, address at chars 1 to 3 and value from char 5. The result
            // is address 70000, typed UInt32.
            return new Bench(XDocument.Parse(Xml.Replace("type='UInt16' value='100'", "type='UInt32' value='70000'")));
        }

        /// <summary>
        /// The example's sample device file.
        /// </summary>
        public static Bench Sample()
        {
            // Reads device.xml from the test output directory; the print tests expect its
            // contents.
            return new Bench(XDocument.Load(Path.Combine(AppContext.BaseDirectory, "device.xml")));
        }

        public Frame Frame { get; }

        public Kernel Kernel
        {
            get { return Frame.File.Kernel; }
        }

        public ProtocolsManagerBrick Protocols
        {
            get { return Frame.File.ProtocolsManager; }
        }

        public Dictionary<ushort, ushort> Registers
        {
            // Keyed by Modbus address, e.g. 101 starts at 48879 (0xBEEF) and 105 is absent.
            get { return Protocols.Board.Registers; }
        }

        public object Run(string serviceId, params object[] arguments)
        {
            // Services are looked up by id, and only the first element of the returned array is
            // handed back.
            return Frame.Services[serviceId].Execute(arguments)[0];
        }

        public IAttribute Attribute(string path)
        {
            return ElementPath.GetExistingAttribute(Kernel.DomainId + path, Kernel);
        }

        public void Set(string path, object value)
        {
            // The bench itself is passed as the source of the change.
            Attribute(path).ChangeFrom(this, value);
        }

        public IParameter Param(string id)
        {
            // First throws InvalidOperationException when no board parameter has the id.
            return Frame.BoardParameterList().First(parameter => parameter.Id == id);
        }

        public object[] Values(params string[] ids)
        {
            // Results follow the order of ids; UInt16 values come back boxed, so tests compare
            // them with ushort objects.
            return ids.Select(id => Param(id).GetAttribute("Value").AsObject()).ToArray();
        }

        /// <summary>
        /// What the action prints on the console: the frame's progress and dialogs.
        /// </summary>
        public static string Console(Action action)
        {
            TextWriter console = System.Console.Out;
            StringWriter output = new StringWriter();
            // The redirect has to happen before the action, so everything the frame writes during
            // it is captured.
            System.Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so a failing Assert inside the action still leaves later
                // tests printing to the real console.
                System.Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
