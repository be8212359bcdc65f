/*
 * Base for pop-up pages, which render without a master page. The URL-existence check and the
 * language drop-down setup are passed on to an IWebControlsHelper, which is either injected or
 * taken from the service locator.
 */
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage
{
	using EPiServer.Shell.WebForms;

	public class BasePopupPage : WebFormsBase
	{
		public BasePopupPage()
		{
			ServiceLocator.Current.Buildup(this);    // for injecting what we need

            // Covers the case where the build-up left the helper unset.
            if (WebControlsHelper == null)
			{
				WebControlsHelper = ServiceLocator.Current.GetInstance<IWebControlsHelper>();
			}
		}

		/// <summary>
		/// Do not use master page, its pop-up window
		/// </summary>
		protected override bool SetMasterPageOnPreInit
		{
			get
			{
				return false;
			}
		}
        
		public IWebControlsHelper WebControlsHelper { get; set; }

		public bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false)
		{
            return WebControlsHelper.UrlExist(url, siteId, language, ignoreExpired);
		}

		protected void SetupLanguageDropDown(System.Web.UI.WebControls.DropDownList control, List<Language> languages)
		{
			// The drop-down is filled only on the first request. On postbacks it keeps the items
			// and selection restored from view state.
			if (!IsPostBack)
			{
				WebControlsHelper.SetupLanguageDropDown(control, languages);
			}
		}
	}
}
