using System;
using EPiServer;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// When a user makes a call to a defunct page, (i.e., is not using a default EPi CMS formatted url), the 
    /// CMS will return an error.  
    /// 
    /// This rule will check to see if the url is registered as gone.  If it is, then the rule will recommend
    /// a 410 response pointing to the file-gone page.
    /// </summary>
    public class HandleDeletedPageRule : IRoutingRule
    {
        private readonly IUrlFormatter _urlFormatter;
        private readonly IUrlProvider _urlProvider;

        public HandleDeletedPageRule(IUrlFormatter urlFormatter, IUrlProvider urlProvider)
        {
            _urlProvider = urlProvider;
            _urlFormatter = urlFormatter;
        }

        /// <summary>
        /// Only a 410 entry leads to action; any other stored status is ignored so other rules can
        /// act on it.
        /// </summary>
        public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var urlProcessingModel = new UrlRecommendedResponse();

            var formattedUrl = new UrlBuilder(request.Url);

            var domainUrl = request.FoundUrl;

            //Handle case wheb siteLang=sv/page-url (instead of siteLang=en-gb&Source=se)
            if (domainUrl == null)
            {
                var langId = LanguageSelection.GetLanguageFromHost() ?? "";

                if (langId == "")
                    langId = LanguageSelection.GetDefaultHostLanguage() ?? "";

                if (langId != "")
                {
                    var langIdSlashes = $"/{langId}/";
                    if (formattedUrl.Path.StartsWith(langIdSlashes, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var newPath =
                            formattedUrl.Path.Substring(
                                langIdSlashes.Length - 1); //reinstates first "/" because it has been removed
                        formattedUrl.Path = newPath;

                        // Looks up the path with the language prefix removed, for example
                        // "/sv/old/" as "/old/", because gone entries are stored without it.
                        domainUrl = _urlProvider.GetGone410(formattedUrl, request.Site.Name);

                        if (domainUrl == null)
                        {
                            // Toggles the trailing slash and tries again, so either form of a
                            // stored entry matches.
                            if (formattedUrl.Path.EndsWith("/"))
                            {
                                formattedUrl.Path = formattedUrl.Path.Substring(0, formattedUrl.Path.Length - 1);
                            }
                            else
                            {
                                formattedUrl.Path = formattedUrl.Path + "/";
                            }
                            domainUrl = _urlProvider.GetGone410(formattedUrl, request.Site.Name);
                        }
                    }
                }
            }
            
            if (domainUrl != null && domainUrl.HttpStatus == Constants.GONE_410)
            {
                var fileGoneUrl = new UrlBuilder(GlobalSettings.FileGone);
                // Metadata from the gone entry is added to the query string of the file-gone
                // address so that page can show it.
                UrlFormatter.AddMetaDataQueryString(domainUrl, fileGoneUrl);

                urlProcessingModel.ActionIsNeeded = true;
                urlProcessingModel.Target.HttpStatus = HttpStatus.Status410;
                // The page is cleared so the 410 response points at the file-gone address and not
                // at any content.
                urlProcessingModel.Target.Page = null;
                urlProcessingModel.Target.Url = fileGoneUrl;
                urlProcessingModel.RequestHasBeenResolved = true;
            }

            return urlProcessingModel;
        }
    }
}
