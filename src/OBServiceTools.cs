/*
 * Connects to a drive option board through the device's protocols manager and moves parameter
 * values and UMAS files between the parameter model and the board. Connect works out a Modbus
 * slave address from topology and drive attributes, then stores the returned connection id in a
 * field. Every read, write and UMAS call then uses that id until Disconnect clears it. Parameter
 * transfers sort the parameters by Modbus address and split them into runs of consecutive
 * addresses no longer than MaxBlockSize, and each run needs one read or write call. The
 * group-based transfer can instead reuse a connection id kept in a shared extra-data attribute,
 * and it leaves that connection open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using DD.SysDev.Architecture;

using ProtocolsManager.Architecture;

using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

using ATV71Dtm.Drive.DeviceServices.Common.Tools;
using ATV71Dtm.Drive.DeviceServices.Common.Modbus;
using ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools;


namespace RsxDtm.OB.DeviceServices
	{
	/// <summary>
	/// Holds the connection state for one device (connectionId, slaveAddr, progressIndicator), so
	/// calls on one instance work over one connection at a time.
	/// </summary>
	public class OBServiceTools
		{
		#region CONSTANTS
	
		/// <summary>
		/// GetAttribute adds the kernel domain id in front of this path. UpdateSlaveAddress appends
		/// "PRM#AMOC|ATB#Value" or "PRM#AMOA|ATB#Value" to it; the path has no braces, so
		/// String.Format returns it unchanged.
		/// </summary>
		private const string DRIVE_PATH = "#DEV#Drive#DeviceModule.CD.ParameterModel|MDL#DeviceParameters|CFG#RAM|";
		private const string TOPOLOGY_PATH = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#System_Current|CFG#Drive_Current|";
				
		private const int _ModbusConnectionDataSlaveAddressIndex = 0;
		/// <summary>
		/// These are positions in the array from GetUserConnectionInfoAsObjects for Modbus TCP: 0
		/// holds the IP string, 1 the port as a boxed ushort, and 2 the slave address as a boxed
		/// byte.
		/// </summary>
		private const int _ModbusTCPConnectionDataIpAddressIndex = 0;
		private const int _ModbusTCPConnectionDataTcpPortIndex = 1;
		private const int _ModbusTCPConnectionDataSlaveAddressIndex = 2;

		private const byte _ModbusConnectionDataSlaveAddressDefault = 0xF8;
		/// <summary>
		/// When the drive's AMOC or AMOA value equals SLAVE_ADDRESS_OFF, UpdateSlaveAddress uses
		/// the COM or APP default instead. DEFAULT_SLAVE_ADDRESS_DRIVE is used when the slot's
		/// device name is in neither supported-values list.
		/// </summary>
		private const byte SLAVE_ADDRESS_OFF = 0x00;
		private const byte DEFAULT_SLAVE_ADDRESS_COM = 0xfb;
		private const byte DEFAULT_SLAVE_ADDRESS_APP = 0xfc;
		private const byte DEFAULT_SLAVE_ADDRESS_DRIVE = 0xf8;

		private const string _ModbusId      = "59629a40-285f-11db-a98b-0800200c9a66";
		/// <summary>
		/// Connect and ConnectForATVIMC compare the working physical protocol against this id. Any
		/// other id takes the serial Connect(slave, timeout) path.
		/// </summary>
		private const string _ModbusTCPId   = "59629a41-285f-11db-a98b-0800200c9a66";

		/// <summary>
		/// Passed as the timeout argument to every protocols manager call in this class.
		/// </summary>
		public const int TIME_OUT = 30000;

		private const string _FunctionNameDisconnect = "Disconnect";
		private const string _ErrorMsgProtocolManagerCanNotDisconnect = "{0}-{1} : protocol manager can not disconnect.";
		private const string _ErrorMsgProtocolManagerCanNotDisconnectFromConnectionId = "{0}-{1} : protocol manager can not disconnect from connection id \"{2}\" : return \"{3}\".";

		#endregion CONSTANTS

		#region FIELDS
		/// <summary>
		/// Reached only through the virtual MaxBlockSize, so an override there changes how
		/// CreateBlocksOfParameters splits the parameters.
		/// </summary>
		private int MAX_BLOCK_SIZE = 61;

		/// <summary>
		/// Set only by UpdateSlaveAddress, so it stays 0 until the first Connect; ConnectForATVIMC
		/// leaves it as it was.
		/// </summary>
		private byte slaveAddr = 0;
		private readonly IDeviceBrick device;

		/// <summary>
		/// Null means no open connection. Connect and ConnectForATVIMC set it from results[0], and
		/// Disconnect clears it. LaunchTransfer(groupId, ...) may replace it with the id held in
		/// the shared extra-data attribute.
		/// </summary>
		private string connectionId = null;

		private readonly IProtocolsManagerPort protocolsManager;
		private readonly ServiceTools serviceTools;
		/// <summary>
		/// Recreated by each call to LaunchTransfer(IGroup, bool).
		/// </summary>
		private ServiceTools.ProgressIndicator progressIndicator;

		/// <summary>
		/// When false, LaunchTransfer(IGroup, bool) forces the pass count to 1 and passes the flag
		/// on to the progress indicator.
		/// </summary>
		private bool useFdtProgressIndicator = true;
		/// <summary>
		/// Set in LaunchTransfer's finally block when a shared connection was used; it is the id
		/// written back to the shared attribute.
		/// </summary>
		private string openConnectionId = string.Empty;
		#endregion FIELDS

		#region CONSTRUCTOR

		// Constructor
		//==================================================
		public OBServiceTools(IDeviceBrick serviceOwner)
		{
			device = serviceOwner;
			// Each instance passes a new GUID as the context id of its ServiceToolsModbusATV71.
			string contextId = System.Guid.NewGuid().ToString();
			ServiceToolsExternalContextDefault externalContext = new ServiceToolsExternalContextDefault(device.Kernel);
			serviceTools = new ServiceToolsModbusATV71(contextId, device, externalContext);
			protocolsManager = device.ProtocolsManager;
		}
		#endregion CONSTRUCTOR

		#region PROPERTIES
		public IDeviceBrick Device
		{
			get { return device; }
		}

		public string ConnectionId
		{
			get { return connectionId; }
		}

		public IProtocolsManagerPort ProtocolsManager
		{
			get { return protocolsManager; }
		}

		public byte SlaveAddr
		{
			get { return slaveAddr; }
		}

		/// <summary>
		/// Forwards the stop flag of the ServiceTools instance built in the constructor.
		/// </summary>
		public bool HasToStopDataTransfer
		{
			get { return serviceTools.HasToStopDataTransfer; }
		}

		public virtual int MaxBlockSize
		{
			get { return MAX_BLOCK_SIZE; }
		}

		public bool UseFdtProgressIndicator
		{
			get { return useFdtProgressIndicator; }
			set { useFdtProgressIndicator = value; }
		}
		#endregion


		/// <summary>
		/// Fills formatPath with args, prepends the kernel domain id and returns the attribute's
		/// value as an object. For example, with slot id "S",
		/// "...CFG#{0}_Current|PRM#{0}_Identification|ATB#{0}_{1}" and "Name" becomes
		/// "...CFG#S_Current|PRM#S_Identification|ATB#S_Name". If the lookup returns null, the
		/// AsObject call throws.
		/// </summary>
		public object GetAttribute(string formatPath, params object[] args)
		{
			string domainId = device.Kernel.DomainId;
			string path = String.Format(formatPath, args);

			IAttribute attribute = ElementPath.GetExistingAttribute(domainId + path, device.Kernel);
			return attribute.AsObject();
		}


		/// <summary>
		/// Picks the slave address from the slot's device name. A name listed in the Communication
		/// Board supported values reads AMOC, and a name listed in the Applicative Board values
		/// reads AMOA. Any other name gets the drive default. For example, an AMOC value of 0
		/// becomes 0xFB. Convert.ToByte throws OverflowException for values above 255.
		/// </summary>
		private void UpdateSlaveAddress()
		{
			string slotId = device.SlotId;
			// {0} is the slot id and {1} the attribute suffix. The "…|PPT#SupportedValues"
			// suffixes go one step past the attribute to one of its properties.
			string formatPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#{0}_Current|PRM#{0}_Identification|ATB#{0}_{1}";

			string deviceName = (string)GetAttribute(formatPath, slotId, "Name");
			// The cast needs a List<string>; a null result makes Contains throw.
			List<string> listCommunicationSV = (List<string>)GetAttribute(formatPath, slotId, "Communication Board|PPT#SupportedValues");
			if (listCommunicationSV.Contains(deviceName))
			{
				// Communication Option Board
				slaveAddr = Convert.ToByte(GetAttribute(DRIVE_PATH + "PRM#AMOC|ATB#Value"));
				if (slaveAddr == SLAVE_ADDRESS_OFF)
				{
					slaveAddr = DEFAULT_SLAVE_ADDRESS_COM;
				}
			}
			else
			{
				List<string> listApplicativeSV = (List<string>)GetAttribute(formatPath, slotId, "Applicative Board|PPT#SupportedValues");
				if (listApplicativeSV.Contains(deviceName))
				{
					// Applicative Option Board
					slaveAddr = Convert.ToByte(GetAttribute(DRIVE_PATH + "PRM#AMOA|ATB#Value"));
					if (slaveAddr == SLAVE_ADDRESS_OFF)
					{
						slaveAddr = DEFAULT_SLAVE_ADDRESS_APP;
					}
				}
				else
				{
					// Unknown device
					slaveAddr = DEFAULT_SLAVE_ADDRESS_DRIVE;
				}
			}
		}

		// Connection and Disconnection Services
		//==========================================================================

		public void Connect()
		{
			object[] results = null;
			// The slave address is recomputed on every call, so a change to AMOC or AMOA takes
			// effect at the next connect. The address sent is the computed SlaveAddr.
			string protocolId = ProtocolsManager.GetWorkingPhysicalProtocol();
			
			String ip = null;
			ushort port = 502;
			if (protocolId == _ModbusTCPId)
			{
				// get the address for IP
				object[] connectionDatas = ProtocolsManager.GetUserConnectionInfoAsObjects();

				ip = (string)connectionDatas[_ModbusTCPConnectionDataIpAddressIndex];
				// Unboxing needs the stored object to be exactly a ushort or byte; any other boxed
				// type throws InvalidCastException.
				port = (ushort)connectionDatas[_ModbusTCPConnectionDataTcpPortIndex];
				byte savedConnectioninfo = (byte)connectionDatas[_ModbusTCPConnectionDataSlaveAddressIndex];

				UpdateSlaveAddress();
				results = ProtocolsManager.Connect(ip, port, SlaveAddr, TIME_OUT);
			}
			else
			{
				UpdateSlaveAddress();
				results = ProtocolsManager.Connect(SlaveAddr, TIME_OUT);
			}

			// Only the first result is used. When results are null or empty, connectionId keeps
			// whatever value it had before.
			if ((results != null) && (results.Length > 0))
			{
				connectionId = (string)results[0];
			}
		}

        /// <summary>
        /// Works like Connect, but always addresses DEFAULT_SLAVE_ADDRESS_APP and does not call
        /// UpdateSlaveAddress, so SlaveAddr is not changed.
        /// </summary>
        public void ConnectForATVIMC()
        {
            object[] results = null;
            string protocolId = ProtocolsManager.GetWorkingPhysicalProtocol();

            String ip = null;
            ushort port = 502;
            if (protocolId == _ModbusTCPId)
            {
                // get the address for IP
                object[] connectionDatas = ProtocolsManager.GetUserConnectionInfoAsObjects();

                ip = (string)connectionDatas[_ModbusTCPConnectionDataIpAddressIndex];
                port = (ushort)connectionDatas[_ModbusTCPConnectionDataTcpPortIndex];
                byte savedConnectioninfo = (byte)connectionDatas[_ModbusTCPConnectionDataSlaveAddressIndex];


                results = ProtocolsManager.Connect(ip, port, DEFAULT_SLAVE_ADDRESS_APP, TIME_OUT);
            }
            else
            {
                results = ProtocolsManager.Connect(DEFAULT_SLAVE_ADDRESS_APP, TIME_OUT);
            }

            if ((results != null) && (results.Length > 0))
            {
                connectionId = (string)results[0];
            }
        }

        /// <summary>
        /// Returns the same timeout flag that the read, write and UMAS methods check before each
        /// communication call.
        /// </summary>
        public bool IsConnectionLost()
        {
            return ProtocolsManager.IsInTimeout();
        }

        /// <summary>
        /// Cached on the first call to RetrieveConnectionStatus and never fetched again after that.
        /// </summary>
        IAttribute optionBoardConnectIDAttribute = null;

        /// <summary>
        /// Returns true only when the extra-data ConnexionStatus value is a boxed UInt32 equal to
        /// 1. A null attribute or value gives false. On the first call it also caches the
        /// optionBoardConnectedID attribute. If this instance already holds a connection id at that
        /// point, it writes the id into that attribute.
        /// </summary>
        private bool RetrieveConnectionStatus()
        {
            bool retStatus = false;
            string extraDataElementId = this.device.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            string connectionStatusAttribute = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
            string optionBoardConnectIDAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#optionBoardConnectedID";


            // A null brick makes the GetElement call below throw.
            ParametersManagerBrick extraDataBrick = this.device.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(extraDataElementId);

            //Attribute of Connection status
            IAttribute attribute = (IAttribute)extraDataBrick.GetElement(connectionStatusAttribute);

            if (optionBoardConnectIDAttribute == null)
            {
                optionBoardConnectIDAttribute = (IAttribute)extraDataBrick.GetElement(optionBoardConnectIDAttributePath);
                // The shared attribute is seeded only on the first lookup; later ids are written
                // back by LaunchTransfer.
                if (!(string.IsNullOrEmpty(this.connectionId)))
                {
                    optionBoardConnectIDAttribute.ChangeFrom(this, this.connectionId);
                }
            }

            if (attribute != null)
            {
                object value = attribute.AsObject();
                if(value != null)
                    retStatus = (((UInt32)value) == 1);
            }

            return retStatus;

        }

        /// <summary>
        /// Closes the connection held in the connectionId field, the same way as the parameterless
        /// overload.
        /// </summary>
        public void Disconnect(String dummyID)
		{
            // Nothing happens when there is no id, or when no protocol is active; in the second
            // case connectionId stays set.
            if ((connectionId != null) && (ProtocolsManager.GetActiveProtocol() != null))
			{
				object[] results = ProtocolsManager.Disconnect(connectionId, TIME_OUT);

				if ((results != null) && (results.Length >= 1))
				{
					string id = (string)results[0];
				}

				// The id is cleared whatever Disconnect returned, so a failed disconnect still
				// forgets the connection.
				connectionId = null;
			}
		}

        public void Disconnect()
        {
            if ((connectionId != null) && (ProtocolsManager.GetActiveProtocol() != null))
            {
                object[] results = ProtocolsManager.Disconnect(connectionId, TIME_OUT);

                if ((results != null) && (results.Length >= 1))
                {
                    string id = (string)results[0];
                }

                connectionId = null;
            }
        }

		// Data Transfer Services (PC <-> Option Board)
		//==========================================================================

		public bool LaunchTransfer(String groupId, bool upload)
		{
			bool success = false;
            // Must run before the branch below, because it also caches
            // optionBoardConnectIDAttribute.
            bool connectionStatus = RetrieveConnectionStatus();
            
            if (connectionStatus)
            {
                if ((optionBoardConnectIDAttribute != null) && (!string.IsNullOrEmpty(optionBoardConnectIDAttribute.AsString())))
                {
                    connectionId = optionBoardConnectIDAttribute.AsString();
                    System.Diagnostics.Trace.WriteLine("optionBoardConnectedIDAttribute in observiceTools with optionBoardConnectIDAttribute : " + optionBoardConnectIDAttribute.AsString()); 
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(" I am in observice tools : connect part optionBoardConnectedIDAttribute");
                    this.Connect();
                }

            }
            else
                this.Connect();
			if (ConnectionId != null)
			{
				IParametersManagerPort parameterManager = device.ParametersManager;
				IList<IModel> models = parameterManager.GetModels();
				
				success = true;
		
				try
				{
					foreach (IModel model in models)
					{
						IGroup group = model.GetGroup(groupId);
						if (group != null)
						{
							// The && short-circuits: after one group fails, the groups found in
							// later models are not transferred.
							success = success && LaunchTransfer(group, upload);
						}
					}
				}
				finally
				{
                    // A shared connection stays open, and its id is stored back in the attribute. A
                    // connection this call opened itself is closed again, even if a transfer throws.
                    if (connectionStatus)
                    {
                        openConnectionId = this.connectionId;
                        if ((optionBoardConnectIDAttribute != null) && (!optionBoardConnectIDAttribute.AsString().Equals(openConnectionId)))
                        {
                            optionBoardConnectIDAttribute.ChangeFrom(this, openConnectionId);
                        }
                    }
                    else
                        this.Disconnect(openConnectionId);
				}
			}

			return success;
		}


		/// <summary>
		/// The cast throws InvalidCastException if GetParameters returns another IList type.
		/// CreateBlocksOfParameters sorts the list it receives in place.
		/// </summary>
		public bool LaunchTransfer(IGroup rootGroup, bool upload)
		{
            List<IParameter> rootParameters = (List<IParameter>)rootGroup.GetParameters();
			List<List<IParameter>> blocks = CreateBlocksOfParameters(rootParameters);

			bool success = true;
	
			// Retrieve the number of passage
            ConfigurationTools.ConfigurationMode mode = ConfigurationTools._GetLocalConfigurationMode(device.ParentDevice.ParametersManager);
            // The pass count comes from the parent device's local configuration mode and is given
            // to the progress indicator.
            uint nbPassage = ConfigurationTools._GetNbConf(mode);

			// se if we need to disable the fdt progessIndicator
			if (!UseFdtProgressIndicator)
				nbPassage = 1;

			// The indicator is moved by each block's size, so its steps over one pass add up to
			// the group's parameter count.
			progressIndicator = new ServiceTools.ProgressIndicator(
								device,
								rootGroup.Id,
								nbPassage,
								true,
                                UseFdtProgressIndicator,
                                null);

			foreach (List<IParameter> block in blocks)
			{
                foreach (IParameter param in block)
                {
                    System.Diagnostics.Trace.WriteLine("Alex::Option Board Parameters in Block" + param.Id.ToString());
                }

                if (upload)
				{
					// The && short-circuits: once a block fails, later blocks are skipped but the
					// progress still advances for them.
					success = success && UploadOneBlockOfParameters(block);
				}
				else
				{
					success = success && DownloadOneBlockOfParameters(block);
				}

				progressIndicator.MoveOneStep((block.Count));
			}

			return success;
		}

		/// <summary>
		/// Opens its own connection with Connect, transfers the blocks without a progress indicator
		/// and closes the connection afterwards. The shared attribute is not consulted. The blocks
		/// are built before connecting, so the caller's list is sorted even if the connect fails.
		/// </summary>
		public bool LaunchTransfer(List<IParameter> parameters, bool upload)
		{
             bool success = false;
            List<List<IParameter>> blocks = CreateBlocksOfParameters(parameters);

			Connect();

			if (ConnectionId != null)
			{
				success = true;
				foreach (List<IParameter> block in blocks)
				{
					if (upload)
					{
						success = success && UploadOneBlockOfParameters(block);
					}
					else
					{
						success = success && DownloadOneBlockOfParameters(block);
					}
				}
				Disconnect();
			}
			
			return success;
		}

        /// <summary>
        /// Builds one value per parameter and sends the whole block with a single write at the
        /// first address. If addresses 100, 101 and 103 are given, the third throws before anything
        /// is written, and the method returns false. An empty block throws at block[0], and the
        /// caught exception also gives false.
        /// </summary>
        public bool DownloadOneBlockOfParameters(List<IParameter> block)
        {
            bool downloadResult = false;
            try
            {
                List<ushort> values = new List<ushort>();

                ushort address = _GetMBAddress(block[0]);
                ushort currentAddress = address;

                foreach (IParameter param in block)
                {
                    System.Diagnostics.Trace.WriteLine("Alex::OB-----DownloadOneBlockOfParameters" + param.Id.ToString());
                    if (currentAddress != _GetMBAddress(param))
                    {
                        throw (new Exception("MODBUS addresses are not consecutive"));
                    }

                    // _GetParameterValue keeps only the low 16 bits of the value.
                    values.Add(_GetParameterValue(param));
                    currentAddress++;
                }

                downloadResult = WriteMultipleParameters(address, values);
            }
            catch (Exception exep)
            {
                Console.WriteLine(exep.ToString());
            }
            System.Diagnostics.Trace.WriteLine("Alex::DownloadOneBlockOfParametersdownloadResult" + downloadResult.ToString());
            return downloadResult;
        }


        public bool DownloadOneParameter(IParameter param)
        {
            ushort address = _GetMBAddress(param);

            ushort value = _GetParameterValue(param);

            return WriteMultipleParameters(address, new ushort[] { value }); 
        }

        /// <summary>
        /// Counts as success only when the link is not in timeout and the service returns this
        /// instance's connection id at index 0. Null results throw inside the try block, and the
        /// method returns false.
        /// </summary>
        public bool WriteMultipleParameters(ushort mbAddress, IEnumerable<ushort> values)
        {
            List<string> strValues= new List<string>();
            bool connectStatus = false;
            try
            {
                foreach (ushort value in values)
                {
                    System.Diagnostics.Trace.WriteLine("Alex::WriteMultipleParameters------mbAddress"+mbAddress.ToString()+"value"+value.ToString());
                    // Values are sent as decimal text, for example 4660 as "4660", whereas
                    // WriteOneParameter sends hexadecimal.
                    strValues.Add(value.ToString());
                }

                if (!(protocolsManager.IsInTimeout()))
                {
                    object[] results = ProtocolsManager.ExecuteCommunicationService("WRITE_MULTIPLE_PARAMETERS", ConnectionId, mbAddress, strValues, TIME_OUT);
                    string newConnectionId = (string)results[0];
                    if (newConnectionId == ConnectionId)
                    {
                        System.Diagnostics.Trace.WriteLine("Alex::OB-----WriteMultipleParameters Succesful");
                        connectStatus = true;
                    }
                }
            }
            catch (Exception exep)
            {
                Console.WriteLine(exep.ToString());
            }

            System.Diagnostics.Trace.WriteLine("Alex::OB-----WriteMultipleParameters Return Result" + connectStatus.ToString()); 
            return connectStatus;
        }

        public bool WriteOneParameter(ushort mbAddress, ushort value)
        {
            bool connectStatus = false;
            try
            {

                if (!(protocolsManager.IsInTimeout()))
                {
                    // "X4" gives four uppercase hex digits, so 4660 becomes "1234" and 10 becomes
                    // "000A".
                    object[] results = ProtocolsManager.ExecuteCommunicationService("WRITE_PARAMETER", ConnectionId, mbAddress, value.ToString("X4"),TIME_OUT);
                    string newConnectionId = (string)results[0];
                    if (newConnectionId == ConnectionId)
                    {
                        connectStatus = true;
                    }
                }
            }
            catch (Exception exep)
            {
                Console.WriteLine(exep.ToString());
            }
            return connectStatus;
            
        }


        /// <summary>
        /// Reads Count registers from the first address and assigns them in list order. Parameters
        /// whose "editing" attribute is true keep their value. A non-consecutive address throws
        /// partway through the loop: the earlier parameters are already updated, and the method
        /// returns false.
        /// </summary>
        public bool UploadOneBlockOfParameters(List<IParameter> block)
        {
            bool uploadResult = false;
            try
            {
                ushort address = _GetMBAddress(block[0]);
                // The cast keeps the low 16 bits of the count; CreateBlocksOfParameters keeps
                // blocks at MaxBlockSize or fewer.
                ushort nbParam = (ushort)block.Count;

                ushort[] value = ReadMultipleParameters(address, nbParam);

                if (value != null)
                {
                    int i = 0;

                    foreach (IParameter param in block)
                    {
                        IAttribute paramValue = param.GetAttribute("Value");
                        IAttribute editing = param.GetAttribute("editing");
                        ushort nw_value = value[i];
                        if (_GetMBAddress(param) != address)
                        {
                            throw (new Exception("MODBUS addresses are not consecutive"));
                        }

                        // A missing or false "editing" attribute allows the update; a null "Value"
                        // attribute throws and the method returns false.
                        if ((editing == null) || (!editing.AsBoolean()))
                            paramValue.ChangeFrom(this, nw_value);

                        address++;
                        i++;
                    }

                    uploadResult = true;
                }
                else
                {
                    String formatPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#{0}_Current|PRM#{0}_Identification|ATB#{0}_{1}";
                    String path = "Name";

                    String deviceName = (string)GetAttribute(formatPath, device.SlotId, path);

                    // A failed read still counts as success, with no parameter changed, only when
                    // the link is not in timeout, the slot's device is "Ethernet" and its version
                    // attribute sorts before "V2.1IE07". A lost connection skips the name check,
                    // so a null name cannot throw there.
                    if (!(IsConnectionLost()) && deviceName.Equals("Ethernet"))
                    {
                         // The option board number is the last character of the slot id; a slot id
                         // ending in '2' gives "...ATB#Drive_Option Board 2 Info.Version".
                         String idCalibrationPath = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel|MDL#Topology|CFG#System_Current|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Option Board " +
                         device.SlotId[device.SlotId.Length - 1] +
                         " Info.Version";
                         string ethVersion = " ";
                         IAttribute attribute = ElementPath.GetExistingAttribute(device.Kernel.DomainId + idCalibrationPath, device.Kernel);
                         if (attribute != null)
                         {
                             ethVersion = (string)(attribute.AsObject());

                             // String.CompareTo compares using the current culture.
                             if (ethVersion.CompareTo("V2.1IE07") < 0)
                            {

                                uploadResult = true;
                            }
                         }
                    }
                    else
                        uploadResult = false;
                }

            }
            catch (Exception exep)
            {
                Console.WriteLine(exep.ToString());
            }
            return uploadResult;
        }

        /// <summary>
        /// Sends READ_PARAMETER for nbOfRegisters registers and parses results[1] as four hex
        /// characters per register. For example, count 2 with "00FF1234" gives [255, 4660]. It
        /// returns null on timeout, on null results, or when the string is too short or not
        /// hexadecimal.
        /// </summary>
        public ushort[] ReadMultipleParameters(ushort startAdd, ushort nbOfRegisters)
        {
            ushort[] value = null;

            try
            {


                if (!(protocolsManager.IsInTimeout()))
                {
                    object[] results = ProtocolsManager.ExecuteCommunicationService("READ_PARAMETER", ConnectionId, startAdd, nbOfRegisters,TIME_OUT);
                    if (results != null)
                    {
                        value = new ushort[nbOfRegisters];
                        string str_value = (string)results[1];
                        for (int i = 0; i < nbOfRegisters; i++)
                        {
                            string str_i = str_value.Substring(i * 4, 4);
                            value[i] = ushort.Parse(str_i, NumberStyles.HexNumber);
                        }
                    }
                }
            }
            catch (Exception)
            {
                value = null;
            }
            return value;
        }
        
		/// <summary>
		/// Convert.ToUInt16 gives 0 for a null value and throws OverflowException outside 0..65535;
		/// a missing attribute throws NullReferenceException.
		/// </summary>
		public static ushort _GetMBAddress(IParameter param)
		{
			IAttribute mbAddressAttribute = param.GetAttribute("mbAddress");
			return Convert.ToUInt16(mbAddressAttribute.AsObject());
		}

		public static ushort _GetParameterValue(IParameter param)
		{
			IAttribute value = param.GetAttribute("Value");
            // In the default unchecked context the cast keeps the low 16 bits, so -1 becomes 65535
            // and 70000 becomes 4464.
            return (ushort)Convert.ToInt32(value.AsObject());
		}

		/// <summary>
		/// Used with List.Sort, which is not stable, so parameters with equal addresses may change
		/// order.
		/// </summary>
		private static int CompareByMBAddress(IParameter param1, IParameter param2)
		{
			ushort address1 = _GetMBAddress(param1);
			ushort address2 = _GetMBAddress(param2);

			return(address1.CompareTo(address2));
		}

		/// <summary>
		/// Sorts the caller's list in place and starts a new block when an address is not the
		/// previous one plus 1 or the current block is full. For example, addresses 10, 11, 12, 20
		/// give [10,11,12] and [20]. Seventy consecutive addresses give blocks of 61 and 9. A
		/// duplicate such as 5, 5 gives each parameter its own block. An empty list gives no
		/// blocks.
		/// </summary>
		public List<List<IParameter>> CreateBlocksOfParameters(List<IParameter> parameters)
		{
			List<List<IParameter>> blocks = new List<List<IParameter>>();

			List<IParameter> block = null;
			IParameter previousParam = null;

            
			// Sort the List by increasing MBaddress
			parameters.Sort(CompareByMBAddress);
			
			// browse all the parameters
			foreach (IParameter param in parameters)
			{
				// if "param" has not a consecutive mbAddress to the previous
				// then create a new block
				// if we reach the max Modbus block size for Option board
				if ((previousParam == null) ||
					(_GetMBAddress(param) != (_GetMBAddress(previousParam) + 1)||
					 (block.Count >= MaxBlockSize)
					 )
				   )
				{
					block = new List<IParameter>();
					blocks.Add(block);
				}
				block.Add(param);
				previousParam = param;
			}
			return blocks;
		}

        /// <summary>
        /// Opens a connection with Connect, uploads the file, then disconnects. Returns null when
        /// no connection id is obtained.
        /// </summary>
        public byte[] UploadUmasFile(string umasFilename)
        {
            byte[] content = null;

            this.Connect();
            if (connectionId != null)
            {
                content = UploadUmasFile(connectionId, umasFilename);
                this.Disconnect();
            }

            return content;
        }

        public byte[] UploadUmasFile(string connectionId, string umasFilename)
        {
            byte[] content = null;
            try
            {
                string[] path = umasFilename.Split('.');
                byte Base = byte.Parse(path[0]);
                byte Resource = byte.Parse(path[1]);
                byte Major_Block = byte.Parse(path[2]);
                byte Minor_Block = byte.Parse(path[3]);

                if (!(protocolsManager.IsInTimeout()))
                {
                    object[] result = protocolsManager.ExecuteCommunicationService("UmasUpload", connectionId, (ushort)0x00, (byte)'S', (byte)'T', Base, Resource, Major_Block, Minor_Block, (ushort)32, TIME_OUT);
                    content = (byte[])result[1];
                }
            }
            catch (Exception)
            {
            }

            return content;
        }

        /// <summary>
        /// Opens a connection with Connect, downloads the content, then disconnects; returns false
        /// when no connection id is obtained.
        /// </summary>
        public bool DownloadUmasFile(string umasFilename, byte[] content)
        {
            bool success = false;

            this.Connect();
            if (connectionId != null)
            {
                success = DownloadUmasFile(connectionId, umasFilename, content);
                this.Disconnect();
            }

            return success;
        }

        /// <summary>
        /// Parses the name like the upload overload does and reports result[0], unboxed as a bool.
        /// Any parsing or service failure is caught and gives false.
        /// </summary>
        public bool DownloadUmasFile(string connectionId, string umasFilename, byte[] content)
        {
            bool success = false;
            try
            {
                string[] path = umasFilename.Split('.');
                byte Base = byte.Parse(path[0]);
                byte Resource = byte.Parse(path[1]);
                byte Major_Block = byte.Parse(path[2]);
                byte Minor_Block = byte.Parse(path[3]);

                if (!(protocolsManager.IsInTimeout()))
                {
                    object[] result = protocolsManager.ExecuteCommunicationService("UmasDownload", connectionId, (ushort)0x00, (byte)'S', (byte)'T', Base, Resource, Major_Block, Minor_Block, (ushort)32, content, TIME_OUT);
                    success = (bool)result[0];
                }
            }
            catch (Exception)
            {
            }

            return success;
        }

		}
	}
