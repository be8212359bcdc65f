/*
 * Serves the admin page that lists gone (410) urls for the selected site and language, with
 * filtering, paging, single and bulk deletion, and a CSV download. Most page actions build a fresh
 * view model from the view handler and copy the language and filter into it. They then turn the
 * page number into a Skip offset and call InitializeDefaultView and then BindGoneUrlsHits, which
 * queries the url provider and fills the list, pager and hit text. The session holds the selected
 * site and language across requests, and binding may write the language back. The bulk delete
 * handlers check the "410D" right and redirect to the GoneUrls path of the referring page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Common;

using System.Net.Mime;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Routing;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Only users in these roles reach any action here; deletion rights are checked separately
    /// through NotHaveRights.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class GoneUrlsController : BaseController
    {
        /// <summary>
        /// Page size, used both as the provider's take count and as the divisor for the pager's
        /// page count.
        /// </summary>
        const int numberOfHits = 10;

        /// <summary>
        /// Rebuilt by every rendering action, and the helpers read and write it, so it must be set
        /// before InitializeDefaultView or BindGoneUrlsHits runs.
        /// </summary>
        protected GoneUrlsViewModel ViewModel { get; set; }
        protected IGoneUrlsViewHandler ViewHandler { get; set; }
        public IAdminManager AdminManager { get; set; }
        public IUrlProvider UrlProvider { get; set; }
        /// <summary>
        /// Rows to skip in the provider query; stays 0 unless a page above 1 is requested.
        /// </summary>
        public int Skip { get; set; }

		public GoneUrlsController(IGoneUrlsViewHandler viewHandler, IAdminManager adminManager, IUrlProvider urlProvider, IWebControlsHelper webControlsHelper) : base(webControlsHelper)
        {
            ViewHandler = viewHandler;
            AdminManager = adminManager;
            UrlProvider = urlProvider;

			// Falls back to the service locator for any dependency the constructor received as
			// null.
			if (ViewHandler == null) ViewHandler = ServiceLocator.Current.GetInstance<IGoneUrlsViewHandler>();
			if (AdminManager == null) AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();
			if (UrlProvider == null) UrlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
		}

		#region Page Events

		/// <summary>
		/// Entry action that shows the list of gone (410) urls.
		/// </summary>
		/// <param name="viewModel">Posted view model, if any</param>
		/// <param name="pg">Page number</param>
		[HttpGet]
        [HttpPost]
        public ActionResult Index(GoneUrlsViewModel viewModel, int pg)
		{
			ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage);

			ViewModel.Selected = SelectedTab.Gone;
			ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
			// A page of 0 (missing) or 1 leaves Skip at 0; page 4 gives Skip 30.
			if (pg > 1) Skip = (pg-1) * numberOfHits;

			// On GET the session language stands; on a POST the posted language and filter replace
			// it.
			if (this.Request.Method == "POST" && viewModel != null)
			{
				ViewModel.SelectedLanguage = viewModel.SelectedLanguage;
				ViewModel.txtFilter = viewModel.txtFilter;
			}

			InitializeDefaultView();

			BindGoneUrlsHits();

			return View(ViewModel);
		}

		/// <summary>
		/// Loads the gone urls for the selected language and filter into the view model.
		/// </summary>
		/// <param name="loadPager">Whether the pager is to be filled</param>
		private void BindGoneUrlsHits(bool loadPager=true)
		{
			string filter = "";

			try
			{
				// Reads the filter from the raw form rather than from ViewModel.txtFilter; on a
				// GET there is no form body, the access throws, and the catch leaves the filter
				// empty.
				filter = this.Request.Form["txtFilter"].ToString().Trim();
			}
			catch { }

			//Get list of URLs and put in viewmodel
			string languageId = ViewModel.SelectedLanguage;
			// With no selected language, the first language offered by the view model is used.
			if (languageId == null && ViewModel.Languages != null && ViewModel.Languages.Count > 0)
			{
				languageId = ViewModel.Languages[0].LanguageId;
			}
			// Stores the resolved language in the session, so later actions such as deleting by
			// language act on it.
			if (languageId != SessionHandler.SelectedLanguage)
			{
				SessionHandler.SelectedLanguage = languageId;
			}

			int totalHits = 0;

			// A blank provider name is passed on as null.
			string providerName = (string)this.Request.Query[Constants.ProviderNameKey];
			if (string.IsNullOrWhiteSpace(providerName))
				providerName = null;

			// gone URLs
			var masterUrlDatas = UrlProvider.GetGoneMasterUrlData(SessionHandler.SelectedSite, languageId, filter, numberOfHits, out totalHits, Skip, providerName).ToList();

			ViewModel.GoneUrls = masterUrlDatas;
			// The list shown is the one returned by AddHostToURLs, replacing the raw provider
			// result.
			ViewModel.GoneUrls = AdminManager.AddHostToURLs(ViewModel.GoneUrls);

			// The pager appears only when hits exceed one page; 25 hits give Ceiling(2.5) = 3
			// pages, numbered 1 to 3.
			if (totalHits > numberOfHits)
			{
				if (loadPager == true)
				{
					// The page number is re-read from the query string, not from the pg action
					// argument; a missing or unparsable value becomes page 1.
					int.TryParse((string)this.Request.Query["pg"], out int pg);
					if (pg == 0) pg = 1;
					ViewModel.SelectedPage = pg;
					ViewModel.rptPagingVisible = true;

					ViewModel.rptPagingDataSource = Enumerable.Range(1, (int)Math.Ceiling(((double)totalHits) / numberOfHits));
				}
				// Clamps the range end to the total: Skip 20 with 25 hits gives 30, clamped to 25,
				// so the text shows 21, 25 and 25.
				int numberOfHitsText = Skip + numberOfHits;
				if (numberOfHitsText > totalHits)
				{
					numberOfHitsText = totalHits;
				}
				ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, numberOfHitsText, totalHits);
			}
			else
			{
				ViewModel.rptPagingVisible = false;
				// HitsText serves as its own format string, filled with the shown count and the
				// total.
				ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.GoneUrls.Count, totalHits);
			}
		}

		#endregion

		#region Control Events

		/// <summary>
		/// Handles language selection event
		/// </summary>
		/// <param name="viewModel">Posted view model</param>
		/// <param name="pg">Page number</param>
		[HttpPost]
		public ActionResult ddLanguages_SelectedIndexChanged2(GoneUrlsViewModel viewModel, int pg)
		{
			// Saves the new language in the session before the view model is built for it.
			SessionHandler.SelectedLanguage = viewModel.SelectedLanguage;
			ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, viewModel.SelectedLanguage);

			ViewModel.Selected = SelectedTab.Gone;
			ViewModel.SelectedLanguage = viewModel.SelectedLanguage;
			ViewModel.txtFilter = viewModel.txtFilter;
			if (pg > 1) Skip = (pg - 1) * numberOfHits;

			InitializeDefaultView();

			BindGoneUrlsHits();

			return View(ViewModel);
		}

		/// <summary>
		/// Handler for deleting all checked urls
		/// </summary>
		/// <param name="viewModel">Posted view model</param>
		/// <param name="pg">Page number</param>
		[HttpPost]
		public ActionResult btnDeleteChecked_Click(GoneUrlsViewModel viewModel, int pg)
		{
			// Refuses the request for users without the "410D" right.
			if (NotHaveRights("410D")) return Forbid();
			// Each checked row posts a key of "cb" followed by its numeric id; a non-numeric
			// suffix makes Convert.ToInt32 throw.
			foreach (string key in this.Request.Form.Keys)
				if (key.StartsWith("cb"))
					ViewHandler.DeleteUrlData(Convert.ToInt32(key.Substring(2)));

			// Clears the provider cache after deleting, so later reads no longer return the
			// removed urls.
			UrlProvider.ClearCacheForUrlProvider();

			// redirect
			string path = this.Request.GetTypedHeaders().Referer?.ToString() ?? this.Url.Action("Index");
			int index = path.IndexOf("/GoneUrls/", StringComparison.InvariantCultureIgnoreCase);
			// Cuts the path just after "/GoneUrls/" (10 characters), dropping query values such as
			// the page; ".../GoneUrls/Index?pg=3" becomes ".../GoneUrls/". A path without that
			// segment is used unchanged.
			if (index >= 0) path = path.Substring(0, index + 10);
			return this.Redirect(path);
		}

		/// <summary>
		/// Handler for deleting all gone urls in the selected language
		/// </summary>
		[HttpPost]
		public ActionResult btnDeleteAllLanguage_Click()
		{
			if (NotHaveRights("410D")) return Forbid();
			// Unlike BindGoneUrlsHits, a blank provider name is passed through as read, without
			// turning it into null.
			string providerName = (string)this.Request.Query[Constants.ProviderNameKey];
			// Deletes by the session language, not by any posted value.
			ViewHandler.DeleteAll410URLsInSelectedLanguage(providerName, SessionHandler.SelectedLanguage, SessionHandler.SelectedSite);

			string path = this.Request.GetTypedHeaders().Referer?.ToString() ?? this.Url.Action("Index");
			int index = path.IndexOf("/GoneUrls/", StringComparison.InvariantCultureIgnoreCase);
			if (index >= 0) path = path.Substring(0, index + 10);
			return this.Redirect(path);
		}

		/// <summary>
		/// Handler for deleting all gone urls
		/// </summary>
		[HttpPost]
		public ActionResult btnDeleteAll_Click()
		{
			if (NotHaveRights("410D")) return Forbid();
			string providerName = (string)this.Request.Query[Constants.ProviderNameKey];
			// Deletes the site's gone urls across every language.
			ViewHandler.DeleteAll410URLs(providerName, SessionHandler.SelectedSite);

			string path = this.Request.GetTypedHeaders().Referer?.ToString() ?? this.Url.Action("Index");
			int index = path.IndexOf("/GoneUrls/", StringComparison.InvariantCultureIgnoreCase);
			if (index >= 0) path = path.Substring(0, index + 10);
			return this.Redirect(path);
		}

		/// <summary>
		/// Handles the Click event of the remove button
		/// </summary>
		/// <param name="hidObjectId">Id of the url to remove</param>
		/// <param name="pg">Page number</param>
		[HttpPost]
		public ActionResult btnRemoveClick(int hidObjectId, int pg)
		{
			// The view model is built before the delete, but the list is bound afterwards, so the
			// removed row no longer appears.
			ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage);

			ViewHandler.DeleteUrlData(hidObjectId);
			UrlProvider.ClearCacheForUrlProvider();

			ViewModel.Selected = SelectedTab.Gone;
			ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
			// Keeps the current filter from the form so the list stays filtered after the removal.
			ViewModel.txtFilter = (string)this.Request.Form["txtFilter"];
			if (pg > 1) Skip = (pg - 1) * numberOfHits;

			InitializeDefaultView();

			BindGoneUrlsHits();

			return View(ViewModel);
		}

		/// <summary>
		/// Handles the Click event of the btnFilter 
		/// </summary>
		/// <param name="viewModel">Posted view model</param>
		/// <param name="pg">Page number</param>
		[HttpPost]
		public ActionResult btnFilter_OnClick(GoneUrlsViewModel viewModel, int pg)
		{
			// Uses the session language; only the posted filter is taken from the submitted model.
			ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage);

			ViewModel.Selected = SelectedTab.Gone;
			ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
			ViewModel.txtFilter = viewModel.txtFilter;
			if (pg > 1) Skip = (pg - 1) * numberOfHits;

			InitializeDefaultView();

			BindGoneUrlsHits();

			return View(ViewModel);
		}

		/// <summary>
		/// Handles the Click event of the btnDownload 
		/// </summary>
		/// <remarks>
		/// Builds a CSV list of all gone urls of the selected site
		/// and returns it as an attachment.
		/// </remarks>
		[HttpGet]
        public ActionResult btnDownload_OnClick(object sender, EventArgs e)
        {
            // Takes every 410 url of the site, whatever the language, filter or page shown.
            IEnumerable<Logic.Data.UrlData> urlDatas = UrlProvider.GetAll410UrlDatas(SessionHandler.SelectedSite);

            StringBuilder csv = new StringBuilder();
            csv.AppendLine("RequestURL");
            foreach (Braverio.SeoManager.Logic.Data.UrlData urlData in urlDatas)
            {
                // Each row ends in CRLF regardless of the server's line ending.
                csv.AppendFormat("{0}\r\n", CsvField(urlData.RequestUrl));
            }

            // With Inline false the disposition is an attachment, so the browser saves the file
            // instead of showing it.
            ContentDisposition contentDisposition = new ContentDisposition
            {
                FileName = "410URLs.csv",
                Inline = false
            };

            this.Response.Headers.Add("Content-Disposition", contentDisposition.ToString());

            // Encoding.UTF8.GetBytes writes no byte order mark.
            var contents = Encoding.UTF8.GetBytes(csv.ToString());
            return File(contents, "text/csv");
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Initializes the default values for the view controls.
        /// </summary>
        private void InitializeDefaultView()
        {
            //Security
            bool notHaveRights = this.NotHaveRights("410D");
            // Without the right, all three delete buttons are hidden and the delete column heading
            // is blanked; confirmation scripts and labels are set only when the buttons show.
            if (notHaveRights)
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

            // Filter tooltips are set for every user, whatever their rights.
            ViewModel.ddFilterLanguagesToolTip = ViewModel.LangFilter;
            ViewModel.txtFilterToolTip = ViewModel.TextFilter;
        }

        #endregion
    }
}
