/*
 * Registers the catalog versions of the SEO services, but only when the commerce assembly can be
 * loaded and the license allows it. The module declares the core and license modules as
 * dependencies and runs IoC.Configure when container configuration completes. Configure stops with
 * nothing registered if the assembly load fails, if the license is invalid, or if a license other
 * than "Test" lacks commerce support. Otherwise it adds the catalog handlers, providers and
 * routing rules.
 */
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Microsoft.Extensions.DependencyInjection;
using Braverio.SeoManager.Commerce.Logic.Common;
using Braverio.SeoManager.Commerce.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.Initialization;
using Braverio.SeoManager.Licensing;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using RoutingConstants = Braverio.SeoManager.Logic.Core.Routing.RoutingConstants;
using Braverio.SeoManager.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.Commerce.Initialization
{
    public static class IoC
    {
        public static void Configure(IServiceCollection container)
        {
            // Loading the assembly tests whether commerce is installed; if it cannot be loaded,
            // nothing is registered and the site runs without catalog support.
            try
            {
                System.Reflection.Assembly.Load("Mediachase.Commerce");
            }
            catch
            {
                return;
            }

            // Called before the license properties below are read; its return value is not used.
            LicensingProvider.IsLicenseValid(false);

            if (LicensingProvider.LicenseIsValid)
            {
                // A "Test" license skips the commerce-support check, while any other valid license
                // must include commerce support.
                if (LicensingProvider.LicenseType != "Test")
                {
                    if (!LicensingProvider.EPiServerCommerceSupported)
                    {
                        LicensingProvider.EpiServerCommerceNotSupportedMessage = "";
                        return;
                    }
                }
            }
            else
            {
                return;
            }

            // All registrations are transient, so each resolve creates a new handler.
            container.AddTransient<IUrlTabViewHandler, CatalogContentUrlTabViewHandler>();
            container.AddTransient<IPageProvider, CommercePageProvider>();
            container.AddTransient<ITabNavigationViewHandler, CommerceTabNavigationViewHandler>();
            container.AddTransient<ISiteTreeViewHandler, CommerceSiteTreeViewHandler>();
            container.AddTransient<ITreeNodesHandler, CommerceTreeNodesHandler>();
            container.AddTransient<IEventHandler, CommerceEventHandler>();
            container.AddTransient<ISitemapProvider, CommerceSitemapProvider>();
            // The catalogue's routing rules: the 301/410 one goes ahead of the core rules of the
            // stage (tried in registration order), since the core 301 rule does not look at the
            // row's provider and would otherwise answer catalogue rows first.
            container.Insert(0, ServiceDescriptor.KeyedTransient<IRoutingRule, HandleCommerceCustom301UrlRule>(RoutingConstants.LastRouteRules));
            // This rule is appended, so in the same stage it is tried after the core rules.
            container.AddKeyedTransient<IRoutingRule, HandleCommerceSimpleAddressRule>(RoutingConstants.LastRouteRules);
        }
    }

    [ModuleDependency(typeof(Braverio.SeoManager.Initialization.StructureMapInitialization))]
    [ModuleDependency(typeof(Braverio.SeoManager.Initialization.LicenseInitialization))]

    public class StructureMapInitialization : IConfigurableModule, IInitializableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            // Registration waits until the whole container configuration is complete instead of
            // running directly in ConfigureContainer.
            context.ConfigurationComplete += (o, e) =>
            {
                IoC.Configure(context.Services);
            };
        }

        /// <summary>
        /// No work happens at initialize, preload or uninitialize; everything is done in
        /// ConfigureContainer.
        /// </summary>
        public void Initialize(InitializationEngine context)
        {
        }

        public void Preload(string[] parameters)
        {
        }

        public void Uninitialize(InitializationEngine context)
        {
        }
    }
}
