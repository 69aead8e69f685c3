// Stand-in for the drive-services common library: the base of the synchronized-mode services,
// the service tools that report the frame's stop request and its progress, and the drive's
// configuration mode.
using System;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using ATV71Dtm.Drive.DeviceServices.Common.Tools;

namespace ATV71Dtm.Drive.DeviceServices.Common
{
    public abstract class SynchronizedModeSynchronousServiceBase : SynchronousService
    {
        protected SynchronizedModeSynchronousServiceBase(string serviceId, IDeviceBrick serviceOwner)
            : base(serviceId, serviceOwner)
        {
        }
    }
}

namespace ATV71Dtm.Drive.DeviceServices.Common.Tools
{
    /// <summary>
    /// What the service tools read of the frame, through its kernel.
    /// </summary>
    public class ServiceToolsExternalContextDefault
    {
        public ServiceToolsExternalContextDefault(Kernel kernel)
        {
            Kernel = kernel;
        }

        public Kernel Kernel { get; }
    }

    public abstract class ServiceTools
    {
        private readonly ServiceToolsExternalContextDefault externalContext;

        protected ServiceTools(string contextId, IDeviceBrick device, ServiceToolsExternalContextDefault externalContext)
        {
            this.externalContext = externalContext;
        }

        /// <summary>
        /// True once the user asked the frame to stop the data transfer.
        /// </summary>
        public bool HasToStopDataTransfer
        {
            get { return externalContext.Kernel.HasToStopDataTransfer; }
        }

        /// <summary>
        /// The frame's progress indicator; it shows (on the console) only when useFdt is true.
        /// </summary>
        public class ProgressIndicator
        {
            private readonly string id;
            private readonly uint nbPassage;
            private readonly bool useFdt;
            private int steps;

            public ProgressIndicator(IDeviceBrick device, string id, uint nbPassage, bool cancellable, bool useFdt, object parentIndicator)
            {
                this.id = id;
                this.nbPassage = nbPassage;
                this.useFdt = useFdt;
            }

            public void MoveOneStep(int count)
            {
                steps += count;
                if (useFdt)
                {
                    Console.WriteLine("[progress] {0}: {1} parameters, {2} pass(es)", id, steps, nbPassage);
                }
            }
        }
    }

    public static class ConfigurationTools
    {
        /// <summary>
        /// The value is the number of configurations the drive holds.
        /// </summary>
        public enum ConfigurationMode
        {
            Single = 1,
            MultiConfiguration = 3
        }

        /// <summary>
        /// Reads the mode from the drive's "ConfigurationMode" parameter in RAM; Single without
        /// one.
        /// </summary>
        public static ConfigurationMode _GetLocalConfigurationMode(IParametersManagerPort driveParameters)
        {
            foreach (IModel model in driveParameters.GetModels())
            {
                IConfiguration ram = model.GetConfiguration("RAM");
                IParameter mode = (ram == null) ? null : ram.GetParameter("ConfigurationMode");
                if (mode != null)
                {
                    return (ConfigurationMode)Convert.ToInt32(mode.GetAttribute("Value").AsObject());
                }
            }
            return ConfigurationMode.Single;
        }

        public static uint _GetNbConf(ConfigurationMode mode)
        {
            return (uint)mode;
        }
    }
}

namespace ATV71Dtm.Drive.DeviceServices.Common.Modbus.Tools
{
    /// <summary>
    /// The service tools for a drive reached over Modbus.
    /// </summary>
    public class ServiceToolsModbusATV71 : ServiceTools
    {
        public ServiceToolsModbusATV71(string contextId, IDeviceBrick device, ServiceToolsExternalContextDefault externalContext)
            : base(contextId, device, externalContext)
        {
        }
    }
}
