/*
 * Answers content questions for the rest of the module by delegating to the CMS. URLs come from
 * the UrlResolver, language versions and descendants come from the content repository, language
 * names come from the language branch repository, and site default languages come from the site
 * provider. GetSiteMapNodes and GetMobileSiteMapNodes filter the output of GetDescendents.
 * GetLanguages builds on GetContentLanguageVersions and GetLanguageName. No state is kept beyond
 * the three injected services, so calls can be made in any order.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.Framework.Localization;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Data;
using PageModel = Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Content lookups through the CMS: the URLs of content in a language, its language versions,
    /// descendants and the pages of a site's sitemap.
    /// </summary>
    [ServiceConfiguration(typeof(IContentService))]
    public class ContentService : IContentService
    {
        private readonly IContentRepository _contentRepository;
        private readonly ILanguageBranchRepository _languageBranchRepository;
        private readonly ISiteProvider _siteProvider;

        public ContentService(IContentRepository contentRepository, ILanguageBranchRepository languageBranchRepository, ISiteProvider siteProvider)
        {
            _contentRepository = contentRepository;
            _languageBranchRepository = languageBranchRepository;
            _siteProvider = siteProvider;
        }

        /// <summary>
        /// Fetched from the service locator on every access rather than injected. Every URL method
        /// in this class goes through it.
        /// </summary>
        private static UrlResolver UrlResolver
        {
            get { return ServiceLocator.Current.GetInstance<UrlResolver>(); }
        }

        /// <summary>
        /// The page's URL in the language, as the CMS builds it.
        /// </summary>
        public string GetMasterUrl(ContentReference contentLink, string languageId)
        {
            return UrlResolver.GetUrl(contentLink, languageId);
        }

        public string GetMasterUrlForSitemap(ContentReference contentLink, string languageId)
        {
            return GetMasterUrl(contentLink, languageId);
        }

        public string GetContentMasterUrlForSitemap(ContentReference contentLink, string languageId)
        {
            return GetContentMasterUrl(contentLink, languageId);
        }

        /// <summary>
        /// The URL of any content (pages, media, catalogue content) in the language.
        /// </summary>
        public string GetContentMasterUrl(ContentReference contentLink, string languageId)
        {
            return UrlResolver.GetUrl(contentLink, languageId);
        }

        /// <summary>
        /// As GetContentMasterUrl; for a page that fetches its data from another page, that page's URL.
        /// </summary>
        public string GetContentMasterUrlWithCheckOfFetchData(ContentReference contentLink, string languageId)
        {
            // Falls through to the content's own URL when TryGet fails in that language, when the
            // link type isn't fetch-data, or when the "PageShortcutLink" property is missing,
            // isn't a reference or is empty. Only the fetch-data case resolves the other page's
            // URL instead.
            if (_contentRepository.TryGet(contentLink, new LanguageSelector(languageId), out PageData page)
                && page.LinkType == PageShortcutType.FetchData
                && page.Property["PageShortcutLink"]?.Value is ContentReference fetchFrom
                && !ContentReference.IsNullOrEmpty(fetchFrom))
            {
                return GetContentMasterUrl(fetchFrom, languageId);
            }
            return GetContentMasterUrl(contentLink, languageId);
        }

        public string GetFriendlyURL(ContentReference pageLink, string language)
        {
            return UrlResolver.GetUrl(pageLink, language);
        }

        public string GetFriendlyURL(ContentReference pageLink)
        {
            return UrlResolver.GetUrl(pageLink);
        }

        /// <summary>
        /// The page's path of URL segments below its site's start page in the language.
        /// </summary>
        public string GetSegmentedURL(PageData content, string languageId)
        {
            // Resolves through the same UrlResolver call as GetMasterUrl, passing the page's own
            // content link.
            return UrlResolver.GetUrl(content.ContentLink, languageId);
        }

        public IEnumerable<IContent> GetLanguageVersions(ContentReference contentLink)
        {
            // Loads only page language branches and casts them to IContent.
            // GetContentLanguageVersions below covers every content type.
            return _contentRepository.GetLanguageBranches<PageData>(contentLink).Cast<IContent>();
        }

        public IEnumerable<IContent> GetContentLanguageVersions(ContentReference contentLink)
        {
            return _contentRepository.GetLanguageBranches<IContent>(contentLink);
        }

        public string GetDefaultLanguageIdForSite(ContentReference contentLink)
        {
            var site = _siteProvider.GetSiteDefinition(contentLink);
            // Null when the content belongs to no site definition; otherwise the default language
            // the provider gives for that site's name.
            return site == null ? null : _siteProvider.GetDefaultLanguage(site.Name);
        }

        public LanguageBranch GetLanguageBranch(IContent content)
        {
            // Content that isn't an ILocale, or has no language, gives null without touching the
            // repository.
            var language = (content as ILocale)?.Language;
            return language == null ? null : _languageBranchRepository.Load(language.Name);
        }

        /// <summary>
        /// The content below the root in every language it has, the root first when asked for.
        /// </summary>
        public IEnumerable<IContent> GetDescendents(ContentReference rootContentLink, bool includeRoot = true, LanguageSelector languageSelector = null)
        {
            // The descendant list is materialised so the root can be put at index 0, ahead of its
            // descendants. Because the method yields, nothing is loaded until the result is
            // enumerated.
            var links = _contentRepository.GetDescendents(rootContentLink).ToList();
            if (includeRoot)
            {
                links.Insert(0, rootContentLink);
            }
            foreach (var link in links)
            {
                // With a selector, each link yields at most one version, and links that don't
                // exist in that language are skipped. Without one, every language branch of each
                // link is yielded. For example, a root with two descendants, each in two
                // languages, gives six items when includeRoot is true.
                if (languageSelector != null)
                {
                    if (_contentRepository.TryGet(link, languageSelector, out IContent content))
                    {
                        yield return content;
                    }
                    continue;
                }
                foreach (var version in _contentRepository.GetLanguageBranches<IContent>(link))
                {
                    yield return version;
                }
            }
        }

        /// <summary>
        /// The site's published pages that have a template and are not excluded from the sitemap,
        /// in each of the languages asked for.
        /// </summary>
        public IEnumerable<PageData> GetSiteMapNodes(SiteDefinition siteDefinition, bool includeRoot, bool onlyVisibleInMenu, List<string> onlyThisLanguages)
        {
            // One FilterPublished instance is reused for every page. GetDescendents is called
            // without a selector, so each language version is checked separately. A null or empty
            // language list keeps all languages; ["en", "sv"] keeps only those branches.
            var published = new FilterPublished();
            return GetDescendents(siteDefinition.StartPage, includeRoot).OfType<PageData>()
                .Where(p => onlyThisLanguages == null || onlyThisLanguages.Count == 0 || onlyThisLanguages.Contains(p.Language.Name))
                .Where(p => !onlyVisibleInMenu || p.VisibleInMenu)
                .Where(p => p.HasTemplate() && !published.ShouldFilter(p) && !p.ShouldBeExcludedFromSitemap());
        }

        public IEnumerable<PageData> GetMobileSiteMapNodes(SiteDefinition siteDefinition, bool includeRoot, bool onlyVisibleInMenu, List<string> onlyThisLanguages)
        {
            // A page is dropped only when that property holds the bool true. A missing or non-bool
            // value keeps it.
            return GetSiteMapNodes(siteDefinition, includeRoot, onlyVisibleInMenu, onlyThisLanguages)
                .Where(p => !(p[Common.Constants.SiteMap.ExcludeFromMobileSiteMapPropertyName] is bool excluded && excluded));
        }

        public string Translate(string path)
        {
            return LocalizationService.Current.GetString(path);
        }

        /// <summary>
        /// The languages the content exists in.
        /// </summary>
        public IEnumerable<PageModel.Language> GetLanguages(ContentReference contentLink)
        {
            // One entry per language version, with versions lacking a language skipped. The
            // language name serves as both id and culture.
            return GetContentLanguageVersions(contentLink)
                .Select(c => (c as ILocale)?.Language?.Name)
                .Where(l => l != null)
                .Select(l => new PageModel.Language { LanguageId = l, Culture = l, Name = GetLanguageName(l) });
        }

        public string GetLanguageName(string languageId)
        {
            // When Load returns null, the id itself is used, so an unknown "xx" is shown as "xx".
            return _languageBranchRepository.Load(languageId)?.Name ?? languageId;
        }
    }
}
