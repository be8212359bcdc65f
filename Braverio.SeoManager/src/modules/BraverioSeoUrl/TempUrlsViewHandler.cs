/*
 * Serves the temporary-redirect URL admin view. GetDefaultViewModel fills a TempUrlsViewModel with
 * localized labels, the site's languages and their translations. The delete methods forward to the
 * URL provider to remove one URL by id, every custom URL with the 302 status constant on a site,
 * or only those in one language. The view model also carries control flags, selections and paging
 * values that GetDefaultViewModel leaves at their defaults for the calling view to set. The
 * translation path is set once in the constructor and used by every later Translate call.
 */
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Registered only under ITempUrlsViewHandler, so the container supplies it through that
    /// interface and not by its concrete type.
    /// </summary>
    [ServiceConfiguration(typeof(ITempUrlsViewHandler))]
    public class TempUrlsViewHandler : BaseAdminPageViewHandler, ITempUrlsViewHandler
    {



        public TempUrlsViewHandler(
       IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // Set before any method runs, so label lookups in GetDefaultViewModel that pass no
            // second argument resolve against this path. Only the filter button text passes
            // Global.
            BaseTranslationPath = "/pages/tempurls/";
        }

        public TempUrlsViewModel GetDefaultViewModel(string siteId)
        {
            // Only labels, languages and translations are filled here; Urls, the selections,
            // paging values and control flags keep their null, false or 0 defaults. The "allurls"
            // key feeds both HeadingAllUrls and DropListTextAllUrls, so those two always show the
            // same text. HeadingDelete comes from "delete" while HeadingDeleteBig comes from
            // "headingdelete".
            return new TempUrlsViewModel
            {
                ButtonFilterText = this.Translate("filter", Global),
                ButtonAddUrlsText = this.Translate("addUrl"),
                HeadingAllUrls = this.Translate("allurls"),
                HeadingRedirectingTo = this.Translate("redirectedto"),
                HeadingLanguage = this.Translate("lang"),
                HeadingEdit = this.Translate("edit"),
                HeadingDelete = this.Translate("delete"),
                AreYouSure = this.Translate("areyousure"),
                AreYouSureDelAll = this.Translate("areyousuredelall"),
                AreYouSureDelSel = this.Translate("areyousuredelsel"),
                DropListTextAllUrls = this.Translate("allurls"),
                DropListTextNonRedirectedUrls = this.Translate("nonredirectedurls"),
                DropListTextRedirectedUrls = this.Translate("redirectedurls"),
                DropListTextRegExPatternUrls = this.Translate("patternurls"),
                BulkLoadUrlsText = this.Translate("bulkload404urls"),
                LoadUrlsFromGoogleText = this.Translate("loadurlsfromgoogle"),
                Languages = GetSiteLanguages(siteId),
                LanguageTranslations = GetLanguageTranslations(),
                PatternLinkWarning = this.Translate("patternlinkwarning"),
                HitsText = this.Translate("hitsmessage"),
                HitsRangeText = this.Translate("hitsrangemessage"),
                DeleteAllCustom = this.Translate("deleteallcustom"),
                DeleteAllCustomLang=this.Translate("deleteallcustomlang"),

                CheckAll = this.Translate("checkall"),
                DeleteChecked = this.Translate("deletechecked"),
                UnCheckAll = this.Translate("uncheckall"),
                HeadingAdd = this.Translate("headingadd"),
                HeadingDeleteBig = this.Translate("headingdelete"),
                HeadingFilter = this.Translate("headingfilter"),
                Select = this.Translate("select"),
                DeleteAllSelected = this.Translate("delallsel"),
                DownloadURLs = this.Translate("download"),
                DownloadURLsTitle = this.Translate("downloadt"),
                LangFilter = this.Translate("langfilter"),
                TypeFilter = this.Translate("typefilter"),
                TextFilter = this.Translate("textfilter"),
                PreserveQueryStrings = this.Translate("chkpreserve"),
                SetPreserving = this.Translate("setpreserving"),
                PreservingUpdated = this.Translate("preservingupdated"),
                PleaseSelect = this.Translate("pleaseselect"),
                PQS0 = this.Translate("pqs0"),
                PQS1 = this.Translate("pqs1"),
                PQS2 = this.Translate("pqs2"),
                PQS3 = this.Translate("pqs3"),
                PQS4 = this.Translate("pqs4"),
                PQS5 = this.Translate("pqs5"),
                PQS6 = this.Translate("pqs6"),
                PQS7 = this.Translate("pqs7"),
                PQS8 = this.Translate("pqs8"),
                PQS9 = this.Translate("pqs9"),
                Update = this.Translate("update"),
                Cancel = this.Translate("cancel"),
            };
        }

        /// <summary>
        /// Delete a registered URL.
        /// </summary>
        /// <param name="urlId">Id of the URL to delete.</param>
        public void DeleteUrlData(int urlId)
        {
            // Removes a single entry by its URL id, unlike the two bulk methods below, which
            // select rows by the 302 status constant.
            this.UrlProvider.DeleteUrlData(urlId);
        }
        /// <summary>
        /// Delete all custom URLs that are temporarily redirecting to another URL
        /// </summary>
        /// <param name="pageProvider">The provider that makes it possible to search for pages in the site tree</param>
        /// <param name="siteId">Id of the site we are deleting URL's in</param>
        public void DeleteAllTemp302URLs(string pageProvider, string siteId = null)
        {
            // siteId defaults to null and is passed to the provider unchanged, so the provider
            // decides what a null site selects. pageProvider is passed through the same way.
            this.UrlProvider.DeleteDirectlyAllCustomUrlsWithStatus(Constants.TEMP_REDIRECT_302, pageProvider, siteId);
        }

        /// <summary>
        /// Delete all custom URLs that are temporarily redirecting to another URL and match the specified language
        /// </summary>
        /// <param name="pageProvider">The provider that makes it possible to search for pages in the site tree</param>
        /// <param name="language">Which language to delete URLs in</param>
        /// <param name="siteId">Id of the site we are deleting URL's in</param>
        public void DeleteAllTemp302URLsInSelectedLanguage(string pageProvider, string language, string siteId = null)
        {
            // Takes the same status, page provider and site arguments as DeleteAllTemp302URLs but
            // goes through DeleteUrls with a language as well, so the deletion is narrowed to that
            // language.
            this.UrlProvider.DeleteUrls(Constants.TEMP_REDIRECT_302, pageProvider, language, siteId, 1, false);
        }
    }
    /// <summary>
    /// Labels the handler assigns that are not declared here, such as CheckAll, DeleteChecked and
    /// the three filter texts, are inherited from BaseViewModel, so renaming them there breaks the
    /// initializer in GetDefaultViewModel.
    /// </summary>
    public class TempUrlsViewModel : BaseViewModel
    {
        
        public string HeadingAllUrls { get; set; }
        public string HeadingRedirectingTo { get; set; }
        public string HeadingLanguage { get; set; }
        public string HeadingEdit { get; set; }
        public string HeadingDelete { get; set; }
        public string AreYouSure { get; set; }
        public string AreYouSureDelAll { get; set; }
        public string AreYouSureDelSel { get; set; }
        public string DropListTextAllUrls { get; set; }
        public string DropListTextNonRedirectedUrls { get; set; }
        public string DropListTextRedirectedUrls { get; set; }
        public string DropListTextRegExPatternUrls { get; set; }
        /// <summary>
        /// Not set by GetDefaultViewModel, so it stays null unless the view assigns it.
        /// </summary>
        public string TextBoxTypeKeyWordHere { get; set; }
        public string ButtonFilterText { get; set; }
        public string ButtonAddUrlsText { get; set; }
        /// <summary>
        /// Not filled by any method in this handler; it stays null until assigned.
        /// </summary>
        public List<UrlData> Urls { get; set; }
        public string BulkLoadUrlsText { get; set; }
        public string LoadUrlsFromGoogleText { get; set; }
        public List<Language> Languages { get; set; }
        public string PatternLinkWarning { get; set; }
        public string HitsText { get; set; }
        public string HitsRangeText { get; set; }

        public string HeadingAdd { get; set; }

        public string HeadingDeleteBig { get; set; }

        public string HeadingFilter { get; set; }

        public string Select { get; set; }

        public string DeleteAllSelected { get; set; }

        public string DownloadURLs { get; set; }

        public string DownloadURLsTitle { get; set; }

        public string PreserveQueryStrings { get; set; }

        public string SetPreserving { get; set; }

        public string PreservingUpdated { get; set; }

        public string PleaseSelect { get; set; }

        /// <summary>
        /// PQS0 through PQS9 take their texts from keys pqs0 to pqs9, one property per key. Keep
        /// property names and keys in step when adding or removing one.
        /// </summary>
        public string PQS0 { get; set; }

        public string PQS1 { get; set; }

        public string PQS2 { get; set; }

        public string PQS3 { get; set; }

        public string PQS4 { get; set; }

        public string PQS5 { get; set; }

        public string PQS6 { get; set; }

        public string PQS7 { get; set; }

        public string PQS8 { get; set; }

        public string PQS9 { get; set; }

        public string Update { get; set; }

        public string Cancel { get; set; }


        /// <summary>
        /// The properties from here down are plain auto-properties with no logic. Each bool starts
        /// false and each string starts null until the view sets it.
        /// </summary>
        public bool lblPreserveVisible
        {
            get; set;
        }

        public bool btnDeleteAllVisible
        {
            get; set;
        }

        public bool btnDeleteAllLanguageVisible
        {
            get; set;
        }

        public bool btnDeleteCheckedVisible
        {
            get; set;
        }

        public string btnDeleteAllOnClientClick
        {
            get; set;
        }

        public string btnDeleteAllText
        {
            get; set;
        }

        public string btnDeleteAllLanguageOnClientClick
        {
            get; set;
        }

        public string btnDeleteAllLanguageText
        {
            get; set;
        }

        public string btnDeleteCheckedOnClientClick
        {
            get; set;
        }

        public string btnDeleteCheckedToolTip
        {
            get; set;
        }

        public string lbUpdateText
        {
            get; set;
        }

        public string ddFilterLanguagesToolTip
        {
            get; set;
        }

        public string ddlCustomURLToolTip
        {
            get; set;
        }

        public string txtFilterToolTip
        {
            get; set;
        }

        /// <summary>
        /// A SelectList from ASP.NET Core MVC rendering. It stays null until assigned, because
        /// GetDefaultViewModel does not build it.
        /// </summary>
        public Microsoft.AspNetCore.Mvc.Rendering.SelectList ddlCustomURLItems
        {
            get; set;
        }

        public string SelectedPreserve
        {
            get; set;
        }

        public Microsoft.AspNetCore.Mvc.Rendering.SelectList ddlPreserveItems
        {
            get; set;
        }

        /// <summary>
        /// SelectedLanguage and SelectedCustomURL hold the current choices as strings, and both
        /// start null.
        /// </summary>
        public string SelectedLanguage
        {
            get; set;
        }

        public string SelectedCustomURL
        {
            get; set;
        }

        /// <summary>
        /// Starts at 0, which is the value a view reads before it sets a page.
        /// </summary>
        public int SelectedPage
        {
            get; set;
        }

        public bool rptPagingVisible
        {
            get; set;
        }

        /// <summary>
        /// Holds page numbers as ints and is null until assigned.
        /// </summary>
        public IEnumerable<int> rptPagingDataSource
        {
            get; set;
        }

        /// <summary>
        /// Stored as a string, so a value passed on to DeleteUrlData must first be parsed to int,
        /// for example "17" to 17.
        /// </summary>
        public string ObjectIdForDeletion
        {
            get; set;
        }
        /// <summary>
        /// Starts null; GetDefaultViewModel never sets it.
        /// </summary>
        public string txtFilter { get; set; }
    }
}
