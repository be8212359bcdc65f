/*
 * Declares admin operations for saving module settings and for adjusting URL records against hosts
 * and site definitions, returning a string or a list.
 */
using System.Collections.Generic;
using EPiServer;
using EPiServer.Web;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.Presentation
{
    public interface IAdminManager
	{
        /// <summary>
        /// Takes eighteen positional arguments, many of them booleans, so callers must keep this
        /// exact order or flags are silently swapped.
        /// </summary>
        string SaveSettings(bool useAlternateLanguageUrlsValue, string fileNotFoundValue, string fileGoneValue, int regExUrlPatternCacheTimeout, List<string> ignoredUrlsValue, Dictionary<string,string> ignoredPatternsValue, bool useEPiServerDefaultUrlFormat, bool enableCanonicalLinkInMVC, bool allowOverriding ,string invalidCharsRegexPattern,  string invalidCharsToRemoveRegexPattern, bool useEPiSimpleUrlAsMasterUrl, bool enableFallbackRedirections, bool disableEventsHandlers, bool disableDefaultRedirection, string hrefLangReplacements, string xDefaultLanguage, bool allowAbsoluteURLs);
        string HandleUrlStrings(string urlString);
        List<UrlData> AddHostToURLs(List<UrlData> urls);
        string GetDifferentSiteUrl(UrlData url, IEnumerable<SiteDefinition> allSites, string currentSite);
	}
}
