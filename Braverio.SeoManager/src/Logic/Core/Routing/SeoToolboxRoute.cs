using EPiServer;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Models.Domain;
using System;

namespace Braverio.SeoManager.Logic.Core.Routing
{
	/// <summary>
	/// Checks to see if we've received a request that matches a URL entry in our store.
	/// If so, redirects to the desired destination, based on the type of redirect - see RedirectMode.
	/// SEOToolboxMiddleware asks it about each request that ended in 404.
	/// </summary>
	public class SeoToolboxRoute
	{
		private readonly ILogger _log;
		private readonly IRoutingService _routingService;

		/// <summary>
		/// Constructor
		/// </summary>
		public SeoToolboxRoute()
		{
			_log = LogManager.GetLogger(typeof(SeoToolboxRoute));
			_routingService = ServiceLocator.Current.GetInstance<IRoutingService>();
		}

		/// <summary>
		/// occurrs on every request that ended in 404; null when there is nothing to do
		/// </summary>
		public RouteData GetRouteData(HttpContext context)
		{
			RouteData result = null;

			try
			{
				if (GlobalSettings.SeoManagerShouldHandleRequests == false)
				{
					return null;
				}

				var baseUrl = context.Request.Scheme + "://" + context.Request.Host.Value;
				var urlRequest = new UrlRequest
				{
					BaseUrl = baseUrl,
					Url = new UrlBuilder(baseUrl + context.Request.PathBase + context.Request.Path + context.Request.QueryString),
					Site = SiteDefinition.Current
				};

				var urlRecommendedResponse = _routingService.GetActionsForLastRoute(urlRequest);

				if (urlRecommendedResponse.ActionIsNeeded)
				{
					// The route data carries the recommended action for the route handler to act
					// on.
					result = new RouteData();
					result.DataTokens[RoutingConstants.SEOManagerRecommendedAction] = urlRecommendedResponse;
					// Status 200 with a target page means serve that page under this URL in
					// place of redirecting. The node, language and "index" action are set as if
					// the content route had matched.
					if (urlRecommendedResponse.Target.HttpStatus == HttpStatus.Status200 && urlRecommendedResponse.Target.Page != null)
					{
						result.DataTokens[EPiServer.Web.Routing.RoutingConstants.NodeKey] = urlRecommendedResponse.Target.Page;
						result.Values[EPiServer.Web.Routing.RoutingConstants.LanguageRouteKey] = urlRecommendedResponse.Target.Language;
						result.Values[EPiServer.Web.Routing.RoutingConstants.ActionKey] = "index";
					}
				}
			}
			catch (Exception exception)
			{
				if (_log != null) { _log.Error("GetRouteData", exception); }
			}

			return result;
		}
	}
}
