using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// The Start screen: whether the add-on is active, the button that turns it on or off, the
    /// number of stored URLs (NumberOfAllURLs is a format string for the count) and deleting them.
    /// </summary>
    public class AdminDefaultViewModel : BaseViewModel
    {
        public string Heading { get; set; }
        public bool SEOManagerActivated { get; set; }
        public string ActiveText { get; set; }
        public string NotActiveText { get; set; }
        public string EnableText { get; set; }
        public string DisableText { get; set; }
        public string NumberOfAllURLs { get; set; }
        public string DeleteAllText { get; set; }
        public string AreYouSure { get; set; }
        public string ResultDeletedText { get; set; }
        public string ErrDeletedText { get; set; }
        public string UserMessage { get; set; }
    }
}
