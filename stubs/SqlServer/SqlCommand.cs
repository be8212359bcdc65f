// Stand-in for the SQL Server client command (Microsoft.Data.SqlClient.SqlCommand, SqlParameter, SqlDataAdapter) run on SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class SqlParameterCollection
    {
        private readonly List<SqlParameter> _items = new List<SqlParameter>();

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlParameter(parameterName, value);
            _items.Add(parameter);
            return parameter;
        }

        public int Count => _items.Count;
        internal IEnumerable<SqlParameter> Items => _items;
    }

    public sealed class SqlCommand : IDisposable
    {
        private static readonly Regex ForXmlRaw = new Regex(
            @"\s+FOR\s+XML\s+RAW\s*(\(\s*N?'(?<row>[^']*)'\s*\))?\s*(?<rootclause>,\s*ROOT\s*(\(\s*N?'(?<root>[^']*)'\s*\))?)?\s*;?\s*$",
            RegexOptions.IgnoreCase);

        public SqlCommand() { }
        public SqlCommand(string cmdText) { CommandText = cmdText; }
        public SqlCommand(string cmdText, SqlConnection connection) { CommandText = cmdText; Connection = connection; }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public SqlConnection Connection { get; set; }
        public int CommandTimeout { get; set; } = 30;
        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public int ExecuteNonQuery()
        {
            using var command = Create(CommandText);
            return command.ExecuteNonQuery();
        }

        /// <summary>Runs a "SELECT ... FOR XML RAW ('row'), ROOT('root')" query: &lt;root&gt;&lt;row column="value" .../&gt;...&lt;/root&gt;, null columns left out.</summary>
        public XmlReader ExecuteXmlReader()
        {
            // Only FOR XML RAW is turned into XML here, and any other text throws
            // NotSupportedException; SqlClient passes every FOR XML query, AUTO, PATH and EXPLICIT
            // too, to the server.
            var match = ForXmlRaw.Match(CommandText ?? "");
            if (!match.Success) throw new NotSupportedException("Only SELECT ... FOR XML RAW queries are supported: " + CommandText);
            var rowName = match.Groups["row"].Success ? match.Groups["row"].Value : "row";
            var rootName = match.Groups["rootclause"].Success ? (match.Groups["root"].Success ? match.Groups["root"].Value : "root") : null;
            var xml = new StringBuilder();
            var rows = 0;
            using (var command = Create(CommandText.Substring(0, match.Index)))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows++;
                    xml.Append('<').Append(XmlConvert.EncodeLocalName(rowName));
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.IsDBNull(i)) continue;
                        var value = SqlValues.Read(reader, i);
                        xml.Append(' ').Append(XmlConvert.EncodeLocalName(reader.GetName(i))).Append("=\"")
                            .Append(Escape(SqlValues.ToXml(value))).Append('"');
                    }
                    xml.Append(" />");
                }
            }
            // Like SQL Server, no rows give an empty result, also with ROOT.
            var text = rows == 0 || rootName == null ? xml.ToString() : "<" + XmlConvert.EncodeLocalName(rootName) + ">" + xml + "</" + XmlConvert.EncodeLocalName(rootName) + ">";
            return XmlReader.Create(new StringReader(text), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment });
        }

        public void Dispose() { }

        private static string Escape(string value) =>
            value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;")
                .Replace("\r", "&#xD;").Replace("\n", "&#xA;").Replace("\t", "&#x9;");

        /// <summary>A SQLite command for the T-SQL text (with [dbo]. prefixes dropped) and the parameters.</summary>
        internal SqliteCommand Create(string sql)
        {
            // Stored procedures are refused here, while SqlClient also runs
            // CommandType.StoredProcedure.
            if (CommandType != CommandType.Text) throw new NotSupportedException("Only CommandType.Text is supported.");
            if (Connection == null) throw new InvalidOperationException("The command has no connection.");
            if (Connection.State != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
            var command = Connection.Inner.CreateCommand();
            command.CommandText = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
            command.CommandTimeout = CommandTimeout;
            foreach (var p in Parameters.Items)
            {
                var name = p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName;
                // A null value is sent as NULL here; SqlClient instead reports the parameter as
                // not supplied and the command fails.
                command.Parameters.AddWithValue(name, SqlValues.ToSqlite(p.Value));
            }
            return command;
        }
    }

    public sealed class SqlDataAdapter
    {
        public SqlDataAdapter(SqlCommand selectCommand) { SelectCommand = selectCommand; }

        public SqlCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet)
        {
            var table = dataSet.Tables.Contains("Table") ? dataSet.Tables["Table"] : dataSet.Tables.Add("Table");
            return Fill(table);
        }

        /// <summary>Fills the table with the rows, typed like SQL Server by the columns' declared types (BIT → bool, DATETIME → DateTime...).</summary>
        public int Fill(DataTable dataTable)
        {
            var connection = SelectCommand.Connection;
            var opened = connection.State != ConnectionState.Open;
            if (opened) connection.Open();
            try
            {
                using var command = SelectCommand.Create(SelectCommand.CommandText);
                using var reader = command.ExecuteReader();
                var columns = new DataColumn[reader.FieldCount];
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    var name = reader.GetName(i);
                    columns[i] = dataTable.Columns.Contains(name) ? dataTable.Columns[name] : dataTable.Columns.Add(name, SqlValues.TypeOf(reader.GetDataTypeName(i)));
                }
                var count = 0;
                while (reader.Read())
                {
                    var row = dataTable.NewRow();
                    for (var i = 0; i < columns.Length; i++)
                        row[columns[i]] = reader.IsDBNull(i) ? DBNull.Value : SqlValues.Read(reader, i);
                    dataTable.Rows.Add(row);
                    count++;
                }
                return count;
            }
            finally
            {
                if (opened) connection.Close();
            }
        }
    }

    /// <summary>SQL Server value types over SQLite storage (bit as 0/1, datetime and uniqueidentifier as text).</summary>
    internal static class SqlValues
    {
        public static Type TypeOf(string declaredType)
        {
            var type = (declaredType ?? "").ToUpperInvariant();
            if (type == "BIT" || type == "BOOLEAN") return typeof(bool);
            if (type == "INT") return typeof(int);
            if (type.Contains("INT")) return typeof(long);
            if (type.StartsWith("DATETIME") || type == "DATE") return typeof(DateTime);
            if (type == "UNIQUEIDENTIFIER") return typeof(Guid);
            if (type == "FLOAT" || type == "REAL" || type == "DOUBLE") return typeof(double);
            if (type.Contains("CHAR") || type.Contains("TEXT")) return typeof(string);
            return typeof(object);
        }

        public static object Read(SqliteDataReader reader, int i)
        {
            var raw = reader.GetValue(i);
            var type = TypeOf(reader.GetDataTypeName(i));
            var invariant = CultureInfo.InvariantCulture;
            if (type == typeof(bool)) return raw is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(raw, invariant) != 0;
            if (type == typeof(DateTime)) return raw is string d ? DateTime.Parse(d, invariant) : Convert.ToDateTime(raw, invariant);
            if (type == typeof(Guid)) return Guid.Parse(Convert.ToString(raw, invariant));
            if (type == typeof(int)) return Convert.ToInt32(raw, invariant);
            if (type == typeof(long)) return Convert.ToInt64(raw, invariant);
            if (type == typeof(double)) return Convert.ToDouble(raw, invariant);
            if (type == typeof(string)) return Convert.ToString(raw, invariant);
            return raw;
        }

        public static string ToXml(object value) => value switch
        {
            bool b => b ? "1" : "0",
            DateTime d => d.ToString("yyyy-MM-ddTHH:mm:ss.FFF", CultureInfo.InvariantCulture),
            double f => f.ToString("R", CultureInfo.InvariantCulture),
            _ => Convert.ToString(value, CultureInfo.InvariantCulture)
        };

        public static object ToSqlite(object value) => value switch
        {
            null => DBNull.Value,
            bool b => b ? 1L : 0L,
            DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture),
            Guid g => g.ToString(),
            Enum e => Convert.ToInt64(e, CultureInfo.InvariantCulture),
            _ => value
        };
    }
}
