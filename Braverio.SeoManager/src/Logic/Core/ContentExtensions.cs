using EPiServer.Core;
using Braverio.SeoManager.Logic.Common;

namespace Braverio.SeoManager.Logic.Core
{
    public static class ContentExtensions
    {
        /// <summary>
        /// True when the content's ExcludeFromSitemap property is set.
        /// </summary>
        public static bool ShouldBeExcludedFromSitemap(this IContent content)
        {
            var value = (content as ContentData)?[Constants.SiteMap.ExcludeFromSiteMapPropertyName];
            // Accepts a bool value or text that parses as a bool, such as "true". A missing value,
            // other text, or content that is not ContentData gives false.
            return value is bool excluded ? excluded : bool.TryParse(value?.ToString(), out excluded) && excluded;
        }
    }
}
