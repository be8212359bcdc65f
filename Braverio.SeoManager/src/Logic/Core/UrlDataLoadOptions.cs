namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Which of a page's other URLs to load with its master URL.
    /// </summary>
    public class UrlDataLoadOptions
    {
        public bool LoadAlternateLanguageUrls { get; set; }
        public bool LoadPreviousUrls { get; set; }
        public bool LoadSimpleUrls { get; set; }
        public bool ForJustOneLanguage { get; set; }
        public bool LoadExcludeFromSitemap { get; set; }
        public bool LoadCanBeRedirected { get; set; }
    }
}
