/*
 * Abstracts the content lookups the module needs. These cover master and friendly URLs of a
 * content item in a language, its language versions and language branch, and the site's default
 * language. They also cover descendants, sitemap pages of a site, path translation and language
 * names.
 */
using System.Collections.Generic;

namespace Braverio.SeoManager.Logic.Core
{
    using EPiServer.Core;
    using EPiServer.DataAbstraction;
    using EPiServer.Web;
    using PageModel = modules.BraverioSeoUrl.BasePage;

    public interface IContentService
	{
        string GetMasterUrl(ContentReference contentLink, string languageId);

		string GetMasterUrlForSitemap(ContentReference contentLink, string languageId);

		string GetContentMasterUrlForSitemap(ContentReference contentLink, string languageId);

		string GetContentMasterUrl(ContentReference contentLink, string languageId);
		string GetContentMasterUrlWithCheckOfFetchData(ContentReference contentLink, string languageId);

		string GetFriendlyURL(ContentReference pageLink, string language);
		string GetFriendlyURL(ContentReference pageLink);

		/// <summary>
		/// Takes loaded PageData rather than a content reference.
		/// </summary>
		string GetSegmentedURL(PageData content, string languageId);

		IEnumerable<IContent> GetLanguageVersions(ContentReference contentLink);
		IEnumerable<IContent> GetContentLanguageVersions(ContentReference contentLink);

		string GetDefaultLanguageIdForSite(ContentReference contentLink);

		LanguageBranch GetLanguageBranch(IContent content);

		/// <summary>
		/// By default the root is included and no language selector is passed.
		/// </summary>
		IEnumerable<IContent> GetDescendents(ContentReference rootContentLink, bool includeRoot = true, LanguageSelector languageSelector = null);
		/// <summary>
		/// Both sitemap methods take the same filters: include the site root or not, keep only
		/// pages visible in menus, and a list of languages to keep.
		/// </summary>
		IEnumerable<PageData> GetSiteMapNodes(SiteDefinition siteDefinition, bool includeRoot, bool onlyVisibleInMenu, List<string> onlyThisLanguages);
		IEnumerable<PageData> GetMobileSiteMapNodes(SiteDefinition siteDefinition, bool includeRoot, bool onlyVisibleInMenu, List<string> onlyThisLanguages);
		string Translate(string path);

		IEnumerable<PageModel.Language> GetLanguages(ContentReference contentLink);

		string GetLanguageName(string languageId);
	}
}
