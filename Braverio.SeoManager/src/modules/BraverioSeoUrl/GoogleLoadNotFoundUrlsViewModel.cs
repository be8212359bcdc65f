/*
 * Carries the translated texts shown by the Google import page, all filled in at once by
 * GoogleLoadNotFoundUrlsViewHandler.GetDefaultViewModel.
 */
namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public class GoogleLoadNotFoundUrlsViewModel
    {
        public string Username { get; set; }
        public string Heading { get; set; }
        public string Password { get; set; }
        public string Fetch { get; set; }
        public string LoginAgain { get; set; }
        public string YourSites { get; set; }
        public string GetUrls { get; set; }
        public string Commit { get; set; }
        public string YouMust { get; set; }
        public string NoURLs { get; set; }
        /// <summary>
        /// Format string; the page passes the number of URLs found as its first argument.
        /// </summary>
        public string URLsFound { get; set; }
        /// <summary>
        /// Format string whose first placeholder receives the error text from the Google service
        /// response.
        /// </summary>
        public string ErrorFormatted { get; set; }
        public string LoginWasNot { get; set; }
        public string PleaseSelect { get; set; }
        public string YouDoNotHaveSites { get; set; }
        public string DuplicatedUrlsWarning { get; set; }
        public string ImportSuccess { get; set; }
        public string Note1 { get; set; }
        public string Note2 { get; set; }
        public string IENotWork { get; set; }
    }
}
