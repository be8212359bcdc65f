// Stand-in for the SQL Server client (Microsoft.Data.SqlClient) on SQLite; its members come with the storage issue.
namespace Microsoft.Data.SqlClient
{
}
