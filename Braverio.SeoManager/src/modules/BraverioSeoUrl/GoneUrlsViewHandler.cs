/*
 * Builds view models for the admin page that lists gone (410) URLs and passes delete requests on
 * to the URL provider. Each GetDefaultViewModel and GetFilteredViewModel overload starts from
 * CreateDefaultViewModel, which fills translated labels and the site's languages. The listing
 * overloads then attach the master 410 records returned by GetGoneMasterUrlData and hand the
 * provider's total count back through an out parameter for paging. The delete methods pass
 * Constants.GONE_410 to DeleteUrls, either across languages or for one language.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Registered with the service locator under IGoneUrlsViewHandler, so callers resolve it
    /// through that interface.
    /// </summary>
    [ServiceConfiguration(typeof(IGoneUrlsViewHandler))]
    public class GoneUrlsViewHandler : BaseAdminPageViewHandler, IGoneUrlsViewHandler
    {
        public GoneUrlsViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter,
            ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider, urlFormatter, siteProvider,
            contentService)
        {
            // Prefix for this page's label keys, set in the constructor so every later Translate
            // call in this handler uses it.
            BaseTranslationPath = "/pages/goneurls/";
        }

        /// <summary>
        /// Unfiltered listing starting at the first record (skip 0) and limited to maxHits rows.
        /// totalNumber is set by the provider call and passed straight back to the caller.
        /// </summary>
        public GoneUrlsViewModel GetDefaultViewModel(string site, string language, int maxHits, out int totalNumber, string providerName)
        {
            List<UrlData> urls = UrlProvider.GetGoneMasterUrlData(site, language, maxHits, out totalNumber, 0, providerName).ToList();

            GoneUrlsViewModel model = CreateDefaultViewModel(site);
            model.GoneUrls = urls;
            return model;
        }

        /// <summary>
        /// Labels only: language is ignored, no provider query runs, and GoneUrls stays the empty
        /// list created by the view model constructor.
        /// </summary>
        public GoneUrlsViewModel GetDefaultViewModel(string site, string language)
        {
            return CreateDefaultViewModel(site);
        }

        /// <summary>
        /// Same as the unfiltered listing, with keywords and a skip offset passed through. For
        /// example, skip 50 with maxHits 50 requests the second block of 50 records.
        /// </summary>
        public GoneUrlsViewModel GetFilteredViewModel(string site, string keywords, string language, int maxHits,
            out int totalNumber, int skip, string providerName)
        {
            List<UrlData> urls = UrlProvider.GetGoneMasterUrlData(site, language, keywords, maxHits, out totalNumber, skip, providerName).ToList();

            GoneUrlsViewModel model = CreateDefaultViewModel(site);
            model.GoneUrls = urls;
            return model;
        }


        /// <summary>
        /// Deletes by id through DeleteGoneUrl. This handler does not check the id before the call.
        /// </summary>
        public void DeleteUrlData(int urlId)
        {
            UrlProvider.DeleteGoneUrl(urlId);
        }

        /// <summary>
        /// siteId only selects the languages; every other property is a translated label, so the
        /// result is the same for every listing of a site. LanguageTranslations is declared on
        /// BaseViewModel, not on GoneUrlsViewModel.
        /// </summary>
        private GoneUrlsViewModel CreateDefaultViewModel(string siteId)
        {
            var model = new GoneUrlsViewModel
            {
                // labels
                UrlText = Translate("url"),
                MetaDataText = Translate("metadata"),
                NameText = Translate("name"),
                ValueText = Translate("value"),

                RedirectText = Translate("redirect"),
                RedirectButtonDisabledText = Translate("redirectbuttonDisabledText"),
                EditButtonText = Translate("editbutton"),
                ButtonFilterText = Translate("filter"),

                // headings
                HeadingLanguage = Translate("lang"),
                HeadingAddUrls = Translate("addurls"),
                HeadingRedirectingFrom = Translate("redirectedfrom"),
                HeadingRedirectingFromExample = Translate("redirectedfromexample"),
                HeadingRedirectingTo = Translate("redirectedto"),
                HeadingCustomUrl = Translate("customurl"),

                Choose = Translate("choose"),
                ButtonSaveText = Translate("save"),
                CantRedirectError = Translate("cantredirecterror"),
                Languages = GetSiteLanguages(siteId),

                LanguageTranslations=GetLanguageTranslations(),
                HeadingDelete = Translate("delete"),
                AreYouSure = Translate("areyousure"),
                AreYouSureDelAll = Translate("areyousuredelall"),
                AreYouSureDelSel = Translate("areyousuredelsel"),
                HitsText = Translate("hitsmessage"),
                HitsRangeText = Translate("hitsrangemessage"),
                DeleteAllCustom = Translate("deleteallcustom"),
                DeleteAllCustomLang = Translate("deleteallcustomlang"),
                CheckAll = Translate("checkall"),
                DeleteChecked = Translate("deletechecked"),
                UnCheckAll = Translate("uncheckall"),
                HeadingDeleteBig = Translate("headingdelete"),

                HeadingFilter = Translate("headingfilter"),
                Select = Translate("select"),
                DeleteAllSelected = Translate("delallsel"),
                LangFilter = Translate("langfilter"),
                TypeFilter = Translate("typefilter"),
                TextFilter = Translate("textfilter"),

                DownloadURLs = Translate("download"),
                DownloadURLsTitle = Translate("downloadt")
            };

            return model;
        }

        /// <summary>
        /// Passes a null language where the per-language variant below passes one, and true instead
        /// of false as the last argument. How DeleteUrls reads -1 and that flag is up to the
        /// provider, and siteId defaults to null.
        /// </summary>
        public void DeleteAll410URLs(string pageProvider,string siteId = null)
        {
            UrlProvider.DeleteUrls(Constants.GONE_410, pageProvider, null, siteId, -1, true);
        }

        /// <summary>
        /// Same call as DeleteAll410URLs but with the chosen language and false as the last
        /// argument.
        /// </summary>
        public void DeleteAll410URLsInSelectedLanguage(string pageProvider, string language, string siteId = null)
        {
            UrlProvider.DeleteUrls(Constants.GONE_410, pageProvider, language, siteId, -1, false);
        }
    }

    /// <summary>
    /// Data for the gone-URL page: the listed records, translated labels, and paging and
    /// delete-button state.
    /// </summary>
    public class GoneUrlsViewModel : BaseViewModel
    {
        /// <summary>
        /// GoneUrls starts as an empty list, so a view built from the labels-only overload can
        /// still iterate it.
        /// </summary>
        public GoneUrlsViewModel()
        {
            GoneUrls = new List<UrlData>();
        }

        public List<UrlData> GoneUrls { get; set; }


        public string UrlText { get; set; }
        public string MetaDataText { get; set; }
        public string NameText { get; set; }
        public string ValueText { get; set; }
        public string RedirectText { get; set; }
        public string RedirectButtonDisabledText { get; set; }
        public string EditButtonText { get; set; }
        public string ButtonFilterText { get; set; }

        public string DownloadURLs { get; set; }
        public string DownloadURLsTitle { get; set; }

        public string HeadingLanguage { get; set; }
        public string HeadingAddUrls { get; set; }
        public string HeadingRedirectingFrom { get; set; }
        public string HeadingRedirectingFromExample { get; set; }
        public string HeadingRedirectingTo { get; set; }
        public string HeadingCustomUrl { get; set; }
        /// <summary>
        /// Not set by CreateDefaultViewModel, so it stays null unless the caller fills it.
        /// </summary>
        public string HeadingEdit { get; set; }
        public string Choose { get; set; }
        public string ButtonSaveText { get; set; }
        public string CantRedirectError { get; set; }

        /// <summary>
        /// Filled from GetSiteLanguages for the site passed to CreateDefaultViewModel.
        /// </summary>
        public List<Language> Languages { get; set; }

        // Delete area
        public string HeadingDelete { get; set; }
        public string AreYouSure { get; set; }
        public string AreYouSureDelAll { get; set; }
        public string AreYouSureDelSel { get; set; }
        public string HitsText { get; set; }
        public string HitsRangeText { get; set; }
        public string HeadingDeleteBig { get; set; }
        public string HeadingFilter { get; set; }
        public string Select { get; set; }
        public string DeleteAllSelected { get; set; }

        /// <summary>
        /// This paging, filter and delete-button state is not set anywhere in this handler. The
        /// caller has to fill it before rendering.
        /// </summary>
        public bool rptPagingVisible { get; set; }
        public int SelectedPage { get; set; }
        public IEnumerable<int> rptPagingDataSource { get; set; }
        public string txtFilter { get; set; }
        public bool btnDeleteAllVisible { get; set; }
        public bool btnDeleteAllLanguageVisible { get; set; }
        public bool btnDeleteCheckedVisible { get; set; }
        public string btnDeleteAllOnClientClick { get; set; }
        public string btnDeleteAllText { get; set; }
        public string btnDeleteAllLanguageOnClientClick { get; set; }
        public string btnDeleteAllLanguageText { get; set; }
        public string btnDeleteCheckedOnClientClick { get; set; }
        public string btnDeleteCheckedToolTip { get; set; }

        public string SelectedLanguage { get; set; }

        public string txtFilterToolTip;
        public string ddFilterLanguagesToolTip { get; set; }
    }
}
