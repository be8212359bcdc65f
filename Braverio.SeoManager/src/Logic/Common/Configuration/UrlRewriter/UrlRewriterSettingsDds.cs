using System.Collections.Generic;
using EPiServer.Data;

namespace Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter
{
    /// <summary>
    /// The URL rewriter settings record, kept in the SeoManagerUrlRewriterSettings store.
    /// </summary>
    public class UrlRewriterSettingsDds
    {
        public Identity Id { get; set; }
        public List<string> IgnoreUrl { get; set; }
        public Dictionary<string, string> IgnorePattern { get; set; }
        public string InvalidCharsRegexPattern { get; set; }
        public string InvalidCharsToRemoveRegexPattern { get; set; }
        public string ReplacementChar { get; set; }
    }
}
