/*
 * Builds an XML parameter table, returned as a string, that lists the network settings and status
 * values of one of four communication setups: Ethernet, EtherNet/IP, Ethernet RSTP or Profinet.
 * DoExecute runs first on each call. It looks up the parameter managers, stores their models and
 * configurations in fields, reads the caller's arguments, and picks a builder by the data source
 * name. Each builder opens a ParameterTable with WriteHeaderInfo and wraps rows in NestedTable
 * groups with WriteGroupTable and WriteGroupTableEnd. It writes each row through WriteParameter
 * and then closes the table itself. All reads go through the configuration fields, so the builders
 * depend on DoExecute having filled them. A wrong argument count or an unknown source name yields
 * the empty table from GetXmlEmptyDataTable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.IO;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Configurations;
using System.Xml;
using RsxDtm.OB.DeviceServices.Properties;
using System.Drawing;

namespace RsxDtm.OB.DeviceServices
{
    /// <summary>
    /// CustomPrintService to print the custom maintenance data on Fastkit.
    /// </summary>
    class CustomDataToPrint : SynchronousService
    {
        #region Constants

        /// <summary>
        /// SystemDevice module element id for getting system connection status.
        /// </summary>
        private const string SystemModuleElementId = "#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel";

        /// <summary>
        /// Element ids that DoExecute appends to the kernel's domain id to locate the option
        /// board's parameter manager and the drive's parameter manager.
        /// </summary>
        private const string OBDeviceModuleElementId = "#DEV#Drive$DEV#RsxOB1#DeviceModule.CD.ParameterModel";
        private const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        /// <summary>
        /// Model name passed to GetModel on both parameter managers. The configurations used by the
        /// builders are taken from the models it returns.
        /// </summary>
        private const string DeviceParametersModel = "DeviceParameters";

        /// <summary>
        /// Element and attribute names of the output XML. The colId values written by
        /// WriteParameter must equal the ColumnHeader ids written by WriteHeaderInfo for rows to
        /// line up with columns.
        /// </summary>
        private const string _XMLELEMENT_PARAMTABLE = "ParameterTable";
        private const string _XMLELEMENT_FDTDOCVAR = "FdtDocumentVariables";
        private const string _XMLELEMENT_FDTMAPPING = "FdtMapping";
        private const string _XMLELEMENT_TABLEHEADER = "TableHeader";
        private const string _XMLELEMENT_COLUMNHEADER = "ColumnHeader";
        private const string _XMLELEMENT_NESTEDTABLE = "NestedTable";
        private const string _XMLELEMENT_PARAMETER = "Parameter";
        private const string _XMLELEMENT_ATTRIBUTE = "Attribute";
        private const string _XMLELEMENTATTRIB_ID = "id";
        private const string _XMLELEMENTATTRIB_LABEL = "label";
        private const string _XMLELEMENTATTRIB_FDTID = "fdtId";
        private const string _XMLELEMENTATTRIB_COLID = "colId";
        private const string _XMLELEMENTATTRIB_VALUE = "value";
        private const string _XMLELEMENTATTRIB_ALIGN = "align";
        private const string _XMLELEMENTATTRIB_PREFIX = "prefix";
        private const string _XMLELEMENTATTRIB_COLSPAN = "colspan";
        private const string _XMLELEMENTATTRIB_BGCOLOR = "bgcolor";
        private const string _XMLELEMENTATTRIB_FDTDESC = "descriptor";
        private const string _XMLELEMENTATTRIB_FDTDISP = "display";

        /// <summary>
        /// Data source names compared in the DoExecute switch. The match is exact and
        /// case-sensitive, and any other name leaves the empty table as the result.
        /// </summary>
        private const string _DATASOURCEID_ETHERNETCUSTOM = "EtherNetCustom";
        private const string _DATASOURCEID_ETHERNETIPCUSTOM = "EtherNetIPCustom";
        private const string _DATASOURCEID_ETHERNETRSTPCUSTOM = "EtherNetRSTPCustom";
        private const string _DATASOURCEID_PROFINETCUSTOM = "ProfinetCustom";

        /// <summary>
        /// Identifier handed to the SynchronousService base constructor.
        /// </summary>
        private const string serviceId = "CustomDataToPrint";

        #endregion Constants

        #region Members

        /// <summary>
        /// Shows whether the device is online or offline.
        /// </summary>
        private bool online;

        /// <summary>
        /// Title name for the data which is read.
        /// </summary>
        private string title;

        /// <summary>
        /// RepresentationID which decides which custom data to read.
        /// </summary>
        private string representationId;

        /// <summary>
        /// Datasource name that was the name of the menu in device for which data has been read.
        /// </summary>
        private string dataSourceId;

        /// <summary>
        /// Filled by DoExecute on each call, but only when the lookup succeeds. A failed lookup
        /// leaves the values from an earlier call in place, so the builders can still see them.
        /// </summary>
        private ParametersManagerBrick obDevicePm;
        private ParametersManagerBrick DevicePm;
        private IModel obDeviceModel;
        private IModel DeviceModel;

        /// <summary>
        /// ramConfiguration comes from the drive model. The three Ethernet configurations come from
        /// the option board model. The builders dereference them and the parameters they return
        /// without null checks, so a missing configuration or parameter surfaces as a
        /// NullReferenceException.
        /// </summary>
        private IConfiguration ramConfiguration;
        private IConfiguration ethernetConfiguration;
        private IConfiguration ethernetIPConfiguration;
        private IConfiguration ethernetRSTPConfiguration;

        /// <summary>
        /// Option board name attributes, read once in the constructor. They stay null when the
        /// system module is absent, and the as-cast gives null when the element is not an
        /// IAttribute.
        /// </summary>
        private IAttribute _optionBoard1NameAttr;
        private IAttribute _optionBoard2NameAttr;

        /// <summary>
        /// Kept so that DoExecute can reach the kernel's element provider and domain id on every
        /// call.
        /// </summary>
        private DD.SysDev.Architecture.IDeviceBrick serviceOwner;

        #endregion Members

        #region Constructor

        /// <summary>
        /// Resolves the system device module once, using the same domain-id prefix scheme that
        /// DoExecute uses for the device modules.
        /// </summary>
        public CustomDataToPrint(DD.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
            this.serviceOwner = serviceOwner;

            // GetElement is given the domain id followed by the module path. The null check below
            // skips the attribute lookups when the module is not registered.
            ParametersManagerBrick sysDevPmb = serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + SystemModuleElementId);
            if (sysDevPmb != null)
            {
                // The strings are hierarchical paths separated by '|' and are passed through
                // unchanged. Each element is cast with as, so a non-attribute element gives null
                // rather than an exception.
                _optionBoard1NameAttr = sysDevPmb.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#RsxOB1_Current|PRM#RsxOB1_Identification|ATB#RsxOB1_Name") as IAttribute;
                _optionBoard2NameAttr = sysDevPmb.GetElement("MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#RsxOB2_Current|PRM#RsxOB2_Identification|ATB#RsxOB2_Name") as IAttribute;
            }

        }
        #endregion Constructors

        #region Methods.

        // <summary>
        // Do the execution of CustomPrint The service when the service is called
        // </summary>
        // <param name="arguments">Arguments that needed to execute services</param>
        // <returns>Returns FDTData xml</returns>
        protected override object[] DoExecute(params object[] arguments)
        {

            // The parameter managers are looked up again on every call, so a module added after
            // construction is still found.
            obDevicePm = serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + OBDeviceModuleElementId);
            DevicePm = serviceOwner.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(serviceOwner.Kernel.DomainId + DeviceModuleElementId);
            // The three Ethernet configurations are set only when the option board module exists.
            // GetModel's result is used directly, so it is expected to be non-null here.
            if (obDevicePm != null)
            {
                obDeviceModel = obDevicePm.GetModel(DeviceParametersModel);
                ethernetConfiguration = obDeviceModel.GetConfiguration("Ethernet");
                ethernetIPConfiguration = obDeviceModel.GetConfiguration("EthernetIP");
                ethernetRSTPConfiguration = obDeviceModel.GetConfiguration("EthernetRSTP");
            }
            if (DevicePm != null)
            {
                DeviceModel = DevicePm.GetModel(DeviceParametersModel);
                ramConfiguration = DeviceModel.GetConfiguration("RAM");
            }   
            // Starts with the empty table, which is the result whenever the argument check fails
            // or no source name matches below.
            string xmlData = GetXmlEmptyDataTable();

            // Exactly five arguments are required, though only the first four are read. Index 0
            // must be a boxed bool, because unboxing null or another type throws. Indices 1 to 3
            // must be strings or null, since the casts throw InvalidCastException otherwise.
            if ((arguments != null) && (arguments.Length == 5))
            {
                online = (bool)arguments[0];
                this.title = (string)arguments[1];
                this.dataSourceId = (string)arguments[2];
                this.representationId = (string)arguments[3];

                // The title must be stored before this switch, because every builder passes it to
                // WriteHeaderInfo as the table id and label.
                switch (dataSourceId)
                {
                    case _DATASOURCEID_ETHERNETCUSTOM:
                        xmlData = GetEtherNetCustom();
                        break;                    
                    case _DATASOURCEID_ETHERNETIPCUSTOM:
                        xmlData = GetEtherNetIPCustom();
                        break;
                    case _DATASOURCEID_ETHERNETRSTPCUSTOM:
                        xmlData = GetEthernetRSTPCustom();
                        break;
                    case _DATASOURCEID_PROFINETCUSTOM:
                        xmlData = GetProfinetCustom();
                        break;
                }
            }

            // The caller receives a one-element array whose only item is the XML string.
            return new object[] { xmlData };
        }

        #region EtherNetCustom

        /// <summary>
        /// Writes the Ethernet source: a settings group holding a nested IP configuration group,
        /// followed by the FDR, IO scanning and web/email sections. Each later section opens and
        /// closes its own group.
        /// </summary>
        private string GetEtherNetCustom()
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))

            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                // WriteHeaderInfo leaves the ParameterTable element open. The WriteEndElement
                // after the guarded block closes it, so the table is well formed even when
                // obDeviceModel is null.
                WriteHeaderInfo(xmlWriter);
                if (obDeviceModel != null)
                {
                    #region Ethernet_Setting_Parameters
                    // The level 0 group is opened first and the level 1 group inside it. The two
                    // WriteGroupTableEnd calls further down close them innermost first.
                    WriteGroupTable(xmlWriter, Resource.GenericEthernetSettings, 0);

                    WriteGroupTable(xmlWriter, Resource.IPConfig, 1);
                    string devicename = ReadDeviceName();
                    WriteParameter(xmlWriter, "devicename", Resource.Devicename,
                        devicename);
                    string ip_one = ethernetConfiguration.GetParameter(@"EIP1").GetAttribute("Value").AsString();
                    string ip_two = ethernetConfiguration.GetParameter(@"EIP2").GetAttribute("Value").AsString();
                    string ip_three = ethernetConfiguration.GetParameter(@"EIP3").GetAttribute("Value").AsString();
                    string ip_four = ethernetConfiguration.GetParameter(@"EIP4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ipaddress", Resource.IPConfig,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetConfiguration.GetParameter(@"EIP_M1").GetAttribute("Value").AsString();
                    ip_two = ethernetConfiguration.GetParameter(@"EIP_M2").GetAttribute("Value").AsString();
                    ip_three = ethernetConfiguration.GetParameter(@"EIP_M3").GetAttribute("Value").AsString();
                    ip_four = ethernetConfiguration.GetParameter(@"EIP_M4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "subnetmask", Resource.Subnetmask,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetConfiguration.GetParameter(@"EIP_G1").GetAttribute("Value").AsString();
                    ip_two = ethernetConfiguration.GetParameter(@"EIP_G2").GetAttribute("Value").AsString();
                    ip_three = ethernetConfiguration.GetParameter(@"EIP_G3").GetAttribute("Value").AsString();
                    ip_four = ethernetConfiguration.GetParameter(@"EIP_G4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "gatewayaddress", Resource.Gatewayaddress,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetConfiguration.GetParameter(@"MIP1").GetAttribute("Value").AsString();
                    ip_two = ethernetConfiguration.GetParameter(@"MIP2").GetAttribute("Value").AsString();
                    ip_three = ethernetConfiguration.GetParameter(@"MIP3").GetAttribute("Value").AsString();
                    ip_four = ethernetConfiguration.GetParameter(@"MIP4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "masterIPAddress", Resource.IPMaster,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));                    
                    // Written as the raw stored string, without conversion to a display text.
                    string enableCommandTimeout = ethernetConfiguration.GetParameter(@"MBU_TOUT").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "EnableCommandTimeout", Resource.EnableCommandTimeout,
                        enableCommandTimeout);
                    WriteGroupTableEnd(xmlWriter);
                    WriteGroupTableEnd(xmlWriter);

                    // Called only after both settings groups are closed, so these sections sit
                    // beside the settings group rather than inside it.
                    WriteFDRInformation(xmlWriter);

                    WriteIOScanningForEthernet(xmlWriter);

                    WriteWebEmailInformation(xmlWriter);
                    #endregion
                }
                // Closes the ParameterTable opened by WriteHeaderInfo.
                xmlWriter.WriteEndElement();
            }

            // Read after the using blocks end, so the disposed writer has flushed everything into
            // the builder.
            return stringBuilder.ToString();
        }

        #endregion

        #region Ethernet/IPCustom

        /// <summary>
        /// Writes the EtherNet/IP source: settings with a nested IP configuration group, followed
        /// by IO scanning and web/email sections. All values come from ethernetIPConfiguration,
        /// except the device name and the IO scanning data, which come from ramConfiguration.
        /// </summary>
        private string GetEtherNetIPCustom()
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))

            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                WriteHeaderInfo(xmlWriter);
                if (obDeviceModel != null)
                {
                    #region Ethernet_Setting_Parameters
                    WriteGroupTable(xmlWriter, Resource.EthernetIPSettings, 0);
                    // RDS packs data rate and duplex into one number. Convert.ToInt32 throws
                    // FormatException if the stored text is not an integer.
                    int speed_duplex = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"RDS").GetAttribute("Value").AsString());
                    // The data rate is (RDS - 1) shifted right by one. RDS 1 or 2 gives 0
                    // (TenMBps) and 3 or 4 gives 1 (HundredMBPs). RDS 0 gives -1, which
                    // Enum.ToString prints as "-1" because no member has that value.
                    WriteParameter(xmlWriter, "DATA_RATE", Resource.DATA_RATE, ((DataRate)((speed_duplex - 1) >> 1)).ToString());
                    // Duplex is the low bit of RDS - 1. RDS 1 and 3 give 0 (Full), and RDS 2 and 4
                    // give 1 (Half).
                    WriteParameter(xmlWriter, "DUPLEX_MODE", Resource.DUPLEX_MODE, ((DuplexMode)((speed_duplex - 1) & 1)).ToString());
                    string value = ethernetIPConfiguration.GetParameter(@"IPM").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IP_MODE", Resource.IP_MODE, value);

                    // The IP configuration group opens inside the settings group. The two ends
                    // after the MAC row close the IP group first and then the settings group.
                    WriteGroupTable(xmlWriter, Resource.IPConfig, 1);
                    string ip_one = ethernetIPConfiguration.GetParameter(@"IPC1").GetAttribute("Value").AsString();
                    string ip_two = ethernetIPConfiguration.GetParameter(@"IPC2").GetAttribute("Value").AsString();
                    string ip_three = ethernetIPConfiguration.GetParameter(@"IPC3").GetAttribute("Value").AsString();
                    string ip_four = ethernetIPConfiguration.GetParameter(@"IPC4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ipaddress", Resource.IPConfig,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetIPConfiguration.GetParameter(@"IPM1").GetAttribute("Value").AsString();
                    ip_two = ethernetIPConfiguration.GetParameter(@"IPM2").GetAttribute("Value").AsString();
                    ip_three = ethernetIPConfiguration.GetParameter(@"IPM3").GetAttribute("Value").AsString();
                    ip_four = ethernetIPConfiguration.GetParameter(@"IPM4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "subnetmask", Resource.Subnetmask,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetIPConfiguration.GetParameter(@"IPG1").GetAttribute("Value").AsString();
                    ip_two = ethernetIPConfiguration.GetParameter(@"IPG2").GetAttribute("Value").AsString();
                    ip_three = ethernetIPConfiguration.GetParameter(@"IPG3").GetAttribute("Value").AsString();
                    ip_four = ethernetIPConfiguration.GetParameter(@"IPG4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "gatewayaddress", Resource.Gatewayaddress,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));

                    //Enable Web/email is included in EIP.
                    value = ethernetIPConfiguration.GetParameter(@"EWE").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "SERVICES_EWE", Resource.SERVICES_EWE, value);

                    // Built from the PAN parameters of ramConfiguration, not from the EtherNet/IP
                    // configuration.
                    string devicename = ReadDeviceName();
                    WriteParameter(xmlWriter, "devicename", Resource.Devicename,
                        devicename);

                    // Each byte prints as two hex digits, so bytes 0, 128 and 10 print as
                    // "00-80-0A". Convert.ToInt32 throws FormatException on a non-numeric value.
                    int mac_address_one = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"MAC1").GetAttribute("Value").AsString());
                    String Hex1 = mac_address_one.ToString("X2");

                    int mac_address_two = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"MAC2").GetAttribute("Value").AsString());
                    String Hex2 = mac_address_two.ToString("X2");

                    int mac_address_three = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"MAC3").GetAttribute("Value").AsString());
                    String Hex3 = mac_address_three.ToString("X2");

                    int mac_address_four = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"MAC4").GetAttribute("Value").AsString());
                    String Hex4 = mac_address_four.ToString("X2");

                    int mac_address_five = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"MAC5").GetAttribute("Value").AsString());
                    String Hex5 = mac_address_five.ToString("X2");

                    int mac_address_six = Convert.ToInt32(ethernetIPConfiguration.GetParameter(@"MAC6").GetAttribute("Value").AsString());
                    String Hex6 = mac_address_six.ToString("X2");

                    // Joins the six two-digit hex strings with dashes. A stored value above 255
                    // prints more than two digits; for example, 300 becomes "12C".
                    WriteParameter(xmlWriter, "MACAddress", Resource.MACAddress,
                        String.Format("{0}-{1}-{2}-{3}-{4}-{5}", Hex1, Hex2, Hex3, Hex4, Hex5, Hex6));
                    WriteGroupTableEnd(xmlWriter);
                    WriteGroupTableEnd(xmlWriter);

                    // Both sections open their own level 0 groups after the settings group is
                    // closed.
                    WriteIOScanningForEIP(xmlWriter);
                    WriteWebEmailInformationForEIP(xmlWriter);
                    #endregion
                }
                // Closes the ParameterTable left open by WriteHeaderInfo.
                xmlWriter.WriteEndElement();
            }

            return stringBuilder.ToString();
        }
        #endregion

        #region EtherNetRSTPCustom

        /// <summary>
        /// Writes the Ethernet RSTP source as two level 0 groups, settings and monitoring, with no
        /// nested group. Most values are copied as their raw stored strings.
        /// </summary>
        private string GetEthernetRSTPCustom()
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))

            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                WriteHeaderInfo(xmlWriter);
                if (obDeviceModel != null)
                {
                    #region Ethernet_RSTP_Setting_Parameters
                    // Unlike the other Ethernet builders, all settings rows go into this single
                    // group, including the IP address, subnet mask and gateway.
                    WriteGroupTable(xmlWriter, Resource.EthernetRSTPSettingParameters, 0);
                    string devicename = ReadDeviceName();
                    WriteParameter(xmlWriter, "devicename", Resource.Devicename,
                        devicename);
                    // The value is printed as stored. No rate or duplex decoding is applied here,
                    // unlike the EtherNet/IP builder.
                    string value = ethernetRSTPConfiguration.GetParameter(@"RDS").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "RDS", Resource.RDS,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"RDSR").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "RDSR", Resource.RDSR,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"ETHM").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ETHM", Resource.ETHM,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"IPM").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IP_MODE", Resource.IP_MODE,
                        value);
                    string ip_one = ethernetRSTPConfiguration.GetParameter(@"EIP1").GetAttribute("Value").AsString();
                    string ip_two = ethernetRSTPConfiguration.GetParameter(@"EIP2").GetAttribute("Value").AsString();
                    string ip_three = ethernetRSTPConfiguration.GetParameter(@"EIP3").GetAttribute("Value").AsString();
                    string ip_four = ethernetRSTPConfiguration.GetParameter(@"EIP4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ipaddress", Resource.IPConfig,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetRSTPConfiguration.GetParameter(@"EIP_M1").GetAttribute("Value").AsString();
                    ip_two = ethernetRSTPConfiguration.GetParameter(@"EIP_M2").GetAttribute("Value").AsString();
                    ip_three = ethernetRSTPConfiguration.GetParameter(@"EIP_M3").GetAttribute("Value").AsString();
                    ip_four = ethernetRSTPConfiguration.GetParameter(@"EIP_M4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "subnetmask", Resource.Subnetmask,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ethernetRSTPConfiguration.GetParameter(@"EIP_G1").GetAttribute("Value").AsString();
                    ip_two = ethernetRSTPConfiguration.GetParameter(@"EIP_G2").GetAttribute("Value").AsString();
                    ip_three = ethernetRSTPConfiguration.GetParameter(@"EIP_G3").GetAttribute("Value").AsString();
                    ip_four = ethernetRSTPConfiguration.GetParameter(@"EIP_G4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "gatewayaddress", Resource.Gatewayaddress,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    value = ethernetRSTPConfiguration.GetParameter(@"FDR_ACTION").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FDR_ACTION", Resource.FDRAction,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"FDR_ASTIM").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FDRT", Resource.FDRT,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"EWE").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "SERVICES_EWE", Resource.SERVICES_EWE,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"FDRVAL").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FDR_VALIDATION", Resource.FDR_VALIDATION,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"FDR_AUTOS").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FDR_AUTOSAVE", Resource.FDRAutoSaving,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"FDR_FDFT").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FDR_FILEERROR", Resource.FDR_FILEERROR,
                        value);
                    value = ethernetRSTPConfiguration.GetParameter(@"FDRLCL").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ETHERNET_LOCAL_CONFIG", Resource.FDRLCL,
                        value);
                    WriteGroupTableEnd(xmlWriter);                    
                    
                    // The monitoring rows below are written only when their parameter exists in
                    // ethernetRSTPConfiguration, so a configuration without them still produces a
                    // table without throwing.
                    WriteGroupTable(xmlWriter, Resource.EthernetRSTPMonitoringParameters, 0);
                    // GetParameter is called once to test for presence and again to read the
                    // value. The check needs only the first call to return non-null.
                    IParameter param = ethernetRSTPConfiguration.GetParameter("ARD");
                    if (param != null)
                    {
                        value = ethernetRSTPConfiguration.GetParameter(@"ARD").GetAttribute("Value").AsString();
                        WriteParameter(xmlWriter, "ARD", Resource.ARD,
                            value);
                    }
                    param = ethernetRSTPConfiguration.GetParameter("ARDR");
                    if (param != null)
                    {
                        value = ethernetRSTPConfiguration.GetParameter(@"ARDR").GetAttribute("Value").AsString();
                        WriteParameter(xmlWriter, "ARDR", Resource.ARDR,
                            value);
                    }
                    param = ethernetRSTPConfiguration.GetParameter("CIO3");
                    if (param != null)
                    {
                        value = ramConfiguration.GetParameter(@"CIO3").GetAttribute("Value").AsString();
                        WriteParameter(xmlWriter, "CIO3", Resource.CIO3,
                            value);
                    }
                    param = ethernetRSTPConfiguration.GetParameter("FDR_STATE");
                    if (param != null)
                    {
                        value = ethernetRSTPConfiguration.GetParameter(@"FDR_STATE").GetAttribute("Value").AsString();
                        WriteParameter(xmlWriter, "FDR_STATE", Resource.FDR_STATE,
                            value);
                    }
                    param = ethernetRSTPConfiguration.GetParameter("FDR_ERROR");
                    if (param != null)
                    {
                        value = ethernetRSTPConfiguration.GetParameter(@"FDR_ERROR").GetAttribute("Value").AsString();
                        WriteParameter(xmlWriter, "FDR_ERROR", Resource.FDR_ERROR,
                            value);
                    }
                    // AsHexString supplies the hex text, and ToUpperInvariant only changes the
                    // case of its letters before the six parts are joined with dashes.
                    string mac_address_one = ethernetRSTPConfiguration.GetParameter(@"MAC1").GetAttribute("Value").AsHexString().ToUpperInvariant();
                    string mac_address_two = ethernetRSTPConfiguration.GetParameter(@"MAC2").GetAttribute("Value").AsHexString().ToUpperInvariant();
                    string mac_address_three = ethernetRSTPConfiguration.GetParameter(@"MAC3").GetAttribute("Value").AsHexString().ToUpperInvariant();
                    string mac_address_four = ethernetRSTPConfiguration.GetParameter(@"MAC4").GetAttribute("Value").AsHexString().ToUpperInvariant();
                    string mac_address_five = ethernetRSTPConfiguration.GetParameter(@"MAC5").GetAttribute("Value").AsHexString().ToUpperInvariant();
                    string mac_address_six = ethernetRSTPConfiguration.GetParameter(@"MAC6").GetAttribute("Value").AsHexString().ToUpperInvariant();
                    WriteParameter(xmlWriter, "MACAddress", Resource.MACAddress,
                        String.Format("{0}-{1}-{2}-{3}-{4}-{5}", mac_address_one, mac_address_two, mac_address_three, mac_address_four, mac_address_five, mac_address_six));
                    // The FDR server address is joined in order 1, 2, 3, 4 here, unlike
                    // WriteFDRInformation, which puts FDR4 first.
                    ip_one = ethernetRSTPConfiguration.GetParameter(@"FDR1").GetAttribute("Value").AsString();
                    ip_two = ethernetRSTPConfiguration.GetParameter(@"FDR2").GetAttribute("Value").AsString();
                    ip_three = ethernetRSTPConfiguration.GetParameter(@"FDR3").GetAttribute("Value").AsString();
                    ip_four = ethernetRSTPConfiguration.GetParameter(@"FDR4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FDR_SERVER_IP", Resource.FDR_SERVER_IP,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    WriteGroupTableEnd(xmlWriter);
                    #endregion
                }
                xmlWriter.WriteEndElement();
            }
            return stringBuilder.ToString();
        }
        #endregion

        #region Profinet custom

        /// <summary>
        /// Writes the Profinet source as a settings group and a monitoring group. Every value is
        /// read from ramConfiguration of the drive model, so the guard checks DeviceModel rather
        /// than the option board model.
        /// </summary>
        private string GetProfinetCustom()
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))

            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                WriteHeaderInfo(xmlWriter);
                // When the drive model is missing, only the header is written and the table is
                // closed empty.
                if (DeviceModel != null)
                {
                    #region Profinet_Setting_Parameters
                    WriteGroupTable(xmlWriter, Resource.ProfinetSettingParameters, 0);
                    string devicename = ReadDeviceName();
                    WriteParameter(xmlWriter, "devicename", Resource.Devicename,
                        devicename);
                    // Values are printed as their raw stored strings, not as display texts.
                    string value = ramConfiguration.GetParameter(@"IPM").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IP_MODE", Resource.IP_MODE, value);
                    string ip_one = ramConfiguration.GetParameter(@"IPC1").GetAttribute("Value").AsString();
                    string ip_two = ramConfiguration.GetParameter(@"IPC2").GetAttribute("Value").AsString();
                    string ip_three = ramConfiguration.GetParameter(@"IPC3").GetAttribute("Value").AsString();
                    string ip_four = ramConfiguration.GetParameter(@"IPC4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ipaddress", Resource.IPConfig,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ramConfiguration.GetParameter(@"IPM1").GetAttribute("Value").AsString();
                    ip_two = ramConfiguration.GetParameter(@"IPM2").GetAttribute("Value").AsString();
                    ip_three = ramConfiguration.GetParameter(@"IPM3").GetAttribute("Value").AsString();
                    ip_four = ramConfiguration.GetParameter(@"IPM4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "subnetmask", Resource.Subnetmask,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    ip_one = ramConfiguration.GetParameter(@"IPG1").GetAttribute("Value").AsString();
                    ip_two = ramConfiguration.GetParameter(@"IPG2").GetAttribute("Value").AsString();
                    ip_three = ramConfiguration.GetParameter(@"IPG3").GetAttribute("Value").AsString();
                    ip_four = ramConfiguration.GetParameter(@"IPG4").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "gatewayaddress", Resource.Gatewayaddress,
                        String.Format("{0}.{1}.{2}.{3}", ip_one, ip_two, ip_three, ip_four));
                    value = ramConfiguration.GetParameter(@"IPAT").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IPAR_TIMER_SETTING", Resource.IPAR_TIMER_SETTING, value);
                    value = ramConfiguration.GetParameter(@"EWE").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "SERVICES_EWE", Resource.SERVICES_EWE, value);
                    value = ramConfiguration.GetParameter(@"IPAV").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IPAR_SERVICE", Resource.IPAR_SERVICE, value);
                    value = ramConfiguration.GetParameter(@"IPAS").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "AUTOSAVE_SERVICE", Resource.AUTOSAVE_SERVICE, value);
                    value = ramConfiguration.GetParameter(@"ICFG").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "SERVER_CONFIG", Resource.SERVER_CONFIG, value);
                    value = ramConfiguration.GetParameter(@"IPAF").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "FAULT_MGMNT", Resource.FAULT_MGMNT, value);
                    WriteGroupTableEnd(xmlWriter);

                    // Second level 0 group, opened after the settings group has been closed.
                    WriteGroupTable(xmlWriter, Resource.ProfinetMonitoringParameters, 0);
                    value = ramConfiguration.GetParameter(@"IPAE").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IPAR_STATUS", Resource.IPAR_STATUS, value);
                    value = ramConfiguration.GetParameter(@"IPAD").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IPAR_ERROR", Resource.IPAR_ERROR, value);
                    value = ramConfiguration.GetParameter(@"PRFL").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "IPAR_PROFILE", Resource.IPAR_PROFILE, value);
                    value = ramConfiguration.GetParameter(@"ERR").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "ETHERNET_ERROR", Resource.ETHERNET_ERROR, value);
                    // Only three MAC parameters are joined here, each printed as stored and
                    // separated by dashes.
                    string mac_address_one = ramConfiguration.GetParameter(@"MAC1").GetAttribute("Value").AsString();
                    string mac_address_two = ramConfiguration.GetParameter(@"MAC2").GetAttribute("Value").AsString();
                    string mac_address_three = ramConfiguration.GetParameter(@"MAC3").GetAttribute("Value").AsString();
                    WriteParameter(xmlWriter, "MACAddress", Resource.MACAddress,
                        String.Format("{0}-{1}-{2}", mac_address_one, mac_address_two, mac_address_three));
                    WriteGroupTableEnd(xmlWriter);
                    #endregion
                }
                xmlWriter.WriteEndElement();
            }
            return stringBuilder.ToString();
        }
        #endregion

        #region WriteHeaderInfo for IO scanning information
        /// <summary>
        /// Writes an IO scanning table header with four columns, LongLabel, Code, CurrentValue and
        /// ParamName, under a fixed id and label. It leaves the ParameterTable element open, so a
        /// caller must close it with WriteEndElement.
        /// </summary>
        private void WriteHeaderInfoForIOScan(XmlTextWriter xmlWriter)
        {
            // Maps each FDT document variable to the attribute name written as fdtId. Only
            // Descriptor and Display are listed.
            Dictionary<eFdtDocVariable, string> dictAttributes = new Dictionary<eFdtDocVariable, string>()
                {
                    { eFdtDocVariable.FdtDocVar_Descriptor, _XMLELEMENTATTRIB_FDTDESC},
                    { eFdtDocVariable.FdtDocVar_Display, _XMLELEMENTATTRIB_FDTDISP}
                };

            // Fixed id and label, unlike WriteHeaderInfo, which uses the title supplied to
            // DoExecute.
            xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "IOScanning");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "IOScanning");
            xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);

            // A mapping is written only when GetFdtDocumentVariableMapping returns a non-empty
            // name. Both listed keys have one, so two FdtMapping elements are produced.
            foreach (eFdtDocVariable fdtDocVar in dictAttributes.Keys)
            {
                string fdtVariableName = GetFdtDocumentVariableMapping(fdtDocVar);

                if (!String.IsNullOrEmpty(fdtVariableName))
                {
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTMAPPING);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_FDTID, dictAttributes[fdtDocVar]);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, fdtVariableName);
                    xmlWriter.WriteEndElement();
                }
            }

            xmlWriter.WriteEndElement();

            // The ColumnHeader ids define the columns. WriteParameter fills only LongLabel and
            // CurrentValue, so rows leave Code and ParamName empty.
            xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);

            xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "LongLabel");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resource.LongLabel);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Code");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Code");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "CurrentValue");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resource.CurrentValue);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "ParamName");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "ParamName");
            xmlWriter.WriteEndElement();


            // Closes TableHeader. ParameterTable stays open.
            xmlWriter.WriteEndElement();
        }
        #endregion

        #region Write the generic Custom count and custom info
        // <summary> 
        // Write the header information of the Fastkit 
        // </summary> 
        // <param name="XmlWriter">xmlWriter to write</param> 
        private void WriteHeaderInfo(XmlTextWriter xmlWriter)
        {
            // Same mapping as the IO scanning header. Descriptor maps to the LongLabel column and
            // Display maps to the CurrentValue column.
            Dictionary<eFdtDocVariable, string> dictAttributes = new Dictionary<eFdtDocVariable, string>()
                {
                    { eFdtDocVariable.FdtDocVar_Descriptor, _XMLELEMENTATTRIB_FDTDESC},
                    { eFdtDocVariable.FdtDocVar_Display, _XMLELEMENTATTRIB_FDTDISP}
                };

            // The title argument becomes both the table id and its label. Every builder calls this
            // first, so the ParameterTable stays open until that builder closes it.
            xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, this.title);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, this.title);
            xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);

            foreach (eFdtDocVariable fdtDocVar in dictAttributes.Keys)
            {
                // Only non-empty names are written, so adding a key with no mapping to the
                // dictionary writes nothing for it.
                string fdtVariableName = GetFdtDocumentVariableMapping(fdtDocVar);

                if (!String.IsNullOrEmpty(fdtVariableName))
                {
                    xmlWriter.WriteStartElement(_XMLELEMENT_FDTMAPPING);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_FDTID, dictAttributes[fdtDocVar]);
                    xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, fdtVariableName);
                    xmlWriter.WriteEndElement();
                }
            }

            // Closes FdtDocumentVariables before the TableHeader starts.
            xmlWriter.WriteEndElement();

            // Two columns, whose ids match the two colId values written by WriteParameter.
            xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);

            xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "LongLabel");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resource.LongLabel);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement(_XMLELEMENT_COLUMNHEADER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "CurrentValue");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, Resource.CurrentValue);
            xmlWriter.WriteEndElement();

            // Closes TableHeader only. The ParameterTable stays open for the caller's groups and
            // rows.
            xmlWriter.WriteEndElement();
        }
        #endregion

        #region Summary
        // <summary> 
        // Write the web and email information 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private void WriteWebEmailInformation(XmlTextWriter xmlWriter)
        {
            // Writes the Ethernet web and email group at level 0. It reads only
            // ethernetConfiguration, which must already be set by DoExecute.
            WriteGroupTable(xmlWriter, Resource.WebAndEmailConfiguration, 0);
            #region Setting parameters info
            string IP_ADL1 = ethernetConfiguration.GetParameter("IPMAIL_ADL1").GetAttribute("Value").AsString();
            string IP_ADL2 = ethernetConfiguration.GetParameter("IPMAIL_ADL2").GetAttribute("Value").AsString();
            string IP_ADL3 = ethernetConfiguration.GetParameter("IPMAIL_ADL3").GetAttribute("Value").AsString();
            string IP_ADL4 = ethernetConfiguration.GetParameter("IPMAIL_ADL4").GetAttribute("Value").AsString();
            WriteParameter(xmlWriter, "emailserveripaddress", Resource.EmailIPServerAddress,
                String.Format("{0}.{1}.{2}.{3}", IP_ADL4, IP_ADL1, IP_ADL2, IP_ADL3));

            // The address is held one character code per parameter, over 85 parameters numbered 0
            // to 84. Every parameter in that range must exist, or the chained calls throw.
            StringBuilder emailMsg = new StringBuilder();
            int emailSourceVal = 0;
            for (int i = 0; i < 85; i++)
            {
                // Convert.ToInt32 throws FormatException if a stored value is not an integer.
                emailSourceVal = Convert.ToInt32(ethernetConfiguration.GetParameter("ADDMAILEXP_" + i).GetAttribute("Value").AsString());
                // Zero codes are skipped wherever they appear, not treated as an end marker. For
                // example, 72, 0 and 105 give "Hi".
                if (emailSourceVal != 0)
                {
                    emailMsg.Append(((char)emailSourceVal).ToString());
                }
            }
            WriteParameter(xmlWriter, "emailFrom", Resource.EmailFrom, emailMsg.ToString());

            emailMsg = new StringBuilder();
            emailSourceVal = 0;
            for (int i = 0; i < 85; i++)
            {
                emailSourceVal = Convert.ToInt32(ethernetConfiguration.GetParameter("ADDMAILDEST_" + i).GetAttribute("Value").AsString());
                if (emailSourceVal != 0)
                {
                    emailMsg.Append(((char)emailSourceVal).ToString());
                }
            }
            WriteParameter(xmlWriter, "emailDestination", Resource.EmailDestination, emailMsg.ToString());

            // AsDisplayedValue is used here, so the row shows the display text rather than the raw
            // stored value.
            string emailActivation = ethernetConfiguration.GetParameter("ACTMAIL").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "emailActivation", Resource.EmailActivation,
                emailActivation);
            #endregion
            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region Summary
        // <summary> 
        // Write the web and email information 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private void WriteWebEmailInformationForEIP(XmlTextWriter xmlWriter)
        {
            // Writes the EtherNet/IP web and email group at level 0. The ReadEWE and ReadESP calls
            // emit rows of their own inside this group.
            WriteGroupTable(xmlWriter, Resource.WebAndEmailConfiguration, 0);
            #region Setting parameters info
            // ReadEWE writes its EnableWeb and EnableEmail rows first and returns string.Empty.
            // That empty string becomes the value of the ENABLE_WEB_EMAIL row.
            string ewe = ReadEWE(xmlWriter);
            WriteParameter(xmlWriter, "ENABLE_WEB_EMAIL", Resource.ENABLE_WEB_EMAIL, ewe);
            // ReadESP writes four flag rows before this one and returns string.Empty, which
            // becomes the EMAIL_SETTING value.
            string esp = ReadESP(xmlWriter);
            WriteParameter(xmlWriter, "EMAIL_SETTING", Resource.EMAIL_SETTING, esp);

            // The address is joined with IPE4 first, then IPE1, IPE2 and IPE3, in the same order
            // as the Ethernet email server address.
            string IP_ADL1 = ethernetIPConfiguration.GetParameter("IPE1").GetAttribute("Value").AsString();
            string IP_ADL2 = ethernetIPConfiguration.GetParameter("IPE2").GetAttribute("Value").AsString();
            string IP_ADL3 = ethernetIPConfiguration.GetParameter("IPE3").GetAttribute("Value").AsString();
            string IP_ADL4 = ethernetIPConfiguration.GetParameter("IPE4").GetAttribute("Value").AsString();
            WriteParameter(xmlWriter, "emailserveripaddress", Resource.EmailIPServerAddress,
                String.Format("{0}.{1}.{2}.{3}", IP_ADL4, IP_ADL1, IP_ADL2, IP_ADL3));

            StringBuilder emailMsg = new StringBuilder();
            int emailSourceVal = 0;
            // The AMD0 to AMD84 parameters each hold one character code. Zero codes are dropped,
            // and the others are cast to char and appended in index order.
            for (int i = 0; i < 85; i++)
            {
                emailSourceVal = Convert.ToInt32(ethernetIPConfiguration.GetParameter("AMD" + i).GetAttribute("Value").AsString());
                if (emailSourceVal != 0)
                {
                    emailMsg.Append(((char)emailSourceVal).ToString());
                }
            }
            WriteParameter(xmlWriter, "EMAIL_ADDRESS", Resource.EMAIL_ADDRESS, emailMsg.ToString());

            emailMsg = new StringBuilder();
            emailSourceVal = 0;
            // The same decoding, applied to the AME0 to AME84 parameters.
            for (int i = 0; i < 85; i++)
            {
                emailSourceVal = Convert.ToInt32(ethernetIPConfiguration.GetParameter("AME" + i).GetAttribute("Value").AsString());
                if (emailSourceVal != 0)
                {
                    emailMsg.Append(((char)emailSourceVal).ToString());
                }
            }
            WriteParameter(xmlWriter, "EMAIL_ADDRESS_VIRTUAL", Resource.EMAIL_ADDRESS_VIRTUAL, emailMsg.ToString());
            #endregion
            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region Summary
        // <summary> 
        // Write the IO scanning information 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private void WriteIOScanningForEIP(XmlTextWriter xmlWriter)
        {
            // The outer level 0 group holds two nested groups, output then input. The last two
            // WriteGroupTableEnd calls close the input group and then this group.
            WriteGroupTable(xmlWriter, Resource.IOScanningInformation, 0);

            WriteGroupTable(xmlWriter, Resource.OutputScanning, 0);

            // Fixed rows whose values are literal texts, not read from any configuration.
            WriteParameter(xmlWriter, "CTRL_WORD", Resource.CTRL_WORD, "Control Word");
            WriteParameter(xmlWriter, "VELOCITY_SETPOINT", Resource.VELOCITY_SETPOINT, "Velocity Setpoint");

            string mnemo = string.Empty;
            string longLabel = string.Empty;
            ushort address = 0;

            // For Output scanning 
            for (int i = 1; i <= 8; i++)
            {
                // Both are reset per slot, so a slot with no matching address prints empty texts
                // instead of the previous slot's match.
                mnemo = longLabel = string.Empty;
                // Scans every parameter of ramConfiguration for each slot. When several share the
                // address, the last one enumerated wins.
                foreach (IParameter parameter in ramConfiguration.GetParameters())
                {
                    // Convert.ToUInt16 throws OverflowException for a value outside 0 to 65535,
                    // and the chained call throws if a parameter has no mbAddress attribute.
                    address = Convert.ToUInt16(parameter.GetAttribute("mbAddress").AsObject());
                    // The slot's NCA value is parsed as an integer and compared with the
                    // parameter's mbAddress. It is re-read on every pass of the inner loop.
                    if (Convert.ToInt32(ramConfiguration.GetParameter("NCA" + i).GetAttribute("Value").AsString()) == address)
                    {
                        mnemo = parameter.GetAttribute("Mnemo").AsString();
                        longLabel = (parameter.GetAttribute("LongLabel") != null) ? parameter.GetAttribute("LongLabel").AsString() : string.Empty;
                    }
                }

                // Row labels read "NC3 " followed by the ScanOutput text and the slot number.
                // Values read "mnemonic - stored address - long label", for example "X - 8501 -
                // Y", or " - 8501 - " when nothing matches.
                WriteParameter(xmlWriter, "NCA" + i, "NC" + i + " " + Resource.ScanOutput + i,
                    mnemo + " - " + ramConfiguration.GetParameter("NCA" + i).GetAttribute("Value").AsString() + " - " + longLabel);
            }

            // Closes the output group so that the input group becomes its sibling inside the IO
            // scanning group.
            WriteGroupTableEnd(xmlWriter);

            WriteGroupTable(xmlWriter, Resource.InputScanning, 0);

            // Fixed rows with literal values, as in the output section.
            WriteParameter(xmlWriter, "STATUS_WORD", Resource.STATUS_WORD, "Status Word");
            WriteParameter(xmlWriter, "ID_CEIP_IO_", Resource.ID_CEIP_IO_, "ID_CEIP_IO_");

            // For Input Scanning 
            for (int i = 1; i <= 8; i++)
            {
                // Reset per slot, for the same reason as in the output loop.
                mnemo = longLabel = string.Empty;
                foreach (IParameter parameter in ramConfiguration.GetParameters())
                {
                    address = Convert.ToUInt16(parameter.GetAttribute("mbAddress").AsObject());
                    if (Convert.ToInt32(ramConfiguration.GetParameter("NMA" + i).GetAttribute("Value").AsString()) == address)
                    {
                        mnemo = parameter.GetAttribute("Mnemo").AsString();
                        longLabel = (parameter.GetAttribute("LongLabel") != null) ? parameter.GetAttribute("LongLabel").AsString() : string.Empty;
                    }
                }

                // Same layout as the output rows, using the NMA parameters and the ScanInput
                // label.
                WriteParameter(xmlWriter, "NMA" + i, "NM" + i + " " + Resource.ScanInput + i,
                    mnemo + " - " + ramConfiguration.GetParameter("NMA" + i).GetAttribute("Value").AsString() + " - " + longLabel);
            }

            // Closes the input group first and then the outer IO scanning group.
            WriteGroupTableEnd(xmlWriter);
            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region Summary
        // <summary> 
        // Write the IO scanning information 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private void WriteIOScanningForEthernet(XmlTextWriter xmlWriter)
        {
            // Writes the Ethernet IO scanning group. Each of ten output and ten input slots names
            // a parameter by mnemonic, and each row reports that mnemonic with its address and
            // label from ramConfiguration.
            WriteGroupTable(xmlWriter, Resource.IOScanningInformation, 0);
            // The displayed value is expected to be numeric text. Convert.ToInt32 throws
            // FormatException on any other text.
            string iosact = ethernetConfiguration.GetParameter("IOSACT").GetAttribute("Value").AsDisplayedValue();
            // 0 prints NO and 1 prints YES. Any other integer prints as its number, because NoYes
            // has no member for it.
            iosact = ((NoYes)Convert.ToInt32(iosact)).ToString();
            WriteParameter(xmlWriter, "EnableIOScan", Resource.EnableIOScan, iosact);
            // The output group opens inside the IO scanning group. The last two ends close the
            // input group and then the outer group.
            WriteGroupTable(xmlWriter, Resource.OutputScanning, 0);
            string mnemo = string.Empty;
            string longLabel = string.Empty;
            ushort address = 0;

            // For Output scanning 
            for (int i = 1; i <= 10; i++)
            {
                // The address and label are reset per slot. mnemo is overwritten by every
                // parameter the inner loop visits.
                address = 0; longLabel = string.Empty;
                // Matches on the Mnemo text rather than on an address. When several parameters
                // match, the last one enumerated supplies the address and label.
                foreach (IParameter parameter in ramConfiguration.GetParameters())
                {
                    mnemo = parameter.GetAttribute("Mnemo").AsString();
                    // The comparison is an exact, case-sensitive string equality between the
                    // slot's stored value and the parameter's mnemonic.
                    if (ethernetConfiguration.GetParameter("IOAO" + i).GetAttribute("Value").AsString() == mnemo)
                    {
                        // A matching parameter without an mbAddress attribute reports address 0. A
                        // missing LongLabel gives an empty label.
                        address = (parameter.GetAttribute("mbAddress") != null) ? Convert.ToUInt16(parameter.GetAttribute("mbAddress").AsObject()) : (ushort)0;
                        longLabel = (parameter.GetAttribute("LongLabel") != null) ? parameter.GetAttribute("LongLabel").AsString() : string.Empty;
                    }
                }
                // A null Value attribute is read as an empty string, so a slot without a value
                // still produces a row.
                string parameterVal = (ethernetConfiguration.GetParameter("IOAO" + i).GetAttribute("Value") != null) ? ethernetConfiguration.GetParameter("IOAO" + i).GetAttribute("Value").AsString() : string.Empty;
                // A slot that is empty or a single space is treated as unassigned. Any address or
                // label left by a match is cleared, so the row shows 0 and no label.
                if (String.IsNullOrEmpty(parameterVal) || parameterVal == " ")
                {
                    address = 0;
                    longLabel = string.Empty;
                }
                // A row reads "Parameter 1" with a value such as "X - 3201 - Y". An unassigned
                // slot prints " - 0 - ".
                WriteParameter(xmlWriter, "IOAO" + i, "Parameter " + i,
                    parameterVal + " - " + address + " - " + longLabel);
            }

            // Closes the output group before the input group opens at the same level.
            WriteGroupTableEnd(xmlWriter);

            // The input slots use the IOAI parameters and follow the same matching and clearing
            // rules as the output slots.
            WriteGroupTable(xmlWriter, Resource.InputScanning, 0);

            // For Input Scanning 
            for (int i = 1; i <= 10; i++)
            {
                // Reset per slot, as in the output loop.
                address = 0; longLabel = string.Empty;
                foreach (IParameter parameter in ramConfiguration.GetParameters())
                {
                    mnemo = parameter.GetAttribute("Mnemo").AsString();
                    if (ethernetConfiguration.GetParameter("IOAI" + i).GetAttribute("Value").AsString() == mnemo)
                    {
                        address = (parameter.GetAttribute("mbAddress") != null) ? Convert.ToUInt16(parameter.GetAttribute("mbAddress").AsObject()) : (ushort)0;
                        longLabel = (parameter.GetAttribute("LongLabel") != null) ? parameter.GetAttribute("LongLabel").AsString() : string.Empty;
                    }
                }
                // A null Value attribute becomes an empty string, which the blank check below
                // treats as unassigned.
                string parameterVal = (ethernetConfiguration.GetParameter("IOAI" + i).GetAttribute("Value") != null) ? ethernetConfiguration.GetParameter("IOAI" + i).GetAttribute("Value").AsString() : string.Empty;
                if (String.IsNullOrEmpty(parameterVal) || parameterVal == " ")
                {
                    address = 0;
                    longLabel = string.Empty;
                }
                WriteParameter(xmlWriter, "IOAI" + i, "Parameter " + i,
                    parameterVal + " - " + address + " - " + longLabel);
            }

            // Closes the input group and then the IO scanning group.
            WriteGroupTableEnd(xmlWriter);
            WriteGroupTableEnd(xmlWriter);

        }
        #endregion

        #region Summary
        // <summary> 
        // Read the ESP parameters 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private string ReadESP(XmlTextWriter xmlWriter)
        {
            // Splits ESP into four bit flags and writes one YES/NO row for each. The returned
            // string is left empty.
            string paramVal = string.Empty;
            // Convert.ToInt32 throws FormatException if the stored value is not an integer.
            int esp = Convert.ToInt32(ethernetIPConfiguration.GetParameter("ESP").GetAttribute("Value").AsString());
            // The value is turned into binary text and left-padded to four digits. ESP 5 gives
            // "101", which becomes "0101".
            string binVal = Convert.ToString(esp, 2).PadLeft(4, '0');
            char[] temp = binVal.ToCharArray();
            // Reversing puts bit 0 at index 0. "0101" becomes "1010", so fault is YES, warning is
            // NO, event is YES and card is NO.
            Array.Reverse(temp);
            // Only the four lowest bits are read. Higher bits of a larger value are ignored.
            WriteParameter(xmlWriter, "FAULT_OCCURS", Resource.FAULT_OCCURS, ((NoYes)Convert.ToInt32(temp[0].ToString())).ToString());
            WriteParameter(xmlWriter, "WARNING_OCCURS", Resource.WARNING_OCCURS, ((NoYes)Convert.ToInt32(temp[1].ToString())).ToString());
            WriteParameter(xmlWriter, "EVENT_OCCURS", Resource.EVENT_OCCURS, ((NoYes)Convert.ToInt32(temp[2].ToString())).ToString());
            WriteParameter(xmlWriter, "CARD_OCCURS", Resource.CARD_OCCURS, ((NoYes)Convert.ToInt32(temp[3].ToString())).ToString());
            // paramVal is never assigned after its declaration, so the method returns
            // string.Empty.
            return paramVal;
        }
        #endregion

        #region Summary
        // <summary> 
        // Read the EWE parameter 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private string ReadEWE(XmlTextWriter xmlWriter)
        {
            // Splits EWE into two bit flags, written as the EnableWeb and EnableEmail rows. The
            // returned string is left empty.
            string paramVal = string.Empty;
            int ewe = Convert.ToInt32(ethernetIPConfiguration.GetParameter("EWE").GetAttribute("Value").AsString());
            // Two-digit padding. EWE 2 gives "10", which reversed is "01", so web is NO and email
            // is YES.
            string binVal = Convert.ToString(ewe, 2).PadLeft(2, '0');
            char[] temp = binVal.ToCharArray();
            Array.Reverse(temp);
            WriteParameter(xmlWriter, "EnableWeb", Resource.EnableWeb, ((NoYes)Convert.ToInt32(temp[0].ToString())).ToString());
            WriteParameter(xmlWriter, "EnableEmail", Resource.EnableEmail, ((NoYes)Convert.ToInt32(temp[1].ToString())).ToString());
            return paramVal;
        }
        #endregion

        #region Summary
        // <summary> 
        // Write the FDR information 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private void WriteFDRInformation(XmlTextWriter xmlWriter)
        {
            // Writes the Ethernet FDR group at level 0 from ethernetConfiguration. Most rows show
            // display texts.
            WriteGroupTable(xmlWriter, Resource.FDRConfiguration, 0);

            #region Setting parameters info
            // AsDisplayedValue gives the display text of each setting, unlike the raw strings used
            // by the RSTP builder.
            string enableFDR = ethernetConfiguration.GetParameter("FDRVAL").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "EnableFDR", Resource.Fastdrivereplacement,
                enableFDR);
            string fdrlclVal = ethernetConfiguration.GetParameter("FDRLCL").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "localConfig", Resource.FDRLocalConfiguration,
                fdrlclVal);
            string file_fault = ethernetConfiguration.GetParameter("FDR_FDFT").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "fileFault", Resource.FDRFileFault,
                file_fault);
            string auto_Save = ethernetConfiguration.GetParameter("FDR_AUTOS").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "autoSave", Resource.FDRAutoSaving,
                auto_Save);
            string fdr_val = ethernetConfiguration.GetParameter("FDR_ACTION").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "fdrAction", Resource.FDRAction,
                fdr_val);
            // The four FDR parameters form the server address.
            string ip_one = ethernetConfiguration.GetParameter("FDR1").GetAttribute("Value").AsString();
            string ip_two = ethernetConfiguration.GetParameter("FDR2").GetAttribute("Value").AsString();
            string ip_three = ethernetConfiguration.GetParameter("FDR3").GetAttribute("Value").AsString();
            string ip_four = ethernetConfiguration.GetParameter("FDR4").GetAttribute("Value").AsString();
            WriteParameter(xmlWriter, "fdrserveripaddress", Resource.FDRServerIPAddress,
                String.Format("{0}.{1}.{2}.{3}", ip_four, ip_one, ip_two, ip_three));
            string fdr_state = ethernetConfiguration.GetParameter("FDR_STATE").GetAttribute("Value").AsDisplayedValue();
            WriteParameter(xmlWriter, "fdrState", Resource.FDRState,
                fdr_state);
            #endregion

            WriteGroupTableEnd(xmlWriter);
        }
        #endregion

        #region Summary
        // <summary> 
        // Writes the parameter into xml. 
        // </summary> 
        // <param name="xmlWriter">Xml writer to write</param> 
        // <param name="parameterId">ID of parameter</param> 
        // <param name="longLabel">Label of the parameter</param> 
        // <param name="value">Value of the parameter</param> 
        private void WriteParameter(XmlTextWriter xmlWriter, string parameterId, string longLabel, string value)
        {
            // Writes one row: a Parameter element holding two Attribute children whose colId
            // values match the two header columns written by WriteHeaderInfo. XmlTextWriter
            // escapes characters in the attribute values.
            xmlWriter.WriteStartElement(_XMLELEMENT_PARAMETER);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, parameterId);

            // The first cell is the LongLabel column with the row label, aligned left.
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "LongLabel");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, longLabel);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();

            // The second cell is the CurrentValue column with the value text, aligned left.
            xmlWriter.WriteStartElement(_XMLELEMENT_ATTRIBUTE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLID, "CurrentValue");
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_VALUE, value);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ALIGN, "left");
            xmlWriter.WriteEndElement();

            // Closes the Parameter element, so a row never leaves anything open.
            xmlWriter.WriteEndElement();
        }
        #endregion

        #region Summary
        // <summary> 
        // Write the group table end 
        // </summary> 
        // <param name="xmlWriter">Xmlwriter to write</param> 
        private void WriteGroupTableEnd(XmlTextWriter xmlWriter)
        {
            // Closes whichever element is innermost. Calls must pair one-for-one with
            // WriteGroupTable, or a later end closes the ParameterTable or a parent group too
            // early.
            xmlWriter.WriteEndElement();
        }
        #endregion

        #region Summary
        //// <summary> 
        //// Writes the group table 
        //// </summary> 
        //// <param name="xmlWriter">Xml writer to write.</param> 
        //// <param name="label">Label of the group.</param> 
        //// <param name="level">Level of tab width to be added.</param> 
        private void WriteGroupTable(XmlWriter xmlWriter, string label, int level)
        {
            // Indents with six no-break spaces per level, then adds ">" and two no-break spaces.
            // Level 0 gives ">" followed by two spaces, and level 1 puts six spaces before ">".
            string preFix = new string('\u00A0', (level * 6)) + ">" + new string('\u00A0', 2);
            // Color.LightGray has ARGB FFD3D3D3. Eight hex digits with the two alpha digits
            // removed give "#D3D3D3".
            string bgcolor = "#" + System.Drawing.Color.LightGray.ToArgb().ToString("X8").Substring(2);

            // Opens a NestedTable with the label as both id and label. The element stays open
            // until WriteGroupTableEnd closes it.
            xmlWriter.WriteStartElement(_XMLELEMENT_NESTEDTABLE);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, label);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_PREFIX, preFix);
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, label);
            // The column span is the invariant text "3".
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_COLSPAN, 3.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_BGCOLOR, bgcolor);
        }
        #endregion

        #region Summary
        // <summary> 
        // Get a xmldata with empty table 
        // </summary> 
        // <returns>Empty xml data</returns> 
        private string GetXmlEmptyDataTable()
        {
            // Builds a table with id and label "Empty", an empty FdtDocumentVariables element and
            // an empty TableHeader. DoExecute returns it when no builder runs.
            StringBuilder stringBuilder = new StringBuilder();

            using (StringWriter stringWriter = new StringWriter(stringBuilder))


            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                // Every opened element is closed within this method, so the result is a complete
                // document fragment.
                xmlWriter.WriteStartElement(_XMLELEMENT_PARAMTABLE);
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_ID, "Empty");
                xmlWriter.WriteAttributeString(_XMLELEMENTATTRIB_LABEL, "Empty");
                // XmlTextWriter writes these childless elements in self-closing form.
                xmlWriter.WriteStartElement(_XMLELEMENT_FDTDOCVAR);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement(_XMLELEMENT_TABLEHEADER);
                xmlWriter.WriteEndElement();
                // Closes the ParameterTable.
                xmlWriter.WriteEndElement();
            }

            return stringBuilder.ToString();
        }
        #endregion

        #region Summary
        // <summary> 
        // Get the attribute name corresponding to FdtDocumentVariable 
        // </summary> 
        // <param name="fdtDocVariable">FdtDocVariable value</param> 
        // <returns>Returns attribute name</returns> 
        private string GetFdtDocumentVariableMapping(eFdtDocVariable fdtDocVariable)
        {
            // Starts as null. Values with no case, such as FdtDocVar_Unit, return null, and both
            // header writers skip null names.
            string returnValue = default(string);
            // Maps a document variable to the column id it fills. For example, Display maps to
            // "CurrentValue", matching the id in WriteHeaderInfo.
            switch (fdtDocVariable)
            {
                case eFdtDocVariable.FdtDocVar_Name:
                    returnValue = "Code";
                    break;
                case eFdtDocVariable.FdtDocVar_Descriptor:
                    returnValue = "LongLabel";
                    break;
                case eFdtDocVariable.FdtDocVar_Display:
                    returnValue = "CurrentValue";
                    break;
                case eFdtDocVariable.FdtDocVar_LowerRange:
                    returnValue = "MinValue";
                    break;
                case eFdtDocVariable.FdtDocVar_UpperRange:
                    returnValue = "MaxValue";
                    break;
                case eFdtDocVariable.FdtDocVar_StatusFlag:
                    returnValue = "Modified";
                    break;
            }

            return returnValue;
        }
        #endregion

        #region Read Device name
        /// <summary>
        /// Reads eight words, PAN0 to PAN7, from ramConfiguration and decodes them into text, two
        /// bytes per word, for up to 16 characters.
        /// </summary>
        private string ReadDeviceName()
        {
            ushort[] deviceName = new ushort[8];
            bool paramModifiedFs;

            for (int i = 0; i < 8; i++)
            {
                // Missing parameters come back as 0 and are dropped during decoding. The modified
                // flag is discarded.
                deviceName[i] = ReadUintValue("PAN" + i, out paramModifiedFs);
            }
            return GetUintToString(deviceName);
        }
        #endregion

        #region Read UintValues
        /// <summary>
        /// Returns the UInt16 Value of a ramConfiguration parameter, or 0 when the drive model or
        /// the parameter is missing. The flag is set to false on every path.
        /// </summary>
        private ushort ReadUintValue(string paramId, out bool paramModifiedFs)
        {
            paramModifiedFs = false;

            // The guard tests DeviceModel, but the lookup goes through ramConfiguration, which
            // DoExecute sets in the same step.
            if (DeviceModel != null)
            {
                IParameter parameter = ramConfiguration.GetParameter(paramId);
                if (parameter != null)
                {
                    // Expects the Value attribute to be a UInt16Attribute. The as-cast gives null
                    // for any other attribute type, and reading Value then throws.
                    UInt16Attribute valueAttribute = parameter.GetAttribute("Value") as UInt16Attribute;
                    return valueAttribute.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Turns each word into its two bytes, high byte first, drops zero bytes, and decodes the
        /// rest as ASCII.
        /// </summary>
        private string GetUintToString(ushort[] nameArray)
        {
            List<byte> unicodes = new List<byte>();

            for (int index = 0; index < nameArray.Length; index++)
            {
                // The cast to Int16 keeps the bit pattern. On a little-endian machine, GetBytes
                // returns the low byte first, so 0x4142 gives 42 then 41.
                Byte[] temp = BitConverter.GetBytes((Int16)nameArray[index]);
                // Reversing puts the high byte first, so 0x4142 yields 'A' then 'B'.
                Array.Reverse(temp);
                if (temp != null)
                {
                    // Zero bytes are skipped wherever they sit. 0x4100 contributes only 'A', and a
                    // word of 0 contributes nothing.
                    if (temp[0] != 0)
                    {
                        unicodes.Add(temp[0]);
                    }
                    if (temp[1] != 0)
                    {
                        unicodes.Add(temp[1]);
                    }
                }
            }
            // ASCII decoding turns any byte above 127 into '?'.
            return Encoding.ASCII.GetString(unicodes.ToArray());
        }
        #endregion

        #region Enumerations

        /// <summary>
        /// The numeric value is the bit or integer read from a parameter. 0 prints NO and 1 prints
        /// YES.
        /// </summary>
        private enum NoYes
        {
        NO,
        YES
        }

        /// <summary>
        /// Index produced by shifting RDS - 1 right by one in the EtherNet/IP builder.
        /// </summary>
        private enum DataRate
        {
        TenMBps,
        HundredMBPs
        }

        /// <summary>
        /// Index produced by the low bit of RDS - 1 in the EtherNet/IP builder.
        /// </summary>
        private enum DuplexMode
        {
        Full,
        Half
        }

        /// <summary>
        /// Document variables that GetFdtDocumentVariableMapping maps to column ids. Unit has no
        /// mapping there.
        /// </summary>
        private enum eFdtDocVariable
        {
            FdtDocVar_Name = 0,
            FdtDocVar_Descriptor = 1,
            FdtDocVar_Display = 2,
            FdtDocVar_Unit = 3,
            FdtDocVar_LowerRange = 4,
            FdtDocVar_UpperRange = 5,
            FdtDocVar_StatusFlag = 6,
        }

        #endregion Enumerations
        #endregion Methods.
    }
}
