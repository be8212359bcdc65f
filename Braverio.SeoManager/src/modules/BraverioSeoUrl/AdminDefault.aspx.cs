/*
 * Admin page that shows whether the module is active, lets an administrator switch it on or off,
 * and deletes the site tree URLs. Page_Load rebuilds the view model from the view handler on every
 * request, and the postback handlers run after it and use its texts. Switching on first makes sure
 * the configuration section and the database tables exist, then remaps the stores. Each switch
 * saves the opposite of the current active flag.
 */
using EPiServer;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.PackageInitializer;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using System;
using System.Web.UI.WebControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
	/// <summary>
	/// Registers the page in the admin menu and limits it to users with Administer access.
	/// </summary>
	[GuiPlugIn(DisplayName = "SEO Toolbox", Area = PlugInArea.AdminMenu, UrlFromModuleFolder = "modules/BraverioSeoUrl/AdminDefault.aspx", RequiredAccess = AccessLevel.Administer)]
	public class AdminDefault : BaseAdminPage
	{
		protected HeaderRegion HeaderRegionControl;
		protected Header headerControl;
		protected TabNavigation tabNavigationControl;
		protected Literal litActive;
		protected LinkButton lbDisable;
		protected Label UserMessage;

		/// <summary>
		/// Falls back to the service locator when no view handler has been assigned by the time the
		/// constructor runs.
		/// </summary>
		public AdminDefault() : base(Start)
		{
			if (ViewHandler == null)
			{
				ViewHandler = ServiceLocator.Current.GetInstance<IAdminDefaultViewHandler>();
			}
		}

		protected AdminDefaultViewModel ViewModel { get; set; }
		public IAdminDefaultViewHandler ViewHandler { get; set; }

		protected void Page_Load(object sender, EventArgs e)
		{
			tabNavigationControl.Selected = SelectedTab.Start;

			ViewModel = ViewHandler.GetDefaultViewModel();

			if (!IsPostBack)
			{
				// NumberOfAllURLs arrives as a format string that takes the count. If it were "{0}
				// URLs" with a count of 42, it would become "42 URLs". The count is taken only on
				// the first load and then kept in view state under "nURLs", so postbacks don't
				// count again.
				ViewModel.NumberOfAllURLs = string.Format(ViewModel.NumberOfAllURLs, ViewHandler.GetAllUrlsCount());
				ViewState["nURLs"] = ViewModel.NumberOfAllURLs;
			}
			else
			{
				ViewModel.NumberOfAllURLs = (string)ViewState["nURLs"];
			}

			litActive.Text = ViewModel.SEOManagerActivated ? ViewModel.ActiveText : ViewModel.NotActiveText;
			lbDisable.Text = (ViewModel.SEOManagerActivated ? ViewModel.DisableText : ViewModel.EnableText) + " SEO Toolbox";
			// The CSS class follows the state: "di" while active, "de" while inactive.
			lbDisable.CssClass = ViewModel.SEOManagerActivated ? "di" : "de";
		}

		protected void ActivateSeoManager(object sender, EventArgs e)
		{
			var globalSettingsDds = GlobalSettings.GlobalSettingsFromDds;
			headerControl.RevealError(GlobalSettings.SeoManagerIsActive);

			// Tests the state before the switch: when active, the controls are set to show the
			// disabled state.
			if (GlobalSettings.SeoManagerIsActive)
			{
				litActive.Text = ViewModel.NotActiveText;
				lbDisable.Text = ViewModel.EnableText + " SEO Toolbox";
				lbDisable.CssClass = "de";
			}
			else
			{
				//since it's enabled now, we need to make sure database is at current version
				CheckDDS();

				litActive.Text = ViewModel.ActiveText;
				lbDisable.Text = ViewModel.DisableText + " SEO Toolbox";
				lbDisable.CssClass = "di";

				// Stores are remapped only after CheckDDS has created the tables.
				var braverioDatabaseProvider = ServiceLocator.Current.GetInstance<IBraverioDatabaseProvider>();
				braverioDatabaseProvider.RemapStores();
			}

			// The saved flag is the negation of the current one, which turns the module off when
			// it was on and on when it was off.
			globalSettingsDds.SeoManagerIsActive = !Braverio.SeoManager.Logic.Common.Configuration.Global.GlobalSettings.SeoManagerIsActive;
			Braverio.SeoManager.Logic.Common.Configuration.Global.GlobalSettings.Save(globalSettingsDds);
		}

		/// <summary>
		/// The packaging configuration is handed to the settings handler before it builds the
		/// configuration document. That document is given to the configuration provider before the
		/// section group is added, and table creation comes last.
		/// </summary>
		private void CheckDDS()
		{
			var braverioDatabaseProvider = ServiceLocator.Current.GetInstance<IBraverioDatabaseProvider>();
			var configurationProvider = ServiceLocator.Current.GetInstance<IConfigurationProvider>();

			var configSettingsHandler = ServiceLocator.Current.GetInstance<Logic.Common.Configuration.IConfigSettingsHandler>();
			configSettingsHandler.PackagingConfiguration = ServiceLocator.Current.GetInstance<EPiServer.Packaging.Configuration.IPackagingConfiguration>();

			configurationProvider.BraverioConfigurationXDocument = configSettingsHandler.GetBraverioConfigurationXDocument();
			configurationProvider.AddBraverioSectionGroupDefinition();


			braverioDatabaseProvider.CreateDatabaseTables();
		}

		protected void DeleteSiteUrls(object sender, EventArgs e)
		{
			var deleted = ViewHandler.DeleteSiteTreeUrls();
			// The toggle button stays usable only when the deletion succeeded.
			lbDisable.Enabled = deleted;
			if (deleted)
			{
				UserMessage.Text = "<p>" + ViewModel.ResultDeletedText + "</p>";
			}
			else
			{
				UserMessage.Text = "<p>" + ViewModel.ErrDeletedText + "</p>";
			}
		}
	}
}
