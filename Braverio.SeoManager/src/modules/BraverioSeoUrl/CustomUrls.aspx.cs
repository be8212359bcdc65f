/*
 * Admin page that lists the selected site's custom 301 redirect URLs, with filters by text, URL
 * type and language, paging, single and bulk deletion, CSV export and a bulk switch for preserving
 * query strings. The constructor resolves the view handler, admin manager and URL provider from
 * the service locator. Page_Load rebuilds ViewModel from SessionHandler.SelectedSite on every
 * request, and only the first load sets up the controls. Every filter, delete and paging handler
 * ends in BindCustomUrlsHits, which reads the current filter controls, stores the chosen language
 * in the session, asks UrlProvider for one page of rows and binds both repeaters. Paging uses Skip
 * as the row offset and SelectedPage, kept in ViewState, for the highlighted pager link.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Collections.Generic;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using EPiServer.Security;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = AccessLevel.Administer)]
    public partial class CustomUrls : BaseAdminPage
    {
        /// <summary>
        /// Page size for the list, for the Skip offset used by paging and for the page count in
        /// BindCustomUrlsHits.
        /// </summary>
        private const int numberOfHits = 50;

        /// <summary>
        /// Each dependency is resolved from the service locator only if it is still null, so a
        /// value that is already set is kept.
        /// </summary>
        public CustomUrls()
            :base (P301)
        {
            if (ViewHandler == null)
            {
                ViewHandler = ServiceLocator.Current.GetInstance<ICustomUrlsViewHandler>();
            }
            if (AdminManager == null)
            {
                AdminManager = ServiceLocator.Current.GetInstance<Logic.Presentation.IAdminManager>();
            }
            if (UrlProvider == null)
            { 
                UrlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            }            
        }

        protected CustomUrlsViewModel ViewModel { get; set; }

        public ICustomUrlsViewHandler ViewHandler { get; set; }

        public Logic.Presentation.IAdminManager AdminManager { get; set; }

        public List<Logic.Data.UrlData> Urls { get; set; }

        public IUrlProvider UrlProvider { get; set; }

        /// <summary>
        /// Zero-based offset of the first row to fetch. It is not stored in ViewState, so it is 0
        /// on every request unless ItemCommand sets it. Filtering or deleting after moving to
        /// another page therefore rebinds from the first row.
        /// </summary>
        public int Skip { get; set; }

        /// <summary>
        /// Zero-based index of the pager link marked "sel". It is kept in ViewState under "SP" so
        /// it survives postbacks. A missing entry converts to 0.
        /// </summary>
        public int SelectedPage
        {
            get
            {
                return Convert.ToInt32(this.ViewState["SP"]);
            }
            set
            {
                this.ViewState["SP"] = value;
            }
        }

        /// <summary>
        /// Rebuilds the view model for the site in the session, then refreshes the language filter
        /// and the list.
        /// </summary>
        private void headerControl_HeaderEvent(string selectedSite)
        {
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            SetupFilterLanguages();
            BindCustomUrlsHits();
        }

        protected override void OnInit(EventArgs e)
        {

            // The Custom tab is marked before base initialization runs.
            tabNavigationControl.Selected = SelectedTab.Custom;
            base.OnInit(e);
        }
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Pressing Enter in the form triggers the filter button.
            Form.DefaultButton = btnFilter.UniqueID;
            // The view model is rebuilt on every request because the handlers that run after
            // Page_Load read its texts and templates.
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            btnFilter.Text = btnFilter.ToolTip = ViewModel.ButtonFilterText;

            // The confirmation label is hidden on each load, so it shows only when lbUpdate_Click
            // sets it in the same request.
            lblPreserve.Visible = false;
            // Page Initialize
            if (!IsPostBack)
            {
                btnDeleteChecked.Text = ViewModel.DeleteAllSelected;
                btnDownload.Text = ViewModel.DownloadURLs;
                btnDownload.ToolTip = ViewModel.DownloadURLsTitle;

                InitializeTableView();
                BindCustomUrlsHits();
            }
        }

        protected void btnDownload_OnClick(object sender, EventArgs e)
        {
            // Fetches every custom 301 URL for the site, ignoring the current filters and paging.
            var result = UrlProvider.GetAllCustomUrlDatas(SessionHandler.SelectedSite, 301);
            // Clears any buffered page output and headers so the response holds only the CSV.
            Response.ClearContent();
            Response.ClearHeaders();
            Response.Buffer = true;
            Response.ContentType = "text/csv";
            Response.AddHeader("Content-Disposition", "attachment; filename=301URLs.csv");
            
            // Fields are quoted with inner quotes doubled, so a URL containing a comma or line break
            // stays in its column. For example, a request URL "a,b" with redirect "c" gives two fields.
            Response.Write("RequestURL,RedirectURL\r\n");
            var sb = new System.Text.StringBuilder();
            foreach (var url in result)
            {
                // A null URL gives an empty quoted field.
                sb.AppendFormat("\"{0}\",\"{1}\"\r\n", url.RequestUrl?.Replace("\"", "\"\""), url.RedirectUrl?.Replace("\"", "\"\""));
            }

            Response.Write(sb.ToString());
            Response.Flush();
            // Ends the request here, so no page markup is appended to the file.
            Response.End();
        }

        protected void btnDeleteAll_Click(object sender, EventArgs e)
        {
            // Deletes by the provider name taken from the "pn" query parameter and by the current
            // site.
            ViewHandler.DeleteAllCustom301URLs(Request.QueryString["pn"], SessionHandler.SelectedSite);
            BindCustomUrlsHits();
        }

        protected void btnDeleteAllLanguage_Click(object sender, EventArgs e)
        {
            ViewHandler.DeleteAllCustom301URLsInSelectedLanguage(Request.QueryString["pn"], SessionHandler.SelectedLanguage, SessionHandler.SelectedSite);
            BindCustomUrlsHits();
        }

        /// <summary>
        /// Checked row boxes post as form keys "cb" followed by the row id. For example, the key
        /// "cb42" deletes row 42. Unlike GetSelectedNodeIds, a key starting with "cb" but not
        /// followed by a number makes Convert.ToInt32 throw.
        /// </summary>
        protected void btnDeleteChecked_Click(object sender, EventArgs e)
        {
            foreach (string item in Request.Form.Keys)
            {
                if (item.StartsWith("cb"))
                {
                    ViewHandler.DeleteUrlData(Convert.ToInt32(item.Substring(2)));
                }
            }
            // The provider cache is cleared once, after all the deletions.
            UrlProvider.ClearCacheForUrlProvider();
            BindCustomUrlsHits();
        }

        /// <summary>
        /// Called only on the first load. Later postbacks keep these texts and drop-down items
        /// through ViewState.
        /// </summary>
        protected void InitializeTableView()
        {
            // True means the user lacks delete rights; in that case all delete buttons and the
            // delete column heading are hidden.
            bool noDeleteRights = NotHaveRights(P301Del);
            if (noDeleteRights)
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
            }

            lbUpdate.Text = ViewModel.Update;
            ddFilterLanguages.ToolTip = ViewModel.LangFilter;
            ddlCustomURL.ToolTip = ViewModel.TypeFilter;
            txtFilter.ToolTip = ViewModel.TextFilter;
            InitializeUrlTypeFilter();
            SetupFilterLanguages();
            FillDdlPreserve();

        }

        private void FillDdlPreserve()
        {
            // The empty value of this prompt item makes lbUpdate_Click do nothing. Values "0" to
            // "9" must match the cases in that method.
            ddlPreserve.Items.Add(new ListItem("-- Please select preserve action --", ""));
            ddlPreserve.Items.Add(new ListItem("Preserve query strings for all 301 URLs", "0"));
            ddlPreserve.Items.Add(new ListItem("Preserve query strings for all custom 301 URLs", "1"));
            ddlPreserve.Items.Add(new ListItem("Preserve query strings for all 301 URLs in selected language", "2"));
            ddlPreserve.Items.Add(new ListItem("Preserve query strings for all custom 301 URLs in selected language", "3"));
            ddlPreserve.Items.Add(new ListItem("Preserve query strings for selected custom 301 URLs", "4"));

            ddlPreserve.Items.Add(new ListItem("Not preserve query strings for all 301 URLs", "5"));
            ddlPreserve.Items.Add(new ListItem("Not preserve query strings for all custom 301 URLs", "6"));
            ddlPreserve.Items.Add(new ListItem("Not preserve query strings for all 301 URLs in selected language", "7"));
            ddlPreserve.Items.Add(new ListItem("Not preserve query strings for all custom 301 URLs in selected language", "8"));
            ddlPreserve.Items.Add(new ListItem("Not preserve query strings for selected custom 301 URLs", "9"));
        }

        /// <summary>
        /// Loads one page of rows using the filter text, URL type and language, and builds the hit
        /// text. Passing loadPager false, as ItemCommand does, keeps the existing pager links and
        /// selection. Example: 120 hits at 50 per page gives Ceiling(2.4) = 3 pager links. With
        /// Skip 100, end is 150, which is clamped to 120, so the range text gets 101, 120 and 120.
        /// </summary>
        private void BindCustomUrlsHits(bool loadPager = true)
        {
            string filter = txtFilter.Text.Trim();
            string dataType = ddlCustomURL.SelectedValue;
            UrlFilterFacets facetValue = GetFacet(dataType);
            string languageId = ddFilterLanguages.SelectedValue;

            // Keeps the session language in step with the filter. EditCustomAddress preselects its
            // language from this session value.
            if (languageId != SessionHandler.SelectedLanguage)
            {
                SessionHandler.SelectedLanguage = languageId;
            }

            int hits = 0;
            string providerName = Request.QueryString["pn"];
            // A missing or blank "pn" is passed on as null rather than as an empty string.
            if (string.IsNullOrWhiteSpace(providerName))
            {
                providerName = null;
            }

            // Returns at most numberOfHits rows starting at Skip, and the total number of matches
            // through hits.
            ViewModel.Urls = UrlProvider.GetCustomUrlDatasLINQ(languageId, filter, facetValue, numberOfHits, SessionHandler.SelectedSite, out hits, providerName , Skip, 301).ToList();

            rptCustomUrls.DataSource = AdminManager.AddHostToURLs(ViewModel.Urls);
            rptCustomUrls.DataBind();

            if (hits > numberOfHits)
            {
                if (loadPager)
                {
                    // Rebuilding the pager resets the selection to the first page.
                    SelectedPage = 0;

                    rptPaging.Visible = true;
                    rptPaging.DataSource = Enumerable.Range(1, (int)Math.Ceiling((double)hits / numberOfHits));
                    rptPaging.DataBind();

                    // Items[0] exists because this branch needs more than one page of hits.
                    var linkButton = (LinkButton)rptPaging.Items[0].FindControl("lbP");
                    linkButton.CssClass = "sel";
                }

                int end = Skip + numberOfHits;
                if (end > hits)
                {
                    end = hits;
                }
                ViewModel.HitsText = string.Format(ViewModel.HitsRangeText, Skip + 1, end, hits);
            }
            else
            {
                rptPaging.Visible = false;
                // HitsText is its own format template here. This works because ViewModel was
                // rebuilt earlier in the request.
                ViewModel.HitsText = string.Format(ViewModel.HitsText, ViewModel.Urls.Count, hits);
            }
        }

        /// <summary>
        /// The command argument is read as a one-based page number. For example, clicking 3 sets
        /// SelectedPage to 2 and Skip to 100. The old link is found through SelectedPage from
        /// ViewState before that value is overwritten.
        /// </summary>
        protected void ItemCommand(Object sender, RepeaterCommandEventArgs e)
        {
            var linkButton = (LinkButton)rptPaging.Items[SelectedPage].FindControl("lbP");
            linkButton.CssClass = "";

            var selectedLinkButton = (LinkButton)e.CommandSource;
            selectedLinkButton.CssClass = "sel";

            SelectedPage = Convert.ToInt32(e.CommandArgument) - 1;
            Skip = (SelectedPage * numberOfHits);
            BindCustomUrlsHits(false);
        }



        /// <summary>
        /// The item values are the strings that GetFacet maps to filter facets.
        /// </summary>
        private void InitializeUrlTypeFilter()
        {
            if (!IsPostBack)
            {
                ddlCustomURL.Items.Clear();
                ddlCustomURL.Items.Add(new ListItem(ViewModel.DropListTextAllUrls, "all"));
                ddlCustomURL.Items.Add(new ListItem(ViewModel.DropListTextNonRedirectedUrls, "noneredirected"));
                ddlCustomURL.Items.Add(new ListItem(ViewModel.DropListTextRedirectedUrls, "redirected"));
                ddlCustomURL.Items.Add(new ListItem(ViewModel.DropListTextRegExPatternUrls, "pattern"));
            }
        }

        protected void btnFilter_OnClick(object sender, EventArgs e)
        {
            BindCustomUrlsHits();
        }

        protected void ddlCustomURL_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            BindCustomUrlsHits();
        }

        protected void btnRemoveClick(object sender, CommandEventArgs e)
        {
            // Deletes the row whose id is in the command argument, clears the provider cache and
            // rebinds.
            ViewHandler.DeleteUrlData(Convert.ToInt32(e.CommandArgument));
            UrlProvider.ClearCacheForUrlProvider();
            BindCustomUrlsHits();
        }

        protected void ddLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindCustomUrlsHits();
        }

        private void SetupFilterLanguages()
        {
            SetupLanguageDropDown(ddFilterLanguages, ViewModel.Languages);
        }

        /// <summary>
        /// Any value not matched here, including "all", gives AllUrls.
        /// </summary>
        private UrlFilterFacets GetFacet(string requestedData)
        {
            UrlFilterFacets facetValue = UrlFilterFacets.AllUrls;
            switch (requestedData)
            {
                case "noneredirected":
                    facetValue = UrlFilterFacets.NoneRedirectedUrls;
                    break;
                case "redirected":
                    facetValue = UrlFilterFacets.RedirectedUrls;
                    break;
                case "pattern":
                    facetValue = UrlFilterFacets.RegExPatternUrls;
                    break;
            }

            return facetValue;
        }

        /// <summary>
        /// Builds a comma-separated list of single-quoted ids from the checked "cb" keys. For
        /// example, cb3 and cb7 give "'3','7'". Keys with a non-numeric suffix are skipped, and the
        /// result is empty when nothing is checked.
        /// </summary>
        private string GetSelectedNodeIds()
        {
            string selectedNodeIds = "";
            foreach (string item in Request.Form.Keys)
            {
                int nodeId;
                if (item.StartsWith("cb") && int.TryParse(item.Substring(2), out nodeId))
                {
                    selectedNodeIds = selectedNodeIds + "'" + nodeId + "',";
                }
            }

            if (selectedNodeIds != "")
            {
                selectedNodeIds = selectedNodeIds.Substring(0, selectedNodeIds.Length - 1);
            }
            return selectedNodeIds;
        }

        /// <summary>
        /// Maps the chosen option to one update call with the status 301. Options "0" to "4" pass
        /// true as the first flag, and "5" to "9" pass false. Options 1, 3, 6 and 8, which the item
        /// texts describe as custom-only, pass true as the second flag. Options 2, 3, 4, 7, 8 and 9
        /// pass the session language, and options 4 and 9 also pass the checked ids. For example,
        /// "3" calls the update with true, true, 301, the language and null. The list is not
        /// rebound afterwards.
        /// </summary>
        protected void lbUpdate_Click(object sender, EventArgs e)
        {

            if (ddlPreserve.SelectedValue != "")
            {
                var colCount = DDSMapper.Columns.Count;
                int pattern = 301;
                switch (ddlPreserve.SelectedValue)
                {
                    case "0":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, false, pattern, null, null);
                        break;
                    case "1":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, true, pattern, null, null);
                        break;
                    case "2":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, false, pattern, SessionHandler.SelectedLanguage, null);
                        break;
                    case "3":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, true, pattern, SessionHandler.SelectedLanguage, null);
                        break;
                    case "4":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, true, false, pattern, SessionHandler.SelectedLanguage, GetSelectedNodeIds());
                        break;

                    case "5":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, false, pattern, null, null);
                        break;
                    case "6":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, true, pattern, null, null);
                        break;
                    case "7":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, false, pattern, SessionHandler.SelectedLanguage, null);
                        break;
                    case "8":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, true, pattern, SessionHandler.SelectedLanguage, null);
                        break;
                    case "9":
                        BigTableHandler.UpdatePreservingOfQueryStrings(SessionHandler.SelectedSite, false, false, pattern, SessionHandler.SelectedLanguage, GetSelectedNodeIds());
                        break;
                }

                lblPreserve.Visible = true;
            }

        }
    }
}
