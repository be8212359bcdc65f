using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using Braverio.SeoManager.Logic.Data;
using EPiServer;
using EPiServer.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Diagnostics;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>
    /// Request handling begins behind the licence check: the routing service gives the
    /// recommendation, SeoToolboxRouteHandler acts on it as SeoToolboxRoute hands it over.
    /// </summary>
    [Collection("Site")]
    public class RoutingTests
    {
        private readonly SiteFactory _site;
        /// <summary>
        /// Creating a client starts the in-process site, so its services and seeded data exist
        /// before any test uses them.
        /// </summary>
        public RoutingTests(SiteFactory site) { _site = site; _site.Client(); }

        private IRoutingService Routing => _site.Services.GetRequiredService<IRoutingService>();

        /// <summary>
        /// Rows are saved for site "Example" and language "en", so the routing service's lookups
        /// for the example site find them.
        /// </summary>
        private void Store(string requestUrl, int status, string redirectUrl = null, string nodeId = null)
        {
            _site.Services.GetRequiredService<IUrlProvider>().SaveUrlData(new UrlData
            {
                RequestUrl = requestUrl, HttpStatus = status, RedirectUrl = redirectUrl, NodeId = nodeId,
                Language = "en", SiteId = "Example", CustomSetting = true, CreatedAt = DateTime.Now, ModifiedAt = DateTime.Now
            });
        }

        /// <summary>A request of the example site, made the current one.</summary>
        private HttpContext Request(string path)
        {
            // The handler and the routing service resolve their services from the site's container
            // through RequestServices.
            var context = new DefaultHttpContext { RequestServices = _site.Services };
            context.Request.Scheme = "http";
            context.Request.Host = new HostString("localhost");
            context.Request.Path = path;
            // Made the current request so code that reads it through the accessor sees this one.
            _site.Services.GetRequiredService<IHttpContextAccessor>().HttpContext = context;
            return context;
        }

        /// <summary>The recommendation for a request nothing answered, asked as SeoToolboxRoute asks it.</summary>
        private UrlRecommendedResponse LastRoute(HttpContext context)
        {
            // The scheme is written out to match the "http" set on the request above.
            var baseUrl = "http://" + context.Request.Host.Value;
            return Routing.GetActionsForLastRoute(new UrlRequest
            {
                BaseUrl = baseUrl, Url = new UrlBuilder(baseUrl + context.Request.Path), Site = SiteDefinition.Current
            });
        }

        /// <summary>Puts the recommendation where SeoToolboxRoute puts it and lets the handler act.</summary>
        private static void Handle(HttpContext context, UrlRecommendedResponse recommendation)
        {
            // The handler finds the recommendation only in the route data tokens under
            // SEOManagerRecommendedAction, reached through IRoutingFeature; without the feature it
            // has nothing to act on.
            var routeData = new RouteData();
            routeData.DataTokens[RoutingConstants.SEOManagerRecommendedAction] = recommendation;
            context.Features.Set<IRoutingFeature>(new RoutingFeature { RouteData = routeData });
            SeoToolboxRouteHandler.HandleRequest(context);
        }

        /// <summary>The site's pipeline on a request that the handler has acted on first, as the middleware's second pass.</summary>
        private Task<HttpContext> Render(string path, UrlRecommendedResponse recommendation) =>
            _site.Server.SendAsync(c => { c.Request.Path = path; Handle(c, recommendation); });

        /// <summary>The settings screen's "use the CMS's default URL format" (on as seeded).</summary>
        private static void DefaultUrlFormat(bool on)
        {
            // These settings are stored and shared by every test in the collection, so callers
            // switch the format back on in a finally block.
            var settings = GlobalSettings.GlobalSettingsFromDds;
            settings.UseEPiServerDefaultUrlFormat = on;
            GlobalSettings.Save(settings);
        }

        private static string Body(HttpContext context) => new StreamReader(context.Response.Body).ReadToEnd();

        [Fact]
        public async Task Stored_301_and_302_redirect_with_their_location_and_no_cache()
        {
            Store("/rt-old-301", 301, "/en/about-us/");
            Store("/rt-old-302", 302, "/en/products/");

            var permanent = Request("/rt-old-301");
            Handle(permanent, LastRoute(permanent));
            var temporary = Request("/rt-old-302");
            Handle(temporary, LastRoute(temporary));

            Assert.Equal(301, permanent.Response.StatusCode);
            Assert.Equal("/en/about-us/", permanent.Response.Headers.Location.ToString());
            // Redirects must not be cached, or a later change to the stored row would not reach
            // clients.
            Assert.Equal("no-cache", permanent.Response.Headers.CacheControl.ToString());
            Assert.Equal(302, temporary.Response.StatusCode);
            Assert.Equal("/en/products/", temporary.Response.Headers.Location.ToString());
        }

        [Fact]
        public async Task Stored_gone_url_answers_410_with_the_gone_page()
        {
            Store("/rt-gone-page", 410);

            // The recommendation is asked on a context of its own made current, then acted on in
            // the pipeline's request.
            var context = await Render("/rt-gone-page", LastRoute(Request("/rt-gone-page")));

            Assert.Equal(410, context.Response.StatusCode);
            Assert.Contains("<h1>Page gone</h1>", Body(context));
        }

        [Fact]
        public async Task Settings_regex_rule_redirects_to_the_substituted_url()
        {
            // A settings regex rule is stored with status 1301 and answered as 301, with $1 taken
            // from the match: "/rt-regex-42" goes to "/rt-regex-target/42".
            Store(@"^/rt-regex-(\d+)$", 1301, "/rt-regex-target/$1");
            // The settings regexes are cached per site; without clearing the cache the new rule
            // may not be seen.
            _site.Services.GetRequiredService<IUrlProvider>().ClearSettingsRegexesCache("Example");

            var context = Request("/rt-regex-42");
            Handle(context, LastRoute(context));

            Assert.Equal(301, context.Response.StatusCode);
            Assert.Equal("/rt-regex-target/42", context.Response.Headers.Location.ToString());
        }

        [Fact]
        public async Task Simple_address_serves_the_page_with_its_canonical_link_in_head()
        {
            Store("/rt-simple-widget", 200, null, "9");

            var context = await Render("/rt-simple-widget", LastRoute(Request("/rt-simple-widget")));

            var body = Body(context);
            Assert.Equal(200, context.Response.StatusCode);
            Assert.Contains("<h1>Widget</h1>", body);
            // InRange from 0 also fails when the link is missing (IndexOf gives -1), and it holds
            // only if the link comes before </head>.
            var canonical = body.IndexOf("<link rel=\"canonical\" href=\"http://localhost/en/products/widget/\" />", StringComparison.Ordinal);
            Assert.InRange(canonical, 0, body.IndexOf("</head>", StringComparison.Ordinal));
        }

        /// <summary>
        /// Requests a page through the site while RoutedContent stores the recommendation as
        /// UrlRewriteEventModule.RoutedContent does behind its licence check.
        /// </summary>
        private async Task<HttpResponseMessage> GetRouted(string url)
        {
            // Stores a recommendation only when an action is needed, as the event module does.
            EventHandler<EPiServer.Web.Routing.RoutingEventArgs> routed = (_, e) =>
            {
                var recommendation = Routing.GetActionsForRoutedEvent(new UrlRequest
                {
                    BaseUrl = e.RoutingSegmentContext.RequestUrl.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped),
                    Url = new UrlBuilder(e.RoutingSegmentContext.RequestUrl.PathAndQuery), Site = SiteDefinition.Current, ContentLink = e.RoutingSegmentContext.RoutedContentLink
                });
                if (recommendation.ActionIsNeeded)
                    e.RoutingSegmentContext.SetCustomRouteData(RoutingConstants.SEOManagerRecommendedAction, recommendation);
            };
            var events = _site.Services.GetRequiredService<EPiServer.Web.Routing.IContentRouteEvents>();
            // Subscribed for this one request only and removed in finally, so other tests see the
            // site without the handler.
            events.RoutedContent += routed;
            try { return await _site.Client().GetAsync(url); }
            finally { events.RoutedContent -= routed; }
        }

        [Fact]
        public async Task Routed_page_in_the_hosts_default_language_redirects_without_the_language_segment()
        {
            // Turned off for both requests; the seeded "on" is restored even if a request throws.
            DefaultUrlFormat(false);
            HttpResponseMessage response, miscased;
            try
            {
                response = await GetRouted("http://www.example.com/en/about-us/");
                // Through the client's localhost base the segment stays, but the path is
                // lower-cased and loses its trailing slash: "/en/About-Us/" goes to
                // "/en/about-us".
                miscased = await GetRouted("/en/About-Us/");
            }
            finally { DefaultUrlFormat(true); }

            Assert.Equal(HttpStatusCode.MovedPermanently, response.StatusCode);
            Assert.Equal("/about-us", response.Headers.Location.ToString());
            Assert.Equal("no-cache", response.Headers.CacheControl.ToString());
            Assert.Equal(HttpStatusCode.MovedPermanently, miscased.StatusCode);
            Assert.Equal("/en/about-us", miscased.Headers.Location.ToString());
        }

        [Fact]
        public async Task Routed_swedish_page_has_absolute_hreflang_links_and_its_own_canonical_in_head()
        {
            // Fetched before the key is set and without the routed handler, to show the page then
            // carries no link elements.
            var unlicensed = await _site.Client().GetStringAsync("/sv/om-oss/");
            var configuration = _site.Services.GetRequiredService<IConfiguration>();
            // Set only around the routed request and cleared in finally, so other tests run
            // without it.
            configuration["SEOAlwCan"] = "1";
            string body;
            try { body = await (await GetRouted("/sv/om-oss/")).Content.ReadAsStringAsync(); }
            finally { configuration["SEOAlwCan"] = null; }

            Assert.DoesNotContain("<link", unlicensed);
            var head = body.Substring(0, body.IndexOf("</head>", StringComparison.Ordinal));
            Assert.Contains("<link rel=\"canonical\" href=\"http://localhost/sv/om-oss/\" />", head);
            Assert.Contains("<link rel=\"alternate\" hreflang=\"en\" href=\"http://localhost/en/about-us/\" />", head);
            Assert.Contains("<link rel=\"alternate\" hreflang=\"sv\" href=\"http://localhost/sv/om-oss/\" />", head);
        }

        [Fact]
        public async Task Routed_fetch_data_page_whose_source_page_is_deleted_is_served()
        {
            var repository = _site.Services.GetRequiredService<EPiServer.IContentRepository>();
            var english = System.Globalization.CultureInfo.GetCultureInfo("en");
            var source = repository.GetDefault<EPiServer.Core.PageData>(EPiServer.Core.ContentReference.StartPage, english);
            source.Name = "Rt fetch source";
            repository.Save(source, EPiServer.Core.SaveAction.Publish);
            var page = repository.GetDefault<EPiServer.Core.PageData>(EPiServer.Core.ContentReference.StartPage, english);
            page.Name = "Rt fetch page";
            page.LinkType = EPiServer.Core.PageShortcutType.FetchData;
            page.ShortcutLink = new EPiServer.Core.PageReference(source.ContentLink);
            repository.Save(page, EPiServer.Core.SaveAction.Publish);
            // The source is deleted before the page is requested, so the fetch-data link points to
            // content that no longer exists; the page must still answer 200.
            repository.Delete(source.ContentLink, true);
            try
            {
                var response = await GetRouted(EPiServer.Web.Routing.UrlResolver.Current.GetUrl(page.ContentLink));

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
            finally { repository.Delete(page.ContentLink, true); }
        }

        /// <summary>Notes the query string of the request a view renders for.</summary>
        private sealed class RenderedQuery : IObserver<KeyValuePair<string, object>>
        {
            public string Value;
            /// <summary>
            /// Keeps the query string of the last view rendered; other diagnostic events are
            /// ignored.
            /// </summary>
            public void OnNext(KeyValuePair<string, object> e) { if (e.Value is BeforeViewEventData view) Value = view.ViewContext.HttpContext.Request.QueryString.Value; }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        [Fact]
        public async Task Routed_page_with_hreflang_links_renders_with_the_requests_query_string()
        {
            var rendered = new RenderedQuery();
            string body;
            // The subscription is disposed after the request, so later tests' views are not
            // observed.
            using (_site.Services.GetRequiredService<DiagnosticListener>().Subscribe(rendered))
                body = await (await GetRouted("/en/about-us/?q=shoes&page=2")).Content.ReadAsStringAsync();

            Assert.Contains("<link rel=\"alternate\" hreflang=\"sv\"", body);
            Assert.Equal("?q=shoes&page=2", rendered.Value);
        }

        [Fact]
        public async Task Outgoing_link_is_rewritten_to_the_default_url_format()
        {
            // Gives the routing service a current request on the example site before it is asked.
            Request("/");
            DefaultUrlFormat(false);
            UrlRecommendedResponse recommendation;
            try { recommendation = Routing.GetActionsForVirtualPathCreated(new UrlRequest { Url = new UrlBuilder("en/About-Us/") }); }
            finally { DefaultUrlFormat(true); }

            Assert.True(recommendation.ActionIsNeeded);
            // "en/About-Us/" becomes "en/about-us": lower-cased and without the trailing slash.
            Assert.Equal("en/about-us", recommendation.Target.Url.Path);
        }

        [Fact]
        public async Task Unlicensed_site_still_answers_404_for_a_stored_301_url()
        {
            Store("/rt-unlicensed-301", 301, "/en/about-us/");

            // Without the routed event handler the stored 301 is not acted on, and the request
            // falls through to 404.
            var response = await _site.Client().GetAsync("/rt-unlicensed-301");

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
