using System.Text;
using Microsoft.AspNetCore.Mvc;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Serves the sitemaps at the addresses the default robots.txt text names.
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
    }
}
