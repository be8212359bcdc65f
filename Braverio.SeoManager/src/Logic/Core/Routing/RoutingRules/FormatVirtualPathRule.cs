using EPiServer;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// This rule will return a redirect when the requested path differs from its re-formatted path.
    /// 
    /// If for example the request format was this
    /// 
    /// /doc/SomePageWithMaybeASpace
    /// 
    /// a redirect will be returned for the re-formated page
    /// </summary>
    public class FormatVirtualPathRule : IRoutingRule
    {
        private readonly IUrlFormatter _urlFormatter;

        public FormatVirtualPathRule(IUrlFormatter urlFormatter)
        {
            _urlFormatter = urlFormatter;
        }

        /// <summary>
        /// Returns a response that changes nothing unless the reformatted path differs from the
        /// requested one; no status is set here, so the redirect status is whatever the response
        /// defaults to.
        /// </summary>
        public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var response = new UrlRecommendedResponse();

            if (!GlobalSettings.UseEPiServerDefaultUrlFormat)
            {
                var formattedUrl = _urlFormatter.ToDefaultUrlFormat(request.Url, false, null, null);
                // The comparison below uses the request path exactly as given, so the formatter's
                // leading slash must be stripped first or every path would differ.
                formattedUrl.Path = UrlFormatter.RemoveStartingSlash(formattedUrl.Path);
                if (request.Url.Path != formattedUrl.Path)
                {
                    response.ActionIsNeeded = true;
                    response.RequestHasBeenResolved = true;
                    response.Target.Url = formattedUrl;
                }
            } 
            else
            {
                // With the default format in use there is nothing to reformat, so the request
                // counts as resolved and no further rule gets to act.
                response.ActionIsNeeded = false;
                response.RequestHasBeenResolved = true;
            }
            return response;
        }
    }
}
