// Stand-in for the SQL Server client connection (Microsoft.Data.SqlClient.SqlConnection), opening the site's SQLite database.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
            Inner = new SqliteConnection(ToSqlite(connectionString));
        }

        public string ConnectionString { get; }
        public ConnectionState State => Inner.State;
        internal SqliteConnection Inner { get; }

        public void Open() => Inner.Open();
        public void Close() => Inner.Close();
        public void Dispose() => Inner.Dispose();

        /// <summary>
        /// The SQLite connection string for a connection string: a SQL Server one (Server/Database/Initial Catalog...)
        /// means the CMS database, which the CMS stand-in publishes as AppDomain data "EPiServerDB.Sqlite"; a
        /// "Data Source=file" one is that file, relative to the content root (AppDomain data "ContentRootPath", else the
        /// current directory).
        /// </summary>
        internal static string ToSqlite(string connectionString)
        {
            var parsed = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            string[] sqlServerKeys = { "server", "database", "initial catalog", "integrated security", "user id", "trusted_connection", "attachdbfilename", "addr", "address" };
            var path = new[] { "data source", "datasource", "filename" }
                .Where(parsed.ContainsKey).Select(k => Convert.ToString(parsed[k])).FirstOrDefault();
            if (sqlServerKeys.Any(parsed.ContainsKey) || string.IsNullOrEmpty(path))
                return AppDomain.CurrentDomain.GetData("EPiServerDB.Sqlite") as string
                       ?? throw new InvalidOperationException("No SQLite database is known for the connection string '" + connectionString + "'.");
            if (path != ":memory:" && !path.Contains("|DataDirectory|") && !Path.IsPathRooted(path))
            {
                var root = AppDomain.CurrentDomain.GetData("ContentRootPath") as string ?? Directory.GetCurrentDirectory();
                path = Path.GetFullPath(Path.Combine(root, path));
            }
            return new SqliteConnectionStringBuilder { DataSource = path }.ToString();
        }
    }
}
