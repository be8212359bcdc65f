// Stand-in for the EPiServer CMS 12 content API: IContentLoader/IContentRepository, the language
// selection arguments (LanguageSelector, LoaderOptions), IContentEvents and their event arguments,
// the cache removers and the content provider extension point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.Security;

namespace EPiServer.Core
{
    /// <summary>Picks the language branch to load: a given language, optionally falling back to the master language.</summary>
    public class LanguageSelector
    {
        public LanguageSelector(string languageBranch) { LanguageBranch = languageBranch; }

        private LanguageSelector(string languageBranch, bool autoDetect, bool fallbackToMaster)
        {
            LanguageBranch = languageBranch; AutoDetectLanguage = autoDetect; FallbackToMaster = fallbackToMaster;
        }

        /// <summary>The requested language; for AutoDetect the language of the current request.</summary>
        public string LanguageBranch { get; }
        public bool FallbackToMaster { get; }
        internal bool AutoDetectLanguage { get; }

        public static LanguageSelector AutoDetect() => new LanguageSelector(null, true, true);
        public static LanguageSelector AutoDetect(bool enableMasterLanguageFallback) => new LanguageSelector(null, true, enableMasterLanguageFallback);
        public static LanguageSelector Fallback(string languageBranch, bool allowMasterLanguage) => new LanguageSelector(languageBranch, false, allowMasterLanguage);
        public static LanguageSelector MasterLanguage() => new LanguageSelector(null, false, true);
    }

    public abstract class LoaderOption { }

    public class LanguageLoaderOption : LoaderOption
    {
        public CultureInfo Language { get; private set; }
        public bool FallbackToMaster { get; private set; }

        public static LanguageLoaderOption FallbackWithMaster(CultureInfo language = null) => new LanguageLoaderOption { Language = language, FallbackToMaster = true };
        public static LanguageLoaderOption Specific(CultureInfo language) => new LanguageLoaderOption { Language = language };
        public static LanguageLoaderOption MasterLanguage() => new LanguageLoaderOption { FallbackToMaster = true };

        internal LanguageSelector ToSelector() =>
            Language == null ? LanguageSelector.AutoDetect(FallbackToMaster) : LanguageSelector.Fallback(Language.Name, FallbackToMaster);
    }

    public class LoaderOptions : IEnumerable<LoaderOption>
    {
        private readonly List<LoaderOption> _options = new List<LoaderOption>();
        public void Add(LoaderOption option) => _options.Add(option);
        public T Get<T>() where T : LoaderOption => _options.OfType<T>().LastOrDefault();
        public IEnumerator<LoaderOption> GetEnumerator() => _options.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        internal LanguageSelector ToSelector() => Get<LanguageLoaderOption>()?.ToSelector() ?? LanguageSelector.AutoDetect();
    }

    [Flags]
    public enum SaveAction { None = 0, Save = 1, CheckIn = 2, Publish = 3, Reject = 4, CheckOut = 5, Schedule = 6, ActionMask = 0xFF }

    public class ContentEventArgs : EventArgs
    {
        public ContentEventArgs(ContentReference contentLink, IContent content = null) { ContentLink = contentLink; Content = content; }
        public ContentReference ContentLink { get; set; }
        public IContent Content { get; set; }
        public ContentReference TargetLink { get; set; }
        public SaveAction Action { get; set; }
    }

    public class SaveContentEventArgs : ContentEventArgs
    {
        public SaveContentEventArgs(ContentReference contentLink, IContent content, SaveAction action) : base(contentLink, content) { Action = action; }
    }

    public class MoveContentEventArgs : ContentEventArgs
    {
        public MoveContentEventArgs(ContentReference contentLink, IContent content, ContentReference targetLink, ContentReference originalParent)
            : base(contentLink, content) { TargetLink = targetLink; OriginalParent = originalParent; }
        public ContentReference OriginalParent { get; }
        public IEnumerable<ContentReference> Descendents { get; set; } = new List<ContentReference>();
    }

    /// <summary>Raised for page moves (a MoveContentEventArgs whose parents are page references).</summary>
    public class MovePageEventArgs : MoveContentEventArgs
    {
        public MovePageEventArgs(ContentReference contentLink, IContent content, ContentReference targetLink, ContentReference originalParent)
            : base(contentLink, content, targetLink, originalParent) { }
        public new PageReference OriginalParent => base.OriginalParent is null ? null : new PageReference(base.OriginalParent);
    }

    public class DeleteContentEventArgs : ContentEventArgs
    {
        public DeleteContentEventArgs(ContentReference contentLink, IContent content, IList<ContentReference> deletedDescendents)
            : base(contentLink, content) { DeletedDescendents = deletedDescendents; }
        public IList<ContentReference> DeletedDescendents { get; }
    }

    public class ContentLanguageEventArgs : ContentEventArgs
    {
        public ContentLanguageEventArgs(ContentReference contentLink, IContent content, string languageBranch) : base(contentLink, content) { LanguageBranch = languageBranch; }
        public string LanguageBranch { get; }
    }

    public interface IContentCacheRemover
    {
        void Remove(ContentReference contentLink);
    }

    public interface IContentCacheListingRemover
    {
        void RemoveListing(ContentReference contentLink);
        void RemoveSegment(ContentReference parentLink, string urlSegment);
    }

    public interface IContentCoreDataLoader
    {
        /// <summary>The item's core data, or null when no item has that id.</summary>
        ContentCoreData Load(int contentId);
    }

    /// <summary>
    /// Content that another system owns (e.g. the Commerce catalog): references with
    /// <see cref="ContentReference.ProviderName"/> equal to <see cref="ProviderKey"/> are loaded from it.
    /// Register an implementation with [ServiceConfiguration(typeof(ContentProvider))].
    /// </summary>
    public abstract class ContentProvider
    {
        public abstract string ProviderKey { get; }
        /// <summary>The item in the given language (null = master), or null when it has no such branch.</summary>
        public abstract IContent Load(ContentReference contentLink, string language);
        public abstract IEnumerable<ContentReference> LoadChildrenReferences(ContentReference contentLink);
        /// <summary>The item's master language (used for the fallback of language selectors).</summary>
        public virtual string MasterLanguage(ContentReference contentLink) => (Load(contentLink, null) as ILocale)?.Language?.Name;
        public virtual IEnumerable<string> Languages(ContentReference contentLink) =>
            (Load(contentLink, null) as ILocalizable)?.ExistingLanguages?.Select(c => c.Name) ?? Enumerable.Empty<string>();
        /// <summary>The item's URL path below the language segment (e.g. "catalog/clothes/shirt/"), or null when it has no URL.</summary>
        public virtual string GetRoutePath(ContentReference contentLink, string language) => null;
        /// <summary>The item that a URL path below the language segment addresses in the language, or null.</summary>
        public virtual ContentReference Route(IList<string> segments, string language) => null;
        /// <summary>Whether IContentRepository.Move may move the item to the destination (checked before the move events).</summary>
        public virtual bool CanMove(ContentReference contentLink, ContentReference destination) => false;
        public virtual void Move(ContentReference contentLink, ContentReference destination) =>
            throw new NotSupportedException("Provider '" + ProviderKey + "' does not move content");
        /// <summary>The item's versions (IContentVersionRepository.List); Load of a version's link gives that version.</summary>
        public virtual IEnumerable<ContentVersion> ListVersions(ContentReference contentLink) =>
            Enumerable.Empty<ContentVersion>();
        /// <summary>Stores the content's language branch as its new published version.</summary>
        public virtual void Publish(IContent content) =>
            throw new NotSupportedException("Provider '" + ProviderKey + "' does not save content");
    }
}

namespace EPiServer
{
    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContentData;
        T Get<T>(ContentReference contentLink, LanguageSelector selector) where T : IContentData;
        T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        T Get<T>(ContentReference contentLink, LoaderOptions settings) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, LanguageSelector selector, out T content) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, CultureInfo language, out T content) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, LanguageSelector selector) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, LanguageSelector selector, int startIndex, int maxRows) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, LoaderOptions settings) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        IEnumerable<ContentReference> GetDescendents(ContentReference contentLink);
        IEnumerable<IContent> GetAncestors(ContentReference contentLink);
        IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, LanguageSelector selector);
        IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, CultureInfo language);
        IEnumerable<IContent> GetItems(IEnumerable<ContentReference> contentLinks, LoaderOptions settings);
    }

    public interface IContentRepository : IContentLoader
    {
        IEnumerable<T> GetLanguageBranches<T>(ContentReference contentLink) where T : IContentData;
        /// <summary>A new, unsaved item of type T under the parent, in the master (or given) language.</summary>
        T GetDefault<T>(ContentReference parentLink) where T : IContentData;
        T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContentData;
        /// <summary>A new, unsaved language branch of an existing item, copied from its master branch.</summary>
        T CreateLanguageBranch<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        ContentReference Save(IContent content, SaveAction action);
        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
        ContentReference Move(ContentReference contentLink, ContentReference destination);
        ContentReference Move(ContentReference contentLink, ContentReference destination, AccessLevel requiredSourceAccess, AccessLevel requiredDestinationAccess);
        void MoveToWastebasket(ContentReference contentLink);
        void MoveToWastebasket(ContentReference contentLink, string deletedBy);
        /// <summary>The editor's Restore: moves an item from the wastebasket back under the parent it was deleted from.</summary>
        ContentReference Restore(ContentReference contentLink);
        void Delete(ContentReference contentLink, bool forceDelete);
        void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access);
        void DeleteLanguageBranch(ContentReference contentLink, string languageBranch);
        void DeleteLanguageBranch(ContentReference contentLink, string languageBranch, AccessLevel access);
    }

    public interface IContentEvents
    {
        event EventHandler<ContentEventArgs> CreatingContent;
        event EventHandler<ContentEventArgs> CreatedContent;
        event EventHandler<ContentEventArgs> SavingContent;
        event EventHandler<ContentEventArgs> SavedContent;
        event EventHandler<ContentEventArgs> PublishingContent;
        event EventHandler<ContentEventArgs> PublishedContent;
        event EventHandler<ContentEventArgs> MovingContent;
        event EventHandler<ContentEventArgs> MovedContent;
        event EventHandler<ContentEventArgs> DeletingContent;
        event EventHandler<ContentEventArgs> DeletedContent;
        event EventHandler<ContentEventArgs> DeletingContentLanguage;
        event EventHandler<ContentEventArgs> DeletedContentLanguage;
    }
}
