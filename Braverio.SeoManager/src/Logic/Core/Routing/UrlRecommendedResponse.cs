using System.Collections.Generic;
using EPiServer;
using EPiServer.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Logic.Core.Routing
{
    /// <summary>
    /// What a routing rule recommends for a request.
    /// </summary>
    public class UrlRecommendedResponse
    {
        public bool ActionIsNeeded { get; set; }
        public bool RequestHasBeenResolved { get; set; }
        public RecommendedTarget Target { get; } = new RecommendedTarget();
    }

    /// <summary>
    /// Where the recommended answer leads: the status, URL or page to serve, its language and links,
    /// or a free text to answer with.
    /// </summary>
    public class RecommendedTarget
    {
        public HttpStatus HttpStatus { get; set; }
        public UrlBuilder Url { get; set; }
        public ContentReference Page { get; set; }
        public string Language { get; set; }
        public UrlBuilder CanonicalLink { get; set; }
        public List<UrlData> AlternateLanguageLinks { get; set; } = new List<UrlData>();
        public string FreeText { get; set; }
    }
}
