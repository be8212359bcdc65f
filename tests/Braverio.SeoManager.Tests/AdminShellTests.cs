using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using EPiServer.Security;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>
    /// The "Site" collection shares one SiteFactory, and its test classes never run in parallel, so
    /// the process-wide settings and service locator changed below are seen by one test at a time.
    /// </summary>
    [Collection("Site")]
    public class AdminShellTests
    {
        private const string Start = "/EPiServer/Braverio.Seo.Manager.Package/Start";
        private readonly SiteFactory _site;
        public AdminShellTests(SiteFactory site) { _site = site; }

        [Fact]
        public async Task Start_renders_header_tabs_and_the_start_screen_in_English()
        {
            var client = _site.Client("admin");
            var response = await client.GetAsync(Start);
            var html = await response.Content.ReadAsStringAsync();
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains(Constants.UnlicensedVersion, html);
            Assert.Contains("<li  class=\"selected\"><a href='/EPiServer/Braverio.Seo.Manager.Package/Start' title='Start: activate the SEO Toolbox'>Start</a></li>", html);
            Assert.Contains(">Site tree</a>", html);
            Assert.Contains("The SEO Toolbox is not active.", html);
            Assert.Contains("Number of stored URLs: ", html);
            Assert.Contains("return confirm(&#x27;Are you sure you want to delete all stored URLs?&#x27;);", html);
            Assert.Contains("<script src=\"/lib/jquery/jquery.min.js\"></script>", html);
            Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/lib/jquery/jquery.min.js")).StatusCode);
        }

        [Fact]
        public async Task Activating_makes_the_add_on_active_and_the_screen_says_so()
        {
            var client = _site.Client("admin");
            try
            {
                var response = await client.PostAsync(Start + "/ActivateSeoManager", null);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.True(GlobalSettings.SeoManagerIsActive);
                var html = await response.Content.ReadAsStringAsync();
                Assert.Contains("The SEO Toolbox is active.", html);
                Assert.DoesNotContain("pnlUrlsNotGenerated", html);
            }
            finally
            {
                // The same action switches the add-on on and off, so posting it again turns it off
                // for the other tests in the collection.
                if (GlobalSettings.SeoManagerIsActive) await client.PostAsync(Start + "/ActivateSeoManager", null);
            }
            Assert.False(GlobalSettings.SeoManagerIsActive);
        }

        [Fact]
        public async Task Without_sign_in_the_screen_answers_401_and_for_the_editor_403()
        {
            var anonymous = await _site.Client().GetAsync(Start);
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            // The anonymous answer must carry one challenge, and it must be for Basic, the scheme
            // the test clients sign in with.
            Assert.Equal("Basic", anonymous.Headers.WwwAuthenticate.Single().Scheme);
            Assert.Equal(HttpStatusCode.Forbidden, (await _site.Client("editor").GetAsync(Start)).StatusCode);
        }

        [Fact]
        public void Menu_item_shows_for_the_SEO_role_only()
        {
            // The client is not used; creating it starts the shared site before MenuProvider is
            // built.
            _site.Client();
            var seo = Assert.Single(new MenuProvider(new Principal("SEOGroup")).GetMenuItems());
            Assert.Equal(Start, seo.Url);
            Assert.True(seo.IsAvailable(null));
            Assert.False(new MenuProvider(new Principal("WebEditors")).GetMenuItems().Single().IsAvailable(null));

            // Changing the accessor's principal after GetMenuItems must change the answer, so
            // IsAvailable has to read the role when it is called.
            var user = new Principal("WebEditors");
            var item = new MenuProvider(user).GetMenuItems().Single();
            user.Value = new Principal("SEOGroup").Value;
            Assert.True(item.IsAvailable(null));
        }

        [Fact]
        public async Task Gone_list_language_change_keeps_a_query_string_with_a_quote_inside_its_script_string()
        {
            var html = await _site.Client("admin").GetStringAsync("/EPiServer/Braverio.Seo.Manager.Package/GoneUrls?pg=1&name=o'neil");
            // The attribute value is HTML-encoded, so it is decoded before the script inside it is
            // matched.
            var onchange = WebUtility.HtmlDecode(Regex.Match(html, "onchange=\"([^\"]*GoneUrls/ddLanguages_SelectedIndexChanged2[^\"]*)\"").Groups[1].Value);
            var action = Regex.Match(onchange, "^form\\.action='(.*)';form\\.submit\\(\\);$");
            Assert.True(action.Success, onchange);
            // A raw quote would end the single-quoted script string early; once unescaped, the
            // action must still give back the query exactly as requested.
            Assert.DoesNotContain("'", action.Groups[1].Value);
            Assert.Equal("/EPiServer/Braverio.Seo.Manager.Package/GoneUrls/ddLanguages_SelectedIndexChanged2?pg=1&name=o'neil", Regex.Unescape(action.Groups[1].Value));
        }

        /// <summary>
        /// A ClaimsIdentity given an authentication type counts as authenticated, so this principal
        /// stands for a signed-in user who has the one role.
        /// </summary>
        private class Principal : IPrincipalAccessor
        {
            public Principal(string role) =>
                this.Value = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Role, role) }, "Basic"));
            public ClaimsPrincipal Value { get; set; }
            IPrincipal IPrincipalAccessor.Principal => Value;
        }
    }
}
