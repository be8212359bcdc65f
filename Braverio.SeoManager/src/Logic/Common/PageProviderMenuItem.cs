namespace Braverio.SeoManager.Logic.Common
{
    /// <summary>
    /// A content provider the header lets the user switch to.
    /// </summary>
    public class PageProviderMenuItem
    {
        public string DisplayName { get; set; }
        public string ProviderName { get; set; }
        public bool Selected { get; set; }
    }
}
