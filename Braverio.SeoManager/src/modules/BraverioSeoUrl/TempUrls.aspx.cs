/*
 * Admin page that lists, filters, pages, deletes and exports the 302 redirect URLs of the site
 * selected in the session. Page_Load rebuilds the view model on every request and, on the first
 * request only, sets up the controls and binds the list. Filter, delete and paging events each end
 * by calling BindCustomUrlsHits, which reads the filter controls and the Skip offset and fetches
 * one page from IUrlProvider. Pager state lives in ViewState through SelectedPage, while Skip only
 * lives for the current request. Query-string preserving is changed in bulk through
 * BigTableHandler according to the preserve drop-down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.Logic.Core;

namespace Braverio.SeoManager.modules.BraverioSeoUrl {
    [GuiPlugIn( RequiredAccess = AccessLevel.Publish )]
	public class TempUrls : BaseAdminPage {
		/// <summary>
		/// Page size for the URL list and the pager.
		/// </summary>
		const int numberOfHits = 50;

		protected HeaderRegion HeaderRegionControl;
		protected Header headerControl;
		protected TabNavigation tabNavigationControl;
		protected LinkButton btnDeleteAll;
		protected LinkButton btnDeleteAllLanguage;
		protected LinkButton btnDeleteChecked;
		protected LinkButton btnDownload;
		protected Label lblPreserve;
		protected DropDownList ddlPreserve;
		protected LinkButton lbUpdate;
		protected DropDownList ddFilterLanguages;
		protected DropDownList ddlCustomURL;
		protected TextBox txtFilter;
		protected LinkButton btnFilter;
		protected Repeater rptCustomUrls;
		protected Repeater rptPaging;

		protected TempUrlsViewModel ViewModel { get; set; }
		public ITempUrlsViewHandler ViewHandler { get; set; }

		public IAdminManager AdminManager { get; set; }

        public List<UrlData> Urls { get; set; }
		
		public IUrlProvider UrlProvider { get; set; }
		/// <summary>
		/// Not persisted, so Skip is 0 on every request except one where ItemCommand sets it before
		/// binding.
		/// </summary>
		public int Skip { get; set; }
		/// <summary>
		/// Zero-based index of the highlighted pager button, kept in ViewState so ItemCommand can
		/// un-highlight it later; a missing entry converts to 0.
		/// </summary>
		public int SelectedPage {
			get {
				return Convert.ToInt32( ViewState["SP"] );
			}
			set {
				ViewState["SP"] = value;
			}
		}

        /// <summary>
        /// Passing P302 means viewing needs a right for the 302 page; deletion is checked
        /// separately against P302Del.
        /// </summary>
        public TempUrls()
            : base( P302 ) {

			// IoC, Setters
			if (ViewHandler == null) ViewHandler = ServiceLocator.Current.GetInstance<ITempUrlsViewHandler>();

            if (AdminManager == null) AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();

            if (UrlProvider == null) UrlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
		}

		/// <summary>
		/// Rebuilds the view model for the session's site and rebinds the language filter and list,
		/// so the page follows a site change.
		/// </summary>
		private void headerControl_HeaderEvent( string selectedSite ) {
			ViewModel = ViewHandler.GetDefaultViewModel( SessionHandler.SelectedSite );
			SetupFilterLanguages();
			BindCustomUrlsHits();
		}

		protected override void OnInit( EventArgs e ) {
			tabNavigationControl.Selected = UserControls.SelectedTab.Temp;
			base.OnInit( e );
		}


		protected void Page_Load( object sender, EventArgs e ) {
			Form.DefaultButton = btnFilter.UniqueID;

			// Rebuilt on postbacks too, since the event handlers below read its texts and Urls.
			ViewModel = ViewHandler.GetDefaultViewModel( SessionHandler.SelectedSite );

			btnFilter.Text = btnFilter.ToolTip = ViewModel.ButtonFilterText;
			// Hidden on each load so the confirmation set in lbUpdate_Click shows only on that
			// postback; Web Forms raises click events after Page_Load.
			lblPreserve.Visible = false;
            
            if (!Page.IsPostBack) {
				btnDeleteChecked.Text = ViewModel.DeleteAllSelected;
				btnDownload.Text = ViewModel.DownloadURLs;
				btnDownload.ToolTip = ViewModel.DownloadURLsTitle;
                InitializeTableView();
				BindCustomUrlsHits();
			}
		}

		protected void btnDownload_OnClick( object sender, EventArgs e ) {
			var urls = UrlProvider.GetAllCustomUrlDatas( SessionHandler.SelectedSite, 302 );

			Response.ClearContent();
			Response.ClearHeaders();
			Response.Buffer = true;
			Response.ContentType = "text/csv";
			Response.AddHeader( "Content-Disposition", "attachment; filename=302URLs.csv" );
			// Each data row quotes both fields and doubles inner quotes, so a"b becomes "a""b"; a
			// null URL gives an empty quoted field.
			Response.Write( "RequestURL,RedirectURL\r\n" );

			var builder = new StringBuilder();
            foreach (var urlData in urls) {
                builder.AppendFormat("\"{0}\",\"{1}\"\r\n", urlData.RequestUrl?.Replace("\"", "\"\""), urlData.RedirectUrl?.Replace("\"", "\"\""));
            }
            Response.Write( builder.ToString() );
			Response.Flush();
			Response.End();
		}

		protected void btnDeleteAll_Click( object sender, EventArgs e ) {
			// The pn query value selects which provider's URLs are deleted.
			ViewHandler.DeleteAllTemp302URLs( Request.QueryString["pn"], SessionHandler.SelectedSite );
			BindCustomUrlsHits();
		}

		protected void btnDeleteAllLanguage_Click( object sender, EventArgs e ) {
			ViewHandler.DeleteAllTemp302URLsInSelectedLanguage( Request.QueryString["pn"], SessionHandler.SelectedLanguage, SessionHandler.SelectedSite );
			BindCustomUrlsHits();
		}

		protected void btnDeleteChecked_Click( object sender, EventArgs e ) {
			// Get selected nodes.
			foreach (var item in Request.Form.Keys) {
				if (item.ToString().StartsWith( "cb" )) {
					ViewHandler.DeleteUrlData( Convert.ToInt32( item.ToString().Substring( 2 ) ) );
				}
			}
			UrlProvider.ClearCacheForUrlProvider();
			BindCustomUrlsHits();
		}

		protected void InitializeTableView() {
		    // Without delete rights the delete buttons are hidden and the delete heading blanked;
		    // with them each button gets a client-side confirmation prompt.
		    var noDeleteRights = NotHaveRights( P302Del );
			if (noDeleteRights) {
				btnDeleteAll.Visible = false;
				btnDeleteAllLanguage.Visible = false;
				btnDeleteChecked.Visible = false;
				ViewModel.HeadingDeleteBig = "";
			}
			else {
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

		private void FillDdlPreserve() {
			// Values 0 to 9 are the cases handled in lbUpdate_Click; the empty value means no
			// action.
			ddlPreserve.Items.Add( new ListItem( "-- Please select preserve action --", "" ) );
			ddlPreserve.Items.Add( new ListItem( "Preserve query strings for all 302 URLs", "0" ) );
			ddlPreserve.Items.Add( new ListItem( "Preserve query strings for all custom 302 URLs", "1" ) );
			ddlPreserve.Items.Add( new ListItem( "Preserve query strings for all 302 URLs in selected language", "2" ) );
			ddlPreserve.Items.Add( new ListItem( "Preserve query strings for all custom 302 URLs in selected language", "3" ) );
			ddlPreserve.Items.Add( new ListItem( "Preserve query strings for selected custom 302 URLs", "4" ) );
			ddlPreserve.Items.Add( new ListItem( "Not preserve query strings for all 302 URLs", "5" ) );
			ddlPreserve.Items.Add( new ListItem( "Not preserve query strings for all custom 302 URLs", "6" ) );
			ddlPreserve.Items.Add( new ListItem( "Not preserve query strings for all 302 URLs in selected language", "7" ) );
			ddlPreserve.Items.Add( new ListItem( "Not preserve query strings for all custom 302 URLs in selected language", "8" ) );
			ddlPreserve.Items.Add( new ListItem( "Not preserve query strings for selected custom 302 URLs", "9" ) );
		}

		/// <summary>
		/// Fetches one page of 302 URLs from Skip and sets pager and hit text. With 120 hits there
		/// are Ceiling(120/50) = 3 page buttons; for Skip 100 the range end 150 is capped to 120,
		/// giving 101, 120, 120 for HitsRangeText. loadPager true rebuilds the pager and selects
		/// the first button; ItemCommand passes false to keep it.
		/// </summary>
		private void BindCustomUrlsHits( bool loadPager = true ) {
			var searchText = txtFilter.Text.Trim();
			var urlFacetString = ddlCustomURL.SelectedValue;
			var  urlFacet = GetFacet( urlFacetString );
			
			var language = ddFilterLanguages.SelectedValue;
			
            // Keeps the session language in step with the filter, since language-wide delete and
            // preserve actions read it from the session.
            if (language != SessionHandler.SelectedLanguage) SessionHandler.SelectedLanguage = language;
			
			var totalNumberOfHits = 0;
			var providerName = Request.QueryString["pn"];
			// A blank pn is passed as null, the same as no provider name.
			if (string.IsNullOrWhiteSpace( providerName )) {
				providerName = null;
			}
			// Get Urls
		    ViewModel.Urls = UrlProvider.GetCustomUrlDatas(
                language,
                searchText,
                urlFacet,
                numberOfHits,
                SessionHandler.SelectedSite,
                out totalNumberOfHits,
                providerName,
                Skip,
                302).ToList();

			// The repeater shows the URLs returned by AddHostToURLs rather than ViewModel.Urls
			// directly.
			rptCustomUrls.DataSource = AdminManager.AddHostToURLs( ViewModel.Urls );
			rptCustomUrls.DataBind();

			if (totalNumberOfHits > numberOfHits) {
				if (loadPager) {
					SelectedPage = 0;
					rptPaging.Visible = true;
					rptPaging.DataSource = Enumerable.Range( 1, (int)Math.Ceiling( totalNumberOfHits / (double)numberOfHits ) );
					rptPaging.DataBind();

					var firstButton = (LinkButton)rptPaging.Items[0].FindControl( "lbP" );
					firstButton.CssClass = "sel";
				}
				var endOfRange = ( Skip + numberOfHits);
				if (endOfRange > totalNumberOfHits) {
					endOfRange = totalNumberOfHits;
				}
				ViewModel.HitsText = String.Format( ViewModel.HitsRangeText, Skip + 1, endOfRange, totalNumberOfHits );
			}
			else {
				rptPaging.Visible = false;
				// All hits fit on one page, so only the shown and total counts are formatted.
				ViewModel.HitsText = String.Format( ViewModel.HitsText, ViewModel.Urls.Count, totalNumberOfHits );
			}
		}

		/// <summary>
		/// CommandArgument is the 1-based page number: clicking 3 gives SelectedPage 2 and Skip
		/// 100. The old button is found before SelectedPage changes.
		/// </summary>
		protected void ItemCommand( Object sender, RepeaterCommandEventArgs e ) {
			var previousButton = (LinkButton)rptPaging.Items[SelectedPage].FindControl( "lbP" );
			previousButton.CssClass = "";
			var selectedButton = (LinkButton)e.CommandSource;
			selectedButton.CssClass = "sel";

			SelectedPage = Convert.ToInt32( e.CommandArgument ) - 1;
			Skip = SelectedPage * numberOfHits;

			BindCustomUrlsHits( false );
		}

		private void InitializeUrlTypeFilter() {
			if (!IsPostBack) {
				ddlCustomURL.Items.Clear();
				// These values must match the cases in GetFacet.
				ddlCustomURL.Items.Add( new ListItem( ViewModel.DropListTextAllUrls, "all" ) );
				ddlCustomURL.Items.Add( new ListItem( ViewModel.DropListTextNonRedirectedUrls, "noneredirected" ) );
				ddlCustomURL.Items.Add( new ListItem( ViewModel.DropListTextRedirectedUrls, "redirected" ) );
				ddlCustomURL.Items.Add( new ListItem( ViewModel.DropListTextRegExPatternUrls, "pattern" ) );
			}
		}

		protected void btnFilter_OnClick( object sender, EventArgs e ) {
			BindCustomUrlsHits();
		}
		protected void ddlCustomURL_OnSelectedIndexChanged( object sender, EventArgs e ) {
			BindCustomUrlsHits();
		}

		protected void btnRemoveClick( object sender, CommandEventArgs e ) {
			ViewHandler.DeleteUrlData( Convert.ToInt32( e.CommandArgument ) );
			UrlProvider.ClearCacheForUrlProvider();
			BindCustomUrlsHits();
		}

		protected void ddLanguages_SelectedIndexChanged( object sender, EventArgs e ) {
			BindCustomUrlsHits();
		}

		private void SetupFilterLanguages() {
			SetupLanguageDropDown( ddFilterLanguages, ViewModel.Languages );
		}

		/// <summary>
		/// "all" and any unknown value map to AllUrls.
		/// </summary>
		private UrlFilterFacets GetFacet( string requestedData ) {
			var urlFacet = UrlFilterFacets.AllUrls;
			switch (requestedData) {
				case "noneredirected":
					urlFacet = UrlFilterFacets.NoneRedirectedUrls;
					break;
				case "redirected":
					urlFacet = UrlFilterFacets.RedirectedUrls;
					break;
				case "pattern":
					urlFacet = UrlFilterFacets.RegExPatternUrls;
					break;
			}
			return urlFacet;
		}
		
		/// <summary>
		/// Builds a list of quoted ids from checked boxes, so cb12 and cb34 give '12','34'; keys
		/// with a non-numeric suffix are skipped and no selection gives an empty string.
		/// </summary>
		private string GetSelectedNodeIds() {
			var nodeIds = "";
			// Get selected nodes.
			foreach (var item in Request.Form.Keys) {
				int nodeId;
				if (item.ToString().StartsWith( "cb" ) && int.TryParse( item.ToString().Substring( 2 ), out nodeId )) {
					nodeIds += "'" + nodeId + "',";
				}
			}
			if (nodeIds != "") {
				nodeIds = nodeIds.Substring( 0, nodeIds.Length - 1 );
			}
			return nodeIds;
		}

		protected void lbUpdate_Click( object sender, EventArgs e ) {
			if (ddlPreserve.SelectedValue != "") {
				var allColumns = DDSMapper.Columns.Count;
				const int urlType = 302;
				// Values 0–4 turn preserving on and 5–9 off; the third argument is true for the
				// custom-only options 1, 3, 6 and 8; 2–4 and 7–9 limit to the session language,
				// and 4 and 9 further limit to the checked rows.
				switch (ddlPreserve.SelectedValue) {
					case "0":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, true, false, urlType );
						break;
					case "1":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, true, true, urlType );
						break;
					case "2":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, true, false, urlType, SessionHandler.SelectedLanguage );
						break;
					case "3":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, true, true, urlType, SessionHandler.SelectedLanguage );
						break;
					case "4":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, true, false, urlType, SessionHandler.SelectedLanguage, GetSelectedNodeIds() );
						break;
					case "5":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, false, false, urlType );
						break;
					case "6":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, false, true, urlType );
						break;
					case "7":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, false, false, urlType, SessionHandler.SelectedLanguage );
						break;
					case "8":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, false, true, urlType, SessionHandler.SelectedLanguage );
						break;
					case "9":
						BigTableHandler.UpdatePreservingOfQueryStrings( SessionHandler.SelectedSite, false, false, urlType, SessionHandler.SelectedLanguage, GetSelectedNodeIds() );
						break;
				}
				lblPreserve.Visible = true;
			}
		}
	}
}
