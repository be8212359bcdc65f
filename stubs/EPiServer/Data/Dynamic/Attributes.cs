// Stand-in for the EPiServer CMS 12 Dynamic Data Store attributes, store parameters and the GetOrCreateStore extension.
using System;
using System.Collections.Generic;

namespace EPiServer.Data.Dynamic
{
    /// <summary>Names the store of a class (StoreName, else the class's full name) and lets it follow the class's properties.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public class EPiServerDataStoreAttribute : Attribute
    {
        public bool AutomaticallyRemapStore { get; set; }
        public string StoreName { get; set; }
    }

    /// <summary>Keeps the property in an Indexed_ column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EPiServerDataIndexAttribute : Attribute
    {
    }

    public class StoreDefinitionParameters
    {
        /// <summary>Names of the properties kept in Indexed_ columns.</summary>
        public IList<string> IndexNames { get; } = new List<string>();
    }

    public static class TypeExtensions
    {
        /// <summary>The store of the type (see <see cref="EPiServerDataStoreAttribute"/>), created when missing.</summary>
        public static DynamicDataStore GetOrCreateStore(this Type type) =>
            DynamicDataStoreFactory.Instance.GetStore(type) ?? DynamicDataStoreFactory.Instance.CreateStore(type);
    }
}
