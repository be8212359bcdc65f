/*
 * Chooses the handler for the admin tab strip and builds its view model. When the "pn" query value
 * names a handler registered in the service locator, that handler is used, and its name is carried
 * in PNQuery for the tab links. Otherwise the default handler is used and PNQuery is empty.
 */
using System;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Utilities;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class TabNavigation : System.Web.UI.UserControl
    {
        private SelectedTab _selectedTab;

        protected TabNavigationViewModel ViewModel { get; set; }

        protected ITabNavigationViewHandler ViewHandler { get; set; }

        protected string PNQuery { get; set; }

        public SelectedTab Selected
        {
            get { return _selectedTab; }
            set { _selectedTab = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["pn"]))
            {
                // The raw query value is put into the string without encoding.
                PNQuery = $"?{Constants.ProviderNameKey}={Request.QueryString["pn"]}";
                try
                {
                    ViewHandler =
                        ServiceLocator.Current.GetInstance<ITabNavigationViewHandler>(Request.QueryString["pn"]);
                }
                catch
                {
                    // Any failure to resolve the named handler drops the provider query, so the
                    // links go back to the default handler.
                    PNQuery = "";
                    ViewHandler = ServiceLocator.Current.GetInstance<TabNavigationViewHandler>();
                }
            }
            else
            {
                PNQuery = "";
                ViewHandler = ServiceLocator.Current.GetInstance<TabNavigationViewHandler>();
            }

            // Selected must be set before Page_Load runs; the language is always "en".
            ViewModel = ViewHandler.GetDefaultViewModel("en", Selected);
        }
    }
}
