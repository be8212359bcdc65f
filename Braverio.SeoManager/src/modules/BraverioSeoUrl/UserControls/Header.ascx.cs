/*
 * User control at the top of the admin pages that resolves its view handler and model, builds a
 * provider menu when more than one page provider is registered, and shows license and
 * configuration notices.
 */
using System;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration;
using System.Collections.Generic;
using System.Web.UI;
using System.Linq;
using EPiServer.ServiceLocation;
using System.Web.UI.WebControls;
using Braverio.SeoManager.Licensing;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class Header : UserControl
    {
        /// <summary>
        /// Stays null unless at least two page providers exist.
        /// </summary>
        protected List<PageProviderMenuItem> menuItems;
        protected string errorMessage = "";

        protected Panel pnlLicense;
        protected Panel pnlUrlsNotGenerated;

        public HeaderViewModel ViewModel { get; set; }
        public IHeaderViewHandler ViewHandler { get; set; }


        protected void Page_Load(object sender, EventArgs e)
        {

            ViewHandler = ServiceLocator.Current.GetInstance<IHeaderViewHandler>();

            var pageProviders = ServiceLocator.Current.GetAllInstances<IPageProvider>();

            // With two or more providers there is one menu item per provider; the item matching
            // the pn query value, or the one with an empty provider name when pn is absent, is
            // marked selected.
            if (pageProviders.Count() > 1)
            {
                menuItems = new List<PageProviderMenuItem>();

                foreach (var pageProvider in pageProviders)
                {
                    menuItems.Add(pageProvider.GetProviderMenuItem());
                }
                

                var selectedItem = Request.QueryString["pn"] == null ? menuItems.Where(m => m.ProviderName == "").FirstOrDefault() : menuItems.Where(m => m.ProviderName == Request.QueryString["pn"]).FirstOrDefault();

                if (selectedItem != null)
                    selectedItem.Selected = true;
            }

            ViewModel = ViewHandler.GetDefaultViewModel();

            CheckLicense();

            // The not-generated notice shows when the global active setting is false; RevealError
            // can override this afterwards.
            pnlUrlsNotGenerated.Visible = !Logic.Common.Configuration.Global.GlobalSettings.SeoManagerIsActive;
        }

        public void RevealError(bool reveal)
        {
            pnlUrlsNotGenerated.Visible = reveal;
        }

        /// <summary>
        /// A valid license hides the panel unless the provider still reports an error message; an
        /// invalid one always shows it with the prefixed message. A non-empty commerce notice
        /// forces the panel on and is appended directly to the message.
        /// </summary>
        protected void CheckLicense()
        {

            if (LicensingProvider.LicenseIsValid)
            {
                if (string.IsNullOrWhiteSpace(LicensingProvider.ErrorMessage))
                {
                    pnlLicense.Visible = false;
                }
                else
                {
					errorMessage = LicensingProvider.ErrorMessage;
					pnlLicense.Visible = true;
                }
            }
            else
            {
                // Always show error, unlicensed product!!
                pnlLicense.Visible = true;
				errorMessage = string.Format("{0} - {1}", "This site is using an unlicensed version of the SEO Toolbox by Telsavex", LicensingProvider.ErrorMessage);
            }

			if (!string.IsNullOrWhiteSpace(LicensingProvider.EpiServerCommerceNotSupportedMessage))
			{
				pnlLicense.Visible = true;
				errorMessage += LicensingProvider.EpiServerCommerceNotSupportedMessage;
			}
		}        
    }
}
