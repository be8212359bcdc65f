/*
 * Admin page that lists gone (410) URLs for the selected site and language in pages of 25, with
 * filtering, single, checked and bulk deletion, CSV import through a modal dialog, and CSV export.
 * The first request builds the view in InitializeDefaultView. Every later action ends by reloading
 * the view model through the view handler and rebinding the URL repeater, and MakePager rebuilds
 * the page links and hit text from the new total. The page index lives in view state while Skip is
 * recomputed per request. Site and language come from SessionHandler, which the filter and
 * language handlers update before reloading.
 */
using System;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Data;
using System.Web.UI.WebControls;
using System.Linq;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using System.IO;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = AccessLevel.Administer)]
    public partial class GoneUrls : BaseAdminPage
    {
        /// <summary>
        /// Page size: the number of rows fetched per request and the divisor for the page count in
        /// MakePager.
        /// </summary>
        const int numberOfHits = 25;

        public GoneUrlsViewModel ViewModel { get; set; }
        public IGoneUrlsViewHandler ViewHandler { get; set; }
        public Logic.Presentation.IAdminManager AdminManager { get; set; }
        public Logic.Core.IUrlProvider UrlProvider { get; set; }

        /// <summary>
        /// Row offset of the shown page. It is not kept in view state, so it is 0 on every request
        /// until rptGonePaging_ItemCommand sets it from SelectedPage.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Zero-based index of the marked pager link, kept in view state under SP so it survives
        /// postbacks; before it is first set the entry is null and Convert.ToInt32 returns 0.
        /// </summary>
        public int SelectedPage
        {
            get
            {
                return Convert.ToInt32(ViewState["SP"]);
            }
            set
            {
                ViewState["SP"] = value;
            }
        }

        /// <summary>
        /// Passes P410 to the base page and resolves the view handler, admin manager and URL
        /// provider from the service locator when they have not been assigned.
        /// </summary>
        public GoneUrls()
            : base(P410)
        {
            if (ViewHandler == null)
                ViewHandler = ServiceLocator.Current.GetInstance<IGoneUrlsViewHandler>();
            if(AdminManager == null)
                AdminManager = ServiceLocator.Current.GetInstance<Logic.Presentation.IAdminManager>();
            if (UrlProvider == null)
                UrlProvider = ServiceLocator.Current.GetInstance<Logic.Core.IUrlProvider>();
        }

        /// <summary>
        /// Selects the gone-URL tab in the navigation control before handing on to the base
        /// initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            tabNavigationControl.Selected = SelectedTab.GoneUrls;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Makes Enter in the form trigger the filter button.
            Form.DefaultButton = btnFilter.UniqueID;

            // Only the first request builds the view here; on postbacks ViewModel stays unset
            // until an event handler calls GetFilteredView or the pager handler loads it.
            if (!IsPostBack)
            {
                InitializeDefaultView();

                btnFilter.Text = btnFilter.ToolTip = ViewModel.Filter;
                btnImport.Text = ViewModel.ImportCSV;
                btnImport.ToolTip = ViewModel.ImportCSVTitle;
                btnDownload.Text = ViewModel.DownloadCSV;
                btnDownload.ToolTip = ViewModel.DownloadCSVTitle;

                // Runs after InitializeDefaultView because it reads ViewModel.Languages.
                SetupFilterLanguages();
            }
        }

        protected void btnDeleteAll_Click(object sender, EventArgs e)
        {
            // Passes the pn query value and the session's site, then reloads the list from page
            // one.
            ViewHandler.DeleteAllGoneURLS(Request.QueryString["pn"], SessionHandler.SelectedSite);
            GetFilteredView();
        }

        protected void btnDeleteAllLanguage_Click(object sender, EventArgs e)
        {
            ViewHandler.DeleteAllGoneURLsInSelectedLanguage(Request.QueryString["pn"],SessionHandler.SelectedLanguage,SessionHandler.SelectedSite);
            GetFilteredView();
        }

        protected void btnDeleteChecked_Click(object sender, EventArgs e)
        {
            // Checked row boxes post as form keys made of cb plus the record id, so cb42 deletes
            // record 42; a cb key with a non-numeric tail makes Convert.ToInt32 throw.
            foreach (string key in Request.Form.Keys)
            {
                if (key.StartsWith("cb"))
                {
                    ViewHandler.DeleteUrlData(Convert.ToInt32(key.Substring(2)));
                }
            }
            GetFilteredView();
        }

        protected void btnRemoveClick(object sender, CommandEventArgs e)
        {
            // The command argument carries the record id of the row whose remove button was
            // pressed.
            ViewHandler.DeleteUrlData(Convert.ToInt32(e.CommandArgument));
            GetFilteredView();
        }

        protected void btnFilter_click(object sender, EventArgs e)
        {
            // Stores the chosen language in the session first, since GetFilteredView reads it from
            // there.
            SessionHandler.SelectedLanguage = ddFilterLanguages.SelectedValue;
            GetFilteredView();
        }

        protected void ddLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            SessionHandler.SelectedLanguage = ((DropDownList)sender).SelectedValue;
            GetFilteredView();
        }

        /// <summary>
        /// Handles a pager click. The link at the old SelectedPage loses the sel class before
        /// SelectedPage is overwritten, because that stored index is the only record of which link
        /// was marked.
        /// </summary>
        protected void rptGonePaging_ItemCommand(object sender, RepeaterCommandEventArgs e)
        {
            ((LinkButton)this.rptGonePaging.Items[SelectedPage].FindControl("lbP")).CssClass = "";
            
            ((LinkButton)e.CommandSource).CssClass = "sel";
            SelectedPage = Convert.ToInt32(e.CommandArgument) - 1;
            // Example: page link 3 gives SelectedPage 2 and Skip 50, so rows 51 to 75 are
            // requested.
            Skip = SelectedPage * numberOfHits;

            int totalNumber;
            ViewModel = ViewHandler.GetFilteredViewModel(SessionHandler.SelectedSite, txtFilter.Text, SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, Skip);
            this.rptGoneUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.GoneUrls);
            this.rptGoneUrls.DataBind();

            // The upper bound is clamped to the total: with 60 rows, page 3 shows 51 to 60 of 60.
            var endOfRange = Skip + numberOfHits;
            if (endOfRange > totalNumber)
                endOfRange = totalNumber;

            ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumber);
        }

        protected void btnImport_OnClick(object sender, EventArgs e)
        {
            // Page_Load builds the view model on the first load only, and its messages are read below.
            GetFilteredView();
            // MediaFile.FileName is only read when a file was posted; otherwise the empty name
            // selects the no-file message below.
            string redirectURLsFile = (MediaFile.HasFile) ? MediaFile.FileName : string.Empty;
            // Import needs a file name, a .csv extension in any letter case (ToLower lets DATA.CSV
            // pass) and a valid license.
            if (!String.IsNullOrWhiteSpace(redirectURLsFile)
                && Path.GetExtension(redirectURLsFile).ToLower() == ".csv"
                && Braverio.SeoManager.Licensing.LicensingProvider.LicenseIsValid)
            {
                var deleteExistingURLs = (chkDeleteExistingURLs != null && chkDeleteExistingURLs.Checked);
                // ImportNewURLsFromCSV receives the delete-existing checkbox state, and its
                // boolean result picks the success or failure message.
                if (ImportNewURLsFromCSV((chkDeleteExistingURLs.Checked)))
                {
                    lblModalMsg.Text = ViewModel.ImportURLSuccessMsg;
                    lblModalMsg.CssClass = "alert-success";
                }
                else
                {
                    lblModalMsg.Text = ViewModel.ImportURLFailMsg;
                    lblModalMsg.CssClass = "alert-error";
                }
                // The modal opens in both outcomes so the message is seen.
                mpeImportURLs.Show();
            }
            else
            {
                // Repeats the checks in the same order so the first failing one names the reason:
                // report.txt yields ImportFilterMsg formatted with .txt, and a .csv file only
                // reaches the last branch through the license check.
                if (string.IsNullOrWhiteSpace(redirectURLsFile))
                    lblModalMsg.Text = ViewModel.ImportURLNoCSVFile;
                else if (Path.GetExtension(redirectURLsFile).ToLower() != ".csv")
                    lblModalMsg.Text = string.Format(ViewModel.ImportFilterMsg,
                        Path.GetExtension(redirectURLsFile));
                else
                    lblModalMsg.Text = ViewModel.ImportMissingLicensMsg;
                lblModalMsg.CssClass = "alert-error";
                mpeImportURLs.Show();
            }
        }

        protected void btnDownload_OnClick(object sender, EventArgs e)
        {
            // The export covers all gone URLs of the selected site, independent of the text
            // filter, language and page on screen.
            var goneUrls = UrlProvider.GetAll410UrlDatas(SessionHandler.SelectedSite);

            // Clears what the page has buffered so the response carries only the CSV.
            Response.ClearContent();
            Response.ClearHeaders();
            Response.Buffer = true;
            Response.ContentType = "text/csv";
            Response.AddHeader("Content-Disposition", "attachment; filename=410URLs.csv");
            Response.Write("RequestURL,RedirectURL,Duration,UrlType\r\n");
            var sb = new System.Text.StringBuilder();
            // RequestURL and RedirectURL are quoted with inner quotes doubled, so a"b becomes
            // "a""b", and a null URL gives an empty quoted field; temporary entries write 302 in
            // the Duration column, the others 301.
            foreach (var item in goneUrls)
                sb.AppendFormat("\"{0}\",\"{1}\",{2},{3}\r\n", item.RequestUrl?.Replace("\"", "\"\""), item.RedirectUrl?.Replace("\"", "\"\""), item.Temporary ? "302" : "301", ExportUrlType(item));
            Response.Write(sb.ToString());
            Response.Flush();
            // Ending the response stops the page from rendering its markup after the CSV.
            Response.End();
        }

        /// <summary>
        /// Item-bound handler: hands each row's record id to its metadata control, which then loads
        /// and shows that row's extension data.
        /// </summary>
        protected void MetaDataBound(object sender, RepeaterItemEventArgs args)
        {
            UrlData item = (UrlData)args.Item.DataItem;
            TableMetaData ViewControl = (TableMetaData)args.Item.FindControl("goneMetaDataControl");
            if (ViewControl != null)
            {
                ViewControl.UrlDataId = item.ObjectId;
                ViewControl.ShowMetaData();
            }
        }

        /// <summary>
        /// Item-bound handler: gives each row's redirect button control the whole URL record before
        /// asking it to load its texts.
        /// </summary>
        protected void RedirectButtonBound(object sender, RepeaterItemEventArgs args)
        {
            UrlData item = (UrlData)args.Item.DataItem;
            RedirectButton ViewControl = (RedirectButton)args.Item.FindControl("goneURLRedirectButtonControl");
            if (ViewControl != null)
            {
                ViewControl.Item = item;
                ViewControl.ShowData();
            }
        }

        /// <summary>
        /// Builds the first view: resets the pager index, loads the default model, sets up the
        /// delete controls and labels from it, then builds the pager and binds the list.
        /// </summary>
        private void InitializeDefaultView()
        {
            SelectedPage = 0;
            int totalNumber;
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage, numberOfHits, out totalNumber);
            // Without the P410Del right the three delete buttons are hidden and the delete heading
            // is blanked; with it, their texts and click confirmations come from the model.
            bool noDelRights = NotHaveRights(P410Del);
            if (noDelRights)
            {
                btnDeleteAll.Visible = false;
                btnDeleteAllLanguage.Visible = false;
                btnDeleteChecked.Visible = false;
                ViewModel.HeadingDelete = "";
            }
            else
            {
                btnDeleteAll.OnClientClick = ViewModel.AreYouSureDelAll;
                btnDeleteAll.Text = ViewModel.DeleteAllCustom;

                btnDeleteAllLanguage.OnClientClick = ViewModel.AreYouSureDelSel;
                btnDeleteAllLanguage.Text = ViewModel.DeleteAllCustomLang;

                btnDeleteChecked.OnClientClick = ViewModel.AreYouSureDelSel;
                btnDeleteChecked.ToolTip = ViewModel.DeleteChecked;
                btnDeleteChecked.Text = ViewModel.DeleteAllSelected;

            }
            lblModalTitle.Text = ViewModel.ImportURLTitle;

            ddFilterLanguages.ToolTip = ViewModel.LangFilter;
            txtFilter.ToolTip = ViewModel.TextFilter;

            // MakePager must run after the model is loaded because it writes ViewModel.HitsText.
            MakePager(totalNumber);

            // AddHostToURLs is applied to the model's URLs before they are bound.
            this.rptGoneUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.GoneUrls);
            this.rptGoneUrls.DataBind();
        }

        /// <summary>
        /// Reloads from the first page with the current filter text, session language and site, and
        /// rebuilds the pager from the new total; every delete, filter and language action ends
        /// here.
        /// </summary>
        private void GetFilteredView()
        {
            SelectedPage = 0;
            int totalNumber;
            ViewModel = ViewHandler.GetFilteredViewModel(SessionHandler.SelectedSite, txtFilter.Text, SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, 0);

            MakePager(totalNumber);
            this.rptGoneUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.GoneUrls);
            this.rptGoneUrls.DataBind();
        }

        private void SetupFilterLanguages()
        {
            SetupLanguageDropDown(ddFilterLanguages, ViewModel.Languages);
        }

        /// <summary>
        /// Shows the pager only when the rows fill more than one page.
        /// </summary>
        protected void MakePager(int totalNumber)
        {
            if (totalNumber > numberOfHits)
            {
                rptGonePaging.Visible = true;
                // One link per page: 60 rows give ceiling(60 / 25.0) = 3 links numbered 1 to 3,
                // and the first link is then marked sel to match SelectedPage 0.
                rptGonePaging.DataSource = Enumerable.Range(1, (int)Math.Ceiling(totalNumber / (double)numberOfHits));
                rptGonePaging.DataBind();
                ((LinkButton)this.rptGonePaging.Items[0].FindControl("lbP")).CssClass = "sel";

                // Both callers reach this with Skip still 0, so the text reads, for example, 1 to
                // 25 of 60.
                var endOfRange = Skip + numberOfHits;
                if (endOfRange > totalNumber)
                    endOfRange = totalNumber;

                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumber);
            }
            else
            {
                rptGonePaging.Visible = false;
                // With 25 rows or fewer, the model's HitsText serves as its own format string,
                // filled with the shown count and the total.
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.GoneUrls.Count, totalNumber);
            }
        }
    }
}
