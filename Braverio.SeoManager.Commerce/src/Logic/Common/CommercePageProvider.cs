/*
 * Supplies the menu item for the commerce provider: the label "Commerce" and the provider key used
 * by commerce URL entries and sitemaps.
 */
using Braverio.SeoManager.Logic.Common;

namespace Braverio.SeoManager.Commerce.Logic.Common
{
    public class CommercePageProvider : IPageProvider
    {
        public PageProviderMenuItem GetProviderMenuItem()
        {
            return new PageProviderMenuItem
            {
                DisplayName = "Commerce",
                ProviderName = CommerceConstants.PageProvider
            };
        }
    }
}
