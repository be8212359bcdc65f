namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// A URL read from a bulk-load file and the URL it redirects to.
    /// </summary>
    public class RedirectionPair
    {
        public string From { get; set; }
        public string To { get; set; }
    }
}
