/*
 * Turns a stored custom redirect entry into a 301 or 302 response. It uses the entry already found
 * for the request. If there is none, it strips a leading /{language}/ segment, with the language
 * taken from the host or else the host default, and looks the path up through GetCustom301,
 * retrying with the trailing slash toggled. Entries pointing at a CMS page get their target
 * resolved from the node id. The target is then normalised to an absolute or root-relative URL,
 * the request query may be merged in, and a redirect back to the same path is skipped.
 */
using System;
using EPiServer;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    public class HandleCustom301UrlRule : IRoutingRule
    {
        private readonly IUrlProvider _urlProvider;

        public HandleCustom301UrlRule(IUrlProvider urlProvider)
        {
            _urlProvider = urlProvider;
        }

        public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            var response = new UrlRecommendedResponse();

            var formattedUrl = new UrlBuilder(request.Url);

            // FoundUrl is an entry already matched for this request; the language-prefix lookup
            // below runs only when it is null.
            var domainUrl = request.FoundUrl;

            //Handle case wheb siteLang=sv/page-url (instead of siteLang=en-gb&Source=se)
            if (domainUrl == null)
            {
                // The host's language is used first, the host default is the fallback, and an
                // empty result skips the lookup.
                var langId = LanguageSelection.GetLanguageFromHost() ?? "";

                if (langId == "")
                    langId = LanguageSelection.GetDefaultHostLanguage() ?? "";

                if (langId != "")
                {
                    var langIdSlashes = $"/{langId}/";
                    if (formattedUrl.Path.StartsWith(langIdSlashes, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Example: for langId sv, /sv/about/ becomes /about/, because Substring
                        // starts at index 3 of the 4-character prefix /sv/.
                        var newPath =
                            formattedUrl.Path.Substring(
                                langIdSlashes.Length - 1); //reinstates first "/" because it has been removed
                        formattedUrl.Path = newPath;
                        domainUrl = _urlProvider.GetCustom301(formattedUrl, request.Site.Name, null);

                        if (domainUrl == null)
                        {
                            // Retries with the opposite trailing-slash form, so /about/ becomes
                            // /about and /about becomes /about/.
                            formattedUrl.Path = formattedUrl.Path.EndsWith("/")
                                ? (formattedUrl.Path = formattedUrl.Path.Substring(0, formattedUrl.Path.Length - 1))
                                : formattedUrl.Path + "/";
                            domainUrl = _urlProvider.GetCustom301(formattedUrl, request.Site.Name, null);
                        }
                    }
                }
            }

            if (domainUrl != null)
            {
                // Entries with any other status produce no action and return the default response.
                if (domainUrl.HttpStatus == Constants.PERMANENT_REDIRECT_301 ||
                    domainUrl.HttpStatus == Constants.TEMP_REDIRECT_302)
                {
                    // When no explicit target is set, or the entry is not a custom setting, a
                    // NodeId is resolved to the page's current URL; a null result keeps the
                    // existing RedirectUrl.
                    if ((string.IsNullOrWhiteSpace(domainUrl.RedirectUrl) || domainUrl.CustomSetting == false) &&
                        !string.IsNullOrWhiteSpace(domainUrl.NodeId))
                    {
                        var url = _urlProvider.GetTargetUrlForEPiServerPage(domainUrl, domainUrl.PageProvider);
                        if (url != null)
                            domainUrl.RedirectUrl = url.Url;
                    }

                    // Targets equal to the request path, with or without its query string and
                    // ignoring case, are skipped so the request is not redirected to itself.
                    if (!string.IsNullOrWhiteSpace(domainUrl.RedirectUrl) &&
                        !domainUrl.RedirectUrl.Equals(request.Url.Path, StringComparison.InvariantCultureIgnoreCase) &&
                        !domainUrl.RedirectUrl.Equals(request.Url.Path + request.Url.Query,
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        response.Target.HttpStatus = domainUrl.HttpStatus == Constants.PERMANENT_REDIRECT_301
                            ? HttpStatus.Status301
                            : HttpStatus.Status302;

                        // Targets stored as /http: or /https: lose the leading slash and become
                        // absolute; other targets without a scheme or leading slash get a leading
                        // slash; anything else is used as is.
                        if (domainUrl.RedirectUrl.StartsWith("/http:", StringComparison.InvariantCultureIgnoreCase) ||
                            domainUrl.RedirectUrl.StartsWith("/https:", StringComparison.InvariantCultureIgnoreCase))
                        {
                            response.Target.Url = new UrlBuilder(domainUrl.RedirectUrl.Substring(1));
                        }
                        else if (!domainUrl.RedirectUrl.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) &&
                                 !domainUrl.RedirectUrl.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase) &&
                                 !domainUrl.RedirectUrl.StartsWith("/"))
                        {
                            response.Target.Url = new UrlBuilder("/" + domainUrl.RedirectUrl);
                        }
                        else
                        {
                            response.Target.Url = new UrlBuilder(domainUrl.RedirectUrl);
                        }

                        //If this is a page version with a language segment, then no more language related meta data should be added to the url!
                        //Example:
                        // Is redirected from
                        // www.mysite.com/page.aspx?epslanguage=en
                        // To
                        // www.mysite.com/page.aspx?epslanguage=en
                        //
                        // and not
                        //
                        // www.mysite.com/page.aspx?epslanguage=en&epslanguage=en
                        //
                        if ((domainUrl.CustomSetting == false || domainUrl.LanguageSegment == "1") && request.Url.QueryCollection != null && request.Url.QueryCollection.Count > 0)
                            response.Target.Url.MergeQueryCollection(request.Url.QueryCollection);

                        // Set only when a redirect target was built; otherwise the response keeps
                        // its default values.
                        response.RequestHasBeenResolved = true;
                        response.ActionIsNeeded = true;
                    }
                }
            }

            return response;
        }
    }
}
