namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage
{
    /// <summary>
    /// A language as the screens list it: its id, culture and display name.
    /// </summary>
    public class Language
    {
        public string LanguageId { get; set; }
        public string Culture { get; set; }
        public string Name { get; set; }
    }
}
