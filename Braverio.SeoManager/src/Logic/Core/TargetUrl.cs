namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Where a stored URL of a page leads now, and whether the page is deleted.
    /// </summary>
    public class TargetUrl
    {
        public string Url { get; set; }
        public bool IsDeleted { get; set; }
    }
}
