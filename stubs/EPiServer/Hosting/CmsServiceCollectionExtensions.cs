// Stand-in for the EPiServer CMS 12 host start-up: services.AddCms() and endpoints.MapContent().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Modules;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Matching;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class CmsServiceCollectionExtensions
    {
        /// <summary>Registers the host's services, the add-ons' [ServiceConfiguration] classes and runs the modules' ConfigureContainer.</summary>
        public static IServiceCollection AddCms(this IServiceCollection services)
        {
            var addOns = CmsAssemblies.AddOns();
            services.AddHttpContextAccessor();
            services.AddMemoryCache();
            services.AddOptions();
            foreach (var assembly in new[] { typeof(ServiceLocator).Assembly }.Concat(addOns))
                RegisterServiceConfigurations(services, assembly);
            EPiServer.Security.BasicSignIn.Add(services);
            var engine = new InitializationEngine(addOns);
            services.AddSingleton(engine);
            engine.ConfigureContainer(services);
            services.AddTransient<IStartupFilter, CmsStartupFilter>();
            services.AddSingleton<MatcherPolicy, EPiServer.Web.Routing.ContentMatcherPolicy>();
            return services;
        }

        private static void RegisterServiceConfigurations(IServiceCollection services, Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                var attributes = type.GetCustomAttributes<ServiceConfigurationAttribute>(false).ToList();
                if (attributes.Count == 0) continue;
                var lifetime = attributes[0].Lifecycle switch
                {
                    ServiceInstanceScope.Singleton => ServiceLifetime.Singleton,
                    ServiceInstanceScope.Scoped => ServiceLifetime.Scoped,
                    _ => ServiceLifetime.Transient
                };
                if (lifetime == ServiceLifetime.Transient)
                {
                    foreach (var a in attributes) services.AddTransient(a.ServiceType ?? type, type);
                    continue;
                }
                services.Add(new ServiceDescriptor(type, type, lifetime));
                foreach (var a in attributes.Where(a => a.ServiceType != null && a.ServiceType != type))
                    services.Add(new ServiceDescriptor(a.ServiceType, sp => sp.GetRequiredService(type), lifetime));
            }
        }

        private class CmsStartupFilter : IStartupFilter
        {
            private readonly InitializationEngine _engine;
            public CmsStartupFilter(InitializationEngine engine) { _engine = engine; }

            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
            {
                ServiceLocator.SetServiceProvider(app.ApplicationServices);
                EPiServer.Logging.LogManager.SetFactory(app.ApplicationServices.GetService<Microsoft.Extensions.Logging.ILoggerFactory>());
                _engine.Initialize();
                // The protected modules' own files (scripts, images) from modules/_protected/{module}/ beside the application.
                foreach (var module in app.ApplicationServices.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value.Items)
                {
                    var folder = Path.Combine(AppContext.BaseDirectory, "modules", "_protected", module.Name);
                    // Only an unpacked folder is served here. The CMS can also serve a protected
                    // module packaged as a zip file in that folder.
                    if (Directory.Exists(folder))
                        app.UseStaticFiles(new StaticFileOptions { RequestPath = "/EPiServer/" + module.Name, FileProvider = new PhysicalFileProvider(folder) });
                }
                app.UseAuthentication();
                next(app);
            };
        }
    }

    /// <summary>The add-on assemblies: those beside the application that reference the CMS.</summary>
    internal static class CmsAssemblies
    {
        public static List<Assembly> AddOns()
        {
            var cms = typeof(ServiceLocator).Assembly.GetName().Name;
            var result = new List<Assembly>();
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (name.StartsWith("System.") || name.StartsWith("Microsoft.") || name == cms) continue;
                Assembly assembly;
                try { assembly = Assembly.Load(new AssemblyName(name)); }
                catch (Exception) { continue; }
                if (assembly.GetReferencedAssemblies().Any(r => r.Name == cms)) result.Add(assembly);
            }
            return result;
        }
    }
}

namespace Microsoft.AspNetCore.Builder
{
    public static class CmsEndpointRouteBuilderExtensions
    {
        /// <summary>Maps the protected modules' controllers at /EPiServer/{module}/{controller}/{action}, the shell's menu at /EPiServer/ and the content routes.</summary>
        public static IEndpointRouteBuilder MapContent(this IEndpointRouteBuilder endpoints)
        {
            var options = endpoints.ServiceProvider.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value;
            foreach (var module in options.Items)
            {
                var controllers = CmsAssemblies.AddOns()
                    .Where(a => module.Assemblies.Contains(a.GetName().Name))
                    .SelectMany(a => a.GetTypes())
                    .Where(t => t.IsClass && !t.IsAbstract && t.Name.EndsWith("Controller") && typeof(Microsoft.AspNetCore.Mvc.ControllerBase).IsAssignableFrom(t))
                    .Select(t => t.Name.Substring(0, t.Name.Length - "Controller".Length))
                    .ToList();
                if (controllers.Count == 0) continue;
                endpoints.MapControllerRoute(module.Name, "EPiServer/" + module.Name + "/{controller}/{action=Index}/{id?}",
                    null, new { controller = "^(" + string.Join("|", controllers) + ")$" });
            }
            EPiServer.Shell.Navigation.ShellMenu.Map(endpoints);
            EPiServer.Web.Routing.ContentEndpoints.Map(endpoints);
            return endpoints;
        }
    }
}
