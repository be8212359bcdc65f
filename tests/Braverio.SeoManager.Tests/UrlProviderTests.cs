using System.Linq;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using EPiServer;
using EPiServer.Core;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    [Collection("Site")]
    public class UrlProviderTests
    {
        private const string Site = "Example";
        private readonly IUrlProvider _urls;
        private readonly SiteFactory _site;

        public UrlProviderTests(SiteFactory site)
        {
            // Client() starts the site, so the stores and pages exist before any test uses them.
            site.Client();
            _site = site;
            _urls = site.Services.GetRequiredService<IUrlProvider>();
        }

        private void Save(string requestUrl, int status, string redirectUrl)
        {
            _urls.SaveUrlData(new UrlData { RequestUrl = requestUrl, RedirectUrl = redirectUrl, HttpStatus = status, CustomSetting = true, SiteId = Site, Language = "en" });
        }

        [Fact]
        public void A_pages_master_url_in_each_language()
        {
            var aboutUs = new ContentReference(6);
            // Page 6 has a master URL in each language, and each language gets its own.
            Assert.Equal("/en/about-us/", _urls.GetMasterUrlData(aboutUs, "en", new UrlDataLoadOptions(), null).RequestUrl);
            Assert.Equal("/sv/om-oss/", _urls.GetMasterUrlData(aboutUs, "sv", new UrlDataLoadOptions(), null).RequestUrl);
        }

        [Fact]
        public void A_custom_301_is_found_with_and_without_trailing_slash_and_url_encoded()
        {
            Save("/provider-old page/", 301, "/en/products/");

            // The lookup must find the row stored with a trailing slash whether the request has
            // the slash or not, and also when the space is encoded as %20.
            Assert.Equal("/en/products/", _urls.GetAnyRequestUrlData("/provider-old page/", "", Site, null).RedirectUrl);
            Assert.Equal("/en/products/", _urls.GetAnyRequestUrlData("/provider-old page", "", Site, null).RedirectUrl);
            Assert.Equal("/en/products/", _urls.GetAnyRequestUrlData("/provider-old%20page/", "", Site, null).RedirectUrl);
            Assert.Null(_urls.GetAnyRequestUrlData("/provider-other-page/", "", Site, null));
        }

        [Fact]
        public void A_request_matching_several_rows_one_without_a_language_finds_a_row()
        {
            var repository = _site.Services.GetRequiredService<IUrlRepository>();
            // The repository stores this row without a language, next to a row that differs only
            // by the trailing slash. Lookup must still return one of them.
            repository.UpdateUrl(new UrlData { RequestUrl = "/provider-no-language", RedirectUrl = "/en/products/", HttpStatus = 301, CustomSetting = true, SiteId = Site });
            Save("/provider-no-language/", 301, "/en/about-us/");

            Assert.NotNull(_urls.GetAnyRequestUrlData("/provider-no-language", "", Site, null));
        }

        [Fact]
        public void A_custom_301_to_a_page_deleted_for_good_is_gone()
        {
            var repository = _site.Services.GetRequiredService<IContentRepository>();
            var page = repository.GetDefault<PageData>(ContentReference.StartPage, System.Globalization.CultureInfo.GetCultureInfo("en"));
            page.Name = "Provider removed page";
            repository.Save(page, SaveAction.Publish);
            _urls.SaveUrlData(new UrlData { RequestUrl = "/provider-removed-page", HttpStatus = 301, NodeId = page.ContentLink.ID.ToString(), CustomSetting = true, SiteId = Site, Language = "en" });
            // Delete with true removes the page for good, so the redirect pointing at its node
            // must resolve as 410.
            repository.Delete(page.ContentLink, true);

            var gone = _urls.GetCustom301(new UrlBuilder("/provider-removed-page"), Site, null);

            Assert.Equal(410, gone.HttpStatus);
        }

        [Fact]
        public void Regex_redirects_and_settings_rules_substitute_the_groups()
        {
            Save("^/provider-regex/(.*)", 301, "/en/$1");
            Save("/provider-rule/(\\w+)", 1301, "/sv/$1/");
            // Both caches are cleared so rows saved just now are matched.
            _urls.ClearCacheForUrlProvider();
            _urls.ClearCacheForSettingsURLRegexes();

            Assert.Equal("^/provider-regex/(.*)", _urls.GetMatchingRegExRedirect(new UrlBuilder("/provider-regex/x"), Site).RequestUrl);
            var rule = _urls.GetMatchingRegExRule(new UrlBuilder("/provider-rule/om"), Site);
            // The captured "om" replaces $1 in the target.
            Assert.Equal("/sv/om/", rule.RedirectUrl);
            Assert.Null(_urls.GetMatchingRegExRule(new UrlBuilder("/provider-no-rule/om"), Site));
        }

        [Fact]
        public void Url_segments_lose_invalid_characters()
        {
            var formatter = _site.Services.GetRequiredService<IUrlFormatter>();
            // For example, "A b..C~" gives "a-b-c": lower case, the space and the run of dots each
            // become one hyphen, and the tilde is dropped.
            Assert.Equal("a-b-c", formatter.BeautifyUrlSegment("A b..C~"));
        }

        [Fact]
        public void Status_counts_count_the_stored_urls_per_status()
        {
            // One 410 row is saved first so a 410 entry surely exists for Single.
            Save("/provider-count-410", 410, null);
            var before = _urls.GetHttpStatusCount().Single(c => c.HttpStatus == 410).Count;
            Save("/provider-count-410b", 410, null);
            Assert.Equal(before + 1, _urls.GetHttpStatusCount().Single(c => c.HttpStatus == 410).Count);
        }
    }
}
