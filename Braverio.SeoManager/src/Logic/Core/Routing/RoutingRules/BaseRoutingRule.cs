namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
    /// <summary>
    /// Base of the routing rules that look URLs up through the URL provider.
    /// </summary>
    public abstract class BaseRoutingRule : IRoutingRule
    {
        protected readonly IUrlProvider _urlProvider;

        protected BaseRoutingRule(IUrlProvider urlProvider)
        {
            _urlProvider = urlProvider;
        }

        public abstract UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request);
    }
}
