/*
 * Builds the model for the custom address list screen and passes delete requests to the URL
 * provider. The constructor sets the translation base path before any label is read.
 * GetDefaultViewModel fills only texts and per-site language lists and returns a new model on each
 * call. The list, filter, paging and delete-button members of CustomUrlsViewModel are left for the
 * caller to fill. The delete methods add nothing beyond choosing the status, the language scope
 * and the custom-only flag before calling the provider.
 */
using System.Collections.Generic;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Mvc.Rendering;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    #region Using Declarations

    using System.Collections.Generic;

    using EPiServer.Security;

    using Microsoft.AspNetCore.Mvc.Rendering;

    using Braverio.SeoManager.Logic.Core;
    using Braverio.SeoManager.Logic.Data;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

    #endregion

    /// <summary>
    /// The ServiceConfiguration attribute registers this class as the implementation the container
    /// returns for ICustomUrlsViewHandler.
    /// </summary>
    [ServiceConfiguration(typeof(ICustomUrlsViewHandler))]
    public class CustomUrlsViewHandler : BaseAdminPageViewHandler, ICustomUrlsViewHandler
    {
        #region Constructors and Destructors

        /// <summary>
        /// Every dependency is handed to the base class, and this class keeps no fields of its own.
        /// </summary>
        public CustomUrlsViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // The bulk-load handler uses the same base path, so shared keys such as "chkpreserve"
            // give the same text on both screens.
            BaseTranslationPath = "/pages/customurls/";
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Fills only the labels, languages and translations. The URL list, filters and paging
        /// fields are left empty for the caller to set.
        /// </summary>
        public CustomUrlsViewModel GetDefaultViewModel(string siteId)
        {
            // ButtonFilterText is the only label read with the Global argument, and every other
            // label uses the single-argument form. The "allurls" key is read twice, so
            // HeadingAllUrls and DropListTextAllUrls always show the same text.
            // TextBoxTypeKeyWordHere is never set here and stays null.
            var viewModel = new CustomUrlsViewModel
                                {

                                    ButtonFilterText = Translate("filter", Global),
                                    ButtonAddUrlsText = Translate("addUrl"),
                                    HeadingAllUrls = Translate("allurls"),
                                    HeadingRedirectingTo = Translate("redirectedto"),
                                    HeadingLanguage = Translate("lang"),
                                    HeadingEdit = Translate("edit"),
                                    HeadingDelete = Translate("delete"),
                                    AreYouSure = Translate("areyousure"),
                                    AreYouSureDelAll = Translate("areyousuredelall"),
                                    AreYouSureDelSel = Translate("areyousuredelsel"),
                                    DropListTextAllUrls = Translate("allurls"),
                                    DropListTextNonRedirectedUrls = Translate("nonredirectedurls"),
                                    DropListTextRedirectedUrls = Translate("redirectedurls"),
                                    DropListTextRegExPatternUrls = Translate("patternurls"),
                                    BulkLoadUrlsText = Translate("bulkload404urls"),
                                    LoadUrlsFromGoogleText = Translate("loadurlsfromgoogle"),
                                    Languages = GetSiteLanguages(siteId),
                                    LanguageTranslations = GetLanguageTranslations(),
                                    PatternLinkWarning = Translate("patternlinkwarning"),
                                    HitsText = Translate("hitsmessage"),
                                    HitsRangeText = Translate("hitsrangemessage"),
                                    DeleteAllCustom = Translate("deleteallcustom"),
                                    DeleteAllCustomLang = Translate("deleteallcustomlang"),
                                    CheckAll = Translate("checkall"),
                                    DeleteChecked = Translate("deletechecked"),
                                    UnCheckAll = Translate("uncheckall"),
                                    HeadingAdd = Translate("headingadd"),
                                    HeadingDeleteBig = Translate("headingdelete"),
                                    HeadingFilter = Translate("headingfilter"),
                                    Select = Translate("select"),
                                    DeleteAllSelected = Translate("delallsel"),
                                    DownloadURLs = Translate("download"),
                                    DownloadURLsTitle = Translate("downloadt"),
                                    LangFilter = Translate("langfilter"),
                                    TypeFilter = Translate("typefilter"),
                                    TextFilter = Translate("textfilter"),
                                    PreserveQueryStrings = Translate("chkpreserve"),
                                    SetPreserving = Translate("setpreserving"),
                                    PreservingUpdated = Translate("preservingupdated"),
                                    PleaseSelect = Translate("pleaseselect"),
                                    PQS0 = Translate("pqs0"),
                                    PQS1 = Translate("pqs1"),
                                    PQS2 = Translate("pqs2"),
                                    PQS3 = Translate("pqs3"),
                                    PQS4 = Translate("pqs4"),
                                    PQS5 = Translate("pqs5"),
                                    PQS6 = Translate("pqs6"),
                                    PQS7 = Translate("pqs7"),
                                    PQS8 = Translate("pqs8"),
                                    PQS9 = Translate("pqs9"),
                                    Update = Translate("update"),
                                    Cancel = Translate("cancel")
                                };

            // A new model is built on every call, so labels and languages are read again each time
            // and nothing is cached in the handler.
            return viewModel;
        }



        /// <summary>
        /// The id is an int, while the model's ObjectIdForDeletion is a string, so a caller must
        /// parse it before calling.
        /// </summary>
        public void DeleteUrlData(int urlId)
        {
            // No status, custom-flag or site check is made here; the id goes to the provider as
            // is.
            UrlProvider.DeleteUrlData(urlId);
        }

        /// <summary>
        /// Removes every custom 301 entry for the provider, and for the site when siteId is given,
        /// without any language filter. 302 and not-found entries are kept.
        /// </summary>
        public void DeleteAllCustom301URLs(string pageProvider, string siteId = null)
        {
            // The status comes from the shared 301 constant rather than a literal. A null siteId,
            // the default, is passed on unchanged.
            UrlProvider.DeleteDirectlyAllCustomUrlsWithStatus(Constants.PERMANENT_REDIRECT_301, pageProvider, siteId);
        }

        /// <summary>
        /// Unlike the method above, this one goes through DeleteUrls with explicit flags instead of
        /// the direct delete-by-status call.
        /// </summary>
        public void DeleteAllCustom301URLsInSelectedLanguage(string pageProvider, string language, string siteId = null)
        {
            // Same status and provider as the method above, but limited to one language: only
            // custom entries (1), and false so the language is not widened to all languages.
            UrlProvider.DeleteUrls(Constants.PERMANENT_REDIRECT_301, pageProvider, language, siteId, 1, false);
        }

        #endregion
    }


    #region Using Declarations

    #endregion

   

    /// <summary>
    /// Carries the translated labels plus the list, filter, paging and delete-button state for the
    /// custom address list screen.
    /// </summary>
    public class CustomUrlsViewModel:BaseViewModel
    {
        #region Public Properties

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
        /// GetDefaultViewModel never fills this, so it stays null unless the caller sets it.
        /// </summary>
        public string TextBoxTypeKeyWordHere { get; set; }

        public string ButtonFilterText { get; set; }
        
        public string ButtonAddUrlsText { get; set; }

        /// <summary>
        /// GetDefaultViewModel leaves this null; the caller supplies the filtered page of entries.
        /// </summary>
        public List<UrlData> Urls { get; set; }

        public string BulkLoadUrlsText { get; set; }

        public string LoadUrlsFromGoogleText { get; set; }

        /// <summary>
        /// The name is fully qualified to the BasePage type, and GetDefaultViewModel fills it for
        /// the given site.
        /// </summary>
        public List<Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.Language> Languages { get; set; }

        public string PatternLinkWarning { get; set; }

        public string HitsText { get; set; }

        public string HitsRangeText { get; set; }

        #endregion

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
        /// Labels for the ten options of the preserve-query-strings setting, filled from keys
        /// "pqs0" to "pqs9".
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
        /// The members from here to the end of the class are view state, and none of them is set by
        /// the handler in this file.
        /// </summary>
        public bool lblPreserveVisible { get; set; }
        public bool btnDeleteAllVisible { get; set; }
        public bool btnDeleteAllLanguageVisible { get; set; }
        public bool btnDeleteCheckedVisible { get; set; }
        public string btnDeleteAllOnClientClick { get; set; }
        public string btnDeleteAllText { get; set; }
        public string btnDeleteAllLanguageOnClientClick { get; set; }
        public string btnDeleteAllLanguageText { get; set; }
        public string btnDeleteCheckedOnClientClick { get; set; }
        public string btnDeleteCheckedToolTip { get; set; }
        public string lbUpdateText { get; set; }
        public string ddFilterLanguagesToolTip { get; set; }
        public string ddlCustomURLToolTip { get; set; }
        public string txtFilterToolTip { get; set; }
        /// <summary>
        /// SelectList is the ASP.NET Core MVC dropdown type, so the caller builds it with its items
        /// and selected value.
        /// </summary>
        public SelectList ddlCustomURLItems { get; set; }
        public string SelectedPreserve { get; set; }
        public SelectList ddlPreserveItems { get; set; }
        public string SelectedLanguage { get; set; }
        public string SelectedCustomURL { get; set; }
        /// <summary>
        /// An int, so it is 0 until the caller sets it.
        /// </summary>
        public int SelectedPage { get; set; }
        public bool rptPagingVisible { get; set; }
        
        public IEnumerable<int> rptPagingDataSource { get; set; }
        
        /// <summary>
        /// Kept as a string for the form round trip; DeleteUrlData needs it as an int.
        /// </summary>
        public string ObjectIdForDeletion { get; set; }
        public string txtFilter { get; set; }
    }

    /// <summary>
    /// Simple text and value pair used for list options.
    /// </summary>
    public class TextValue
    {
        #region Public Properties

        public string Text { get; set; }

        public string Value { get; set; }

        #endregion
    }

    /// <summary>
    /// Declares no members, so it carries only what BaseViewModel defines.
    /// </summary>
    public class DefViewModel : BaseViewModel
    {
    }
}
