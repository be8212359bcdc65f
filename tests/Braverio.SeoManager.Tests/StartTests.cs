using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.PackageInitializer;
using EPiServer.Shell.Modules;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    [Collection("Site")]
    public class StartTests
    {
        private readonly SiteFactory _site;
        public StartTests(SiteFactory site) { _site = site; }

        [Fact]
        public async Task Site_serves_pages_in_each_language_and_404_for_unknown_paths()
        {
            var client = _site.Client();
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/en/about-us/")).StatusCode);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/sv/om-oss/")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/no-such-page")).StatusCode);
        }

        [Fact]
        public void Add_on_modules_register_the_protected_module_with_both_assemblies()
        {
            // Starts the site so the module options have been built.
            _site.Client();
            var options = _site.Services.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value;
            var module = Assert.Single(options.Items, m => m.Name == "Braverio.Seo.Manager.Package");
            // The assembly order is part of what is asserted.
            Assert.Equal(new[] { "Braverio.SeoManager", "Braverio.SeoManager.Commerce" }, module.Assemblies.ToArray());
        }

        [Fact]
        public void Update_migration_keeps_the_saved_global_settings()
        {
            _site.Client();
            var saved = GlobalSettings.GlobalSettingsFromDds;
            // The saved values are captured first so they can be written back in finally.
            var (active, absolute, xDefault) = (saved.SeoManagerIsActive, saved.AllowAbsoluteURLs, saved.XDefaultLanguage);
            saved.SeoManagerIsActive = true;
            saved.AllowAbsoluteURLs = true;
            saved.XDefaultLanguage = "sv";
            GlobalSettings.Save(saved);
            try
            {
                // The migration runs over values that differ from the seeded ones, so keeping them
                // shows it did not reset them.
                _site.Services.GetRequiredService<IConfigurationProvider>().UpdateBraverioSectionGroupDefinition();
                var updated = GlobalSettings.GlobalSettingsFromDds;
                Assert.Equal((true, true, "sv"), (updated.SeoManagerIsActive, updated.AllowAbsoluteURLs, updated.XDefaultLanguage));
            }
            finally
            {
                // Read again so the restore is applied to the settings as the migration left them.
                var settings = GlobalSettings.GlobalSettingsFromDds;
                (settings.SeoManagerIsActive, settings.AllowAbsoluteURLs, settings.XDefaultLanguage) = (active, absolute, xDefault);
                GlobalSettings.Save(settings);
            }
        }
    }
}
