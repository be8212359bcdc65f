/*
 * Supplies the SEO manager's site tree view for catalog content. GetDefaultViewModel builds a
 * model with translated headings and the site's languages. PopulateSelectedNode fills that model
 * with the chosen node's URL, status, and its previous, canonical and alternate URLs, and
 * ClearSelectedNode resets those node fields. Node ids come in either as a number or as
 * "childId_parentId", and only the part before the underscore is used as the catalog content id.
 * Canonical URLs are built from each language version's SEO URI and merged into the URL data
 * loaded from UrlProvider, and AdminManager then adds the host to them.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Web;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.Commerce.Models;
using System.Collections.Generic;
using System.Linq;

namespace Braverio.SeoManager.Commerce.Logic.Common
{
	public class CommerceSiteTreeViewHandler : BaseAdminPageViewHandler, ISiteTreeViewHandler
	{
        /// <summary>
        /// Reports the catalog provider name, the same value used as the provider when this class
        /// builds ContentReferences.
        /// </summary>
        public string Name
        {
            get
            {
                return CommerceConstants.PageProvider;
            }
        }

        public CommerceSiteTreeViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService) :
            base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
		{
			BaseTranslationPath = "/pages/sitetree/";
		}

		public string TranslateKeyword(string keyword)
		{
			return Translate(keyword);
		}

		/// <summary>
		/// Returns a model with empty URL lists, sitemap inclusion on, and every heading and button
		/// label translated; Languages comes from the site identified by siteId.
		/// </summary>
		public SiteTreeViewModel GetDefaultViewModel(string siteId)
		{
			var model = new SiteTreeViewModel
			{
				SelectedNodePreviousUrls = new List<UrlData>(),
				SelectedNodeAlternateUrls = new List<UrlData>(),
				SelectedNodeCanonicalUrls = new List<UrlData>(),
				SelectedNodeExcludeFromSitemap = false,
				HeadingCurrentUrl = Translate("currenturl"),
				HeadingStatusCode = Translate("statuscode"),
				HeadingPreviousUrls = Translate("previousurls"),
				HeadingAlternateUrls = Translate("alternateUrls"),
				HeadingCanonicalUrls = Translate("canonicalUrls"),
				HeadingSitemapInclude = Translate("sitemapinclude"),
				HeadingLanguage = Translate("language"),
				HeadingDelete = Translate("headingdelete"),
				AreYouSure = Translate("areyousure"),
				ButtonEditText = Translate("edit", Global: true),
				ButtonFilterText = Translate("filter", Global: true),
				ButtonAddUrlsText = Translate("addUrls"),
				ButtonSaveText = Translate("save"),
				HeadingUrl = Translate("url", Global: true),
				TreeViewText = Translate("treeview"),
				TableViewText = Translate("tableview"),
                Languages = GetSiteLanguages(siteId)
			};
			model.LanguageTranslations = GetLanguageTranslations();
			model.PatternLinkWarning = Translate("patternlinkwarning");
			return model;
		}
		
		/// <summary>
		/// Leaves the model untouched when nodeId is null or empty. Otherwise it loads the node's
		/// master URL data in the given language, including previous and simple URLs, and copies
		/// the URL, status, canonical, alternate and previous URLs and the sitemap flag onto the
		/// model.
		/// </summary>
		public SiteTreeViewModel PopulateSelectedNode(SiteTreeViewModel model, string nodeId, string language)
		{
			if (!string.IsNullOrEmpty(nodeId))
			{
                int id;
				// Ids of the form "childId_parentId" keep only the child part, so "42_7" resolves
				// to content 42; int.Parse throws if that part is not numeric.
				if(nodeId.Contains("_"))
                {
					id = int.Parse(nodeId.Substring(0, nodeId.IndexOf("_")));
                }
				else
                {
					id = int.Parse(nodeId);
				}
				// Giving the reference the catalog provider name makes the id address catalog
				// content rather than ordinary pages.
				ContentReference contentLink = new ContentReference(id, CommerceConstants.PageProvider);
				UrlData urlData = UrlProvider.GetMasterUrlData(contentLink, language,
					new UrlDataLoadOptions
					{
						LoadPreviousUrls = true,
						LoadSimpleUrls = true
					}, CommerceConstants.PageProvider);
				model.SelectedNodeUrl = urlData.RequestUrl;
				// The status is written with the invariant culture, so the text does not vary with
				// the server's locale.
				model.SelectedNodeUrlType =
					urlData.HttpStatus.ToString(
						System.Globalization.CultureInfo.InvariantCulture);

                // Only language versions that are catalog content are kept; they feed both the
                // canonical list here and the alternate list below.
                var languageVersions = _contentService.GetContentLanguageVersions(contentLink).OfType<CatalogContentBase>().ToList();

                string site = _SiteProvider.GetSiteDefinition(contentLink).Name;
                // Each version with a non-empty SEO URI adds a canonical URL: the master language
                // gets "/boots", and other languages get a language prefix, such as "/sv/boots".
                foreach (CatalogContentBase languageVersion in languageVersions)
                {
                    var canonicalPath = languageVersion.GetSeoUri();
                    if (!string.IsNullOrEmpty(canonicalPath))
                    {
                        urlData.CanonicalUrls.Add(new UrlData
                        {
                            RequestUrl = languageVersion.Language == languageVersion.MasterLanguage ? $"/{canonicalPath}" : $"/{languageVersion.Language.Name}/{canonicalPath}",
                            Language = languageVersion.Language.Name,
                            SiteId = site
                        });
                    }
                }

                model.SelectedNodeAlternateUrls = GetAlternateLanguageUrls(contentLink, languageVersions);
				// Canonical URLs are first gathered into urlData, so the host is added to both the
				// loaded and the newly built ones in a single call.
				model.SelectedNodeCanonicalUrls = AdminManager.AddHostToURLs(urlData.CanonicalUrls).ToList();
				model.SelectedNodePreviousUrls = AdminManager.AddHostToURLs(urlData.PreviousUrls).ToList();
				model.SelectedNodeExcludeFromSitemap = urlData.ExcludeFromSitemap;
			}
			return model;
		}

		/// <summary>
		/// Resets every selected-node field so the view shows no node, and returns the same model
		/// instance.
		/// </summary>
		public SiteTreeViewModel ClearSelectedNode(
			SiteTreeViewModel model)
		{
			model.SelectedNodeUrl = string.Empty;
			model.SelectedNodeUrlType = string.Empty;
			model.SelectedNodeFriendlyName = string.Empty;
			// A cleared node shows as included in the sitemap, as the default model starts.
			model.SelectedNodeExcludeFromSitemap = false;
			model.SelectedNodePreviousUrls = new List<UrlData>();
			model.SelectedNodeAlternateUrls = new List<UrlData>();
			model.SelectedNodeCanonicalUrls = new List<UrlData>();
			return model;
		}

		public void DeleteUrlData(int nodeId)
		{
			UrlProvider.DeleteUrlData(nodeId);
		}
        /// <summary>
        /// Builds one alternate URL per language version from its master URL, then adds one more
        /// for each linked category other than the content's parent.
        /// </summary>
        public List<UrlData> GetAlternateLanguageUrls(ContentReference contentReference, List<CatalogContentBase> languageVersions)
        {
            var alternateUrls = languageVersions.Select(v => new UrlData
            {
                RequestUrl = _contentService.GetContentMasterUrl(contentReference, v.Language.Name),
                Language = v.Language.Name
            }).ToList();

            IContentLoader loader = ServiceLocator.Current.GetInstance<IContentLoader>();
            IContent content = loader.Get<IContent>(contentReference);

            var nodeContent = content as NodeContent;
            var entryContent = content as EntryContentBase;

            IEnumerable<ContentReference> categories = null;
            // Only nodes and entries carry category links; other content leaves categories null
            // and gets no category URLs.
            if (nodeContent != null)
            {
                categories = nodeContent.GetCategories();
            }
            else if (entryContent != null)
            {
                categories = entryContent.GetCategories();
            }

            if (categories != null && categories.Count() > 0)
            {
                var catalogContent = content as CatalogContentBase;
                foreach (var category in categories)
                {
                    // The parent link is skipped; every other linked category is loaded and
                    // resolved in the content's own language.
                    if(category.ID != catalogContent.ParentLink.ID)
                    {
                        var selector = new LanguageSelector(catalogContent.Language.Name);
                        var categoryIContent = loader.Get<IContent>(category, selector);
                        var masterUrl = _contentService.GetContentMasterUrl(categoryIContent.ContentLink, selector.LanguageBranch);
                        // The URL is the category's master URL plus the lowercased route segment,
                        // with a slash added only when missing: "/shoes" and "Boot-X" give
                        // "/shoes/boot-x".
                        alternateUrls.Add(new UrlData
                        {
                            Language = selector.LanguageBranch,
                            RequestUrl = masterUrl.EndsWith("/") ? masterUrl + catalogContent.RouteSegment.ToLower() : masterUrl + "/" + catalogContent.RouteSegment.ToLower()
                        });
                    }
                }
            }

            return alternateUrls;
        }
    }
}
