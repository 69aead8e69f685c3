using ATV71Dtm.Drive.DeviceServices.Common;


namespace RsxDtm.OB.DeviceServices
{
    /// <summary>
    /// Runs the basic-mode upload as a refresh, without the FDT progress indicator.
    /// </summary>
    [ArchitectureLayer.Architecture.Attributes.DefaultService(true)]
    public class DefaultModbusRefreshDeviceBasicMode : RsxDtm.OB.DeviceServices.src.Upload.DefaultModbusUploadDeviceBasicMode
    {
        /// <summary>
        /// Gets the value indicating if the FDT progress indicator user will be used
        /// </summary>
        override protected bool UseFdtProgressIndicator
        {
            get
            {
                // Returning false turns off the FDT progress indicator for the refresh.
                return false;
            }
        }

        /// <summary>
        /// Specific Service identifier
        /// </summary>

        private const string REFRESH_DEVICE_SERVICE_ID = "RefreshConfigurationDeviceBasicMode";

        public DefaultModbusRefreshDeviceBasicMode(DD.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(REFRESH_DEVICE_SERVICE_ID, serviceOwner)
        {

        }
    }
}
