// Stand-in for the host frame's architecture layer: the kernel with its elements, the services
// that the frame creates for a device and calls by service id, and the device bricks.
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ProtocolsManager.Architecture;

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// The frame's kernel: its domain, its elements by element id, and the user's request to
    /// stop a data transfer.
    /// </summary>
    public class Kernel
    {
        public Kernel(string domainId)
        {
            DomainId = domainId;
        }

        public string DomainId { get; }

        public ElementsProvider ElementsProvider { get; } = new ElementsProvider();

        public bool HasToStopDataTransfer { get; set; }
    }

    public class ElementsProvider
    {
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        public void Add(string elementId, object element)
        {
            elements[elementId] = element;
        }

        /// <summary>
        /// The element, or null when there is none of that id and type.
        /// </summary>
        public T GetElement<T>(string elementId) where T : class
        {
            object element;
            return elements.TryGetValue(elementId, out element) ? element as T : null;
        }
    }
}

namespace ArchitectureLayer.Architecture.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultServiceAttribute : Attribute
    {
        public DefaultServiceAttribute(bool isDefault)
        {
        }
    }
}

namespace ArchitectureLayer.Services
{
    public interface IServiceOwner
    {
        Kernel Kernel { get; }
    }

    /// <summary>
    /// A service that the frame runs by its id and that answers when it is done.
    /// </summary>
    public abstract class SynchronousService
    {
        private readonly IServiceOwner owner;

        protected readonly Kernel kernel;

        protected SynchronousService(string serviceId, IServiceOwner owner)
        {
            ServiceId = serviceId;
            this.owner = owner;
            kernel = owner.Kernel;
        }

        public string ServiceId { get; }

        protected IDeviceBrick Owner
        {
            get { return owner as IDeviceBrick; }
        }

        public object[] Execute(params object[] arguments)
        {
            return DoExecute(arguments);
        }

        protected abstract object[] DoExecute(params object[] arguments);
    }
}

namespace DD.SysDev.Architecture
{
    public interface IDeviceBrick : IServiceOwner
    {
        IParametersManagerPort ParametersManager { get; }
        IProtocolsManagerPort ProtocolsManager { get; }
        string SlotId { get; }
        IDeviceBrick ParentDevice { get; }
    }

    /// <summary>
    /// A device of the frame: the drive, or an option board in one of its slots.
    /// </summary>
    public class DeviceBrick : IDeviceBrick
    {
        public DeviceBrick(Kernel kernel, IParametersManagerPort parametersManager, IProtocolsManagerPort protocolsManager, string slotId, IDeviceBrick parentDevice)
        {
            Kernel = kernel;
            ParametersManager = parametersManager;
            ProtocolsManager = protocolsManager;
            SlotId = slotId;
            ParentDevice = parentDevice;
        }

        public Kernel Kernel { get; }

        public IParametersManagerPort ParametersManager { get; }

        public IProtocolsManagerPort ProtocolsManager { get; }

        public string SlotId { get; }

        public IDeviceBrick ParentDevice { get; }
    }
}

namespace DD.FM.Architecture
{
    /// <summary>
    /// The frame's functions manager: its dialogs show as their id on the console.
    /// </summary>
    public class FunctionsManagerBrick
    {
        public void DisplayComplexDialogBoxNoBorder(string guiId)
        {
            Console.WriteLine("[dialog] " + guiId);
        }
    }
}
