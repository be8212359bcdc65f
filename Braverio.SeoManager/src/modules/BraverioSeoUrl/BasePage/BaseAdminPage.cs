/*
 * Base class for the module's admin Web Forms pages that checks access when the page object is
 * constructed. Each subclass passes one of the page-name constants to the constructor, which asks
 * NotHaveRights whether the current user holds a right for that page and otherwise redirects to
 * login. The other members give subclasses language lookups and hand URL checks and drop-down
 * setup to an injected IWebControlsHelper.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Collections.Specialized;

// EPiServer
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;
using Braverio.SeoManager.Logic.Data;
using EPiServer.Shell.WebForms;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.Logic.Core;
using EPiServer;
using System.Web.UI.WebControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage {
	public class BaseAdminPage: WebFormsBase {
		// Page names
		public const string Start = "Start";
		public const string View = "View";
		public const string ViewDel = "ViewDel";
		public const string P301 = "301";
		public const string P302 = "302";
		public const string P404 = "404";
		public const string P410 = "410";
		public const string Settings = "Sett";
		public const string P301Del = "301D";
		public const string P302Del = "302D";
		public const string P404Del = "404D";
		public const string P410Del = "410D";
		public const string SettingsDel = "SettD";
		public const string AccRights = "AccRig";

		public BaseAdminPage( string pageName ) {
			if (NotHaveRights( pageName )) {
				FormsAuthentication.RedirectToLoginPage();
				// Ending the response stops the request here, so a user without rights never
				// reaches the page lifecycle.
				HttpContext.Current.Response.End();
			}
			// Buildup fills settable properties from the container; the next line resolves the
			// helper only if that left it null.
			ServiceLocator.Current.Buildup( this );
			if (WebControlsHelper == null) WebControlsHelper = ServiceLocator.Current.GetInstance<IWebControlsHelper>();
		}

		public IWebControlsHelper WebControlsHelper { get; set; }

		/// <summary>
		/// Returns false only when a right for the page matches the user: a role right via
		/// IsInRole, a user right by case-insensitive name. No rights, an unauthenticated request
		/// or any exception all give true.
		/// </summary>
		public static bool NotHaveRights( string pageName ) {
			try {
				if (!HttpContext.Current.Request.IsAuthenticated) return true; // If user is not authenticated no rights in Module
				var accessRights = AccessRightsHandler.GetAccessRightsForPage( pageName );
				if (accessRights != null && accessRights.Count > 0) {
					foreach (var accessRight in accessRights) {
						if (accessRight != null) {
							if (accessRight.UserType == ArUserType.Role) {
								if (HttpContext.Current.User.IsInRole( accessRight.UserOrGroupName )) {
									return false;
								}
							}
							else {
								if (HttpContext.Current.User.Identity.Name.Equals( accessRight.UserOrGroupName, StringComparison.InvariantCultureIgnoreCase )) return false;
							}
						}
					}
				}
			}
			catch {
			}
			return true;
		}

		public bool UrlExist( string url, string siteId, string language, bool ignoreExpired = false ) {
			return WebControlsHelper.UrlExist( url, siteId, language, ignoreExpired );
		}

		protected void SetupLanguageDropDown( DropDownList control, List<Language> languages ) {
			if (!IsPostBack) {
				WebControlsHelper.SetupLanguageDropDown( control, languages );
			}
		}

		/// <summary>
		/// Prefers the resolved icon, then the system icon; otherwise, or if loading throws, "sv"
		/// gives /App_Themes/Default/Images/flags/sv.gif.
		/// </summary>
		public string GetLanguageIcon( string languageId ) {
			var service = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>();
			try {
				var thisLanguage = service.Load( languageId );
				if (thisLanguage != null) {
					if (thisLanguage.ResolvedIconPath != null) {
						return thisLanguage.ResolvedIconPath;
					}
					if (thisLanguage.SystemIconPath() != null) {
						return thisLanguage.SystemIconPath();
					}
				}
			}
			catch {
			}
			return String.Format( "/App_Themes/Default/Images/flags/{0}.gif", languageId );
		}

		/// <summary>
		/// Treats nvc as a cache of language names: a missing entry is loaded from the repository
		/// and added under its LanguageID.
		/// </summary>
		public string GetLang( NameValueCollection nvc, string name ) {
			if (nvc[name] == null) {
				try {
					var service = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>();
					var thisLanguage = service.Load( name );
					if (thisLanguage != null) nvc.Add( thisLanguage.LanguageID, thisLanguage.Name );
					return thisLanguage.Name;
				}
				catch {
				}
			}
			return nvc[name];
		}
	}
}
