/*
 * Runs a synchronous download of the ModbusSL_DownloadDevice parameter group to the device.
 * DoExecute creates a fresh OBServiceTools for the owning device brick, starts the transfer with
 * false as the second flag, and wraps the boolean outcome in a one-element result array. The
 * DownloadDeviceBasicMode service uses the same group.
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
    public class DefaultModbusDownloadDevice : SynchronousService
    {
        /// <summary>
        /// Specific Service identifier
        /// </summary>
        private const string DOWNLOAD_DEVICE_SERVICE_ID = "DownloadDevice";
        /// <summary>
        /// Writable parameters group 
        /// </summary>
        private const string DOWNLOAD_GROUP_ID = "ModbusSL_DownloadDevice";

        public DefaultModbusDownloadDevice(IDeviceBrick serviceOwner)
            : base(DOWNLOAD_DEVICE_SERVICE_ID, serviceOwner)
        {
        }
        protected override object[] DoExecute(params object[] arguments)
        {

            // A new helper is built on each execution, so no transfer state carries over between
            // calls.
            OBServiceTools myConnect = new OBServiceTools(Owner);

            bool res = myConnect.LaunchTransfer(DOWNLOAD_GROUP_ID, false);

            // An undefined number of object[]
            return new object[] { res };
        }
    }
}
