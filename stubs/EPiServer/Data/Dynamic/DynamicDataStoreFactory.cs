// Stand-in for the EPiServer CMS 12 Dynamic Data Store factory: creates, finds and deletes stores in tblBigTable on SQLite.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EPiServer.Data.Dynamic
{
    public class DynamicDataStoreFactory
    {
        public static DynamicDataStoreFactory Instance { get; } = new DynamicDataStoreFactory();

        /// <summary>The store of a type: [EPiServerDataStore(StoreName = ...)] or the type's full name.</summary>
        public static string StoreNameOf(Type type) =>
            type.GetCustomAttribute<EPiServerDataStoreAttribute>(false)?.StoreName ?? type.FullName;

        public DynamicDataStore CreateStore(Type type) => CreateStore(StoreNameOf(type), type);

        /// <summary>A store of the type's public read/write properties ([EPiServerDataIndex] ones indexed).</summary>
        public DynamicDataStore CreateStore(string storeName, Type type)
        {
            var existing = GetStore(storeName);
            if (existing != null)
            {
                if (type.GetCustomAttribute<EPiServerDataStoreAttribute>(false)?.AutomaticallyRemapStore == true &&
                    !existing.StoreDefinition.ValidateAgainstMappings(type, false))
                {
                    existing.StoreDefinition.Remap(type);
                    existing.StoreDefinition.CommitChanges();
                }
                return existing;
            }
            return Create(storeName, BigTable.TypeName(type), StoreDefinition.MappingsOf(type, null));
        }

        public DynamicDataStore CreateStore(string storeName, IDictionary<string, Type> typeBag) =>
            CreateStore(storeName, typeBag, new StoreDefinitionParameters());

        /// <summary>A store of the named properties; those in parameters.IndexNames indexed. An existing store is returned as it is.</summary>
        public DynamicDataStore CreateStore(string storeName, IDictionary<string, Type> typeBag, StoreDefinitionParameters parameters) =>
            GetStore(storeName) ?? Create(storeName, null, BigTable.BuildMappings(typeBag, parameters?.IndexNames));

        /// <summary>The store, or null when there is none.</summary>
        public DynamicDataStore GetStore(string storeName)
        {
            using var connection = BigTable.Open();
            var definition = StoreDefinition.Load(connection, storeName);
            return definition == null ? null : new DynamicDataStore(definition);
        }

        public DynamicDataStore GetStore(Type type) => GetStore(StoreNameOf(type));

        /// <summary>Removes the store's definition and view, and its rows when deleteDataInStore.</summary>
        public void DeleteStore(string storeName, bool deleteDataInStore)
        {
            using var connection = BigTable.Open();
            BigTable.InTransaction(connection, () =>
            {
                BigTable.Execute(connection, "DELETE FROM tblBigTableStoreInfo WHERE fkStoreId IN (SELECT pkId FROM tblBigTableStoreConfig WHERE StoreName = @name)", ("@name", storeName));
                BigTable.Execute(connection, "DELETE FROM tblBigTableStoreConfig WHERE StoreName = @name", ("@name", storeName));
                if (deleteDataInStore) BigTable.Execute(connection, "DELETE FROM tblBigTable WHERE StoreName = @name", ("@name", storeName));
                BigTable.DropView(connection, storeName);
            });
        }

        public void DeleteStore(Type type, bool deleteDataInStore) => DeleteStore(StoreNameOf(type), deleteDataInStore);

        private static DynamicDataStore Create(string storeName, string itemTypeName, List<PropertyMap> mappings)
        {
            using (var connection = BigTable.Open())
            BigTable.InTransaction(connection, () =>
            {
                BigTable.EnsureColumns(connection, mappings);
                BigTable.Execute(connection, "INSERT INTO tblBigTableStoreConfig (StoreName, EntityTypeName) VALUES (@name, @type)",
                    ("@name", storeName), ("@type", itemTypeName));
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT last_insert_rowid()";
                    StoreDefinition.Save(connection, (long)command.ExecuteScalar(), itemTypeName, mappings);
                }
                BigTable.CreateView(connection, storeName, mappings);
            });
            return Instance.GetStore(storeName);
        }
    }
}
