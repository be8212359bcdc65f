using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// Checks if the requested url is formatted using the default CMS format.  If not, a redirect is returned with recommendation to do the necessary redirects.
    /// </summary>
    public class HandleDefaultLanguage301Rule : IRoutingRule
    {
        private readonly IUrlFormatter _urlFormatter;
        private readonly UrlResolver _urlResolver;

        /// <summary>
        /// The resolver comes from the service locator rather than the constructor, so it is looked
        /// up once per rule instance.
        /// </summary>
        public HandleDefaultLanguage301Rule(IUrlFormatter urlFormatter)
        {
            _urlFormatter = urlFormatter;
            _urlResolver = ServiceLocator.Current.GetInstance<UrlResolver>();
        }

        /// <summary>
        /// Check if the url is formatted as mydomain.se/en/page-name/      (Default EPI URL formating)
        /// when it should be     mydomain.se/page-name/
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var response = new UrlRecommendedResponse();

            // With default redirection turned off, the empty response leaves the request to later
            // rules.
            if (GlobalSettings.DisableDefaultRedirection) return response;
            

            var requestUrl = new UrlBuilder(request.Url);
            var formattedUrl = GlobalSettings.UseEPiServerDefaultUrlFormat ? requestUrl : _urlFormatter.ToDefaultUrlFormat(requestUrl, true, null, null);

            var pageData =
                (_urlResolver?.Route(formattedUrl, ContextMode.Default)) as PageData;

            // The comparison ignores case, so "/En/Page/" against "/en/page/" gives no redirect.
            // Pages without a template are never redirect targets, which keeps routes that cannot
            // render out of the redirect.
            if (pageData != null && formattedUrl != null && requestUrl != null &&
                string.Compare(formattedUrl.Path, requestUrl.Path, true) != 0 &&
                pageData.HasTemplate())
            {

                response.ActionIsNeeded = true;
                response.Target.HttpStatus = HttpStatus.Status301;
                response.Target.Url = formattedUrl;
                response.RequestHasBeenResolved = true;
            }

            return response;
        }
    }
}
