/*
 * Builds the view model for the commerce tab navigation: it fills each tab's labels through
 * Translate, then marks one tab as selected from the SelectedTab value. Selection is held twice
 * per tab, as a bool flag and as an HTML attribute fragment that is either " class=\"selected\""
 * or empty. Translate resolves keys against BaseTranslationPath, so the constructor must set that
 * path before GetDefaultViewModel runs. The model is built fresh on each call, and no state is
 * shared between calls.
 */
using EPiServer;
using EPiServer.Core;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.Commerce.Logic.Common
{
	/// <summary>
	/// Translate and BaseTranslationPath come from BaseAdminPageViewHandler. The five injected
	/// services are only passed to the base constructor and are not used directly in this class.
	/// </summary>
	public class CommerceTabNavigationViewHandler : BaseAdminPageViewHandler, ITabNavigationViewHandler
	{
        /// <summary>
        /// Returns the same commerce page provider constant that CommerceSiteTreeViewHandler
        /// returns as its Name.
        /// </summary>
        public string Name
        {
            get
            {
                return CommerceConstants.PageProvider;
            }
        }

        public CommerceTabNavigationViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // Translate keys in this handler resolve relative to this path.
            BaseTranslationPath = "/usercontrols/commercetabnavigation/";
        }

		/// <summary>
		/// The language parameter is not read; labels come from Translate under the
		/// commercetabnavigation path.
		/// </summary>
		public TabNavigationViewModel GetDefaultViewModel(string language, SelectedTab selectedTab)
		{
			// Each tab gets a title, a link title and a text from keys under the
			// commercetabnavigation path. Help gets only a title and a link title.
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
			};

			// Every branch sets each Selected flag and its HTML class fragment, so exactly one tab
			// carries " class=\"selected\"" and the rest are empty.
			switch(selectedTab)
			{
				// Start marks the Start tab as selected, not LicenseAndSettings; LicenseSelected
				// stays false.
				case SelectedTab.Start:
					model.ViewSelected = false;
					model.ViewSelectedHtml = "";
					model.CustomSelected = false;
					model.CustomSelectedHtml = string.Empty;
					model.TempSelected = false;
					model.TempSelectedHtml = "";
					model.NotFoundSelected = false;
					model.NotFoundSelectedHtml = string.Empty;
					model.GoneSelected = false;
					model.GoneSelectedHtml = string.Empty;
					model.LicenseSelected = false;
					model.LicenseSettingsSelectedHtml = string.Empty;
					model.StartSelected = true;
					// The leading space lets the fragment go straight after an element name in
					// markup, for example "<li" followed by it becomes <li class="selected">.
					model.StartSelectedHtml = " class=\"selected\"";
					break;
					
				// View, like the other cases except Start, leaves StartSelected and
				// StartSelectedHtml at their defaults.
				case SelectedTab.View:
					// View, Custom, Temp, NotFound and Gone each turn on their own pair and clear
					// the other five non-Start pairs.
					model.ViewSelected = true;
					model.ViewSelectedHtml = " class=\"selected\"";
					model.CustomSelected = false;
					model.CustomSelectedHtml = string.Empty;
					model.TempSelected = false;
					// "" and string.Empty are the same value, so the mixed forms across these
					// cases all mean no class attribute.
					model.TempSelectedHtml = "";
					model.NotFoundSelected = false;
					model.NotFoundSelectedHtml = string.Empty;
					model.GoneSelected = false;
					model.GoneSelectedHtml = string.Empty;
					model.LicenseSelected = false;
					model.LicenseSettingsSelectedHtml = string.Empty;
					break;
					
				case SelectedTab.Custom:
					model.ViewSelected = false;
					model.ViewSelectedHtml = string.Empty;
					model.CustomSelected = true;
					model.CustomSelectedHtml = " class=\"selected\"";
					model.TempSelected = false;
					model.TempSelectedHtml = "";
					model.NotFoundSelected = false;
					model.NotFoundSelectedHtml = string.Empty;
					model.GoneSelected = false;
					model.GoneSelectedHtml = string.Empty;
					model.LicenseSelected = false;
					model.LicenseSettingsSelectedHtml = string.Empty;
					break;
					
				case SelectedTab.Temp:
					model.ViewSelected = false;
					model.ViewSelectedHtml = string.Empty;
					model.CustomSelected = false;
					model.CustomSelectedHtml = "";
					model.TempSelected = true;
					model.TempSelectedHtml = " class=\"selected\"";
					model.NotFoundSelected = false;
					model.NotFoundSelectedHtml = string.Empty;
					model.GoneSelected = false;
					model.GoneSelectedHtml = string.Empty;
					model.LicenseSelected = false;
					model.LicenseSettingsSelectedHtml = string.Empty;
					break;
					
				case SelectedTab.NotFound:
					model.ViewSelected = false;
					model.ViewSelectedHtml = string.Empty;
					model.CustomSelected = false;
					model.CustomSelectedHtml = string.Empty;
					model.TempSelected = false;
					model.TempSelectedHtml = "";
					model.NotFoundSelected = true;
					model.NotFoundSelectedHtml = " class=\"selected\"";
					model.GoneSelected = false;
					model.GoneSelectedHtml = string.Empty;
					model.LicenseSelected = false;
					model.LicenseSettingsSelectedHtml = string.Empty;
					break;
					
				case SelectedTab.Gone:
					model.ViewSelected = false;
					model.ViewSelectedHtml = string.Empty;
					model.CustomSelected = false;
					model.CustomSelectedHtml = string.Empty;
					model.TempSelected = false;
					model.TempSelectedHtml = "";
					model.NotFoundSelected = false;
					model.NotFoundSelectedHtml = string.Empty;
					model.GoneSelected = true;
					model.GoneSelectedHtml = " class=\"selected\"";
					model.LicenseSelected = false;
					model.LicenseSettingsSelectedHtml = string.Empty;
					break;
					
				// The flag here is named LicenseSelected, but its HTML fragment is
				// LicenseSettingsSelectedHtml. The two names differ, unlike the other tabs.
				case SelectedTab.LicenseAndSettings:
					model.ViewSelected = false;
					model.ViewSelectedHtml = string.Empty;
					model.CustomSelected = false;
					model.CustomSelectedHtml = string.Empty;
					model.TempSelected = false;
					model.TempSelectedHtml = "";
					model.NotFoundSelected = false;
					model.NotFoundSelectedHtml = string.Empty;
					model.GoneSelected = false;
					model.GoneSelectedHtml = string.Empty;
					model.LicenseSelected = true;
					model.LicenseSettingsSelectedHtml = " class=\"selected\"";
					break;
			}

			// If selectedTab matches none of the cases, this method marks no tab, and every
			// Selected flag and fragment keeps the value the model was created with.
			return model;
		}
	}
}
