/*
 * Builds the tab navigation model for a language and selected tab, and exposes a Name.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic;
using Braverio.SeoManager.Logic.Core;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public interface ITabNavigationViewHandler
    {
        string Name { get; }

        TabNavigationViewModel GetDefaultViewModel(string language, SelectedTab selectedTab);
    }
}
