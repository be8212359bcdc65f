// Stand-in for the EPiServer CMS 12 Dynamic Data Store (a store's objects as rows of tblBigTable on SQLite).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;

namespace EPiServer.Data.Dynamic
{
    public class DynamicDataStore
    {
        /// <summary>Identities of objects saved or loaded that have no Identity Id property of their own.</summary>
        private static readonly ConditionalWeakTable<object, Identity> Identities = new ConditionalWeakTable<object, Identity>();

        internal DynamicDataStore(StoreDefinition definition)
        {
            StoreDefinition = definition;
        }

        public string Name => StoreDefinition.StoreName;
        public StoreDefinition StoreDefinition { get; private set; }

        /// <summary>Reads the store's definition again (after a remap).</summary>
        public void Refresh()
        {
            using var connection = BigTable.Open();
            StoreDefinition = StoreDefinition.Load(connection, Name) ?? StoreDefinition;
        }

        public Identity Save(object value) => Save(value, null);

        /// <summary>Inserts the object, or updates its row when its identity (id, its Id property, or an earlier save/load) is in this store.</summary>
        public Identity Save(object value, Identity id)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            id = id ?? IdentityOf(value);
            var type = value.GetType();
            var mappings = StoreDefinition.Mappings;
            var values = mappings.Select(m =>
            {
                var property = type.GetProperty(m.PropertyName, BindingFlags.Public | BindingFlags.Instance);
                return property != null && property.CanRead && property.GetIndexParameters().Length == 0
                    ? BigTable.ToDb(property.GetValue(value))
                    : DBNull.Value;
            }).ToList();
            var itemType = type.FullName + ", " + type.Assembly.GetName().Name;

            using var connection = BigTable.Open();
            var row = id == null ? null : FindRow(connection, id);
            Identity saved;
            using (var command = connection.CreateCommand())
            {
                for (var i = 0; i < mappings.Count; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
                command.Parameters.AddWithValue("@name", Name);
                command.Parameters.AddWithValue("@type", itemType);
                if (row != null)
                {
                    var sets = mappings.Select((m, i) => "[" + m.ColumnName + "] = @p" + i).Concat(new[] { "ItemType = @type" });
                    command.CommandText = "UPDATE tblBigTable SET " + string.Join(", ", sets) + " WHERE pkId = @id";
                    command.Parameters.AddWithValue("@id", row.StoreId);
                    command.ExecuteNonQuery();
                    saved = row;
                }
                else
                {
                    var externalId = id != null && id.ExternalId != Guid.Empty ? id.ExternalId : Guid.NewGuid();
                    command.CommandText = "INSERT INTO tblBigTable (StoreName, ItemType, ExternalId" +
                                          string.Concat(mappings.Select(m => ", [" + m.ColumnName + "]")) + ") VALUES (@name, @type, @external" +
                                          string.Concat(mappings.Select((m, i) => ", @p" + i)) + "); SELECT last_insert_rowid()";
                    command.Parameters.AddWithValue("@external", externalId.ToString());
                    saved = new Identity((long)command.ExecuteScalar(), externalId);
                }
            }
            SetIdentity(value, saved);
            return saved;
        }

        public T Load<T>(Identity id)
        {
            if (id == null) return default;
            using var connection = BigTable.Open();
            var row = FindRow(connection, id);
            return row == null ? default : Query<T>(connection, "pkId = @id", new[] { ("@id", (object)row.StoreId) }).FirstOrDefault();
        }

        public IEnumerable<T> LoadAll<T>()
        {
            using var connection = BigTable.Open();
            return Query<T>(connection, null, Array.Empty<(string, object)>());
        }

        /// <summary>A LINQ source over the store's objects in id order; every execution of a query reads the rows again.</summary>
        public IOrderedQueryable<T> Items<T>() => (IOrderedQueryable<T>)Rows<T>().AsQueryable();

        /// <summary>
        /// Items is served from this: each query reads every row of the store and then filters and
        /// sorts in memory, whereas the Dynamic Data Store proper turns the query into SQL.
        /// </summary>
        private IEnumerable<T> Rows<T>()
        {
            foreach (var item in LoadAll<T>()) yield return item;
        }

        /// <summary>The objects whose properties equal all the given values (a null value matches a null property).</summary>
        public IEnumerable<T> Find<T>(IDictionary<string, object> parameters)
        {
            var conditions = new List<string>();
            var values = new List<(string, object)>();
            foreach (var pair in parameters ?? new Dictionary<string, object>())
            {
                var map = StoreDefinition.Mappings.FirstOrDefault(m => m.PropertyName == pair.Key)
                          ?? throw new ArgumentException("The store '" + Name + "' has no property '" + pair.Key + "'.");
                var value = BigTable.ToDb(pair.Value);
                if (value is DBNull)
                {
                    conditions.Add("[" + map.ColumnName + "] IS NULL");
                }
                else
                {
                    conditions.Add("[" + map.ColumnName + "] = @f" + values.Count);
                    values.Add(("@f" + values.Count, value));
                }
            }
            using var connection = BigTable.Open();
            return Query<T>(connection, conditions.Count == 0 ? null : string.Join(" AND ", conditions), values.ToArray());
        }

        public IEnumerable<T> Find<T>(string propertyName, object value) =>
            Find<T>(new Dictionary<string, object> { { propertyName, value } });

        public void Delete(object value)
        {
            if (value is Identity identity) { Delete(identity); return; }
            var id = value == null ? null : IdentityOf(value);
            if (id != null) Delete(id);
        }

        public void Delete(Identity id)
        {
            if (id == null) return;
            using var connection = BigTable.Open();
            var row = FindRow(connection, id);
            if (row != null) BigTable.Execute(connection, "DELETE FROM tblBigTable WHERE pkId = @id", ("@id", row.StoreId));
        }

        public void DeleteAll()
        {
            using var connection = BigTable.Open();
            BigTable.Execute(connection, "DELETE FROM tblBigTable WHERE StoreName = @name", ("@name", Name));
        }

        /// <summary>The identity of this store's row for an identity given by row id or by Guid; null when not in this store.</summary>
        private Identity FindRow(SqliteConnection connection, Identity id)
        {
            using var command = connection.CreateCommand();
            command.Parameters.AddWithValue("@name", Name);
            if (id.StoreId > 0)
            {
                command.CommandText = "SELECT pkId, ExternalId FROM tblBigTable WHERE pkId = @id AND StoreName = @name";
                command.Parameters.AddWithValue("@id", id.StoreId);
            }
            else if (id.ExternalId != Guid.Empty)
            {
                command.CommandText = "SELECT pkId, ExternalId FROM tblBigTable WHERE ExternalId = @external AND StoreName = @name";
                command.Parameters.AddWithValue("@external", id.ExternalId.ToString());
            }
            else return null;
            using var reader = command.ExecuteReader();
            if (!reader.Read()) return null;
            return new Identity(reader.GetInt64(0), reader.IsDBNull(1) ? Guid.Empty : Guid.Parse(reader.GetString(1)));
        }

        private List<T> Query<T>(SqliteConnection connection, string where, (string Name, object Value)[] parameters)
        {
            var mappings = StoreDefinition.Mappings;
            var type = typeof(T);
            var properties = mappings
                .Select(m => type.GetProperty(m.PropertyName, BindingFlags.Public | BindingFlags.Instance))
                .Select(p => p != null && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 ? p : null)
                .ToList();
            var result = new List<T>();
            using var command = connection.CreateCommand();
            command.CommandText = "SELECT pkId, ExternalId" + string.Concat(mappings.Select(m => ", [" + m.ColumnName + "]")) +
                                  " FROM tblBigTable WHERE StoreName = @name" + (where == null ? "" : " AND " + where) + " ORDER BY pkId";
            command.Parameters.AddWithValue("@name", Name);
            foreach (var p in parameters) command.Parameters.AddWithValue(p.Name, p.Value);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var item = (T)Activator.CreateInstance(type, true);
                for (var i = 0; i < properties.Count; i++)
                {
                    if (properties[i] == null) continue;
                    var raw = reader.GetValue(i + 2);
                    try
                    {
                        var value = BigTable.FromDb(raw, properties[i].PropertyType);
                        if (value != null || !properties[i].PropertyType.IsValueType || Nullable.GetUnderlyingType(properties[i].PropertyType) != null)
                            properties[i].SetValue(item, value);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is System.Text.Json.JsonException || e is NotSupportedException)
                    {
                        // A value the property cannot take (the store maps another type) is left at its default.
                    }
                }
                SetIdentity(item, new Identity(reader.GetInt64(0), reader.IsDBNull(1) ? Guid.Empty : Guid.Parse(reader.GetString(1))));
                result.Add(item);
            }
            return result;
        }

        private static PropertyInfo IdProperty(Type type)
        {
            var property = type.GetProperty("Id", BindingFlags.Public | BindingFlags.Instance);
            return property != null && property.PropertyType == typeof(Identity) ? property : null;
        }

        private static Identity IdentityOf(object value)
        {
            var property = IdProperty(value.GetType());
            if (property != null && property.CanRead && property.GetValue(value) is Identity id) return id;
            return Identities.TryGetValue(value, out var known) ? known : null;
        }

        private static void SetIdentity(object value, Identity id)
        {
            var property = IdProperty(value.GetType());
            if (property != null && property.CanWrite) property.SetValue(value, id);
            Identities.AddOrUpdate(value, id);
        }
    }
}
