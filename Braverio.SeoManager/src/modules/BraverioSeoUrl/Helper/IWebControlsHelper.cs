/*
 * Answers whether a URL exists for a site and language; ignoreExpired defaults to false.
 */
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.Helper
{
    public interface IWebControlsHelper
    {
        bool UrlExist(string url, string siteId, string language, bool ignoreExpired=false);
    }
}
