using System;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;

namespace Braverio.SeoManager.Logic.Core.Routing
{
    public static class RequestContextExtensions
    {
        /// <summary>
        /// True when the URL's path starts with one of the ignored URLs or matches one of the ignored patterns.
        /// </summary>
        public static bool UrlMatchesIgnoreFilters(UrlBuilder url)
        {
            string path = url.Path ?? "";
            return UrlRewriterSettings.IgnoreUrl.Any(ignored => !string.IsNullOrEmpty(ignored) && path.StartsWith(ignored, StringComparison.OrdinalIgnoreCase))
                || UrlRewriterSettings.IgnorePattern.Values.Any(pattern => !string.IsNullOrEmpty(pattern) && Regex.IsMatch(path, pattern, RegexOptions.IgnoreCase));
        }
    }
}
