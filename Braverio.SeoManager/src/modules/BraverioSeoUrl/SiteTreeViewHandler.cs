/*
 * Backs the site tree admin view. GetDefaultViewModel builds a model with localized headings, the
 * site's languages and empty URL lists. PopulateSelectedNode then fills the selected-node fields
 * from the URL provider's master record for one content id and language. ClearSelectedNode resets
 * those fields to empty strings, empty lists and a false sitemap flag, so one model instance can
 * be populated, cleared and populated again. Both methods change the model passed in and return
 * that same instance.
 */
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Registers the handler under both its interface and its concrete type, so the container can
    /// supply it for either one.
    /// </summary>
    [ServiceConfiguration(typeof(ISiteTreeViewHandler))]
    [ServiceConfiguration(typeof(SiteTreeViewHandler))]
    public class SiteTreeViewHandler : BaseAdminPageViewHandler, ISiteTreeViewHandler
    {
        
        public string Name => "";

        public SiteTreeViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter,
            ISiteProvider siteProvider, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // Assigned in the constructor, so the path is in place before any method of this
            // handler calls Translate.
            BaseTranslationPath = "/pages/sitetree/";
        }

        public string TranslateKeyword(string keyword)
        {
            return Translate(keyword);
        }

        public SiteTreeViewModel GetDefaultViewModel(string siteId)
        {
            // The selected-node lists start empty rather than null, and the sitemap flag starts
            // false, so a view can render the model before any node is chosen.
            return new SiteTreeViewModel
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
                ButtonEditText = Translate("edit", Global),
                ButtonFilterText = Translate("filter", Global),
                ButtonAddUrlsText = Translate("addUrls"),
                ButtonSaveText = Translate("save"),
                HeadingUrl = Translate("url", Global),

                TreeViewText = Translate("treeview"),
                TableViewText = Translate("tableview"),
                Languages = GetSiteLanguages(siteId),
                LanguageTranslations = GetLanguageTranslations(),
                PatternLinkWarning = Translate("patternlinkwarning")
                
            };
        }


        /// <summary>
        /// Get the data for the selected page and update the provided view model with it.
        /// </summary>
        /// <param name="model">The model to update.</param>
        /// <param name="nodeId">The selected id.</param>
        /// <param name="language">The language of the url.</param>
        /// <returns>Model with updated data.</returns>
        public SiteTreeViewModel PopulateSelectedNode(SiteTreeViewModel model, string nodeId, string language)
        {
            // A null or empty nodeId returns the model unchanged. Otherwise nodeId must parse as
            // an int; for example, "42" becomes ContentReference 42.
            if (!string.IsNullOrEmpty(nodeId))
            {
                // get data
                ContentReference contentReference = new ContentReference(int.Parse(nodeId));
                // Loads alternate-language, sitemap, previous and simple URLs in one call, because
                // the steps below read all of them from this single result.
                UrlData url = this.UrlProvider.GetMasterUrlData(contentReference, language, new UrlDataLoadOptions() { LoadAlternateLanguageUrls = true, LoadExcludeFromSitemap = true, LoadPreviousUrls = true, LoadSimpleUrls = true }, null);

                // set model
                model.SelectedNodeUrl = url.RequestUrl;
                // Invariant culture keeps the status text, for example "301", the same whatever
                // the server culture is.
                model.SelectedNodeUrlType = url.HttpStatus.ToString(CultureInfo.InvariantCulture);
                model.SelectedNodeAlternateUrls = url.AlternateUrls; 

                // try adding external urls in site tree as well
                try
                {
                    // Any exception from the repository lookup or the append is swallowed, so the
                    // node still shows its provider URLs, only without the external entries.
                    var repo = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<EPiServer.IContentRepository>();
                    // Each language branch with a non-blank ExternalURL becomes a non-custom entry
                    // with a leading "/". For example, ExternalURL "about-us" in branch "en" gives
                    // RequestUrl "/about-us" with Language "en".
                    var externalUrls = repo.GetLanguageBranches<PageData>(contentReference).Where(p => !string.IsNullOrWhiteSpace(p.ExternalURL))
                        .Select(pi => new UrlData() { Language = pi.Language.Name, RequestUrl = "/" + pi.ExternalURL, CustomSetting = false }).ToList();
                    if (externalUrls != null && externalUrls.Count > 0)
                    {
                        // These are appended before hosts are added below, so external entries get
                        // the same host handling as the provider's canonical URLs.
                        url.CanonicalUrls.AddRange(externalUrls);
                    }
                }
                catch { }

                model.SelectedNodeExcludeFromSitemap = url.ExcludeFromSitemap;
                model.SelectedNodeCanonicalUrls = this.AdminManager.AddHostToURLs(url.CanonicalUrls).ToList();
                // Only the first 100 previous URLs, in the provider's order, reach the model; 250
                // stored entries would yield 100.
                model.SelectedNodePreviousUrls =
                    this.AdminManager.AddHostToURLs(url.PreviousUrls.Take(100).ToList()).ToList();
            }
            return model;
        }

        /// <summary>
        /// Empty data fields in the view model.
        /// </summary>
        /// <param name="model">The model to clear.</param>
        /// <returns>The cleared model.</returns>
        public SiteTreeViewModel ClearSelectedNode(SiteTreeViewModel model)
        {
            // Lists are replaced with new empty ones rather than cleared, so a list a caller kept
            // from before keeps its items.
            model.SelectedNodeUrl = String.Empty;
            model.SelectedNodeUrlType = String.Empty;
            model.SelectedNodeFriendlyName = String.Empty;
            // Clearing sets the sitemap flag to included (false), as the default model starts.
            model.SelectedNodeExcludeFromSitemap = false;
            model.SelectedNodePreviousUrls = new List<UrlData>();
            model.SelectedNodeAlternateUrls = new List<UrlData>();
            model.SelectedNodeCanonicalUrls = new List<UrlData>();
            return model;
        }

        /// <summary>
        /// Delete all URLs registed for a node.
        /// </summary>
        /// <param name="nodeId">Node to delete Urls for.</param>
        public void DeleteUrlData(int nodeId)
        {
            this.UrlProvider.DeleteUrlData(nodeId);
        }

    }

    /// <summary>
    /// SelectedLanguage and Urls are not set by any method in this handler.
    /// SelectedNodeFriendlyName is only ever emptied, on clear.
    /// </summary>
    public class SiteTreeViewModel : BaseViewModel
    {
        public string PatternLinkWarning { get; set; }
        public string TreeViewText { get; set; }
        public string TableViewText { get; set; }
        public string HeadingCurrentUrl { get; set; }
        public string HeadingStatusCode { get; set; }
        public string HeadingPreviousUrls { get; set; }
        public string HeadingAlternateUrls { get; set; }
        public string HeadingCanonicalUrls { get; set; }
        public string HeadingSitemapInclude { get; set; }
        public string HeadingLanguage { get; set; }
        public string HeadingDelete { get; set; }
        public string AreYouSure { get; set; }
        public List<UrlData> SelectedNodePreviousUrls { get; set; }
        public List<UrlData> SelectedNodeAlternateUrls { get; set; }
        public List<UrlData> SelectedNodeCanonicalUrls { get; set; }
        public string ButtonEditText { get; set; }
        public string ButtonFilterText { get; set; }
        public string ButtonAddUrlsText { get; set; }
        public string ButtonSaveText { get; set; }
        public List<UrlData> Urls { get; set; }
        public string SelectedNodeUrl { get; set; }
        public string SelectedNodeUrlType { get; set; }
        public string SelectedNodeFriendlyName { get; set; }
        public bool SelectedNodeExcludeFromSitemap { get; set; }
        public List<Language> Languages { get; set; }
        public string SelectedLanguage { get; set; }
        /// <summary>
        /// For properly site wide urls
        /// </summary>
        public string HeadingUrl { get; set; }
        /// <summary>
        /// Starts false, and nothing in this handler sets it.
        /// </summary>
        public bool DeletingIsAllowed { get; set; } = false;
    }

   

}
