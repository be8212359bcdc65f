/*
 * Builds the tab navigation model for a language and the selected tab.
 */
using EPiServer.Framework;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
	public interface ITabNavigationProxyHandler
	{
        TabNavigationViewModel GetDefaultViewModel(string language, SelectedTab selectedTab);
    }
}
