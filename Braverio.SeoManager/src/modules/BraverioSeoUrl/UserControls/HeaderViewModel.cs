using System.Collections.Generic;
using Braverio.SeoManager.Logic.Common;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    /// <summary>
    /// The header of the admin screens: the licence message, the warning that the add-on is not
    /// active, and the page providers to switch between (null when there is only one).
    /// </summary>
    public class HeaderViewModel
    {
        public string ErrorMessage { get; set; }
        public string SiteTreeNotGeneratedErrorMessage { get; set; }
        public List<PageProviderMenuItem> MenuItems { get; set; }
    }
}
