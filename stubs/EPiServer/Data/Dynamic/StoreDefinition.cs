// Stand-in for the EPiServer CMS 12 Dynamic Data Store definition (property→column map of a store, kept in tblBigTableStoreConfig/Info).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace EPiServer.Data.Dynamic
{
    public class StoreDefinition
    {
        private List<PropertyMap> _pending;
        private string _pendingTypeName;

        internal StoreDefinition(long id, string storeName, string itemTypeName, List<PropertyMap> mappings)
        {
            Id = id;
            StoreName = storeName;
            ItemTypeName = itemTypeName;
            Mappings = mappings;
        }

        internal long Id { get; }
        public string StoreName { get; }
        internal string ItemTypeName { get; private set; }
        internal List<PropertyMap> Mappings { get; private set; }

        /// <summary>True when the store maps exactly these properties, types and indexes; the differences go to reasons.</summary>
        public bool ValidateAgainstMappings(IDictionary<string, Type> mappings, StoreDefinitionParameters parameters, out IList<string> reasons)
        {
            reasons = Compare(BigTable.BuildMappings(mappings, parameters?.IndexNames));
            return reasons.Count == 0;
        }

        public bool ValidateAgainstMappings(Type type, StoreDefinitionParameters parameters, out IList<string> reasons)
        {
            reasons = Compare(MappingsOf(type, parameters));
            return reasons.Count == 0;
        }

        public bool ValidateAgainstMappings(Type type, bool throwOnError)
        {
            var reasons = Compare(MappingsOf(type, null));
            if (reasons.Count > 0 && throwOnError)
                throw new InvalidOperationException("The store '" + StoreName + "' does not match " + type.FullName + ": " + string.Join("; ", reasons));
            return reasons.Count == 0;
        }

        /// <summary>Sets new mappings; they take effect (data moved, view rebuilt) on <see cref="CommitChanges"/>.</summary>
        public void Remap(IDictionary<string, Type> mappings, StoreDefinitionParameters parameters)
        {
            _pending = BigTable.BuildMappings(mappings, parameters?.IndexNames);
            _pendingTypeName = ItemTypeName;
        }

        public void Remap(Type type)
        {
            _pending = MappingsOf(type, null);
            _pendingTypeName = BigTable.TypeName(type);
        }

        public void CommitChanges()
        {
            if (_pending == null) return;
            using (var connection = BigTable.Open())
            BigTable.InTransaction(connection, () =>
            {
                BigTable.EnsureColumns(connection, _pending);
                // Move each kept property's values to its new column and clear the columns no longer used. SQLite
                // evaluates every right-hand side against the old row, so columns may swap.
                var assignments = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var old in Mappings) assignments[old.ColumnName] = "NULL";
                foreach (var map in _pending)
                {
                    var old = Mappings.FirstOrDefault(m => m.PropertyName == map.PropertyName);
                    assignments[map.ColumnName] = old != null && old.Kind == map.Kind ? "[" + old.ColumnName + "]" : "NULL";
                }
                var changed = assignments.Where(a => a.Value != "[" + a.Key + "]").ToList();
                if (changed.Count > 0)
                    BigTable.Execute(connection, "UPDATE tblBigTable SET " + string.Join(", ", changed.Select(a => "[" + a.Key + "] = " + a.Value)) +
                                                 " WHERE StoreName = @name", ("@name", StoreName));
                Save(connection, Id, _pendingTypeName, _pending);
                BigTable.CreateView(connection, StoreName, _pending);
            });
            Mappings = _pending;
            ItemTypeName = _pendingTypeName;
            _pending = null;
        }

        internal static List<PropertyMap> MappingsOf(Type type, StoreDefinitionParameters parameters) =>
            BigTable.BuildMappings(BigTable.PropertiesOf(type),
                BigTable.IndexedPropertiesOf(type).Concat(parameters?.IndexNames ?? Enumerable.Empty<string>()));

        private List<string> Compare(List<PropertyMap> wanted)
        {
            var reasons = new List<string>();
            foreach (var map in wanted)
            {
                var current = Mappings.FirstOrDefault(m => m.PropertyName == map.PropertyName);
                if (current == null) reasons.Add("Property '" + map.PropertyName + "' is not mapped in store '" + StoreName + "'.");
                else if (current.PropertyTypeName != map.PropertyTypeName)
                    reasons.Add("Property '" + map.PropertyName + "' has type " + map.PropertyTypeName + ", the store has " + current.PropertyTypeName + ".");
                else if (current.Indexed != map.Indexed)
                    reasons.Add("Property '" + map.PropertyName + "' is " + (map.Indexed ? "" : "not ") + "indexed, in the store it is " + (current.Indexed ? "" : "not ") + "indexed.");
            }
            foreach (var current in Mappings.Where(c => wanted.All(m => m.PropertyName != c.PropertyName)))
                reasons.Add("Property '" + current.PropertyName + "' of store '" + StoreName + "' is no longer mapped.");
            return reasons;
        }

        /// <summary>Writes the definition's rows of tblBigTableStoreInfo (and the item type in tblBigTableStoreConfig).</summary>
        internal static void Save(SqliteConnection connection, long storeId, string itemTypeName, IEnumerable<PropertyMap> mappings)
        {
            BigTable.Execute(connection, "UPDATE tblBigTableStoreConfig SET EntityTypeName = @type WHERE pkId = @id", ("@type", itemTypeName), ("@id", storeId));
            BigTable.Execute(connection, "DELETE FROM tblBigTableStoreInfo WHERE fkStoreId = @id", ("@id", storeId));
            foreach (var map in mappings)
                BigTable.Execute(connection,
                    "INSERT INTO tblBigTableStoreInfo (fkStoreId, PropertyName, PropertyType, ColumnName, Indexed) VALUES (@id, @name, @type, @column, @indexed)",
                    ("@id", storeId), ("@name", map.PropertyName), ("@type", map.PropertyTypeName), ("@column", map.ColumnName), ("@indexed", map.Indexed ? 1 : 0));
        }

        /// <summary>Reads a store's definition; null when there is no such store.</summary>
        internal static StoreDefinition Load(SqliteConnection connection, string storeName)
        {
            long id;
            string typeName;
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT pkId, EntityTypeName FROM tblBigTableStoreConfig WHERE StoreName = @name";
                command.Parameters.AddWithValue("@name", storeName);
                using var reader = command.ExecuteReader();
                if (!reader.Read()) return null;
                id = reader.GetInt64(0);
                typeName = reader.IsDBNull(1) ? null : reader.GetString(1);
            }
            var mappings = new List<PropertyMap>();
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT PropertyName, PropertyType, ColumnName, Indexed FROM tblBigTableStoreInfo WHERE fkStoreId = @id";
                command.Parameters.AddWithValue("@id", id);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var column = reader.GetString(2);
                    var kind = column.StartsWith("Indexed_") ? column.Substring(8) : column;
                    mappings.Add(new PropertyMap
                    {
                        PropertyName = reader.GetString(0),
                        PropertyTypeName = reader.IsDBNull(1) ? null : reader.GetString(1),
                        ColumnName = column,
                        Kind = Enum.Parse<ColumnKind>(kind.Substring(0, kind.Length - 2)),
                        Indexed = reader.GetInt64(3) != 0
                    });
                }
            }
            return new StoreDefinition(id, storeName, typeName, mappings.OrderBy(m => m.PropertyName, StringComparer.Ordinal).ToList());
        }
    }
}
