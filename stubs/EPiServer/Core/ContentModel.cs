// Stand-in for the EPiServer CMS 12 content model (EPiServer.Core): references, content types
// (PageData, MediaData, ContentFolder), their properties and the interfaces the content store uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EPiServer.Core
{
    public interface IContentData
    {
        PropertyDataCollection Property { get; }
    }

    public interface IContent : IContentData
    {
        string Name { get; set; }
        ContentReference ContentLink { get; set; }
        ContentReference ParentLink { get; set; }
        Guid ContentGuid { get; set; }
        bool IsDeleted { get; set; }
    }

    public interface ILocale
    {
        CultureInfo Language { get; }
    }

    public interface ILocalizable : ILocale
    {
        new CultureInfo Language { get; set; }
        CultureInfo MasterLanguage { get; set; }
        IEnumerable<CultureInfo> ExistingLanguages { get; set; }
    }

    public interface IRoutable
    {
        string RouteSegment { get; set; }
    }

    public interface IVersionable
    {
        DateTime? StartPublish { get; set; }
        DateTime? StopPublish { get; set; }
        VersionStatus Status { get; set; }
        bool IsPendingPublish { get; set; }
    }

    public interface IChangeTrackable
    {
        DateTime Changed { get; set; }
        DateTime Saved { get; set; }
    }

    public enum VersionStatus { NotCreated, Rejected, CheckedOut, CheckedIn, Published, PreviouslyPublished, DelayedPublish, AwaitingApproval }

    public enum PageShortcutType { Normal, Shortcut, External, Inactive, FetchData }

    /// <summary>A content item's identity: ID, optional version (WorkID) and the provider that owns it (null = the CMS).</summary>
    public class ContentReference : IComparable
    {
        public ContentReference() { }
        public ContentReference(int contentID) { ID = contentID; }
        public ContentReference(int contentID, string providerName) { ID = contentID; ProviderName = providerName; }
        public ContentReference(int contentID, int versionID) { ID = contentID; WorkID = versionID; }
        public ContentReference(int contentID, int versionID, string providerName) { ID = contentID; WorkID = versionID; ProviderName = providerName; }

        /// <summary>Parses "5", "5_12", "5_12_Provider" or "5__Provider".</summary>
        public ContentReference(string complexReference)
        {
            if (!TryParseParts(complexReference, out var id, out var work, out var provider))
                throw new FormatException("Not a content reference: " + complexReference);
            ID = id; WorkID = work; ProviderName = provider;
        }

        public int ID { get; set; }
        public int WorkID { get; set; }
        public string ProviderName { get; set; }

        /// <summary>
        /// Here every read returns a new instance; in EPiServer EmptyReference is one shared,
        /// read-only instance.
        /// </summary>
        public static ContentReference EmptyReference => new ContentReference();
        public static ContentReference RootPage => new PageReference(1);
        public static ContentReference WasteBasket => new PageReference(2);
        public static ContentReference StartPage => EPiServer.Web.SiteDefinition.Current?.StartPage ?? EmptyReference;

        public static bool IsNullOrEmpty(ContentReference contentLink) => contentLink is null || (contentLink.ID == 0 && contentLink.WorkID == 0);

        public static ContentReference Parse(string s) => new ContentReference(s);

        public static bool TryParse(string s, out ContentReference result)
        {
            result = TryParseParts(s, out var id, out var work, out var provider) ? new ContentReference(id, work, provider) : null;
            return result != null;
        }

        private static bool TryParseParts(string s, out int id, out int work, out string provider)
        {
            id = 0; work = 0; provider = null;
            var parts = (s ?? "").Trim().Split('_', 3);
            if (!int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out id)) return false;
            if (parts.Length > 1 && parts[1].Length > 0 && !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out work)) return false;
            if (parts.Length > 2 && parts[2].Length > 0) provider = parts[2];
            return true;
        }

        public ContentReference ToReferenceWithoutVersion() => new ContentReference(ID, 0, ProviderName);

        public bool CompareToIgnoreWorkID(ContentReference other) =>
            !(other is null) && ID == other.ID && string.Equals(ProviderName ?? "", other.ProviderName ?? "", StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is ContentReference other && CompareToIgnoreWorkID(other) && WorkID == other.WorkID;
        public override int GetHashCode() => HashCode.Combine(ID, WorkID, (ProviderName ?? "").ToLowerInvariant());
        public int CompareTo(object obj) => obj is ContentReference other ? ID.CompareTo(other.ID) : 1;

        public static bool operator ==(ContentReference x, ContentReference y) => x is null ? y is null : x.Equals(y);
        public static bool operator !=(ContentReference x, ContentReference y) => !(x == y);

        public override string ToString() =>
            ID.ToString(CultureInfo.InvariantCulture) + (WorkID != 0 ? "_" + WorkID.ToString(CultureInfo.InvariantCulture) : "")
            + (string.IsNullOrEmpty(ProviderName) ? "" : (WorkID != 0 ? "_" : "__") + ProviderName);
    }

    public class PageReference : ContentReference
    {
        public PageReference() { }
        public PageReference(int pageID) : base(pageID) { }
        public PageReference(int pageID, string providerName) : base(pageID, providerName) { }
        public PageReference(int pageID, int workID) : base(pageID, workID) { }
        public PageReference(ContentReference contentLink) : base(contentLink.ID, contentLink.WorkID, contentLink.ProviderName) { }
        public static bool IsNullOrEmpty(PageReference pageLink) => ContentReference.IsNullOrEmpty(pageLink);
    }

    /// <summary>
    /// Concrete and untyped here, holding any value; in EPiServer PropertyData is abstract, with a
    /// subclass per kind of value.
    /// </summary>
    public class PropertyData
    {
        public PropertyData(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; set; }
        public bool IsNull => Value == null || (Value is string s && s.Length == 0);
    }

    /// <summary>The named property values of a content item; the indexer gives null for a missing name.</summary>
    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly Dictionary<string, PropertyData> _items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string name] => name != null && _items.TryGetValue(name, out var p) ? p : null;
        public int Count => _items.Count;
        public bool Contains(string name) => _items.ContainsKey(name);
        public void Set(string name, object value) { if (_items.TryGetValue(name, out var p)) p.Value = value; else _items[name] = new PropertyData(name, value); }
        public void Add(PropertyData property) => _items[property.Name] = property;
        public bool Remove(string name) => _items.Remove(name);

        public PropertyDataCollection Copy()
        {
            var copy = new PropertyDataCollection();
            foreach (var p in _items.Values) copy.Set(p.Name, p.Value is PageReference pr ? new PageReference(pr) : p.Value is ContentReference r ? new ContentReference(r.ID, r.WorkID, r.ProviderName) : p.Value);
            return copy;
        }

        public IEnumerator<PropertyData> GetEnumerator() => _items.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Base of all content: a property collection, read through the string indexer.</summary>
    public abstract class ContentData : IContentData
    {
        public virtual PropertyDataCollection Property { get; private set; } = new PropertyDataCollection();

        public virtual object this[string index]
        {
            get => Property[index]?.Value;
            set => Property.Set(index, value);
        }

        /// <summary>A copy that can be changed and saved without touching the stored item.</summary>
        public virtual ContentData CreateWritableClone()
        {
            // Nothing here is ever read-only, so loaded content can be changed in place; in
            // EPiServer, loaded content throws on a change until a writable clone is made.
            var clone = (ContentData)MemberwiseClone();
            clone.Property = Property.Copy();
            if (clone is IContent c)
            {
                c.ContentLink = Copy(c.ContentLink);
                c.ParentLink = Copy(c.ParentLink);
            }
            if (clone is ILocalizable l && l.ExistingLanguages != null) l.ExistingLanguages = l.ExistingLanguages.ToList();
            return clone;
        }

        private static ContentReference Copy(ContentReference r) =>
            r is null ? null : r is PageReference ? new PageReference(r) : new ContentReference(r.ID, r.WorkID, r.ProviderName);
    }

    /// <summary>Fields shared by the CMS's own content types (pages, media, folders).</summary>
    public abstract class ContentBase : ContentData, IContent, ILocalizable, IRoutable, IVersionable, IChangeTrackable
    {
        public virtual string Name { get; set; }
        public virtual ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;
        public virtual ContentReference ParentLink { get; set; } = ContentReference.EmptyReference;
        public virtual Guid ContentGuid { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual CultureInfo Language { get; set; }
        public virtual CultureInfo MasterLanguage { get; set; }
        public virtual IEnumerable<CultureInfo> ExistingLanguages { get; set; } = new List<CultureInfo>();
        public virtual string RouteSegment { get; set; }
        public virtual DateTime? StartPublish { get; set; }
        public virtual DateTime? StopPublish { get; set; }
        public virtual VersionStatus Status { get; set; }
        public virtual bool IsPendingPublish { get; set; }
        public virtual DateTime Changed { get; set; }
        public virtual DateTime Saved { get; set; }
        public virtual DateTime Created { get; set; }
        /// <summary>The content type's name, as content.json gives it.</summary>
        public virtual string ContentTypeName { get; set; }
    }

    public class PageData : ContentBase
    {
        public PageReference PageLink => ContentLink is null ? null : new PageReference(ContentLink);
        public PageReference ParentPageLink => ParentLink is null ? null : new PageReference(ParentLink);
        public string PageName { get => Name; set => Name = value; }
        public string URLSegment { get => RouteSegment; set => RouteSegment = value; }
        public string PageTypeName { get => ContentTypeName; set => ContentTypeName = value; }
        /// <summary>
        /// VisibleInMenu and SortIndex are plain fields here, not entries in Property; in EPiServer
        /// they read the PageVisibleInMenu and PagePeerOrder properties.
        /// </summary>
        public bool VisibleInMenu { get; set; } = true;
        public int SortIndex { get; set; }

        public PageShortcutType LinkType
        {
            get => this["PageShortcutType"] is PageShortcutType t ? t : PageShortcutType.Normal;
            set => this["PageShortcutType"] = value;
        }

        /// <summary>The target of a Shortcut or FetchData page (property "PageShortcutLink").</summary>
        public PageReference ShortcutLink
        {
            get => this["PageShortcutLink"] as PageReference;
            set => this["PageShortcutLink"] = value;
        }

        public string ExternalURL
        {
            get => this["PageExternalURL"] as string;
            set => this["PageExternalURL"] = value;
        }

        public new PageData CreateWritableClone() => (PageData)base.CreateWritableClone();
    }

    public class MediaData : ContentBase
    {
        public string MimeType { get; set; }
        public new MediaData CreateWritableClone() => (MediaData)base.CreateWritableClone();
    }

    public class ContentFolder : ContentBase
    {
        public new ContentFolder CreateWritableClone() => (ContentFolder)base.CreateWritableClone();
    }

    /// <summary>The core data of a content item that exists (in the tree or the wastebasket).</summary>
    public class ContentCoreData
    {
        public ContentReference ContentLink { get; set; }
        public ContentReference ParentLink { get; set; }
        public Guid ContentGuid { get; set; }
        public string ContentTypeName { get; set; }
        public string MasterLanguage { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class ContentNotFoundException : Exception
    {
        public ContentNotFoundException(ContentReference contentLink, string message = null)
            : base(message ?? "Content with id " + contentLink + " was not found") { ContentLink = contentLink; }
        public ContentReference ContentLink { get; }
    }

    public static class EnumerableExtensions
    {
        /// <summary>A new sequence with the item appended at the end.</summary>
        public static IEnumerable<T> Add<T>(this IEnumerable<T> source, T item) => (source ?? Enumerable.Empty<T>()).Concat(new[] { item });
    }
}
