/*
 * Exercises OBServiceTools and the frame's services on edge cases. These include splitting
 * parameters into blocks by consecutive Modbus address, choosing the slave address per kind of
 * board, reusing a stored connection and tolerating a failed read. The tests also cover the
 * interruption dialog, refusals of synchro, write and UMAS transfers, and value decoding in the
 * print tables. Each test builds a fresh Bench and adjusts attributes or the board's link,
 * registers or slave address. It then runs a service, or calls the tools directly, and checks
 * return values, registers, stored attributes or console output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using Xunit;

namespace RsxDtm.OB.DeviceServices.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the services rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void BlocksCoverRunsOfConsecutiveAddressesOfAtMostSixtyOne()
        {
            OBServiceTools tools = new OBServiceTools(new Bench().Frame.Board);
            // Addresses 100 to 170 (Range(100, 71)) plus 200, reversed so the input runs 200, 170,
            // ..., 100; each parameter carries only an mbAddress attribute, which is all blocking
            // needs.
            List<IParameter> parameters = Enumerable.Range(100, 71).Append(200).Reverse().Select(address =>
            {
                Parameter parameter = new Parameter("P" + address);
                parameter.Add(new UInt16Attribute("ATB", "mbAddress", (ushort)address));
                return (IParameter)parameter;
            }).ToList();

            // Blocks are expected to follow ascending address even though the input is descending.
            List<List<IParameter>> blocks = tools.CreateBlocksOfParameters(parameters);

            // Addresses 100 to 160 fill the first block at its cap of 61, 161 to 170 make 10, and
            // the gap before 200 starts a block of 1.
            Assert.Equal(new[] { 61, 10, 1 }, blocks.Select(block => block.Count));
            Assert.Equal(new ushort[] { 100, 161, 200 }, blocks.Select(block => OBServiceTools._GetMBAddress(block[0])));
            // The input list began with P200, so this shows the call reorders the caller's list in
            // place.
            Assert.Equal("P100", parameters[0].Id);
            // Empty input yields no blocks, not one empty block.
            Assert.Empty(tools.CreateBlocksOfParameters(new List<IParameter>()));
        }

        /// <summary>
        /// Rows: Ethernet uses AMOC when nonzero, else 0xFB; Controller uses AMOA when nonzero,
        /// else 0xFC; any other name gives 0xF8. The board is set to answer at the expected
        /// address, so a non-null ConnectionId shows the connection was opened there.
        /// </summary>
        [Theory]
        [InlineData("Ethernet", 5, 6, 5)]
        [InlineData("Ethernet", 0, 6, 0xFB)]
        [InlineData("Controller", 5, 6, 6)]
        [InlineData("Controller", 5, 0, 0xFC)]
        [InlineData("Other", 5, 6, 0xF8)]
        public void SlaveAddressFollowsTheKindOfBoard(string boardName, int amoc, int amoa, int slave)
        {
            Bench bench = new Bench();
            bench.Set(Bench.Name, boardName);
            bench.Set(Bench.Drive + "AMOC|ATB#Value", amoc);
            bench.Set(Bench.Drive + "AMOA|ATB#Value", amoa);
            bench.Protocols.Board.SlaveAddress = (byte)slave;
            OBServiceTools tools = new OBServiceTools(bench.Frame.Board);

            tools.Connect();

            Assert.Equal(slave, tools.SlaveAddr);
            Assert.NotNull(tools.ConnectionId);
        }

        [Fact]
        public void TransferReusesTheConnectionThatTheFrameHolds()
        {
            Bench bench = new Bench();
            // Opened directly at slave 251, the board's address in the XML, mimicking a connection
            // the frame already holds.
            string frameConnection = (string)bench.Protocols.Connect(251, OBServiceTools.TIME_OUT)[0];
            bench.Set(Bench.Connected, 1);
            bench.Set(Bench.ConnectionId, frameConnection);

            // The service must both reuse this connection and leave it open: the only connection
            // afterwards is still the frame's.
            Assert.Equal(true, bench.Run("DownloadDevice"));
            Assert.Equal(1, bench.Registers[100]);
            Assert.Equal(new[] { frameConnection }, bench.Protocols.OpenConnections);

            // Without a stored id, it connects itself, keeps the connection and stores its id.
            bench = new Bench();
            bench.Set(Bench.Connected, 1);
            Assert.Equal(true, bench.Run("UploadDevice"));
            // The service's own connection stays open and its id is written into the ConnectionId
            // attribute.
            string ownConnection = Assert.Single(bench.Protocols.OpenConnections);
            Assert.Equal(ownConnection, bench.Attribute(Bench.ConnectionId).AsString());
        }

        /// <summary>
        /// Parameter E sits at address 105, which has no register, so every read fails; only an
        /// Ethernet name with version V2.1IE05 and the link up still counts as success.
        /// </summary>
        [Theory]
        [InlineData("Ethernet", "V2.1IE05", true, true)]
        [InlineData("Ethernet", "V2.1IE07", true, false)]
        [InlineData("Profinet", "V2.1IE05", true, false)]
        [InlineData("Ethernet", "V2.1IE05", false, false)]
        public void AFailedReadPassesOnlyForOldEthernetFirmwareWithTheLinkUp(string boardName, string version, bool linkUp, bool passes)
        {
            Bench bench = new Bench();
            OBServiceTools tools = new OBServiceTools(bench.Frame.Board);
            // The default bench connects, since 251 is 0xFB, the Ethernet address when AMOC is 0;
            // name and version change only afterwards, affecting just the failed-read check.
            tools.Connect();
            bench.Set(Bench.Name, boardName);
            bench.Set(Bench.Version, version);
            bench.Protocols.Board.LinkUp = linkUp;

            Assert.Equal(passes, tools.UploadOneBlockOfParameters(new List<IParameter> { bench.Param("E") }));
            // E keeps its file value 5 in every row, passing or not.
            Assert.Equal((ushort)5, bench.Values("E")[0]);
        }

        [Theory]
        [InlineData(false, "IDLE", true)]
        [InlineData(false, "EXECUTE_INPROGRESS", false)]
        [InlineData(true, "IDLE", false)]
        public void AFailedUploadShowsTheInterruptionDialogOnlyWithTheLinkLostOutsideARefresh(bool linkUp, string refreshState, bool dialog)
        {
            Bench bench = new Bench();
            bench.Protocols.Board.LinkUp = linkUp;
            // Removing D's register at 104 makes the upload fail partway through.
            bench.Protocols.Board.Registers.Remove(104);
            bench.Set(Bench.RefreshState, refreshState);

            string console = Bench.Console(() => Assert.Equal(false, bench.Run("UploadDevice")));

            // The dialog appears only when the link is down while the refresh state is IDLE.
            Assert.Equal(dialog, console.Contains("[dialog] TransferInterruptionDangerScreen"));
            // The inhibit flag is lifted even after a failed upload.
            Assert.False(bench.Frame.BoardParameters.InhibateUpdate);
        }

        [Fact]
        public void SynchroFailsOnAStopRequestOrWithoutAConnection()
        {
            Bench bench = new Bench();
            bench.Kernel.HasToStopDataTransfer = true;
            // With the stop flag set, A and B keep their file values 1 and 2 instead of the
            // board's 11 and 0xBEEF.
            Assert.Equal(false, bench.Run("ParametersSynchro"));
            Assert.Equal(new object[] { (ushort)1, (ushort)2 }, bench.Values("A", "B"));

            bench = new Bench();
            bench.Protocols.Board.LinkUp = false;
            Assert.Equal(false, bench.Run("ParametersSynchro"));
        }

        [Fact]
        public void WriteRefusesAParameterOutsideTheWriteGroup()
        {
            Bench bench = new Bench();

            // Only A is in the ModbusSL_WriteSynchronizedParameter group, so B is refused and
            // register 101 keeps 0xBEEF.
            Assert.Equal(false, bench.Run("WriteSynchronizedParameter", bench.Param("B")));
            Assert.Equal(0xBEEF, bench.Registers[101]);
        }

        [Fact]
        public void UmasTransfersFailOnAMalformedNameOrWithoutAConnection()
        {
            Bench bench = new Bench();
            OBServiceTools tools = new OBServiceTools(bench.Frame.Board);

            // A three-part name and a name with a part of 256 are both refused before any
            // connection is needed.
            Assert.Null(tools.UploadUmasFile("1.2.3"));
            Assert.False(tools.DownloadUmasFile("1.2.3.256", new byte[] { 1 }));
            bench.Protocols.Board.LinkUp = false;
            Assert.Null(tools.UploadUmasFile("1.2.3.4"));
            Assert.False(tools.DownloadUmasFile("1.2.3.4", new byte[] { 1 }));
            // After the link-down refusals the board's file still holds its original bytes.
            Assert.Equal(new byte[] { 1, 2, 0xFF }, bench.Protocols.Board.Files["1.2.3.4"]);
        }

        [Fact]
        public void PrintGivesTheEmptyTableForOtherThanFiveArgumentsOrAnUnknownDataSource()
        {
            Bench bench = Bench.Sample();

            // The four arguments given here replace the default five, and the result is the table
            // with id "Empty".
            Assert.Equal("Empty", (string)ServiceTests.Print(bench, null, true, "T", "EtherNetCustom", "R").Attribute("id"));
            // The default five arguments with an unknown data source give the same empty table.
            Assert.Equal("Empty", (string)ServiceTests.Print(bench, "Modbus").Attribute("id"));
        }

        [Fact]
        public void EtherNetIPTableDecodesRateDuplexBitsMacAndScanning()
        {
            Bench bench = Bench.Sample();
            // The checked rows come from these four board values together with the rest of the
            // sample file.
            bench.Set(Bench.Board + "EthernetIP|PRM#RDS|ATB#Value", 2);
            bench.Set(Bench.Board + "EthernetIP|PRM#EWE|ATB#Value", 1);
            bench.Set(Bench.Board + "EthernetIP|PRM#ESP|ATB#Value", 10);
            bench.Set(Bench.Board + "EthernetIP|PRM#AMD1|ATB#Value", 0);

            XElement table = ServiceTests.Print(bench, "EtherNetIPCustom");

            Assert.Equal(new[] { "TenMBps", "Half", "YES", "NO", "NO", "YES", "NO", "YES", "00-80-F4-0A-00-01", "aarms@plant.example" },
                Values(table, "DATA_RATE", "DUPLEX_MODE", "EnableWeb", "EnableEmail", "FAULT_OCCURS", "WARNING_OCCURS", "EVENT_OCCURS", "CARD_OCCURS", "MACAddress", "EMAIL_ADDRESS"));
            Assert.Equal(new[] { "NC1 Scan output1", "CMD - 8501 - Command word" }, ServiceTests.Row(table, "NCA1"));
            Assert.Equal(new[] { "NM2 Scan input2", "RFRD - 3202 - Output velocity" }, ServiceTests.Row(table, "NMA2"));
            // An unassigned scanning slot prints as " - 0 - ": empty mnemonic, address 0, empty
            // description.
            Assert.Equal(" - 0 - ", ServiceTests.Row(table, "NCA3")[1]);
        }

        [Fact]
        public void EthernetTableDecodesNameMailAndScanning()
        {
            Bench bench = Bench.Sample();
            bench.Set(Bench.Drive + "PAN1|ATB#Value", 0);
            bench.Set(Bench.Board + "Ethernet|PRM#ADDMAILEXP_0|ATB#Value", 0);
            bench.Set(Bench.Board + "Ethernet|PRM#IOSACT|ATB#Value", 0);
            // A blank and an arbitrary mnemonic show the mnemonic printed as stored in front of "
            // - 0 - ".
            bench.Set(Bench.Board + "Ethernet|PRM#IOAI2|ATB#Value", " ");
            bench.Set(Bench.Board + "Ethernet|PRM#IOAO3|ATB#Value", "XYZ");

            XElement table = ServiceTests.Print(bench, "EtherNetCustom");

            Assert.Equal(new[] { "PU-STATION-07", "rive@plant.example", "NO", "CMD - 8501 - Command word", "XYZ - 0 - ", "  - 0 - ", "1.10.192.168" },
                Values(table, "devicename", "emailFrom", "EnableIOScan", "IOAO1", "IOAO3", "IOAI2", "fdrserveripaddress"));
        }

        private static string[] Values(XElement table, params string[] rowIds)
        {
            // Takes the second cell of each row, its value, in the order of rowIds.
            return rowIds.Select(id => ServiceTests.Row(table, id)[1]).ToArray();
        }
    }
}
