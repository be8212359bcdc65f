using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>
    /// The editor screens, used as a signed-in administrator's browser uses them.
    /// </summary>
    [Collection("Site")]
    public class EditorScreenTests
    {
        private const string Root = "/EPiServer/Braverio.Seo.Manager.Package/";
        private readonly SiteFactory _site;
        private readonly HttpClient _client;

        public EditorScreenTests(SiteFactory site) { _site = site; _client = site.Client("admin"); }

        private IUrlProvider Urls => _site.Services.GetRequiredService<IUrlProvider>();

        /// <summary>
        /// SingleOrDefault gives null when no row has the address and throws when more than one
        /// does, so each test uses request URLs of its own.
        /// </summary>
        private UrlData Row(string requestUrl) => Urls.GetUrlData(new SearchUrlRequest { RequestUrl = requestUrl }).SingleOrDefault();

        /// <summary>
        /// Rows stored here are always English, on site "Example" and flagged as custom, which is
        /// what the editor screens and GetAllCustomUrlDatas look for.
        /// </summary>
        private void Store(string requestUrl, int status, string nodeId = null, string redirectUrl = null) =>
            Urls.SaveUrlData(new UrlData { RequestUrl = requestUrl, HttpStatus = status, NodeId = nodeId, RedirectUrl = redirectUrl, Language = "en", SiteId = "Example", CustomSetting = true });

        private async Task<string> Post(string path, params (string Name, string Value)[] fields)
        {
            var response = await _client.PostAsync(Root + path, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))));
            var body = await response.Content.ReadAsStringAsync();
            // Path, status and body go into the failure message, so a failed request shows the
            // server's page and not just the code.
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + response.StatusCode + " " + body);
            return body;
        }

        private async Task<string> Get(string path)
        {
            var response = await _client.GetAsync(Root + path);
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + response.StatusCode + " " + body);
            return body;
        }

        /// <summary>
        /// A locked box is posted as txtRequestUrlDisabled "true", as the screen does when it shows
        /// the request URL read-only. The node id is always blank, so the save is a redirect to
        /// RedirectUrl and not to a page.
        /// </summary>
        private Task<string> SaveAddress(string query, string urlId, bool locked, string requestUrl, string redirectUrl) =>
            Post("EditCustomAddress/btnRedirectClick" + query, ("txthidSelectedUrlIdValue", urlId), ("txthidSelectedNodeIdValue", ""),
                ("txtRequestUrlDisabled", locked ? "true" : "false"), ("txtRequestUrlValue", requestUrl),
                ("txtRedirectedUrlValue", redirectUrl), ("SelectedLanguage", "en"), ("cbPreserveChecked", "false"));

        [Fact]
        public async Task EditCustomAddress_adds_a_301_and_refuses_the_same_request_url_again()
        {
            // urlid=0 means a new address, and the form must post back with that same id.
            Assert.Contains("EditCustomAddress/btnRedirectClick?urlid=0", await Get("EditCustomAddress?urlid=0"));

            await SaveAddress("?urlid=0", "0", false, "/Editors-Old-Offer", "/en/products/");
            // The request URL is stored in lower case: "/Editors-Old-Offer" becomes
            // "/editors-old-offer".
            var stored = Assert.Single(Urls.GetAllCustomUrlDatas("Example", 301), u => u.RequestUrl == "/editors-old-offer");
            Assert.Equal("/en/products/", stored.RedirectUrl);

            // The same request URL in a different case still counts as taken. The screen answers
            // with a script alert, and the first redirect stays.
            var again = await SaveAddress("?urlid=0", "0", false, "/editors-old-offer", "/en/about-us/");
            Assert.Contains("alert(", again);
            Assert.Equal("/en/products/", Row("/editors-old-offer").RedirectUrl);

            // Changing the language drops the node picked for the old language, so the hidden node
            // id comes back empty.
            var changed = await Post("EditCustomAddress/ddLanguages_OnSelectedIndexChanged?urlid=0", ("txthidSelectedNodeIdValue", "5"),
                ("txtRedirectedUrlValue", "/en/products/"), ("SelectedLanguage", "sv"));
            Assert.Contains("name=\"txthidSelectedNodeIdValue\" value=\"\"", changed);
        }

        [Fact]
        public async Task EditCustomAddress_turns_a_410_row_into_a_redirect_and_leaves_other_nodes_alone()
        {
            Store("/editors-gone-leaflet", 410);
            Store("/editors-other-page", 200, "99811");
            var id = Row("/editors-gone-leaflet").ObjectId;

            var form = await Get("EditCustomAddress?urlid=" + id + "&requesturl=/editors-gone-leaflet&language=en");
            // A stored row opens with its request URL read-only, which is why the save below posts
            // it as locked.
            Assert.Matches("name=\"txtRequestUrlValue\" value=\"/editors-gone-leaflet\" readonly", form);
            await SaveAddress("?urlid=" + id, id.ToString(), true, "/editors-gone-leaflet", "/en/about-us/");

            var gone = Row("/editors-gone-leaflet");
            Assert.Equal(301, gone.HttpStatus);
            Assert.Equal("/en/about-us/", gone.RedirectUrl);
            // Only the edited row changes. A row on another node keeps its 200.
            Assert.Equal(200, Row("/editors-other-page").HttpStatus);
        }

        [Fact]
        public async Task Empty_address_boxes_give_the_screen_again_with_nothing_stored()
        {
            int before = Urls.GetAllCustomUrlDatas("Example", 301).Count();
            // Only the request URL is blank. The redirect target is filled, so nothing but the
            // blank address can be why the save is refused.
            var form = new[] { ("txthidSelectedUrlIdValue", ""), ("txtRequestUrlValue", ""), ("txtRedirectedUrlValue", "/en/products/"), ("SelectedLanguage", "en") };
            await Post("EditCustomAddress/btnRedirectClick?urlid=0", form);
            Assert.Equal(before, Urls.GetAllCustomUrlDatas("Example", 301).Count());

            // A URL of spaces alone must be refused. Trimmed and given a leading slash, it would
            // otherwise be stored as "/".
            await Post("UrlTab/btnSaveUrlClick?id=9", ("txtRequestUrl", "   "), ("SelectedLanguage", "en"));
            Assert.Null(Row("/"));
        }

        [Fact]
        public async Task EditMetaData_saves_two_rows_on_a_404_row_and_deletes_one()
        {
            // Saving with urlid=0 creates the 404 row and its first extension in one post.
            var created = await Post("EditMetaData/SaveChanges?urlid=0&urltype=404&lang=en", ("UrlDataItemId", "0"), ("UrlType", "404"),
                ("RequestUrl", "/editors-missing-brochure"), ("SelectedLanguage", "en"), ("AddDataExtensionName", "title"), ("AddDataExtensionValue", "Brochure"));
            var row = Row("/editors-missing-brochure");
            Assert.Equal(404, row.HttpStatus);
            // The returned form points at the new row's id, so the next save edits it instead of
            // creating another. The query string is HTML-encoded there, hence "&amp;".
            Assert.Contains("EditMetaData/SaveChanges?urlid=" + row.ObjectId + "&amp;urltype=404", created);

            var query = "?urlid=" + row.ObjectId + "&urltype=404&lang=en";
            var title = Urls.GetUrlDataExtensions(row.ObjectId).Single();
            // Existing extensions are posted back under fields named by their id next to the new
            // one. Both must survive the save.
            await Post("EditMetaData/SaveChanges" + query, ("UrlDataItemId", row.ObjectId.ToString()), ("UrlType", "404"),
                ("RequestUrl", "/editors-missing-brochure"), ("SelectedLanguage", "en"),
                ("DataExtensionName" + title.ObjectId, "title"), ("DataExtensionValue" + title.ObjectId, "Brochure"),
                ("AddDataExtensionName", "description"), ("AddDataExtensionValue", "The old brochure"));
            Assert.Equal(new[] { "description", "title" }, Urls.GetUrlDataExtensions(row.ObjectId).Select(e => e.Name).OrderBy(n => n));

            var description = Urls.GetUrlDataExtensions(row.ObjectId).Single(e => e.Name == "description");
            // eCommandArgument holds the id of the extension to delete. The other posted
            // extensions are kept.
            var page = await Post("EditMetaData/DeleteUrlDataExtension" + query, ("UrlDataItemId", row.ObjectId.ToString()), ("UrlType", "404"),
                ("RequestUrl", "/editors-missing-brochure"), ("eCommandArgument", title.ObjectId.ToString()),
                ("DataExtensionName" + title.ObjectId, "title"), ("DataExtensionValue" + title.ObjectId, "Brochure"),
                ("DataExtensionName" + description.ObjectId, "description"), ("DataExtensionValue" + description.ObjectId, "The old brochure"));
            Assert.Equal("description", Urls.GetUrlDataExtensions(row.ObjectId).Single().Name);
            Assert.DoesNotContain("DataExtensionName" + title.ObjectId, page);
        }

        [Fact]
        public async Task EditMetaData_saves_a_stored_row_posted_to_the_bare_address()
        {
            Store("/editors-bare-leaflet", 404);
            var id = Row("/editors-bare-leaflet").ObjectId.ToString();
            // No query string is sent; the row is found by the posted UrlDataItemId alone.
            var page = await Post("EditMetaData/SaveChanges", ("UrlDataItemId", id), ("UrlType", "404"),
                ("RequestUrl", "/editors-bare-leaflet"), ("SelectedLanguage", "en"), ("AddDataExtensionName", "title"), ("AddDataExtensionValue", "Leaflet"));
            Assert.DoesNotContain("alert(", page);
            Assert.Equal("title", Urls.GetUrlDataExtensions(int.Parse(id)).Single().Name);
        }

        [Fact]
        public async Task BulkLoad_commits_a_three_row_csv_as_302()
        {
            await Get("BulkLoadNotFoundUrls?pn=&status=302");
            // A header row and three data rows. The quotes around the third URL must be stripped.
            var csv = "URL,URLS\n/editors-bulk-a,/en/about-us/\n/editors-bulk-b,/en/products/\n\"/editors-bulk-c\",/en/products/widget/\n";
            var upload = new MultipartFormDataContent
            {
                { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "fileUploadControl", "urls.csv" },
                { new StringContent("true"), "chkImport2Checked" }
            };
            var response = await _client.PostAsync(Root + "BulkLoadNotFoundUrls/uploadFileButton_OnClick?pn=&status=302", upload);
            var preview = await response.Content.ReadAsStringAsync();
            Assert.Contains("/editors-bulk-c", preview);
            // The upload only previews. Nothing is stored until the commit.
            Assert.Null(Row("/editors-bulk-a"));

            // The commit names the previewed upload by the BulkLoadId hidden field, so the file is
            // not sent twice.
            var bulkLoadId = Regex.Match(preview, "name=\"BulkLoadId\" value=\"([^\"]+)\"").Groups[1].Value;
            await Post("BulkLoadNotFoundUrls/commitFileImport_OnClick?pn=&status=302", ("BulkLoadId", bulkLoadId), ("chkImport2Checked", "true"));

            Assert.Equal(302, Row("/editors-bulk-a").HttpStatus);
            Assert.Equal("/en/products/", Row("/editors-bulk-b").RedirectUrl);
            Assert.Equal("/en/products/widget/", Row("/editors-bulk-c").RedirectUrl);
        }

        [Fact]
        public async Task BulkLoad_reads_each_column_by_its_header_with_blank_header_cells_kept()
        {
            // The first file has a blank header cell between Status and URLS. The target must
            // still come from the URLS column, the fourth, and not from the blank one.
            await Get("BulkLoadNotFoundUrls?pn=&status=302");
            // A header without a URLS column takes the target from the second cell.
            foreach (var csv in new[] { "URL,Status,,URLS\n/editors-bulk-columns,404,,/en/about-us/\n", "URL,Target\n/editors-bulk-target,/en/products/\n" })
            {
                var upload = new MultipartFormDataContent
                {
                    { new ByteArrayContent(Encoding.UTF8.GetBytes(csv)), "fileUploadControl", "urls.csv" },
                    { new StringContent("true"), "chkImport2Checked" }
                };
                var response = await _client.PostAsync(Root + "BulkLoadNotFoundUrls/uploadFileButton_OnClick?pn=&status=302", upload);
                var preview = await response.Content.ReadAsStringAsync();
                var bulkLoadId = Regex.Match(preview, "name=\"BulkLoadId\" value=\"([^\"]+)\"").Groups[1].Value;
                await Post("BulkLoadNotFoundUrls/commitFileImport_OnClick?pn=&status=302", ("BulkLoadId", bulkLoadId), ("chkImport2Checked", "true"));
            }

            Assert.Equal("/en/about-us/", Row("/editors-bulk-columns").RedirectUrl);
            Assert.Equal("/en/products/", Row("/editors-bulk-target").RedirectUrl);
        }

        [Fact]
        public async Task SiteTree_shows_the_page_tree_and_a_pages_stored_previous_url()
        {
            Assert.Contains("NodesH", await Get("SiteTree"));
            // "%23" is "#", the id asked for the root of the tree.
            Assert.Contains("id=5", await Get("NodesH?pId=%23&lang=en"));
            Store("/editors-former-products", 301, "8", "/en/products/");

            var response = await _client.PostAsJsonAsync(Root + "SiteTree/GetSelectedNodeInformation", new { nodeId = "8", language = "en" });
            var node = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            // Matched by ending, so any prefix the screen puts before the stored path is accepted.
            Assert.Contains(node.GetProperty("selectedNodePreviousUrls").EnumerateArray(),
                u => u.GetProperty("requestUrl").GetString().EndsWith("/editors-former-products"));
        }

        [Fact]
        public async Task SiteTree_deletes_one_url_of_a_node()
        {
            Store("/editors-former-team", 301, "7", "/en/about-us/our-team/");
            Store("/editors-former-team-2", 301, "7", "/en/about-us/our-team/");
            var id = Row("/editors-former-team").ObjectId.ToString();

            // Two rows share node 7; deleting by id must remove only the named one.
            Assert.Equal(HttpStatusCode.OK, (await _client.PostAsJsonAsync(Root + "SiteTree/DeleteUrlData", new { urlId = id })).StatusCode);
            Assert.Null(Row("/editors-former-team"));
            Assert.NotNull(Row("/editors-former-team-2"));
        }

        [Fact]
        public async Task SiteTree_refuses_the_delete_to_a_user_without_the_delete_right()
        {
            Store("/editors-former-contact", 301, "7", "/en/about-us/our-team/");
            // A right on ViewDel is added, held by admin, so the "seo" client below lacks it and
            // must be refused.
            var right = await _client.PostAsJsonAsync(Root + "LicenseAndSettings/AddAccessRights", new { arrRet = "admin|||0", pageName = "ViewDel" });
            // The new right's id is read from the first element of the returned array, for the
            // removal below.
            var rightId = JsonDocument.Parse(await right.Content.ReadAsStringAsync()).RootElement[0].GetProperty("id").GetString();
            try
            {
                var response = await _site.Client("seo").PostAsJsonAsync(Root + "SiteTree/DeleteUrlData", new { urlId = Row("/editors-former-contact").ObjectId.ToString() });
                Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
                Assert.NotNull(Row("/editors-former-contact"));
            }
            finally
            {
                // Removed in finally, so tests sharing the site never see the added right, even
                // when this one fails.
                await _client.PostAsJsonAsync(Root + "LicenseAndSettings/RemoveUsersAndGroups", new { selectedGUs = rightId });
            }
        }

        [Fact]
        public async Task UrlTab_adds_a_simple_address_and_turns_it_into_a_previous_url_of_the_page()
        {
            Assert.Contains("UrlTab/btnSaveUrlClick?id=9", await Get("UrlTab?id=9"));

            // Spaces are trimmed and the address lowered. It is stored as 200 on page 9.
            var page = await Post("UrlTab/btnSaveUrlClick?id=9", ("txtRequestUrl", " Editors-Widget-Offer "), ("SelectedLanguage", "en"));
            var simple = Row("/editors-widget-offer");
            Assert.Equal((200, "9"), (simple.HttpStatus, simple.NodeId));
            Assert.Contains("/editors-widget-offer", page);

            // Removing the simple address keeps the row as a 301 to the page's current URL.
            await Post("UrlTab/btnRemoveClick?id=9", ("CommandArgument", simple.ObjectId.ToString()));
            var previous = Row("/editors-widget-offer");
            Assert.Equal(301, previous.HttpStatus);
            Assert.EndsWith("/products/widget/", previous.RedirectUrl);
        }

        [Fact]
        public async Task MembershipBrowser_finds_roles_by_name_and_users_by_name_or_email()
        {
            Assert.Contains("GetAllRoles", await Get("MembershipBrowser"));
            // The search is a case-insensitive part of the name: "seog" finds "SEOGroup".
            Assert.Equal(new[] { "SEOGroup" }, JsonSerializer.Deserialize<string[]>(await Get("MembershipBrowser/GetAllRoles?searchText=seog")));
            // "%40" is "@", so the user is found by part of the email address.
            Assert.Equal(new[] { "editor" }, JsonSerializer.Deserialize<string[]>(await Get("MembershipBrowser/GetAllUsers?searchText=editor%40example")));
        }
    }
}
