/*
 * Gives a recommended response for a URL request at three routing points: routed, virtual path
 * created and last route.
 */
namespace Braverio.SeoManager.Logic.Core.Routing
{
	public interface IRoutingService
	{
		UrlRecommendedResponse GetActionsForRoutedEvent(UrlRequest request);
		UrlRecommendedResponse GetActionsForVirtualPathCreated(UrlRequest request);
		UrlRecommendedResponse GetActionsForLastRoute(UrlRequest request);
	}
}
