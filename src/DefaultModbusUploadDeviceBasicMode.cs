/*
 * Performs the same guarded upload of the ModbusSL_UploadDevice group as the UploadDevice service,
 * under the UploadDeviceBasicMode identifier and in the nested src.Upload namespace. It suspends
 * updates and consistency on an IPs2OBParametersManagerPort manager, then runs the transfer with
 * the FDT progress indicator setting taken from the virtual property. It restores the manager in a
 * finally block. A failed transfer opens the transfer-interruption dialog when the connection is
 * lost and the refresh status is anything other than EXECUTE_INPROGRESS. The boolean outcome is
 * returned in a one-element array.
 */
using System;

using ATV71Dtm.Drive.DeviceServices.Common;

using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DD.SysDev.Architecture;

using Ps2OBParametersManager;
using ParametersManager.Valorizations.Attributes;

namespace RsxDtm.OB.DeviceServices
{
    namespace src.Upload
    {
        [DefaultService(true)]
        public class DefaultModbusUploadDeviceBasicMode : SynchronousService
        {
            /// <summary>
            /// Specific Service identifier
            /// </summary>
            private const string UPLOAD_DEVICE_SERVICE_ID = "UploadDeviceBasicMode";
            /// <summary>
            /// Writable parameters group 
            /// </summary>
            private const string UPLOAD_GROUP_ID = "ModbusSL_UploadDevice";

            private const string _TransferInterruptionDangerScreenGuiId = "TransferInterruptionDangerScreen";
            private const string FUNCTION_MANAGER_BRICK_PATH = "{0}#FunctionModule#FunctionModule.DD.UserFunctions";
            private const string _PMID_SYSTEMDEVICEMODULE_EXTRADATAPM = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
            private const string _RefreshStatePath = _PMID_SYSTEMDEVICEMODULE_EXTRADATAPM + "|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#RefreshFunctionStatus|ATB#value";

            /// <summary>
            /// Gets the value indicating if the FDT progress indicator user will be used
            /// </summary>
            virtual protected bool UseFdtProgressIndicator
            {
                // Derived services override this. The RefreshConfigurationDeviceBasicMode service
                // returns false, so its refreshes run without the FDT progress indicator.
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Used by RefreshConfigurationDeviceBasicMode to reuse this upload under its own
            /// service identifier.
            /// </summary>
            protected DefaultModbusUploadDeviceBasicMode(string serviceId, IDeviceBrick serviceOwner)
                : base(serviceId, serviceOwner)
            {
            }
            public DefaultModbusUploadDeviceBasicMode(IDeviceBrick serviceOwner)
                : this(UPLOAD_DEVICE_SERVICE_ID, serviceOwner)
            {
            }
            protected override object[] DoExecute(params object[] arguments)
            {
                OBServiceTools myConnect = new OBServiceTools(Owner);

                //exemple de cast en objet Ps2OBParametersManager
                IPs2OBParametersManagerPort oParametersManager =
                    myConnect.Device.ParametersManager as IPs2OBParametersManagerPort;

                // If the manager is not an IPs2OBParametersManagerPort, oParametersManager is null
                // and both the suspend and the restore steps are skipped.
                if (oParametersManager != null)
                {
                    oParametersManager.InhibateUpdate = true;
                    oParametersManager.DisableConsistency();
                }

                // res starts false, so the returned array reports failure unless the transfer
                // succeeds. A thrown exception propagates after the finally block instead of
                // returning.
                bool res = false;
                try
                {
                    // Gets or sets the value indicating if the FDT progress indicator user will be used
                    myConnect.UseFdtProgressIndicator = UseFdtProgressIndicator;

                    res = myConnect.LaunchTransfer(UPLOAD_GROUP_ID, true);

                    if (!res)
                    {
                        // The attribute is read only after a failed transfer. The {0} in the path
                        // is replaced by the kernel's DomainId.
                        IAttribute refreshState
                        = ParametersManager.Valorizations.ElementPath.GetExistingAttribute(string.Format(_RefreshStatePath, kernel.DomainId), kernel);

                        // Losing the connection during an in-progress refresh does not open the
                        // dialog. Only a lost connection with any other status does.
                        if (myConnect.IsConnectionLost() && !refreshState.AsString().Equals("EXECUTE_INPROGRESS"))
                        {
                            DD.FM.Architecture.FunctionsManagerBrick fmBrick = kernel.ElementsProvider.GetElement<DD.FM.Architecture.FunctionsManagerBrick>(
                            string.Format(FUNCTION_MANAGER_BRICK_PATH, kernel.DomainId));
                            fmBrick.DisplayComplexDialogBoxNoBorder(_TransferInterruptionDangerScreenGuiId);
                        }
                    }
                }
                finally
                {
                    // Consistency is re-enabled before updates are uninhibited. If LaunchTransfer
                    // throws, the finally block still runs this.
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
}
