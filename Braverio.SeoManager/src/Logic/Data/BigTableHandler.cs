using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using EPiServer.ServiceLocation;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using static Braverio.SeoManager.Logic.Common.Constants;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// Bulk changes made with SQL straight on the rows of the SeoManagerUrlDatas store in tblBigTable.
    /// </summary>
    public static class BigTableHandler
    {
        private static SqlConnection Connection()
        {
            return new SqlConnection(ServiceLocator.Current.GetInstance<IConfiguration>().GetConnectionString("EPiServerDB"));
        }

        private static string Column(string propertyName)
        {
            return DDSMapper.GetBigTableColumnName(propertyName);
        }

        /// <summary>
        /// Sets or clears "preserve query strings" (a LanguageSegment of "1") on the site's URLs with the
        /// given status: only custom ones if asked, only in the language if given, only the listed
        /// object ids ("'12','15'") if given.
        /// </summary>
        public static void UpdatePreservingOfQueryStrings(string siteId, bool preserve, bool onlyCustom, int httpStatus, string language, string objectIds)
        {
            using (var conn = Connection())
            {
                var cmd = new SqlCommand("", conn);
                string sql = "UPDATE tblBigTable SET " + Column(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageSegment) + " = @preserve"
                    + " WHERE StoreName = @storeName AND " + Column(DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId) + " = @siteId"
                    + " AND " + Column(DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus) + " = @httpStatus";
                cmd.Parameters.AddWithValue("@preserve", preserve ? "1" : "0");
                cmd.Parameters.AddWithValue("@storeName", DynamicDataStoreSettings.UrlDatasStoreKey);
                cmd.Parameters.AddWithValue("@siteId", siteId);
                cmd.Parameters.AddWithValue("@httpStatus", httpStatus);
                if (onlyCustom)
                {
                    sql += " AND " + Column(DynamicDataStoreSettings.UrlDatasFieldKeys.CustomSetting) + " = 1";
                }
                if (language != null)
                {
                    sql += " AND " + Column(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId) + " = @language";
                    cmd.Parameters.AddWithValue("@language", language);
                }
                if (objectIds != null)
                {
                    List<string> ids = objectIds.Split(',').Select(id => id.Trim().Trim('\'')).Where(id => id != "").ToList();
                    if (ids.Count == 0)
                    {
                        return;
                    }
                    sql += " AND " + Column(DynamicDataStoreSettings.UrlDatasFieldKeys.ObjectId) + " IN ("
                        + string.Join(",", ids.Select((id, i) => "@id" + i)) + ")";
                    for (int i = 0; i < ids.Count; i++)
                    {
                        cmd.Parameters.AddWithValue("@id" + i, int.Parse(ids[i]));
                    }
                }
                cmd.CommandText = sql;
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Adds the UrlData rows of a quick export (the URL view as FOR XML RAW ('UrlData'), as it is or
        /// wrapped in a UrlDataBackup root) straight into the store's table; returns the number of rows added.
        /// </summary>
        public static int QuickImport(string xml)
        {
            var rows = XDocument.Parse(xml).Descendants("UrlData").ToList();
            using (var conn = Connection())
            {
                conn.Open();
                foreach (var row in rows)
                {
                    var values = row.Attributes().Where(a => DDSMapper.Columns.ContainsKey(a.Name.LocalName)).ToList();
                    var cmd = new SqlCommand("INSERT INTO tblBigTable (StoreName, ItemType, ExternalId"
                        + string.Concat(values.Select(a => ", " + Column(a.Name.LocalName)))
                        + ") VALUES (@storeName, @itemType, @externalId"
                        + string.Concat(values.Select((a, i) => ", @v" + i)) + ")", conn);
                    cmd.Parameters.AddWithValue("@storeName", DynamicDataStoreSettings.UrlDatasStoreKey);
                    cmd.Parameters.AddWithValue("@itemType", (object)row.Attribute("ItemType")?.Value ?? DBNull.Value);
                    cmd.Parameters.AddWithValue("@externalId", Guid.NewGuid().ToString());
                    for (int i = 0; i < values.Count; i++)
                    {
                        cmd.Parameters.AddWithValue("@v" + i, values[i].Value);
                    }
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
            return rows.Count;
        }
    }
}
