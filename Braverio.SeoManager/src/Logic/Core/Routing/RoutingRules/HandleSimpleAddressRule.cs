using System;
using EPiServer;
using EPiServer.Core;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// Serves a CMS page reached through a stored simple address (status 200) under that address,
    /// with a canonical link to the page's own URL and, when enabled, links to its other language
    /// versions. Addresses of other content providers are left to their own rules.
    /// </summary>
    public class HandleSimpleAddressRule : BaseRoutingRule
    {
        public HandleSimpleAddressRule(IUrlProvider urlProvider)
            : base(urlProvider)
        {
        }

        public override UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var response = new UrlRecommendedResponse();

            if (request.FoundUrl == null || request.FoundUrl.HttpStatus != Constants.OK_200 || !string.IsNullOrEmpty(request.FoundUrl.PageProvider))
            {
                return response;
            }

            var page = _urlProvider.GetSimpleAddressTargetPage(request.Site.Name, null, request.FoundUrl) as PageData;
            if (page == null) return response;

            response.ActionIsNeeded = true;
            response.Target.HttpStatus = HttpStatus.Status200;
            response.Target.Page = page.ContentLink;
            response.Target.Language = page.Language.Name;
            response.RequestHasBeenResolved = true;

            var canonicalUrl = _urlProvider.GetCanonicalLink(request.BaseUrl, page.ContentLink, response.Target.Language);
            if (!string.IsNullOrWhiteSpace(canonicalUrl) && !request.Url.ToString().Equals(canonicalUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                response.Target.CanonicalLink = new UrlBuilder(canonicalUrl);
            }

            if (GlobalSettings.UseAlternateLanguageUrls)
            {
                response.Target.AlternateLanguageLinks = _urlProvider.GetAlternateLanguageUrls(page.ContentLink);
            }

            return response;
        }
    }
}
