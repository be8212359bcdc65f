// Stand-in for the EPiServer Commerce catalogue database: reads <content root>/App_Data/catalog.json at
// start and keeps the catalogues, nodes, entries and their relations in memory from there.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Hosting;

namespace Mediachase.Commerce.Catalog.Internal
{
    /// <summary>
    /// The catalog.json file (missing file = no catalogues). Shape:
    /// { "catalogs": [{ "id", "name", "defaultLanguage": "en", "isActive": true, "startDate", "endDate",
    ///                  "languages": { "en": { "segment": "catalog" }, ... } }],
    ///   "nodes":    [{ "id", "catalog", "parent": 0 (0 = top level of the catalogue), "name", "languages": { ... } }],
    ///   "entries":  [{ "id", "catalog", "type": "Variation", "parent": 1 (primary node, 0 = the catalogue itself),
    ///                  "nodes": [ further nodes the entry is linked to ], "name", "languages": { ... } }] }
    /// A language branch: { "segment", "displayName", "seoUri", "published": true, "startPublish", "stopPublish" }.
    /// The master language of every object is its catalogue's default language. Each branch is one version (its
    /// WorkId); a publish replaces it with a new one.
    /// </summary>
    [ServiceConfiguration(typeof(CatalogStore), Lifecycle = ServiceInstanceScope.Singleton)]
    public class CatalogStore
    {
        private class Branch
        {
            public string Segment, DisplayName, SeoUri;
            public bool Published;
            public DateTime? StartPublish, StopPublish;
            public int WorkId;
        }

        private class Item
        {
            public CatalogContentType Type;
            public int Id, CatalogId, ParentNodeId;
            public List<int> Nodes = new List<int>();
            public string Name, DefaultLanguage;
            public bool IsActive;
            public DateTime? StartDate, EndDate;
            public Dictionary<string, Branch> Languages = new Dictionary<string, Branch>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The catalogue root: the parent of the catalogues, in no language.</summary>
        private class CatalogRootContent : ContentData, IContent
        {
            public string Name { get; set; }
            public ContentReference ContentLink { get; set; }
            public ContentReference ParentLink { get; set; }
            public Guid ContentGuid { get; set; }
            public bool IsDeleted { get; set; }
        }

        private static readonly DateTime DefaultStart = new DateTime(2000, 1, 1);
        private readonly object _lock = new object();
        private readonly List<Item> _items = new List<Item>();
        private readonly ReferenceConverter _references = new ReferenceConverter();
        private int _lastWorkId;

        public CatalogStore(IWebHostEnvironment environment)
            : this(Path.Combine(environment.ContentRootPath, "App_Data", "catalog.json")) { }

        public CatalogStore(string path)
        {
            if (!File.Exists(path)) return;
            using var document = JsonDocument.Parse(File.ReadAllText(path), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var root = document.RootElement;
            foreach (var c in Array(root, "catalogs"))
            {
                var catalog = Read(c, CatalogContentType.Catalog);
                catalog.CatalogId = catalog.Id;
                catalog.DefaultLanguage = Str(c, "defaultLanguage") ?? catalog.Languages.Keys.FirstOrDefault() ?? "en";
                catalog.IsActive = Bool(c, "isActive") ?? true;
                catalog.StartDate = Date(c, "startDate");
                catalog.EndDate = Date(c, "endDate");
                _items.Add(catalog);
            }
            foreach (var n in Array(root, "nodes")) _items.Add(Read(n, CatalogContentType.CatalogNode));
            foreach (var e in Array(root, "entries"))
            {
                // Only variations load here. Commerce catalogues can also hold products, bundles
                // and packages, but this stub rejects them with an error.
                if ((Str(e, "type") ?? "Variation") != "Variation") throw new InvalidDataException("Only Variation entries are supported: entry " + Int(e, "id"));
                var entry = Read(e, CatalogContentType.CatalogEntry);
                entry.Nodes = Array(e, "nodes").Select(x => x.GetInt32()).Where(x => x != entry.ParentNodeId).Distinct().ToList();
                _items.Add(entry);
            }
            foreach (var item in _items.Where(i => i.Type != CatalogContentType.Catalog))
            {
                if (Catalog(item.CatalogId) == null) throw new InvalidDataException(item.Type + " " + item.Id + " names a missing catalogue");
                foreach (var node in item.Nodes.Prepend(item.ParentNodeId).Where(x => x != 0))
                    if (At(CatalogContentType.CatalogNode, node)?.CatalogId != item.CatalogId) throw new InvalidDataException(item.Type + " " + item.Id + " names a node that is not in its catalogue");
            }
        }

        private Item Read(JsonElement e, CatalogContentType type)
        {
            var item = new Item
            {
                Type = type,
                Id = Int(e, "id") ?? throw new InvalidDataException(type + " without id"),
                CatalogId = Int(e, "catalog") ?? 0,
                ParentNodeId = Int(e, "parent") ?? 0,
                Name = Str(e, "name"),
                IsActive = true
            };
            if (e.TryGetProperty("languages", out var ls) && ls.ValueKind == JsonValueKind.Object)
                foreach (var l in ls.EnumerateObject())
                {
                    var published = Bool(l.Value, "published") ?? true;
                    item.Languages[l.Name] = new Branch
                    {
                        Segment = Str(l.Value, "segment"),
                        DisplayName = Str(l.Value, "displayName"),
                        SeoUri = Str(l.Value, "seoUri"),
                        Published = published,
                        StartPublish = Date(l.Value, "startPublish") ?? (published ? DefaultStart : (DateTime?)null),
                        StopPublish = Date(l.Value, "stopPublish"),
                        WorkId = ++_lastWorkId
                    };
                }
            return item;
        }

        /// <summary>The master language: the catalogue's default language.</summary>
        private string MasterOf(Item item) => (item.Type == CatalogContentType.Catalog ? item : Catalog(item.CatalogId))?.DefaultLanguage ?? "en";

        // ---- lookups ----

        private Item At(CatalogContentType type, int id) => _items.FirstOrDefault(i => i.Type == type && i.Id == id);
        private Item Catalog(int id) => At(CatalogContentType.Catalog, id);

        private Item Find(ContentReference link) =>
            ReferenceConverter.TryParse(link, out var type, out var id) && id != 0 ? At(type, id) : null;

        private static bool IsRoot(ContentReference link) =>
            ReferenceConverter.TryParse(link, out var type, out var id) && type == CatalogContentType.Catalog && id == 0;

        private ContentReference Link(Item item) => _references.GetContentLink(item.Id, item.Type, 0);

        /// <summary>A node's parent node or an entry's primary node; else the catalogue (a catalogue's parent is the root).</summary>
        private ContentReference ParentLink(Item item) =>
            item.Type == CatalogContentType.Catalog ? _references.GetRootLink()
            : item.ParentNodeId != 0 ? _references.GetContentLink(item.ParentNodeId, CatalogContentType.CatalogNode, 0)
            : _references.GetContentLink(item.CatalogId, CatalogContentType.Catalog, 0);

        private Item Parent(Item item) =>
            item.Type == CatalogContentType.Catalog ? null
            : item.ParentNodeId != 0 ? At(CatalogContentType.CatalogNode, item.ParentNodeId) : Catalog(item.CatalogId);

        private IEnumerable<Item> Children(Item parent)
        {
            if (parent == null) return _items.Where(i => i.Type == CatalogContentType.Catalog).OrderBy(i => i.Id);
            if (parent.Type == CatalogContentType.CatalogEntry) return Enumerable.Empty<Item>();
            var nodeId = parent.Type == CatalogContentType.CatalogNode ? parent.Id : 0;
            return _items.Where(i => i.Type == CatalogContentType.CatalogNode && i.CatalogId == parent.CatalogId && i.ParentNodeId == nodeId).OrderBy(i => i.Id)
                .Concat(_items.Where(i => i.Type == CatalogContentType.CatalogEntry && i.CatalogId == parent.CatalogId
                                          && (i.ParentNodeId == nodeId || (nodeId != 0 && i.Nodes.Contains(nodeId)))).OrderBy(i => i.Id));
        }

        private static bool PublishedNow(Branch b)
        {
            var now = DateTime.Now;
            return b != null && b.Published && (b.StartPublish == null || b.StartPublish <= now) && (b.StopPublish == null || b.StopPublish > now);
        }

        /// <summary>The branch's segment, else the master branch's.</summary>
        private string Segment(Item item, string language) =>
            (language != null && item.Languages.TryGetValue(language, out var b) && !string.IsNullOrEmpty(b.Segment) ? b.Segment : null)
            ?? (item.Languages.TryGetValue(MasterOf(item), out var m) ? m.Segment : null);

        // ---- content ----

        /// <summary>The content in the language (null = master language) or of the link's version, or null when it has no such branch.</summary>
        public IContent Load(ContentReference link, string language)
        {
            lock (_lock)
            {
                if (IsRoot(link))
                    return new CatalogRootContent
                    {
                        Name = "Catalog Root", ContentLink = _references.GetRootLink(), ParentLink = ContentReference.EmptyReference,
                        ContentGuid = new Guid(link.ID, 1, 0, new byte[8])
                    };
                var item = Find(link);
                var master = item == null ? null : MasterOf(item);
                language = link.WorkID != 0 ? item?.Languages.FirstOrDefault(l => l.Value.WorkId == link.WorkID).Key : language ?? master;
                if (item == null || language == null || !item.Languages.TryGetValue(language, out var branch)) return null;
                CatalogContentBase content = item.Type switch
                {
                    CatalogContentType.CatalogEntry => new VariationContent { DisplayName = branch.DisplayName ?? item.Name, SeoUri = branch.SeoUri },
                    CatalogContentType.CatalogNode => new NodeContent { DisplayName = branch.DisplayName ?? item.Name, SeoUri = branch.SeoUri },
                    _ => new CatalogContent()
                };
                var published = branch.Published && (item.Type != CatalogContentType.Catalog || item.IsActive);
                content.ContentLink = Link(item);
                content.ParentLink = ParentLink(item);
                // The GUID is built from the link's ID rather than stored per item as in Commerce.
                content.ContentGuid = new Guid(content.ContentLink.ID, 1, 0, new byte[8]);
                content.ContentTypeName = content.GetType().Name;
                content.Name = item.Name;
                content.Language = CultureInfo.GetCultureInfo(item.Languages.Keys.First(k => k.Equals(language, StringComparison.OrdinalIgnoreCase)));
                content.MasterLanguage = CultureInfo.GetCultureInfo(master);
                content.ExistingLanguages = Languages(item).Select(CultureInfo.GetCultureInfo).ToList();
                content.RouteSegment = branch.Segment;
                content.Status = published ? VersionStatus.Published : VersionStatus.CheckedOut;
                content.IsPendingPublish = !published;
                content.StartPublish = item.Type == CatalogContentType.Catalog ? item.StartDate ?? branch.StartPublish : branch.StartPublish;
                content.StopPublish = item.Type == CatalogContentType.Catalog ? item.EndDate ?? branch.StopPublish : branch.StopPublish;
                content.Changed = content.Saved = content.Created = content.StartPublish ?? DefaultStart;
                return content;
            }
        }

        /// <summary>The item's versions: the branch of each language.</summary>
        public List<ContentVersion> Versions(ContentReference link)
        {
            lock (_lock)
                return Find(link) is Item item
                    ? item.Languages.Select(l => new ContentVersion(_references.GetContentLink(item.Id, item.Type, l.Value.WorkId), item.Name, l.Key,
                        l.Value.Published ? VersionStatus.Published : VersionStatus.CheckedOut, l.Value.StartPublish ?? DefaultStart, l.Key.Equals(MasterOf(item), StringComparison.OrdinalIgnoreCase))).ToList()
                    : new List<ContentVersion>();
        }

        /// <summary>Makes the content its language branch's new published version: segment, display name and SEO URI.</summary>
        public void Publish(IContent content)
        {
            lock (_lock)
            {
                var language = (content as ILocale)?.Language?.Name;
                if (!(Find(content.ContentLink) is Item item) || language == null || !item.Languages.TryGetValue(language, out var branch))
                    throw new InvalidOperationException("Catalogue content " + content.ContentLink + " has no '" + language + "' branch");
                branch.Segment = ((IRoutable)content).RouteSegment;
                (branch.DisplayName, branch.SeoUri) = content switch
                {
                    NodeContent n => (n.DisplayName, n.SeoUri),
                    EntryContentBase e => (e.DisplayName, e.SeoUri),
                    _ => (branch.DisplayName, branch.SeoUri)
                };
                branch.Published = true;
                // Each branch keeps a single version. Publishing overwrites it and gives it a new
                // WorkId, so links with an older WorkId load null, while Commerce keeps earlier
                // versions.
                branch.WorkId = ++_lastWorkId;
            }
        }

        /// <summary>The languages of the item, the master language first.</summary>
        public IEnumerable<string> Languages(ContentReference link)
        {
            lock (_lock) return Find(link) is Item item ? Languages(item).ToList() : new List<string>();
        }

        private IEnumerable<string> Languages(Item item)
        {
            var master = MasterOf(item);
            return item.Languages.Keys.OrderBy(k => k.Equals(master, StringComparison.OrdinalIgnoreCase) ? 0 : 1);
        }

        public string MasterLanguage(ContentReference link)
        {
            lock (_lock) return Find(link) is Item item ? MasterOf(item) : null;
        }

        /// <summary>The catalogues below the root; the top nodes and entries of a catalogue; the child nodes and entries of a node.</summary>
        public IEnumerable<ContentReference> ChildReferences(ContentReference link)
        {
            lock (_lock)
            {
                if (IsRoot(link)) return Children(null).Select(Link).ToList();
                return Find(link) is Item item ? Children(item).Select(Link).ToList() : new List<ContentReference>();
            }
        }

        // ---- routes ----

        /// <summary>The path of the item below the language segment ("catalog/clothes/shirt/"), or null.</summary>
        public string RoutePath(ContentReference link, string language)
        {
            lock (_lock)
            {
                var segments = new List<string>();
                for (var item = Find(link); item != null; item = Parent(item))
                {
                    var segment = Segment(item, language);
                    if (string.IsNullOrEmpty(segment)) return null;
                    segments.Insert(0, segment);
                }
                return segments.Count == 0 ? null : string.Concat(segments.Select(s => s + "/"));
            }
        }

        /// <summary>The item that the segments below the language segment address, or null.</summary>
        public ContentReference Route(IList<string> segments, string language)
        {
            if (segments == null || segments.Count == 0) return null;
            lock (_lock)
            {
                Item current = null;
                foreach (var segment in segments)
                {
                    current = Children(current).FirstOrDefault(c => string.Equals(Segment(c, language), segment, StringComparison.OrdinalIgnoreCase));
                    if (current == null) return null;
                }
                return Link(current);
            }
        }

        // ---- moves ----

        /// <summary>Nodes and entries move to a node or to the catalogue itself, within their catalogue; a node not below itself.</summary>
        public bool CanMove(ContentReference link, ContentReference destination)
        {
            lock (_lock)
            {
                var item = Find(link);
                var target = Find(destination);
                if (item == null || target == null || item.Type == CatalogContentType.Catalog || target.Type == CatalogContentType.CatalogEntry) return false;
                if (target.CatalogId != item.CatalogId) return false;
                for (var t = target; t != null; t = Parent(t))
                    if (t == item) return false;
                return true;
            }
        }

        /// <summary>Makes the destination the item's parent (an entry's primary node).</summary>
        public void Move(ContentReference link, ContentReference destination)
        {
            lock (_lock)
            {
                if (!CanMove(link, destination)) throw new InvalidOperationException("Catalogue content " + link + " cannot be moved to " + destination);
                var item = Find(link);
                var target = Find(destination);
                item.ParentNodeId = target.Type == CatalogContentType.CatalogNode ? target.Id : 0;
                item.Nodes.Remove(item.ParentNodeId);
            }
        }

        // ---- relations and DTO rows ----

        /// <summary>The links of entries to the nodes they are in (the primary node first).</summary>
        public List<Relation> Relations()
        {
            lock (_lock)
                return _items.Where(i => i.Type == CatalogContentType.CatalogEntry)
                    .SelectMany(e => e.Nodes.Prepend(e.ParentNodeId).Where(n => n != 0).Select(n => (Relation)new NodeRelation
                    {
                        Parent = _references.GetContentLink(n, CatalogContentType.CatalogNode, 0),
                        Child = Link(e)
                    }))
                    .ToList();
        }

        public Dto.CatalogDto CatalogDto()
        {
            lock (_lock)
                return new Dto.CatalogDto(Children(null).Select(c => new Dto.CatalogDto.CatalogRow(c.Id, c.Name, c.IsActive, c.StartDate, c.EndDate)));
        }

        public Dto.CatalogNodeDto CatalogNodesDto(int catalogId, int parentNodeId)
        {
            lock (_lock)
                return new Dto.CatalogNodeDto(_items
                    .Where(i => i.Type == CatalogContentType.CatalogNode && i.CatalogId == catalogId && i.ParentNodeId == parentNodeId).OrderBy(i => i.Id)
                    .Select(n => new Dto.CatalogNodeDto.CatalogNodeRow(n.Id, n.Name, language =>
                    {
                        lock (_lock) return language != null && n.Languages.TryGetValue(language, out var b) && PublishedNow(b);
                    })));
        }

        // ---- json ----

        private static IEnumerable<JsonElement> Array(JsonElement e, string name) =>
            e.TryGetProperty(name, out var a) && a.ValueKind == JsonValueKind.Array ? a.EnumerateArray().ToList() : Enumerable.Empty<JsonElement>();
        private static string Str(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        private static int? Int(JsonElement e, string name) => e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : (int?)null;
        private static bool? Bool(JsonElement e, string name) =>
            e.TryGetProperty(name, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : (bool?)null;
        private static DateTime? Date(JsonElement e, string name) =>
            Str(e, name) is string s ? DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal) : (DateTime?)null;
    }
}
