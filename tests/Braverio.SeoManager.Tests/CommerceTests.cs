using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Braverio.SeoManager.Commerce;
using Braverio.SeoManager.Commerce.Logic.Common;
using Braverio.SeoManager.Commerce.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using Braverio.SeoManager.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using EPiServer;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>
    /// The example site with the Commerce part registered as Commerce.Initialization.IoC.Configure
    /// registers it after its licence check (no licence is made), on the shared site's database; a
    /// class fixture in the "Site" collection, so it lives while its class's tests run and no
    /// others. The CMS's ServiceLocator and LogManager are process-wide and a starting host takes
    /// them: on disposal the locator goes back to the shared site, and the shared site's logger
    /// factory is lent to this host so that the one LogManager keeps is not disposed with it.
    /// </summary>
    public class CommerceSite : IDisposable
    {
        private readonly SiteFactory _site;
        private readonly WebApplicationFactory<Program> _factory;

        public CommerceSite(SiteFactory site)
        {
            _site = site;
            // This starts the shared site first, so its ServiceLocator and logger factory exist
            // before this host takes them over.
            site.Client();
            var logging = site.Services.GetRequiredService<ILoggerFactory>();
            _factory = site.WithWebHostBuilder(b => b.ConfigureServices(s =>
            {
                s.AddSingleton(logging);
                s.AddTransient<IUrlTabViewHandler, CatalogContentUrlTabViewHandler>();
                s.AddTransient<IPageProvider, CommercePageProvider>();
                s.AddTransient<ITabNavigationViewHandler, CommerceTabNavigationViewHandler>();
                s.AddTransient<ISiteTreeViewHandler, CommerceSiteTreeViewHandler>();
                s.AddTransient<ITreeNodesHandler, CommerceTreeNodesHandler>();
                s.AddTransient<IEventHandler, CommerceEventHandler>();
                s.AddTransient<ISitemapProvider, CommerceSitemapProvider>();
                // Insert(0) puts the Commerce 301 rule ahead of every other last-route rule
                // registered so far, so it answers before the core 301 rule. The simple address
                // rule below is added at the end instead.
                s.Insert(0, ServiceDescriptor.KeyedTransient<IRoutingRule, HandleCommerceCustom301UrlRule>(RoutingConstants.LastRouteRules));
                s.AddKeyedTransient<IRoutingRule, HandleCommerceSimpleAddressRule>(RoutingConstants.LastRouteRules);
            }));
            // Building the host here switches the process-wide locator to it when the fixture is
            // created, not in the middle of the first test.
            Client();
        }

        public IServiceProvider Services => _factory.Services;

        public HttpClient Client(string user = null)
        {
            // Redirects are not followed, so that 301 and 302 answers can be checked as they are.
            var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            if (user != null)
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + user)));
            return client;
        }

        public void Dispose()
        {
            _factory.Dispose();
            // After this host is gone, the shared site's tests need the locator back on their own
            // provider.
            ServiceLocator.SetServiceProvider(_site.Services);
        }
    }

    /// <summary>
    /// The Commerce part begins behind the licence check: its services are registered as the
    /// gated registration does, and the handlers are chosen by the running site as the core ones.
    /// </summary>
    [Collection("Site")]
    public class CommerceTests : IClassFixture<CommerceSite>
    {
        private const string Module = "/EPiServer/Braverio.Seo.Manager.Package/";
        /// <summary>
        /// An id and a provider name joined by two underscores, the form the screens take for
        /// content that is not a CMS page.
        /// </summary>
        private const string Shirt = "1000001__CatalogContent";
        private readonly CommerceSite _commerce;
        public CommerceTests(CommerceSite commerce) { _commerce = commerce; }

        private T Get<T>() => _commerce.Services.GetRequiredService<T>();

        [Fact]
        public async Task Url_tab_of_an_entry_lists_its_urls_and_adds_a_simple_address()
        {
            var client = _commerce.Client("admin");
            var html = await client.GetStringAsync(Module + "UrlTab?id=" + Shirt);
            Assert.Contains("<td>/en/catalog/clothes/shirt/</td>", html);
            Assert.Contains("<td>/sv/catalog/klader/skjorta/</td>", html);
            Assert.Contains("<td>/shirt.aspx</td>", html);

            var response = await client.PostAsync(Module + "UrlTab/btnSaveUrlClick?id=" + Shirt, new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "txtRequestUrl", "cm-tab-shirt" }, { "SelectedLanguage", "en" }
            }));
            Assert.Contains("<td>/cm-tab-shirt</td>", await response.Content.ReadAsStringAsync());
            var row = Assert.Single(Get<IUrlProvider>().GetUrlData(new SearchUrlRequest { RequestUrl = "/cm-tab-shirt" }));
            // The simple address is stored as a 200 under the entry's id and the CatalogContent
            // provider, not as a redirect.
            Assert.Equal(("1000001", "CatalogContent", 200), (row.NodeId, row.PageProvider, row.HttpStatus));
        }

        [Fact]
        public async Task Screens_with_pn_CatalogContent_show_the_catalogue()
        {
            var client = _commerce.Client("admin");
            var start = await client.GetStringAsync(Module + "Start?pn=CatalogContent");
            Assert.Contains("<li class='selected'><a href=\"?pn=CatalogContent\">Commerce</a></li>", start);
            Assert.Contains("Catalogue tree", start);

            var tree = await client.GetStringAsync(Module + "NodesH?pn=CatalogContent&pId=%23&lang=en");
            Assert.Contains("Catalog<ul><li title='/en/catalog/clothes/' id=2000001 class='jstree-closed'>Clothes</li></ul>", tree);
        }

        [Fact]
        public void Moving_an_entry_stores_a_301_for_its_old_url_which_redirects_to_the_new_one()
        {
            var trousers = new ContentReference(1000002, "CatalogContent");
            var events = Get<IContentEvents>();
            // PageEventsModule.Instance_MovingContent after its check.
            EventHandler<ContentEventArgs> moving = (s, e) =>
            {
                // Only content from a provider is handled, and a move to the waste basket is left
                // out.
                if (e.ContentLink.ProviderName != null && e.TargetLink != ContentReference.WasteBasket
                    && ServiceLocator.Current.TryGetExistingInstance(out IEventHandler handler))
                    handler.MoveObject(e.ContentLink);
            };
            // The handler is attached only around this move and detached in finally, so moves made
            // by other tests store no rows.
            events.MovingContent += moving;
            try { Get<IContentRepository>().Move(trousers, new ContentReference(3000001, "CatalogContent")); }
            finally { events.MovingContent -= moving; }

            var stored = Get<IUrlProvider>().GetUrlData(new SearchUrlRequest { NodeId = "1000002", PageProvider = "CatalogContent", SpecifyPageProvider = true })
                .Select(u => (u.RequestUrl, u.Language, u.HttpStatus)).OrderBy(u => u.Language).ToList();
            // Every language's old address is kept as a 301, en and sv each.
            Assert.Equal(new[] { ("/en/catalog/clothes/trousers/", "en", 301), ("/sv/catalog/klader/byxor/", "sv", 301) }, stored);

            var context = Request("/en/catalog/clothes/trousers/");
            Handle(context, LastRoute(context));
            Assert.Equal(301, context.Response.StatusCode);
            // The stored 301 sends the old address to the address the entry has after the move.
            Assert.Equal("/en/catalog/trousers/", context.Response.Headers.Location.ToString());
        }

        [Fact]
        public void Publishing_an_entrys_new_segment_stores_301s_for_its_old_addresses_and_rewrites_only_its_languages_rows()
        {
            var urls = Get<IUrlProvider>();
            // These are two stored redirects, one per language, that point at the entry's
            // addresses before publishing.
            foreach (var (url, language, target) in new[] { ("/cm-publish-shirt", "en", "/en/catalog/clothes/shirt/"), ("/cm-publish-skjorta", "sv", "/sv/catalog/klader/skjorta/") })
                urls.SaveUrlData(new UrlData
                {
                    RequestUrl = url, RedirectUrl = target, HttpStatus = 301, NodeId = "1000001", PageProvider = "CatalogContent",
                    Language = language, SiteId = "Example", CreatedAt = DateTime.Now, ModifiedAt = DateTime.Now
                });
            var repository = Get<IContentRepository>();
            // Content read from the repository is read-only, so a writable clone is changed and
            // saved.
            var shirt = (CatalogContentBase)repository.Get<CatalogContentBase>(new ContentReference(1000001, "CatalogContent"), new LanguageSelector("en")).CreateWritableClone();
            var events = Get<IContentEvents>();
            // PageEventsModule.Instance_PublishingContent after its check.
            EventHandler<ContentEventArgs> publishing = (s, e) =>
            {
                // PageData is left out, so only catalogue content reaches the Commerce handler.
                if (!(e.Content is PageData) && e.ContentLink.ProviderName != null && ServiceLocator.Current.TryGetExistingInstance(out IEventHandler handler))
                    handler.PublishObject(e.ContentLink, e.Content);
            };
            events.PublishingContent += publishing;
            try
            {
                shirt.RouteSegment = "shirt-new";
                repository.Save(shirt, SaveAction.Publish);
            }
            finally
            {
                // The handler is detached before the segment is set back, so the restoring publish
                // stores nothing and the assertions below see only the first publish.
                events.PublishingContent -= publishing;
                shirt.RouteSegment = "shirt";
                repository.Save(shirt, SaveAction.Publish);
            }

            var stored = Get<IUrlRepository>().GetUrlDatas(new SearchUrlRequest { NodeId = "1000001", PageProvider = "CatalogContent", SpecifyPageProvider = true }).ToList();
            // Of the /en/catalog/ rows only the old address of the entry is stored, as the 301 for
            // its previous segment.
            Assert.Equal(new[] { "/en/catalog/clothes/shirt/" }, stored.Where(u => u.RequestUrl.StartsWith("/en/catalog/")).Select(u => u.RequestUrl));
            // Only the en redirect is rewritten to the new address, because only the en branch was
            // published; the sv row keeps its target.
            Assert.Equal(new[] { ("/cm-publish-shirt", "/en/catalog/clothes/shirt-new/"), ("/cm-publish-skjorta", "/sv/catalog/klader/skjorta/") },
                stored.Where(u => u.RequestUrl.StartsWith("/cm-publish-")).Select(u => (u.RequestUrl, u.RedirectUrl)).OrderBy(u => u.RequestUrl));
        }

        [Fact]
        public void Archiving_an_entry_with_no_seo_uri_in_one_language_stores_410s_for_its_addresses()
        {
            var link = new ContentReference(1000002, "CatalogContent");
            var repository = Get<IContentRepository>();
            var urls = Get<IUrlRepository>();
            var search = new SearchUrlRequest { NodeId = "1000002", PageProvider = "CatalogContent", SpecifyPageProvider = true };
            // These are the rows before archiving, kept to be written back afterwards.
            var before = urls.GetUrlDatas(search).Select(u => new UrlData(u)).ToList();
            var trousers = (EntryContentBase)repository.Get<CatalogContentBase>(link, new LanguageSelector("en")).CreateWritableClone();
            // With SeoUri cleared in en, only the sv branch keeps an SEO address, /byxor.aspx, and
            // that address must still get its 410.
            trousers.SeoUri = null;
            repository.Save(trousers, SaveAction.Publish);
            try
            {
                // PageEventsModule.InstanceDeletingContent after its check.
                Get<IEventHandler>().ArchivePage(link);
                var stored = urls.GetUrlDatas(search).Where(u => u.HttpStatus == 410).Select(u => u.RequestUrl).ToList();
                Assert.Contains(stored, u => u.EndsWith("/trousers/"));
                Assert.Contains(stored, u => u.EndsWith("/byxor/"));
                Assert.Contains("/byxor.aspx", stored);
            }
            finally
            {
                trousers.SeoUri = "trousers.aspx";
                repository.Save(trousers, SaveAction.Publish);
                // Rows the archive added are deleted by ObjectId and the earlier rows are written
                // back, so the 410s do not reach other tests.
                foreach (var row in urls.GetUrlDatas(search).ToList().Where(u => !before.Any(b => b.ObjectId == u.ObjectId)))
                    urls.DeleteUrl(row.ObjectId);
                foreach (var row in before) urls.UpdateUrl(row);
            }
        }

        [Fact]
        public void Stored_catalogue_301_redirects_to_its_stored_target()
        {
            // As CommerceEventHandler stores an entry's address under another node: with its target.
            // The core 301 rule would send it to the entry's own address instead.
            Get<IUrlProvider>().SaveUrlData(new UrlData
            {
                RequestUrl = "/cm-old-shirt", RedirectUrl = "/en/catalog/sale/shirt/", HttpStatus = 301, NodeId = "1000001",
                PageProvider = "CatalogContent", Language = "en", SiteId = "Example", CreatedAt = DateTime.Now, ModifiedAt = DateTime.Now
            });

            var context = Request("/cm-old-shirt");
            Handle(context, LastRoute(context));

            Assert.Equal(301, context.Response.StatusCode);
            Assert.Equal("/en/catalog/sale/shirt/", context.Response.Headers.Location.ToString());
        }

        [Fact]
        public async Task Sitemap_lists_the_catalogue_entries()
        {
            var xml = await _commerce.Client().GetStringAsync("/BraverioSeoManagerSitemap");
            // The sitemap is read without signing in; it must list catalogue entries in both
            // languages next to CMS pages.
            Assert.Contains("<loc>http://localhost/en/catalog/clothes/shirt/</loc>", xml);
            Assert.Contains("<loc>http://localhost/sv/catalog/klader/skjorta/</loc>", xml);
            Assert.Contains("<loc>http://localhost/en/about-us/</loc>", xml);
        }

        private HttpContext Request(string path)
        {
            var context = new DefaultHttpContext { RequestServices = _commerce.Services };
            context.Request.Scheme = "http";
            context.Request.Host = new HostString("localhost");
            context.Request.Path = path;
            // Services that read the current request through the accessor see this context.
            Get<IHttpContextAccessor>().HttpContext = context;
            return context;
        }

        private UrlRecommendedResponse LastRoute(HttpContext context) =>
            Get<IRoutingService>().GetActionsForLastRoute(new UrlRequest
            {
                BaseUrl = "http://localhost", Url = new UrlBuilder("http://localhost" + context.Request.Path), Site = SiteDefinition.Current
            });

        private static void Handle(HttpContext context, UrlRecommendedResponse recommendation)
        {
            var routeData = new RouteData();
            // The route handler reads its recommendation from this data token, as the routing
            // would leave it.
            routeData.DataTokens[RoutingConstants.SEOManagerRecommendedAction] = recommendation;
            context.Features.Set<IRoutingFeature>(new RoutingFeature { RouteData = routeData });
            SeoToolboxRouteHandler.HandleRequest(context);
        }
    }

    /// <summary>The example site as it starts, unlicensed: the Commerce registration is gated.</summary>
    [Collection("Site")]
    public class CommerceUnlicensedTests
    {
        private readonly SiteFactory _site;
        public CommerceUnlicensedTests(SiteFactory site) { _site = site; }

        [Fact]
        public async Task Header_shows_no_commerce_provider()
        {
            // Without a licence the Commerce tab and the provider menu stay hidden, even when
            // pn=CatalogContent is asked for.
            var html = await _site.Client("admin").GetStringAsync("/EPiServer/Braverio.Seo.Manager.Package/Start?pn=CatalogContent");
            Assert.Contains("<header", html);
            Assert.DoesNotContain("<div id=\"piMenu\">", html);
            Assert.DoesNotContain(">Commerce</a>", html);
        }

        [Fact]
        public async Task Url_tab_of_catalogue_content_falls_back_to_the_default_handler()
        {
            var html = await _site.Client("seo").GetStringAsync("/EPiServer/Braverio.Seo.Manager.Package/UrlTab?id=1000001__CatalogContent");
            // No Commerce URL tab handler is registered, so catalogue content gets the default
            // handler, which shows the licence message.
            Assert.Contains("licenseMessage", html);
        }
    }
}
