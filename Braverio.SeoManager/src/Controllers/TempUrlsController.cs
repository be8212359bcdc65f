using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mime;
using System.Text;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Braverio.SeoManager.Logic.Core;
using Constants = Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// The temporary (302) redirects screen: the twin of CustomUrlsController for status 302.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class TempUrlsController : BaseController
    {
        /// <summary>
        /// Page size of the list; page pg starts at row (pg - 1) * 10 + 1.
        /// </summary>
        private const int numberOfHits = 10;
        private const int urlType = Constants.TEMP_REDIRECT_302;

        protected TempUrlsViewModel ViewModel { get; set; }
        protected ITempUrlsViewHandler ViewHandler { get; set; }
        public IAdminManager AdminManager { get; set; }
        public IUrlProvider UrlProvider { get; set; }
        public int Skip { get; set; }

        public TempUrlsController(ITempUrlsViewHandler viewHandler, IAdminManager adminManager, IUrlProvider urlProvider, IWebControlsHelper webControlsHelper) : base(webControlsHelper)
        {
            // A null argument falls back to the service locator.
            ViewHandler = viewHandler ?? ServiceLocator.Current.GetInstance<ITempUrlsViewHandler>();
            AdminManager = adminManager ?? ServiceLocator.Current.GetInstance<IAdminManager>();
            UrlProvider = urlProvider ?? ServiceLocator.Current.GetInstance<IUrlProvider>();
        }

        [HttpGet]
        [HttpPost]
        public ActionResult Index(TempUrlsViewModel viewModel, int pg)
        {
            // A plain GET ignores the bound model, so the language comes from the session and
            // there is no text or type filter.
            return Show(Request.Method == "POST" ? viewModel : null, pg);
        }

        [HttpPost]
        public ActionResult ddLanguages_SelectedIndexChanged2(TempUrlsViewModel viewModel, int pg)
        {
            // The language is kept in the session because delete-all-in-language and later GETs
            // read it from there.
            SessionHandler.SelectedLanguage = viewModel.SelectedLanguage;
            return Show(viewModel, pg);
        }

        [HttpPost]
        public ActionResult ddlCustomURL_OnSelectedIndexChanged(TempUrlsViewModel viewModel, int pg)
        {
            return Show(viewModel, pg);
        }

        [HttpPost]
        public ActionResult btnFilter_OnClick(TempUrlsViewModel viewModel, int pg)
        {
            return Show(viewModel, pg);
        }

        [HttpPost]
        public ActionResult btnRemoveClick(int hidObjectId, TempUrlsViewModel viewModel, int pg)
        {
            // The provider's cache is cleared after every change, so redirects are not served from
            // the cache after their data is deleted.
            ViewHandler.DeleteUrlData(hidObjectId);
            UrlProvider.ClearCacheForUrlProvider();
            return Show(viewModel, pg);
        }

        [HttpPost]
        public ActionResult btnDeleteChecked_Click()
        {
            // Every delete action checks the "302D" right itself; hiding the buttons in
            // InitializeTableView does not stop a direct post.
            if (NotHaveRights("302D")) return Forbid();
            foreach (int id in GetCheckedIds())
                ViewHandler.DeleteUrlData(id);
            UrlProvider.ClearCacheForUrlProvider();
            // A redirect rather than a view, so that reloading the result page does not repeat the
            // post.
            return RedirectToReferer();
        }

        [HttpPost]
        public ActionResult btnDeleteAllLanguage_Click()
        {
            if (NotHaveRights("302D")) return Forbid();
            ViewHandler.DeleteAllTemp302URLsInSelectedLanguage((string)Request.Query[Constants.ProviderNameKey], SessionHandler.SelectedLanguage, SessionHandler.SelectedSite);
            UrlProvider.ClearCacheForUrlProvider();
            return RedirectToReferer();
        }

        [HttpPost]
        public ActionResult btnDeleteAll_Click()
        {
            if (NotHaveRights("302D")) return Forbid();
            ViewHandler.DeleteAllTemp302URLs((string)Request.Query[Constants.ProviderNameKey], SessionHandler.SelectedSite);
            UrlProvider.ClearCacheForUrlProvider();
            return RedirectToReferer();
        }

        /// <summary>
        /// Options "0" to "4" set and "5" to "9" clear preserving: for all 302 URLs, the custom ones,
        /// all in the selected language, the custom ones in it, and the checked ones in it.
        /// </summary>
        [HttpPost]
        public ActionResult lbUpdate_Click(TempUrlsViewModel viewModel, int pg)
        {
            // Only "0" to "9" are accepted. The empty "Please select" value or any other text
            // updates nothing, and the confirmation label stays hidden.
            bool updated = int.TryParse(viewModel.SelectedPreserve, out int option) && option >= 0 && option <= 9;
            if (updated)
            {
                // Options 0 to 4 set preserving and 5 to 9 clear it, over the same five scopes.
                // For example, 7 gives scope 2: clear for all URLs in the selected language.
                int scope = option % 5;
                // Only scope 4 uses the checked rows, passed as quoted ids such as "'12','15'".
                // With no rows checked the list is empty.
                string ids = scope == 4 ? string.Join(",", GetCheckedIds().Select(id => "'" + id.ToString(CultureInfo.InvariantCulture) + "'")) : null;
                // Scopes 1 and 3 limit the update to the custom URLs. Scopes 2 to 4 limit it to
                // the selected language.
                BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, option < 5, scope == 1 || scope == 3, urlType,
                    scope >= 2 ? SessionHandler.SelectedLanguage : null, ids);
                // Cleared so the dropdown shows "Please select" again after an update.
                viewModel.SelectedPreserve = null;
            }
            return Show(viewModel, pg, updated);
        }

        [HttpGet]
        public ActionResult btnDownload_OnClick()
        {
            var csv = new StringBuilder();
            csv.AppendLine("RequestURL,RedirectURL");
            foreach (UrlData data in UrlProvider.GetAllCustomUrlDatas(SessionHandler.SelectedSite, urlType))
                csv.AppendFormat("{0},{1}\r\n", CsvField(data.RequestUrl), CsvField(data.RedirectUrl));
            // Sent as an attachment, so the browser saves the list as 302URLs.csv instead of
            // showing it.
            Response.Headers.Append("Content-Disposition", new ContentDisposition { FileName = "302URLs.csv", Inline = false }.ToString());
            return File(Encoding.UTF8.GetBytes(csv.ToString()), "text/csv");
        }

        /// <summary>
        /// Renders the list for the posted filters (none on a plain GET), at page pg.
        /// </summary>
        private ActionResult Show(TempUrlsViewModel posted, int pg, bool preservingUpdated = false)
        {
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            ViewModel.Selected = SelectedTab.Temp;
            ViewModel.lblPreserveVisible = preservingUpdated;
            // A posted language wins over the one stored in the session.
            ViewModel.SelectedLanguage = posted?.SelectedLanguage ?? SessionHandler.SelectedLanguage;
            ViewModel.txtFilter = posted?.txtFilter;
            ViewModel.SelectedCustomURL = posted?.SelectedCustomURL;
            ViewModel.SelectedPreserve = posted?.SelectedPreserve;
            // Skip stays 0 for pg of 1 or less. For example, pg 3 gives Skip 20, which is rows 21
            // to 30.
            if (pg > 1)
                Skip = (pg - 1) * numberOfHits;
            InitializeTableView();
            BindTempUrlsHits(pg);
            return View("Index", ViewModel);
        }

        private void InitializeTableView()
        {
            // Without "302D" the delete buttons keep their hidden default and the delete column
            // gets no heading.
            if (NotHaveRights("302D"))
            {
                ViewModel.HeadingDeleteBig = "";
            }
            else
            {
                ViewModel.btnDeleteAllVisible = true;
                ViewModel.btnDeleteAllLanguageVisible = true;
                ViewModel.btnDeleteCheckedVisible = true;
                ViewModel.btnDeleteAllOnClientClick = ViewModel.AreYouSureDelAll;
                ViewModel.btnDeleteAllText = ViewModel.DeleteAllCustom;
                ViewModel.btnDeleteAllLanguageOnClientClick = ViewModel.AreYouSureDelSel;
                ViewModel.btnDeleteAllLanguageText = ViewModel.DeleteAllCustomLang;
                ViewModel.btnDeleteCheckedOnClientClick = ViewModel.AreYouSureDelSel;
                ViewModel.btnDeleteCheckedToolTip = ViewModel.DeleteChecked;
            }
            ViewModel.lbUpdateText = ViewModel.Update;
            ViewModel.ddFilterLanguagesToolTip = ViewModel.LangFilter;
            ViewModel.ddlCustomURLToolTip = ViewModel.TypeFilter;
            ViewModel.txtFilterToolTip = ViewModel.TextFilter;

            // These values must match the switch in BindTempUrlsHits; any other value lists all
            // URLs.
            ViewModel.ddlCustomURLItems = new SelectList(new[]
            {
                new TextValue { Text = ViewModel.DropListTextAllUrls, Value = "all" },
                new TextValue { Text = ViewModel.DropListTextNonRedirectedUrls, Value = "noneredirected" },
                new TextValue { Text = ViewModel.DropListTextRedirectedUrls, Value = "redirected" },
                new TextValue { Text = ViewModel.DropListTextRegExPatternUrls, Value = "pattern" }
            }, "Value", "Text", ViewModel.SelectedCustomURL);

            // The ten texts get the values "0" to "9" that lbUpdate_Click parses, so their order
            // defines the options.
            var preserveTexts = new[] { ViewModel.PQS0, ViewModel.PQS1, ViewModel.PQS2, ViewModel.PQS3, ViewModel.PQS4, ViewModel.PQS5, ViewModel.PQS6, ViewModel.PQS7, ViewModel.PQS8, ViewModel.PQS9 };
            var preserveItems = new List<TextValue> { new TextValue { Text = ViewModel.PleaseSelect, Value = "" } };
            preserveItems.AddRange(preserveTexts.Select((text, i) => new TextValue { Text = text, Value = i.ToString(CultureInfo.InvariantCulture) }));
            ViewModel.ddlPreserveItems = new SelectList(preserveItems, "Value", "Text", ViewModel.SelectedPreserve);
        }

        private void BindTempUrlsHits(int pg)
        {
            string language = ViewModel.SelectedLanguage;
            // When no language is chosen yet, the first listed language is used and stored in the
            // session.
            if (language == null && ViewModel.Languages != null && ViewModel.Languages.Count > 0)
                language = ViewModel.Languages[0].LanguageId;
            if (language != SessionHandler.SelectedLanguage)
                SessionHandler.SelectedLanguage = language;
            ViewModel.SelectedLanguage = language;

            UrlFilterFacets facet = ViewModel.SelectedCustomURL switch
            {
                "noneredirected" => UrlFilterFacets.NoneRedirectedUrls,
                "redirected" => UrlFilterFacets.RedirectedUrls,
                "pattern" => UrlFilterFacets.RegExPatternUrls,
                _ => UrlFilterFacets.AllUrls
            };
            // A blank provider name is passed on as null.
            string pn = Request.Query[Constants.ProviderNameKey];
            if (string.IsNullOrWhiteSpace(pn))
                pn = null;

            ViewModel.Urls = UrlProvider.GetCustomUrlDatasLINQ(language, (ViewModel.txtFilter ?? "").Trim(), facet, numberOfHits,
                SessionHandler.SelectedSite, out int totalHits, pn, Skip, urlType).ToList();
            // Hosts are added after paging, so only the rows of the current page are touched.
            ViewModel.Urls = AdminManager.AddHostToURLs(ViewModel.Urls);

            // Paging appears only when the hits exceed one page. For example, 25 hits gives pages
            // 1 to 3, and page 3 shows 21 to 25 of 25.
            if (totalHits > numberOfHits)
            {
                ViewModel.SelectedPage = pg < 1 ? 1 : pg;
                ViewModel.rptPagingVisible = true;
                ViewModel.rptPagingDataSource = Enumerable.Range(1, (int)Math.Ceiling(totalHits / (double)numberOfHits));
                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, Math.Min(Skip + numberOfHits, totalHits), totalHits);
            }
            else
            {
                ViewModel.rptPagingVisible = false;
                // Here the format string takes the rows shown and the total, which are equal in
                // this branch.
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.Urls.Count, totalHits);
            }
        }

        /// <summary>
        /// The object ids of the rows whose cb&lt;ObjectId&gt; checkbox was posted.
        /// </summary>
        private IEnumerable<int> GetCheckedIds()
        {
            // The checkboxes are posted as "cb" plus the object id, for example "cb42" gives 42.
            // Keys with "cb" followed by something other than a number are skipped.
            foreach (string key in Request.Form.Keys)
                if (key.StartsWith("cb") && int.TryParse(key.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
                    yield return id;
        }

        private ActionResult RedirectToReferer()
        {
            // The referer is cut right after "/TempUrls/" (10 characters), so
            // "/x/TempUrls/Index?pg=2" becomes "/x/TempUrls/". A missing or non-local referer
            // falls back to the Index action.
            Uri refererUri = Request.GetTypedHeaders().Referer;
            string referer = refererUri == null ? "" : refererUri.IsAbsoluteUri ? refererUri.PathAndQuery : refererUri.ToString();
            int i = referer.IndexOf("/TempUrls/", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
                referer = referer.Substring(0, i + 10);
            if (!Url.IsLocalUrl(referer))
                return RedirectToAction("Index");
            return Redirect(referer);
        }
    }
}
