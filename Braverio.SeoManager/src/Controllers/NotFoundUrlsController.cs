using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Text;

using EPiServer.ServiceLocation;

using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Headers;
using Microsoft.AspNetCore.Mvc;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Any one of the listed roles grants access to every action in this controller.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class NotFoundUrlsController : BaseController
    {
        /// <summary>
        /// Page size for both the hit list and the pager.
        /// </summary>
        private const int numberOfHits = 10;
        protected NotFoundUrlsViewModel ViewModel { get; set; }
        protected INotFoundUrlsViewHandler ViewHandler { get; set; }
        public IAdminManager AdminManager { get; set; }
        public List<UrlData> Urls { get; set; }
        public IUrlProvider UrlProvider { get; set; }
        public int Skip { get; set; }


        /// <summary>
        /// Any constructor argument that arrives null is resolved from the ServiceLocator instead.
        /// </summary>
        public NotFoundUrlsController(INotFoundUrlsViewHandler viewHandler, IAdminManager adminManager, IUrlProvider urlProvider, IWebControlsHelper webControlsHelper)
            : base(webControlsHelper)
        {
            ViewHandler = viewHandler;
            AdminManager = adminManager;
            UrlProvider = urlProvider;

            if (ViewHandler == null) ViewHandler = ServiceLocator.Current.GetInstance<INotFoundUrlsViewHandler>();
            if (AdminManager == null) AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();
            if (UrlProvider == null) UrlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();

        }

        [HttpGet]
        [HttpPost]
        public ActionResult Index(NotFoundUrlsViewModel viewModel, int pg)
        {
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage);
            ViewModel.Selected = SelectedTab.NotFound;
            ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            if (pg > 1)
                Skip = (pg - 1) * numberOfHits;

            // On POST, the posted language and filter replace the defaults taken from the session.
            if (this.Request.Method == "POST" && viewModel != null)
            {
                ViewModel.SelectedLanguage = viewModel.SelectedLanguage;
                ViewModel.txtFilter = viewModel.txtFilter;
            }
            InitializeDefaultView();

            BindNotFoundUrlsHits();

            return View(ViewModel);
        }

        /// <summary>
        /// The filter is read from the raw form field, not from ViewModel.txtFilter. On a GET
        /// without form content, reading Request.Form throws and the filter stays empty.
        /// </summary>
        private void BindNotFoundUrlsHits(bool loadPager = true)
        {
            string filterText = "";
            try
            {
                filterText = this.Request.Form["txtFilter"].ToString().Trim();
            }
            catch { }

            var selectedLanguage = ViewModel.SelectedLanguage;

            // With no language chosen, the first listed language is used. Any change is stored in
            // the session.
            if (selectedLanguage == null && ViewModel.Languages != null && ViewModel.Languages.Count > 0)
            {
                selectedLanguage = ViewModel.Languages[0].LanguageId;
            }

            if (selectedLanguage != SessionHandler.SelectedLanguage)
            {
                SessionHandler.SelectedLanguage = selectedLanguage;
            }

            // Splits on single spaces only, so "Foo  Bar" gives "foo", "" and "bar". An empty
            // filter gives one empty keyword.
            var keywords = filterText.Split(' ').Select(keyword => keyword.Trim().ToLowerInvariant()).ToList();

            int hits = 0;

            ViewModel.NotFoundUrls =
                UrlProvider.GetNotFoundUrlData(
                        SessionHandler.SelectedSite, selectedLanguage, keywords, numberOfHits, out hits, Skip)
                    .ToList();

            ViewModel.NotFoundUrls = AdminManager.AddHostToURLs(ViewModel.NotFoundUrls);


            // The pager appears only when hits exceed one page. For example, 25 hits give pages 1
            // to 3.
            if (hits > numberOfHits)
            {
                if (loadPager)
                {
                    
                    // The highlighted page comes from the query string, not from the pg argument
                    // used for Skip. A missing or unparseable value means page 1.
                    Int32.TryParse((String)this.Request.Query["pg"], out var pg);


                    if (pg == 0) pg = 1;

                    ViewModel.SelectedPage = pg;
                    ViewModel.rptPagingVisible = true;
                    ViewModel.rptPagingDataSource =
                        Enumerable.Range(1, (int)Math.Ceiling(hits / ((double)numberOfHits)));
                }

                // Last shown hit, capped at the total. Skip 20 with 25 hits shows 21 to 25.
                var showingFrom = Skip + numberOfHits;
                if (showingFrom > hits)
                {
                    showingFrom = hits;
                }

                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, showingFrom, hits);
            }
            else
            {
                ViewModel.rptPagingVisible = false;
                // HitsText serves as the format and is then replaced by its result, with {0} as
                // the shown count and {1} as the total.
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.NotFoundUrls.Count, hits);
            }
        }

        [HttpPost]
        public ActionResult ddLanguages_SelectedIndexChanged2(NotFoundUrlsViewModel viewModel, int pg)
        {
            // The new language is stored in the session before the model is built for it.
            SessionHandler.SelectedLanguage = viewModel.SelectedLanguage;
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, viewModel.SelectedLanguage);
            ViewModel.Selected = SelectedTab.NotFound;

            ViewModel.SelectedLanguage = viewModel.SelectedLanguage;
            ViewModel.txtFilter = viewModel.txtFilter;
            if (pg > 1)
                Skip = (pg - 1) * numberOfHits;
            InitializeDefaultView();

            BindNotFoundUrlsHits();

            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult btnDeleteChecked_Click(NotFoundUrlsViewModel viewModel, int pg)
        {
            // Without the 404D right the request is refused before anything is deleted.
            if (NotHaveRights("404D")) return Forbid();
            // Checked rows post keys of "cb" followed by the row id. A non-numeric suffix throws
            // FormatException mid-loop, after earlier rows are already deleted.
            foreach (var key in this.Request.Form.Keys)
                if (key.StartsWith("cb")) ViewHandler.DeleteUrlData(Convert.ToInt32(key.Substring(2)));

            UrlProvider.ClearCacheForUrlProvider();

            // Returns to the referring page, or to Index when there is none. The URL is cut just
            // after "/NotFoundUrls/" (14 characters), which drops the action and query, so
            // ".../NotFoundUrls/Index?pg=3" becomes ".../NotFoundUrls/".
            var urlReference = Request.GetTypedHeaders().Referer?.ToString() ?? Url.Action("Index");

            var idx = urlReference.IndexOf("/NotFoundUrls/", StringComparison.InvariantCultureIgnoreCase);
            if (idx >= 0) urlReference = urlReference.Substring(0, idx + 14);

            return this.Redirect(urlReference);
        }

        [HttpPost]
        public ActionResult btnDeleteAllLanguage_Click()
        {
            if (NotHaveRights("404D")) return Forbid();
            // Deletes rows for the session's language and site. The provider name comes from the
            // query string.
            ViewHandler.

                DeleteAll404URLsInSelectedLanguage((String)this.Request.Query[Constants.ProviderNameKey],
                    SessionHandler.SelectedLanguage, SessionHandler.SelectedSite);

            var urlReference = Request.GetTypedHeaders().Referer?.ToString() ?? Url.Action("Index");

            var idx = urlReference.IndexOf("/NotFoundUrls/", StringComparison.InvariantCultureIgnoreCase);
            if (idx >= 0) urlReference = urlReference.Substring(0, idx + 14);

            return this.Redirect(urlReference);
        }

        [HttpPost]
        public ActionResult btnDeleteAll_Click()
        {
            if (NotHaveRights("404D")) return Forbid();
            ViewHandler.DeleteAll404URLs((String)this.Request.Query[Constants.ProviderNameKey], SessionHandler.SelectedSite);

            var urlReference = Request.GetTypedHeaders().Referer?.ToString() ?? Url.Action("Index");

            var idx = urlReference.IndexOf("/NotFoundUrls/", StringComparison.InvariantCultureIgnoreCase);
            if (idx >= 0) urlReference = urlReference.Substring(0, idx + 14);

            return this.Redirect(urlReference);
        }

        [HttpPost]
        public ActionResult btnRemoveClick(int hidObjectId, int pg)
        {
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage);
            // Removes one row, then re-renders the requested page with the posted filter.
            ViewHandler.DeleteUrlData(hidObjectId);
            UrlProvider.ClearCacheForUrlProvider();

            ViewModel.Selected = SelectedTab.NotFound;
            ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            ViewModel.txtFilter = this.Request.Form["txtFilter"];

            if (pg > 1)
                Skip = (pg - 1) * numberOfHits;


            InitializeDefaultView();
            BindNotFoundUrlsHits();

            return View(ViewModel);
        }


        [HttpPost]
        public ActionResult btnFilter_OnClick(NotFoundUrlsViewModel viewModel, int pg)
        {
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage);
            ViewModel.Selected = SelectedTab.NotFound;
            ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            ViewModel.txtFilter = viewModel.txtFilter;
            if (pg > 1)
                Skip = (pg - 1) * numberOfHits;

            InitializeDefaultView();

            BindNotFoundUrlsHits();

            return View(ViewModel);
        }

        [HttpGet]
        public ActionResult btnDownload_OnClick(object sender, EventArgs e)
        {
            var urlDatas = UrlProvider.GetAll404UrlDatas(SessionHandler.SelectedSite);

            var csv = new StringBuilder();
            csv.AppendLine("RequestURL");

            foreach (var data in urlDatas)
            {
                csv.AppendFormat("{0}\r\n", CsvField(data.RequestUrl));
            }

            // Inline = false sends the file as an attachment named 404URLs.csv.
            var contentDisposition = new ContentDisposition
            {
                FileName = "404URLs.csv",
                Inline = false
            };

            Response.Headers.Add("Content-Disposition", contentDisposition.ToString());

            // Encoding.UTF8.GetBytes adds no byte order mark.
            var buffer = Encoding.UTF8.GetBytes(csv.ToString());
            return File(buffer, "text/csv");

        }

        /// <summary>
        /// Delete buttons and their texts depend on the 404D right. The filter tooltips are set
        /// either way.
        /// </summary>
        private void InitializeDefaultView()
        {
            var noDeleteRights = NotHaveRights("404D");

            if (noDeleteRights)
            {
                ViewModel.btnDeleteAllVisible = false;
                ViewModel.btnDeleteAllLanguageVisible = false;
                ViewModel.btnDeleteCheckedVisible = false;
                ViewModel.HeadingDelete = "";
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

            ViewModel.ddFilterLanguagesToolTip = ViewModel.LangFilter;
            ViewModel.txtFilterToolTip = ViewModel.TextFilter;

        }
    }
}
