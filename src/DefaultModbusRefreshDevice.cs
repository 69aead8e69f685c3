using ATV71Dtm.Drive.DeviceServices.Common;

namespace RsxDtm.OB.DeviceServices
{
    /// <summary>
    /// Runs the normal-mode upload as a refresh, reusing the base transfer and failure handling.
    /// </summary>
    [ArchitectureLayer.Architecture.Attributes.DefaultService(true)]
    public class DefaultModbusRefreshDevice : DefaultModbusUploadDevice
    {
        /// <summary>
	    /// Specific Service identifier
	    /// </summary>
        private const string REFRESH_DEVICE_SERVICE_ID = "RefreshConfigurationDevice";

        public DefaultModbusRefreshDevice(DD.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(REFRESH_DEVICE_SERVICE_ID, serviceOwner)
        {
        }

        /// <summary>
        /// Gets the value indicating if the FDT progress indicator user will be used
        /// </summary>
        override protected bool UseFdtProgressIndicator
        {
            get
            {
                // Returning false suppresses the FDT progress indicator during the refresh.
                return false;
            }
        }

    }
}
