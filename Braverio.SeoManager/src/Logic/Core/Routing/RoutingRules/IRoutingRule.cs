/*
 * One rule that maps a URL request to a recommended response.
 */
namespace Braverio.SeoManager.Logic.Core.Routing.RoutingRules
{
	public interface IRoutingRule
	{
		UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request);
	}
}
