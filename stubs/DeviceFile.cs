// Stand-in for the frame's device loading: reads a device file (XML) into the kernel's parameter
// bricks and into the protocols manager with its option board.
//
// <Device domain="…">
//   <Brick id="#SystemDeviceModule#…">            element id, after the domain id
//     <MDL id="…"> <CFG id="…"> <PRM id="…"> <ATB id="…" type="UInt16" value="3"> <PPT …/>
//     <GRP id="…" ref="PRM1 PRM2"/>                 parameters of the model, by id
//   <Protocol working="…" ip="…" port="502" slave="248"/>
//   <Board slave="251" link="up"> <Register address="3000" value="10"/> <File name="1.2.3.4" bytes="0A0B"/>
// Types are the System type names (String, Boolean, Byte, UInt16, Int32, UInt32 …), or List for
// a list of strings separated by ';'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ProtocolsManager.Architecture;

namespace Stubs
{
    public class DeviceFile
    {
        private DeviceFile(Kernel kernel, ProtocolsManagerBrick protocolsManager)
        {
            Kernel = kernel;
            ProtocolsManager = protocolsManager;
        }

        public Kernel Kernel { get; }

        public ProtocolsManagerBrick ProtocolsManager { get; }

        public static DeviceFile Load(XDocument document)
        {
            XElement device = document.Root;
            Kernel kernel = new Kernel((string)device.Attribute("domain"));
            foreach (XElement brickElement in device.Elements("Brick"))
            {
                ParametersManagerBrick brick = new ParametersManagerBrick(kernel.DomainId + (string)brickElement.Attribute("id"));
                AddChildren(brick, brickElement);
                kernel.ElementsProvider.Add(brick.Id, brick);
            }

            XElement protocol = device.Element("Protocol");
            XElement boardElement = device.Element("Board");
            OptionBoard board = new OptionBoard
            {
                SlaveAddress = (byte)(int)boardElement.Attribute("slave"),
                LinkUp = (string)boardElement.Attribute("link") != "down"
            };
            foreach (XElement register in boardElement.Elements("Register"))
            {
                board.Registers[(ushort)(int)register.Attribute("address")] = (ushort)(int)register.Attribute("value");
            }
            foreach (XElement file in boardElement.Elements("File"))
            {
                board.Files[(string)file.Attribute("name")] = Convert.FromHexString((string)file.Attribute("bytes"));
            }
            object[] userConnectionInfo = { (string)protocol.Attribute("ip"), (ushort)(int)protocol.Attribute("port"), (byte)(int)protocol.Attribute("slave") };
            return new DeviceFile(kernel, new ProtocolsManagerBrick(board, (string)protocol.Attribute("working"), userConnectionInfo));
        }

        private static void AddChildren(Element parent, XElement source)
        {
            foreach (XElement child in source.Elements().Where(e => e.Name != "GRP"))
            {
                Element element = Create(child);
                AddChildren(element, child);
                parent.Add(element);
            }
            // Groups refer to the parameters of the model, once these are all read.
            foreach (XElement group in source.Elements("GRP"))
            {
                List<Parameter> parameters = parent.Descendants<Parameter>().ToList();
                parent.Add(new Group((string)group.Attribute("id"),
                    ((string)group.Attribute("ref")).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(id => parameters.First(p => p.Id == id))));
            }
        }

        private static Element Create(XElement source)
        {
            string kind = source.Name.LocalName;
            string id = (string)source.Attribute("id");
            switch (kind)
            {
                case "MDL":
                    return new Model(id);
                case "CFG":
                    return new Configuration(id);
                case "PRM":
                    return new Parameter(id);
            }
            string type = (string)source.Attribute("type");
            string text = (string)source.Attribute("value") ?? string.Empty;
            if (type == "List")
            {
                return new ParametersManager.Valorizations.Attributes.Attribute(kind, id, text.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList());
            }
            object value = Convert.ChangeType(text, Type.GetType("System." + type), CultureInfo.InvariantCulture);
            return (value is ushort) ? new UInt16Attribute(kind, id, (ushort)value) : new ParametersManager.Valorizations.Attributes.Attribute(kind, id, value);
        }
    }
}
