using System;
using System.Linq;
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// The robots.txt text of each site, kept in a store of its own.
    /// </summary>
    public static class RobotsTxtHandler
    {
        private static DynamicDataStore Store
        {
            get { return typeof(SeoManagerRobotsTxt).GetOrCreateStore(); }
        }

        /// <summary>
        /// The site's stored text; null when none is stored.
        /// </summary>
        public static string GetContent(Guid siteId)
        {
            return Store.Find<SeoManagerRobotsTxt>("SiteId", siteId).FirstOrDefault()?.Content;
        }

        public static void SetContent(Guid siteId, string content)
        {
            var store = Store;
            var robots = store.Find<SeoManagerRobotsTxt>("SiteId", siteId).FirstOrDefault() ?? new SeoManagerRobotsTxt { SiteId = siteId };
            robots.Content = content;
            store.Save(robots);
        }
    }

    public class SeoManagerRobotsTxt
    {
        public Identity Id { get; set; }
        public Guid SiteId { get; set; }
        public string Content { get; set; }
    }
}
