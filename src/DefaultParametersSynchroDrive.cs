/*
 * Synchronizes the ModbusSL_ParametersSynchro group of every parameter model that defines it, over
 * one connection opened for the whole run. DoExecute connects through the nested ParametersSynchro
 * helper, walks the owner's models and hands each matching group to LaunchSynchro. LaunchSynchro
 * drops parameters flagged as editing, splits the rest into blocks and uploads them one by one.
 * Results are combined with a short-circuit AND, so after the first failure later groups and
 * blocks are skipped. The connection is closed in a finally block.
 */
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ATV71Dtm.Drive.DeviceServices.Common;

namespace RsxDtm.OB.DeviceServices
{
    [DefaultService(true)]
    public class DefaultParametersSynchroDrive : SynchronizedModeSynchronousServiceBase
    {
        /// <summary>
        /// Writable parameters group 
        /// </summary>
        private const string TO_SYNCHRONIZE_GROUP = "ModbusSL_ParametersSynchro";
        /// <summary>
        /// Specific Service identifier
        /// </summary>
        private const string PARAMETERS_SYNCHRO_SERVICE_ID = "ParametersSynchro";

        public DefaultParametersSynchroDrive(IDeviceBrick serviceOwner)
            : base(PARAMETERS_SYNCHRO_SERVICE_ID, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Without a connection this reports false. Connected, it stays true when no model
            // holds the group.
            bool res = false;

            ParametersSynchro myConnect = new ParametersSynchro(Owner);

            myConnect.Connect();
            if (myConnect.ConnectionId != null)
            {
                res = true;
                try
                {
                    IParametersManagerPort parameterManager = Owner.ParametersManager;
                    IList<IModel> models = parameterManager.GetModels();
                    foreach (IModel model in models)
                    {
                        IGroup rootGroup = model.GetGroup(TO_SYNCHRONIZE_GROUP);
                        if (rootGroup != null)
                        {
                            // Because of &&, once res is false LaunchSynchro is not called for
                            // later models. With models A and B, for example, a failure in A
                            // leaves B untouched.
                            res = res && myConnect.LaunchSynchro(rootGroup);
                        }
                    }
                }
                finally
                {
                    // The connection is closed even if a model's synchronization throws.
                    myConnect.Disconnect();
                }
            }

            // The result is {false} without a connection or after any failed group, and {true}
            // otherwise.
            return new object[] { res };
        }

        protected class ParametersSynchro : OBServiceTools
        {
            public ParametersSynchro(IDeviceBrick serviceOwner)
                : base(serviceOwner)
            {
            }

            private static bool _IsEditing(IParameter param)
            {
                IAttribute isEditingAtt = param.GetAttribute("editing");
                return isEditingAtt.AsBoolean();
            }

            public bool LaunchSynchro(IGroup rootGroup)
            {
                // The cast requires GetParameters to return a List<IParameter>; any other IList
                // implementation throws InvalidCastException here.
                List<IParameter> paramList = (List<IParameter>)rootGroup.GetParameters();
                //On retire les paramètres en édition
                //On ne peut pas synchro les paramètres en édition
                paramList.RemoveAll(_IsEditing);

                List<List<IParameter>> blocksOfParams = CreateBlocksOfParameters(paramList);
                bool workflowRes = true;

                foreach (List<IParameter> blocOfParam in blocksOfParams)
                {
                    // A stop request is checked before each block. Setting workflowRes to false
                    // makes the && below skip this block's upload and every later one. For
                    // example, a stop requested while block 2 of 4 is uploading leaves blocks 3
                    // and 4 untouched.
                    if (HasToStopDataTransfer)
                    {
                        //On retourne faux si l'utilisateur a demandé l'arret 
                        workflowRes = false;
                    }
                    workflowRes = workflowRes && UploadOneBlockOfParameters(blocOfParam);
                }

                return workflowRes;
            }
        }
    }
}
