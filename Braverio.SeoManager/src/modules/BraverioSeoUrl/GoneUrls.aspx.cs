/*
 * Lists the URLs recorded as gone (410) for the selected site, with language and text filters,
 * paging, deletion and CSV export. Page_Load loads the default view on every request, postbacks
 * included. Event handlers then delete or filter and reload a filtered view, and each load
 * rebuilds the pager and hit text. The site and language live in the base page's session handler
 * and the page index in view state. The optional "pn" query value, blank counting as null, is
 * passed to every view-handler call. Users without the P410Del right see no delete buttons.
 */
#region using

using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using EPiServer;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.PageExtensions;

#endregion

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// The "410" page name (P410) passed to the base page marks this as the gone-URLs admin
    /// page. Only administrators can open it.
    /// </summary>
    [GuiPlugIn(RequiredAccess = EPiServer.Security.AccessLevel.Administer)]
    public class GoneUrls : BaseAdminPage
    {
        public GoneUrlsViewModel ViewModel { get; set; }

        public IGoneUrlsViewHandler ViewHandler { get; set; }

        public IAdminManager AdminManager { get; set; }

        public IUrlProvider UrlProvider { get; set; }

        /// <summary>
        /// Page size: rows fetched per page, divisor for the page count, and width of each hit
        /// range.
        /// </summary>
        private const int numberOfHits = 50;

        protected HeaderRegion HeaderRegionControl;
        protected Header headerControl;
        protected TabNavigation tabNavigationControl;
        protected LinkButton btnDeleteAll;
        protected LinkButton btnDeleteAllLanguage;
        protected LinkButton btnDeleteChecked;
        protected DropDownList ddFilterLanguages;
        protected TextBox txtFilter;
        protected LinkButton btnFilter;
        protected LinkButton btnDownload;
        protected Repeater rptGoneUrls;
        protected Repeater rptPaging;

        /// <summary>
        /// Rows skipped for the current page. Only ItemCommand sets it, so it is 0 whenever
        /// MakePager runs from the default or filtered view.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Zero-based index of the highlighted pager link; a missing view-state entry converts to
        /// 0.
        /// </summary>
        public int SelectedPage {
            get { return Convert.ToInt32(ViewState["SP"]); }
            set { ViewState["SP"] = value; }
        }

        public GoneUrls()
            : base(P410)
        {
            if (ViewHandler == null)
                ViewHandler = ServiceLocator.Current.GetInstance<IGoneUrlsViewHandler>();

            if (AdminManager == null)
                AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();

            if (UrlProvider == null)
                UrlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
        }

        protected override void OnInit(EventArgs e)
        {
            // Set before base.OnInit so the tab navigation marks the gone-URLs tab.
            tabNavigationControl.Selected = SelectedTab.Gone;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Pressing Enter in the form triggers the filter button.
            Form.DefaultButton = btnFilter.UniqueID;

            // Runs before any postback event handler, so handlers that reload the view replace
            // this result.
            InitializeDefaultView();

            if (Page.IsPostBack)
                return;

            btnFilter.Text = btnFilter.ToolTip = ViewModel.ButtonFilterText;
            btnDownload.Text =ViewModel.DownloadURLs;
            btnDownload.ToolTip = ViewModel.DownloadURLsTitle;
            SetupFilterLanguages();
        }

        protected void btnDeleteAll_Click(object sender, EventArgs e)
        {
            ViewHandler.DeleteAll410URLs(Request.QueryString["pn"], base.SessionHandler.SelectedSite);

            GetFilteredView();
        }

        protected void btnDeleteAllLanguage_Click(object sender, EventArgs e)
        {
            ViewHandler.DeleteAll410URLsInSelectedLanguage(
                Request.QueryString["pn"], base.SessionHandler.SelectedLanguage, base.SessionHandler.SelectedSite);

            GetFilteredView();
        }

        protected void btnDeleteChecked_Click(object sender, EventArgs e)
        {
            // Checked boxes are posted with keys "cb<id>". Example: cb42 deletes record 42. A
            // non-numeric suffix throws.
            foreach (string item in Request.Form.Keys)
            {
                if (item.StartsWith("cb"))
                    ViewHandler.DeleteUrlData(Convert.ToInt32(item.Substring(2)));
            }

            GetFilteredView();
        }

        /// <summary>
        /// Points each row's nested TableMetaData control at that row's record; rows without the
        /// control are skipped.
        /// </summary>
        protected void ItemDataBound(object sender, RepeaterItemEventArgs args)
        {
            var item = (UrlData)args.Item.DataItem;

            var control = (TableMetaData)args.Item.FindControl("MetaDataControl");

            if (control == null)
                return;

            control.UrlDataId = item.ObjectId;
            control.ShowMetaData();
        }

        protected void btnRemoveClick(object sender, CommandEventArgs e)
        {
            var id = Convert.ToInt32(e.CommandArgument);

            ViewHandler.DeleteUrlData(id);

            GetFilteredView();
        }

        protected void btnFilter_click(object sender, EventArgs e)
        {
            // Stored in the session so later loads and the delete-by-language action use this
            // language.
            base.SessionHandler.SelectedLanguage = ddFilterLanguages.SelectedValue;

            GetFilteredView();
        }

        protected void ddLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedLang = ((DropDownList)sender).SelectedValue;
            base.SessionHandler.SelectedLanguage = selectedLang;

            GetFilteredView();
        }

        /// <summary>
        /// Exports every 410 record of the site, ignoring filter, language and paging. It writes
        /// one RequestURL header line, then one URL per CRLF-ended line. Response.End stops the
        /// page so no HTML follows.
        /// </summary>
        protected void btnDownload_OnClick(object sender, EventArgs e)
        {
            var all410UrlDatas = UrlProvider.GetAll410UrlDatas(base.SessionHandler.SelectedSite);

            Response.ClearContent();
            Response.ClearHeaders();
            Response.Buffer = true;
            Response.ContentType = "text/csv";
            Response.AddHeader("Content-Disposition", "attachment; filename=410URLs.csv");

            Response.Write("RequestURL\r\n");

            var sb = new StringBuilder();

            foreach (var item in all410UrlDatas)
                sb.AppendFormat("{0}\r\n", item.RequestUrl);

            Response.Write(sb.ToString());
            Response.Flush();
            Response.End();
        }

        private void InitializeDefaultView()
        {
            // Also runs on postbacks before ItemCommand, so ItemCommand finds index 0 here.
            SelectedPage = 0;
            int totalNumber;
            var pn = Request.QueryString["pn"];
            if (string.IsNullOrWhiteSpace(pn))
                pn = null;

            ViewModel = ViewHandler.GetDefaultViewModel(
                base.SessionHandler.SelectedSite, base.SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, pn);

            // When the user lacks the delete right, the three delete buttons and the delete
            // heading are hidden.
            var noDeleteRights = NotHaveRights(P410Del);

            if(noDeleteRights)
            {
                btnDeleteAll.Visible = false;
                btnDeleteAllLanguage.Visible = false;
                btnDeleteChecked.Visible = false;
                ViewModel.HeadingDeleteBig = "";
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

            ddFilterLanguages.ToolTip = ViewModel.LangFilter;
            txtFilter.ToolTip = ViewModel.TextFilter;

            // Runs with Skip still 0, so the hit range starts at 1.
            MakePager(totalNumber);

            if(ViewModel.GoneUrls != null)
            {
                // Bound only when the handler returned a list.
                rptGoneUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.GoneUrls);
                rptGoneUrls.DataBind();
            }
        }

        private void GetFilteredView()
        {
            SelectedPage = 0;
            int totalNumber;
            var pn = Request.QueryString["pn"];
            if (string.IsNullOrWhiteSpace(pn))
                pn = null;

            ViewModel = ViewHandler.GetFilteredViewModel(
                base.SessionHandler.SelectedSite, txtFilter.Text, base.SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, 0, pn);
            // Hosts are added here once; AddHostToURLs changes the rows in place, so the repeater
            // is bound to the same list without adding them again.
            ViewModel.GoneUrls = AdminManager.AddHostToURLs(ViewModel.GoneUrls).ToList();

            MakePager(totalNumber);

            if (ViewModel.GoneUrls != null)
            {
                rptGoneUrls.DataSource = ViewModel.GoneUrls;
                rptGoneUrls.DataBind();
            }
        }

        private void SetupFilterLanguages()
        {
            base.SetupLanguageDropDown(ddFilterLanguages, ViewModel.Languages);
        }

        protected void ItemCommand(object sender, RepeaterCommandEventArgs e)
        {
            // Clears the highlight on the link at SelectedPage and highlights the clicked one.
            var lbP = rptPaging.Items[SelectedPage].FindControl("lbP") as LinkButton;
            lbP.CssClass = "";
            var lb = (LinkButton) e.CommandSource;
            lb.CssClass = "sel";

            // CommandArgument is the 1-based page number. Example: page 3 gives SelectedPage 2 and
            // Skip 100, so rows 101–150 are fetched.
            SelectedPage = Convert.ToInt32(e.CommandArgument) - 1;
            Skip = SelectedPage*numberOfHits;
            int totalNumber;

            var pn = Request.QueryString["pn"];
            if (string.IsNullOrWhiteSpace(pn))
                pn = null;

            ViewModel = ViewHandler.GetFilteredViewModel(
                base.SessionHandler.SelectedSite, txtFilter.Text, base.SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, Skip, pn);

            rptGoneUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.GoneUrls);
            rptGoneUrls.DataBind();

            // Clamped to the total. Example: total 120 on page 3 gives end 150, clamped to 120, so
            // the text gets 101, 120, 120.
            var endOfRange = Skip + numberOfHits;

            if (endOfRange > totalNumber)
                endOfRange = totalNumber;

            ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumber);
        }

        /// <summary>
        /// With more than 50 hits it shows the pager, highlights page 1 and formats the hit range.
        /// Otherwise it hides the pager and uses HitsText itself as the format string, filled with
        /// the listed count and the total.
        /// </summary>
        protected void MakePager(int totalNumber)
        {
            if (totalNumber > numberOfHits)
            {
                rptPaging.Visible = true;
                // Page count rounds up: 120 hits gives 2.4, so 3 pages; 100 hits gives exactly 2.
                rptPaging.DataSource = Enumerable.Range(1, (int) Math.Ceiling((double) totalNumber/numberOfHits));
                rptPaging.DataBind();

                var lbP = rptPaging.Items[0].FindControl("lbP") as LinkButton;
                if (lbP != null)
                    lbP.CssClass = "sel";

                var endOfRange = Skip + numberOfHits;

                if (endOfRange > totalNumber)
                    endOfRange = totalNumber;

                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumber);
            }
            else
            {
                rptPaging.Visible = false;
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.GoneUrls.Count, totalNumber);
            }
        }
    }
}
