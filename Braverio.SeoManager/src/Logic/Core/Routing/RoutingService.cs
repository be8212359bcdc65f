using System;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;
using Braverio.SeoManager.Logic.Core.Routing.RoutingRules;

namespace Braverio.SeoManager.Logic.Core.Routing
{
    /// <summary>
    /// Runs the routing rules registered for a stage in their order; the first rule that resolves
    /// the request or asks for an action gives the answer. Requests matching the ignore filters get
    /// an empty answer.
    /// </summary>
    [ServiceConfiguration(typeof(IRoutingService))]
    public class RoutingService : IRoutingService
    {
        private readonly IServiceProvider _services;
        private readonly IUrlProvider _urlProvider;

        public RoutingService(IServiceProvider services, IUrlProvider urlProvider)
        {
            _services = services;
            _urlProvider = urlProvider;
        }

        public UrlRecommendedResponse GetActionsForRoutedEvent(UrlRequest request)
        {
            return Run(RoutingConstants.RoutedEventRules, request);
        }

        public UrlRecommendedResponse GetActionsForVirtualPathCreated(UrlRequest request)
        {
            return Run(RoutingConstants.VirtualPathCreatedRules, request);
        }

        /// <summary>
        /// For a request nothing else answered: the stored URL that matches it (exact, trailing
        /// slash toggled, decoded, regex redirect or language fallback) is looked up once for all
        /// rules.
        /// </summary>
        public UrlRecommendedResponse GetActionsForLastRoute(UrlRequest request)
        {
            if (request?.Url != null && request.Site != null && request.FoundUrl == null && !RequestContextExtensions.UrlMatchesIgnoreFilters(request.Url))
            {
                request.FoundUrl = _urlProvider.GetAnyRequestUrlData(request.Url.Path, request.Url.Query, request.Site.Name, null);
            }
            return Run(RoutingConstants.LastRouteRules, request);
        }

        private UrlRecommendedResponse Run(string stage, UrlRequest request)
        {
            if (request?.Url != null && !RequestContextExtensions.UrlMatchesIgnoreFilters(request.Url))
            {
                foreach (var rule in _services.GetKeyedServices<IRoutingRule>(stage))
                {
                    var response = rule.GetRecommendedActionForRequest(request);
                    if (response != null && (response.ActionIsNeeded || response.RequestHasBeenResolved))
                    {
                        return response;
                    }
                }
            }
            return new UrlRecommendedResponse();
        }
    }
}
