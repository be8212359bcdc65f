using EPiServer.Packaging.Configuration;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Licensing;
using Braverio.SeoManager.Logic.Common.Configuration;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.PackageInitializer;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [ServiceConfiguration(typeof(IAdminDefaultViewHandler))]
    public class AdminDefaultViewHandler : BaseAdminPageViewHandler, IAdminDefaultViewHandler
    {
        private readonly IBraverioDatabaseProvider _databaseProvider;
        private readonly IConfigurationProvider _configurationProvider;
        private readonly IConfigSettingsHandler _configSettingsHandler;

        public AdminDefaultViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService,
            IBraverioDatabaseProvider databaseProvider, IConfigurationProvider configurationProvider, IConfigSettingsHandler configSettingsHandler)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            _databaseProvider = databaseProvider;
            _configurationProvider = configurationProvider;
            _configSettingsHandler = configSettingsHandler;
            BaseTranslationPath = "/pages/admindefault/";
        }

        public AdminDefaultViewModel GetDefaultViewModel()
        {
            return new AdminDefaultViewModel
            {
                Selected = SelectedTab.Start,
                SEOManagerActivated = GlobalSettings.SeoManagerIsActive,
                Heading = Translate("heading"),
                ActiveText = Translate("active"),
                NotActiveText = Translate("notactive"),
                EnableText = Translate("enable"),
                DisableText = Translate("disable"),
                NumberOfAllURLs = Translate("numberofallurls"),
                DeleteAllText = Translate("deleteall"),
                AreYouSure = Translate("areyousure"),
                ResultDeletedText = Translate("resultdeleted"),
                ErrDeletedText = Translate("errdeleted")
            };
        }

        /// <summary>
        /// Unlicensed after the trial period, only the licence and settings screen is of use.
        /// </summary>
        public bool ShouldRedirectToLicenseAndSettings()
        {
            // Both conditions are required: a valid licence or a running trial keeps every screen
            // open.
            return !LicensingProvider.LicenseIsValid && LicensingProvider.IsTestPeriodExpired();
        }

        public bool DeleteSiteTreeUrls()
        {
            return UrlProvider.DeleteAllUrls();
        }

        public int GetAllUrlsCount()
        {
            return UrlProvider.GetAllUrlsCount();
        }

        /// <summary>
        /// Turns the add-on on or off. Before it is turned on, the stores are created where missing
        /// (settings seeded from the configuration file) and remapped to the current classes.
        /// </summary>
        public void ActivateSeoManager()
        {
            // The current state is flipped; the setup below runs only when turning the add-on on.
            bool activate = !GlobalSettings.SeoManagerIsActive;
            if (activate)
            {
                // Each step uses what the one before it set: the configuration document needs the
                // packaging configuration, and the stores are remapped after they are created.
                _configSettingsHandler.PackagingConfiguration = ServiceLocator.Current.GetInstance<IPackagingConfiguration>();
                _configurationProvider.BraverioConfigurationXDocument = _configSettingsHandler.GetBraverioConfigurationXDocument();
                _configurationProvider.AddBraverioSectionGroupDefinition();
                _databaseProvider.CreateDatabaseTables();
                _databaseProvider.RemapStores();
                // The cache is dropped so that the read below gets the stored record, including
                // one seeded just now.
                GlobalSettings.DeleteFromCache();
            }

            // The record is saved when turning off as well; only the active flag changes.
            var globalSettingsDds = GlobalSettings.GlobalSettingsFromDds;
            globalSettingsDds.SeoManagerIsActive = activate;
            GlobalSettings.Save(globalSettingsDds);
        }
    }
}
