/*
 * Holds shared values: HTTP status codes, a URL validation pattern, a cache key format, license
 * messages, query string names, and the dynamic data store names and field names used for URL
 * records and settings.
 */
using Braverio.SeoManager.Logic.Common.Configuration;

namespace Braverio.SeoManager.Logic.Common
{
	public static class Constants
    {
	    /// <summary>
	    /// Format string whose {0} is filled by callers, e.g. "x" gives "SiteUrls_x".
	    /// </summary>
	    public const string AdminTreeSiteUrlsCacheKey = "SiteUrls_{0}";

	    public const int OK_200 = 200;
        public const int PERMANENT_REDIRECT_301 = 301;
        public const int TEMP_REDIRECT_302 = 302;
		public const int NOT_FOUND_404 = 404;
		public const int GONE_410 = 410;
		/// <summary>
		/// Anchored pattern of 1 to 255 characters, using only ASCII letters, digits, hyphen,
		/// underscore, tilde, slash and dot. E.g. "/about-us" matches, while "/om oss" fails on the
		/// space and an empty string fails on length.
		/// </summary>
		public const string UrlRegex = @"^[A-Za-z0-9\-_~/\.]{1,255}$";
		public const string UrlAllowedCharactersFriendly = @"A-Z, a-z, -, _";

		public const string ProviderNameKey = "pn";

		public const string UnlicensedVersion = "This site is using an unlicensed version of the SEO Toolbox by Telsavex";
		public const string TestVersion = "This site is using a test version of the SEO Toolbox by Telsavex";

		public static class Routing
		{
			public static string CanonicalLinksKey = "seomanagercanonicalurl";
		}

		/// <summary>
		/// These members are static fields rather than const, so they are read at run time and an
		/// assignment anywhere changes them for every caller.
		/// </summary>
		public static class DynamicDataStoreSettings
		{
			public static string UrlDatasStoreKey = "SeoManagerUrlDatas";
			public static string UrlDataExtensionsStoreKey = "SeoManagerUrlDataExtensions";
			public static string UnhandledRequestsStoreKey = "SeoManagerUnhandledRequests";
			public static string UrlRewriterSettingStoreKey = "SeoManagerUrlRewriterSettings";
			public static string SeoManagerEPiSettingsStoreKey = "SeoManagerEPiSettings";
			public static string SeoManagerGlobalSettingsStoreKey = "SeoManagerGlobalSettings";

			/// <summary>
			/// Store field names for URL records; LanguageId maps to the field named "Language",
			/// not "LanguageId".
			/// </summary>
			public static class UrlDatasFieldKeys
			{
				public static string ObjectId = "ObjectId";
				public static string SiteId = "SiteId";
				public static string CustomSetting = "CustomSetting";
				public static string LanguageId = "Language";
				public static string RequestUrl = "RequestUrl";
				public static string IsMaster = "IsMaster";
				public static string PageProvider = "PageProvider";
				public static string IsRegEx = "IsRegEx";
				public static string MasterId = "MasterId";
				public static string HttpStatus = "HttpStatus";
				public static string NodeId = "NodeId";
				public static string NodeIdPath = "NodeIdPath";
				public static string RouteUrl = "RouteUrl";
				public static string RedirectUrl = "RedirectUrl";
				public static string ModifiedAt = "ModifiedAt";
				public static string CreatedAt = "CreatedAt";
				public static string ExcludeFromSitemap = "ExcludeFromSitemap";
				public static string LanguageSegment = "LanguageSegment";
			}

			public static class UrlDataExtensionsFieldKeys
			{
				public static string ObjectId = "ObjectId";
				public static string UrlDataId = "UrlDataId";
				public static string Name = "Name";
				public static string Value = "Value";
			}

			/// <summary>
			/// Same four field names and values as UrlDataExtensionsFieldKeys.
			/// </summary>
			public static class UnhandledRequestsFieldKeys
			{
				public static string ObjectId = "ObjectId";
				public static string UrlDataId = "UrlDataId";
				public static string Name = "Name";
				public static string Value = "Value";
			}
		}

		/// <summary>
		/// Query string parameter names, all lower case.
		/// </summary>
		public static class QuerystringParameterKeys
		{
			public static class EditCustomAddress
			{
				public static string RedirectUrl = "redirecturl";
				public static string RequestUrl = "requesturl";
				public static string UrlId = "urlid";
				public static string NodeId = "nodeid";
				public static string Language = "language";
				public static string HashId = "hashid";
			}
		} 

		/// <summary>
		/// These two are const, so their values are compiled into callers.
		/// </summary>
		public static class SiteMap
		{
			public const string ExcludeFromSiteMapPropertyName = "ExcludeFromSitemap";
			public const string ExcludeFromMobileSiteMapPropertyName = "ExcludeFromMobileSitemap";
		}
	}
}
