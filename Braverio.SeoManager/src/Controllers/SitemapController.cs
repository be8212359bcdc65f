using System.Text;
using EPiServer.Web;
using Microsoft.AspNetCore.Mvc;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Serves the sitemaps at the addresses the default robots.txt text names, and the site's robots.txt.
    /// </summary>
    public class SitemapController : Controller
    {
        [HttpGet]
        [Route("BraverioSeoManagerSitemap")]
        public ContentResult Index()
        {
            return Content(SeoToolboxCommerceSitemap.GetSitemap(), "text/xml", Encoding.UTF8);
        }

        [HttpGet]
        [Route("BraverioSeoManagerMobileSitemap")]
        public ContentResult Mobile()
        {
            return Content(SeoToolboxCommerceMobileSitemap.GetSitemap(), "text/xml", Encoding.UTF8);
        }

        /// <summary>
        /// The robots.txt text stored for the current site on the settings screen; 404 when none is stored.
        /// </summary>
        [HttpGet]
        [Route("robots.txt")]
        public ActionResult Robots()
        {
            string content = RobotsTxtHandler.GetContent(SiteDefinition.Current.Id);
            return string.IsNullOrWhiteSpace(content) ? NotFound() : Content(content, "text/plain", Encoding.UTF8);
        }
    }
}
