/*
 * Runs each frame service through Bench.Run, as the frame would, and checks its visible effect.
 * Downloads write the group's values to board registers over the chosen working protocol, and
 * uploads and refreshes read registers back into parameters. Synchro skips edited parameters,
 * single writes touch one register, print builds tables from the sample file, and UMAS files move
 * both ways. Most tests also check that no connection is left open and that a throwing transfer
 * restores the parameters manager. Print and Row are shared with RuleTests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using ProtocolsManager.Architecture;
using Xunit;

namespace RsxDtm.OB.DeviceServices.Tests
{
    /// <summary>
    /// One test a service, through the services as the frame creates and calls them.
    /// </summary>
    public class ServiceTests
    {
        [Theory]
        [InlineData("DownloadDevice", ProtocolsManagerBrick.ModbusSerialId)]
        [InlineData("DownloadDeviceBasicMode", ProtocolsManagerBrick.ModbusTcpId)]
        public void DownloadWritesTheGroupToTheBoardOverTheWorkingProtocol(string serviceId, string protocol)
        {
            Bench bench = new Bench();
            // The working protocol is switched before the run so the service transfers over it.
            bench.Protocols.WorkingProtocol = protocol;

            Assert.Equal(true, bench.Run(serviceId));

            // The group D B A C lands at addresses 104, 101, 100 and 103 with the file values 4,
            // 2, 1 and 3.
            Assert.Equal(new ushort[] { 1, 2, 3, 4 }, new ushort[] { 100, 101, 103, 104 }.Select(address => bench.Registers[address]));
            // The service closes the connection it opened.
            Assert.Empty(bench.Protocols.OpenConnections);
        }

        [Theory]
        [InlineData("UploadDevice")]
        [InlineData("UploadDeviceBasicMode")]
        public void UploadReadsTheGroupKeepingAnEditedParameter(string serviceId)
        {
            Bench bench = new Bench();
            bench.Set(Bench.Board + "Ethernet|PRM#C|ATB#editing", true);

            string console = Bench.Console(() => Assert.Equal(true, bench.Run(serviceId)));

            // A, B and D take the board's 11, 0xBEEF and 14, while the edited C keeps its file
            // value 3.
            Assert.Equal(new object[] { (ushort)11, (ushort)0xBEEF, (ushort)3, (ushort)14 }, bench.Values("A", "B", "C", "D"));
            Assert.Contains("[progress] ModbusSL_UploadDevice", console);
            Assert.False(bench.Frame.BoardParameters.InhibateUpdate);
            Assert.True(bench.Frame.BoardParameters.ConsistencyEnabled);
            Assert.Empty(bench.Protocols.OpenConnections);

            // A transfer that throws still restores the parameters manager and closes the link.
            bench = Bench.WithAnAddressOutOfRange();
            Assert.ThrowsAny<Exception>(() => bench.Run(serviceId));
            Assert.False(bench.Frame.BoardParameters.InhibateUpdate);
            Assert.True(bench.Frame.BoardParameters.ConsistencyEnabled);
            Assert.Empty(bench.Protocols.OpenConnections);
        }

        [Theory]
        [InlineData("RefreshConfigurationDevice")]
        [InlineData("RefreshConfigurationDeviceBasicMode")]
        public void RefreshUploadsWithoutTheProgressIndicator(string serviceId)
        {
            Bench bench = new Bench();

            string console = Bench.Console(() => Assert.Equal(true, bench.Run(serviceId)));

            // Nothing is marked editing here, so C takes the board's 13.
            Assert.Equal(new object[] { (ushort)11, (ushort)0xBEEF, (ushort)13, (ushort)14 }, bench.Values("A", "B", "C", "D"));
            Assert.DoesNotContain("[progress]", console);
        }

        [Fact]
        public void ParametersSynchroReadsTheParametersNotBeingEdited()
        {
            Bench bench = new Bench();
            bench.Set(Bench.Board + "Ethernet|PRM#D|ATB#editing", true);

            Assert.Equal(true, bench.Run("ParametersSynchro"));

            // D, marked editing, keeps 4 while the others take the board's values.
            Assert.Equal(new object[] { (ushort)11, (ushort)0xBEEF, (ushort)13, (ushort)4 }, bench.Values("A", "B", "C", "D"));
            Assert.Empty(bench.Protocols.OpenConnections);

            bench = Bench.WithAnAddressOutOfRange();
            Assert.ThrowsAny<Exception>(() => bench.Run("ParametersSynchro"));
            Assert.Empty(bench.Protocols.OpenConnections);
        }

        [Fact]
        public void WriteSynchronizedParameterWritesOneRegister()
        {
            Bench bench = new Bench();
            bench.Set(Bench.Board + "Ethernet|PRM#A|ATB#Value", 0x1234);

            Assert.Equal(true, bench.Run("WriteSynchronizedParameter", bench.Param("A")));

            // Only A's register changes; 101 still holds 0xBEEF.
            Assert.Equal(0x1234, bench.Registers[100]);
            Assert.Equal(0xBEEF, bench.Registers[101]);

            bench = Bench.WithAnAddressOutOfRange();
            Assert.ThrowsAny<Exception>(() => bench.Run("WriteSynchronizedParameter", bench.Param("A")));
            Assert.Empty(bench.Protocols.OpenConnections);
        }

        /// <summary>
        /// Each row gives the data source, its total Parameter rows, its NestedTable groups, and
        /// one row's label and value from the sample file.
        /// </summary>
        [Theory]
        [InlineData("EtherNetCustom", 38, 4, "devicename", "Device name", "PUMP-STATION-07")]
        [InlineData("EtherNetIPCustom", 40, 3, "ipaddress", "IP Configuration", "192.168.2.20")]
        [InlineData("EtherNetRSTPCustom", 22, 2, "FDR_SERVER_IP", "FDR SERVER IP", "192.168.3.10")]
        [InlineData("ProfinetCustom", 16, 2, "gatewayaddress", "Gateway address", "192.168.1.1")]
        public void CustomDataToPrintBuildsTheTableOfEachDataSource(string dataSourceId, int rows, int groups, string rowId, string label, string value)
        {
            XElement table = Print(Bench.Sample(), dataSourceId);

            Assert.Equal("Maintenance", (string)table.Attribute("id"));
            Assert.Equal(rows, table.Descendants("Parameter").Count());
            Assert.Equal(groups, table.Elements("NestedTable").Count());
            Assert.Equal(new[] { label, value }, Row(table, rowId));
        }

        [Fact]
        public void UmasFilesMoveBothWays()
        {
            Bench bench = new Bench();
            OBServiceTools tools = new OBServiceTools(bench.Frame.Board);

            // Reads back the preset file bytes 01 02 FF from the board.
            Assert.Equal(new byte[] { 1, 2, 0xFF }, tools.UploadUmasFile("1.2.3.4"));
            Assert.True(tools.DownloadUmasFile("9.8.7.6", new byte[] { 5, 6 }));

            Assert.Equal(new byte[] { 5, 6 }, bench.Protocols.Board.Files["9.8.7.6"]);
            Assert.Empty(bench.Protocols.OpenConnections);
        }

        [Fact]
        public void TransferCallsForOtherServices()
        {
            Bench bench = new Bench();
            OBServiceTools tools = new OBServiceTools(bench.Frame.Board);

            // Passing false here writes B and D to 101 and 104 without going through a service.
            Assert.True(tools.LaunchTransfer(new List<IParameter> { bench.Param("B"), bench.Param("D") }, false));
            Assert.Equal(new ushort[] { 2, 4 }, new ushort[] { bench.Registers[101], bench.Registers[104] });

            // WriteOneParameter needs a prior Connect and writes straight to the given address.
            tools.Connect();
            Assert.True(tools.WriteOneParameter(103, 0xABCD));
            Assert.Equal(0xABCD, bench.Registers[103]);
            tools.Disconnect();

            // The fixed applicative address answers only where the board stands there.
            tools.ConnectForATVIMC();
            // The board still stands at 251, so the fixed address gets no answer.
            Assert.Null(tools.ConnectionId);
            bench.Protocols.Board.SlaveAddress = 0xFC;
            tools.ConnectForATVIMC();
            Assert.NotNull(tools.ConnectionId);
        }

        internal static XElement Print(Bench bench, string dataSourceId, params object[] arguments)
        {
            // The default call has five arguments: flag, table id, data source, "Representation"
            // and null. Any caller arguments replace it entirely, so RuleTests can pass four.
            object[] call = (arguments.Length > 0) ? arguments : new object[] { true, "Maintenance", dataSourceId, "Representation", null };
            // The service returns the table as an XML string.
            return XElement.Parse((string)bench.Run("CustomDataToPrint", call));
        }

        /// <summary>
        /// The label and the value of a row of a print table.
        /// </summary>
        internal static string[] Row(XElement table, string rowId)
        {
            // Last picks the final row with the id and throws if there is none; the cells come
            // back in order as label and then value.
            return table.Descendants("Parameter").Last(row => (string)row.Attribute("id") == rowId)
                .Elements("Attribute").Select(cell => (string)cell.Attribute("value")).ToArray();
        }
    }
}
