/*
 * Performs the same download as the DownloadDevice service, registered under the
 * DownloadDeviceBasicMode identifier. A fresh OBServiceTools pushes the ModbusSL_DownloadDevice
 * group with false as the second flag, and the boolean result is returned as the only element of
 * the array.
 */
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ATV71Dtm.Drive.DeviceServices.Common;

namespace RsxDtm.OB.DeviceServices
{
    [DefaultService(true)]
    public class DefaultModbusDownloadDeviceBasicMode : SynchronousService
    {
        /// <summary>
        /// Specific Service identifier
        /// </summary>
        private const string DOWNLOAD_DEVICE_SERVICE_ID = "DownloadDeviceBasicMode";
        /// <summary>
        /// Writable parameters group 
        /// </summary>
        private const string DOWNLOAD_GROUP_ID = "ModbusSL_DownloadDevice";

        public DefaultModbusDownloadDeviceBasicMode(IDeviceBrick serviceOwner)
            : base(DOWNLOAD_DEVICE_SERVICE_ID, serviceOwner)
        {
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            // This trace line is the only step that differs from the DownloadDevice service. It is
            // written before the helper is created, so it appears even if construction fails.
            System.Diagnostics.Trace.WriteLine("Download--- Basic Mode");
            OBServiceTools myConnect = new OBServiceTools(Owner);

            bool res = myConnect.LaunchTransfer(DOWNLOAD_GROUP_ID, false);

            // An undefined number of object[]
            return new object[] { res };
        }
    }
}
