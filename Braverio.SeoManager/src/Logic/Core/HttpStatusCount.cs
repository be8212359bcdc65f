namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// The number of stored URLs with one HTTP status.
    /// </summary>
    public class HttpStatusCount
    {
        public int HttpStatus { get; set; }
        public int Count { get; set; }
    }
}
