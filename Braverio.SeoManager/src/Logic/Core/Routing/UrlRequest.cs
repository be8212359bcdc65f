using EPiServer;
using EPiServer.Core;
using EPiServer.Web;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.Core.Routing
{
    /// <summary>
    /// A request as the routing rules see it: its URL, site and, once known, the routed content or
    /// the stored URL that matched.
    /// </summary>
    public class UrlRequest
    {
        public UrlBuilder Url { get; set; }
        public string BaseUrl { get; set; }
        public SiteDefinition Site { get; set; }
        public ContentReference ContentLink { get; set; }
        public UrlData FoundUrl { get; set; }
        public bool PageExpired { get; set; }
    }
}
