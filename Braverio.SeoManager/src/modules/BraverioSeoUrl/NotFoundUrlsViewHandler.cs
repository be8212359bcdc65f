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
    /// The 404 list screen's labels, rows and deletes: the twin of GoneUrlsViewHandler for the logged
    /// not-found addresses.
    /// </summary>
    [ServiceConfiguration(typeof(INotFoundUrlsViewHandler))]
    public class NotFoundUrlsViewHandler : BaseAdminPageViewHandler, INotFoundUrlsViewHandler
    {
        public NotFoundUrlsViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter,
            ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider, urlFormatter, siteProvider,
            contentService)
        {
            BaseTranslationPath = "/pages/notfoundurl/";
        }

        /// <summary>
        /// Labels and languages with an empty list; the language is the one the add link opens in.
        /// </summary>
        public NotFoundUrlsViewModel GetDefaultViewModel(string site, string language)
        {
            // NotFoundUrls keeps its empty initial list. Delete and HeadingDelete share one key,
            // and the page blanks only the heading when the user may not delete.
            return new NotFoundUrlsViewModel
            {
                Language = language,
                HeadingAdd = Translate("headingadd"),
                AddUrl = Translate("addurl"),
                BulkLoadUrlsText = Translate("bulkload404urls"),
                ButtonFilterText = Translate("filter"),
                Headline = Translate("url"),
                Metadata = Translate("metadata"),
                Name = Translate("name"),
                Value = Translate("value"),
                HeadingLanguage = Translate("lang"),
                Edit = Translate("edit"),
                Delete = Translate("delete"),
                HeadingDelete = Translate("delete"),
                Languages = GetSiteLanguages(site),
                LanguageTranslations = GetLanguageTranslations(),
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
                HeadingFilter = Translate("headingfilter"),
                Select = Translate("select"),
                DeleteAllSelected = Translate("delallsel"),
                LangFilter = Translate("langfilter"),
                TextFilter = Translate("textfilter"),
                DownloadURLs = Translate("download"),
                DownloadURLsTitle = Translate("downloadt")
            };
        }

        /// <summary>
        /// One page of the addresses containing every space-separated keyword, from skip on.
        /// </summary>
        public NotFoundUrlsViewModel GetFilteredViewModel(string site, string keywords, string language, int maxHits, out int totalNumber, int skip)
        {
            // Keywords are split on single spaces and blanks are dropped, so "  old  page " gives
            // ["old", "page"]. Null or whitespace input gives no filter.
            List<string> filters = (keywords ?? "").Split(' ').Select(k => k.Trim()).Where(k => k != "").ToList();
            // The labels are rebuilt on each call, so every filtered page carries the full set of
            // texts.
            NotFoundUrlsViewModel model = GetDefaultViewModel(site, language);
            // ToList runs the query here, before the model is returned.
            model.NotFoundUrls = UrlProvider.GetNotFoundUrlData(site, language, filters, maxHits, out totalNumber, skip).ToList();
            return model;
        }

        public void DeleteUrlData(int urlId)
        {
            UrlProvider.DeleteUrlData(urlId);
        }

        /// <summary>
        /// Deletes every 404 address of the page provider in all languages, of one site when given.
        /// </summary>
        public void DeleteAll404URLs(string pageProvider, string siteId = null)
        {
            // This differs from the per-language delete below only in passing no language and true
            // as the last flag.
            UrlProvider.DeleteUrls(Constants.NOT_FOUND_404, pageProvider, null, siteId, -1, true);
        }

        public void DeleteAll404URLsInSelectedLanguage(string pageProvider, string language, string siteId = null)
        {
            UrlProvider.DeleteUrls(Constants.NOT_FOUND_404, pageProvider, language, siteId, -1, false);
        }
    }

    public class NotFoundUrlsViewModel : BaseViewModel
    {
        /// <summary>
        /// The list starts empty, so Count can be read when no rows were loaded.
        /// </summary>
        public List<UrlData> NotFoundUrls { get; set; } = new List<UrlData>();
        public List<Language> Languages { get; set; }
        public string Language { get; set; }

        public string HeadingAdd { get; set; }
        public string AddUrl { get; set; }
        public string BulkLoadUrlsText { get; set; }
        public string ButtonFilterText { get; set; }
        public string Headline { get; set; }
        public string Metadata { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string HeadingLanguage { get; set; }
        public string Edit { get; set; }
        public string Delete { get; set; }
        public string DownloadURLs { get; set; }
        public string DownloadURLsTitle { get; set; }

        // Delete area
        public string HeadingDelete { get; set; }
        public string AreYouSure { get; set; }
        public string AreYouSureDelAll { get; set; }
        public string AreYouSureDelSel { get; set; }
        public string HitsText { get; set; }
        public string HitsRangeText { get; set; }
        public string HeadingFilter { get; set; }
        public string Select { get; set; }
        public string DeleteAllSelected { get; set; }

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
        public string txtFilterToolTip { get; set; }
        public string ddFilterLanguagesToolTip { get; set; }
    }
}
