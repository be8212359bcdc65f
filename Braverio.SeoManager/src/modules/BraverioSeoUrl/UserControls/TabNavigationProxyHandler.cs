using System.Collections.Generic;
using System.Linq;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;
using Braverio.SeoManager.Logic.Common;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    /// <summary>
    /// The tabs from the handler that the request's "pn" names, whose links then carry that "pn";
    /// without a name, or with one no handler has, the CMS pages' tabs with plain links.
    /// </summary>
    [ServiceConfiguration(typeof(ITabNavigationProxyHandler))]
    public class TabNavigationProxyHandler : ITabNavigationProxyHandler
    {
        private readonly IEnumerable<ITabNavigationViewHandler> _handlers;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public TabNavigationProxyHandler(IEnumerable<ITabNavigationViewHandler> handlers, IHttpContextAccessor httpContextAccessor)
        {
            _handlers = handlers;
            _httpContextAccessor = httpContextAccessor;
        }

        public TabNavigationViewModel GetDefaultViewModel(string language, SelectedTab selectedTab)
        {
            string pn = _httpContextAccessor.HttpContext?.Request.Query[Constants.ProviderNameKey];
            var handler = string.IsNullOrEmpty(pn) ? null : _handlers.FirstOrDefault(h => h.Name == pn);
            var model = (handler ?? _handlers.First(h => h.Name == "")).GetDefaultViewModel(language, selectedTab);
            model.PNQuery = handler == null ? "" : "?pn=" + handler.Name;
            return model;
        }
    }
}
