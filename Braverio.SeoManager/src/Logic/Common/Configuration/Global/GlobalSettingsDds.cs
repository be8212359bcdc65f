using EPiServer.Data;

namespace Braverio.SeoManager.Logic.Common.Configuration.Global
{
    /// <summary>
    /// The global settings record, kept in the SeoManagerGlobalSettings store.
    /// </summary>
    public class GlobalSettingsDds
    {
        /// <summary>
        /// The store uses this identity to overwrite the same record on save. It maps the
        /// properties by name, so renaming one needs the store remapped.
        /// </summary>
        public Identity Id { get; set; }
        public bool SeoManagerIsActive { get; set; }
        public bool UseAlternateLanguageUrls { get; set; }
        public bool UseEPiServerDefaultUrlFormat { get; set; }
        public bool EnableCanonicalLinkInMVC { get; set; }
        public bool AllowOverriding { get; set; }
        public bool UseEPiSimpleUrlAsMasterUrl { get; set; }
        public bool EnableFallbackRedirections { get; set; }
        public bool DisableEventsHandlers { get; set; }
        public bool DisableDefaultRedirection { get; set; }
        public bool AllowAbsoluteURLs { get; set; }
        public string FileNotFound { get; set; }
        public string FileGone { get; set; }
        public string HrefLangReplacements { get; set; }
        public string XDefaultLanguage { get; set; }
        public int RegExUrlPatternCacheTimeout { get; set; }
    }
}
