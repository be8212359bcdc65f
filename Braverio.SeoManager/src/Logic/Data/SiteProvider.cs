using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using PageModel = Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// The CMS sites and their languages. A site's id, as the stored URLs carry it, is its name.
    /// </summary>
    [ServiceConfiguration(typeof(ISiteProvider))]
    public class SiteProvider : ISiteProvider
    {
        private readonly ISiteDefinitionRepository _siteDefinitionRepository;
        private readonly ILanguageBranchRepository _languageBranchRepository;
        private readonly IContentLoader _contentLoader;

        public SiteProvider(ISiteDefinitionRepository siteDefinitionRepository, ILanguageBranchRepository languageBranchRepository, IContentLoader contentLoader)
        {
            _siteDefinitionRepository = siteDefinitionRepository;
            _languageBranchRepository = languageBranchRepository;
            _contentLoader = contentLoader;
        }

        public string GetCurrentSiteId()
        {
            return GetCurrentSite()?.Name;
        }

        public SiteDefinition GetCurrentSite()
        {
            return SiteDefinition.Current;
        }

        public List<string> GetAllSiteIds()
        {
            return GetAllSites().Select(s => s.Name).ToList();
        }

        public IEnumerable<SiteDefinition> GetAllSites()
        {
            return _siteDefinitionRepository.List();
        }

        public SiteDefinition GetSite(string siteId)
        {
            return GetAllSites().FirstOrDefault(s => s.Name == siteId);
        }

        /// <summary>
        /// The enabled languages (the CMS enables languages for all sites alike).
        /// </summary>
        public List<PageModel.Language> GetSiteLanguages(string siteId)
        {
            return _languageBranchRepository.ListEnabled()
                .Select(l => new PageModel.Language { LanguageId = l.LanguageID, Culture = l.LanguageID, Name = l.Name })
                .ToList();
        }

        /// <summary>
        /// The site whose start page the content is below (or is); null when it is in none.
        /// </summary>
        public SiteDefinition GetSiteDefinition(ContentReference contentlink)
        {
            var sites = GetAllSites().ToList();
            if (ContentReference.IsNullOrEmpty(contentlink))
            {
                return null;
            }
            var startPages = new[] { contentlink }.Concat(_contentLoader.GetAncestors(contentlink).Select(a => a.ContentLink));
            foreach (var link in startPages)
            {
                var site = sites.FirstOrDefault(s => s.StartPage?.ID == link.ID && string.IsNullOrEmpty(link.ProviderName));
                if (site != null)
                {
                    return site;
                }
            }
            return sites.Count == 1 ? sites[0] : null;
        }

        /// <summary>
        /// True when some host of a site has no language of its own.
        /// </summary>
        public bool DefaultLanguageHasNotBeenSetForAllHosts()
        {
            return GetAllSites().SelectMany(s => s.Hosts).Any(h => h.Language == null);
        }

        /// <summary>
        /// The language of the site's wildcard host, else of its first host with one, else the first enabled language.
        /// </summary>
        public string GetDefaultLanguage(string siteId)
        {
            var hosts = GetSite(siteId)?.Hosts ?? new List<HostDefinition>();
            var host = hosts.FirstOrDefault(h => h.Name == "*" && h.Language != null) ?? hosts.FirstOrDefault(h => h.Language != null);
            return host?.Language.Name ?? _languageBranchRepository.ListEnabled().Select(l => l.LanguageID).FirstOrDefault();
        }
    }
}
