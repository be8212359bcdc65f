using EPiServer;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// A request for a URL stored as a known 404 gets a 404 pointing to the not-found page, with the
    /// entry's metadata in that page's query.
    /// </summary>
    public class HandleNotFoundUrlRule : IRoutingRule
    {
        public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var response = new UrlRecommendedResponse();

            var domainUrl = request.FoundUrl;
            if (domainUrl != null && domainUrl.HttpStatus == Constants.NOT_FOUND_404)
            {
                var fileNotFoundUrl = new UrlBuilder(GlobalSettings.FileNotFound);
                if (domainUrl.UrlDataExtensions != null)
                {
                    UrlFormatter.AddMetaDataQueryString(domainUrl, fileNotFoundUrl);
                }

                response.ActionIsNeeded = true;
                response.Target.HttpStatus = HttpStatus.Status404;
                response.Target.Url = fileNotFoundUrl;
                response.RequestHasBeenResolved = true;
            }

            return response;
        }
    }
}
