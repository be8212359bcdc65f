/*
 * Admin page that lists not-found (404) URLs for the selected site and language, 25 per page, with
 * a text and language filter, single, checked and bulk deletion, and a plain CSV export. The first
 * request builds the view in InitializeDefaultView. Each later action updates the session or
 * deletes records through the view handler and then calls GetFilteredView, which reloads the model
 * from page one, rebuilds the pager with MakePager and rebinds the list. ItemCommand handles pager
 * clicks, using the view-state page index to unmark the previous link and to compute the row
 * offset.
 */
using System;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Web.UI.WebControls;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Data;
using System.Linq;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = AccessLevel.Administer)]
    public class NotFoundUrls : BaseAdminPage
    {
        /// <summary>
        /// Rows per page, used both as the fetch size and to count pages.
        /// </summary>
        const int numberOfHits = 25;

        /// <summary>
        /// Fields for the page's server controls; ASP.NET assigns them from the controls with
        /// matching IDs.
        /// </summary>
        protected UserControls.HeaderRegion HeaderRegionControl;
        protected UserControls.Header headerControl;
        protected UserControls.TabNavigation tabNavigationControl;
        protected LinkButton btnDeleteAll;
        protected LinkButton btnDeleteAllLanguage;
        protected LinkButton btnDeleteChecked;
        protected DropDownList ddFilterLanguages;
        protected TextBox txtFilter;
        protected LinkButton btnFilter;
        protected LinkButton btnDownload;
        protected Repeater rptNotFoundUrls;
        protected Repeater rptPaging;

        public NotFoundUrlsViewModel ViewModel { get; set; }
        public INotFoundUrlsViewHandler ViewHandler { get; set; }
        public Logic.Presentation.IAdminManager AdminManager { get; set; }
        public Logic.Core.IUrlProvider UrlProvider { get; set; }

        /// <summary>
        /// Row offset of the shown page; it starts at 0 on each request and only ItemCommand sets
        /// it.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Pager index persisted in view state under SP; a missing entry reads as 0.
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
        /// Hands P404 to the base page and fills the three services from the service locator.
        /// </summary>
        public NotFoundUrls()
            : base(P404)
        {
            if (ViewHandler == null)
                ViewHandler = ServiceLocator.Current.GetInstance<INotFoundUrlsViewHandler>();
            if (AdminManager == null)
                AdminManager = ServiceLocator.Current.GetInstance<Logic.Presentation.IAdminManager>();
            if (UrlProvider == null)
                UrlProvider = ServiceLocator.Current.GetInstance<Logic.Core.IUrlProvider>();

        }

        /// <summary>
        /// Marks the not-found tab as selected, then continues the base initialization.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            tabNavigationControl.Selected = UserControls.SelectedTab.NotFound;

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Enter in the form submits through the filter button.
            Form.DefaultButton = btnFilter.UniqueID;

            // Later postbacks leave ViewModel empty until a handler reloads it.
            if (!IsPostBack)
            {
                InitializeDefaultView();

                btnFilter.Text = btnFilter.ToolTip = ViewModel.Filter;
                btnDownload.Text = ViewModel.DownloadURLs;
                btnDownload.ToolTip = ViewModel.DownloadURLsTitle;

                SetupFilterLanguages();
            }
        }

        protected void btnDeleteAll_Click(object sender, EventArgs e)
        {
            // Deletes all 404 records for the pn query value and the session site, then shows page
            // one of what remains.
            ViewHandler.DeleteAll404URLs(Request.QueryString["pn"], SessionHandler.SelectedSite);
            GetFilteredView();
        }

        protected void btnDeleteAllLanguage_Click(object sender, EventArgs e)
        {
            // Same as the delete-all handler, limited to the session's selected language.
            ViewHandler.DeleteAll404URLsInSelectedLanguage(Request.QueryString["pn"], SessionHandler.SelectedLanguage, SessionHandler.SelectedSite);
            GetFilteredView();
        }

        protected void btnDeleteChecked_Click(object sender, EventArgs e)
        {
            // Each posted key cb followed by an id marks a checked row, so cb7 deletes record 7.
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
            // Deletes the one record whose id the remove button carries.
            ViewHandler.DeleteUrlData(Convert.ToInt32(e.CommandArgument));
            GetFilteredView();
        }

        protected void btnFilter_click(object sender, EventArgs e)
        {
            // The language goes into the session because GetFilteredView reads it from there
            // rather than from the drop-down.
            SessionHandler.SelectedLanguage = ddFilterLanguages.SelectedValue;
            GetFilteredView();
        }

        protected void ddLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            SessionHandler.SelectedLanguage = ((DropDownList)sender).SelectedValue;
            GetFilteredView();
        }

        protected void btnDownload_OnClick(object sender, EventArgs e)
        {
            // Exports every 404 URL of the session site, whatever filter or page is showing.
            var notFoundUrls = UrlProvider.GetAll404UrlDatas(SessionHandler.SelectedSite);

            Response.ClearContent();
            Response.ClearHeaders();
            Response.Buffer = true;
            Response.ContentType = "text/csv";
            Response.AddHeader("Content-Disposition", "attachment; filename=404URLs.csv");
            // One column only; each row is the request URL written as is, without quoting.
            Response.Write("RequestURL\r\n");
            var sb = new System.Text.StringBuilder();
            foreach (var item in notFoundUrls)
                sb.AppendFormat("{0}\r\n", item.RequestUrl);
            Response.Write(sb.ToString());
            Response.Flush();
            // Ends the response so no page markup follows the CSV.
            Response.End();
        }

        /// <summary>
        /// Passes each bound row's id to its MetaDataControl, which then loads and renders the
        /// metadata.
        /// </summary>
        protected void MetaDataBound(object sender, RepeaterItemEventArgs args)
        {
            UrlData item = (UrlData)args.Item.DataItem;
            UserControls.TableMetaData ViewControl = (UserControls.TableMetaData)args.Item.FindControl("MetaDataControl");
            if (ViewControl != null)
            {
                ViewControl.UrlDataId = item.ObjectId;
                ViewControl.ShowMetaData();
            }
        }

        /// <summary>
        /// First-request setup: the delete controls depend on the P404Del right, and the pager
        /// needs the loaded model because it writes HitsText.
        /// </summary>
        private void InitializeDefaultView()
        {
            SelectedPage = 0;
            int totalNumber;
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, SessionHandler.SelectedLanguage, numberOfHits, out totalNumber);

            // Lacking the right hides every delete button and clears the delete heading; otherwise
            // texts and confirmation prompts come from the model.
            bool noDelRights = NotHaveRights(P404Del);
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

            ddFilterLanguages.ToolTip = ViewModel.LangFilter;
            txtFilter.ToolTip = ViewModel.TextFilter;

            MakePager(totalNumber);

            this.rptNotFoundUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.NotFoundUrls);
            this.rptNotFoundUrls.DataBind();
        }

        /// <summary>
        /// Always restarts at offset 0 after a delete or filter change, resetting SelectedPage too,
        /// so the list and the pager restart together.
        /// </summary>
        private void GetFilteredView()
        {
            SelectedPage = 0;
            int totalNumber;
            ViewModel = ViewHandler.GetFilteredViewModel(SessionHandler.SelectedSite, txtFilter.Text, SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, 0);

            MakePager(totalNumber);

            this.rptNotFoundUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.NotFoundUrls);
            this.rptNotFoundUrls.DataBind();
        }

        private void SetupFilterLanguages()
        {
            SetupLanguageDropDown(ddFilterLanguages, ViewModel.Languages);
        }

        /// <summary>
        /// Pager click handler: removes sel from the link at the stored index, marks the clicked
        /// link, then stores the new index. Link 2 gives SelectedPage 1 and Skip 25, fetching rows
        /// 26 to 50.
        /// </summary>
        protected void ItemCommand(object sender, RepeaterCommandEventArgs e)
        {
            ((LinkButton)this.rptPaging.Items[SelectedPage].FindControl("lbP")).CssClass = "";

            ((LinkButton)e.CommandSource).CssClass = "sel";
            SelectedPage = Convert.ToInt32(e.CommandArgument) - 1;
            Skip = SelectedPage * numberOfHits;

            int totalNumber;
            ViewModel = ViewHandler.GetFilteredViewModel(SessionHandler.SelectedSite, txtFilter.Text, SessionHandler.SelectedLanguage, numberOfHits, out totalNumber, Skip);
            this.rptNotFoundUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.NotFoundUrls);
            this.rptNotFoundUrls.DataBind();

            // Clamped end: 40 rows on page 2 show 26 to 40 of 40.
            var endOfRange = Skip + numberOfHits;
            if (endOfRange > totalNumber)
                endOfRange = totalNumber;

            ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumber);
        }

        /// <summary>
        /// Page links are built only when the total exceeds one page.
        /// </summary>
        protected void MakePager(int totalNumber)
        {
            if (totalNumber > numberOfHits)
            {
                rptPaging.Visible = true;
                // Math.Ceiling on a double division rounds a partial page up: 26 rows give 2
                // links, 50 give 2, 51 give 3.
                rptPaging.DataSource = Enumerable.Range(1, (int)Math.Ceiling(totalNumber / (double)numberOfHits));
                rptPaging.DataBind();

                ((LinkButton)this.rptPaging.Items[0].FindControl("lbP")).CssClass = "sel";

                // On both calling paths Skip is still 0, so this range starts at 1.
                var endOfRange = Skip + numberOfHits;
                if (endOfRange > totalNumber)
                    endOfRange = totalNumber;

                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumber);
            }
            else
            {
                rptPaging.Visible = false;
                // A single page uses the model's HitsText as its own format, filled with the shown
                // and total counts.
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.NotFoundUrls.Count, totalNumber);
            }
        }
    }
}
