using EPiServer;
using EPiServer.Core;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// Applies the regex rules of the settings screen (statuses 1200, 1301, 1302, 1404, 1410): the
    /// first rule whose pattern matches gives a redirect to the substituted URL, the page at that
    /// URL served under the requested one, or the not-found or gone page.
    /// </summary>
    public class HandleRegExRule : IRoutingRule
    {
        private readonly IUrlProvider _urlProvider;

        public HandleRegExRule(IUrlProvider urlProvider)
        {
            _urlProvider = urlProvider;
        }

        public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var response = new UrlRecommendedResponse();

            PageData page = null;
            IContent content = null;
            // The provider fills page and content when the matched rule points at a page.
            var rule = _urlProvider.GetRegexUrl(request.Url, request.Site.Name, null, ref page, ref content);
            // With no matching rule, ActionIsNeeded stays false.
            if (rule == null) return response;

            switch (rule.HttpStatus)
            {
                case Constants.PERMANENT_REDIRECT_301:
                case Constants.TEMP_REDIRECT_302:
                    response.Target.HttpStatus = rule.HttpStatus == Constants.PERMANENT_REDIRECT_301 ? HttpStatus.Status301 : HttpStatus.Status302;
                    response.Target.Url = new UrlBuilder(rule.RedirectUrl);
                    break;
                case Constants.OK_200:
                    // A 200 rule whose URL resolves to no page does nothing.
                    if (page == null) return response;
                    response.Target.HttpStatus = HttpStatus.Status200;
                    response.Target.Page = page.ContentLink;
                    response.Target.Language = page.Language.Name;
                    // The page is served while the rule's substituted URL is kept as the address.
                    response.Target.Url = new UrlBuilder(rule.RedirectUrl);
                    break;
                case Constants.NOT_FOUND_404:
                    response.Target.HttpStatus = HttpStatus.Status404;
                    // The not-found and gone pages come from the global settings.
                    response.Target.Url = new UrlBuilder(GlobalSettings.FileNotFound);
                    break;
                case Constants.GONE_410:
                    response.Target.HttpStatus = HttpStatus.Status410;
                    response.Target.Url = new UrlBuilder(GlobalSettings.FileGone);
                    break;
                // Any other status leaves the request untouched.
                default:
                    return response;
            }

            // Both flags are set only after a target has been filled.
            response.ActionIsNeeded = true;
            response.RequestHasBeenResolved = true;
            return response;
        }
    }
}
