/*
 * Resolves incoming request URLs against stored UrlData records and CMS content, and keeps those
 * records up to date. Most lookups go through IUrlRepository, but GetUrlDatasLINQ,
 * GetCustomUrlDatasLINQ and the count methods query the dynamic data store directly. A stored
 * record that carries a NodeId is resolved to the live content URL through
 * GetTargetUrlForEPiServerPage, and a record whose content no longer loads can be turned into a
 * 410 in the returned object. Regex redirect lists and settings regex rules are cached per site
 * under two master keys, so code that changes regex rows must call ClearCacheForUrlProvider or
 * ClearCacheForSettingsURLRegexes afterwards, or lookups keep serving the old rules.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Framework.Cache;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Microsoft.Extensions.Configuration;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Provides methods used for get and save data in database.
    /// </summary>
    [ServiceConfiguration(typeof(IUrlProvider))]
    public class UrlProvider : IUrlProvider
    {
        #region Fields

        /// <summary>
        /// Data provider used for save Url.
        /// </summary>
        private readonly IUrlRepository _urlRepository;

        /// <summary>
        /// Logger used for save log.
        /// </summary>
        private readonly ILogger _log;

        /// <summary>
        /// Content Respository. Used for finding pages.
        /// </summary>
        private readonly IContentRepository _contentRepository;

        /// <summary>
        /// Used for getting site specific information.
        /// </summary>
        private readonly IContentService _contentService;
        
        /// <summary>
        /// Used for get information about current site.
        /// </summary>
        private readonly ISiteProvider _siteProvider;

        /// <summary>
        /// Used to check content existance physically.
        /// NOTE: Potentially very slow.
        /// </summary>
        private readonly IContentCoreDataLoader _contentCoreDataLoader;
        
        /// <summary>
        /// Used for getting configuration from appsettings.json.
        /// </summary>
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Captures the first path segment that is enclosed by two slashes. For "/sv/about" group 1
        /// is "sv", while "/about" and "/sv" do not match because they have no second slash. The
        /// instance is static and compiled, so every UrlProvider shares it.
        /// </summary>
        private static Regex reStart = new Regex(@"/([^/]+)/", RegexOptions.Compiled);

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UrlProvider"/> class.
        /// </summary>
        public UrlProvider(IUrlRepository urlRepository, IContentService contentService, IContentRepository contentRepository, ISiteProvider siteProvider, IContentCoreDataLoader contentCoreDataLoader, IConfiguration configuration)
        {
            _contentCoreDataLoader = contentCoreDataLoader;
            _contentService = contentService;
            _contentRepository = contentRepository;
            _urlRepository = urlRepository;
            // The logger is taken from LogManager rather than injected, so it cannot be replaced
            // through the constructor.
            _log = LogManager.GetLogger(typeof(UrlProvider));
            _siteProvider = siteProvider;
            _configuration = configuration;
        }

        #endregion Constructor
        /// <summary>
        /// This is a lazy iterator: no content service call runs until the caller enumerates the
        /// result, and every enumeration repeats those calls. Content whose master URL comes back
        /// null is skipped and produces no record.
        /// </summary>
        public IEnumerable<UrlData> CreateUrlDatasForPages(IEnumerable<IContent> allPages, int httpStatus)
        {
            foreach (IContent pageVersion in allPages)
            {
                LanguageBranch lang = _contentService.GetLanguageBranch(pageVersion);
                // A missing language branch yields "" rather than null. This matters because
                // SaveUrlData rejects records whose Language is null.
                string languageID = lang == null ? "" : lang.LanguageID;
                string masterUrl;
                // Pages take their URL from GetMasterUrl, and any other content takes it from
                // GetContentMasterUrl.
                if (pageVersion is PageData)
                {
                    masterUrl = _contentService.GetMasterUrl(pageVersion.ContentLink, languageID);
                }
                else
                {
                    masterUrl = _contentService.GetContentMasterUrl(pageVersion.ContentLink, languageID);
                }
                if (masterUrl != null)
                {
                    // SiteId holds the site definition's Name, not a numeric id. Every
                    // site-filtered lookup in this class compares against that name. IsMaster is
                    // set only when the requested status is 410.
                    var urlData = new UrlData
                    {
                        SiteId = _siteProvider.GetSiteDefinition(pageVersion.ContentLink).Name,
                        NodeId = pageVersion.ContentLink.ID.ToString(),
                        Language = languageID,
                        RequestUrl = masterUrl,
                        HttpStatus = httpStatus,
                        IsMaster = (httpStatus == Constants.GONE_410)
                    };

                    yield return urlData;
                }
            }
        }

        /// <summary>
        /// Works like CreateUrlDatasForPages, except that pages use the segmented URL with one
        /// trailing slash removed, so "/news/item/" becomes "/news/item". Non-page content keeps
        /// its master URL exactly as returned.
        /// </summary>
        public IEnumerable<UrlData> CreateSegmentedUrlDatasForPages(IEnumerable<IContent> allPages, int httpStatus)
        {
            foreach (IContent pageVersion in allPages)
            {
                LanguageBranch lang = _contentService.GetLanguageBranch(pageVersion);
                string languageID = lang == null ? "" : lang.LanguageID;
                string masterUrl;
                if (pageVersion is PageData)
                {
                    masterUrl = _contentService.GetSegmentedURL(pageVersion as PageData, languageID);
                    // Only a single trailing slash is trimmed, and the null check keeps a page
                    // with no segmented URL from throwing. That page is then skipped by the
                    // masterUrl null check below.
                    if (masterUrl != null && masterUrl.EndsWith("/"))
                        masterUrl = masterUrl.Substring(0, masterUrl.Length - 1);
                }
                else
                {
                    masterUrl = _contentService.GetContentMasterUrl(pageVersion.ContentLink, languageID);
                }
                if (masterUrl != null)
                {
                    var urlData = new UrlData
                    {
                        SiteId = _siteProvider.GetSiteDefinition(pageVersion.ContentLink).Name,
                        NodeId = pageVersion.ContentLink.ID.ToString(),
                        Language = languageID,
                        RequestUrl = masterUrl,
                        HttpStatus = httpStatus,
                        IsMaster = (httpStatus == Constants.GONE_410)
                    };

                    yield return urlData;
                }
            }
        }

        /// <summary>
        /// Get from database.
        /// </summary>
        /// <param name="urlString">Original URL string from HttpRequest.</param>
        /// <param name="siteId">Account which this settings belongs to.</param>
        /// <returns></returns>
        public UrlData GetRequestUrlData(string urlString, string siteId)
        {
            // Returns the first matching record in whatever order the repository yields them, or
            // null when there is none.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = urlString, SiteId = siteId })
                            .FirstOrDefault();
        }

        public UrlData GetRequestUrlData(string urlString, string siteId, string pageProvider)
        {
            // Same lookup as above, but it passes the page provider and sets SpecifyPageProvider,
            // so the provider is included in the search request.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = urlString, SiteId = siteId, PageProvider = pageProvider, SpecifyPageProvider = true })
                            .FirstOrDefault();
        }

        /// <summary>
        /// Finds the record for a request in several stages. It first collects exact candidates
        /// through GetUrlDatasLINQ and chooses one. If none is found, it tries a regex redirect,
        /// and then, when fallback redirections are enabled, a language-fallback search driven by
        /// the first path segment. Whatever it ends with, including null, goes through
        /// PopulateDataExtensions before it is returned.
        /// </summary>
        public UrlData GetAnyRequestUrlData(string urlString, string queryString, string siteId, string pageProvider)
        {
            UrlData urlData = null;
            // The candidate list contains records matching the URL as given, with its trailing
            // slash toggled, URL-decoded, and with the query appended. Several records can match,
            // for example one per language.
            List<UrlData> urlDatas = GetUrlDatasLINQ(siteId, urlString, queryString).ToList();
			if (urlDatas != null)
            {
                if (urlDatas.Count > 1)
                {
                    // When several candidates exist, a record in the language bound to the current
                    // host name is preferred.
                    string defLang = LanguageSelection.GetLanguageFromHost();
                    UrlData defaultLanguageMatch = null;
                    // The first choice is a record whose RequestUrl equals the full URL including
                    // its query, compared case-insensitively. For example, "/a" with "?x=1" is
                    // compared as "/a?x=1". The second choice is the bare path.
                    if (!string.IsNullOrEmpty(queryString))
                    {
                        string inputUrl = urlString + queryString;
                        defaultLanguageMatch = urlDatas.Where(l => l.Language != null && l.Language.Equals(defLang, StringComparison.InvariantCultureIgnoreCase) && l.RequestUrl.Equals(inputUrl, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    }
                    if (defaultLanguageMatch == null)
                    {
                        defaultLanguageMatch = urlDatas.Where(l => l.Language != null && l.Language.Equals(defLang, StringComparison.InvariantCultureIgnoreCase) && l.RequestUrl.Equals(urlString, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    }
                    // With no host-language match, the first candidate in store order is used.
                    if (defaultLanguageMatch == null)
                        urlData = urlDatas[0];
                    else
                        urlData = defaultLanguageMatch;
                }
                else if (urlDatas.Count > 0)
                {
                    urlData = urlDatas[0];
                }
            }
			
             if (urlData == null)
             {
                // The regex redirect is tested against the path plus query, so a pattern can react
                // to query parameters.
                urlData = GetMatchingRegExRedirect(new UrlBuilder(urlString + queryString), siteId);
				
                // The fallback search runs only when EnableFallbackRedirections is on and the
                // regex stage found nothing.
                if (urlData == null && GlobalSettings.EnableFallbackRedirections) {
                    // The first path segment is treated as a language URL segment. "/sv/about"
                    // gives "sv". A URL with a single segment never reaches the fallback search.
                    Match m = reStart.Match(urlString);
                    if (m.Success) {
                        ILanguageBranchRepository languageBranchRepository = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>();
                        // Looks for an enabled language whose URLSegment equals that segment,
                        // ignoring case. If no language matches, the search stops and urlData
                        // stays null.
                        LanguageBranch currLang = 
                                languageBranchRepository.ListEnabled().FirstOrDefault(p =>
                        p.URLSegment != null && p.URLSegment.Equals(m.Groups[1].Value, StringComparison.InvariantCultureIgnoreCase));
                        
                        if (currLang != null) {
                            
                            // The fallback languages are those configured on the start page for
                            // the requested language. They are tried in the order returned.
                            string[] fallbacks = ServiceLocator.Current.GetInstance<IContentLanguageSettingsHandler>().GetFallbackLanguages
                                (ContentReference.StartPage, currLang.LanguageID);

                            string defLang = LanguageSelection.GetLanguageFromHost();
                            // Removes the leading "/segment", so "/sv/about" becomes "/about". The
                            // remaining path is then re-prefixed with each fallback language in
                            // turn.
                            string pathWithoutLanguage = Regex.Replace(urlString, "^/" + m.Groups[1].Value, "");
                            string foundLang = "";

                            foreach (string lang in fallbacks) {
                                // The host's default language is stored without a prefix, and
                                // every other language is stored with "/" plus its language ID.
                                // With default "en" and fallbacks ["no", "en"], "/about" is tried
                                // as "/no/about" and then as "/about".
                                string path = defLang != null && defLang.Equals(lang, StringComparison.InvariantCultureIgnoreCase) ?
                                 pathWithoutLanguage : "/" + lang + pathWithoutLanguage;
                                urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = path, SiteId = siteId, PageProvider = pageProvider, SpecifyPageProvider = true })
                                    .FirstOrDefault();
                                if (urlData == null) {
                                    // The trailing slash is toggled for a second attempt, so
                                    // "/no/about" is retried as "/no/about/" and "/no/about/" as
                                    // "/no/about".
                                    path = path.EndsWith("/") ? path.Substring(0, path.Length - 1) : path + "/";
                                    urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = path, SiteId = siteId, PageProvider = pageProvider, SpecifyPageProvider = true })
                                    .FirstOrDefault();
                                }
                                // The first fallback language that yields a record wins, and that
                                // language is remembered for rewriting the redirect.
                                if (urlData != null) {
                                    foundLang = lang;
                                    break;
                                }
                            }
                            if (urlData != null) {
                                IContentLoader contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
                                // The record's node is loaded in any language. A node that does
                                // not load leaves content null, and the stored RedirectUrl is then
                                // adapted to the requested language prefix instead.
                                ContentReference.TryParse(urlData.NodeId, out ContentReference contentLink);
                                contentLoader.TryGet<IContent>(contentLink, out IContent content);
                                if (content == null) {
                                    if (!string.IsNullOrEmpty(urlData.RedirectUrl)) {
                                        if (!string.IsNullOrEmpty(foundLang)
                                             && urlData.RedirectUrl.StartsWith("/" + foundLang, StringComparison.InvariantCultureIgnoreCase)) {
                                            // When the redirect starts with the fallback language,
                                            // that prefix is swapped for the requested one. For
                                            // request "/sv/about", redirect "/no/contact" and
                                            // found language "no", the result is "/sv" +
                                            // "/contact" = "/sv/contact".
                                            urlData.RedirectUrl = urlString.Substring(0, urlString.IndexOf("/", 1)) + urlData.RedirectUrl.Substring(urlData.RedirectUrl.IndexOf("/", 1));
                                        }
                                        else {
                                            // Otherwise the requested prefix is prepended, so
                                            // redirect "/contact" for request "/sv/about" becomes
                                            // "/sv/contact". The request prefix always exists
                                            // here, because reStart required a second slash.
                                            urlData.RedirectUrl = urlString.Substring(0, urlString.IndexOf("/", 1)) + urlData.RedirectUrl;
                                        }
                                    }
                                }
                                else {
                                    // When the node still loads, the stored redirect is replaced
                                    // by the content's URL in the requested language. This keeps
                                    // the visitor under the language they asked for.
                                    urlData.RedirectUrl = UrlResolver.Current.GetUrl(content.ContentLink, currLang.LanguageID);
                                }
                            }
                        }
                    }
                }
            }
            
             // Runs on whatever the earlier stages produced, including null, so callers receive
             // any data extensions with the record.
             _urlRepository.PopulateDataExtensions(urlData);
            return urlData;
        }

        #region Cache
        /// <summary>
        /// Master key on which every cached regex redirect list depends. Removing it evicts those
        /// lists for all sites at once.
        /// </summary>
        private readonly string UrlProviderCacheMasterKey = "SEOManager.UrlProviderCacheMasterKey";
        /// <summary>
        /// Settings regex rules are cached under their own master key. ClearCacheForUrlProvider
        /// clears it too; ClearCacheForSettingsURLRegexes leaves the redirect caches in place.
        /// </summary>
        private readonly string SettingsCacheMasterKey = "SEOManager.SettingsCacheMasterKey";
        /// <summary>
        /// Base keys. The site id is appended to each, so every site has its own cache entry.
        /// </summary>
        private readonly string GetAllRegExRedirectsBaseCacheKey = "SEOManager.GetAllRegExRedirectsCacheKey";
        private readonly string GetSettingsRegExesBaseCacheKey = "SEOManager.GetSettingsRegExesCacheKey";
        /// <summary>
        /// The policy has no file dependencies and one master key dependency, so entries are
        /// evicted together when that master key is removed.
        /// </summary>
        private CacheEvictionPolicy GetUrlProviderCachePolicy()
        {
            return new CacheEvictionPolicy(new string[0], new[] { UrlProviderCacheMasterKey });
        }
        private CacheEvictionPolicy GetSettingsRegexURLsCachePolicy()
        {
            return new CacheEvictionPolicy(new string[0], new[] { SettingsCacheMasterKey });
        }
        /// <summary>
        /// For example, site "Main" gives "SEOManager.GetAllRegExRedirectsCacheKeyMain".
        /// </summary>
        private string GetAllRegExRedirectsCacheKey(string siteId)
        {
            return $"{GetAllRegExRedirectsBaseCacheKey}{siteId}";
        }
        private string GetSettingsRegExesCacheKey(string siteId)
        {
            return $"{GetSettingsRegExesBaseCacheKey}{siteId}";
        }
        #endregion
        /// <summary>
        /// Cache-aside: on a miss, the site's regex redirects are read from the repository and
        /// cached under the redirect master key. Later calls return the cached sequence until
        /// ClearCacheForUrlProvider runs.
        /// </summary>
        public IEnumerable<UrlData> GetAllRegExRedirects(string siteId)
        {
            string key = GetAllRegExRedirectsCacheKey(siteId);

            var items = CacheManager.Get(key) as IEnumerable<UrlData>;
            if (items == null)
            {
                items = _urlRepository.GetAllRegExRedirects(siteId);
                CacheManager.Insert(key, items, GetUrlProviderCachePolicy());
            }
            return items;
        }
        /// <summary>
        /// Evicts only this site's settings regex rules. The redirect regex cache and the other
        /// sites' entries stay in place.
        /// </summary>
        public void ClearSettingsRegexesCache(string siteId)
        {
            string key = GetSettingsRegExesCacheKey(siteId);
            CacheManager.Remove(key);
        }
        /// <summary>
        /// Same cache-aside pattern as GetAllRegExRedirects, but under the settings master key. Any
        /// exception from the cache or the repository is swallowed and null is returned, which
        /// GetMatchingRegExRule treats as having no rules.
        /// </summary>
        public IEnumerable<UrlData> GetRegExURLs(string siteId)
        {
            try
            {
                string key = GetSettingsRegExesCacheKey(siteId);

                var items = CacheManager.Get(key) as IEnumerable<UrlData>;
                if (items == null)
                {
                    items = _urlRepository.GetRegExURLs(siteId);
                    CacheManager.Insert(key, items, GetSettingsRegexURLsCachePolicy());
                }
                return items;
            }
            catch { return null; }

        }
        /// <summary>
        /// Marks every record for this node as 410 across all sites and languages, then recurses
        /// into the children of each language version. This archives the whole subtree below the
        /// page. Any exception is logged and stops the rest of the walk.
        /// </summary>
        public void ArchivePage(int pageId)
        {
            try
            {
                // The node id is formatted with the invariant culture so it matches the stored
                // string form.
                var urlData = GetUrlData(pageId.ToString(CultureInfo.InvariantCulture)).ToList();
                if (urlData.Any())
                {
                    ArchiveUrls(urlData);
                }
                // Children are looked up once per language version, because GetChildren is
                // filtered by language.
                var languages = _contentService.GetLanguageVersions(new ContentReference(pageId));
                foreach (PageData page in languages)
                {
                    ArchiveChildPages(pageId, page.Language.Name);
                }

            }
            catch (Exception ex)
            {
                // The message says "every correct" as written. Only the page id and the exception
                // are logged.
                _log.Error($"Could not archive every correct with page {pageId}", ex);
            }
        }
        /// <summary>
        /// Archives only this node's records in one language. Child pages are not touched. The
        /// lookup goes through GetUrlData(request), so 301 redirect targets are rewritten before
        /// they are archived.
        /// </summary>
        public void ArchivePageLanguage(int pageId, string languageBranch)
        {
            try
            {
                var request = new SearchUrlRequest { NodeId = pageId.ToString(CultureInfo.InvariantCulture), LanguageId = languageBranch, PageProvider = null, SpecifyPageProvider = true };
                var urlData = GetUrlData(request).ToList();
                if (urlData.Any())
                {
                    ArchiveUrls(urlData);
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Could not archive every correct with page {pageId}", ex);
            }
        }


        /// <summary>
        /// Each child is passed back to ArchivePage, which archives the child's own records and
        /// then recurses into its children in each of its languages.
        /// </summary>
        private void ArchiveChildPages(int pageId, string language)
        {
            var references = _contentRepository.GetChildren<PageData>(new ContentReference(pageId), new LanguageSelector(language)).ToList();
            if (references.Any())
            {
                _log.Debug($"Found child pages to archive for page {pageId}");
                foreach (PageData reference in references)
                {
                    ArchivePage(reference.PageLink.ID);
                }
            }
            else
            {
                _log.Debug($"Could not find any child pages to archive for page {pageId}");
            }

        }

        /// <summary>
        /// Returns the first stored regex redirect whose RequestUrl pattern matches, in repository
        /// order. The returned object is the one held in the cached list. Any exception, such as an
        /// invalid pattern, is logged and ends the search with whatever match has been found so
        /// far.
        /// </summary>
        public UrlData GetMatchingRegExRedirect(UrlBuilder requestUrl, string siteId)
        {
            UrlData matchedRegexRedirect = null;

            try
            {
                IEnumerable<UrlData> availableRegexes = GetAllRegExRedirects(siteId);

                if (availableRegexes != null)
                {
                    // For example, Path "/old/page" and Query "?a=1" give "/old/page?a=1".
                    string urlToMatch = requestUrl.Path + requestUrl.Query;
                    foreach (UrlData regex in availableRegexes)
                    {
                        // RequestUrl is used as a regular expression and matched
                        // case-insensitively. It matches anywhere in the URL unless the pattern is
                        // anchored.
                        if (Regex.IsMatch(urlToMatch, regex.RequestUrl, RegexOptions.IgnoreCase))
                        {
                            matchedRegexRedirect = regex;
                            break;
                        }
                    }

                    // A second pass matches against the full absolute URL, including scheme, host
                    // and query. It runs only when nothing matched the relative form, absolute
                    // URLs are allowed, and the request URL is absolute.
                    if (matchedRegexRedirect == null && GlobalSettings.AllowAbsoluteURLs && requestUrl.Uri.IsAbsoluteUri)
                    {
                        // Uri.AbsoluteUri already carries the query.
                        urlToMatch = requestUrl.Uri.AbsoluteUri;

                        foreach (UrlData regex in availableRegexes)
                        {
                            if (Regex.IsMatch(urlToMatch, regex.RequestUrl, RegexOptions.IgnoreCase))
                            {
                                matchedRegexRedirect = regex;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetMatchingRegExRedirect", ex);
            }

            return matchedRegexRedirect;
        }

        /// <summary>
        /// Like GetMatchingRegExRedirect, but it reads the settings rules and builds a new UrlData
        /// from the matching rule. Its RedirectUrl is the request rewritten by the rule.
        /// </summary>
        public UrlData GetMatchingRegExRule(UrlBuilder requestUrl, string siteId)
        {
            UrlData matchedRegexRedirect = null;

            try
            {
                //Get from settings
                IEnumerable<UrlData> availableRegexes = GetRegExURLs(siteId);

                if (availableRegexes != null)
                {
                    // The relative form is tried first, exactly as in GetMatchingRegExRedirect.
                    string urlToMatch = requestUrl.Path + requestUrl.Query;
                    foreach (UrlData regex in availableRegexes)
                    {
                        if (Regex.IsMatch(urlToMatch, regex.RequestUrl, RegexOptions.IgnoreCase))
                        {
                            matchedRegexRedirect = new UrlData(regex);
                            // RedirectUrl is a replacement pattern, so $1 and similar refer to
                            // captured groups. With pattern "/blog/(\d+)", replacement "/news/$1"
                            // and URL "/blog/42?x=1", the result is "/news/42?x=1", because text
                            // outside the match is kept.
                            matchedRegexRedirect.RedirectUrl = Regex.Replace(urlToMatch, regex.RequestUrl, regex.RedirectUrl, RegexOptions.IgnoreCase);
                            break;
                        }
                    }

                    // The absolute-URL pass rewrites the whole absolute URL, so the replacement
                    // must produce an absolute result for it to make sense.
                    if (matchedRegexRedirect == null && GlobalSettings.AllowAbsoluteURLs && requestUrl.Uri.IsAbsoluteUri)
                    {
                        urlToMatch = requestUrl.Uri.AbsoluteUri;

                        foreach (UrlData regex in availableRegexes)
                        {
                            if (Regex.IsMatch(urlToMatch, regex.RequestUrl, RegexOptions.IgnoreCase))
                            {
                                matchedRegexRedirect = new UrlData(regex);
                                matchedRegexRedirect.RedirectUrl = Regex.Replace(urlToMatch, regex.RequestUrl, regex.RedirectUrl, RegexOptions.IgnoreCase);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetMatchingRegExRule", ex);
            }

            return matchedRegexRedirect;
        }

        /// <summary>
        /// Returns every record for the node, whatever its site, language or status, as a
        /// materialized list.
        /// </summary>
        public IEnumerable<UrlData> GetUrlData(string nodeId)
        {
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { NodeId = nodeId }).ToList();
        }

        /// <summary>
        /// Only a 200 record that has a node resolves to content. It is loaded in the record's
        /// language, and IContentRepository.Get throws when that content is missing. Every other
        /// case returns null.
        /// </summary>
        public IContent GetSimpleAddressTargetPage(string siteId, string pageProvider, UrlData storedRedirect)
        {
            if (storedRedirect != null)
            {
                if (storedRedirect.HttpStatus == Constants.OK_200)
                {
                    if (!string.IsNullOrWhiteSpace(storedRedirect.NodeId))
                    {
                        // int.Parse throws for a NodeId that is not a plain integer.
                        var contentLink = new ContentReference(int.Parse(storedRedirect.NodeId));
                        return _contentRepository.Get<IContent>(contentLink, new LanguageSelector(storedRedirect.Language));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same as GetSimpleAddressTargetPage, but the given provider is set on the reference. The
        /// result is null when the loaded content is not ContentData.
        /// </summary>
        public ContentData GetSimpleAddressTargetContent(string siteId, string pageProvider, UrlData storedRedirect)
        {
            if (storedRedirect != null)
            {
                if (storedRedirect.HttpStatus == Constants.OK_200)
                {
                    if (!string.IsNullOrWhiteSpace(storedRedirect.NodeId))
                    {
                        var contentLink = new ContentReference(int.Parse(storedRedirect.NodeId));
                        contentLink.ProviderName = pageProvider;
                        return _contentRepository.Get<IContent>(contentLink, new LanguageSelector(storedRedirect.Language)) as ContentData;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up a record of the given status, trying path plus query first and then the bare
        /// path. The second lookup runs only if the request had a query. For "/a?b=1" it tries
        /// "/a?b=1" and then "/a".
        /// </summary>
        private UrlData Get4xxUrlData(UrlBuilder requestUrl, string siteId, int httpStatus)
        {
            var urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path + requestUrl.Query, SiteId = siteId, HttpStatus = httpStatus, PopulateDataExtensions = true })
                .FirstOrDefault();
            if (urlData == null && !string.IsNullOrEmpty(requestUrl.Query))
            {
                urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path, SiteId = siteId, HttpStatus = httpStatus, PopulateDataExtensions = true })
                .FirstOrDefault();
            }
            
            return urlData;
        }

        /// <summary>
        /// 410 variant of the shared lookup above.
        /// </summary>
        public UrlData GetGone410(UrlBuilder requestUrl, string siteId)
        {
            return Get4xxUrlData(requestUrl, siteId, Constants.GONE_410);
        }

        /// <summary>
        /// 404 variant of the shared lookup above.
        /// </summary>
        public UrlData GetNotFound404(UrlBuilder requestUrl, string siteId)
        {
            return Get4xxUrlData(requestUrl, siteId, Constants.NOT_FOUND_404);
        }

        /// <summary>
        /// The same two-step lookup for 301 records restricted to a provider. Unlike GetCustom301,
        /// it returns the stored record without resolving any target.
        /// </summary>
        public UrlData GetCustom301UrlData(UrlBuilder requestUrl, string siteId, string providerName)
        {
            var urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path + requestUrl.Query, SiteId = siteId, HttpStatus = Constants.PERMANENT_REDIRECT_301, PageProvider = providerName, SpecifyPageProvider = true })
                .FirstOrDefault();
            if (urlData == null && !string.IsNullOrEmpty(requestUrl.Query))
            {
                urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path, SiteId = siteId, HttpStatus = Constants.PERMANENT_REDIRECT_301, PageProvider = providerName, SpecifyPageProvider = true })
                .FirstOrDefault();
            }
            return urlData;
        }
        /// <summary>
        /// Resolves a 301. It uses an exact or path-only record, else a regex redirect. A record
        /// without a node is returned with its stored redirect. A record with a node has its
        /// redirect rebuilt from the live content URL. When the target counts as deleted, the
        /// returned object's status becomes 410, but nothing is saved here.
        /// </summary>
        public UrlData GetCustom301(UrlBuilder requestUrl, string siteId, string providerName)
        {
            var urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path + requestUrl.Query, SiteId = siteId, HttpStatus = Constants.PERMANENT_REDIRECT_301, PageProvider = providerName, SpecifyPageProvider = true })
                .FirstOrDefault();
            if (urlData == null && !string.IsNullOrEmpty(requestUrl.Query))
            {
                urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path, SiteId = siteId, HttpStatus = Constants.PERMANENT_REDIRECT_301, PageProvider = providerName, SpecifyPageProvider = true })
                .FirstOrDefault();
            }

			// Regex redirects are consulted only when no stored 301 matched.
			if(urlData == null)
            {
                urlData = GetMatchingRegExRedirect(requestUrl, siteId);
			}

            if (urlData != null)
            {
                // A record without a node redirects to its stored RedirectUrl.
                if (string.IsNullOrWhiteSpace(urlData.NodeId))
                {
                    var storedUrlBuilder = new UrlBuilder(urlData.RequestUrl);
                    // When LanguageSegment is "1" and the stored RequestUrl had a query, the
                    // incoming query parameters are merged into the redirect URL.
                    if (urlData.LanguageSegment == "1" && storedUrlBuilder.QueryCollection != null && storedUrlBuilder.QueryCollection.Count > 0)
                    {
                        var redirectUrlBuilder = new UrlBuilder(urlData.RedirectUrl);
                        redirectUrlBuilder.MergeQueryCollection(requestUrl.QueryCollection);
                        urlData.RedirectUrl = redirectUrlBuilder.ToString();
                    }
                    return urlData;
                }
                // The redirect target is the node's current master URL, so a moved page is
                // followed automatically.
                var targetUrl = GetTargetUrlForEPiServerPage(urlData, providerName);
                if (!targetUrl.IsDeleted)
                {
                    if (!String.IsNullOrEmpty(urlData.RedirectUrl))
                    {
                        // The stored redirect keeps its query and other parts, and only its path
                        // is replaced. Redirect "/old?x=1" with target "/new/" becomes
                        // "/new/?x=1".
                        var urlBuilder = new UrlBuilder(urlData.RedirectUrl) { Path = targetUrl.Url };
                        urlData.RedirectUrl = urlBuilder.ToString();
                    }
                    else
                    {
                        urlData.RedirectUrl = targetUrl.Url;
                    }
                    var storedUrlBuilder = new UrlBuilder(urlData.RequestUrl);
                    if (urlData.LanguageSegment == "1" && storedUrlBuilder.QueryCollection != null && storedUrlBuilder.QueryCollection.Count > 0)
                    {
                        var redirectUrlBuilder = new UrlBuilder(urlData.RedirectUrl);
                        // An incoming "id" parameter is renamed to "idSEO" before merging. This
                        // changes the caller's requestUrl query collection in place.
                        if (requestUrl.QueryCollection["id"] != null)
                        {
                            var id = requestUrl.QueryCollection["id"];
                            requestUrl.QueryCollection.Remove("id");
                            requestUrl.QueryCollection.Add("idSEO", id);
                        }
                        redirectUrlBuilder.MergeQueryCollection(requestUrl.QueryCollection);
                        urlData.RedirectUrl = redirectUrlBuilder.ToString();
                    }
                }
                else
                {
                    // Only the returned object changes. The stored record keeps its 301 status.
                    urlData.HttpStatus = Constants.GONE_410;
                }
            }
            return urlData;
        }
        
        /// <summary>
        /// The order of lookup is exact match, path without query, regex redirect, then the path
        /// plus "/" when default URL formatting is on. A 301 is resolved through Get301Url, while a
        /// 200 with a node sets targetPage if that content loads. A 200 with no node, or any other
        /// status, returns null.
        /// </summary>
        public UrlData GetAnyUrl(UrlBuilder requestUrl, string siteId, string providerName, ref IContent targetPage)
        {
            // The first two lookups do not filter by provider. The provider used later comes from
            // the matched record itself.
            var urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path + requestUrl.Query, SiteId = siteId })
            .FirstOrDefault();
            if (urlData == null && !String.IsNullOrEmpty(requestUrl.Query))
            {
                urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path, SiteId = siteId })
                .FirstOrDefault();
            }
            if(urlData == null)
            {
                urlData = GetMatchingRegExRedirect(requestUrl, siteId);
            }
            if(urlData == null)
            {
                // The trailing-slash retry is the last resort, and only a slash is added, never
                // removed.
                if (GlobalSettings.UseEPiServerDefaultUrlFormat)
                {
                    //Check if exists with adding "/".
                    if (!requestUrl.Path.EndsWith("/"))
                    {
                        urlData = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = requestUrl.Path + "/", SiteId = siteId })
                            .FirstOrDefault();
                    }
                }
            }

            if (urlData != null)
            {
                if (urlData.HttpStatus == Constants.PERMANENT_REDIRECT_301)
                {
                    // Get301Url receives the record's own PageProvider, not the providerName
                    // argument.
                    return Get301Url(urlData, requestUrl, siteId, urlData.PageProvider);
                }

                if (urlData.HttpStatus == Constants.OK_200)
                {
                    if (!string.IsNullOrWhiteSpace(urlData.NodeId))
                    {
                        // IContentRepository.Get throws when the content is missing. The null
                        // check only covers a null result, and targetPage is left untouched unless
                        // content is returned.
                        ContentReference contentLink = new ContentReference(int.Parse(urlData.NodeId), urlData.PageProvider);
                        IContent page = _contentRepository.Get<IContent>(contentLink, new LanguageSelector(urlData.Language));
                        
                        if (page != null)
                        {
                            targetPage = page;
                        }

                        // A 200 record with a node is returned even when no content was assigned.
                        // A 200 record without a node falls through to null.
                        return urlData;
                    }
                }
                else if (urlData.HttpStatus == Constants.NOT_FOUND_404)
                {
                    // 404 records are returned with their extensions. 410, 302 and other statuses
                    // give null.
                    urlData.UrlDataExtensions = _urlRepository.GetUrlDataExtensions(urlData.ObjectId);
                    return urlData;
                }
            }
            return null;
        }

        /// <summary>
        /// Applies the first matching settings rule and decides what it means from its status. 301
        /// and 302 rules are returned for redirecting, 410 and 404 rules are returned as they are,
        /// and a 200 rule routes the rewritten URL to content so it can be served in place.
        /// </summary>
        public UrlData GetRegexUrl(UrlBuilder requestUrl, string siteId, string providerName, ref PageData targetPage, ref IContent targetContent)
        {
            UrlData regexUrl = GetMatchingRegExRule(requestUrl, siteId);
            if (regexUrl != null)
            {
                // Statuses above 1000 are reduced by 1000, so a stored 1301 is treated as 301 and
                // 1404 as 404.
                if (regexUrl.HttpStatus > 1000)
                    regexUrl.HttpStatus -= 1000;
                if (regexUrl.HttpStatus == Constants.PERMANENT_REDIRECT_301 && !string.IsNullOrWhiteSpace(regexUrl.RedirectUrl))
                {
                    return regexUrl;
                }
                if (regexUrl.HttpStatus == Constants.OK_200 && !string.IsNullOrWhiteSpace(regexUrl.RedirectUrl))
                {
                    // A 200 rule returns only when the rewritten URL routes to content. Otherwise
                    // the method falls through to null.
                    var content = UrlResolver.Current.Route(new UrlBuilder(regexUrl.RedirectUrl));
                    if (content != null)
                    {
                        if (content is PageData)
                        {
                            var page = content as PageData;
                            // A page is assigned only when it has a renderable template. Non-page
                            // content goes to targetContent instead. The rule is returned in both
                            // cases.
                            if (page.HasTemplate())
                                targetPage = page;
                        }
                        else
                            targetContent = content;
                        return regexUrl;
                    }
                }
                else if (regexUrl.HttpStatus == Constants.NOT_FOUND_404)
                {
                    // 404 rules carry their extension data, looked up by the rule's ObjectId.
                    regexUrl.UrlDataExtensions = _urlRepository.GetUrlDataExtensions(regexUrl.ObjectId);
                    return regexUrl;
                }
                else if (regexUrl.HttpStatus == Constants.GONE_410 || regexUrl.HttpStatus == Constants.TEMP_REDIRECT_302)
                {
                    // 410 and 302 rules need no further resolution. A 301 without a RedirectUrl,
                    // and any other status, ends in null.
                    return regexUrl;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared 301 resolution for GetAnyUrl, with the same steps as the tail of GetCustom301. It
        /// differs in one way: an empty target URL leaves RedirectUrl as stored instead of
        /// replacing it.
        /// </summary>
        private UrlData Get301Url(UrlData anyUrl, UrlBuilder requestUrl, string siteId, string providerName)
        {
            if (anyUrl != null)
            {
                if (string.IsNullOrWhiteSpace(anyUrl.NodeId))
                {
                    var storedUrlBuilder = new UrlBuilder(anyUrl.RequestUrl);
                    if (anyUrl.LanguageSegment == "1" && storedUrlBuilder.QueryCollection != null && storedUrlBuilder.QueryCollection.Count > 0)
                    {
                        var redirectUrlBuilder = new UrlBuilder(anyUrl.RedirectUrl);
                        redirectUrlBuilder.MergeQueryCollection(requestUrl.QueryCollection);

                        anyUrl.RedirectUrl = redirectUrlBuilder.ToString();
                    }
                    return anyUrl;
                }

                var targetUrl = GetTargetUrlForEPiServerPage(anyUrl, providerName);
                if (!targetUrl.IsDeleted)
                {
                    // A node whose master URL resolves to nothing keeps its stored redirect.
                    if (!String.IsNullOrEmpty(targetUrl.Url))
                    {
                        if (!string.IsNullOrEmpty(anyUrl.RedirectUrl))
                        {
                            var urlBuilder = new UrlBuilder(anyUrl.RedirectUrl) { Path = targetUrl.Url };
                            anyUrl.RedirectUrl = urlBuilder.ToString();
                        }
                        else
                        {
                            anyUrl.RedirectUrl = targetUrl.Url;
                        }
                    }
                    // The query-merge and "id" to "idSEO" rename work as in GetCustom301, and they
                    // also change the caller's requestUrl.
                    var storedUrlBuilder = new UrlBuilder(anyUrl.RequestUrl);
                    if (anyUrl.LanguageSegment == "1" && storedUrlBuilder.QueryCollection != null && storedUrlBuilder.QueryCollection.Count > 0)
                    {
                        var redirectUrlBuilder = new UrlBuilder(anyUrl.RedirectUrl);
                        if (requestUrl.QueryCollection["id"] != null)
                        {
                            var id = requestUrl.QueryCollection["id"];
                            requestUrl.QueryCollection.Remove("id");
                            requestUrl.QueryCollection.Add("idSEO", id);
                        }
                        redirectUrlBuilder.MergeQueryCollection(requestUrl.QueryCollection);
                        anyUrl.RedirectUrl = redirectUrlBuilder.ToString();
                    }
                }
                else
                {
                    // A deleted target turns the returned object into a 410. The repository is not
                    // updated.
                    anyUrl.HttpStatus = Constants.GONE_410;
                }
            }
            return anyUrl;
        }

        /// <summary>
        /// Returns an empty Url when there is no node, when the content cannot be loaded, or when
        /// its master URL is null. IsDeleted is true when the content is marked deleted or no
        /// longer loads in any language. Load errors are swallowed and never count as deleted.
        /// </summary>
        public TargetUrl GetTargetUrlForEPiServerPage(UrlData url, string providerName)
        {
            var targetUrl = new TargetUrl { Url = "" };
            if (string.IsNullOrWhiteSpace(url.NodeId)) {
                return targetUrl;
            }
            // Only the numeric ID of the stored NodeId is kept. Its version part and any stored
            // provider are replaced by providerName. ContentReference.Parse runs outside the try
            // block, so a malformed NodeId throws to the caller.
            var targetContentLink = new ContentReference(ContentReference.Parse(url.NodeId).ID, providerName);
            
            if (!ContentReference.IsNullOrEmpty(targetContentLink))
            {
                IContent targetContent = null;
                try
                {
                    // Loading first in the record's language gives the URL. The master-language
                    // probe decides deletion, so content that only lacks this language is not
                    // reported as deleted.
                    _contentRepository.TryGet<IContent>(targetContentLink, new LanguageSelector(url.Language), out targetContent);
                    // Content that no longer loads at all, not even in its master language, is gone.
                    targetUrl.IsDeleted = targetContent == null && !_contentRepository.TryGet<IContent>(targetContentLink, LanguageSelector.MasterLanguage(), out _);
                }
                catch
                {

                }
                // Content that loaded but sits in the trash counts as deleted and gets no URL.
                if (targetContent != null)
                {
                    if (!targetContent.IsDeleted)
                    {
                        var urlBuilder = new UrlBuilder(_contentService.GetContentMasterUrl(targetContentLink, url.Language) ?? "");
                        targetUrl.Url = urlBuilder.ToString();
                    }
                    else
                    {
                        targetUrl.IsDeleted = true;
                    }
                }
            }

            return targetUrl;
        }

        /// <summary>
        /// Returns the matching records as a list. Each 301 whose target still exists has its
        /// RedirectUrl rewritten to the live content URL. Deleted targets keep their stored
        /// redirect and status here.
        /// </summary>
        public IEnumerable<UrlData> GetUrlData(SearchUrlRequest request)
        {
            var datas = _urlRepository.GetUrlDatas(request).ToList();
            foreach (var data in datas.Where(u => u.HttpStatus == Constants.PERMANENT_REDIRECT_301))
            {
                // The provider comes from the search request, not from each record.
                var targetUrl = GetTargetUrlForEPiServerPage(data, request.PageProvider);
                try
                {
                    if (!targetUrl.IsDeleted)
                    {
                        if (!String.IsNullOrEmpty(data.RedirectUrl))
                        {
                            var urlBuilder = new UrlBuilder(data.RedirectUrl) { Path = targetUrl.Url };
                            data.RedirectUrl = urlBuilder.ToString();
                        }
                        else
                        {
                            data.RedirectUrl = targetUrl.Url;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Error(ex.Message + targetUrl.Url);
                }
            }
            return datas;
        }

        /// <summary>
        /// A maxHits of zero or less means no limit.
        /// </summary>
        public IEnumerable<UrlData> GetMasterUrlDatas(string language, string siteId, int maxHits)
        {
            var urlDatas = GetMasterUrlDatas(language, siteId);
            return maxHits > 0 ? urlDatas.Take(maxHits) : urlDatas;
        }

        /// <summary>
        /// There is no guard on maxHits here, so zero returns nothing. The filter is a
        /// case-sensitive substring match on RequestUrl.
        /// </summary>
        public IEnumerable<UrlData> GetMasterUrlDatas(string language, string siteId, string urlFilter, int maxHits)
        {
            var urlDatas = GetMasterUrlDatas(language, siteId);
            return urlDatas.Where(url => url.RequestUrl.Contains(urlFilter)).Take(maxHits);
        }

        /// <summary>
        /// Builds one synthetic master record per page in the given language. It gathers node ids
        /// from well-formed 301 and 200 records, loads each page, and attaches its alternates, its
        /// 200 records as canonicals and its 301 records as previous URLs. Cost grows with the node
        /// count, because each page also triggers GetAlternateLanguageUrls.
        /// </summary>
        private IEnumerable<UrlData> GetMasterUrlDatas(string language, string siteId)
        {
            var urlDatas = new List<UrlData>();

            // Both lists are materialized once and then reused as in-memory lookups for every
            // node.
            var redirects = _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = Constants.PERMANENT_REDIRECT_301, LanguageId = language }).ToList();
            var non301UrlDatas = _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = Constants.OK_200, LanguageId = language }).ToList();

            // 301 datas
            var nodeIds = redirects.Where(p => p.NodeIdHasCorrectFormat()).Select(p => p.NodeId).ToList();
            // 200 datas
            var simpleNodeIds = non301UrlDatas.Where(p => p.NodeIdHasCorrectFormat()).Select(p => p.NodeId).ToList();

            // Union already removes duplicates, so a node with both 200 and 301 records appears
            // once.
            nodeIds = nodeIds.Union(simpleNodeIds).Distinct().ToList();

            var langSelector = new LanguageSelector(language);
            foreach (var id in nodeIds)
            {
                PageData page;
                // TryGet with PageData returns false for nodes that are not pages or not available
                // in this language, and those nodes are skipped.
                if (_contentRepository.TryGet(new ContentReference(int.Parse(id)), langSelector, out page))
                {
                    if (page != null)
                    {
                            // The master record's RequestUrl is the page's current master URL, not
                            // any stored request URL.
                            urlDatas.Add(new UrlData
                            {
                                AlternateUrls = GetAlternateLanguageUrls(id),
                                CanonicalUrls = non301UrlDatas.Where(url => url.NodeId == id).ToList(),
                                PreviousUrls = redirects.Where(url => url.NodeId == id).ToList(),
                                NodeId = id,
                                Language = language,
                                IsMaster = true,
                                HttpStatus = Constants.OK_200,
                                ExcludeFromSitemap = page.ShouldBeExcludedFromSitemap(),
                                RequestUrl = _contentService.GetMasterUrl(page.ContentLink, page.Language.Name)
                            });
                        }
                    }
                }

            return urlDatas;
        }

        /// <summary>
        /// Builds an unsaved 200 record from the content's current master URL and enriches it
        /// according to loadOptions. The ContentReference is passed on so alternates use the
        /// overload that accepts any content.
        /// </summary>
        public UrlData GetMasterUrlData(ContentReference contentLink, string languageId, UrlDataLoadOptions loadOptions, string pageProvider)
        {
            var urlData = new UrlData
            {
                RequestUrl = _contentService.GetContentMasterUrl(contentLink, languageId),
                NodeId = contentLink.ID.ToString(CultureInfo.InvariantCulture),
                HttpStatus = Constants.OK_200,
                Language = languageId,
                PageProvider = pageProvider
            };

            // SiteId is not set here, so the previous-URL and canonical lookups in EnrichUrlData
            // search with a null SiteId.
            EnrichUrlData(urlData, loadOptions, contentLink);

            return urlData;
        }

        /// <summary>
        /// Enriches the URL data.
        /// </summary>
        /// <param name="urlData">The URL data.</param>
        /// <param name="loadOptions">The load options.</param>
        /// <param name="contentReference">The content reference.</param>
        private void EnrichUrlData(UrlData urlData, UrlDataLoadOptions loadOptions, ContentReference contentReference = null)
        {
            // Load alternate language URLs
            if (loadOptions.LoadAlternateLanguageUrls)
            {
                // Without a reference, the node-id overload is used, which considers pages only.
                // With a reference, the IContent overload is used, which handles any ILocale
                // content and the catalog language filter.
                if (contentReference == null)
                    urlData.AlternateUrls = GetAlternateLanguageUrls(urlData.NodeId);
                else
                    urlData.AlternateUrls = GetAlternateLanguageUrls(contentReference);
            }

            // Load previous URLs
            if (loadOptions.LoadPreviousUrls)
            {
                // Previous URLs are 301 records for the same node, language, site and provider.
                var previousUrls = _urlRepository.GetUrlDatas(
                        new SearchUrlRequest {
                            NodeId = urlData.NodeId,
                            HttpStatus = Constants.PERMANENT_REDIRECT_301,
                            LanguageId = urlData.Language,
                            SiteId = urlData.SiteId,
                            PageProvider = urlData.PageProvider
                        }).ToList();
                urlData.PreviousUrls = previousUrls;
            }

            // Load simple URLs
            if (loadOptions.LoadSimpleUrls)
            {
                // When ForJustOneLanguage is false, LanguageId is null and the 200 records are not
                // narrowed by language.
                var canonicalUrls = _urlRepository.GetUrlDatas(
                    new SearchUrlRequest
                    {
                        NodeId = urlData.NodeId,
                        HttpStatus = Constants.OK_200,
                        SiteId = urlData.SiteId,
                        PageProvider = urlData.PageProvider,
                        LanguageId = loadOptions.ForJustOneLanguage ? urlData.Language : null
                    }).ToList();
                urlData.CanonicalUrls = canonicalUrls;
            }

            // Load if page is excluded or not from sitemap
            if (loadOptions.LoadExcludeFromSitemap)
            {
                // Any failure, including a NodeId that is not an integer or missing content, is
                // swallowed and leaves ExcludeFromSitemap unchanged.
                try
                {
                    var targetContent = _contentRepository.Get<IContent>(new ContentReference(int.Parse(urlData.NodeId)), new LanguageSelector(urlData.Language));
                    if (targetContent != null)
                    {
                        urlData.ExcludeFromSitemap = targetContent.ShouldBeExcludedFromSitemap();
                    }
                }
                catch { }
            }

            // Load if the page is a redirectable
            if (loadOptions.LoadCanBeRedirected)
            {
                // Content without a provider can be redirected only when the core data loader
                // finds nothing for the id, meaning the content is physically gone. Content with a
                // provider is always marked redirectable. A record without a node is left
                // unchanged.
                if (urlData.PageProvider == null)
                {
                    if (!string.IsNullOrWhiteSpace(urlData.NodeId))
                    {
                        var nodeId = Convert.ToInt32(urlData.NodeId);
                        var coreDataObject = _contentCoreDataLoader.Load(nodeId);

                        if (coreDataObject == null)
                        {
                            urlData.CanBeRedirected = true;
                        }
                    }
                }
                else
                {
                    urlData.CanBeRedirected = true;
                }
            }
        }

        /// <summary>
        /// Narrows by site, status and language in the repository. It then applies a case-sensitive
        /// substring filter and takes maxHits. The result is lazy, so it runs on enumeration.
        /// </summary>
        public IEnumerable<UrlData> GetUrlDatas(int httpStatus, string language, string urlFilter, int maxHits, string siteId)
        {
            var urlDatas = _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = httpStatus, LanguageId = language });

            urlDatas = urlDatas.Where(url => url.RequestUrl.Contains(urlFilter)).Take(maxHits);
            return urlDatas;
        }

        /// <summary>
        /// Paged listing of custom records. The facet and text filters run in memory, the total is
        /// counted before paging, and only the returned page has its node-linked redirects resolved
        /// to live URLs.
        /// </summary>
        public IEnumerable<UrlData> GetCustomUrlDatas(string language, string urlFilter, UrlFilterFacets filterFacet, int maxHits, string siteId, out int totalNumbers, string providerName, int skip, int httpStatus)
        {
            IEnumerable<UrlData> urlDatas = _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, LanguageId = language, CustomSetting = true, HttpStatus = httpStatus, SpecifyPageProvider = true, PageProvider = providerName});

            switch (filterFacet)
            {
                case UrlFilterFacets.NoneRedirectedUrls:
                    urlDatas = urlDatas.Where(x => string.IsNullOrEmpty(x.RedirectUrl) && string.IsNullOrEmpty(x.NodeId));
                    break;
                case UrlFilterFacets.RedirectedUrls:
                    urlDatas = urlDatas.Where(x => (!string.IsNullOrEmpty(x.RedirectUrl) || !string.IsNullOrEmpty(x.NodeId)));
                    break;
                case UrlFilterFacets.RegExPatternUrls:
                    // A RequestUrl beginning with "^" is the marker for a regex row. ArchiveUrls
                    // uses the same test to decide when to clear the cache.
                    urlDatas = urlDatas.Where(x => x.RequestUrl.StartsWith("^"));
                    break;
                default:
                    break;
            }

            // The text filter matches RequestUrl or RedirectUrl, ignoring case.
            if (!string.IsNullOrWhiteSpace(urlFilter))
            {
                urlDatas = from urlData in urlDatas
                           where urlData.RequestUrl.IndexOf(urlFilter, 0, StringComparison.InvariantCultureIgnoreCase) > -1 ||
                                 urlData.RedirectUrl != null && urlData.RedirectUrl.IndexOf(urlFilter, 0, StringComparison.InvariantCultureIgnoreCase) > -1
                           select urlData;
            }

            // Count enumerates the whole filtered sequence, and Skip/Take enumerates it again.
            totalNumbers = urlDatas.Count();

            urlDatas = urlDatas.Skip(skip).Take(maxHits).ToList();

            foreach (var url in urlDatas)
            {
                if(!string.IsNullOrWhiteSpace(url.NodeId))
                {
                    var targetUrl = GetTargetUrlForEPiServerPage(url, providerName);
                    if (!targetUrl.IsDeleted && !string.IsNullOrWhiteSpace(targetUrl.Url))
                    {
                        // A relative stored redirect keeps its query with its path swapped for the
                        // live URL, so "/old?x=1" becomes "/new?x=1". An absolute http or https
                        // redirect, or an empty one, is replaced entirely by the live URL.
                        if (!string.IsNullOrEmpty(url.RedirectUrl) && !url.RedirectUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) && !url.RedirectUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var urlBuilder = new UrlBuilder(url.RedirectUrl) { Path = targetUrl.Url };
                            url.RedirectUrl = urlBuilder.ToString();
                        }
                        else
                        {
                            url.RedirectUrl = targetUrl.Url;
                        }
                    }
                }
            }
            return urlDatas;
        }

        /// <summary>
        /// Queries the dynamic data store directly for the site. It matches the URL as given, with
        /// its trailing slash toggled, URL-decoded, and each of those with the query appended. For
        /// "/a" with "?b=1" the candidates are "/a", "/a/", "/a?b=1" and "/a/?b=1". The returned
        /// IQueryable runs only when enumerated.
        /// </summary>
        public IEnumerable<UrlData> GetUrlDatasLINQ(string siteId, string urlString, string queryString)
        {
            // "/a/" becomes "/a" and "/a" becomes "/a/". No toggled form of the decoded URL is
            // tried.
            string toggledSlashUrl = urlString.EndsWith("/") ? urlString.Substring(0, urlString.Length - 1) : urlString + "/";
            // Empty when decoding changes nothing. For example, "/caf%C3%A9" decodes to "/café"
            // and is kept, while "/about" gives "".
            string decodedString = HttpUtility.UrlDecode(urlString) != urlString ? HttpUtility.UrlDecode(urlString) : "";

            DynamicDataStore store = DynamicDataStoreFactory.Instance.GetStore(Constants.DynamicDataStoreSettings.UrlDatasStoreKey);

            var urlDatas = store.Items<UrlData>().Where(urlData => urlData.SiteId == siteId);

            // The branches exist so that the empty decodedString is never compared. Otherwise,
            // records with an empty RequestUrl would match.
            if (string.IsNullOrEmpty(queryString))
            {
                if (decodedString == "")
                    urlDatas = urlDatas.Where(p => p.RequestUrl == urlString || p.RequestUrl == toggledSlashUrl);
                else
                    urlDatas = urlDatas.Where(p => p.RequestUrl == urlString || p.RequestUrl == toggledSlashUrl || p.RequestUrl == decodedString);
            }
            else
            {
                string urlWithQuery = urlString + queryString;
                string toggledSlashUrlWithQuery = toggledSlashUrl + queryString;
                // Combinations of the decoded form with the query are not tried.
                if (decodedString == "")
                    urlDatas = urlDatas.Where(p => p.RequestUrl == urlString || p.RequestUrl == toggledSlashUrl || p.RequestUrl == urlWithQuery || p.RequestUrl == toggledSlashUrlWithQuery);
                else
                    urlDatas = urlDatas.Where(p => p.RequestUrl == urlString || p.RequestUrl == toggledSlashUrl || p.RequestUrl == urlWithQuery || p.RequestUrl == toggledSlashUrlWithQuery || p.RequestUrl == decodedString);
            }

            return urlDatas;
        }

        /// <summary>
        /// Store-side equivalent of GetCustomUrlDatas. An empty language matches records whose
        /// language is null or "". The provider is compared for equality, so a null providerName
        /// matches only records with no provider. A null siteId does not filter by site. Unlike
        /// GetCustomUrlDatas, the text filter here is case-sensitive.
        /// </summary>
        public IEnumerable<UrlData> GetCustomUrlDatasLINQ(string language, string urlFilter, UrlFilterFacets filterFacet, int maxHits, string siteId, out int totalNumbers, string providerName, int skip, int httpStatus)
        {
            DynamicDataStore store = DynamicDataStoreFactory.Instance.GetStore(Constants.DynamicDataStoreSettings.UrlDatasStoreKey);

            IQueryable<UrlData> urlDatas;
            if (string.IsNullOrEmpty(language))
            {
                urlDatas =
                    store.Items<UrlData>()
                        .Where(
                            urlData =>
                                (urlData.Language == "" || urlData.Language == null) && urlData.HttpStatus == httpStatus &&
                                urlData.PageProvider == providerName);
            }
            else
            {
                urlDatas =
                    store
                        .Items<UrlData>()
                        .Where(
                            urlData =>
                                urlData.Language == language && urlData.HttpStatus == httpStatus &&
                                urlData.PageProvider == providerName);
            }

            // A null siteId searches across all sites.
            if (siteId != null)
            {
                urlDatas = urlDatas.Where(p => p.SiteId == siteId);    
            }

            switch (filterFacet)
            {
                case UrlFilterFacets.NoneRedirectedUrls:
                    urlDatas = urlDatas.Where(x => string.IsNullOrEmpty(x.RedirectUrl) && string.IsNullOrEmpty(x.NodeId));
                    break;
                case UrlFilterFacets.RedirectedUrls:
                    urlDatas = urlDatas.Where(x => (!string.IsNullOrEmpty(x.RedirectUrl) || !string.IsNullOrEmpty(x.NodeId)));
                    break;
                case UrlFilterFacets.RegExPatternUrls:
                    urlDatas = urlDatas.Where(x => x.RequestUrl.StartsWith("^"));
                    break;         
            }

            if (!string.IsNullOrWhiteSpace(urlFilter))
            {
                // The text filter matches RequestUrl or RedirectUrl, case-sensitively.
                urlDatas = urlDatas.Where(x => x.RequestUrl.Contains(urlFilter) || ((x.RedirectUrl != null) && x.RedirectUrl.Contains(urlFilter)));
            }

            // The total is computed before paging and after all filters.
            totalNumbers = urlDatas.Count();

            // if skip is set to more than the number of pages then we reset it since we need to load the content
            if (totalNumbers <= skip)
                skip = 0;

            // After the reset above, with 25 matches, skip 30 and maxHits 10, the first 10 records
            // are returned.
            var data = urlDatas.Skip(skip).Take(maxHits).ToList();

            foreach (var url in data)
            {
                if (!string.IsNullOrWhiteSpace(url.NodeId))
                {
                    var targetUrl = GetTargetUrlForEPiServerPage(url, providerName);
                    if (!targetUrl.IsDeleted && !string.IsNullOrWhiteSpace(targetUrl.Url))
                    {
                        if (!string.IsNullOrEmpty(url.RedirectUrl) && !url.RedirectUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) && !url.RedirectUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var urlBuilder = new UrlBuilder(url.RedirectUrl) {Path = targetUrl.Url};
                            url.RedirectUrl = urlBuilder.ToString();
                        }
                        else
                        {
                            url.RedirectUrl = targetUrl.Url;
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Counts records per HTTP status across all sites. Grouping and counting are done by the
        /// store, and the mapping to HttpStatusCount happens in memory after ToList. Any failure
        /// returns an empty list.
        /// </summary>
        public IEnumerable<HttpStatusCount> GetHttpStatusCount()
        {
            try
            {
                DynamicDataStore store = DynamicDataStoreFactory.Instance.GetStore(Constants.DynamicDataStoreSettings.UrlDatasStoreKey);

                IQueryable<IGrouping<int, UrlData>> httpStatusGrouped = store.Items<UrlData>().GroupBy(p => p.HttpStatus);

                IEnumerable<HttpStatusCount> statusCounts =
                    httpStatusGrouped.Select(m => new { m.Key, Count = m.Count() })
                        .ToList()
                        .Select(m => new HttpStatusCount {HttpStatus = m.Key, Count = m.Count});

                return statusCounts.ToList();
            }
            catch
            {
                return new List<HttpStatusCount>();
            }
        }

        /// <summary>
        /// Counts every record in the store, for all sites and statuses. Any failure returns 0.
        /// </summary>
        public int GetAllUrlsCount()
        {
            try
            {
                DynamicDataStore store = DynamicDataStoreFactory.Instance.GetStore(Constants.DynamicDataStoreSettings.UrlDatasStoreKey);
                return store.Items<UrlData>().Count();
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// Gets all 410 Urls data.
        /// </summary>
        /// <returns>Requested urls.</returns>
        public IEnumerable<UrlData> GetAll410UrlDatas(string siteId)
        {
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = Constants.GONE_410, SpecifyPageProvider = false});
        }

        /// <summary>
        /// Gets all 404 Urls data.
        /// </summary>
        /// <returns>Requested urls.</returns>
        public IEnumerable<UrlData> GetAll404UrlDatas(string siteId)
        {
            // SpecifyPageProvider is false, so the provider is not part of this search.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = Constants.NOT_FOUND_404, SpecifyPageProvider = false });
        }

        /// <summary>
        /// Gets all Urls data with the given HTTP status.
        /// </summary>
        /// <returns>Requested urls.</returns>
        public IEnumerable<UrlData> GetAllCustomUrlDatas(string siteId, int httpStatus)
        {
            // Each record with a node has its redirect resolved using that record's own
            // PageProvider. The same absolute-versus-relative rule as in GetCustomUrlDatas
            // applies.
            IEnumerable<UrlData> urlDatas = _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = httpStatus, SpecifyPageProvider = false });
            foreach (var url in urlDatas)
            {
                if (!string.IsNullOrWhiteSpace(url.NodeId))
                {
                    var targetUrl = GetTargetUrlForEPiServerPage(url, url.PageProvider);
                    if (!targetUrl.IsDeleted && !string.IsNullOrWhiteSpace(targetUrl.Url))
                    {
                        if (!string.IsNullOrEmpty(url.RedirectUrl) && !url.RedirectUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) && !url.RedirectUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var urlBuilder = new UrlBuilder(url.RedirectUrl) {Path = targetUrl.Url};
                            url.RedirectUrl = urlBuilder.ToString();
                        }
                        else
                        {
                            url.RedirectUrl = targetUrl.Url;
                        }
                    }
                }
            }
            return urlDatas;
        }


        /// <summary>
        /// Gets 301 Urls data.
        /// </summary>
        /// <param name="nodeId">Page Id to get urls data for.</param>
        /// <param name="language">The language.</param>
        /// <returns>Requested urls.</returns>
		public IEnumerable<UrlData> GetRedirectUrlData(string nodeId, string language)
        {
            // 301 records for the node in one language, across all sites.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { NodeId = nodeId, HttpStatus = Constants.PERMANENT_REDIRECT_301, LanguageId = language });
        }

        /// <summary>
        /// Gets all 410 Urls data.
        /// </summary>
        /// <returns>Requested urls.</returns>
        public IEnumerable<UrlData> GetGoneMasterUrlData(string siteId, string language, int maxHits, out int totalNumber, int skip, string providerName)
        {
            // Passes a null filter, which the overload below turns into an empty filter array.
            return GetGoneMasterUrlData(siteId, language, null, maxHits, out totalNumber, skip, providerName);
        }

        /// <summary>
        /// Gets all 410 Urls data.
        /// </summary>
        /// <returns>Requested urls.</returns>
        public IEnumerable<UrlData> GetGoneMasterUrlData(string siteId, string language, string urlFilter, int maxHits, out int totalNumber, int skip, string providerName)
        {
            // A null or blank filter becomes an empty array rather than null in the search
            // request.
            string[] urlFilters = null;
            if (!string.IsNullOrWhiteSpace(urlFilter))
            {
                urlFilters = new string[] { urlFilter };
            }
            else
            {
                urlFilters = new string[0];
            }
            IEnumerable<UrlData> urlDatas = _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, LanguageId = language, RequestUrlFilters = urlFilters, HttpStatus = Constants.GONE_410, SpecifyPageProvider = true, PageProvider = providerName, PopulateDataExtensions = true });

            // The total is counted before paging, and only the returned page is materialized and
            // enriched.
            totalNumber = urlDatas.Count();
            urlDatas = urlDatas.Skip(skip).Take(maxHits).ToList();

            // Only CanBeRedirected is requested explicitly, so each gone record is checked for
            // whether its content still exists before it is offered as redirectable.
            UrlDataLoadOptions loadOptions = new UrlDataLoadOptions { LoadCanBeRedirected = true, LoadPreviousUrls = false, LoadSimpleUrls = false };
          
            foreach (UrlData u in urlDatas)
            {
                EnrichUrlData(u, loadOptions);
            }

            return urlDatas;
        }

        /// <summary>
        /// Generate the Canonical link.
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="targetPageLink"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        public string GetCanonicalLink(string baseUrl, ContentReference targetPageLink, string languageId)
        {
            // A base URL with a trailing slash, joined to a master URL that starts with a slash,
            // produces a double slash.
            var targetUrl = _contentService.GetContentMasterUrlWithCheckOfFetchData(targetPageLink, languageId);

            return string.Format("{0}{1}", baseUrl, targetUrl);
        }

        /// <summary>
        /// Generate the Canonical link.
        /// </summary>
        /// <param name="baseUrl">Base URL.</param>
        /// <param name="targetContentLink">The target content link.</param>
        /// <param name="languageId">The language id.</param>
        /// <returns>The canonical link</returns>
        public string GetContentCanonicalLink(string baseUrl, ContentReference targetContentLink, string languageId)
        {
            // Same concatenation as GetCanonicalLink, but it uses the plain content master URL.
            var targetUrl = _contentService.GetContentMasterUrl(targetContentLink, languageId);

            return string.Format("{0}{1}", baseUrl, targetUrl);
        }

        /// <summary>
        /// Loads all not found url data paged.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="language">The language.</param>
        /// <param name="maxHits">The max hits.</param>
        /// <param name="skip">The skip.</param>
        /// <returns>List of not found url data</returns>
        public IEnumerable<UrlData> GetNotFoundUrlData(string siteId, string language, int maxHits, int skip, out int totalNumber)
        {
            // Paging is done in the repository, which also returns the total.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { SiteId = siteId, HttpStatus = Constants.NOT_FOUND_404, LanguageId = language, MaxCount = maxHits, Skip = skip }, out totalNumber);
        }

        /// <summary>
        /// Loads all not found url data paged and sorted using url filters.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="language">The language.</param>
        /// <param name="maxHits">The max hits.</param>
        /// <param name="skip">The skip.</param>
        /// <returns>List of not found url data</returns>
        public IEnumerable<UrlData> GetNotFoundUrlData(string siteId, string language, List<string> urlFilters, int maxHits, out int totalNumber, int skip)
        {
            // Filtered and paged 404 listing delegated to the repository in one call.
            return _urlRepository.GetUrlDatas(siteId, Constants.NOT_FOUND_404, language, urlFilters, maxHits, out totalNumber, skip);
        }

        /// <summary>
        /// Get UrlData from database by its id.
        /// </summary>
        /// <param name="urlDataId">The url data id.</param>
        /// <returns>Requested UrlData.</returns>
        public UrlData GetUrlData(int urlDataId)
        {
            return _urlRepository.GetUrlData(urlDataId);
        }

        /// <summary>
        /// Mark a list of url as archived.
        /// </summary>
        /// <param name="urlDatas">The urlDatas to archive</param>
        public void ArchiveUrls(List<UrlData> urlDatas)
        {
            // Each record is saved individually as a 410 that is no longer master. Null entries
            // are skipped.
            foreach (UrlData data in urlDatas)
            {
                if (data == null)
                    continue;
                data.IsMaster = false;
                data.HttpStatus = Constants.GONE_410;
                _urlRepository.UpdateUrl(data);
                _log.Debug($"Archive URL {data.ObjectId} with RequestUrl:{data.RequestUrl}");
            }
            // Regex rows are served from the cache, so archiving one must evict the cached lists.
            // Otherwise the rule would keep redirecting.
            if(urlDatas.Any(p => p.RequestUrl != null && p.RequestUrl.StartsWith("^")))
            {
                ClearCacheForUrlProvider();
            }
        }

        /// <summary>
        /// Save specified data tp database.
        /// </summary>
        public void SaveUrlData(UrlData urlData)
        {
            // Saves only when Language is not null (an empty string is allowed), SiteId is set,
            // and at least one of NodeId and RequestUrl is set. There is no collision check and no
            // cache clearing here.
            if (urlData.Language != null && !string.IsNullOrEmpty(urlData.SiteId) && (!string.IsNullOrWhiteSpace(urlData.NodeId) || !string.IsNullOrWhiteSpace(urlData.RequestUrl)))
            {
                _urlRepository.UpdateUrl(urlData);
            }
            else
            {
                _log.Warning($"Tried to save a Url without correct parameters. {urlData}");
            }
        }

        /// <summary>
        /// Save specified data tp database.
        /// </summary>
        /// <param name="urlDatas">Urls data.</param>
        /// <param name="checkCmsForCollision"></param>
        /// <param name="checkDatabaseForCollision"></param>
        public void SaveUrlDatas(IEnumerable<UrlData> urlDatas, bool checkCmsForCollision = true, bool checkDatabaseForCollision = true)
        {
            // Each record is checked and saved independently, so one rejected record does not stop
            // the rest.
            foreach (var urlData in urlDatas)
            {
                SaveUrlDataWithCollideCheck(urlData, checkCmsForCollision, checkDatabaseForCollision);
            }
        }

        /// <summary>
        /// Save specified data to databse only if the request url doesn't colide with another url.
        /// </summary>
        /// <param name="urlData">Url data.</param>
        /// <param name="checkCmsForCollision"></param>
        /// <param name="checkDatabaseForCollision"></param>
        public void SaveUrlDataWithCollideCheck(UrlData urlData, bool checkCmsForCollision = true, bool checkDatabaseForCollision = true)
        {
            // A rejected save is only logged, and the caller gets no signal. The CMS check runs
            // with ignoreExpired set, so only published routable content counts as a collision.
            if (string.IsNullOrEmpty(urlData.RequestUrl))
            {
                _log.Warning($"Tried to save a Url without RequestUrl. {urlData}");
            }
            else if ((checkCmsForCollision && UrlExistInCMS(urlData.RequestUrl, urlData.SiteId, true))
                     || (checkDatabaseForCollision && UrlExistInDatabase(urlData.RequestUrl, urlData.SiteId, urlData.Language)))
            {
                _log.Warning($"SaveUrlDataWithCollideCheck: tried to save a Url that already exists as RequestUrl with . {urlData}");
            }
            else
            {
                // Reached only when neither enabled collision check found an existing URL.
                _urlRepository.UpdateUrl(urlData);
            }
        }

        /// <summary>
        /// Delete url data from database.
        /// </summary>
        public void DeleteUrlData(int urlId)
        {
            // Deletes by id without touching the caches.
            _urlRepository.DeleteUrl(urlId);
        }

        public bool DeleteAllUrls()
        {
            // Caches are cleared after any bulk delete, because deleted regex rows would otherwise
            // stay in the cached lists.
            bool deleted = _urlRepository.DeleteAllUrls();
            ClearCacheForUrlProvider();
            return deleted;
        }

        public void DeleteUrls(int httpStatus, string pageProvider = null, string language = null, string siteId = null, int customSetting = -1, bool all = false)
        {
            // The filtering is defined by the repository, and the caches are cleared afterwards.
            _urlRepository.DeleteUrls(httpStatus, pageProvider, language, siteId, customSetting, all);
            ClearCacheForUrlProvider();
        }

        public void DeleteDirectlyAllCustomUrlsWithStatus(int httpStatus, string pageProvider = null, string siteId = null)
        {
            // Caches are cleared afterwards for the same reason as in DeleteAllUrls.
            _urlRepository.DeleteDirectlyAllCustomUrlsWithStatus(httpStatus, pageProvider, siteId);
            ClearCacheForUrlProvider();
        }

        /// <summary>
        /// Deletes the url data that collide with page.
        /// </summary>
        public void DeleteUrlDataThatCollideWithPage(ContentReference rootPageLink)
        {
            // Walks the pages under rootPageLink. For each page with a language branch, it removes
            // every stored record whose RequestUrl equals that page's master URL in its site, so
            // the CMS URL wins.
            IEnumerable<PageData> pages = _contentService.GetDescendents(rootPageLink, true, null).OfType<PageData>();
            foreach (PageData page in pages)
            {
                string siteId = _siteProvider.GetSiteDefinition(page.ContentLink).Name;
                LanguageBranch langBranch = _contentService.GetLanguageBranch(page);
                if (langBranch != null && !string.IsNullOrEmpty(langBranch.LanguageID))
                {
                    string masterUrl = _contentService.GetMasterUrl(page.ContentLink, langBranch.LanguageID);
                    if (!string.IsNullOrEmpty(masterUrl))
                    {
                        UrlData urlData = GetRequestUrlData(masterUrl, siteId);
                        // GetRequestUrlData returns one record at a time, so the loop deletes and
                        // re-queries until no record with that URL remains in the site.
                        while (urlData != null)
                        {
                            DeleteUrlData(urlData.ObjectId);
                            urlData = GetRequestUrlData(masterUrl, siteId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores extended properties for already saved UrlData
        /// </summary>
        /// <param name="urlDataExtension"></param>
        public void SaveUrlDataExtension(UrlDataExtension urlDataExtension)
        {
            try
            {
                if (urlDataExtension == null)
                {
                    _log.Warning("UrlDataExtension was null when trying to save to database");
                    return;
                }
                // ObjectId decides whether the extension is created or updated. Failures are
                // logged and not rethrown.
                UrlDataExtension urlDataExtensionInRepository = _urlRepository.GetUrlDataExtension(urlDataExtension.ObjectId);
                if (urlDataExtensionInRepository == null)
                {
                    _urlRepository.CreateUrlDataExtension(urlDataExtension);
                    _log.Warning("UrlDataExtension created");
                }
                else
                {
                    _urlRepository.UpdateUrlDataExtension(urlDataExtension);
                    _log.Warning("UrlDataExtension updated");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not save Url Data Extension", ex);
            }
        }

        /// <summary>
        /// Deletes extended properties for already saved UrlData
        /// </summary>
        /// <param name="urlDataExtension"></param>
        public void DeleteUrlDataExtension(UrlDataExtension urlDataExtension)
        {
            // Deletion is delegated directly to the repository.
            _urlRepository.DeleteUrlDataExtension(urlDataExtension);
        }

        /// <summary>
        /// Gets the urls of the page in the enabled languages.
        /// </summary>
        /// <param name="nodeId">Page NodeId to get alternatives for.</param>
        /// <returns>List with alternate urls and their languages</returns>
        public List<UrlData> GetAlternateLanguageUrls(string nodeId)
        {
            // The enabled languages are the language branches of the current request's site start
            // page, so the result depends on which site handles the call.
            List<string> enabledLangIds = _contentRepository.GetLanguageBranches<PageData>(SiteDefinition.Current.StartPage).Select(p=>p.Language.Name).ToList();

            var contentReference = new ContentReference(int.Parse(nodeId));

            // Only PageData versions count. Versions in languages that are not enabled are
            // dropped.
            IEnumerable<PageData> pageVersions = _contentService.GetLanguageVersions(contentReference).OfType<PageData>();
            List<UrlData> result = pageVersions.Where(content => enabledLangIds.Contains(content.Language.Name))
                .Select(v => new UrlData
                {
                    RequestUrl = _contentService.GetMasterUrl(contentReference, v.Language.Name),
                    Language = v.Language.Name
                })
                .ToList();

            // When fallback redirections are on, an enabled language without its own version is
            // added if content loads in it through fallback. Its URL is the master URL in that
            // language.
            if (GlobalSettings.EnableFallbackRedirections)
            {
                foreach (var enabledLangId in enabledLangIds)
                {
                    if (!result.Any(p => p.Language == enabledLangId))
                    {
                        if (_contentRepository.Get<PageData>(contentReference, LanguageSelector.Fallback(enabledLangId, false)) != null)
                        {
                            result.Add(new UrlData
                            {
                                RequestUrl = _contentService.GetMasterUrl(contentReference, enabledLangId),
                                Language = enabledLangId
                            });
                        }
                    }
                }
            }

            return result;
        }

        public List<UrlData> GetAlternateLanguageUrls(ContentReference contentReference)
        {
            // The same enabled-language set as the node-id overload, taken from the current site's
            // start page.
            List<string> enabledLangIds = _contentRepository.GetLanguageBranches<PageData>(SiteDefinition.Current.StartPage).Select(p => p.Language.Name).ToList();

            // Works for any content that implements ILocale, not just pages. URLs come from
            // GetContentMasterUrl.
            IEnumerable<IContent> pageVersions = _contentService.GetContentLanguageVersions(contentReference).OfType<IContent>();
            List<UrlData> result = pageVersions.Where(content => enabledLangIds.Contains(((ILocale)content).Language.Name))
                .Select(v => new UrlData
                {
                    RequestUrl = _contentService.GetContentMasterUrl(contentReference, ((ILocale)v).Language.Name),
                    Language = ((ILocale)v).Language.Name
                })
                .ToList();

            // For references with provider "CatalogContent", and when the "HHFCL" setting is not
            // blank, entries whose language equals that setting are removed.
            if (contentReference.ProviderName == "CatalogContent" && !string.IsNullOrWhiteSpace(_configuration["HHFCL"])) {
                result = result.Where(p => p.Language != _configuration["HHFCL"]).ToList();
            }

            // The fallback step runs after that removal and checks only for languages still
            // missing from the result.
            if (GlobalSettings.EnableFallbackRedirections)
            {
                foreach (var enabledLangId in enabledLangIds)
                {
                    if (!result.Any(p => p.Language == enabledLangId))
                    {
                        if (_contentRepository.Get<IContent>(contentReference, LanguageSelector.Fallback(enabledLangId, false)) != null)
                        {
                            result.Add(new UrlData
                            {
                                RequestUrl = _contentService.GetContentMasterUrl(contentReference, enabledLangId),
                                Language = enabledLangId
                            });
                        }
                    }
                }
            }

            return result;
        }

        public List<UrlData> GetAlternateLanguageUrlsForSitemap(string nodeId)
        {
            // Sitemap variant: every language version of the page, with no enabled-language filter
            // and no fallback entries, using the sitemap URL method.
            var contentReference = new ContentReference(int.Parse(nodeId));

            IEnumerable<PageData> pageVersions = _contentService.GetLanguageVersions(contentReference).OfType<PageData>();
            List<UrlData> result = pageVersions
                .Select(v => new UrlData
                {
                    RequestUrl = _contentService.GetContentMasterUrlForSitemap(contentReference, v.Language.Name),
                    Language = v.Language.Name
                })
                .ToList();

            return result;
        }

        public List<UrlData> GetAlternateLanguageUrls(string nodeId, string pageProviderName)
        {
            // The provider is included in the reference. There is no enabled-language filter and
            // no fallback step.
            var contentReference = new ContentReference(int.Parse(nodeId), pageProviderName);

            IEnumerable<PageData> pageVersions = _contentService.GetLanguageVersions(contentReference).OfType<PageData>();
            List<UrlData> result = pageVersions
                .Select(v => new UrlData
                {
                    RequestUrl = _contentService.GetMasterUrl(contentReference, v.Language.Name),
                    Language = v.Language.Name
                })
                .ToList();

            return result;
        }

        /// <summary>
        /// Check if url exist in CMS or Database.
        /// </summary>
        /// <param name="url">Url to check if exists.</param>
        /// <param name="siteId"></param>
        /// <param name="language"></param>
        /// <param name="ignoreExpired"></param>
        /// <returns>True if url exist in CMS or Database, else false.</returns>
        public bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false)
        {
            // The CMS check runs first, and the database is queried only when the CMS does not
            // claim the URL.
            return UrlExistInCMS(url, siteId, ignoreExpired) || UrlExistInDatabase(url, siteId, language);
        }

        public bool UrlExistInCMS(string url, string siteId, bool ignoreExpired = false)
        {
            // With overriding allowed, this returns false, so no CMS URL ever blocks a save.
            if (GlobalSettings.AllowOverriding)
            {
                //EPiServer Urls are allowed to be overriden in SEO Manager url datas.
                return false;
            }
            // Blank input is treated as not existing, not as an error.
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(siteId))
            {
                _log.Warning("Url or SiteId is null or empty.");
                return false;
            }
            // The URL is routed through the CMS router.
            UrlBuilder urlBuilder = new UrlBuilder(url);
            IContent content = UrlResolver.Current.Route(urlBuilder);

            // With ignoreExpired set, the routed content must be published and have a template. A
            // URL that routes to the start page counts only when its path is exactly "/", so
            // "/en/" routing to the start page does not count.
            return content != null &&  (!ignoreExpired || 
                                       (!new FilterPublished().ShouldFilter(content) && !new FilterTemplate().ShouldFilter(content))) && 
                                        (content.ContentLink.ID != ContentReference.StartPage.ID || urlBuilder.Path.Trim() == "/");
        }

        public bool UrlExistInDatabase(string url, string siteId, string language)
        {
            // Exact RequestUrl match within the site and language. Any status counts.
            IEnumerable<UrlData> urlDatas = _urlRepository.GetUrlDatas(new SearchUrlRequest { RequestUrl = url, SiteId = siteId, LanguageId = language });

            return urlDatas.Any();
        }

        public IEnumerable<UrlData> GetSimpleUrls(string nodeId, string language)
        {
            // 200 records for the node in one language, across all sites.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest { NodeId = nodeId, LanguageId = language, HttpStatus = Constants.OK_200 }).ToList();
        }

        public List<UrlDataExtension> GetUrlDataExtensions(int urlDataId)
        {
            return _urlRepository.GetUrlDataExtensions(urlDataId);
        }

        public IEnumerable<UrlData> GetSitemap(string siteId, bool onlyVisibleInMenu, List<string> onlyThisLanguages)
        {
            // The Select is lazy, so UrlResolver runs only when the caller enumerates the result,
            // and again on each enumeration.
            SiteDefinition siteDefinition = _siteProvider.GetSite(siteId);
            IEnumerable<UrlData> pages = _contentService.GetSiteMapNodes(siteDefinition, true, onlyVisibleInMenu, onlyThisLanguages).Select(
                page => new UrlData
                {
                    Language = page.Language.Name,
                    RequestUrl = UrlResolver.Current.GetUrl(page.ContentLink, page.Language.Name),
                    ModifiedAt = page.Changed,
                    NodeId = page.PageLink.ID.ToString(CultureInfo.InvariantCulture)
                });

            return pages;
        }
        public IEnumerable<UrlData> GetMobileSitemap(string siteId, bool onlyVisibleInMenu, List<string> onlyThisLanguages)
        {
            // Mobile variant. URLs come from the sitemap-specific master URL method instead of
            // UrlResolver.
            SiteDefinition siteDefinition = _siteProvider.GetSite(siteId);
            IEnumerable<UrlData> pages = _contentService.GetMobileSiteMapNodes(siteDefinition, true, onlyVisibleInMenu, onlyThisLanguages).Select(
                page => new UrlData
                {
                    Language = page.Language.Name,
                    RequestUrl = _contentService.GetMasterUrlForSitemap(page.PageLink, page.Language.Name),
                    ModifiedAt = page.Changed,
                    NodeId = page.PageLink.ID.ToString(CultureInfo.InvariantCulture)
                });

            return pages;
        }

        public IEnumerable<UrlData> GetAll()
        {
            // Returns every stored record, whatever its site or status.
            return _urlRepository.GetAllUrlDatas();
        }

        public IEnumerable<UrlData> GetNonCustomURLs(string selectedLanguage, string siteId)
        {
            // Narrows only by language and site, so every status is returned.
            return _urlRepository.GetUrlDatas(new SearchUrlRequest {LanguageId = selectedLanguage, SiteId = siteId}).ToList();
        }

        public void DeleteGoneUrl(int urlDataId)
        {
            // Existence is the only check made before the record is deleted by id.
            UrlData urlData = _urlRepository.GetUrlData(urlDataId);

            if (urlData != null)
            {
                _urlRepository.DeleteUrl(urlDataId);
            }
            else
            {
                _log.Warning($"Could not find the master URL, or master URL is not a 410 URL, when try to delete gone URL [{urlDataId}].");
            }
        }

        public void ClearCacheForUrlProvider()
        {
            // Removing both master keys evicts the regex redirect lists and settings rules for
            // every site.
            CacheManager.Remove(UrlProviderCacheMasterKey);
            CacheManager.Remove(SettingsCacheMasterKey);
        }

        public void ClearCacheForSettingsURLRegexes()
        {
            // Leaves the regex redirect lists cached.
            CacheManager.Remove(SettingsCacheMasterKey);
        }

        public NameValueCollection GetCustomQuerystringParameters(UrlBuilder url)
        {
            // Copies the query parameters except "id" and "epslanguage". For
            // "?id=5&a=1&epslanguage=en" the result is {a=1}. The key comparison is
            // case-sensitive, so "ID" is kept.
            NameValueCollection Parameters = new NameValueCollection();
            foreach (var item in url.QueryCollection)
            {
                string key = (string)item;
                // A repeated key yields its values as one comma-joined string, which is how
                // NameValueCollection's indexer works.
                if (key != "id" && key != "epslanguage")
                {
                    Parameters.Add(key, url.QueryCollection[key]);
                }

            }
            return Parameters;
        }

        public void SetSiteId(string oldSiteName, string newSiteName)
        {
            // Renames the site on stored records. The caches are keyed by site id and are not
            // cleared here.
            _urlRepository.SetSiteId(oldSiteName, newSiteName);
        }
    }
}
