/*
 * Declares a user control with no members of its own, giving SiteTree a typed field for it.
 */
using System.Web.UI;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class PagePicker : UserControl
    {
    }
}
