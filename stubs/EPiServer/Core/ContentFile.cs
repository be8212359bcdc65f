// Stand-in for the CMS database's content tables: reads <content root>/App_Data/content.json (sites,
// languages, content tree) at start; the repositories keep it in memory from there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.AspNetCore.Hosting;

namespace EPiServer.Core.Internal
{
    /// <summary>
    /// The content.json file. Shape:
    /// { "languages": [{ "id": "en", "name": "English" }, ...],            (the first is the default master language)
    ///   "pageTypesWithoutTemplate": ["Container"],
    ///   "sites": [{ "id": guid, "name", "siteUrl", "startPage": 5, "siteAssetsRoot": 4, "contentAssetsRoot": 3,
    ///               "hosts": [{ "name": "localhost", "language": "en" }, { "name": "*" }] }],
    ///   "content": [{ "id", "parent", "kind": "Page"|"Folder"|"Media", "type": "StandardPage", "masterLanguage": "en",
    ///                 "sortIndex", "visibleInMenu", "linkType": "Normal"|"Shortcut"|"External"|"FetchData"|"Inactive",
    ///                 "linkTarget": 7, "externalUrl": "https://...", "properties": { "ExcludeFromSitemap": true },
    ///                 "languageSettings": { "sv": ["en"] },                  (fallback languages, inherited by descendants)
    ///                 "languages": { "en": { "name", "segment", "startPublish", "stopPublish", "published": true,
    ///                                         "changed", "properties": { ... } } } }] }
    /// </summary>
    [ServiceConfiguration(typeof(ContentFile), Lifecycle = ServiceInstanceScope.Singleton)]
    public class ContentFile
    {
        public class Item
        {
            public int Id { get; set; }
            public int ParentId { get; set; }
            public string MasterLanguage { get; set; }
            public Dictionary<string, ContentBase> Branches { get; } = new Dictionary<string, ContentBase>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string[]> LanguageSettings { get; } = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        }

        public ContentFile(IWebHostEnvironment environment)
            : this(Path.Combine(environment.ContentRootPath, "App_Data", "content.json")) { }

        public ContentFile(string path)
        {
            FilePath = path;
            if (!File.Exists(path)) throw new FileNotFoundException("The CMS content file is missing", path);
            using var document = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var root = document.RootElement;
            var index = 0;
            foreach (var l in Array(root, "languages"))
                Languages.Add(new LanguageBranch(Str(l, "id"), Str(l, "name"), Bool(l, "enabled") ?? true, index++) { URLSegment = Str(l, "urlSegment") ?? Str(l, "id") });
            DefaultMasterLanguage = Languages.FirstOrDefault()?.LanguageID ?? "en";
            foreach (var t in Array(root, "pageTypesWithoutTemplate")) PageTypesWithoutTemplate.Add(t.GetString());
            foreach (var s in Array(root, "sites"))
                Sites.Add(new SiteDefinition
                {
                    Id = Guid.Parse(Str(s, "id")),
                    Name = Str(s, "name"),
                    SiteUrl = new Uri(Str(s, "siteUrl") ?? "http://localhost/"),
                    StartPage = new PageReference(Int(s, "startPage") ?? 0),
                    SiteAssetsRoot = new ContentReference(Int(s, "siteAssetsRoot") ?? 0),
                    ContentAssetsRoot = new ContentReference(Int(s, "contentAssetsRoot") ?? 0),
                    Hosts = Array(s, "hosts").Select(h => new HostDefinition(Str(h, "name"), Str(h, "language") is string hl ? CultureInfo.GetCultureInfo(hl) : null)).ToList()
                });
            foreach (var c in Array(root, "content")) Items.Add(ReadItem(c));
        }

        public string FilePath { get; }
        public string DefaultMasterLanguage { get; }
        public List<LanguageBranch> Languages { get; } = new List<LanguageBranch>();
        public List<SiteDefinition> Sites { get; } = new List<SiteDefinition>();
        public List<Item> Items { get; } = new List<Item>();
        public HashSet<string> PageTypesWithoutTemplate { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private Item ReadItem(JsonElement c)
        {
            var item = new Item { Id = Int(c, "id") ?? throw new InvalidDataException("content item without id"), ParentId = Int(c, "parent") ?? 0 };
            var branches = c.TryGetProperty("languages", out var ls) && ls.ValueKind == JsonValueKind.Object ? ls.EnumerateObject().ToList() : new List<JsonProperty>();
            item.MasterLanguage = Str(c, "masterLanguage") ?? (branches.Count > 0 ? branches[0].Name : DefaultMasterLanguage);
            if (c.TryGetProperty("languageSettings", out var settings) && settings.ValueKind == JsonValueKind.Object)
                foreach (var s in settings.EnumerateObject()) item.LanguageSettings[s.Name] = s.Value.EnumerateArray().Select(v => v.GetString()).ToArray();
            foreach (var b in branches)
            {
                var kind = Str(c, "kind") ?? "Page";
                ContentBase content = kind switch
                {
                    "Folder" => new ContentFolder(),
                    "Media" => new MediaData { MimeType = Str(c, "mimeType") },
                    _ => new PageData { VisibleInMenu = Bool(c, "visibleInMenu") ?? true, SortIndex = Int(c, "sortIndex") ?? 0 }
                };
                content.ContentLink = content is PageData ? new PageReference(item.Id) : new ContentReference(item.Id);
                content.ParentLink = item.ParentId == 0 ? ContentReference.EmptyReference : new PageReference(item.ParentId);
                content.ContentGuid = Str(c, "guid") is string g ? Guid.Parse(g) : GuidFor(item.Id);
                content.ContentTypeName = Str(c, "type") ?? (content is PageData ? "StandardPage" : kind);
                content.Language = CultureInfo.GetCultureInfo(b.Name);
                content.MasterLanguage = CultureInfo.GetCultureInfo(item.MasterLanguage);
                content.Name = Str(b.Value, "name") ?? Str(c, "name");
                content.RouteSegment = Str(b.Value, "segment") ?? "";
                var published = Bool(b.Value, "published") ?? true;
                content.Status = published ? VersionStatus.Published : VersionStatus.CheckedOut;
                content.IsPendingPublish = !published;
                content.StartPublish = Date(b.Value, "startPublish") ?? (published ? new DateTime(2000, 1, 1) : (DateTime?)null);
                content.StopPublish = Date(b.Value, "stopPublish");
                content.Changed = content.Saved = content.Created = Date(b.Value, "changed") ?? content.StartPublish ?? new DateTime(2000, 1, 1);
                foreach (var props in new[] { c, b.Value })
                    if (props.TryGetProperty("properties", out var p) && p.ValueKind == JsonValueKind.Object)
                        foreach (var prop in p.EnumerateObject()) content.Property.Set(prop.Name, Value(prop.Value));
                if (content is PageData page)
                {
                    page.LinkType = Enum.TryParse<PageShortcutType>(Str(c, "linkType"), true, out var linkType) ? linkType : PageShortcutType.Normal;
                    if (Int(c, "linkTarget") is int target) page.ShortcutLink = new PageReference(target);
                    if (Str(c, "externalUrl") is string external) page.ExternalURL = external;
                }
                item.Branches[b.Name] = content;
            }
            return item;
        }

        internal static Guid GuidFor(int id) => new Guid(id, 0, 0, new byte[8]);

        private static IEnumerable<JsonElement> Array(JsonElement e, string name) =>
            e.TryGetProperty(name, out var a) && a.ValueKind == JsonValueKind.Array ? a.EnumerateArray() : Enumerable.Empty<JsonElement>();
        private static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        private static int? Int(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : (int?)null;
        private static bool? Bool(JsonElement e, string name) =>
            e.TryGetProperty(name, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : (bool?)null;
        private static DateTime? Date(JsonElement e, string name) =>
            Str(e, name) is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal) : (DateTime?)null;

        private static object Value(JsonElement v) => v.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Null => null,
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.TryGetInt32(out var i) ? i : (object)v.GetDouble(),
            _ => v.GetRawText()
        };
    }
}
