// Stand-in for the EPiServer CMS 12 content repository: the in-memory content tree loaded from
// content.json, with language branches and versions; IContentLoader/IContentRepository, IContentEvents,
// versions, core data, language settings and the route caches. Content from other providers (e.g. the
// Commerce catalog) is read through the registered ContentProvider services.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using EPiServer.DataAbstraction;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Core.Internal
{
    [ServiceConfiguration(typeof(IContentLoader), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentEvents), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentVersionRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentCoreDataLoader), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentLanguageSettingsHandler), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentCacheRemover), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(IContentCacheListingRemover), Lifecycle = ServiceInstanceScope.Singleton)]
    public class DefaultContentRepository : IContentRepository, IContentEvents, IContentVersionRepository, IContentCoreDataLoader,
        IContentLanguageSettingsHandler, IContentCacheRemover, IContentCacheListingRemover
    {
        private class Version
        {
            public int WorkId;
            public string Language;
            public VersionStatus Status;
            public IContent Data;
            public DateTime Saved;
        }

        private class Entry
        {
            public int Id;
            public int ParentId;
            public string Master;
            /// <summary>Per language: the published branch, or the latest draft of a branch never published.</summary>
            public readonly Dictionary<string, IContent> Branches = new Dictionary<string, IContent>(StringComparer.OrdinalIgnoreCase);
            public readonly List<Version> Versions = new List<Version>();
            public Dictionary<string, string[]> LanguageSettings;
            /// <summary>Where the item was when it was moved to the wastebasket.</summary>
            public int RestoreParentId;
            public bool Localizable => Branches.Values.FirstOrDefault() is PageData;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<int, Entry> _entries = new Dictionary<int, Entry>();
        private readonly ConcurrentDictionary<(int Parent, string Language, string Segment), int> _segmentCache = new ConcurrentDictionary<(int, string, string), int>();
        private readonly ContentFile _file;
        private readonly IServiceProvider _services;
        private readonly IHttpContextAccessor _http;
        private int _lastId, _lastWorkId;

        public DefaultContentRepository(ContentFile file, IServiceProvider services, IHttpContextAccessor http)
        {
            _file = file; _services = services; _http = http;
            foreach (var item in file.Items)
            {
                var entry = new Entry { Id = item.Id, ParentId = item.ParentId, Master = item.MasterLanguage, LanguageSettings = item.LanguageSettings };
                foreach (var b in item.Branches)
                {
                    entry.Branches[b.Key] = b.Value;
                    entry.Versions.Add(new Version { WorkId = ++_lastWorkId, Language = b.Key, Status = b.Value.Status, Data = b.Value, Saved = b.Value.Saved });
                }
                _entries[item.Id] = entry;
            }
            _lastId = _entries.Keys.DefaultIfEmpty(0).Max();
        }

        public event EventHandler<ContentEventArgs> CreatingContent, CreatedContent, SavingContent, SavedContent, PublishingContent, PublishedContent,
            MovingContent, MovedContent, DeletingContent, DeletedContent, DeletingContentLanguage, DeletedContentLanguage;

        // ---- language selection ----

        /// <summary>The language of the routed content, else the current UI culture when it is an enabled language.</summary>
        internal string PreferredLanguage()
        {
            if (_http.HttpContext?.Items[RoutingConstants.LanguageKey] is string routed) return routed;
            var ui = CultureInfo.CurrentUICulture;
            var enabled = _file.Languages.Where(l => l.Enabled).Select(l => l.LanguageID).ToList();
            return enabled.FirstOrDefault(l => l.Equals(ui.Name, StringComparison.OrdinalIgnoreCase))
                   ?? enabled.FirstOrDefault(l => l.Equals(ui.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
        }

        private IContent Pick(Entry entry, LanguageSelector selector)
        {
            if (!entry.Localizable) return entry.Branches.TryGetValue(entry.Master, out var only) ? only : entry.Branches.Values.FirstOrDefault();
            selector ??= LanguageSelector.AutoDetect();
            var language = selector.AutoDetectLanguage ? PreferredLanguage() : selector.LanguageBranch;
            if (language != null && entry.Branches.TryGetValue(language, out var branch)) return branch;
            return (language == null || selector.FallbackToMaster) && entry.Branches.TryGetValue(entry.Master, out var master) ? master : null;
        }

        private IContent Clone(Entry entry, IContent data, int workId = 0)
        {
            var clone = (IContent)((ContentData)data).CreateWritableClone();
            clone.ContentLink = workId == 0 ? Reference(entry.Id, clone) : new ContentReference(entry.Id, workId);
            clone.IsDeleted = IsUnder(entry.Id, ContentReference.WasteBasket.ID);
            if (clone is ILocalizable l)
            {
                l.MasterLanguage = CultureInfo.GetCultureInfo(entry.Master);
                l.ExistingLanguages = entry.Branches.Keys.Select(CultureInfo.GetCultureInfo).ToList();
            }
            return clone;
        }

        private static ContentReference Reference(int id, object content) => content is PageData ? new PageReference(id) : new ContentReference(id);

        private bool IsUnder(int id, int ancestorId)
        {
            for (var e = At(id); e != null; e = At(e.ParentId))
                if (e.ParentId == ancestorId) return true;
            return false;
        }

        private Entry At(int id) => _entries.TryGetValue(id, out var e) ? e : null;

        private Entry Require(ContentReference link)
        {
            if (ContentReference.IsNullOrEmpty(link) || !string.IsNullOrEmpty(link.ProviderName)) throw new ContentNotFoundException(link);
            lock (_lock) return At(link.ID) ?? throw new ContentNotFoundException(link);
        }

        private ContentProvider Provider(ContentReference link) =>
            Providers().FirstOrDefault(p => string.Equals(p.ProviderKey, link.ProviderName, StringComparison.OrdinalIgnoreCase))
            ?? throw new ContentNotFoundException(link, "No content provider is registered for '" + link.ProviderName + "'");

        internal IEnumerable<ContentProvider> Providers() => _services.GetServices<ContentProvider>();

        /// <summary>The content, or null when it (or the selected language branch) does not exist.</summary>
        private IContent Find(ContentReference link, LanguageSelector selector)
        {
            if (ContentReference.IsNullOrEmpty(link)) return null;
            if (!string.IsNullOrEmpty(link.ProviderName))
            {
                var provider = Provider(link);
                selector ??= LanguageSelector.AutoDetect();
                var language = selector.AutoDetectLanguage ? PreferredLanguage() : selector.LanguageBranch;
                return (language != null ? provider.Load(link, language) : null)
                       ?? (language == null || selector.FallbackToMaster ? provider.Load(link, null) : null);
            }
            lock (_lock)
            {
                var entry = At(link.ID);
                if (entry == null) return null;
                if (link.WorkID != 0)
                {
                    var version = entry.Versions.FirstOrDefault(v => v.WorkId == link.WorkID);
                    return version == null ? null : Clone(entry, version.Data, version.WorkId);
                }
                var data = Pick(entry, selector);
                return data == null ? null : Clone(entry, data);
            }
        }

        // ---- IContentLoader ----

        public T Get<T>(ContentReference contentLink) where T : IContentData => Get<T>(contentLink, LanguageSelector.AutoDetect());
        public T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData => Get<T>(contentLink, Selector(language));
        public T Get<T>(ContentReference contentLink, LoaderOptions settings) where T : IContentData => Get<T>(contentLink, settings?.ToSelector());

        public T Get<T>(ContentReference contentLink, LanguageSelector selector) where T : IContentData
        {
            var content = Find(contentLink, selector) ?? throw new ContentNotFoundException(contentLink);
            // A wrong type throws InvalidCastException here; EPiServer throws its
            // TypeMismatchException.
            return content is T typed ? typed : throw new InvalidCastException("Content " + contentLink + " is a " + content.GetType().Name + ", not a " + typeof(T).Name);
        }

        public bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData => TryGet(contentLink, LanguageSelector.AutoDetect(), out content);
        public bool TryGet<T>(ContentReference contentLink, CultureInfo language, out T content) where T : IContentData => TryGet(contentLink, Selector(language), out content);

        public bool TryGet<T>(ContentReference contentLink, LanguageSelector selector, out T content) where T : IContentData
        {
            IContent found;
            try { found = Find(contentLink, selector); }
            catch (ContentNotFoundException) { found = null; }
            content = found is T typed ? typed : default;
            return found is T;
        }

        private static LanguageSelector Selector(CultureInfo language) => language == null ? LanguageSelector.AutoDetect() : new LanguageSelector(language.Name);

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData => GetChildren<T>(contentLink, LanguageSelector.AutoDetect());
        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, LoaderOptions settings) where T : IContentData => GetChildren<T>(contentLink, settings?.ToSelector());
        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language) where T : IContentData => GetChildren<T>(contentLink, Selector(language));
        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, LanguageSelector selector, int startIndex, int maxRows) where T : IContentData =>
            GetChildren<T>(contentLink, selector).Skip(startIndex).Take(maxRows).ToList();

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, LanguageSelector selector) where T : IContentData =>
            ChildReferences(contentLink).Select(c => Find(c, selector)).OfType<T>().ToList();

        private List<ContentReference> ChildReferences(ContentReference link)
        {
            if (ContentReference.IsNullOrEmpty(link)) return new List<ContentReference>();
            if (!string.IsNullOrEmpty(link.ProviderName)) return Provider(link).LoadChildrenReferences(link).ToList();
            lock (_lock)
                return _entries.Values.Where(e => e.ParentId == link.ID)
                    .OrderBy(e => (e.Branches.Values.FirstOrDefault() as PageData)?.SortIndex ?? 0).ThenBy(e => e.Id)
                    .Select(e => Reference(e.Id, e.Branches.Values.FirstOrDefault())).ToList();
        }

        public IEnumerable<ContentReference> GetDescendents(ContentReference contentLink)
        {
            var result = new List<ContentReference>();
            var queue = new Queue<ContentReference>(ChildReferences(contentLink));
            while (queue.Count > 0)
            {
                var next = queue.Dequeue();
                result.Add(next);
                foreach (var child in ChildReferences(next)) queue.Enqueue(child);
            }
            return result;
        }

        public IEnumerable<IContent> GetAncestors(ContentReference contentLink)
        {
            var result = new List<IContent>();
            var current = Find(contentLink, LanguageSelector.AutoDetect());
            while (current != null && !ContentReference.IsNullOrEmpty(current.ParentLink))
            {
                current = Find(current.ParentLink, LanguageSelector.AutoDetect());
                if (current != null) result.Add(current);
            }
            return result;
        }

        public IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, LanguageSelector selector) =>
            contentLinks.Select(l => Find(l, selector)).Where(c => c != null).ToList();
        public IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, CultureInfo language) => GetItems(contentLinks, Selector(language));
        public IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, LoaderOptions settings) => GetItems(contentLinks, settings?.ToSelector());

        // ---- IContentRepository ----

        public IEnumerable<T> GetLanguageBranches<T>(ContentReference contentLink) where T : IContentData
        {
            if (!string.IsNullOrEmpty(contentLink?.ProviderName))
            {
                var provider = Provider(contentLink);
                return provider.Languages(contentLink).Select(l => provider.Load(contentLink, l)).OfType<T>().ToList();
            }
            var entry = Require(contentLink);
            lock (_lock)
                return entry.Branches.OrderBy(b => b.Key.Equals(entry.Master, StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                    .Select(b => Clone(entry, b.Value)).OfType<T>().ToList();
        }

        public T GetDefault<T>(ContentReference parentLink) where T : IContentData => GetDefault<T>(parentLink, null);

        public T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContentData
        {
            var parent = Require(parentLink);
            // Only the .NET type's own defaults are set here; EPiServer's GetDefault also applies
            // the content type's default property values.
            var content = Activator.CreateInstance<T>();
            if (content is IContent c)
            {
                c.ParentLink = Reference(parent.Id, new PageData());
                c.ContentLink = ContentReference.EmptyReference;
                c.ContentGuid = Guid.NewGuid();
            }
            if (content is ContentBase b)
            {
                b.ContentTypeName = typeof(T).Name;
                b.Language = b.MasterLanguage = language ?? CultureInfo.GetCultureInfo(PreferredLanguage() ?? parent.Master ?? _file.DefaultMasterLanguage);
                b.Status = VersionStatus.NotCreated;
                b.IsPendingPublish = true;
                b.Created = DateTime.Now;
            }
            return content;
        }

        public T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData
        {
            var entry = Require(contentLink);
            IContent clone;
            lock (_lock)
            {
                if (entry.Branches.ContainsKey(language.Name)) throw new InvalidOperationException("Content " + contentLink + " already has a '" + language.Name + "' branch");
                clone = Clone(entry, entry.Branches[entry.Master]);
            }
            if (clone is ContentBase b)
            {
                b.Language = language; b.RouteSegment = null; b.Status = VersionStatus.NotCreated; b.IsPendingPublish = true;
                b.StartPublish = null; b.StopPublish = null;
            }
            return (T)clone;
        }

        public ContentReference Save(IContent content, SaveAction action) => Save(content, action, AccessLevel.Edit);

        /// <summary>
        /// access is ignored here, so no permission is ever checked; EPiServer throws
        /// AccessDeniedException when the current user lacks that level.
        /// </summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            if (content == null) throw new ArgumentNullException(nameof(content));
            var publish = (action & SaveAction.ActionMask) == SaveAction.Publish;
            if (!string.IsNullOrEmpty(content.ContentLink?.ProviderName)) return PublishInProvider(content, action, publish);
            Entry entry;
            lock (_lock) entry = ContentReference.IsNullOrEmpty(content.ContentLink) ? null : At(content.ContentLink.ID);
            var isNew = entry == null;
            Entry parent;
            lock (_lock) parent = ContentReference.IsNullOrEmpty(content.ParentLink) ? null : At(content.ParentLink.ID);
            if (isNew && parent == null) throw new InvalidOperationException("New content needs an existing parent");
            if (isNew)
            {
                var id = Interlocked.Increment(ref _lastId);
                content.ContentLink = Reference(id, content);
                if (content.ContentGuid == Guid.Empty) content.ContentGuid = Guid.NewGuid();
                CreatingContent?.Invoke(this, new ContentEventArgs(content.ContentLink, content) { Action = action });
            }
            var language = (content as ILocale)?.Language?.Name ?? entry?.Master ?? _file.DefaultMasterLanguage;
            if (content is ILocalizable localizable && localizable.Language == null) localizable.Language = CultureInfo.GetCultureInfo(language);
            var isNewBranch = isNew || !entry.Branches.ContainsKey(language);
            if (content is IRoutable routable && (isNewBranch || string.IsNullOrWhiteSpace(routable.RouteSegment)))
                _services.GetRequiredService<IUrlSegmentCreator>().Create(routable, content.ParentLink);

            Version version;
            var now = DateTime.Now;
            lock (_lock)
            {
                if (isNew) _entries[content.ContentLink.ID] = entry = new Entry { Id = content.ContentLink.ID, ParentId = content.ParentLink.ID, Master = language };
                version = new Version { WorkId = ++_lastWorkId, Language = language, Saved = now, Status = action == SaveAction.CheckIn || publish ? VersionStatus.CheckedIn : VersionStatus.CheckedOut };
                version.Data = Snapshot(content, version.Status, now, isNewBranch || entry.Branches[language] is IVersionable { Status: not VersionStatus.Published });
                entry.Versions.Add(version);
                if (isNewBranch) entry.Branches[language] = version.Data;
            }
            var args = new SaveContentEventArgs(new ContentReference(entry.Id, version.WorkId), content, action);
            SavingContent?.Invoke(this, args);
            if (publish) PublishingContent?.Invoke(this, args);
            lock (_lock)
            {
                if (publish)
                {
                    foreach (var v in entry.Versions.Where(v => v.Language == language && v.Status == VersionStatus.Published))
                    {
                        v.Status = VersionStatus.PreviouslyPublished;
                        if (v.Data is IVersionable old) old.Status = VersionStatus.PreviouslyPublished;
                    }
                    version.Status = VersionStatus.Published;
                    version.Data = Snapshot(content, VersionStatus.Published, now, false);
                    if (version.Data is IVersionable v2) v2.StartPublish ??= now;
                    entry.Branches[language] = version.Data;
                }
                else
                {
                    version.Data = Snapshot(content, version.Status, now, (version.Data as IVersionable)?.IsPendingPublish ?? false);
                    if (entry.Branches[language] is IVersionable { Status: not VersionStatus.Published }) entry.Branches[language] = version.Data;
                }
                if (!isNew && content.ParentLink != null && content.ParentLink.ID != entry.ParentId && _entries.ContainsKey(content.ParentLink.ID)) entry.ParentId = content.ParentLink.ID;
            }
            _segmentCache.Clear();
            if (content is IVersionable saved) { saved.Status = version.Status; saved.IsPendingPublish = (version.Data as IVersionable)?.IsPendingPublish ?? false; }
            SavedContent?.Invoke(this, args);
            if (publish) PublishedContent?.Invoke(this, args);
            if (isNew) CreatedContent?.Invoke(this, args);
            return args.ContentLink;
        }

        /// <summary>A publish of another provider's content: the same events as for pages, the save itself by the provider, which keeps no drafts.</summary>
        private ContentReference PublishInProvider(IContent content, SaveAction action, bool publish)
        {
            if (!publish) throw new NotSupportedException("Content of provider '" + content.ContentLink.ProviderName + "' is only saved published");
            var args = new SaveContentEventArgs(content.ContentLink, content, action);
            SavingContent?.Invoke(this, args);
            PublishingContent?.Invoke(this, args);
            Provider(content.ContentLink).Publish(content);
            SavedContent?.Invoke(this, args);
            PublishedContent?.Invoke(this, args);
            return content.ContentLink;
        }

        private static IContent Snapshot(IContent content, VersionStatus status, DateTime now, bool pending)
        {
            var copy = (IContent)((ContentData)content).CreateWritableClone();
            copy.ContentLink = copy.ContentLink.ToReferenceWithoutVersion();
            if (copy is IVersionable v) { v.Status = status; v.IsPendingPublish = pending; }
            if (copy is IChangeTrackable t) { t.Saved = now; t.Changed = now; }
            return copy;
        }

        public ContentReference Move(ContentReference contentLink, ContentReference destination) => Move(contentLink, destination, AccessLevel.Edit, AccessLevel.Create);

        /// <summary>
        /// Both access levels are ignored here, unlike EPiServer, which checks them and throws when
        /// they are not met.
        /// </summary>
        public ContentReference Move(ContentReference contentLink, ContentReference destination, AccessLevel requiredSourceAccess, AccessLevel requiredDestinationAccess)
        {
            if (!string.IsNullOrEmpty(contentLink?.ProviderName)) return MoveInProvider(contentLink, destination);
            var entry = Require(contentLink);
            var target = Require(destination);
            if (target.Id == entry.Id || IsUnder(target.Id, entry.Id)) throw new InvalidOperationException("Content cannot be moved below itself");
            if (IsSystem(entry.Id)) throw new InvalidOperationException("Content " + contentLink + " cannot be moved");
            IContent content;
            lock (_lock) content = Clone(entry, Pick(entry, LanguageSelector.AutoDetect()));
            var link = Reference(entry.Id, content);
            var original = Reference(entry.ParentId, content);
            var targetLink = Reference(target.Id, content);
            var args = content is PageData ? new MovePageEventArgs(link, content, targetLink, original) : new MoveContentEventArgs(link, content, targetLink, original);
            args.Descendents = GetDescendents(link).ToList();
            MovingContent?.Invoke(this, args);
            lock (_lock)
            {
                if (target.Id == ContentReference.WasteBasket.ID) entry.RestoreParentId = entry.ParentId;
                entry.ParentId = target.Id;
            }
            _segmentCache.Clear();
            content.ParentLink = targetLink;
            content.IsDeleted = IsUnder(entry.Id, ContentReference.WasteBasket.ID);
            MovedContent?.Invoke(this, args);
            return link;
        }

        /// <summary>A move of another provider's content: the same events as for pages, the move itself by the provider.</summary>
        private ContentReference MoveInProvider(ContentReference contentLink, ContentReference destination)
        {
            var provider = Provider(contentLink);
            var content = Find(contentLink.ToReferenceWithoutVersion(), LanguageSelector.AutoDetect()) ?? throw new ContentNotFoundException(contentLink);
            if (destination is null || !string.Equals(destination.ProviderName, contentLink.ProviderName, StringComparison.OrdinalIgnoreCase)
                || !provider.CanMove(content.ContentLink, destination))
                throw new InvalidOperationException("Content " + contentLink + " cannot be moved to " + destination);
            var link = content.ContentLink;
            var args = new MoveContentEventArgs(link, content, destination, content.ParentLink) { Descendents = GetDescendents(link).ToList() };
            MovingContent?.Invoke(this, args);
            provider.Move(link, destination);
            content.ParentLink = destination;
            MovedContent?.Invoke(this, args);
            return link;
        }

        public void MoveToWastebasket(ContentReference contentLink) => Move(contentLink, ContentReference.WasteBasket);
        /// <summary>
        /// deletedBy is ignored here; EPiServer records it as the user who deleted the content.
        /// </summary>
        public void MoveToWastebasket(ContentReference contentLink, string deletedBy) => MoveToWastebasket(contentLink);

        public ContentReference Restore(ContentReference contentLink)
        {
            var entry = Require(contentLink);
            if (entry.ParentId != ContentReference.WasteBasket.ID || At(entry.RestoreParentId) == null)
                throw new InvalidOperationException("Content " + contentLink + " is not in the wastebasket or its original parent is gone");
            return Move(contentLink, new ContentReference(entry.RestoreParentId));
        }

        private bool IsSystem(int id) =>
            id == ContentReference.RootPage.ID || id == ContentReference.WasteBasket.ID
            || _services.GetRequiredService<ISiteDefinitionRepository>().List().Any(s => s.StartPage?.ID == id || s.SiteAssetsRoot?.ID == id || s.ContentAssetsRoot?.ID == id);

        public void Delete(ContentReference contentLink, bool forceDelete) => Delete(contentLink, forceDelete, AccessLevel.Delete);

        /// <summary>
        /// access is ignored here, unlike EPiServer, which checks it before deleting.
        /// </summary>
        public void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access)
        {
            var entry = Require(contentLink);
            if (IsSystem(entry.Id)) throw new InvalidOperationException("Content " + contentLink + " cannot be deleted");
            IContent content;
            lock (_lock) content = Clone(entry, Pick(entry, LanguageSelector.AutoDetect()));
            var descendents = GetDescendents(content.ContentLink).ToList();
            var args = new DeleteContentEventArgs(content.ContentLink, content, descendents);
            DeletingContent?.Invoke(this, args);
            lock (_lock)
            {
                _entries.Remove(entry.Id);
                foreach (var d in descendents) _entries.Remove(d.ID);
            }
            _segmentCache.Clear();
            DeletedContent?.Invoke(this, args);
        }

        public void DeleteLanguageBranch(ContentReference contentLink, string languageBranch) => DeleteLanguageBranch(contentLink, languageBranch, AccessLevel.Delete);

        /// <summary>
        /// access is ignored here, unlike EPiServer, which checks it before deleting the branch.
        /// </summary>
        public void DeleteLanguageBranch(ContentReference contentLink, string languageBranch, AccessLevel access)
        {
            var entry = Require(contentLink);
            IContent content;
            lock (_lock)
            {
                if (string.Equals(entry.Master, languageBranch, StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException("The master language branch cannot be deleted");
                if (!entry.Branches.TryGetValue(languageBranch, out var branch)) throw new ContentNotFoundException(contentLink, "Content " + contentLink + " has no '" + languageBranch + "' branch");
                content = Clone(entry, branch);
            }
            var args = new ContentLanguageEventArgs(content.ContentLink, content, languageBranch);
            DeletingContentLanguage?.Invoke(this, args);
            lock (_lock)
            {
                entry.Branches.Remove(languageBranch);
                entry.Versions.RemoveAll(v => string.Equals(v.Language, languageBranch, StringComparison.OrdinalIgnoreCase));
            }
            _segmentCache.Clear();
            DeletedContentLanguage?.Invoke(this, args);
        }

        // ---- versions, core data, language settings ----

        public IEnumerable<ContentVersion> List(ContentReference contentLink)
        {
            if (!string.IsNullOrEmpty(contentLink?.ProviderName)) return Provider(contentLink).ListVersions(contentLink).ToList();
            var entry = Require(contentLink);
            lock (_lock)
                return entry.Versions.OrderBy(v => v.WorkId).Select(v => ToVersion(entry, v)).ToList();
        }

        public ContentVersion Load(ContentReference contentLink)
        {
            var entry = Require(contentLink);
            lock (_lock)
            {
                var version = contentLink.WorkID != 0
                    ? entry.Versions.FirstOrDefault(v => v.WorkId == contentLink.WorkID)
                    : entry.Versions.LastOrDefault(v => v.Status == VersionStatus.Published && v.Language.Equals(entry.Master, StringComparison.OrdinalIgnoreCase));
                return version == null ? null : ToVersion(entry, version);
            }
        }

        private static ContentVersion ToVersion(Entry entry, Version v) =>
            new ContentVersion(new ContentReference(entry.Id, v.WorkId), v.Data.Name, v.Language, v.Status, v.Saved, v.Language.Equals(entry.Master, StringComparison.OrdinalIgnoreCase));

        public ContentCoreData Load(int contentId)
        {
            lock (_lock)
            {
                var entry = At(contentId);
                var data = entry == null ? null : Pick(entry, LanguageSelector.MasterLanguage());
                return data == null ? null : new ContentCoreData
                {
                    ContentLink = Reference(contentId, data), ParentLink = Reference(entry.ParentId, data), ContentGuid = data.ContentGuid,
                    ContentTypeName = (data as ContentBase)?.ContentTypeName, MasterLanguage = entry.Master, IsDeleted = IsUnder(contentId, ContentReference.WasteBasket.ID)
                };
            }
        }

        public string[] GetFallbackLanguages(ContentReference contentLink, string languageBranch)
        {
            lock (_lock)
                for (var e = ContentReference.IsNullOrEmpty(contentLink) ? null : At(contentLink.ID); e != null; e = At(e.ParentId))
                    if (e.LanguageSettings != null && languageBranch != null && e.LanguageSettings.TryGetValue(languageBranch, out var fallbacks))
                        return fallbacks.ToArray();
            return new string[0];
        }

        // ---- route caches ----

        /// <summary>The child of a parent whose branch in the language has the URL segment (cached until content changes).</summary>
        internal int? FindChildBySegment(int parentId, string language, string segment)
        {
            var key = (parentId, language.ToLowerInvariant(), segment.ToLowerInvariant());
            if (_segmentCache.TryGetValue(key, out var cached)) return cached;
            lock (_lock)
            {
                var child = _entries.Values.Where(e => e.ParentId == parentId).OrderBy(e => e.Id)
                    .FirstOrDefault(e => (e.Localizable ? (e.Branches.TryGetValue(language, out var b) ? b : null) : Pick(e, null)) is IRoutable r
                                         && string.Equals(r.RouteSegment, segment, StringComparison.OrdinalIgnoreCase));
                if (child == null) return null;
                _segmentCache[key] = child.Id;
                return child.Id;
            }
        }

        internal int? ParentOf(int id) { lock (_lock) return At(id)?.ParentId; }

        public void Remove(ContentReference contentLink)
        {
            foreach (var key in _segmentCache.Where(p => p.Value == contentLink?.ID).Select(p => p.Key).ToList()) _segmentCache.TryRemove(key, out _);
        }

        public void RemoveListing(ContentReference contentLink)
        {
            foreach (var key in _segmentCache.Keys.Where(k => k.Parent == contentLink?.ID).ToList()) _segmentCache.TryRemove(key, out _);
        }

        public void RemoveSegment(ContentReference parentLink, string urlSegment)
        {
            foreach (var key in _segmentCache.Keys.Where(k => k.Parent == parentLink?.ID && string.Equals(k.Segment, urlSegment, StringComparison.OrdinalIgnoreCase)).ToList())
                _segmentCache.TryRemove(key, out _);
        }
    }
}
