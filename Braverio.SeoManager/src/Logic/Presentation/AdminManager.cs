/*
 * Supports the admin screens: it builds edit links for address rows, normalises entered addresses,
 * prefixes addresses with the host of the site they belong to, and saves the settings form. Saving
 * writes the global settings through GlobalSettings.Save and the rewriter settings straight into
 * their Dynamic Data Store record. It then clears the settings caches and the URL provider caches.
 * A failure while saving comes back as the exception message rather than being thrown, and null
 * means success. The static link helper reads the current request through HttpContextHelper, so it
 * needs an active HTTP request.
 */
using EPiServer;
using EPiServer.Data.Dynamic;
using EPiServer.Logging;
using EPiServer.Shell;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.AspNetCore.Mvc.Rendering;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Http;
using System.Web;
using Microsoft.Extensions.DependencyInjection;
using EPiServer.Data;
using Braverio.SeoManager.Logic.Presentation;
using Constants = Braverio.SeoManager.Logic.Common.Constants;


using EPiServer.Framework.DataAnnotations;
using EPiServer.PlugIn;

using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;

namespace Braverio.SeoManager.Logic.Presentation
{
    [ServiceConfiguration(typeof(IAdminManager))]
    public class AdminManager : IAdminManager
    {
        /// <summary>
        /// Used only by SaveSettings, to clear the URL provider caches.
        /// </summary>
        private readonly IUrlProvider _urlProvider;
        /// <summary>
        /// Used only by the instance AddHostToURLs, for the current site id and the site list.
        /// </summary>
        private readonly ISiteProvider _siteProvider;
        /// <summary>
        /// Static and resolved from the service locator when the type is first used, so that the
        /// static GetRelativeEditPopupLink can translate text.
        /// </summary>
        private static IContentService _contentService = ServiceLocator.Current.GetInstance<IContentService>();

        private readonly ILogger _log;


        public AdminManager(IUrlProvider urlProvider, ISiteProvider siteProvider, IContentService contentService)
        {
            _log = LogManager.GetLogger(typeof(AdminManager));
            _urlProvider = urlProvider;
            _siteProvider = siteProvider;
        }

        /// <summary>
        /// The prefix for the edit page and image paths, which are concatenated onto it with no
        /// separator added.
        /// </summary>
        static string ModulesPath = Paths.ToResource("Braverio.Seo.Manager.Package", "");


        /// <summary>
        /// Builds the anchor that opens the edit dialog for one address row. Only fields that are
        /// set go into the query, and the current page's "pn" provider name is carried over.
        /// </summary>
        public static TagBuilder GetRelativeEditPopupLink(UrlData urlData, string heading, bool canBeRedirected)
        {
            TagBuilder lnk = new TagBuilder("A");
            UrlBuilder editUrl = new UrlBuilder(ModulesPath + "EditCustomAddress");

            if (urlData.ObjectId > 0)
            {
                editUrl.QueryCollection.Add(
                    Common.Constants.QuerystringParameterKeys.EditCustomAddress.UrlId,
                    urlData.ObjectId.ToString());
            }

            if (!string.IsNullOrWhiteSpace(urlData.NodeId))
            {
                editUrl.QueryCollection.Add(
                    Common.Constants.QuerystringParameterKeys.EditCustomAddress.NodeId, urlData.NodeId);
            }

            if (!string.IsNullOrWhiteSpace(urlData.RequestUrl))
            {
                editUrl.QueryCollection.Add(
                    Common.Constants.QuerystringParameterKeys.EditCustomAddress.RequestUrl, urlData.RequestUrl);
            }

            if (!string.IsNullOrWhiteSpace(urlData.RedirectUrl))
            {
                // LastIndexOf splits at the final '#', so "/a#b#c" gives the redirect "/a#b" and
                // the hash "c". A trailing '#' gives an empty hash, which is still added.
                int symbolIndex = urlData.RedirectUrl.LastIndexOf('#');
                if (symbolIndex > -1)
                {

                    string redirecturl = urlData.RedirectUrl.Substring(0, symbolIndex);
                    // The hash value is everything after the '#', e.g. "/a#b1x" gives the hash "b1x".
                    string hash = urlData.RedirectUrl.Substring(symbolIndex + 1, urlData.RedirectUrl.Length - symbolIndex - 1);
                    editUrl.QueryCollection.Add(
                   Common.Constants.QuerystringParameterKeys.EditCustomAddress.HashId,
                   hash);

                    editUrl.QueryCollection.Add(
                                    Common.Constants.QuerystringParameterKeys.EditCustomAddress.RedirectUrl, redirecturl);
                }
                else
                {
                    editUrl.QueryCollection.Add(
                                    Common.Constants.QuerystringParameterKeys.EditCustomAddress.RedirectUrl, urlData.RedirectUrl);
                }
            }

            if (!string.IsNullOrWhiteSpace(urlData.Language))
            {
                editUrl.QueryCollection.Add(
                    Common.Constants.QuerystringParameterKeys.EditCustomAddress.Language, urlData.Language);
            }


            // Yields null when the request has no such query key, and then nothing is carried
            // over.
            string providerName = HttpContextHelper.Current.Request.Query[Constants.ProviderNameKey];

            if (!string.IsNullOrWhiteSpace(providerName))
            {
                editUrl.QueryCollection.Add(Constants.ProviderNameKey, providerName);
            }

            // Lists served by the TempUrls controller, whatever its action, open the editor preset
            // to a 302 status.
            if ("TempUrls".Equals(HttpContextHelper.Current.Request.RouteValues["controller"] as string, StringComparison.InvariantCultureIgnoreCase))
            {
                editUrl.QueryCollection.Add("status", "302");
            }


            // The href is set before the branch, and the disabled case below replaces it through
            // the indexer.
            lnk.Attributes.Add("href", editUrl.ToString());
            lnk.AddCssClass("redirectbutton");
            lnk.AddCssClass("editNotFound");

            // Rows that cannot be redirected get "#" in place of the query-built href.
            if (canBeRedirected)
            {
                lnk.InnerHtml.Clear();
                lnk.InnerHtml.AppendHtml($"<img src=\"{ModulesPath}modules/BraverioSeoUrl/img/edit.png\" alt=\"Edit\"/>");
            }
            else
            {
                lnk.InnerHtml.Clear();
                lnk.InnerHtml.AppendHtml($"<img src=\"{ModulesPath}modules/BraverioSeoUrl/img/rd.png\" alt=\"Redirect\"/>");
                lnk.Attributes["href"] = "#";
                lnk.AddCssClass("redirectbuttonDisabled");
                lnk.AddCssClass("tooltip");
                // For rows that cannot be redirected, the caller's heading is discarded and the
                // translated disabled text becomes the title.
                heading = _contentService.Translate("/pages/goneurls/redirectbuttonDisabledText");
            }

            lnk.Attributes.Add("title", heading);
            lnk.TagRenderMode = TagRenderMode.Normal;
            return lnk;
        }

        public string HandleUrlStrings(string urlString)
        {
            bool isRegEx = false;
            urlString = urlString.Trim();
            if (!string.IsNullOrEmpty(urlString))
            {
                isRegEx = urlString.StartsWith("^");
                if (!urlString.StartsWith("/") && !isRegEx && !urlString.StartsWith("http://") &&
                    !urlString.StartsWith("https://"))
                {
                    urlString = "/" + urlString;
                }
                //handle lowercase
                if (!isRegEx)
                {
                    urlString = urlString.ToLowerInvariant();
                }
            }
            return urlString;
        }
        /// <summary>
        /// Returns the host to put in front of a row that belongs to a site other than the current
        /// one. A trailing '/' is stripped so that joining with a rooted path leaves one slash.
        /// Patterns, already absolute addresses, unknown sites and rows of the current site get an
        /// empty string. As a side effect, RequestUrl is trimmed on the passed object.
        /// </summary>
        public string GetDifferentSiteUrl(UrlData url, IEnumerable<SiteDefinition> allSites, string currentSite)
        {
            if (url.IsRegEx)
                return "";

            url.RequestUrl = url.RequestUrl.Trim();
            if (!url.RequestUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) && !url.RequestUrl.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
            {
                SiteDefinition site = allSites.FirstOrDefault(x => x.Name == url.SiteId);

                // The site lookup matches Name to SiteId case-sensitively, while the comparison
                // with currentSite ignores case.
                if (site != null && url.SiteId != null && !url.SiteId.Equals(currentSite, StringComparison.InvariantCultureIgnoreCase))
                {
                    //Try rewrite it
                    if (site.SiteUrl.ToString().EndsWith("/"))
                    {
                        string siteUrl = site.SiteUrl.ToString();
                        return siteUrl.Substring(0, siteUrl.Length - 1);
                    }

                    return site.SiteUrl.ToString();
                }
            }
            return "";
        }
        /// <summary>
        /// Changes the given list in place and returns the same list. Each RequestUrl gains its
        /// site's host only when GetDifferentSiteUrl returns one.
        /// </summary>
        public List<UrlData> AddHostToURLs(List<UrlData> urls)
        {
            var currentSite = _siteProvider.GetCurrentSiteId();
            var allSites = _siteProvider.GetAllSites();
            foreach (var urlData in urls)
            {
                urlData.RequestUrl = GetDifferentSiteUrl(urlData, allSites, currentSite) + urlData.RequestUrl;
            }
            return urls;
        }
        /// <summary>
        /// Prefixes every row with the host unconditionally, including patterns and already
        /// absolute addresses. The list is changed in place and returned.
        /// </summary>
        public static List<UrlData> AddHostToURLs(List<UrlData> urls, string host)
        {
            foreach (var urlData in urls)
            {
                urlData.RequestUrl = host + urlData.RequestUrl;
            }
            return urls;
        }
        public static string AddHostToURL(string url, string host)
        {
            return host + url;
        }

        /// <summary>
        /// Returns null on success or the message of the first exception. Steps finished before a
        /// failure, such as the global save, stay in effect.
        /// </summary>
        public string SaveSettings(bool useAlternateLanguageUrlsValue, string fileNotFoundValue, string fileGoneValue, int regExUrlPatternCacheTimeout, List<string> ignoredUrlsValue, Dictionary<string, string> ignoredPatternsValue, bool useEPiServerDefaultUrlFormat, bool enableCanonicalLinkInMVC, bool allowOverriding, string invalidCharsRegexPattern, string invalidCharsToRemoveRegexPattern, bool useEPiSimpleUrlAsMasterUrl, bool enableFallbackRedirections, bool disableEventsHandlers, bool disableDefaultRedirection, string hrefLangReplacements, string xDefaultLanguage, bool allowAbsoluteURLs)
        {
            string error = null;
            try
            {
                var seoManagerDbProvider = ServiceLocator.Current.GetInstance<Braverio.SeoManager.Logic.PackageInitializer.IBraverioDatabaseProvider>();
                seoManagerDbProvider.RemapStores();

                // The form does not carry SeoManagerIsActive, so the current value is read back
                // into the new record.
                GlobalSettings.Save(new GlobalSettingsDds()
                {
                    FileGone = fileGoneValue,
                    FileNotFound = fileNotFoundValue,
                    RegExUrlPatternCacheTimeout = regExUrlPatternCacheTimeout,
                    UseAlternateLanguageUrls = useAlternateLanguageUrlsValue,
                    UseEPiServerDefaultUrlFormat = useEPiServerDefaultUrlFormat,
                    SeoManagerIsActive = GlobalSettings.SeoManagerIsActive,
                    EnableCanonicalLinkInMVC = enableCanonicalLinkInMVC,
                    AllowOverriding = allowOverriding,
                    UseEPiSimpleUrlAsMasterUrl = useEPiSimpleUrlAsMasterUrl,
                    EnableFallbackRedirections = enableFallbackRedirections,
                    DisableEventsHandlers = disableEventsHandlers,
                    DisableDefaultRedirection = disableDefaultRedirection,
                    AllowAbsoluteURLs = allowAbsoluteURLs,
                    HrefLangReplacements = hrefLangReplacements,
                    XDefaultLanguage = xDefaultLanguage
                });

                _log.Debug($"Updated SeoManagerGlobalSettings with values: UseAlternateLanguageUrls:{useAlternateLanguageUrlsValue}, FileNotFound:{fileNotFoundValue}, FileGone:{fileGoneValue}, RegExUrlPatternCacheTimeout:{regExUrlPatternCacheTimeout},  UseEPiServerDefaultUrlFormat: {useEPiServerDefaultUrlFormat}");

                GlobalSettings.DeleteFromCache();

                // ReplacementChar is not set here and is filled in from the stored record below.
                UrlRewriterSettingsDds settings = new UrlRewriterSettingsDds()
                {
                    IgnoreUrl = ignoredUrlsValue,
                    IgnorePattern = ignoredPatternsValue,
                    InvalidCharsRegexPattern = invalidCharsRegexPattern,
                    InvalidCharsToRemoveRegexPattern = invalidCharsToRemoveRegexPattern
                };

                // If the store does not exist, GetStore returns null and the next call throws.
                // Like any failure here, that becomes the returned message.
                var store = DynamicDataStoreFactory.Instance.GetStore(Constants.DynamicDataStoreSettings.UrlRewriterSettingStoreKey);
                // First() throws when the store is empty, which means the rewriter settings must
                // already have been seeded. The screen does not edit ReplacementChar, so the stored
                // one is kept.
                UrlRewriterSettingsDds oldSettings = store.LoadAll<UrlRewriterSettingsDds>().First();
                settings.ReplacementChar = oldSettings.ReplacementChar;
                // Saving with the old Id replaces the existing record instead of adding a second
                // one, keeping the single record that seeding and migration read with LoadAll.
                store.Save(settings, oldSettings.Id);
                _log.Debug($"Updated SEO Toolbox SeoManagerUrlRewriterSettings");


                //Portal caching
                UrlRewriterSettings.DeleteFromCache();

                // let's clear dictionaryurl and patternurl cache too
                _urlProvider.ClearCacheForUrlProvider();
                // Both URL provider caches are cleared after the rewriter record is saved, so they
                // are rebuilt from the new patterns and ignore lists.
                _urlProvider.ClearCacheForSettingsURLRegexes();
            }
            catch (Exception e)
            {
                // Only the message is kept. The exception is not logged and nothing already saved
                // is rolled back.
                error = e.Message;
            }

            return error;
        }

    }
}
