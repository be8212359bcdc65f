// Stand-in for the EPiServer CMS 12 Dynamic Data Store tables: tblBigTable, its store definitions and VW_ views on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;

namespace EPiServer.Data.Dynamic
{
    /// <summary>The kinds of typed columns in tblBigTable.</summary>
    internal enum ColumnKind { Boolean, Integer, Long, DateTime, Guid, Float, String }

    /// <summary>One property of a store and the tblBigTable column that holds it.</summary>
    internal class PropertyMap
    {
        public string PropertyName { get; set; }
        public string PropertyTypeName { get; set; }
        public ColumnKind Kind { get; set; }
        public bool Indexed { get; set; }
        public string ColumnName { get; set; }
    }

    /// <summary>Connection, schema and value conversion of the big table.</summary>
    internal static class BigTable
    {
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        private static readonly object SchemaLock = new object();
        private static readonly HashSet<string> SchemaReady = new HashSet<string>();
        private static IConfiguration _configuration;
        private static string _connectionString;

        /// <summary>Base number of columns of each kind created with the table; more are added when a store needs them.</summary>
        private static readonly Dictionary<string, int> InitialColumns = new Dictionary<string, int>
        {
            { "Boolean", 20 }, { "Integer", 10 }, { "Long", 5 }, { "DateTime", 5 }, { "Guid", 3 }, { "Float", 5 }, { "String", 40 },
            { "Indexed_Boolean", 2 }, { "Indexed_Integer", 5 }, { "Indexed_Long", 2 }, { "Indexed_DateTime", 2 },
            { "Indexed_Guid", 2 }, { "Indexed_Float", 2 }, { "Indexed_String", 5 }
        };

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.IgnoreCycles };

        /// <summary>
        /// The SQLite connection string of ConnectionStrings:EPiServerDB, with the file path made absolute; resolved again
        /// when the application's configuration changes (another host started in the same process).
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                var configuration = ServiceLocator.Current.GetInstance<IConfiguration>();
                lock (SchemaLock)
                {
                    if (!ReferenceEquals(configuration, _configuration))
                    {
                        _connectionString = Resolve(configuration);
                        _configuration = configuration;
                        // A new host may start on a fresh (deleted) file under the same path.
                        SchemaReady.Remove(_connectionString);
                    }
                    return _connectionString;
                }
            }
        }

        private static string Resolve(IConfiguration configuration)
        {
            string root = null;
            try { root = ServiceLocator.Current.GetInstance<IWebHostEnvironment>().ContentRootPath; }
            catch (Exception) { }
            root = root ?? configuration[WebHostDefaults.ContentRootKey] ?? Directory.GetCurrentDirectory();
            var configured = configuration.GetConnectionString("EPiServerDB") ?? "Data Source=App_Data/site.db";
            SqliteConnectionStringBuilder builder;
            try { builder = new SqliteConnectionStringBuilder(configured); }
            catch (ArgumentException) { builder = new SqliteConnectionStringBuilder("Data Source=App_Data/site.db"); }
            var path = builder.DataSource;
            if (string.IsNullOrEmpty(path)) path = "App_Data/site.db";
            if (path != ":memory:" && !path.Contains("|DataDirectory|"))
            {
                if (!Path.IsPathRooted(path)) path = Path.GetFullPath(Path.Combine(root, path));
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            }
            builder.DataSource = path;
            // The SQL Server stand-in (Microsoft.Data.SqlClient) opens the same file from these.
            AppDomain.CurrentDomain.SetData("ContentRootPath", root);
            AppDomain.CurrentDomain.SetData("EPiServerDB.Sqlite", builder.ToString());
            return builder.ToString();
        }

        public static SqliteConnection Open()
        {
            var connectionString = ConnectionString;
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            lock (SchemaLock)
            {
                if (SchemaReady.Add(connectionString)) CreateSchema(connection);
            }
            return connection;
        }

        private static void CreateSchema(SqliteConnection connection)
        {
            var columns = new List<string>();
            foreach (var pair in InitialColumns)
                for (var i = 1; i <= pair.Value; i++)
                    columns.Add(ColumnDefinition(pair.Key + i.ToString("00")));
            Execute(connection, "PRAGMA journal_mode=WAL");
            Execute(connection,
                "CREATE TABLE IF NOT EXISTS tblBigTable (pkId INTEGER PRIMARY KEY AUTOINCREMENT, StoreName NVARCHAR(375) NOT NULL, " +
                "ItemType NVARCHAR(2000), ExternalId UNIQUEIDENTIFIER, " + string.Join(", ", columns) + ")");
            Execute(connection, "CREATE INDEX IF NOT EXISTS IX_tblBigTable_StoreName ON tblBigTable (StoreName)");
            Execute(connection, "CREATE INDEX IF NOT EXISTS IX_tblBigTable_ExternalId ON tblBigTable (ExternalId)");
            Execute(connection,
                "CREATE TABLE IF NOT EXISTS tblBigTableStoreConfig (pkId INTEGER PRIMARY KEY AUTOINCREMENT, " +
                "StoreName NVARCHAR(375) NOT NULL UNIQUE, EntityTypeName NVARCHAR(2000))");
            Execute(connection,
                "CREATE TABLE IF NOT EXISTS tblBigTableStoreInfo (fkStoreId INTEGER NOT NULL, PropertyName NVARCHAR(75) NOT NULL, " +
                "PropertyType NVARCHAR(2000), ColumnName NVARCHAR(128) NOT NULL, Indexed BIT NOT NULL, PRIMARY KEY (fkStoreId, PropertyName))");
        }

        /// <summary>Column definition with a SQL Server style declared type (the SQL Server stand-in types its results by it).</summary>
        private static string ColumnDefinition(string name)
        {
            var kind = name.StartsWith("Indexed_") ? name.Substring(8) : name;
            kind = kind.Substring(0, kind.Length - 2);
            // SQLite's NOCASE folds only ASCII letters, so here 'É' and 'é' still compare as
            // different strings, unlike SQL Server's case-insensitive collations.
            var type = kind switch
            {
                "Boolean" => "BIT",
                "Integer" => "INT",
                "Long" => "BIGINT",
                "DateTime" => "DATETIME",
                "Guid" => "UNIQUEIDENTIFIER",
                "Float" => "FLOAT",
                // SQL Server's default collation compares strings case-insensitively; so does the DDS.
                _ => "NVARCHAR(450) COLLATE NOCASE"
            };
            return "[" + name + "] " + type;
        }

        /// <summary>Adds the columns (ALTER TABLE) and indexes the mappings need.</summary>
        public static void EnsureColumns(SqliteConnection connection, IEnumerable<PropertyMap> mappings)
        {
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "PRAGMA table_info(tblBigTable)";
                using var reader = command.ExecuteReader();
                while (reader.Read()) existing.Add(reader.GetString(1));
            }
            foreach (var map in mappings)
            {
                if (!existing.Contains(map.ColumnName))
                {
                    Execute(connection, "ALTER TABLE tblBigTable ADD COLUMN " + ColumnDefinition(map.ColumnName));
                    existing.Add(map.ColumnName);
                }
                if (map.Indexed)
                    Execute(connection, "CREATE INDEX IF NOT EXISTS [IX_tblBigTable_" + map.ColumnName + "] ON tblBigTable (StoreName, [" + map.ColumnName + "])");
            }
        }

        /// <summary>Drops and creates VW_&lt;StoreName&gt;: pkId AS Id, StoreName, ExternalId, ItemType and one column per property.</summary>
        public static void CreateView(SqliteConnection connection, string storeName, IEnumerable<PropertyMap> mappings)
        {
            DropView(connection, storeName);
            var columns = new List<string> { "pkId AS Id", "StoreName", "ExternalId", "ItemType" };
            columns.AddRange(mappings.Select(m => "[" + m.ColumnName + "] AS [" + m.PropertyName.Replace("]", "]]") + "]"));
            Execute(connection, "CREATE VIEW " + ViewName(storeName) + " AS SELECT " + string.Join(", ", columns) +
                                " FROM tblBigTable WHERE StoreName = '" + storeName.Replace("'", "''") + "'");
        }

        public static void DropView(SqliteConnection connection, string storeName) =>
            Execute(connection, "DROP VIEW IF EXISTS " + ViewName(storeName));

        private static string ViewName(string storeName) => "[VW_" + storeName.Replace("]", "]]") + "]";

        /// <summary>Runs the work in one transaction (plain BEGIN/COMMIT, so commands need no transaction object).</summary>
        public static void InTransaction(SqliteConnection connection, Action work)
        {
            Execute(connection, "BEGIN IMMEDIATE");
            try
            {
                work();
                Execute(connection, "COMMIT");
            }
            catch
            {
                Execute(connection, "ROLLBACK");
                throw;
            }
        }

        public static int Execute(SqliteConnection connection, string sql, params (string Name, object Value)[] parameters)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var p in parameters) command.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
            return command.ExecuteNonQuery();
        }

        /// <summary>The column kind of a property type; anything that is not a plain value is kept as JSON in a string column.</summary>
        public static ColumnKind KindOf(Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsEnum) return ColumnKind.Integer;
            if (t == typeof(bool)) return ColumnKind.Boolean;
            if (t == typeof(int) || t == typeof(short) || t == typeof(byte) || t == typeof(sbyte) || t == typeof(ushort)) return ColumnKind.Integer;
            if (t == typeof(long) || t == typeof(uint) || t == typeof(ulong)) return ColumnKind.Long;
            if (t == typeof(DateTime)) return ColumnKind.DateTime;
            if (t == typeof(Guid)) return ColumnKind.Guid;
            if (t == typeof(float) || t == typeof(double) || t == typeof(decimal)) return ColumnKind.Float;
            return ColumnKind.String;
        }

        /// <summary>
        /// Property→column mappings: per kind (and indexed or not) the properties in ordinal order of their names get
        /// columns 01, 02, … (e.g. the indexed strings Language, RequestUrl, SiteId are Indexed_String01..03).
        /// </summary>
        public static List<PropertyMap> BuildMappings(IEnumerable<KeyValuePair<string, Type>> properties, IEnumerable<string> indexNames)
        {
            var indexed = new HashSet<string>(indexNames ?? Enumerable.Empty<string>());
            var result = new List<PropertyMap>();
            foreach (var group in properties
                         .Select(p => new PropertyMap
                         {
                             PropertyName = p.Key,
                             PropertyTypeName = TypeName(p.Value),
                             Kind = KindOf(p.Value),
                             Indexed = indexed.Contains(p.Key)
                         })
                         .GroupBy(m => (m.Kind, m.Indexed)))
            {
                var number = 0;
                foreach (var map in group.OrderBy(m => m.PropertyName, StringComparer.Ordinal))
                {
                    map.ColumnName = (map.Indexed ? "Indexed_" : "") + map.Kind + (++number).ToString("00");
                    result.Add(map);
                }
            }
            return result.OrderBy(m => m.PropertyName, StringComparer.Ordinal).ToList();
        }

        public static string TypeName(Type type) => type.FullName ?? type.Name;

        /// <summary>The public read/write properties a type stores (its Identity Id is the row's identity, not a column).</summary>
        public static IEnumerable<KeyValuePair<string, Type>> PropertiesOf(Type type) =>
            type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null && p.GetGetMethod() != null)
                .Where(p => !(p.Name == "Id" && p.PropertyType == typeof(Identity)))
                .GroupBy(p => p.Name).Select(g => g.First())
                .Select(p => new KeyValuePair<string, Type>(p.Name, p.PropertyType));

        /// <summary>The indexed properties of a type: those with [EPiServerDataIndex].</summary>
        public static IEnumerable<string> IndexedPropertiesOf(Type type) =>
            type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                .Where(p => p.IsDefined(typeof(EPiServerDataIndexAttribute), true))
                .Select(p => p.Name);

        /// <summary>A .NET value as stored in a column.</summary>
        public static object ToDb(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return DBNull.Value;
                case bool b:
                    return b ? 1L : 0L;
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case DateTime d:
                    // Dates are stored as invariant text in DateTimeFormat, not as SQL Server
                    // datetime values. Comparisons on these columns in SQL are therefore text
                    // comparisons.
                    return d.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                case Guid g:
                    return g.ToString();
                case float _:
                case double _:
                case decimal _:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case string s:
                    return s;
                case char c:
                    return c.ToString();
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _: case long _:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ulong u:
                    return unchecked((long)u);
                default:
                    return JsonSerializer.Serialize(value, value.GetType(), Json);
            }
        }

        /// <summary>A stored column value converted to a property's type.</summary>
        public static object FromDb(object raw, Type type)
        {
            if (raw == null || raw is DBNull) return null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            var invariant = CultureInfo.InvariantCulture;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(raw, invariant));
            if (t == typeof(bool)) return raw is string s0 ? s0 == "1" || s0.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(raw, invariant) != 0;
            if (t == typeof(DateTime)) return raw is string s1 ? DateTime.Parse(s1, invariant) : Convert.ToDateTime(raw, invariant);
            if (t == typeof(Guid)) return raw is Guid g ? g : Guid.Parse(Convert.ToString(raw, invariant));
            if (t == typeof(string)) return Convert.ToString(raw, invariant);
            if (t == typeof(char)) { var s2 = Convert.ToString(raw, invariant); return s2.Length > 0 ? s2[0] : '\0'; }
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(raw, t, invariant);
            if (t == typeof(object)) return raw;
            return JsonSerializer.Deserialize(Convert.ToString(raw, invariant), type, Json);
        }
    }
}
