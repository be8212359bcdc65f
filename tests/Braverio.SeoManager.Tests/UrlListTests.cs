using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>The 301, 302, 404 and 410 list screens, used as a signed-in browser does.</summary>
    [Collection("Site")]
    public class UrlListTests
    {
        private const string Root = "/EPiServer/Braverio.Seo.Manager.Package/";
        private readonly SiteFactory _site;
        private readonly HttpClient _client;
        private readonly IUrlProvider _urls;

        public UrlListTests(SiteFactory site)
        {
            _site = site;
            _client = site.Client("admin");
            _urls = site.Services.GetRequiredService<IUrlProvider>();
        }

        private int Save(string requestUrl, int status, string language)
        {
            var data = new UrlData { RequestUrl = requestUrl, HttpStatus = status, SiteId = "Example", Language = language,
                CustomSetting = status < 400, RedirectUrl = status < 400 ? "/en/products/" : null };
            _urls.SaveUrlData(data);
            return data.ObjectId;
        }

        /// <summary>Posts the screen's form to one of its actions, from the screen.</summary>
        private async Task<HttpResponseMessage> Post(string screen, string action, params (string, string)[] fields)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Root + screen + action)
            {
                Content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))
            };
            // The referrer makes the request appear to come from the screen's filter view, as a
            // browser post would.
            request.Headers.Referrer = new Uri("http://localhost" + Root + screen + "/btnFilter_OnClick");
            return await _client.SendAsync(request);
        }

        private async Task<string> Page(string screen, string action, params (string, string)[] fields)
        {
            var response = await Post(screen, action, fields);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }

        private static int[] Rows(string html) =>
            Regex.Matches(html, "name=\"cb(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        /// <summary>
        /// Runs a test that deletes site-wide for one status, then puts back the rows of that status
        /// stored before it, so other test classes keep theirs.
        /// </summary>
        private async Task Restoring(int status, Func<Task> test)
        {
            using var db = new SqliteConnection("Data Source=" + _site.DatabasePath);
            db.Open();
            void Run(string sql) { using var cmd = db.CreateCommand(); cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
            // The rows of this status are copied aside by Indexed_Integer01 before the test
            // deletes site-wide.
            Run("DROP TABLE IF EXISTS ListsBackup; CREATE TABLE ListsBackup AS SELECT * FROM tblBigTable WHERE StoreName = 'SeoManagerUrlDatas' AND Indexed_Integer01 = " + status);
            try
            {
                await test();
            }
            finally
            {
                // Only rows missing afterwards are inserted again. Rows that survived keep their
                // pkId and would otherwise clash. The cache is cleared so the provider sees the
                // restored rows.
                Run("INSERT INTO tblBigTable SELECT * FROM ListsBackup WHERE pkId NOT IN (SELECT pkId FROM tblBigTable); DROP TABLE ListsBackup");
                _urls.ClearCacheForUrlProvider();
            }
        }

        [Theory]
        [InlineData("CustomUrls", 301)]
        [InlineData("TempUrls", 302)]
        [InlineData("NotFoundUrls", 404)]
        [InlineData("GoneUrls", 410)]
        public async Task Each_screen_lists_its_rows_in_the_language_pages_them_and_downloads_them(string screen, int status)
        {
            string prefix = "/lists-" + status + "-page-";
            for (int i = 0; i < 11; i++)
                Save(prefix + i, status, "sv");
            // Eleven plain rows plus this regex row give twelve Swedish rows matching the prefix
            // filter: ten on page one, two on page two. The English row must appear on neither
            // page.
            Save("^" + prefix + "re(.*)", status, "sv");
            Save(prefix + "en", status, "en");
            var filter = new[] { ("SelectedLanguage", "sv"), ("txtFilter", prefix), ("SelectedCustomURL", "all") };

            string first = await Page(screen, "", filter);
            Assert.Equal(10, Rows(first).Length);
            Assert.Contains(screen + "?pg=2", first);
            string second = await Page(screen, "?pg=2", filter);
            Assert.Equal(2, Rows(second).Length);
            Assert.Empty(Rows(first).Intersect(Rows(second)));
            Assert.DoesNotContain(prefix + "en", first + second);
            if (status < 400)
            {
                // Only redirect screens have the pattern choice, and only the regex row is a
                // pattern.
                string patterns = await Page(screen, "/ddlCustomURL_OnSelectedIndexChanged", ("SelectedLanguage", "sv"), ("txtFilter", prefix), ("SelectedCustomURL", "pattern"));
                Assert.Single(Rows(patterns));
            }

            var csv = await _client.GetAsync(Root + screen + "/btnDownload_OnClick");
            Assert.Equal("text/csv", csv.Content.Headers.ContentType.MediaType);
            string text = await csv.Content.ReadAsStringAsync();
            // Redirect rows download as "url,target" and 404/410 rows as the URL alone. The
            // download includes the English row, so it is not limited to the chosen language.
            Assert.Contains(prefix + "3" + (status < 400 ? ",/en/products/" : "") + "\r\n", text);
            Assert.Contains(prefix + "en", text);
        }

        [Theory]
        [InlineData("CustomUrls", 301)]
        [InlineData("TempUrls", 302)]
        [InlineData("NotFoundUrls", 404)]
        [InlineData("GoneUrls", 410)]
        public Task Deleting_one_the_checked_ones_all_in_the_language_and_all_removes_just_those(string screen, int status) => Restoring(status, async () =>
        {
            string prefix = "/lists-" + status + "-del-";
            int[] sv = Enumerable.Range(0, 4).Select(i => Save(prefix + i, status, "sv")).ToArray();
            int en = Save(prefix + "en", status, "en");
            bool Exists(int id) => _urls.GetUrlData(id) != null;
            // Choosing Swedish here matters later: the delete-all-in-language post sends no
            // language, yet it removes only Swedish rows.
            await Page(screen, "", ("SelectedLanguage", "sv"));

            string page = await Page(screen, "/btnRemoveClick", ("SelectedLanguage", "sv"), ("txtFilter", prefix), ("hidObjectId", sv[0].ToString()));
            Assert.Equal(sv.Skip(1).OrderBy(i => i), Rows(page).OrderBy(i => i));
            Assert.False(Exists(sv[0]));

            // Unchecked rows must survive: sv[3] and the English row remain.
            var checkedOnes = await Post(screen, "/btnDeleteChecked_Click", ("SelectedLanguage", "sv"), ("cb" + sv[1], "on"), ("cb" + sv[2], "on"));
            Assert.Equal(HttpStatusCode.Redirect, checkedOnes.StatusCode);
            Assert.EndsWith("/" + screen + "/", checkedOnes.Headers.Location.ToString());
            Assert.Equal(new[] { false, false, true, true }, sv.Skip(1).Append(en).Select(Exists));

            // This removes all remaining rows of the status and language, so it runs before the
            // site-wide delete.
            await Post(screen, "/btnDeleteAllLanguage_Click");
            Assert.False(Exists(sv[3]));
            Assert.True(Exists(en));

            // This deletes every row of the status on the site, not just the test's rows, which is
            // why the test runs inside Restoring.
            var all = await Post(screen, "/btnDeleteAll_Click");
            Assert.Equal(HttpStatusCode.Redirect, all.StatusCode);
            Assert.False(Exists(en));
        });

        /// <summary>Stores, as the administrator on the settings screen, a right to the page for the administrator alone; returns its id.</summary>
        private async Task<string> RightForAdminOnly(string page)
        {
            var response = await _client.PostAsync(Root + "LicenseAndSettings/AddAccessRights",
                new StringContent("{ \"arrRet\": \"admin|||0\", \"pageName\": \"" + page + "\"}", Encoding.UTF8, "application/json"));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement[0].GetProperty("id").GetString();
        }

        [Theory]
        [InlineData("CustomUrls", 301, "301D")]
        [InlineData("TempUrls", 302, "302D")]
        [InlineData("NotFoundUrls", 404, "404D")]
        [InlineData("GoneUrls", 410, "410D")]
        public Task A_user_without_the_delete_right_is_refused_the_delete_buttons_actions_and_nothing_is_deleted(string screen, int status, string right) => Restoring(status, async () =>
        {
            int id = Save("/lists-" + status + "-no-right", status, "sv");
            // The right is granted to the administrator alone, so the "seo" user is left without
            // it.
            string rightId = await RightForAdminOnly(right);
            try
            {
                var seo = _site.Client("seo");
                foreach (string action in new[] { "/btnDeleteChecked_Click", "/btnDeleteAllLanguage_Click", "/btnDeleteAll_Click" })
                {
                    // Every delete action must answer 403 even when a row is checked. Restoring
                    // still puts the rows back if a delete goes through.
                    var response = await seo.PostAsync(Root + screen + action, new FormUrlEncodedContent(new Dictionary<string, string> { ["cb" + id] = "on" }));
                    Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
                }
                Assert.NotNull(_urls.GetUrlData(id));
            }
            finally
            {
                // The right is removed again so later tests are not refused.
                await _client.PostAsync(Root + "LicenseAndSettings/RemoveUsersAndGroups",
                    new StringContent("{ \"selectedGUs\": \"" + rightId + "\"}", Encoding.UTF8, "application/json"));
            }
        });

        /// <summary>Follows the edit link of a listed row and saves the form as it opens, with the given target.</summary>
        private async Task<string> SaveFromEditLink(string list, int id, string requestUrl, string redirectUrl, string language)
        {
            // The href holds HTML entities, so it is decoded before being used as a URL.
            string link = WebUtility.HtmlDecode(Regex.Match(list, "EditCustomAddress\\?urlid=" + id + "[^\"]*").Value);
            string form = await (await _client.GetAsync(Root + link)).Content.ReadAsStringAsync();
            // The save posts to the same link with the action inserted, so the link's query string
            // travels with it.
            var response = await _client.PostAsync(Root + link.Replace("EditCustomAddress", "EditCustomAddress/btnRedirectClick"), new FormUrlEncodedContent(new Dictionary<string, string> {
                ["txthidSelectedUrlIdValue"] = id.ToString(), ["txtRequestUrlDisabled"] = "true", ["txtRequestUrlValue"] = requestUrl,
                ["txtRedirectedUrlValue"] = redirectUrl, ["SelectedLanguage"] = language }));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The form is returned as it opened so the caller can check its pre-filled values.
            return form;
        }

        [Fact]
        public async Task Edit_link_of_a_301_row_opens_with_its_addresses_and_saving_it_unchanged_keeps_them()
        {
            var row = new UrlData { RequestUrl = "/lists-old-shop", RedirectUrl = "https://shop.example.org/start", HttpStatus = 301, SiteId = "Example", Language = "sv", CustomSetting = true };
            _urls.SaveUrlData(row);
            string list = await Page("CustomUrls", "/btnFilter_OnClick", ("SelectedLanguage", "sv"), ("txtFilter", "/lists-old-shop"));

            string form = await SaveFromEditLink(list, row.ObjectId, "/lists-old-shop", "https://shop.example.org/start", "sv");
            Assert.Contains("value=\"/lists-old-shop\"", form);
            Assert.Contains("value=\"https://shop.example.org/start\"", form);
            Assert.Equal("https://shop.example.org/start", _urls.GetUrlData(row.ObjectId).RedirectUrl);

            foreach (var target in new[] { "/en/products/#top", "/en/products/#" })
                _urls.SaveUrlData(new UrlData { RequestUrl = "/lists-anchor" + target.Length, RedirectUrl = target, HttpStatus = 301, SiteId = "Example", Language = "sv", CustomSetting = true });
            Assert.Contains("hashid=top", await Page("CustomUrls", "/btnFilter_OnClick", ("SelectedLanguage", "sv"), ("txtFilter", "/lists-anchor")));
        }

        [Fact]
        public async Task A_302_edited_from_the_list_after_a_filter_stays_a_302()
        {
            int id = Save("/lists-302-edited", 302, "sv");
            string list = await Page("TempUrls", "/btnFilter_OnClick", ("SelectedLanguage", "sv"), ("txtFilter", "/lists-302-edited"));

            // The edit link comes from a filtered 302 list, and saving from it must not turn the
            // row into a 301.
            await SaveFromEditLink(list, id, "/lists-302-edited", "/en/about-us/", "sv");
            Assert.Equal(302, _urls.GetUrlData(id).HttpStatus);
        }

        [Theory]
        [InlineData("CustomUrls", 301)]
        [InlineData("TempUrls", 302)]
        public async Task Preserving_query_strings_for_the_checked_rows_sets_it_on_those_only(string screen, int status)
        {
            int[] ids = Enumerable.Range(0, 3).Select(i => Save("/lists-" + status + "-preserve-" + i, status, "sv")).ToArray();
            await Page(screen, "", ("SelectedLanguage", "sv"));

            string page = await Page(screen, "/lbUpdate_Click", ("SelectedLanguage", "sv"), ("SelectedPreserve", "4"), ("cb" + ids[0], "on"), ("cb" + ids[2], "on"));
            Assert.Contains("lblPreserve", page);
            // Only the checked rows 0 and 2 get the flag; row 1 must stay without it.
            Assert.Equal(new[] { true, false, true }, ids.Select(id => _urls.GetUrlData(id).LanguageSegment == "1"));
        }
    }
}
