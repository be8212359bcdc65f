using System.Linq;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using EPiServer.Data.Dynamic;
using EPiServer.Framework.Initialization;
using Braverio.SeoManager.Logic.PackageInitializer;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>
    /// The shared "Site" collection gives every test class one running site and database, so each
    /// test uses request URLs with its own prefix to keep rows from clashing.
    /// </summary>
    [Collection("Site")]
    public class StorageTests
    {
        private const string Site = "Example";
        private readonly IUrlProvider _urls;
        private readonly IUrlRepository _repository;

        private readonly SiteFactory _site;

        public StorageTests(SiteFactory site)
        {
            _site = site;
            // Client() is called only for its side effect of starting the site. The first test
            // expects the stores to exist with nothing else having run.
            site.Client();
            _urls = site.Services.GetRequiredService<IUrlProvider>();
            _repository = site.Services.GetRequiredService<IUrlRepository>();
        }

        private UrlData Save(string requestUrl, int status, string redirectUrl = "/en/about-us/", string provider = null)
        {
            var urlData = new UrlData { RequestUrl = requestUrl, RedirectUrl = redirectUrl, HttpStatus = status, CustomSetting = true, SiteId = Site, Language = "en", PageProvider = provider };
            _urls.SaveUrlData(urlData);
            // The row is read back by its request URL so the caller gets the stored ObjectId.
            // Single fails if two rows share the URL.
            return _repository.GetUrlDatas(new SearchUrlRequest { SiteId = Site }).Single(u => u.RequestUrl == requestUrl);
        }

        [Fact]
        public void First_start_creates_the_stores_and_their_views()
        {
            // These four stores must exist after the first start, before any test has saved
            // anything.
            foreach (var store in new[] { "SeoManagerUrlDatas", "SeoManagerUrlDataExtensions", "SeoManagerGlobalSettings", "SeoManagerUrlRewriterSettings" })
                Assert.NotNull(DynamicDataStoreFactory.Instance.GetStore(store));
            Assert.Equal("/en/not-found/", GlobalSettings.FileNotFound);
        }

        [Fact]
        public void A_second_start_finds_the_stores_and_keeps_their_rows()
        {
            Save("/storage-restart", 301);
            // Running the initializer a second time must find the existing stores rather than
            // recreate them. The row saved before the restart and the not-found setting must both
            // survive.
            new SeoManagerInitializer().Initialize(_site.Services.GetRequiredService<InitializationEngine>());
            Assert.Contains(_urls.GetAll(), u => u.RequestUrl == "/storage-restart");
            Assert.Equal("/en/not-found/", GlobalSettings.FileNotFound);
        }

        [Fact]
        public void A_url_is_saved_updated_and_found_and_saving_it_again_keeps_one_row()
        {
            var saved = Save("/storage-saved", 301);
            saved.RedirectUrl = "/en/products/";
            // UpdateUrl changes the redirect on the stored row, and the SaveUrlData that follows
            // repeats the same request URL. A single row afterwards shows that saving merges into
            // the existing row instead of adding another.
            _repository.UpdateUrl(saved);
            _urls.SaveUrlData(new UrlData { RequestUrl = "/storage-saved", RedirectUrl = "/en/products/", HttpStatus = 301, CustomSetting = true, SiteId = Site, Language = "en" });

            var found = _urls.GetAll().Where(u => u.RequestUrl == "/storage-saved").ToList();
            Assert.Equal("/en/products/", Assert.Single(found).RedirectUrl);
            Assert.Equal(saved.ObjectId, _urls.GetUrlData(saved.ObjectId).ObjectId);
        }

        [Fact]
        public void Updating_a_canonical_master_url_keeps_one_row()
        {
            _repository.UpdateUrl(new UrlData { RequestUrl = "/storage-canonical", HttpStatus = 200, NodeId = "6", SiteId = Site, Language = "en" });
            // The second update has the same request URL and node, so it has to turn the existing
            // row into the master, not add a second row.
            _repository.UpdateUrl(new UrlData { RequestUrl = "/storage-canonical", HttpStatus = 200, NodeId = "6", SiteId = Site, Language = "en", IsMaster = true, IsCanonical = true });

            var row = Assert.Single(_urls.GetAll(), u => u.RequestUrl == "/storage-canonical");
            Assert.True(row.IsMaster);
        }

        [Fact]
        public void A_row_read_twice_is_equal_and_hashes_alike_whatever_its_hits()
        {
            var saved = Save("/storage-equal", 301);
            var again = _urls.GetUrlData(saved.ObjectId);
            // Hits differs between the two copies, yet they must be equal and hash alike, so the
            // set keeps one item.
            again.Hits = 5;

            Assert.Single(new System.Collections.Generic.HashSet<UrlData> { saved, again });
            Assert.False(saved.Equals(null));
            // A string equal to the request URL is still not equal to the row.
            Assert.False(saved.Equals("/storage-equal"));
        }

        [Fact]
        public void A_filtered_search_counts_only_the_rows_it_keeps()
        {
            Save("/storage-count-kept-a", 302);
            Save("/storage-count-kept-b", 302);
            Save("/storage-count-dropped", 302);

            // "/storage-count-dropped" does not contain the filter "/storage-count-kept", so two
            // rows pass. MaxCount=1 returns one of them, but total counts both.
            var found = _repository.GetUrlDatas(new SearchUrlRequest { SiteId = Site, HttpStatus = 302, RequestUrlFilters = new System.Collections.Generic.List<string> { "/storage-count-kept" }, MaxCount = 1 }, out int total).ToList();

            Assert.Single(found);
            Assert.Equal(2, total);
        }

        [Fact]
        public void Regex_rows_are_read_through_the_view_and_exported_as_xml()
        {
            Save("^/storage-regex/(.*)", 301, "/en/$1");
            Save("/storage-rule/(.*)", 1301, "/en/$1");

            Assert.Contains(_repository.GetAllRegExRedirects(Site), u => u.RequestUrl == "^/storage-regex/(.*)");
            Assert.Contains(_repository.GetRegExURLs(Site), u => u.RequestUrl == "/storage-rule/(.*)" && u.HttpStatus == 1301);
            Assert.Contains("RequestUrl=\"^/storage-regex/(.*)\"", _repository.GetAllURLsAsXML());
        }

        [Fact]
        public void Direct_delete_by_status_keeps_other_sites_and_providers()
        {
            var cms = Save("/storage-302-cms", 302);
            var catalog = Save("/storage-302-catalog", 302, provider: "CatalogContent");
            _urls.SaveUrlData(new UrlData { RequestUrl = "/storage-302-other", RedirectUrl = "/", HttpStatus = 302, CustomSetting = true, SiteId = "Other", Language = "en" });

            // Only status 302 rows of provider CatalogContent on this site go. The row with no
            // provider and the row on site "Other" must stay.
            _repository.DeleteDirectlyAllCustomUrlsWithStatus(302, "CatalogContent", Site);

            var left = _urls.GetAll().Select(u => u.RequestUrl).ToList();
            Assert.DoesNotContain("/storage-302-catalog", left);
            Assert.Contains("/storage-302-cms", left);
            Assert.Contains("/storage-302-other", left);
        }

        [Fact]
        public void Preserving_query_strings_is_set_on_the_chosen_rows_only()
        {
            var chosen = Save("/storage-preserve-a", 301);
            var other = Save("/storage-preserve-b", 301);

            // The ids are passed as a list of quoted values; here it holds one id.
            BigTableHandler.UpdatePreservingOfQueryStrings(Site, true, true, 301, "en", "'" + chosen.ObjectId + "'");

            // The preserve flag is read back from LanguageSegment, which holds "1" on the chosen
            // row only.
            Assert.Equal("1", _urls.GetUrlData(chosen.ObjectId).LanguageSegment);
            Assert.NotEqual("1", _urls.GetUrlData(other.ObjectId).LanguageSegment);
        }

        [Fact]
        public void Quick_import_of_an_export_restores_deleted_rows()
        {
            var row = Save("/storage-quick", 301);
            // The export is taken before the delete so it still holds the row to restore.
            string export = _repository.GetAllURLsAsXML();
            _repository.DeleteUrl(row.ObjectId);
            // The cache is cleared so GetAll cannot return the deleted row from memory.
            _urls.ClearCacheForUrlProvider();
            Assert.DoesNotContain(_urls.GetAll(), u => u.RequestUrl == "/storage-quick");

            // The element for this row is cut out of the export and wrapped in a fresh root. If it
            // was the last element, it carried the old closing root tag, which is removed.
            var rows = BigTableHandler.QuickImport("<UrlDatas>" + export.Split("<UrlData ").Where(x => x.Contains("\"/storage-quick\"")).Select(x => "<UrlData " + x.Replace("</UrlDatas>", "")).Single() + "</UrlDatas>");

            Assert.Equal(1, rows);
            var restored = Assert.Single(_urls.GetAll(), u => u.RequestUrl == "/storage-quick");
            Assert.Equal("/en/about-us/", restored.RedirectUrl);
            Assert.True(restored.CustomSetting);
        }

        [Fact]
        public void Settings_saved_are_read_back()
        {
            var before = GlobalSettings.GlobalSettingsFromDds;
            try
            {
                // FileNotFound and FileGone are carried over so other tests keep seeing the usual
                // not-found page.
                GlobalSettings.Save(new GlobalSettingsDds { FileNotFound = before.FileNotFound, FileGone = before.FileGone, XDefaultLanguage = "sv", HrefLangReplacements = "en:en-gb" });
                Assert.Equal("sv", GlobalSettings.XDefaultLanguage);
                Assert.Equal("en-gb", GlobalSettings.GetHrefLangReplacement("en"));
                // A language with no replacement listed gives null.
                Assert.Null(GlobalSettings.GetHrefLangReplacement("sv"));
            }
            finally
            {
                // The earlier settings are put back even if an assertion fails, because the site
                // is shared.
                GlobalSettings.Save(before);
            }
        }
    }
}
