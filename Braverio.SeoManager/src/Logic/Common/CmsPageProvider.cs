using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Logic.Common
{
    /// <summary>
    /// The CMS pages, whose stored entries have no provider name.
    /// </summary>
    [ServiceConfiguration(typeof(IPageProvider))]
    public class CmsPageProvider : IPageProvider
    {
        public PageProviderMenuItem GetProviderMenuItem()
        {
            return new PageProviderMenuItem
            {
                DisplayName = "CMS",
                ProviderName = ""
            };
        }
    }
}
