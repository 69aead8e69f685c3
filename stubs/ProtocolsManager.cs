// Stand-in for the host frame's protocols manager and for the option board behind it: a board
// held in memory, with its slave address, holding registers, UMAS files and link state.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ProtocolsManager.Architecture
{
    public interface IProtocolsManagerPort
    {
        string GetWorkingPhysicalProtocol();
        object[] GetUserConnectionInfoAsObjects();
        object[] Connect(string ip, ushort port, byte slave, int timeout);
        object[] Connect(byte slave, int timeout);
        object[] Disconnect(string connectionId, int timeout);
        object GetActiveProtocol();
        bool IsInTimeout();
        object[] ExecuteCommunicationService(string serviceId, params object[] arguments);
    }

    /// <summary>
    /// The option board as its bus sees it. A link that is down answers nothing.
    /// </summary>
    public class OptionBoard
    {
        public byte SlaveAddress { get; set; }

        public bool LinkUp { get; set; } = true;

        public Dictionary<ushort, ushort> Registers { get; } = new Dictionary<ushort, ushort>();

        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
    }

    /// <summary>
    /// Opens connections to the board over the working protocol (Modbus serial or Modbus TCP)
    /// and runs the communication services on them. What is read is what the board holds.
    /// </summary>
    public class ProtocolsManagerBrick : IProtocolsManagerPort
    {
        public const string ModbusSerialId = "59629a40-285f-11db-a98b-0800200c9a66";
        public const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";

        private int connectionCount;

        public ProtocolsManagerBrick(OptionBoard board, string workingProtocol, object[] userConnectionInfo)
        {
            Board = board;
            WorkingProtocol = workingProtocol;
            UserConnectionInfo = userConnectionInfo;
        }

        public OptionBoard Board { get; }

        public string WorkingProtocol { get; set; }

        /// <summary>
        /// { string ip, ushort port, byte slave } as the user entered them.
        /// </summary>
        public object[] UserConnectionInfo { get; set; }

        public HashSet<string> OpenConnections { get; } = new HashSet<string>();

        public string GetWorkingPhysicalProtocol()
        {
            return WorkingProtocol;
        }

        public object[] GetUserConnectionInfoAsObjects()
        {
            return UserConnectionInfo;
        }

        public object[] Connect(string ip, ushort port, byte slave, int timeout)
        {
            return Open(ModbusTcpId, slave);
        }

        public object[] Connect(byte slave, int timeout)
        {
            return Open(ModbusSerialId, slave);
        }

        /// <summary>
        /// { connectionId } when the link is up, the protocol is the working one and the board
        /// answers at that slave address; no connection otherwise.
        /// </summary>
        private object[] Open(string protocol, byte slave)
        {
            if ((protocol != WorkingProtocol) || IsInTimeout() || (slave != Board.SlaveAddress))
            {
                return new object[0];
            }
            string connectionId = "connection-" + (++connectionCount);
            OpenConnections.Add(connectionId);
            return new object[] { connectionId };
        }

        public object[] Disconnect(string connectionId, int timeout)
        {
            return OpenConnections.Remove(connectionId) ? new object[] { connectionId } : null;
        }

        public object GetActiveProtocol()
        {
            return WorkingProtocol;
        }

        public bool IsInTimeout()
        {
            return !Board.LinkUp;
        }

        /// <summary>
        /// Runs a service on an open connection; the first argument is the connection id.
        /// Nothing answers (null) on a closed connection, with the link down, or for a register
        /// or file that the board lacks.
        /// </summary>
        public object[] ExecuteCommunicationService(string serviceId, params object[] arguments)
        {
            string connectionId = (string)arguments[0];
            if (IsInTimeout() || !OpenConnections.Contains(connectionId))
            {
                return null;
            }
            switch (serviceId)
            {
                case "READ_PARAMETER":
                    // { connectionId, start address, number of registers }
                    ushort start = (ushort)arguments[1];
                    StringBuilder reply = new StringBuilder();
                    for (int i = 0; i < (ushort)arguments[2]; i++)
                    {
                        ushort value;
                        if (!Board.Registers.TryGetValue((ushort)(start + i), out value))
                        {
                            return null;
                        }
                        reply.Append(value.ToString("X4"));
                    }
                    return new object[] { connectionId, reply.ToString() };
                case "WRITE_MULTIPLE_PARAMETERS":
                    // { connectionId, start address, decimal values }
                    return Write(connectionId, (ushort)arguments[1], ((IEnumerable<string>)arguments[2]).Select(ushort.Parse).ToList());
                case "WRITE_PARAMETER":
                    // { connectionId, address, one value as hex digits }
                    return Write(connectionId, (ushort)arguments[1], new List<ushort> { ushort.Parse((string)arguments[2], NumberStyles.HexNumber) });
                case "UmasUpload":
                    // { connectionId, offset, 'S', 'T', base, resource, major, minor, size }
                    byte[] content;
                    return Board.Files.TryGetValue(UmasFileName(arguments), out content) ? new object[] { connectionId, content } : null;
                case "UmasDownload":
                    // the same, then the content
                    Board.Files[UmasFileName(arguments)] = (byte[])arguments[9];
                    return new object[] { true };
            }
            return null;
        }

        private static string UmasFileName(object[] arguments)
        {
            return string.Join(".", arguments.Skip(4).Take(4));
        }

        private object[] Write(string connectionId, ushort start, List<ushort> values)
        {
            if (Enumerable.Range(start, values.Count).Any(address => !Board.Registers.ContainsKey((ushort)address)))
            {
                return null;
            }
            for (int i = 0; i < values.Count; i++)
            {
                Board.Registers[(ushort)(start + i)] = values[i];
            }
            return new object[] { connectionId };
        }
    }
}
