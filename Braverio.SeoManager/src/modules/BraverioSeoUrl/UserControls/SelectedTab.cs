/*
 * Names the admin tabs; None is ordinal 0, so an unset SelectedTab reads as None.
 */
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public enum SelectedTab {
        None,
        View,
        Custom,
        Temp,
        NotFound,
        Gone,
        LicenseAndSettings,
        Start
    }
}
