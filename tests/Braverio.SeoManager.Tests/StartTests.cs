using System.Linq;
using System.Net;
using System.Threading.Tasks;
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
            _site.Client();
            var options = _site.Services.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value;
            var module = Assert.Single(options.Items, m => m.Name == "Braverio.Seo.Manager.Package");
            Assert.Equal(new[] { "Braverio.SeoManager", "Braverio.SeoManager.Commerce" }, module.Assemblies.ToArray());
        }
    }
}
