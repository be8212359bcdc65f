using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    /// <summary>
    /// The tabs of the CMS pages' screens (the handler without a page provider name).
    /// </summary>
    [ServiceConfiguration(typeof(ITabNavigationViewHandler))]
    public class TabNavigationViewHandler : BaseAdminPageViewHandler, ITabNavigationViewHandler
    {
        /// <summary>
        /// The leading space lets this attribute go straight after a tag name or another attribute.
        /// Unselected tabs get an empty string instead, so the markup can always write the value.
        /// </summary>
        private const string SelectedHtml = " class=\"selected\"";

        public string Name
        {
            get { return ""; }
        }

        public TabNavigationViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            BaseTranslationPath = "/usercontrols/tabnavigation/";
        }

        /// <summary>
        /// Builds the translated texts for every tab and marks only the tab equal to selectedTab. A
        /// SelectedTab value with no flag below leaves every tab unselected, and the help tab has
        /// no selected flag at all.
        /// </summary>
        public TabNavigationViewModel GetDefaultViewModel(string language, SelectedTab selectedTab)
        {
            var model = new TabNavigationViewModel
            {
                StartTitle = Translate("starttitle"),
                StartLinkTitle = Translate("startlinktitle"),
                StartText = Translate("starttext"),
                ViewTitle = Translate("viewtitle"),
                ViewLinkTitle = Translate("viewlinktitle"),
                ViewText = Translate("viewtext"),
                CustomTitle = Translate("customtitle"),
                CustomLinkTitle = Translate("customlinktitle"),
                CustomText = Translate("customtext"),
                TempTitle = Translate("temptitle"),
                TempLinkTitle = Translate("templinktitle"),
                TempText = Translate("temptext"),
                NotFoundTitle = Translate("notfoundtitle"),
                NotFoundLinkTitle = Translate("notfoundlinktitle"),
                NotFoundText = Translate("notfoundtext"),
                GoneTitle = Translate("gonetitle"),
                GoneLinkTitle = Translate("gonelinktitle"),
                GoneText = Translate("gonetext"),
                LicenseSettingsTitle = Translate("licensesettingstitle"),
                LicenseSettingsLinkTitle = Translate("licensesettingslinktitle"),
                LicenseSettingsText = Translate("licensesettingstext"),
                HelpTitle = Translate("helptitle"),
                HelpLinkTitle = Translate("helplinktitle"),

                StartSelected = selectedTab == SelectedTab.Start,
                ViewSelected = selectedTab == SelectedTab.View,
                CustomSelected = selectedTab == SelectedTab.Custom,
                TempSelected = selectedTab == SelectedTab.Temp,
                NotFoundSelected = selectedTab == SelectedTab.NotFound,
                GoneSelected = selectedTab == SelectedTab.Gone,
                LicenseSelected = selectedTab == SelectedTab.LicenseAndSettings
            };

            // These fragments are derived from the flags just set, so a change to a flag
            // expression above carries over here; keep each flag and its fragment in step.
            model.StartSelectedHtml = model.StartSelected ? SelectedHtml : "";
            model.ViewSelectedHtml = model.ViewSelected ? SelectedHtml : "";
            model.CustomSelectedHtml = model.CustomSelected ? SelectedHtml : "";
            model.TempSelectedHtml = model.TempSelected ? SelectedHtml : "";
            model.NotFoundSelectedHtml = model.NotFoundSelected ? SelectedHtml : "";
            model.GoneSelectedHtml = model.GoneSelected ? SelectedHtml : "";
            model.LicenseSettingsSelectedHtml = model.LicenseSelected ? SelectedHtml : "";
            return model;
        }
    }
}
