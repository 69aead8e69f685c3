/*
 * Uploads the ModbusSL_UploadDevice parameter group from the device, passing true as the
 * transfer's second flag. While the transfer runs, the owner's parameters manager, when it is an
 * IPs2OBParametersManagerPort, has updates inhibited and consistency disabled, and both are
 * restored afterwards. When the transfer fails, the code reads the device's RefreshFunctionStatus
 * attribute. If the connection was lost and no refresh is in progress, it opens the
 * transfer-interruption dialog. The RefreshConfigurationDevice service derives from this class
 * through the protected constructor and turns the FDT progress indicator off.
 */
using System;
using ATV71Dtm.Drive.DeviceServices.Common;


namespace RsxDtm.OB.DeviceServices
{
    [ArchitectureLayer.Architecture.Attributes.DefaultService(true)]
    public class DefaultModbusUploadDevice : ArchitectureLayer.Services.SynchronousService
    {
        /// <summary>
        /// Specific Service identifier
        /// </summary>
        private const string UPLOAD_DEVICE_SERVICE_ID = "UploadDevice";
        /// <summary>
        /// Writable parameters group 
        /// </summary>
        private const string UPLOAD_GROUP_ID = "ModbusSL_UploadDevice";

        private const string _TransferInterruptionDangerScreenGuiId = "TransferInterruptionDangerScreen";
        private const string FUNCTION_MANAGER_BRICK_PATH = "{0}#FunctionModule#FunctionModule.DD.UserFunctions";
        private const string _PMID_SYSTEMDEVICEMODULE_EXTRADATAPM = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Filled with string.Format using the kernel's DomainId. For example, domain "D1" gives
        /// "D1#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#Environment|...|ATB#value".
        /// </summary>
        private const string _RefreshStatePath = _PMID_SYSTEMDEVICEMODULE_EXTRADATAPM + "|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#RefreshFunctionStatus|ATB#value";

        /// <summary>
        /// Gets the value indicating if the FDT progress indicator user will be used
        /// </summary>
        virtual protected bool UseFdtProgressIndicator
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Lets derived services such as RefreshConfigurationDevice register under their own
        /// identifier while reusing this upload.
        /// </summary>
        protected DefaultModbusUploadDevice(string serviceId, DD.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
       	{
        }
        public DefaultModbusUploadDevice(DD.SysDev.Architecture.IDeviceBrick serviceOwner)
            :this(UPLOAD_DEVICE_SERVICE_ID, serviceOwner)
        {
        }
        protected override object[] DoExecute(params object[] arguments)
        {
            OBServiceTools myConnect = new OBServiceTools(Owner);

            //exemple de cast en objet Ps2OBParametersManager
            Ps2OBParametersManager.IPs2OBParametersManagerPort oParametersManager =
                myConnect.Device.ParametersManager as Ps2OBParametersManager.IPs2OBParametersManagerPort;

            // The as-cast yields null when the manager is of another type. In that case the
            // transfer runs without suspending updates or consistency.
            if (oParametersManager != null)
            {
                oParametersManager.InhibateUpdate = true;
                oParametersManager.DisableConsistency();
            }

            bool res = false;
            try
            {
                // Gets or sets the value indicating if the FDT progress indicator user will be used
                myConnect.UseFdtProgressIndicator = UseFdtProgressIndicator;

                res = myConnect.LaunchTransfer(UPLOAD_GROUP_ID, true);

                if (!res)
                {
                    ParametersManager.Valorizations.Attributes.IAttribute refreshState
                    = ParametersManager.Valorizations.ElementPath.GetExistingAttribute(string.Format(_RefreshStatePath, kernel.DomainId), kernel);

                    // The dialog appears only when both conditions hold. A failure while the
                    // refresh status is EXECUTE_INPROGRESS shows nothing, and so does a failure
                    // with the connection still up.
                    if (myConnect.IsConnectionLost() && !refreshState.AsString().Equals("EXECUTE_INPROGRESS"))
                    {
                        DD.FM.Architecture.FunctionsManagerBrick fmBrick = kernel.ElementsProvider.GetElement<DD.FM.Architecture.FunctionsManagerBrick>(
                        string.Format(FUNCTION_MANAGER_BRICK_PATH, kernel.DomainId));
                        // The dialog is shown before the finally block restores the parameters
                        // manager.
                        fmBrick.DisplayComplexDialogBoxNoBorder(_TransferInterruptionDangerScreenGuiId);
                    }
                }
            }
            finally
            {
                // The restore order mirrors the suspend order, and the finally block runs it even if
                // LaunchTransfer throws.
                if (oParametersManager != null)
                {
                    oParametersManager.EnableConsistency();
                    oParametersManager.InhibateUpdate = false;
                }
            }

            // An undefined number of object[]
            return new object[] { res };
        }

    }
}
