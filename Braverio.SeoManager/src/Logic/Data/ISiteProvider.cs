/*
 * Looks up site definitions and ids: the current site, all sites, one site by id or by content
 * link, a site's languages and default language, and whether any host lacks a default language.
 */
using EPiServer.Web;
using System.Collections.Generic;

namespace Braverio.SeoManager.Logic.Data
{
	using EPiServer.Core;
	using PageModel = modules.BraverioSeoUrl.BasePage;

	public interface ISiteProvider
	{
		string GetCurrentSiteId();

		SiteDefinition GetCurrentSite();

		List<string> GetAllSiteIds();

		IEnumerable<SiteDefinition> GetAllSites();

		SiteDefinition GetSite(string siteId);
		List<PageModel.Language> GetSiteLanguages(string siteId);
		SiteDefinition GetSiteDefinition(ContentReference contentlink);
	    bool DefaultLanguageHasNotBeenSetForAllHosts();
		string GetDefaultLanguage(string siteId);
	}
}
