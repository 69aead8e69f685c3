/*
 * Writes a single parameter to the device, but only if it belongs to a
 * ModbusSL_WriteSynchronizedParameter group. The constructor gathers those parameters from all of
 * the owner's models once. DoExecute checks membership, opens a connection, downloads the
 * parameter and disconnects in a finally block.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using ATV71Dtm.Drive.DeviceServices.Common;

namespace RsxDtm.OB.DeviceServices
{
    [DefaultService(true)]
    public class WriteParamInDevice : SynchronousService
    {
        private const string SERVICE_ID = "WriteSynchronizedParameter";       
        private const string WRITABLE_GROUP_ID = "ModbusSL_WriteSynchronizedParameter";
        
    
        /// <summary>
        /// Filled only in the constructor, so models or groups added later are not seen by
        /// DoExecute.
        /// </summary>
        private readonly List<IParameter> writeSynchronizedParameterList = new List<IParameter>();
    
        public WriteParamInDevice(IDeviceBrick serviceOwner) : base(SERVICE_ID, serviceOwner)
        {
            IParametersManagerPort parameterManager = Owner.ParametersManager;
            IList<IModel> models = parameterManager.GetModels(); 
            foreach (IModel model in models)
            {
                IGroup rootGroup = model.GetGroup(WRITABLE_GROUP_ID);
                if (rootGroup != null)
                {
                    writeSynchronizedParameterList.AddRange(rootGroup.GetParameters());
                }
            }
        }
    

        //--------------------------------------------------------------------------------
        protected override object[] DoExecute(params object[] arguments)
        {           
            // arguments must hold an IParameter first. An empty array or another type throws
            // before any connection is made.
            IParameter param = (IParameter)arguments[0];
            bool res = false;      
              
            OBServiceTools myConnect = new OBServiceTools(Owner);
            // Contains compares using the parameter's Equals. An unlisted parameter returns
            // {false} without connecting.
            if (writeSynchronizedParameterList.Contains(param))
            {
                myConnect.Connect();
                // A failed connection, shown by a null ConnectionId, leaves res false and skips
                // the disconnect.
                if (myConnect.ConnectionId != null)
                {
                    try
                    {
                        res = myConnect.DownloadOneParameter(param);
                    }
                    finally
                    {
                        myConnect.Disconnect();
                    }
                }
            }
                          
            return new object[] { res };                                         
        }
    }
}
