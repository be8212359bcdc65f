/*
 * Decides whether a request that already resolved to a content item should be redirected to the
 * URL the formatter builds for that content, or served as that content with status 200. The single
 * entry point compares the requested path with the formatted virtual path, and a small difference
 * (at most one character in length) leads to a 302 for external-shortcut pages or a 301 otherwise.
 * When no redirect is chosen, it loads the page and marks unpublished or template-less content as
 * expired. It also fills the per-request canonical link entry in HttpContext items, first from a
 * CanURL property, then from a fetch-data shortcut source or the content's own URL.
 * DiffIsLessThan2 and SetCanonicalURL are helpers called along that path.
 */
using System;
using EPiServer;
using EPiServer.Core;
using EPiServer.Filters;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Microsoft.Extensions.Configuration;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;
using System.Web;

namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// Checks to see if the incoming web request is a page within the EPiServer system.
    /// This is used in the case where there are pages that have incorrect formatting (i.e. no dashes between words).  
    /// This rule examines the incoming url against the url EPiServer formats for the content to see if it differs.
    /// 
    /// If it does, then the UrlProcessingModel will return that a redirect (301) should be sent
    /// to the web request to indicate that the url is not correct.
    /// </summary>
    public class ExistingEPiPagesRule : BaseRoutingRule
    {
        private readonly IUrlFormatter _urlFormatter;
        private readonly IConfiguration _configuration;
        private readonly IContentRepository _contentRepository;

        /// <summary>
        /// urlProvider goes to the base class, and the alternate language links below are read
        /// through the base member _urlProvider.
        /// </summary>
        public ExistingEPiPagesRule(IUrlFormatter urlFormatter, IUrlProvider urlProvider,
            IContentRepository contentRepository, IConfiguration configuration)
            : base(urlProvider)
        {
            _urlFormatter = urlFormatter;
            _contentRepository = contentRepository;
            _configuration = configuration;
        }

        private static readonly ILogger _log = LogManager.GetLogger(typeof(ExistingEPiPagesRule));

        public override UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            UrlRecommendedResponse urlProcessingModel = new UrlRecommendedResponse();

            // Only requests matched to content that also have a path are handled; any other
            // request gets the new response with its default values.
            if ((request.ContentLink != null) && (request.Url.Path != null))
            {
                // Set only when a 301 is chosen; a 302 returns early, so this flag decides whether
                // the 200 and canonical branch below runs.
                bool performRedirect = false;

                var url = new UrlBuilder(request.Url);
                // Passes the inverse of GlobalSettings.DisableDefaultRedirection as the formatter
                // flag, together with the content link, to get the formatted URL for this specific
                // content.
                var formattedUrl = _urlFormatter.ToDefaultUrlFormat(url, !GlobalSettings.DisableDefaultRedirection, null, request.ContentLink);
                // Strips scheme and host so the result can be compared with request.Url.Path,
                // which holds only the path.
                var formattedVirtualPath = _urlFormatter.RemoveProtocolAndHost(formattedUrl);

                // Stays null unless the redirect branch loads it; the 200 branch reloads it when
                // it is still null.
                PageData pageData = null;

                // A redirect is considered only when the paths differ both raw and URL-decoded (so
                // /a%20b/ and /a b/ count as equal), the path is not /resources/, the length check
                // passes, and DisableAutoRedirection is not the string "true".
                if (formattedVirtualPath != null && !formattedVirtualPath.Equals(request.Url.Path) &&
                    !request.Url.Path.Equals("/resources/", StringComparison.InvariantCultureIgnoreCase) &&
                    !HttpUtility.UrlDecode(formattedVirtualPath).Equals(HttpUtility.UrlDecode(request.Url.Path)) &&
                    DiffIsLessThan2(request.Url.Path, formattedVirtualPath) &&
                    _configuration["DisableAutoRedirection"] != "true")
                {
                    //do we need to perform a redirect?
                    _contentRepository.TryGet<PageData>(request.ContentLink, LanguageSelector.AutoDetect(), out pageData);
                    // Pages whose link type is External get a temporary 302 and return at once,
                    // without the debug log.
                    if (pageData != null && pageData.LinkType == PageShortcutType.External)
                    {
                        urlProcessingModel.Target.HttpStatus = HttpStatus.Status302;
                        urlProcessingModel.Target.Url = formattedUrl;
                        urlProcessingModel.RequestHasBeenResolved = true;
                        urlProcessingModel.ActionIsNeeded = true;

                        return urlProcessingModel;
                    }
                    // All other pages get a permanent 301 to the formatted URL.
                    urlProcessingModel.Target.HttpStatus = HttpStatus.Status301;
                    urlProcessingModel.Target.Url = formattedUrl;
                    urlProcessingModel.RequestHasBeenResolved = true;
                    urlProcessingModel.ActionIsNeeded = true;
                    performRedirect = true;

                    //------------------ LOGGING ------------------
                    _log.Debug($"Redirecting (301) to existing epi page with url = {formattedUrl.Path}, request path = {request.Url.Path}");
                    //------------------ LOGGING ------------------
                }
                // Reached when no redirect condition matched, so the request is served as the
                // resolved content.
                if (!performRedirect)
                {
                    if (GlobalSettings.UseAlternateLanguageUrls)
                    {
                        urlProcessingModel.Target.AlternateLanguageLinks = _urlProvider.GetAlternateLanguageUrls(request.ContentLink);
                    }
                    urlProcessingModel.Target.HttpStatus = HttpStatus.Status200;
                    urlProcessingModel.Target.Page = request.ContentLink;
                    urlProcessingModel.RequestHasBeenResolved = true;
                    // With alternate language URLs enabled, any returned link means further action
                    // is needed; otherwise a plain 200 needs none.
                    urlProcessingModel.ActionIsNeeded = urlProcessingModel.Target.AlternateLanguageLinks.Count > 0;

                    if (pageData == null)
                    {
                        //mark the request as expired if the content is not published
                        _contentRepository.TryGet<PageData>(request.ContentLink, LanguageSelector.AutoDetect(), out pageData);
                        // If the item cannot be loaded as PageData, it is retried as IContent so
                        // that unpublished non-page content is still marked expired.
                        if (pageData == null)
                        {
                            if (_contentRepository.TryGet<IContent>(request.ContentLink, LanguageSelector.AutoDetect(), out var content))
                            {
                                var filter = new FilterPublished();
                                // ShouldFilter returning true means the content is not published
                                // for the current context, so the request is flagged expired and
                                // left unresolved.
                                if (filter.ShouldFilter(content))
                                {
                                    request.PageExpired = true;
                                    urlProcessingModel.RequestHasBeenResolved = false;
                                }
                            }
                        }
                    }

                    //SEOMCU
                    SetCanonicalURL(pageData, request.ContentLink);

                    // Pages that are unpublished or have no rendering template are flagged expired
                    // and unresolved, even though Target already points at the page.
                    if ((pageData != null) && (new FilterPublished().ShouldFilter(pageData) || !pageData.HasTemplate()))
                    {
                        request.PageExpired = true;
                        urlProcessingModel.RequestHasBeenResolved = false;
                    }

                    //alw can
                    if (pageData != null 
                        && HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey]==null)
                    {
                        // This block runs only when no canonical link is stored yet for this
                        // request, for example by SetCanonicalURL above. For a fetch-data
                        // shortcut, the canonical link is the URL of the source page named by
                        // PageShortcutLink, not of this page.
                        if (pageData.LinkType == PageShortcutType.FetchData &&
                            pageData.Property["PageShortcutLink"] != null)
                        {
                            var link = pageData.Property["PageShortcutLink"].Value as PageReference;
                            if (!PageReference.IsNullOrEmpty(link))
                            {
                                // TryGet leaves sourcePage null when the source page is missing.
                                _contentRepository.TryGet<PageData>(link, LanguageSelector.AutoDetect(), out var sourcePage);
                                if (sourcePage != null)
                                {
                                    HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey] = UrlResolver.Current.GetUrl(sourcePage.ContentLink);
                                }
                            }
                        }
                        else if (_configuration["SEOAlwCan"] == "1")
                        {
                            // With SEOAlwCan set to "1", any other loaded page gets its own URL as
                            // its canonical link.
                            HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey] = UrlResolver.Current.GetUrl(pageData.ContentLink);
                        }
                    }
                    else if (pageData == null
                             && HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey] == null
                             && _configuration["SEOAlwCan"] == "1")
                    {
                        // When no page could be loaded, SEOAlwCan falls back to the URL of the
                        // content link itself.
                        HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey] = UrlResolver.Current.GetUrl(request.ContentLink);
                    }
                }
            }
            
            return urlProcessingModel;
        }

        /// <summary>
        /// Check that the url matches the format that EPiServer uses.
        /// 
        /// For example, /sv/let-the-game-begin/ if request.url is /sv// verus what EPi recommends is that there is a difference of 1
        /// dont allow a difference of /sv/sweetLife/let-the-game-begin/   and /sv/let-the-game-begin/   to use the same URL.
        /// </summary>
        /// <param name="originalUrl"></param>
        /// <param name="formattedUrl"></param>
        /// <returns></returns>
        public bool DiffIsLessThan2(string originalUrl, string formattedUrl)
        {
            // Both strings must be non-empty, since the last character of each is read. Example:
            // /sv/page/ (9 chars) against /sv/page (8) differs by 1 and passes; /sv/a/page/ (11)
            // against /sv/page/ (9) differs by 2 and fails, so no automatic redirect happens.
            if (Math.Abs(originalUrl.Length - formattedUrl.Length) > 1)
                return false;

            // A path without a trailing slash is never redirected to a formatted path that adds
            // one; the reverse, where the formatted path drops a trailing slash, passes.
            if (originalUrl[originalUrl.Length - 1] != '/' && formattedUrl[formattedUrl.Length - 1] == '/')
                return false;

            return true;
        }

        //SEOMCU
        public void SetCanonicalURL(PageData page, ContentReference contentLink)
        {
            // Acts only when SEOMCU is exactly "1"; a non-blank CanURL property then overwrites
            // any canonical link stored for the request, with double quotes removed.
            if (_configuration["SEOMCU"] == "1")
            {
                if (page != null)
                {
                    var canURL = page["CanURL"] as string;
                    if (!String.IsNullOrWhiteSpace(canURL))
                        HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey] = canURL.Replace("\"", "");
                }
                else
                {
                    // Without page data, the content is loaded as ContentData so that non-page
                    // content carrying a CanURL property is also covered.
                    _contentRepository.TryGet<ContentData>(contentLink, LanguageSelector.AutoDetect(), out var contentData);
                    if (contentData != null)
                    {
                        var canURL = contentData["CanURL"] as string;
                        if (!String.IsNullOrWhiteSpace(canURL))
                            HttpContextHelper.Current.Items[Constants.Routing.CanonicalLinksKey] = canURL.Replace("\"", "");
                    }
                }
            }
        }
    }
}
