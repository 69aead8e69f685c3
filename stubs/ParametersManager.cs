// Stand-in for the host frame's parameters manager: bricks of models, configurations, groups,
// parameters and attributes held in memory and found by element path
// (MDL#…|CFG#…|PRM#…|ATB#…|PPT#…). Values keep the type they were given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations
{
    /// <summary>
    /// A node of a parameter tree. Each child is reached by one path step, "KIND#id".
    /// </summary>
    public class Element
    {
        private readonly List<Element> children = new List<Element>();

        public Element(string kind, string id)
        {
            Kind = kind;
            Id = id;
        }

        public string Kind { get; }

        public string Id { get; }

        public void Add(Element child)
        {
            children.Add(child);
        }

        /// <summary>
        /// Follows the steps of a path below this node; null when a step leads nowhere.
        /// </summary>
        public Element Find(string path)
        {
            Element element = this;
            foreach (string step in path.Split('|'))
            {
                int sharp = step.IndexOf('#');
                element = (sharp < 0) ? null : element.children.Find(child =>
                    child.Kind == step.Substring(0, sharp) && child.Id == step.Substring(sharp + 1));
                if (element == null)
                {
                    return null;
                }
            }
            return element;
        }

        public IEnumerable<T> Children<T>()
        {
            return children.OfType<T>();
        }

        /// <summary>
        /// Every node of type T below this one, in file order.
        /// </summary>
        public IEnumerable<T> Descendants<T>()
        {
            return children.SelectMany(child => child.Descendants<Element>().Prepend(child)).OfType<T>();
        }
    }

    public static class ElementPath
    {
        /// <summary>
        /// Splits the element id (up to the first '|') from the path inside that brick, and
        /// throws when the path leads to no attribute.
        /// </summary>
        public static IAttribute GetExistingAttribute(string fullPath, Kernel kernel)
        {
            int bar = fullPath.IndexOf('|');
            ParametersManagerBrick brick = (bar < 0) ? null :
                kernel.ElementsProvider.GetElement<ParametersManagerBrick>(fullPath.Substring(0, bar));
            IAttribute attribute = (brick == null) ? null : brick.GetElement(fullPath.Substring(bar + 1)) as IAttribute;
            if (attribute == null)
            {
                throw new ArgumentException("No attribute at " + fullPath);
            }
            return attribute;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    public interface IAttribute
    {
        string AsString();
        object AsObject();
        bool AsBoolean();
        string AsHexString();
        string AsDisplayedValue();
        void ChangeFrom(object source, object value);
    }

    /// <summary>
    /// An attribute (ATB) or a property of one (PPT). A change is converted to the type the
    /// value already has.
    /// </summary>
    public class Attribute : Element, IAttribute
    {
        private object value;

        public Attribute(string kind, string id, object value)
            : base(kind, id)
        {
            this.value = value;
        }

        public object AsObject()
        {
            return value;
        }

        public string AsString()
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        public bool AsBoolean()
        {
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lower-case hex digits, two for each byte of the value's type.
        /// </summary>
        public string AsHexString()
        {
            return ((IFormattable)value).ToString("x" + (Marshal.SizeOf(value) * 2), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The stand-in has no display formats: the value shows as its text.
        /// </summary>
        public string AsDisplayedValue()
        {
            return AsString();
        }

        public void ChangeFrom(object source, object value)
        {
            this.value = (this.value == null) ? value : Convert.ChangeType(value, this.value.GetType(), CultureInfo.InvariantCulture);
        }
    }

    public class UInt16Attribute : Attribute
    {
        public UInt16Attribute(string kind, string id, ushort value)
            : base(kind, id, value)
        {
        }

        public ushort Value
        {
            get { return (ushort)AsObject(); }
        }
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    public interface IParameter
    {
        string Id { get; }
        IAttribute GetAttribute(string name);
    }

    public class Parameter : Element, IParameter
    {
        public Parameter(string id)
            : base("PRM", id)
        {
        }

        public IAttribute GetAttribute(string name)
        {
            return Find("ATB#" + name) as IAttribute;
        }
    }
}

namespace ParametersManager.Valorizations.Groups
{
    public interface IGroup
    {
        string Id { get; }
        IList<IParameter> GetParameters();
    }

    /// <summary>
    /// A group refers to parameters that stand in the model's configurations.
    /// </summary>
    public class Group : Element, IGroup
    {
        private readonly List<IParameter> parameters;

        public Group(string id, IEnumerable<IParameter> parameters)
            : base("GRP", id)
        {
            this.parameters = parameters.ToList();
        }

        /// <summary>
        /// A new list each call, which the caller may sort and edit.
        /// </summary>
        public IList<IParameter> GetParameters()
        {
            return new List<IParameter>(parameters);
        }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    public interface IConfiguration
    {
        IParameter GetParameter(string id);
        IList<IParameter> GetParameters();
    }

    public class Configuration : Element, IConfiguration
    {
        public Configuration(string id)
            : base("CFG", id)
        {
        }

        public IParameter GetParameter(string id)
        {
            return Find("PRM#" + id) as IParameter;
        }

        public IList<IParameter> GetParameters()
        {
            return Children<IParameter>().ToList();
        }
    }
}

namespace ParametersManager.Valorizations.Model
{
    public interface IModel
    {
        IGroup GetGroup(string id);
        IConfiguration GetConfiguration(string id);
    }

    public class Model : Element, IModel
    {
        public Model(string id)
            : base("MDL", id)
        {
        }

        public IGroup GetGroup(string id)
        {
            return Find("GRP#" + id) as IGroup;
        }

        public IConfiguration GetConfiguration(string id)
        {
            return Find("CFG#" + id) as IConfiguration;
        }
    }
}

namespace ParametersManager.Architecture
{
    public interface IParametersManagerPort
    {
        IList<IModel> GetModels();
    }

    /// <summary>
    /// A parameter brick of the kernel: its models, and the elements below them by path. It
    /// serves as the option board's manager port too.
    /// </summary>
    public class ParametersManagerBrick : Element, Ps2OBParametersManager.IPs2OBParametersManagerPort
    {
        public ParametersManagerBrick(string elementId)
            : base("BRK", elementId)
        {
        }

        public bool InhibateUpdate { get; set; }

        public bool ConsistencyEnabled { get; private set; } = true;

        public IList<IModel> GetModels()
        {
            return Children<IModel>().ToList();
        }

        public IModel GetModel(string name)
        {
            return Find("MDL#" + name) as IModel;
        }

        public object GetElement(string path)
        {
            return Find(path);
        }

        public void DisableConsistency()
        {
            ConsistencyEnabled = false;
        }

        public void EnableConsistency()
        {
            ConsistencyEnabled = true;
        }
    }
}

namespace Ps2OBParametersManager
{
    public interface IPs2OBParametersManagerPort : IParametersManagerPort
    {
        bool InhibateUpdate { get; set; }
        void DisableConsistency();
        void EnableConsistency();
    }
}
