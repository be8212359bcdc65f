using EPiServer;
using EPiServer.Web;
using System.Collections.Generic;
using System.Collections.Specialized;
using EPiServer.Core;

namespace Braverio.SeoManager.Logic.Core
{
    using Data;

    /// <summary>
    /// Contract for stored url records: lookup, save, delete, archive and sitemap listing. Most
    /// calls are scoped by site id and optionally by page provider and language.
    /// </summary>
    public interface IUrlProvider
	{
		/// <summary>
		/// Gets the canonical link i.e. the master url for this page/language.
		/// </summary>
		/// <param name="baseUrl">the site url e.g. http://www.foo.foo </param>
		/// <param name="targetPageLink">the page we should find the url for</param>
		/// <param name="languageId">the language version of the page</param>
		/// <returns></returns>
		string GetCanonicalLink(string baseUrl, ContentReference targetPageLink, string languageId);

        /// <summary>
        /// Content counterpart of GetCanonicalLink, taking any content reference instead of a page.
        /// </summary>
        string GetContentCanonicalLink(string baseUrl, ContentReference targetContentLink, string languageId);

		/// <summary>
		/// Check if the specified url is already in use.
		/// Only approved urls are checked, so if a url is added it wont be checked before it's approved.
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false);

        /// <summary>
		/// Gets the urldata for the requested url from the specified token, but only for requests
		/// needing redirection. If no url found, return null. E.g. 200 OK/2xx.
		/// </summary>
		/// <param name="urlString">url string specified</param>
		/// <param name="siteId">token is the user key to filter the urls for</param>
		/// <returns>UrlData</returns>
		UrlData GetRequestUrlData(string urlString, string siteId);

		/// <summary>
		/// Gets the ContentData for the Request
		/// </summary>
		/// <returns></returns>
		IContent GetSimpleAddressTargetPage(string siteId, string pageProvider, UrlData storedRedirect);
        /// <summary>
        /// Same lookup as GetSimpleAddressTargetPage, but returns ContentData.
        /// </summary>
        ContentData GetSimpleAddressTargetContent(string siteId, string pageProvider, UrlData storedRedirect);
		/// <summary>
		/// Returns a collection of url datas for the specified node.
		/// </summary>
		/// <param name="nodeId">Selected node</param>
		/// <returns>List of url datas</returns>
		IEnumerable<UrlData> GetUrlData(string nodeId);

		/// <summary>
		/// Get all regexes redirects
		/// </summary>
		/// <param name="siteId">The site id</param>
		/// <returns>A list of url datas</returns>
		IEnumerable<UrlData> GetAllRegExRedirects(string siteId);

		void ClearSettingsRegexesCache(string siteId);

		/// <summary>
		/// Returns a complete url list of all regex urls.
		/// </summary>
		/// <param name="siteId"></param>
		/// <returns></returns>
		IEnumerable<UrlData> GetRegExURLs(string siteId);
		/// <summary>
		/// Overload with a urlFilter; maxHits caps the number of results.
		/// </summary>
		IEnumerable<UrlData> GetMasterUrlDatas(string language, string siteId, string urlFilter, int maxHits);
		UrlData GetCustom301(UrlBuilder requestUrl, string siteId, string providerName);
		UrlData GetCustom301UrlData(UrlBuilder requestUrl, string siteId, string providerName);
		UrlData GetNotFound404(UrlBuilder requestUrl, string siteId);
		UrlData GetGone410(UrlBuilder requestUrl, string siteId);
		/// <summary>
		/// targetPage is passed by ref, so the call can replace the caller's content variable along with
		/// returning the record.
		/// </summary>
		UrlData GetAnyUrl(UrlBuilder requestUrl, string siteId, string providerName, ref IContent targetPage);
		UrlData GetAnyRequestUrlData(string urlString, string queryString, string siteId, string pageProvider);
		/// <summary>
		/// Both targetPage and targetContent are ref, so either may be replaced by the call.
		/// </summary>
		UrlData GetRegexUrl(UrlBuilder requestUrl, string siteId, string providerName, ref PageData targetPage, ref IContent targetContent);
		IEnumerable<UrlData> GetUrlData(SearchUrlRequest request);

		IEnumerable<UrlData> GetMasterUrlDatas(string language, string siteId, int maxHits);
		/// <summary>
		/// Paged with count and skip. totalNumbers is an out value, so it is always assigned when
		/// the call returns.
		/// </summary>
		IEnumerable<UrlData> GetCustomUrlDatas(string language, string urlFilter, UrlFilterFacets filterFacet, int count, string siteId, out int totalNumbers, string providerName, int skip, int httpStatus);
		IEnumerable<UrlData> GetAllCustomUrlDatas(string siteId, int httpStatus);
		IEnumerable<UrlData> GetAll410UrlDatas(string siteId);
		IEnumerable<UrlData> GetAll404UrlDatas(string siteId);
        IEnumerable<HttpStatusCount> GetHttpStatusCount();
        int GetAllUrlsCount();

        IEnumerable<UrlData> GetRedirectUrlData(string nodeId, string language);

		/// <summary>
		/// Check if the specified url exist in any content item. 
		/// Only approved urls are checked, so if a url is added it wont be checked before it's approved.
		/// </summary>
		/// <param name="url">The url to check against</param>
		/// <param name="siteId">The site id</param>
		/// <param name="ignoreExpired">If expired files should be considered existing</param>
		/// <returns></returns>
		bool UrlExistInCMS(string url, string siteId, bool ignoreExpired = false);

        /// <summary>
        /// Check if the specified url exist in any content item. 
        /// Only approved urls are checked, so if a url is added it wont be checked before it's approved.
        /// </summary>
        /// <param name="url">The url to check against</param>
        /// <param name="siteId">The site id</param>
        /// <param name="language">language</param>
        /// <returns></returns>
        bool UrlExistInDatabase(string url, string siteId, string language);

		/// <summary>
		/// Archive all urls starting or ending with the nodes name.
		/// </summary>
		/// <param name="pageId"></param>
		void ArchivePage(int pageId);

        /// <summary>
        /// Per-language variant of ArchivePage.
        /// </summary>
        void ArchivePageLanguage(int pageId, string language);

        /// <summary>
        /// Get the master url for the specified content
        /// </summary>
        /// <param name="contentLink"></param>
        /// <param name="languageId"></param>
        /// <returns></returns>
        UrlData GetMasterUrlData(ContentReference contentLink, string languageId, UrlDataLoadOptions loadOptions, string pageProvider);
		/// <summary>
		/// totalNumber is an out value and is always assigned. The second overload adds urlFilter.
		/// </summary>
		IEnumerable<UrlData> GetGoneMasterUrlData(string siteId, string language, int maxHits, out int totalNumber, int skip, string providerName);
        IEnumerable<UrlData> GetGoneMasterUrlData(string siteId, string language, string urlFilter, int maxHits, out int totalNumber, int skip, string providerName);

        /// <summary>
        /// Note the differing parameter order: skip comes before totalNumber here and after it in
        /// the filtered overload.
        /// </summary>
        IEnumerable<UrlData> GetNotFoundUrlData(string siteId, string language, int maxHits, int skip, out int totalNumber);
        IEnumerable<UrlData> GetNotFoundUrlData(string siteId, string language, List<string> urlFilters, int maxHits, out int totalNumber, int skip);

        IEnumerable<UrlData> GetAll();

        UrlData GetUrlData(int id);

        void ArchiveUrls(List<UrlData> urlDatas);

		void SaveUrlData(UrlData urlData);

		/// <summary>
		/// Both collision checks default to true; pass false to skip the CMS or database check.
		/// </summary>
		void SaveUrlDataWithCollideCheck(UrlData urlData, bool checkCmsForCollision = true, bool checkDatabaseForCollision = true);

		/// <summary>
		/// Takes the record's int id.
		/// </summary>
		void DeleteUrlData(int urlId);

		bool DeleteAllUrls();
		/// <summary>
		/// Only httpStatus is required. The other filters default to null, customSetting to -1, and
		/// all to false.
		/// </summary>
		void DeleteUrls(int httpStatus, string pageProvider = null, string language = null, string siteId = null,
		                int customSetting = -1, bool all = false);
        void DeleteDirectlyAllCustomUrlsWithStatus(int httpStatus, string pageProvider = null, string siteId = null);
		void DeleteUrlDataThatCollideWithPage(ContentReference rootPageLink);

		void SaveUrlDataExtension(UrlDataExtension urlDataExtension);
		void DeleteUrlDataExtension(UrlDataExtension urlDataExtension);
		List<UrlData> GetAlternateLanguageUrls(string nodeId);
		List<UrlData> GetAlternateLanguageUrls(ContentReference contentReference);
		List<UrlData> GetAlternateLanguageUrlsForSitemap(string nodeId);
		IEnumerable<UrlData> GetSimpleUrls(string nodeId, string language);
		List<UrlDataExtension> GetUrlDataExtensions(int urlDataId);
		IEnumerable<UrlData> GetSitemap(string siteId, bool onlyVisibleInMenu, List<string> onlyThisLanguages);
		IEnumerable<UrlData> GetMobileSitemap(string siteId, bool onlyVisibleInMenu, List<string> onlyThisLanguages);

		/// <summary>
		/// Gets a regex redirect if any match the string
		/// </summary>
		/// <param name="requestUrl">The url to match against</param>
		/// <param name="siteId">Site guid</param>
		/// <returns>A url data object</returns>
		UrlData GetMatchingRegExRedirect(UrlBuilder requestUrl, string siteId);

		UrlData GetMatchingRegExRule(UrlBuilder requestUrl, string siteId);

		IEnumerable<UrlData> GetNonCustomURLs(string selectedLanguage, string siteId);

		void DeleteGoneUrl(int urlDataId);
        NameValueCollection GetCustomQuerystringParameters(UrlBuilder url);
        void ClearCacheForUrlProvider();
        void SetSiteId(string oldSiteName, string newSiteName);
        IEnumerable<UrlData> CreateUrlDatasForPages(IEnumerable<IContent> allPages, int httpStatus);
        IEnumerable<UrlData> CreateSegmentedUrlDatasForPages(IEnumerable<IContent> allPages, int httpStatus);
        /// <summary>
        /// Batch form with the same collision defaults as SaveUrlDataWithCollideCheck.
        /// </summary>
        void SaveUrlDatas(IEnumerable<UrlData> urlDatas, bool checkCmsForCollision = true, bool checkDatabaseForCollision = true);
        TargetUrl GetTargetUrlForEPiServerPage(UrlData url, string providerName);
		void ClearCacheForSettingsURLRegexes();
        /// <summary>
        /// Same parameters and out contract as GetCustomUrlDatas.
        /// </summary>
        IEnumerable<UrlData> GetCustomUrlDatasLINQ(string language, string urlFilter, UrlFilterFacets filterFacet, int count, string siteId, out int totalNumbers, string providerName, int skip, int httpStatus);
    }

    /// <summary>
    /// Defines what urls are searched for in the
    /// </summary>
    public enum UrlFilterFacets
    {
        /// <summary>
        /// AllUrls applies no redirect or regex filter.
        /// </summary>
        AllUrls,
        NoneRedirectedUrls,
        RedirectedUrls,
        RegExPatternUrls
    }
}
