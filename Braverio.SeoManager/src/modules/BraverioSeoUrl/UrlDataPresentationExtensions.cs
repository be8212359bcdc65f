using EPiServer.Core;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Rendering helpers: regex-pattern URLs are not real addresses, so links to them are made
    /// inert.
    /// </summary>
    public static class UrlDataPresentationExtensions
    {
        /// <summary>
        /// Return a links href attribute value for a url
        /// </summary>
        /// <param name="urlData">UrlDataObject</param>
        /// <returns>A svalid href</returns>
        public static string GetRequestUrlHref(this UrlData urlData)
        {
            string href = string.Empty;
            // A pattern cannot be followed, so it gets "#" instead of its own text.
            if (urlData.IsRegEx)
            {
                href = "#";
            }
            else
            {
                href = urlData.RequestUrl;
            }
            return href;
        }

        /// <summary>
        /// Return javascript for onclick events.
        /// </summary>
        /// <param name="urlData">UrlDataObject</param>
        /// <returns>javascript function call</returns>
        public static string GetOnClickJs(this UrlData urlData)
        {
            string js = string.Empty;
            if (urlData.IsRegEx)
            {
                // Cancels navigation for pattern links; ordinary URLs get an empty handler.
                js = "return false;";
            }
            return js;
        }

        /// <summary>
        /// Return a title for an anchor.
        /// </summary>
        /// <param name="urlData">UrlDataObject</param>
        /// <returns>The title of an anchor</returns>
        public static string GetTitle(this UrlData urlData, string regExWarningMessage)
        {
            string title = string.Empty;
            // Only pattern links get a title, so the warning shows as a tooltip on them alone.
            if (urlData.IsRegEx)
            {
                title = regExWarningMessage;
            }
            return title;
        }
    }
}
