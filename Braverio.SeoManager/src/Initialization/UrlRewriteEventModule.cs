/*
 * Hooks into the CMS content routing events so that both outgoing virtual paths and incoming
 * routed requests go through the routing service. That service may rewrite a generated path,
 * attach a recommended action to the route data, or swap the routed content and language.
 * Initialize resolves the logger and the routing service before subscribing the two handlers, and
 * Uninitialize removes them again. Each handler returns early when the global settings say
 * requests should not be handled, and logs any exception in place of letting it break routing.
 */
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

namespace Braverio.SeoManager.Initialization
{

	/// <summary>
	/// Runs after the CMS web module and the container setup, so the routing events and the
	/// service locator are in place when Initialize wires up to them.
	/// </summary>
	[ModuleDependency(typeof(EPiServer.Web.InitializationModule), typeof(StructureMapInitialization))]
	public class UrlRewriteEventModule : IConfigurableModule, IInitializableModule
	{
		/// <summary>
		/// Static and assigned only in Initialize, so the handlers check it for null before
		/// logging.
		/// </summary>
		private static ILogger _log;
		/// <summary>
		/// Resolved in Initialize before the handlers are subscribed, so it is already set whenever
		/// either handler runs.
		/// </summary>
		private IRoutingService _routingService;

		public void ConfigureContainer(ServiceConfigurationContext context)
		{
		}

		public void Initialize(InitializationEngine context)
		{
			_log = LogManager.GetLogger(typeof(UrlRewriteEventModule));
			_routingService = context.Locate.Advanced.GetInstance<IRoutingService>();

			_log.Debug("UrlRewriteEventModule constructor successfully executed.");

			context.Locate.Advanced.GetInstance<IContentRouteEvents>().CreatedVirtualPath += new EventHandler<UrlBuilderEventArgs>(CreatedVirtualPath);
			context.Locate.Advanced.GetInstance<IContentRouteEvents>().RoutedContent += new EventHandler<RoutingEventArgs>(RoutedContent);
		}

		public void Preload(string[] parameters)
		{
		}

		public void Uninitialize(InitializationEngine context)
		{
			// Removing a newly built delegate still detaches the one added in Initialize when this
			// is the same module instance, because delegate equality compares the target object
			// and the method.
			context.Locate.Advanced.GetInstance<IContentRouteEvents>().CreatedVirtualPath -= new EventHandler<UrlBuilderEventArgs>(CreatedVirtualPath);
			context.Locate.Advanced.GetInstance<IContentRouteEvents>().RoutedContent -= new EventHandler<RoutingEventArgs>(RoutedContent);
		}

		private void CreatedVirtualPath(object sender, EPiServer.Web.Routing.UrlBuilderEventArgs e)
		{
			try
			{
				// Uses the short form of the handling setting, while RoutedContent checks
				// SeoManagerShouldHandleRequests.
				if (Logic.Common.Configuration.Global.GlobalSettings.SeoManagerShouldHandleRequestsShort == false)
				{
					return;
				}

				// The service gets a new UrlBuilder made from the event's builder, so the event's
				// URL changes only through the assignment below.
				var urlRequest = new UrlRequest
				{
					Url = new UrlBuilder(e.UrlBuilder)
				};

				var urlRecommendedResponse = _routingService.GetActionsForVirtualPathCreated(urlRequest);
				if (urlRecommendedResponse.ActionIsNeeded)
				{
					// Only the path is replaced. The rest of the event's UrlBuilder stays as the
					// CMS built it.
					e.UrlBuilder.Path = urlRecommendedResponse.Target.Url.Path;
				}
			}
			catch (Exception exception)
			{
				if (_log != null) { _log.Error("CreatedVirtualPath", exception); }
			}
		}

		private void RoutedContent(object sender, RoutingEventArgs e)
		{
			try
			{
				if (Logic.Common.Configuration.Global.GlobalSettings.SeoManagerShouldHandleRequests == false)
				{
					return;
				}

				var currentHttpContext = HttpContextHelper.Current;
				// Any missing piece of context ends the handler quietly and leaves the CMS routing
				// result unchanged.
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
					BaseUrl = e.RoutingSegmentContext.RequestUrl.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped),
					Url = new UrlBuilder(e.RoutingSegmentContext.RequestUrl.PathAndQuery),
					Site = SiteDefinition.Current,
					ContentLink = e.RoutingSegmentContext.RoutedContentLink
				};

				var urlRecommendedResponse = _routingService.GetActionsForRoutedEvent(urlRequest);
				if (urlRecommendedResponse != null && urlRecommendedResponse.ActionIsNeeded)
				{
					// The response is stored under the recommended-action key so that later stages
					// of the request can act on it.
					e.RoutingSegmentContext.SetCustomRouteData(Logic.Core.Routing.RoutingConstants.SEOManagerRecommendedAction, urlRecommendedResponse);

					// The routed page is replaced only when overriding is allowed and the target
					// names a page. The language is replaced only when the target also gives one.
					if (GlobalSettings.AllowOverriding && urlRecommendedResponse.Target != null && urlRecommendedResponse.Target.Page != null)
					{
						e.RoutingSegmentContext.RoutedContentLink = urlRecommendedResponse.Target.Page;
						if (urlRecommendedResponse.Target.Language != null)
						{
							e.RoutingSegmentContext.Language = urlRecommendedResponse.Target.Language;
						}
					}
				}
			}
			catch (Exception exception)
			{
				// ToString includes the stack trace, unlike the message-plus-exception form used
				// in CreatedVirtualPath.
				if (_log != null) { _log.Error(exception.ToString()); }
			}
		}
	}
}
