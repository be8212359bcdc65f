using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.PackageInitializer;
using Braverio.SeoManager.Logic.Presentation;

namespace Braverio.SeoManager.Initialization
{
    /// <summary>
    /// Registers the add-on's services that carry no [ServiceConfiguration] attribute.
    /// </summary>
    public static class IoC
    {
        public static void Configure(IServiceCollection services)
        {
            services.AddTransient<IFileProvider, FileProvider>();
            services.AddSingleton<HostLanguageResolver>();
            services.Configure<RazorViewEngineOptions>(o => o.ViewLocationExpanders.Add(new IndexViewLocationExpander()));
        }
    }
}
