using EPiServer;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using System;
using System.Web;
using System.Web.Routing;

namespace Braverio.SeoManager.Logic.Core.Routing
{
	/// <summary>
	/// Checks to see if we've received a request that matches a URL entry in our store.
	/// If so, redirects to the desired destination, based on the type of redirect - see RedirectMode.
	/// </summary>
	public class SeoManagerRoute : RouteBase
	{
		private readonly ILogger _log;
		private readonly IRoutingService _routingService;
		private readonly IRouteHandler _routeHandler;

		/// <summary>
		/// Constructor
		/// </summary>
		public SeoManagerRoute()
		{
			_log = LogManager.GetLogger(typeof(SeoManagerRoute));
			_routingService = ServiceLocator.Current.GetInstance<IRoutingService>();
			_routeHandler = ServiceLocator.Current.GetInstance<IRouteHandler>();
		}

		/// <summary>
		/// occurrs on every single request
		/// </summary>
		public override RouteData GetRouteData(HttpContextBase context)
		{
			RouteData result = null;

			try
			{
				if (GlobalSettings.SeoManagerShouldHandleRequests == false)
				{
					return null;
				}

				var contextMode = context.Request.RequestContext.GetContextMode();
				
				var urlRequest = new UrlRequest
				{
					ContextMode = contextMode,
					Url = new UrlBuilder(context.Request.Url),
					Site = SiteDefinition.Current
				};

				var urlRecommendedResponse = _routingService.GetActionsForLastRoute(urlRequest);

				if (urlRecommendedResponse.ActionIsNeeded)
				{
					// The route data carries the recommended action for the route handler to act
					// on.
					result = new RouteData(this, _routeHandler);
					result.DataTokens[RoutingConstants.SEOManagerRecommendedAction] = urlRecommendedResponse;
					// Status Unused with a target page means serve that page under this URL in
					// place of redirecting. The node, language and "index" action are set as if
					// the content route had matched.
					if (urlRecommendedResponse.Target.HttpStatus == HttpStatusCode.Unused && urlRecommendedResponse.Target.Page != null)
					{
						result.DataTokens[EPiServer.Web.Routing.RoutingConstants.NodeKey] = urlRecommendedResponse.Target.Page;
						result.Values[EPiServer.Web.Routing.RoutingConstants.LanguageKey] = urlRecommendedResponse.Target.Language;
						result.Values[EPiServer.Web.Routing.RoutingConstants.ActionKey] = "index";
						result.DataTokens["RoutingCancelled"] = true;
					}
				}
			}
			catch (Exception exception)
			{
				if (_log != null) { _log.Error("GetRouteData", exception); }
			}

			return result;
		}

		/// <summary>
		/// occurrs when a URL is being built, and is here for completeness sake
		/// </summary>
		public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
		{
			return null;
		}
	}
}
