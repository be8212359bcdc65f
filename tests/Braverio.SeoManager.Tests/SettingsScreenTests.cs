using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>The settings screen as the administrator's browser uses it: the form as rendered, changed and posted.</summary>
    [Collection("Site")]
    public class SettingsScreenTests
    {
        private const string Screen = "/EPiServer/Braverio.Seo.Manager.Package/LicenseAndSettings/";
        private readonly SiteFactory _site;
        private readonly HttpClient _admin;
        private readonly IUrlProvider _urls;

        public SettingsScreenTests(SiteFactory site)
        {
            _site = site;
            // Every call asserts 200 through Page, so a post that fails on the server fails the
            // test at once.
            _admin = site.Client("admin");
            _urls = site.Services.GetRequiredService<IUrlProvider>();
        }

        private static async Task<string> Page(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }

        private async Task<Dictionary<string, string>> Form(HttpClient client = null)
        {
            return FormOf(await Page(await (client ?? _admin).GetAsync(Screen + "Index")));
        }

        /// <summary>What the browser posts: named inputs (checked radios only, no file), text areas, and each select's chosen option.</summary>
        private static Dictionary<string, string> FormOf(string html)
        {
            // Inputs without a name are skipped, and file inputs are left out because Post adds
            // the file part itself. A repeated name keeps its last value.
            var form = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input\\b([^>]*)>"))
            {
                // Attribute values are HTML-decoded, as the browser would post them.
                var a = Regex.Matches(input.Groups[1].Value, "([\\w-]+)=\"([^\"]*)\"").ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
                if (!a.ContainsKey("name") || a.GetValueOrDefault("type") == "file" || a.GetValueOrDefault("type") == "radio" && !a.ContainsKey("checked")) continue;
                form[a["name"]] = a.GetValueOrDefault("value", "");
            }
            // One leading line break after the opening tag is dropped, as browsers drop it, so an
            // unchanged text area posts back the same value.
            foreach (Match area in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>\r?\n?(.*?)</textarea>", RegexOptions.Singleline))
                form[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value);
            foreach (Match select in Regex.Matches(html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // The option counts as chosen only if "selected" follows its value attribute;
                // otherwise the first option is taken, as a browser posts it by default.
                var chosen = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\" selected");
                form[select.Groups[1].Value] = (chosen.Success ? chosen : Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"")).Groups[1].Value;
            }
            return form;
        }

        /// <summary>Posts the form as the page does (multipart), with a file in fileUpload if given; returns the page shown.</summary>
        private async Task<string> Post(string action, Dictionary<string, string> form, byte[] file = null)
        {
            var content = new MultipartFormDataContent();
            // Every field goes as a string part; a file goes under "fileUpload" named
            // "SEOManagerURLs.xml".
            foreach (var field in form) content.Add(new StringContent(field.Value), field.Key);
            if (file != null) content.Add(new ByteArrayContent(file), "fileUpload", "SEOManagerURLs.xml");
            return await Page(await _admin.PostAsync(Screen + action, content));
        }

        private async Task<JsonElement> Ajax(HttpClient client, string action, string json)
        {
            var response = await client.PostAsync(Screen + action, new StringContent(json, Encoding.UTF8, "application/json"));
            return JsonDocument.Parse(await Page(response)).RootElement;
        }

        private static string RowOf(Dictionary<string, string> form, string prefix, string value)
        {
            // Returns the row id after the prefix of the first field holding the value:
            // "IgnoredPatternName7" gives "7". Throws if no field matches.
            return form.First(f => f.Key.StartsWith(prefix) && f.Value == value).Key.Substring(prefix.Length);
        }

        private UrlData Stored(string requestUrl)
        {
            // Null when no row has that request URL.
            return _urls.GetAll().FirstOrDefault(u => u.RequestUrl == requestUrl);
        }

        private UrlData SaveRedirect(string requestUrl)
        {
            _urls.SaveUrlData(new UrlData { RequestUrl = requestUrl, RedirectUrl = "/en/about-us/", HttpStatus = 301, CustomSetting = true, SiteId = "Example", Language = "en" });
            return Stored(requestUrl);
        }

        [Fact]
        public async Task Saved_settings_are_read_back_through_GlobalSettings()
        {
            // The form as loaded is kept and posted back in finally, because these settings are
            // shared by the whole collection.
            var original = await Form();
            var form = new Dictionary<string, string>(original)
            {
                ["fileNotFoundTextBoxText"] = "/en/settings-not-found/",
                ["fileGoneTextBoxText"] = "/en/settings-gone/",
                ["regExUrlPatternCacheTimeoutTextBoxText"] = "17",
                ["tbHrefLangReplacementsText"] = "en:en-gb",
                ["tbXDefaultLanguageText"] = "sv",
                ["tbInvalidCharsRegexPatternText"] = "[^a-z0-9-]",
                ["rblAllowAbsoluteURLsSelectedValue"] = (!GlobalSettings.AllowAbsoluteURLs).ToString()
            };
            // Taken before posting, since GlobalSettings reads the new value once the post is
            // saved.
            var allowAbsolute = !GlobalSettings.AllowAbsoluteURLs;
            try
            {
                var page = await Post("SaveSettings_OnClick", form);

                Assert.Equal("/en/settings-not-found/", GlobalSettings.FileNotFound);
                Assert.Equal("/en/settings-gone/", GlobalSettings.FileGone);
                Assert.Equal(17, GlobalSettings.RegExUrlPatternCacheTimeout);
                Assert.Equal("en:en-gb", GlobalSettings.HrefLangReplacements);
                Assert.Equal("sv", GlobalSettings.XDefaultLanguage);
                Assert.Equal(allowAbsolute, GlobalSettings.AllowAbsoluteURLs);
                Assert.Equal("[^a-z0-9-]", UrlRewriterSettings.InvalidCharsRegexPattern);
                Assert.Equal("-", UrlRewriterSettings.ReplacementChar);
                // The page returned by the post shows the saved values.
                Assert.Equal("/en/settings-gone/", FormOf(page)["fileGoneTextBoxText"]);
            }
            finally
            {
                await Post("SaveSettings_OnClick", original);
            }
            // Posting the original form must bring back the seeded values, with the manager
            // inactive again.
            Assert.Equal("/en/not-found/", GlobalSettings.FileNotFound);
            Assert.False(GlobalSettings.SeoManagerIsActive);
        }

        [Fact]
        public async Task An_ignored_url_and_an_ignored_pattern_are_added_and_deleted()
        {
            var form = await Form();
            form["AddIgnoredUrlsTextBox"] = "/settings-ignored/";
            await Post("AddIgnoredLinkButton_OnClick", form);
            // The form is loaded again after each post, because row ids and values change with it.
            form = await Form();
            form["AddIgnoredPatternNameTextBox"] = "settings-pattern";
            form["AddIgnoredPatternValueTextBox"] = "^/settings-ignored-.*";
            await Post("AddIgnoredPatternLinkButton_OnClick", form);
            Assert.Contains("/settings-ignored/", UrlRewriterSettings.IgnoreUrl);
            Assert.Equal("^/settings-ignored-.*", UrlRewriterSettings.IgnorePattern["settings-pattern"]);

            form = await Form();
            form["AddIgnoredPatternNameTextBox"] = "settings-pattern-2";
            form["AddIgnoredPatternValueTextBox"] = "^/settings-other-.*";
            await Post("AddIgnoredPatternLinkButton_OnClick", form);
            form = await Form();
            // Renaming the second pattern to the first one's name must keep the first pattern's
            // value and drop the second name.
            form["IgnoredPatternName" + RowOf(form, "IgnoredPatternName", "settings-pattern-2")] = "settings-pattern";
            await Post("SaveSettings_OnClick", form);
            Assert.Equal("^/settings-ignored-.*", UrlRewriterSettings.IgnorePattern["settings-pattern"]);
            Assert.False(UrlRewriterSettings.IgnorePattern.ContainsKey("settings-pattern-2"));

            form = await Form();
            // hidObjectId carries the id of the row to delete.
            form["hidObjectId"] = RowOf(form, "IgnoredUrls", "/settings-ignored/");
            await Post("DeleteIgnoredUrls", form);
            form = await Form();
            form["hidObjectId"] = RowOf(form, "IgnoredPatternName", "settings-pattern");
            await Post("DeleteIgnoredPatterns", form);
            Assert.DoesNotContain("/settings-ignored/", UrlRewriterSettings.IgnoreUrl);
            Assert.False(UrlRewriterSettings.IgnorePattern.ContainsKey("settings-pattern"));
        }

        [Fact]
        public async Task A_301_rule_is_added_updated_and_removed()
        {
            var form = await Form();
            form["tbInputText"] = "^/settings-rule/(.*)";
            form["tbOutputText"] = "/en/$1";
            // Regex rules are stored with status 1301.
            form["ddlStatusSelectedValue"] = "1301";
            await Post("lbAddClick", form);
            var rule = Stored("^/settings-rule/(.*)");
            Assert.Equal(1301, rule.HttpStatus);
            Assert.Contains(_urls.GetRegExURLs("Example"), u => u.ObjectId == rule.ObjectId);

            form = await Form();
            var id = rule.ObjectId.ToString();
            // Row fields are named by prefix plus the row's ObjectId, such as "ddlSta" + id.
            Assert.Equal("1301", form["ddlSta" + id]);
            form["tbRed" + id] = "/sv/$1";
            form["ddlSta" + id] = "1302";
            form["hidObjectId"] = id;
            await Post("btnUpdateClick", form);
            rule = _urls.GetUrlData(rule.ObjectId);
            Assert.Equal(("/sv/$1", 1302), (rule.RedirectUrl, rule.HttpStatus));

            form = await Form();
            form["hidObjectId"] = id;
            var page = await Post("btnRemoveClick", form);
            Assert.Null(_urls.GetUrlData(rule.ObjectId));
            // The removed rule no longer appears in the page returned by the post.
            Assert.DoesNotContain("name=\"tbReq" + id + "\"", page);
        }

        [Fact]
        public async Task Full_export_then_import_restores_a_deleted_row()
        {
            var saved = SaveRedirect("/settings-export/");
            // Exported before the delete, so the import must bring the row back with its ObjectId.
            var xml = await _admin.GetByteArrayAsync(Screen + "btnExport_OnClick");
            _urls.DeleteUrlData(saved.ObjectId);
            Assert.Null(Stored("/settings-export/"));

            await Post("btnImport_OnClick", await Form(), xml);

            var restored = Stored("/settings-export/");
            Assert.Equal((saved.ObjectId, "/en/about-us/", 301), (restored.ObjectId, restored.RedirectUrl, restored.HttpStatus));
        }

        [Fact]
        public async Task Delete_all_empties_the_store_and_a_quick_import_restores_it()
        {
            SaveRedirect("/settings-quick/");
            _urls.SaveUrlData(new UrlData { RequestUrl = "^/settings-quick-rule/(.*)", RedirectUrl = "/en/$1", HttpStatus = 1301, CustomSetting = true, SiteId = "Example", Language = "" });
            var before = _urls.GetAll().Count();
            // A full export is taken as a backup for the finally block; the quick export is what
            // is imported.
            var backup = await _admin.GetByteArrayAsync(Screen + "btnExport_OnClick");
            var xml = await _admin.GetByteArrayAsync(Screen + "btnExportQuick_OnClick");
            try
            {
                var page = await Post("DeleteSiteUrls", await Form());
                Assert.Empty(_urls.GetAll());
                // The counts on the page all drop to zero.
                Assert.Contains("<td>0</td><td>0</td><td>0</td><td>0</td><td>0</td>", page);
                Assert.DoesNotContain("^/settings-quick-rule/", page);

                await Post("btnImportQuick_OnClick", await Form(), xml);
                Assert.Equal(before, _urls.GetAll().Count());
                Assert.Equal("/en/about-us/", Stored("/settings-quick/").RedirectUrl);
                Assert.Contains("^/settings-quick-rule/", await Page(await _admin.GetAsync(Screen + "Index")));
            }
            finally
            {
                // Restores from the backup only when the row count is off, that is when a step
                // above failed.
                if (_urls.GetAll().Count() != before)
                {
                    _urls.DeleteAllUrls();
                    await Post("btnImport_OnClick", await Form(), backup);
                }
            }
        }

        [Fact]
        public async Task The_sites_robots_txt_text_is_saved_and_shown_again()
        {
            var form = await Form();
            // The seeded text starts with the site's sitemap line.
            Assert.StartsWith("Sitemap: http://localhost/BraverioSeoManagerSitemap", form["tbRobotsText"]);
            form["tbRobotsText"] = "User-agent: *\nDisallow: /settings-private/";
            await Post("CreateRobotsTxt", form);

            Assert.Equal("User-agent: *\nDisallow: /settings-private/", (await Form())["tbRobotsText"]);
            // The saved text is served as the site's robots.txt exactly as posted.
            Assert.Equal("User-agent: *\nDisallow: /settings-private/", await _site.Client().GetStringAsync("/robots.txt"));
        }

        [Fact]
        public async Task The_admitted_roles_have_a_right_until_one_is_stored_then_only_the_stored_ones()
        {
            var seo = _site.Client("seo");
            Assert.Contains("id=\"rigview\"", await Page(await _admin.GetAsync(Screen + "Index")));
            // Until a right is stored the admitted roles have every right; from here only the
            // stored ones count.
            var role = (await Ajax(_admin, "AddAccessRights", "{ \"arrRet\": \"SEOGroup|||1\", \"pageName\": \"SettD\"}"))[0];
            var user = (await Ajax(_admin, "AddAccessRights", "{ \"arrRet\": \"admin|||0\", \"pageName\": \"AccRig\"}"))[0];
            Assert.Equal("SEOGroup", role.GetProperty("userOrGroupName").GetString());
            Assert.Equal(role.GetProperty("id").GetString(), (await Ajax(_admin, "LoadUsersAndGroups", "{ \"selectedPage\": \"SettD\"}"))[0].GetProperty("id").GetString());

            var seoPage = await Page(await seo.GetAsync(Screen + "Index"));
            var adminPage = await Page(await _admin.GetAsync(Screen + "Index"));
            Assert.Contains("id=\"delview\"", seoPage);
            Assert.DoesNotContain("id=\"delview\"", adminPage);
            Assert.Contains("id=\"rigview\"", adminPage);
            Assert.DoesNotContain("id=\"rigview\"", seoPage);

            var kept = SaveRedirect("/settings-rights/");
            // The admin has no delete right now: the post is forbidden and the row stays.
            Assert.Equal(HttpStatusCode.Forbidden, (await _admin.PostAsync(Screen + "DeleteSiteUrls", new MultipartFormDataContent())).StatusCode);
            Assert.NotNull(Stored("/settings-rights/"));
            _urls.DeleteUrlData(kept.ObjectId);
            // Only holders of the "AccRig" right may change rights, so the "seo" user's changes
            // are refused and one entry remains.
            Assert.Equal(HttpStatusCode.Forbidden, (await seo.PostAsync(Screen + "AddAccessRights", new StringContent("{ \"arrRet\": \"seo|||0\", \"pageName\": \"AccRig\"}", Encoding.UTF8, "application/json"))).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, (await seo.PostAsync(Screen + "RemoveUsersAndGroups", new StringContent("{ \"selectedGUs\": \"" + user.GetProperty("id").GetString() + "\"}", Encoding.UTF8, "application/json"))).StatusCode);
            Assert.Equal(1, (await Ajax(_admin, "LoadUsersAndGroups", "{ \"selectedPage\": \"AccRig\"}")).GetArrayLength());

            // Each removal returns the removed id; with none left, the admin sees the delete view
            // again.
            foreach (var id in new[] { role.GetProperty("id").GetString(), user.GetProperty("id").GetString() })
                Assert.Equal(id, Assert.Single((await Ajax(_admin, "RemoveUsersAndGroups", "{ \"selectedGUs\": \"" + id + "\"}")).EnumerateArray()).GetString());
            Assert.Contains("id=\"delview\"", await Page(await _admin.GetAsync(Screen + "Index")));
            // The editor is refused whether or not rights are stored.
            Assert.Equal(HttpStatusCode.Forbidden, (await _site.Client("editor").GetAsync(Screen + "Index")).StatusCode);
        }
    }
}
