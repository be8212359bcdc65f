/*
 * Keeps a static list of site definitions (id and name) and, when a site is renamed, rewrites
 * stored SEO manager URL records that hold the old name. LoadDefinitions must run before
 * CheckDefinitionsChanges, which enumerates SiteDefinitions and fails while it is null. For each
 * definition, the check finds the current one with the same id and calls UpdateChanges when the
 * names differ.
 */
namespace Braverio.SeoManager.Logic.Helpers
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Data.SqlClient;
	using EPiServer;
	using EPiServer.ServiceLocation;
	using Microsoft.Extensions.Configuration;
	using Braverio.SeoManager.Logic.Data;

    public class SiteDefinitionHelper
	{
		private static object locker = new object();
		public static IEnumerable<ShortSitedefinition> SiteDefinitions;

		public static void LoadDefinitions()
        {
            lock (locker)
            {
                SiteDefinitions = ServiceLocator.Current.GetInstance<EPiServer.Web.ISiteDefinitionRepository>().List().Select(p => new ShortSitedefinition { Name = p.Name, Id = p.Id });
            }
        }

        public static void CheckDefinitionsChanges()
        {           
            var all = ServiceLocator.Current.GetInstance<EPiServer.Web.ISiteDefinitionRepository>().List().Select(p => new ShortSitedefinition { Name = p.Name, Id = p.Id });
            foreach (var def in SiteDefinitions)
            {
                foreach (var item in all)
                {
                    if (def.Id == item.Id)
                    {
                        if (def.Name != item.Name)
                        {
                            UpdateChanges(def.Name, item.Name);
                        }
                        // The inner search stops at the first definition with the same id; a
                        // definition with no match is left alone.
                        break;
                    }
                }
            }
        }

		private static void UpdateChanges(string oldSiteName, string newSiteName)
        {
			try
            {
				// Only the column mapped to the SiteId key is compared and set, and only in rows
				// of the SeoManagerUrlDatas store; both names go in as parameters.
				string column = DDSMapper.GetBigTableColumnName(Common.Constants.DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId);
				string updateCommand = "UPDATE tblBigTable SET " + column + " = @newSiteName WHERE " + column + " = @oldSiteName AND StoreName = 'SeoManagerUrlDatas'";

				var config = ServiceLocator.Current.GetInstance<IConfiguration>();

				using (SqlConnection dataConn = new SqlConnection(config.GetConnectionString("EPiServerDB")))
				{
					SqlCommand cmd = new SqlCommand(updateCommand, dataConn);
					cmd.Parameters.AddWithValue("@newSiteName", (object)newSiteName ?? DBNull.Value);
					cmd.Parameters.AddWithValue("@oldSiteName", (object)oldSiteName ?? DBNull.Value);

					dataConn.Open();
					cmd.ExecuteNonQuery();
					dataConn.Close();
				}

			}
			catch { }
		}
    }

    public class ShortSitedefinition
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
	}
}
