using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using Braverio.SeoManager.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.Logic.PackageInitializer;
using Braverio.SeoManager.Logic.Presentation;

namespace Braverio.SeoManager.Initialization
{
    /// <summary>
    /// Registers the add-on's services that carry no [ServiceConfiguration] attribute.
    /// </summary>
    public static class IoC
    {
        /// <summary>
        /// Registers the services that are not picked up through [ServiceConfiguration].
        /// </summary>
        public static void Configure(IServiceCollection services)
        {
            services.AddTransient<IFileProvider, FileProvider>();
            // This is a singleton: one instance serves all requests for the application's
            // lifetime.
            services.AddSingleton<HostLanguageResolver>();
            services.AddTransient<SeoToolboxRoute>();
            // The routing rules of each stage, in the order they are tried.
            services.AddKeyedTransient<IRoutingRule, HandleCustom301UrlRule>(RoutingConstants.LastRouteRules);
            services.AddKeyedTransient<IRoutingRule, HandleDeletedPageRule>(RoutingConstants.LastRouteRules);
            services.AddKeyedTransient<IRoutingRule, HandleNotFoundUrlRule>(RoutingConstants.LastRouteRules);
            services.AddKeyedTransient<IRoutingRule, HandleSimpleAddressRule>(RoutingConstants.LastRouteRules);
            services.AddKeyedTransient<IRoutingRule, HandleRegExRule>(RoutingConstants.LastRouteRules);
            services.AddKeyedTransient<IRoutingRule, HandleDefaultLanguage301Rule>(RoutingConstants.RoutedEventRules);
            services.AddKeyedTransient<IRoutingRule, ExistingEPiPagesRule>(RoutingConstants.RoutedEventRules);
            services.AddKeyedTransient<IRoutingRule, FormatVirtualPathRule>(RoutingConstants.VirtualPathCreatedRules);
            // The expander is added after the default view locations.
            services.Configure<RazorViewEngineOptions>(o => o.ViewLocationExpanders.Add(new IndexViewLocationExpander()));
        }
    }
}
