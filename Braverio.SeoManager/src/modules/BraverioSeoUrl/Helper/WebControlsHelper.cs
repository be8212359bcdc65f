using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.Helper
{
    /// <summary>
    /// Registered as the IWebControlsHelper that BaseAdminPage resolves when Buildup leaves its
    /// property null.
    /// </summary>
    [ServiceConfiguration(typeof(IWebControlsHelper))]
    public class WebControlsHelper : IWebControlsHelper
    {
        private readonly IUrlProvider _urlProvider;

        public WebControlsHelper(IUrlProvider urlProvider)
        {
            _urlProvider = urlProvider;
        }

        /// <summary>
        /// Asks the URL provider whether the URL is already in use.
        /// </summary>
        public bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false)
        {
            return _urlProvider.UrlExist(url, siteId, language, ignoreExpired);
        }
    }
}
