/*
 * Stores URL records and their extensions. Queries run by search request, or by site, status,
 * language and filters with paging through count, skip and an out total. It also offers
 * single-record reads, updates, deletes and an XML export.
 */
using System.Collections.Generic;

namespace Braverio.SeoManager.Logic.Data
{
	public interface IUrlRepository
	{
		IEnumerable<UrlData> GetRegExURLs(string siteId);

		IEnumerable<UrlData> GetAllRegExRedirects(string siteId);

		IEnumerable<UrlData> GetUrlDatas(SearchUrlRequest request);

		/// <summary>
		/// Same query as the overload above, but it also returns the total match count through
		/// totalNumber.
		/// </summary>
		IEnumerable<UrlData> GetUrlDatas(SearchUrlRequest request, out int totalNumber);

		string GetAllURLsAsXML();

		UrlData GetUrlData(int urlDataId);

		void UpdateUrl(UrlData urlData);
        List<UrlData> GetUrlDatas(string siteId, int httpStatus, string language, List<string> urlFilters, int count, out int totalNumber, int skip);
		List<UrlDataExtension> GetUrlDataExtensions(int urlDataId);
		UrlDataExtension GetUrlDataExtension(int urlDataExtensionId);
		void CreateUrlDataExtension(UrlDataExtension urlDataExtension);

		void UpdateUrlDataExtension(UrlDataExtension urlDataExtension);

		void DeleteUrlDataExtension(UrlDataExtension urlDataExtension);

		void DeleteUrl(int objectId);

		bool DeleteAllUrls();
		/// <summary>
		/// By default no provider, language or site filter is passed, customSetting is -1 and all
		/// is false.
		/// </summary>
		void DeleteUrls(int httpStatus, string pageProvider = null, string language = null, string siteId = null,
		                int customSetting = -1, bool all = false);
        void DeleteDirectlyAllCustomUrlsWithStatus(int httpStatus, string pageProvider = null, string siteId = null);
        List<UrlData> GetAllUrlDatas();

		string GetSeoManagerSiteName(int startPageId);
		/// <summary>
		/// Replaces the old site name with the new one on stored records.
		/// </summary>
		void SetSiteId(string oldSiteName, string newSiteName);
		void PopulateDataExtensions(UrlData urlData);
	}

	/// <summary>
	/// Two values, GROUP and USER.
	/// </summary>
	public enum UserType
	{
		GROUP,

		USER
	}
}
