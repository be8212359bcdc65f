/*
 * Serves the admin pages for custom 301 redirect URLs. From these pages a user can list, filter,
 * page through, delete and export them, and set whether their query strings are preserved. Each
 * action that renders the page builds a fresh default view model for the session's selected site
 * and copies the filter inputs onto it. It then turns the pg argument into Skip and calls
 * InitializeTableView and then BindCustomUrlsHits. InitializeTableView sets button visibility and
 * fills the dropdowns, and BindCustomUrlsHits queries UrlProvider for one page of rows and fills
 * the pager. The delete actions check the "301D" right, delete through ViewHandler and redirect
 * back to the Referer. SessionHandler carries the selected site and language between requests.
 */
using EPiServer.Globalization;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Braverio.SeoManager.Logic.Core;
using Constants = Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mime;
using System.Text;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Only users in one of these roles reach any action here. Delete actions also check the "301D"
    /// right on top of this.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class CustomUrlsController : BaseController
    {
        /// <summary>
        /// Page size. It is used as the query's take count, the Skip step and the divisor for the
        /// pager's page count.
        /// </summary>
        private const int numberOfHits = 10;

        /// <summary>
        /// Rebuilt by every rendering action before InitializeTableView and BindCustomUrlsHits run,
        /// because both read it and write to it.
        /// </summary>
        protected CustomUrlsViewModel ViewModel { get; set; }

        protected ICustomUrlsViewHandler ViewHandler { get; set; }

        public Logic.Presentation.IAdminManager AdminManager { get; set; }

        public List<UrlData> Urls { get; set; }

        public IUrlProvider UrlProvider { get; set; }
        /// <summary>
        /// Zero-based row offset. It stays 0 unless pg is above 1, and pg 3 gives (3 - 1) * 10 =
        /// 20.
        /// </summary>
        public int Skip { get; set; }

        public CustomUrlsController(ICustomUrlsViewHandler viewHandler, Logic.Presentation.IAdminManager adminManager, IUrlProvider urlProvider, IWebControlsHelper webControlsHelper) : base(webControlsHelper)
        {
            ViewHandler = viewHandler;
            AdminManager = adminManager;
            UrlProvider = urlProvider;
            // Any dependency that arrives as null is resolved from the service locator, so the
            // controller also works when constructed without injection.
            if (this.ViewHandler == null) this.ViewHandler = ServiceLocator.Current.GetInstance<ICustomUrlsViewHandler>();
            if (this.AdminManager == null) this.AdminManager = ServiceLocator.Current.GetInstance<Logic.Presentation.IAdminManager>();
            if (this.UrlProvider == null) this.UrlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
        }

        [HttpGet]
        [HttpPost]
        public ActionResult Index(CustomUrlsViewModel viewModel, int pg)
        {
            this.ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            this.ViewModel.Selected = Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.SelectedTab.Custom;
            this.ViewModel.lblPreserveVisible = false;
            this.ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            // pg values of 0, 1 or below, including a missing pg, leave Skip at 0, which means the
            // first page.
            if (pg > 1)
                this.Skip = (pg - 1) * numberOfHits;
            if (this.Request.Method == "POST")
            {
                if (viewModel != null)
                {
                    ViewModel.SelectedLanguage = viewModel.SelectedLanguage;
                    this.ViewModel.txtFilter = viewModel.txtFilter;
                    this.ViewModel.SelectedCustomURL = viewModel.SelectedCustomURL;
                }
            }
            InitializeTableView();
            BindCustomUrlsHits(true);
            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult ddLanguages_SelectedIndexChanged2(CustomUrlsViewModel viewModel, int pg)
        {
            SessionHandler.SelectedLanguage = viewModel.SelectedLanguage;
            this.ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            this.ViewModel.Selected = Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.SelectedTab.Custom;
            this.ViewModel.lblPreserveVisible = false;
            this.ViewModel.SelectedLanguage = viewModel.SelectedLanguage;
            this.ViewModel.txtFilter = viewModel.txtFilter;
            this.ViewModel.SelectedCustomURL = viewModel.SelectedCustomURL;
            if (pg > 1)
                this.Skip = (pg - 1) * numberOfHits;
            InitializeTableView();
            BindCustomUrlsHits(true);
            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult ddlCustomURL_OnSelectedIndexChanged(CustomUrlsViewModel viewModel, int pg)
        {
            this.ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            this.ViewModel.Selected = Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.SelectedTab.Custom;
            this.ViewModel.lblPreserveVisible = false;
            this.ViewModel.SelectedCustomURL = viewModel.SelectedCustomURL;
            this.ViewModel.SelectedLanguage = viewModel.SelectedLanguage; 
            this.ViewModel.txtFilter = viewModel.txtFilter;
            if (pg > 1)
                this.Skip = (pg - 1) * numberOfHits;
            InitializeTableView();
            BindCustomUrlsHits(true);
            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult btnDeleteChecked_Click(CustomUrlsViewModel viewModel, int pg)
        {
            // Without the delete right, the request is refused before anything is removed.
            if (NotHaveRights("301D")) return Forbid();
            foreach (var key in this.Request.Form.Keys)
                if (key.StartsWith("cb"))
                    ViewHandler.DeleteUrlData(Convert.ToInt32(key.Substring(2)));
            // Clears the provider's cache after deleting, so deleted entries are no longer served
            // from it.
            UrlProvider.ClearCacheForUrlProvider();

            return RedirectToReferer();
        }

        [HttpPost]
        public ActionResult btnDeleteAllLanguage_Click()
        {
            if (NotHaveRights("301D")) return Forbid();
            // The provider name comes from the query string, and the language and site come from
            // the session. The posted form is not read.
            ViewHandler.DeleteAllCustom301URLsInSelectedLanguage((string)this.Request.Query[Constants.ProviderNameKey], SessionHandler.SelectedLanguage, SessionHandler.SelectedSite);
            return RedirectToReferer();
        }

        [HttpPost]
        public ActionResult btnDeleteAll_Click()
        {
            if (NotHaveRights("301D")) return Forbid();
            ViewHandler.DeleteAllCustom301URLs((string)this.Request.Query[Constants.ProviderNameKey], SessionHandler.SelectedSite);
            return RedirectToReferer();
        }

        private ActionResult RedirectToReferer()
        {
            // Sends the user back to the list page they came from. The action path and query, such
            // as pg, are cut off, so the list reopens on its first page.
            Uri refererUri = this.Request.GetTypedHeaders().Referer;
            string referer = refererUri == null ? "" : refererUri.IsAbsoluteUri ? refererUri.PathAndQuery : refererUri.ToString();
            // If the Referer is "/admin/CustomUrls/btnFilter_OnClick?pg=3", the match ends after
            // the 12 characters of "/CustomUrls/" and the result is "/admin/CustomUrls/".
            int i = referer.IndexOf("/CustomUrls/", StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
                referer = referer.Substring(0, i + 12);
            // A missing or empty Referer, or any URL that is not local, falls back to Index
            // instead of being redirected to.
            if (!this.Url.IsLocalUrl(referer))
                return this.RedirectToAction("Index");
            return this.Redirect(referer);
        }

        [HttpPost]
        public ActionResult btnRemoveClick(int hidObjectId, int pg)
        {
            this.ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            ViewHandler.DeleteUrlData(hidObjectId);
            UrlProvider.ClearCacheForUrlProvider();
            this.ViewModel.Selected = Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.SelectedTab.Custom;
            this.ViewModel.lblPreserveVisible = false;
            this.ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            this.ViewModel.txtFilter = (string)Request.Form["txtFilter"];
            if (pg > 1)
                this.Skip = (pg - 1) * numberOfHits;
            InitializeTableView();
            BindCustomUrlsHits(true);
            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult btnFilter_OnClick(CustomUrlsViewModel viewModel, int pg)
        {
            this.ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            this.ViewModel.Selected = Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.SelectedTab.Custom;
            this.ViewModel.lblPreserveVisible = false;
            this.ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            this.ViewModel.txtFilter = viewModel.txtFilter;
            this.ViewModel.SelectedCustomURL = viewModel.SelectedCustomURL;
            if (pg > 1)
                this.Skip = (pg - 1) * numberOfHits;
            InitializeTableView();
            BindCustomUrlsHits(true);
            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult lbUpdate_Click(CustomUrlsViewModel viewModel)
        {
            if (!string.IsNullOrEmpty(viewModel.SelectedPreserve))
            {
                int urlType = Constants.PERMANENT_REDIRECT_301;

                // The first flag is true for values 0 to 4, the "Preserve" half of the list, and
                // false for 5 to 9, the "Not preserve" half. The second flag is true for 1, 3, 6
                // and 8. The session language is passed for 2 to 4 and 7 to 9. The checked row ids
                // are passed only for 4 and 9.
                switch (viewModel.SelectedPreserve)
                {
                    case "0":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, false, urlType, null, null);
                        break;
                    case "1":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, true, urlType, null, null);
                        break;
                    case "2":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, false, urlType, SessionHandler.SelectedLanguage, null);
                        break;
                    case "3":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, true, urlType, SessionHandler.SelectedLanguage, null);
                        break;
                    case "4":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, false, urlType, SessionHandler.SelectedLanguage, GetSelectedNodeIds());
                        break;
                    case "5":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, false, urlType, null, null);
                        break;
                    case "6":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, true, urlType, null, null);
                        break;
                    case "7":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, false, urlType, SessionHandler.SelectedLanguage, null);
                        break;
                    case "8":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, true, urlType, SessionHandler.SelectedLanguage, null);
                        break;
                    case "9":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, false, urlType, SessionHandler.SelectedLanguage, GetSelectedNodeIds());
                        break;
                }
                // After an update, the model is rebuilt from defaults and the confirmation label
                // is shown. This happens even when the value matched no case and nothing was
                // updated.
                this.ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
                this.ViewModel.lblPreserveVisible = true;
            }
            else
            {
                // When no action was chosen, the posted model is reused as it is, with the label
                // hidden.
                viewModel.lblPreserveVisible = false;
                this.ViewModel = viewModel;
            }
            ViewModel.Selected = Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.SelectedTab.Custom;
            // The session language always overrides the posted one for the re-rendered page.
            this.ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            this.ViewModel.txtFilter = viewModel.txtFilter;
            this.ViewModel.SelectedCustomURL = viewModel.SelectedCustomURL;
            InitializeTableView();
            BindCustomUrlsHits(true);
            return View(ViewModel);
        }

        [HttpGet]
        public ActionResult btnDownload_OnClick(object sender, EventArgs e)
        {
            var values = UrlProvider.GetAllCustomUrlDatas(SessionHandler.SelectedSite, Constants.PERMANENT_REDIRECT_301);
            var csv = new StringBuilder();
            csv.AppendLine("RequestURL,RedirectURL");
            foreach (UrlData data in values)
            {
                csv.AppendFormat("{0},{1}\r\n", CsvField(data.RequestUrl), CsvField(data.RedirectUrl));
            }
            // Inline = false makes the header an attachment, so the browser downloads 301URLs.csv
            // instead of showing it.
            var contentDisposition = new ContentDisposition
            {
                FileName = "301URLs.csv",
                Inline = false,
            };
            this.Response.Headers.Add("Content-Disposition", contentDisposition.ToString());

            // Encoding.UTF8.GetBytes writes no byte order mark, so the file is plain UTF-8 bytes.
            byte[] fileContents = Encoding.UTF8.GetBytes(csv.ToString());
            return this.File(fileContents, "text/csv");
        }

        /// <summary>
        /// Builds the list of checked row ids that lbUpdate_Click passes for "selected" actions.
        /// </summary>
        private string GetSelectedNodeIds()
        {
            string selectedIds = "";
            foreach (var key in this.Request.Form.Keys)
            {
                if (key.StartsWith("cb"))
                {
                    int id;
                    // Keys with a suffix that is not a number are skipped instead of throwing.
                    if (int.TryParse(key.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        // Each id is quoted and followed by a comma, so checking cb3 and cb7 gives
                        // "'3','7',". The trailing comma is removed below.
                        selectedIds = selectedIds + "'" + id.ToString(CultureInfo.InvariantCulture) + "',";
                    }
                }
            }
            // With nothing checked, the result stays an empty string.
            if (selectedIds != "")
            {
                selectedIds = selectedIds.Substring(0, selectedIds.Length - 1);
            }
            return selectedIds;
        }

        /// <summary>
        /// Must run after ViewModel is built and after SelectedPreserve and SelectedCustomURL are
        /// set, because the two dropdowns it fills mark those values as selected.
        /// </summary>
        protected void InitializeTableView()
        {
            bool noDeleteRights;
            noDeleteRights = NotHaveRights("301D");
            // Users without the delete right see no delete buttons or delete heading. The delete
            // actions still reject them on their own.
            if (noDeleteRights)
            {
                this.ViewModel.btnDeleteAllVisible = false;
                this.ViewModel.btnDeleteAllLanguageVisible = false;
                this.ViewModel.btnDeleteCheckedVisible = false;
                this.ViewModel.HeadingDeleteBig = "";
            }
            else
            {
                this.ViewModel.btnDeleteAllVisible = true;
                this.ViewModel.btnDeleteAllLanguageVisible = true;
                this.ViewModel.btnDeleteCheckedVisible = true;

                // The "delete selected" confirmation text is shared by the language-wide delete
                // button and the checked-rows delete button.
                this.ViewModel.btnDeleteAllOnClientClick = this.ViewModel.AreYouSureDelAll;
                this.ViewModel.btnDeleteAllText = this.ViewModel.DeleteAllCustom;

                this.ViewModel.btnDeleteAllLanguageOnClientClick = this.ViewModel.AreYouSureDelSel;
                this.ViewModel.btnDeleteAllLanguageText = this.ViewModel.DeleteAllCustomLang;

                this.ViewModel.btnDeleteCheckedOnClientClick = this.ViewModel.AreYouSureDelSel;
                this.ViewModel.btnDeleteCheckedToolTip = this.ViewModel.DeleteChecked;
            }
            this.ViewModel.lbUpdateText = this.ViewModel.Update;
            this.ViewModel.ddFilterLanguagesToolTip = this.ViewModel.LangFilter;
            this.ViewModel.ddlCustomURLToolTip = this.ViewModel.TypeFilter;
            this.ViewModel.txtFilterToolTip = this.ViewModel.TextFilter;
            InitializeUrlTypeFilter();
            FillDdlPreserve();
        }

        /// <summary>
        /// The item values "0" to "9" must stay in step with the switch in lbUpdate_Click. The
        /// empty first value means no action, and lbUpdate_Click treats that as "only re-render".
        /// </summary>
        private void FillDdlPreserve()
        {
            var items = new List<TextValue>();
            items.Add(new TextValue
            {
                Text = "-- Please select preserve action --",
                Value = ""
            });
            items.Add(new TextValue
            {
                Text = "Preserve query strings for all 301 URLs",
                Value = "0"
            });
            items.Add(new TextValue
            {
                Text = "Preserve query strings for all custom 301 URLs",
                Value = "1"
            });
            items.Add(new TextValue
            {
                Text = "Preserve query strings for all 301 URLs in selected language",
                Value = "2"
            });
            items.Add(new TextValue
            {
                Text = "Preserve query strings for all custom 301 URLs in selected language",
                Value = "3"
            });
            items.Add(new TextValue
            {
                Text = "Preserve query strings for selected custom 301 URLs",
                Value = "4"
            });
            items.Add(new TextValue
            {
                Text = "Not preserve query strings for all 301 URLs",
                Value = "5"
            });
            items.Add(new TextValue
            {
                Text = "Not preserve query strings for all custom 301 URLs",
                Value = "6"
            });
            items.Add(new TextValue
            {
                Text = "Not preserve query strings for all 301 URLs in selected language",
                Value = "7"
            });
            items.Add(new TextValue
            {
                Text = "Not preserve query strings for all custom 301 URLs in selected language",
                Value = "8"
            });
            items.Add(new TextValue
            {
                Text = "Not preserve query strings for selected custom 301 URLs",
                Value = "9"
            });
            // Marks the model's SelectedPreserve as selected. On paths that rebuild the model,
            // that is the default model's value.
            this.ViewModel.ddlPreserveItems = new SelectList(items, "Value", "Text", this.ViewModel.SelectedPreserve);
        }
        /// <summary>
        /// Item values are the strings that GetFacet maps to filter facets.
        /// </summary>
        private void InitializeUrlTypeFilter()
        {
            var items = new List<TextValue>();
            items.Add(new TextValue
            {
                Text = ViewModel.DropListTextAllUrls,
                Value = "all"
            });

            items.Add(new TextValue
            {
                Text = ViewModel.DropListTextNonRedirectedUrls,
                Value = "noneredirected"
            });

            items.Add(new TextValue
            {
                Text = ViewModel.DropListTextRedirectedUrls,
                Value = "redirected"
            });
            items.Add(new TextValue
            {
                Text = ViewModel.DropListTextRegExPatternUrls,
                Value = "pattern"
            });
            // If SelectedCustomURL matches none of the values, no item is marked as selected.
            this.ViewModel.ddlCustomURLItems = new SelectList(items, "Value", "Text", this.ViewModel.SelectedCustomURL);
        }

        /// <summary>
        /// "all", null and any unknown value all fall through to AllUrls.
        /// </summary>
        private UrlFilterFacets GetFacet(string requestedData)
        {
            UrlFilterFacets selectedFacet = UrlFilterFacets.AllUrls;
            switch (requestedData)
            {
                case "noneredirected":
                    selectedFacet = UrlFilterFacets.NoneRedirectedUrls;
                    break;
                case "redirected":
                    selectedFacet = UrlFilterFacets.RedirectedUrls;
                    break;
                case "pattern":
                    selectedFacet = UrlFilterFacets.RegExPatternUrls;
                    break;
            }
            return selectedFacet;
        }

        /// <summary>
        /// Fills ViewModel.Urls with one page of rows, plus the hit text and pager. It relies on
        /// Skip, the model's language and the URL type filter being set first.
        /// </summary>
        private void BindCustomUrlsHits(bool loadPager = true)
        {
            var filter = "";
            // The text filter is read from the raw form, not from the view model. On a GET, or on
            // a POST without form content, reading Form throws. The empty catch then leaves the
            // filter as "".
            try
            {
                filter = this.Request.Form["txtFilter"].ToString().Trim();
            }
            catch { }
            var customUrlFilter = ViewModel.SelectedCustomURL;
            var facet = GetFacet(customUrlFilter);
            var languageFilter = ViewModel.SelectedLanguage;
            // With no language chosen, the first language of the site is used. Below, that
            // language is also saved to the session.
            if (languageFilter == null)
            {
                if (ViewModel.Languages != null && ViewModel.Languages.Count > 0)
                {
                    languageFilter = ViewModel.Languages[0].LanguageId;
                }
            }
            if (languageFilter != SessionHandler.SelectedLanguage)
            {
                SessionHandler.SelectedLanguage = languageFilter;
            }
            int totalHits = 0;
            string providerName = (string)this.Request.Query[Constants.ProviderNameKey];
            // A blank provider name is passed as null instead of as empty or whitespace.
            if (string.IsNullOrWhiteSpace(providerName))
            {
                providerName = null;
            }

            // Returns at most numberOfHits rows starting at Skip, and sets totalHits to the full
            // match count through the out parameter.
            var urlDatas = UrlProvider.GetCustomUrlDatasLINQ(languageFilter, filter, facet, numberOfHits,
                    SessionHandler.SelectedSite, out totalHits, providerName, Skip, Constants.PERMANENT_REDIRECT_301);

            ViewModel.Urls = urlDatas.ToList();
            ViewModel.Urls = AdminManager.AddHostToURLs(ViewModel.Urls);
            // The pager is shown only when the matches fill more than one page.
            if (totalHits > numberOfHits)
            {
                if (loadPager)
                {
                    int pg;
                    // The highlighted page comes from the query string. A missing or unreadable pg
                    // becomes page 1.
                    int.TryParse((string)this.Request.Query["pg"], out pg);
                    if (pg == 0) pg = 1;
                    ViewModel.SelectedPage = pg;
                    ViewModel.rptPagingVisible = true;
                    // The page count is rounded up, so 25 hits give pages 1 to 3.
                    ViewModel.rptPagingDataSource = Enumerable.Range(1,(int)Math.Ceiling(totalHits / (decimal)numberOfHits));
                }
                // The last row shown is capped at the total. With Skip 20 and 25 hits, the text
                // reads rows 21 to 25 of 25.
                var max = Skip + numberOfHits;
                if (max > totalHits)
                {
                    max = totalHits;
                }
                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, max, totalHits);
            }
            else
            {
                ViewModel.rptPagingVisible = false;
                // HitsText serves as the format string, taking the shown count and the total, and
                // is then overwritten by its own result.
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.Urls.Count, totalHits);
            }
        }
    }
}
