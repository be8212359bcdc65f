using EPiServer;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using System;
using System.Configuration;
using System.Web;
using System.Web.Routing;

namespace Braverio.SeoManager.Initialization
{

	/// <summary>
	/// Runs after the CMS web module and the container setup, so the routing events, the route
	/// table event and the service locator are in place when Initialize wires up to them.
	/// </summary>
	[ModuleDependency(typeof(EPiServer.Web.InitializationModule), typeof(StructureMapInitialization))]
	public class UrlRewriteEventModule : IConfigurableModule, IInitializableModule
	{
		private static ILogger _log;
		private IRoutingService _routingService;
		private IContentService _contentService;

		public void ConfigureContainer(ServiceConfigurationContext context)
		{
			// Every IRouteHandler resolved from the container, including the one SeoManagerRoute
			// takes in its constructor, becomes the multiplexing handler.
			context.StructureMap().Configure(ce =>
			{
				ce.For<IRouteHandler>().Use<SeoManagerMultiplexingRouteHandler>();
			});
		}

		public void Initialize(InitializationEngine context)
		{
			_log = LogManager.GetLogger(typeof(UrlRewriteEventModule));
			_routingService = context.Locate.Advanced.GetInstance<IRoutingService>();
			_contentService = context.Locate.Advanced.GetInstance<IContentService>();

			_log.Debug("UrlRewriteEventModule constructor successfully executed.");

			context.Locate.Advanced.GetInstance<IContentRouteEvents>().CreatedVirtualPath += new EventHandler<UrlBuilderEventArgs>(CreatedVirtualPath);
			context.Locate.Advanced.GetInstance<IContentRouteEvents>().RoutedContent += new EventHandler<RoutingEventArgs>(RoutedContent);

			// The route is added once the CMS has registered its own routes, so the position
			// counted from the bottom refers to that table.
			EPiServer.Global.RoutesRegistered += Global_RoutesRegistered;
		}

		private void Global_RoutesRegistered(object sender, RouteRegistrationEventArgs e)
		{

			// SEOPlaceFromBottom caps at 7; for example 3 with 20 routes inserts at index 17,
			// ahead of the last three. A missing, non-numeric, zero or negative value, or a table
			// no longer than the offset, appends the route at the end.
			int fromBottom = 0;
			if (int.TryParse(ConfigurationManager.AppSettings["SEOPlaceFromBottom"], out fromBottom) && fromBottom > 7) { fromBottom = 7; }	// must respect 7 routes
			if (fromBottom > 0 && e.Routes.Count > fromBottom)
			{
				try
				{
					e.Routes.Insert(e.Routes.Count - fromBottom, new SeoManagerRoute());
				}
				catch
				{
					// If the insert throws, the route is appended under a name instead, so it is
					// always registered.
					e.Routes.Add("custom301s", new SeoManagerRoute());
				}
			}
			else
			{
				e.Routes.Add("custom301s", new SeoManagerRoute());
			}
		}

		public void Preload(string[] parameters)
		{
		}

		public void Uninitialize(InitializationEngine context)
		{
			context.Locate.Advanced.GetInstance<IContentRouteEvents>().CreatedVirtualPath -= new EventHandler<UrlBuilderEventArgs>(CreatedVirtualPath);
			context.Locate.Advanced.GetInstance<IContentRouteEvents>().RoutedContent -= new EventHandler<RoutingEventArgs>(RoutedContent);
		}

		/// <summary>
		/// Rewrites the path of outgoing links the CMS builds when the routing service recommends
		/// it. Any failure is logged and the link is left as the CMS built it.
		/// </summary>
		private void CreatedVirtualPath(object sender, EPiServer.Web.Routing.UrlBuilderEventArgs e)
		{
			try
			{
				if (Logic.Common.Configuration.Global.GlobalSettings.SeoManagerShouldHandleRequestsShort == false)
				{
					return;
				}

				var urlRequest = new UrlRequest
				{
					Url = new UrlBuilder(e.UrlBuilder),
					Action = GetAction(e.RouteValues),
					RouteName = GetRouteName(sender),
					ContextMode = e.RequestContext.GetContextMode()
				};

				var urlRecommendedResponse = _routingService.GetActionsForVirtualPathCreated(urlRequest);
				if (urlRecommendedResponse.ActionIsNeeded)
				{
					// Only the path is replaced; the query and host of the built URL are kept.
					e.UrlBuilder.Path = urlRecommendedResponse.Target.Url.Path;
				}
			}
			catch (Exception exception)
			{
				if (_log != null) { _log.Error("CreatedVirtualPath", exception); }
			}
		}

		/// <summary>
		/// Gives an empty string when no action is in the route values.
		/// </summary>
		private string GetAction(RouteValueDictionary routeValues)
		{
			var action = (routeValues[EPiServer.Web.Routing.RoutingConstants.ActionKey] ?? string.Empty).ToString();
			return action;
		}

		/// <summary>
		/// Only DefaultContentRoute senders have a name; any other sender gives an empty string.
		/// </summary>
		private string GetRouteName(object contentRoute)
		{
			var routeName = string.Empty;
			if (contentRoute is EPiServer.Web.Routing.Internal.DefaultContentRoute defaultContentRoute)
			{
				routeName = defaultContentRoute.Name ?? string.Empty;
			}

			return routeName;
		}

		/// <summary>
		/// Runs after the CMS has resolved content for an incoming request. It stores the
		/// recommended action in the route data and may swap the routed content and language.
		/// </summary>
		private void RoutedContent(object sender, RoutingEventArgs e)
		{
			try
			{
				if (Logic.Common.Configuration.Global.GlobalSettings.SeoManagerShouldHandleRequests == false)
				{
					return;
				}

				var currentHttpContext = HttpContext.Current;
				// Ends without acting outside an HTTP request or when the segment context lacks a
				// URL or route data.
				if (currentHttpContext == null ||
					currentHttpContext.Request == null ||
					e == null ||
					e.RoutingSegmentContext == null ||
					e.RoutingSegmentContext.RequestUrl == null ||
					e.RoutingSegmentContext.RouteData == null)
				{
					return;
				}

				var urlRequest = new UrlRequest
				{
					ContextMode = e.RoutingSegmentContext.ContextMode,
					BaseUrl = currentHttpContext.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped),
					Url = new UrlBuilder(e.RoutingSegmentContext.RequestUrl.PathAndQuery),
					Site = SiteDefinition.Current,
					ContentLink = e.RoutingSegmentContext.RoutedContentLink,
					Action = GetAction(e.RoutingSegmentContext.RouteData.Values),
					RouteName = GetRouteName(sender),
					HttpMethod = currentHttpContext.Request.HttpMethod
				};

				var urlRecommendedResponse = _routingService.GetActionsForRoutedEvent(urlRequest);
				if (urlRecommendedResponse != null && urlRecommendedResponse.ActionIsNeeded)
				{
					e.RoutingSegmentContext.SetCustomRouteData(Logic.Core.Routing.RoutingConstants.SEOManagerRecommendedAction, urlRecommendedResponse);

					// The routed content is replaced only when overriding is allowed and a target
					// page exists. The language changes only when the target names one.
					if (GlobalSettings.AllowOverriding && urlRecommendedResponse.Target != null && urlRecommendedResponse.Target.Page != null)
					{
						e.RoutingSegmentContext.RoutedContentLink = urlRecommendedResponse.Target.Page;
						if (urlRecommendedResponse.Target.Language != null)
						{
							e.RoutingSegmentContext.Language = urlRecommendedResponse.Target.Language;
						}
					}
				}

				// For simple-address routes, the canonical is set only if nothing has stored one
				// yet for this request, so an earlier value wins.
				if (!EPiServer.Core.ContentReference.IsNullOrEmpty(urlRequest.ContentLink) && string.Compare(urlRequest.RouteName, "simpleaddress", true) == 0 && System.Web.HttpContext.Current.Items[Logic.Common.Constants.Routing.CanonicalLinksKey] == null)
				{
					var masterUrl = _contentService.GetContentMasterUrlWithCheckOfFetchData(urlRequest.ContentLink, e.RoutingSegmentContext.Language);
					// Stored only when the master URL differs from the requested path and query,
					// ignoring case.
					if (!string.IsNullOrWhiteSpace(masterUrl) && !string.Equals(((UrlBuilder)urlRequest.Url).ToString(), masterUrl, StringComparison.InvariantCultureIgnoreCase))
					{
						System.Web.HttpContext.Current.Items[Logic.Common.Constants.Routing.CanonicalLinksKey] = masterUrl;
					}
				}
			}
			catch (Exception exception)
			{
				if (_log != null) { _log.Error(exception.ToString()); }
			}
		}
	}
}
