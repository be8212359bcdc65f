/*
 * Keeps a store of redirect entries in step with CMS content changes by hooking content events and
 * the site definition event when the module initializes. When a folder is renamed, a page or media
 * item's URL segment changes on publish, or content is moved or deleted, handlers take the item's
 * descendants, turn them into URL entries with a 301 or 410 status through _urlProvider, strip
 * protocol and host through _urlFormatter, and save them. After a page or other routable content
 * is moved, the stored entries are reconciled: entries that now match the live address are
 * deleted, 301s are pointed at the new address, and CMS listing caches are cleared. Content from a
 * named provider is passed to an IEventHandler when one is already registered. The attached flags
 * make Initialize subscribe each group of handlers once and make Uninitialize detach only what was
 * attached, and each content-event handler returns early when GlobalSettings turns handling or
 * event handlers off.
 */
using System;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework;
using EPiServer.Logging;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Helpers;
using EPiServer.DataAbstraction;
using EPiServer.Web;
using EPiServer.Web.Routing;
using System.Collections.Generic;
using Braverio.SeoManager.Logic.Common.Configuration.Global;

namespace Braverio.SeoManager.Logic.Initialization
{
    /// <summary>
    /// Responsible for initializing the site events
    /// </summary>
    [ModuleDependency(
        typeof(EPiServer.Web.InitializationModule),
        typeof(EPiServer.ServiceLocation.ServiceContainerInitialization))]
    public class PageEventsModule : IInitializableModule
    {
        static ILogger _log = LogManager.GetLogger(typeof(PageEventsModule));

        /// <summary>
        /// These are resolved from the service locator in Initialize before any event handler is
        /// attached, so the handlers use them without null checks.
        /// </summary>
        ISiteProvider _siteProvider;
        IUrlProvider _urlProvider;
        IUrlFormatter _urlFormatter;
        IContentService _contentService;

        /// <summary>
        /// Each flag guards one group of subscriptions. Initialize tests it before attaching, so a
        /// second Initialize on the same instance does not subscribe twice, and Uninitialize reads
        /// it to decide what to detach.
        /// </summary>
        private bool _eventDeletedPageAttached, _eventDeletedPageLanguagePageAttached, _eventMovingPageAttached, _eventMovedPageAttached, _eventPublishingPageAttached, _siteDefinitonChangeAttached;

        public void Initialize(EPiServer.Framework.Initialization.InitializationEngine context)
        {
            // This only logs. Initialization goes on and the handlers are still attached, because
            // each handler checks the same settings again when its event fires.
            if (!GlobalSettings.SeoManagerShouldHandleRequests)
            {
                _log.Debug("SEO Toolbox is inactive either by user settings or by license");
            }

            _siteProvider = ServiceLocator.Current.GetInstance<ISiteProvider>();
            _urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            _urlFormatter = ServiceLocator.Current.GetInstance<IUrlFormatter>();
            _contentService = ServiceLocator.Current.GetInstance<IContentService>();

            // Definitions are loaded once up front. The change handler below reloads them later
            // whenever a site definition changes.
            SiteDefinitionHelper.LoadDefinitions();
            if (!_siteDefinitonChangeAttached)
            {
                ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>().SiteDefinitionChanged += PageEventsModule_SiteDefinitionChanged;
                _siteDefinitonChangeAttached = true;
            }

            // PublishingContent gets two handlers: InstancePublishingPage deals only with
            // PageData, and Instance_PublishingContent with everything else. SavingContent is
            // attached under the same flag, so it is detached together with them.
            var contentEvents = context.Locate.Advanced.GetInstance<IContentEvents>();
            if (!_eventPublishingPageAttached)
            {

                contentEvents.PublishingContent += InstancePublishingPage;
                contentEvents.PublishingContent += Instance_PublishingContent;
                contentEvents.SavingContent += Instance_SavingContent;
                _eventPublishingPageAttached = true;
            }
            if (!_eventDeletedPageAttached)
            {
                // Both handlers run on every delete. InstanceDeletingPage archives any local
                // content by ID, while InstanceDeletingContent archives local non-page content and
                // forwards provider content to IEventHandler.
                contentEvents.DeletingContent += InstanceDeletingPage;
                contentEvents.DeletingContent += InstanceDeletingContent;
                _eventDeletedPageAttached = true;
            }


            if (!_eventDeletedPageLanguagePageAttached)
            {
                contentEvents.DeletedContentLanguage += InstanceDeletedPageLanguage;
                _eventDeletedPageLanguagePageAttached = true;
            }

            if (!_eventMovingPageAttached)
            {
                // MovingContent fires before the move, while the old URLs still resolve.
                // Instance_MovingPage covers pages, and Instance_MovingContent covers non-page and
                // provider content.
                contentEvents.MovingContent += Instance_MovingPage;
                contentEvents.MovingContent += Instance_MovingContent;
                _eventMovingPageAttached = true;
            }
            if (!_eventMovedPageAttached)
            {
                // MovedContent fires after the move. Here pages and other routable content
                // reconcile the entries written during the moving step against their new
                // addresses.
                contentEvents.MovedContent += Instance_MovedPage;
                contentEvents.MovedContent += Instance_MovedContent;
                _eventMovedPageAttached = true;
            }

            _log.Debug("BraverioSeoUrlPageModule init.");
        }

        private void PageEventsModule_SiteDefinitionChanged(object sender, EventArgs e)
        {
            // Changes are checked before the definitions are reloaded, so the check runs against
            // the previously loaded set.
            SiteDefinitionHelper.CheckDefinitionsChanges();
            SiteDefinitionHelper.LoadDefinitions();
        }

        #region Episerver Events
        /// <summary>
        /// Exceptions are logged and not rethrown here so a failed redirect write never blocks the save itself.
        /// </summary>
        private void Instance_SavingContent(object sender, ContentEventArgs e)
        {
            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                    return;

                //check if content is a folder
                if (e.Content is ContentFolder)
                {
                    //check if name actually changed. 
                    var folder = ServiceLocator.Current.GetInstance<IContentLoader>().Get<ContentFolder>(e.ContentLink);
                    // The loaded folder holds the name as it was before this save, while e.Content
                    // carries the incoming name. A change such as "Images" to "Photos" therefore
                    // triggers 301 entries for everything below the folder.
                    if (folder != null && e.Content != null && e.Content.Name != folder.Name)
                    {
                        //name changed, so update all urls
                        var allDescendents = _contentService.GetDescendents(e.Content.ContentLink, true);
                        // This runs in SavingContent, before the new name is stored, so the URLs
                        // generated for the descendants are the ones about to be replaced.
                        var urlList = _urlProvider.CreateUrlDatasForPages(allDescendents, Constants.PERMANENT_REDIRECT_301).ToList();
                        foreach (var url in urlList)
                        {
                            // The entries are changed in place, and the bool result is ignored
                            // here. The stored request and redirect URLs end up as paths without
                            // scheme or host.
                            _urlFormatter.RemoveProtocolAndHost(url);
                        }
                        _urlProvider.SaveUrlDatas(urlList, false, true);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Instance_SavingContent", ex);
            }
        }

        private void Instance_PublishingContent(object sender, ContentEventArgs e)
        {
            try
            {
                // Pages return here because InstancePublishingPage handles them. This handler
                // deals only with non-page content.
                if (!GlobalSettings.SeoManagerShouldHandleRequests || e.Content is PageData || GlobalSettings.DisableEventsHandlers)
                {
                    return;
                }

                // Content from a named provider is forwarded only when an IEventHandler instance
                // already exists. Otherwise nothing is recorded for it.
                if (e.ContentLink.ProviderName != null)
                {
                    IEventHandler eventHandler;
                    if (ServiceLocator.Current.TryGetExistingInstance(out eventHandler))
                    {
                        eventHandler.PublishObject(e.ContentLink, e.Content);
                    }
                }
                else if (!ContentReference.IsNullOrEmpty(e.ContentLink))
                {
                    // Of local non-page content, only media is checked for a changed route
                    // segment. Blocks and other types publish without writing any entries.
                    if (e.Content is MediaData) //check for media only

                    {
                        var contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
                        var newContent = contentLoader.Get<MediaData>(e.ContentLink);

                        if (newContent == null) return;

                        // The last version in the list with Published status and the same language
                        // as the loaded media supplies the segment to compare against.
                        var publishedVersion = ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(e.ContentLink).LastOrDefault(p => p.Status == VersionStatus.Published && p.LanguageBranch == newContent.Language.Name);
                        if (publishedVersion != null)
                        {
                            var oldContent = contentLoader.Get<IContent>(publishedVersion.ContentLink) as MediaData;
                            // Entries are written only when the segment differs, for example an
                            // item whose route segment goes from "logo.png" to "brand.png".
                            // Publishing media with its segment unchanged writes nothing.
                            if (oldContent != null && newContent != null && newContent.RouteSegment != oldContent.RouteSegment)
                            {
                                var allDescendents = _contentService.GetDescendents(newContent.ContentLink, true);
                                var urlList = _urlProvider.CreateUrlDatasForPages(allDescendents, Constants.PERMANENT_REDIRECT_301).ToList();
                                foreach (var url in urlList)
                                {
                                    _urlFormatter.RemoveProtocolAndHost(url);
                                }
                                _urlProvider.SaveUrlDatas(urlList, false, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Instance_PublishingContent", ex);
            }
        }

        private void Instance_MovingPage(object sender, ContentEventArgs e)
        {

            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                {
                    _log.Debug("SEO Toolbox is inactive either by user settings or by license");
                    return;
                }



                var moveArgs = e as MoveContentEventArgs;
                // Only local pages whose target parent differs from the original parent are
                // handled. A reorder under the same parent has equal IDs and is skipped.
                if (e.ContentLink.ProviderName == null
                    && e.Content is PageData
                    && moveArgs != null && e.TargetLink.ID != moveArgs.OriginalParent.ID)
                {
                    var httpStatus = Constants.PERMANENT_REDIRECT_301;
                    // A move into the waste basket is treated as a deletion: entries get 410
                    // instead of 301, and the page is archived first.
                    if (e.TargetLink == ContentReference.WasteBasket)
                    {
                        httpStatus = Constants.GONE_410;
                        _urlProvider.ArchivePage(e.ContentLink.ID);
                    }

                    // A move out of the waste basket is a restore, so no new entries are written
                    // here. Instance_MovedPage turns the earlier 410 entries into 301s after the
                    // move.
                    var isArchivedData = moveArgs != null && moveArgs.OriginalParent.ID == ContentReference.WasteBasket.ID;
                    if (!isArchivedData)
                    {
                        var allDescendents = _contentService.GetDescendents(e.ContentLink, true);
                        var urlList = _urlProvider.CreateUrlDatasForPages(allDescendents, httpStatus).ToList();
                        foreach (var url in urlList)
                        {
                            _urlFormatter.RemoveProtocolAndHost(url);
                        }
                        _urlProvider.SaveUrlDatas(urlList, false, true);
                    }

                }
            }
            catch (Exception ex)
            {
                _log.Error("Instance_MovingPage", ex);
            }
        }

        private void Instance_MovedPage(object sender, ContentEventArgs e)
        {

            try
            {

                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                {
                    _log.Debug("SEO Toolbox is inactive either by user settings or by license");
                    return;
                }


                // The cast here is to MovePageEventArgs, while the moving handler casts to
                // MoveContentEventArgs. If the cast yields null, the condition below is false and
                // nothing happens.
                var moveArgs = e as MovePageEventArgs;
                // Moves into the waste basket are excluded because their 410 entries were already
                // written during the moving step.
                if (e.ContentLink.ProviderName == null
                    && e.TargetLink != ContentReference.WasteBasket
                    && moveArgs != null && e.TargetLink.ID != ((ContentReference)moveArgs.OriginalParent).ID)
                {
                    // The moved page's cache entry and child listing are removed before its
                    // descendants are read, so the URLs built next are not taken from cached data
                    // of the old position.
                    var cacheRemover = ServiceLocator.Current.GetInstance<IContentCacheRemover>();
                    var contentListingRemover = ServiceLocator.Current.GetInstance<IContentCacheListingRemover>();

                    cacheRemover.Remove(e.ContentLink);
                    contentListingRemover.RemoveListing(e.ContentLink);
                    var allDescendents = _contentService.GetDescendents(e.ContentLink, true);
                    // The segmented variant is used here. Each resulting entry's Language also
                    // narrows the lookup of stored entries below.
                    var urlList = _urlProvider.CreateSegmentedUrlDatasForPages(allDescendents, Constants.PERMANENT_REDIRECT_301);

                    // True when the page came back from the waste basket. In that case its 410
                    // entries are reworked instead of its 301s.
                    var isArchivedData = moveArgs != null && ((ContentReference)moveArgs.OriginalParent).ID == ContentReference.WasteBasket.ID;
                    foreach (var url in urlList)
                    {
                        // This fetches every stored entry for the same node and language,
                        // including those written moments ago by Instance_MovingPage.
                        var datas = _urlProvider.GetUrlData(
                            new SearchUrlRequest { NodeId = url.NodeId, PageProvider = null, SpecifyPageProvider = true, LanguageId = url.Language }).ToList();
                        foreach (var data in datas)
                        {
                            if (isArchivedData)
                            {
                                if (data.HttpStatus == Constants.GONE_410)
                                {
                                    // A 410 entry for an old address becomes a 301 to the restored
                                    // page; an entry equal to the new address, with or without the
                                    // "/" + language prefix and trailing slash, is deleted so the live URL is not
                                    // marked gone.
                                    if (string.Compare(data.RequestUrl.TrimEnd('/'), url.RequestUrl, true) != 0 &&
                                        string.Compare(data.RequestUrl.TrimEnd('/'), "/" + url.Language + url.RequestUrl, true) != 0)
                                    {
                                        data.HttpStatus = Constants.PERMANENT_REDIRECT_301;
                                        _urlProvider.SaveUrlData(data);
                                    }
                                    else
                                    {
                                        _urlProvider.DeleteUrlData(data.ObjectId);
                                    }
                                }
                            }
                            else
                            {
                                // For a normal move only 301 entries are touched. Entries with
                                // other statuses are left as they are.
                                if (data.HttpStatus == Constants.PERMANENT_REDIRECT_301)
                                {
                                    // An entry whose request URL equals the page's new address
                                    // would redirect the live page away. For example, after moving
                                    // /news/x to /blog/x and back, the 301 for /news/x is deleted.
                                    if (data.RequestUrl.Equals(url.RequestUrl, StringComparison.InvariantCultureIgnoreCase))
                                    {


                                        _urlProvider.DeleteUrlData(data.ObjectId);
                                    }
                                    else
                                    {
                                        bool shouldSave = false;
                                        // Older redirects are pointed straight at the new address
                                        // so they do not chain. For example, /old → /mid becomes
                                        // /old → /new after the page moves to /new.
                                        if (data.RedirectUrl != url.RequestUrl)
                                        {
                                            shouldSave = true;
                                            data.RedirectUrl = url.RequestUrl;
                                        }


                                        // A true result means the formatter changed the entry,
                                        // which also calls for a save.
                                        if (_urlFormatter.RemoveProtocolAndHost(data))
                                        {
                                            shouldSave = true;
                                        }

                                        // After repointing, an entry that would redirect to itself
                                        // is removed instead of saved.
                                        if (data.RequestUrl.Equals(data.RedirectUrl, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            _urlProvider.DeleteUrlData(data.ObjectId);
                                        }
                                        else if (shouldSave)
                                        {
                                            _urlProvider.SaveUrlData(data);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // For each page among the descendants, its segment's listing cache is cleared
                    // under the new parent. Under the original parent it is cleared too, unless
                    // that parent was empty or the waste basket.
                    foreach (var content in allDescendents)
                    {
                        var page = content as PageData;
                        if (page != null)
                        {
                            contentListingRemover.RemoveSegment(e.TargetLink, page.URLSegment);
                            if (moveArgs != null && !ContentReference.IsNullOrEmpty((ContentReference)moveArgs.OriginalParent) && (ContentReference)moveArgs.OriginalParent != ContentReference.WasteBasket)
                            {
                                contentListingRemover.RemoveSegment((ContentReference)moveArgs.OriginalParent, page.URLSegment);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Instance_MovedPage", ex);
            }
        }

        private void Instance_MovedContent(object sender, ContentEventArgs e)
        {

            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                {
                    _log.Debug("SEO Toolbox is inactive either by user settings or by license");
                    return;
                }

                // Only local routable non-page content, such as media, that was moved somewhere
                // other than the waste basket is handled here.
                if (e.ContentLink.ProviderName == null
                    && e.TargetLink != ContentReference.WasteBasket
                    && !(e.Content is PageData)
                    && e.Content is IRoutable)
                {
                    var allDescendents = _contentService.GetDescendents(e.ContentLink, true);
                    // These entries are built after the move, so they carry the new addresses.
                    // They are used only to find stale stored entries and are never saved.
                    var urlList = _urlProvider.CreateUrlDatasForPages(allDescendents, Constants.PERMANENT_REDIRECT_301).ToList();

                    foreach (var url in urlList)
                    {
                        _urlFormatter.RemoveProtocolAndHost(url);
                    }

                    var moveArgs = e as MoveContentEventArgs;
                    var isArchivedData = false;
                    // A move out of the waste basket marks a restore, which also removes the
                    // node's 410 entries below.
                    if (moveArgs != null && moveArgs.OriginalParent == ContentReference.WasteBasket)
                    {
                        isArchivedData = true;
                    }
                    foreach (var url in urlList)
                    {
                        var datas = _urlProvider.GetUrlData(
                            new SearchUrlRequest { NodeId = url.NodeId, PageProvider = null, SpecifyPageProvider = true }).ToList();
                        foreach (var data in datas)
                        {
                            // This deletes 301s whose request URL equals the new address and, on a
                            // restore, every 410 for the node. Unlike the page path, the search is
                            // not narrowed by language.
                            if ((data.HttpStatus == Constants.PERMANENT_REDIRECT_301 && data.RequestUrl.Equals(url.RequestUrl, StringComparison.InvariantCultureIgnoreCase)) ||
                                (isArchivedData && data.HttpStatus == Constants.GONE_410))
                            {
                                _urlProvider.DeleteUrlData(data.ObjectId);
                            }
                        }
                    }
                    // Only the segment under the target parent is cleared, not the one under the
                    // original parent.
                    ServiceLocator.Current.GetInstance<IContentCacheListingRemover>().RemoveSegment(e.TargetLink, ((e.Content) as IRoutable).RouteSegment);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Instance_MovedContent", ex);
            }
        }

        private void Instance_MovingContent(object sender, ContentEventArgs e)
        {


            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                {
                    _log.Debug("SEO Toolbox is inactive either by user settings or by license");
                    return;
                }

                // Provider content moved anywhere but the waste basket is forwarded to MoveObject.
                // Provider content moved into the waste basket also fails the next condition, so
                // nothing is done for it.
                if (e.ContentLink.ProviderName != null && e.TargetLink != ContentReference.WasteBasket)
                {
                    IEventHandler eventHandler;
                    if (ServiceLocator.Current.TryGetExistingInstance(out eventHandler))
                    {
                        eventHandler.MoveObject(e.ContentLink);
                    }
                }
                else if (e.ContentLink.ProviderName == null
                      && !(e.Content is PageData)
                       && !ContentReference.IsNullOrEmpty(e.ContentLink))
                {
                    var httpStatus = Constants.PERMANENT_REDIRECT_301;
                    // As with pages, a move into the waste basket means 410 entries and archiving
                    // the content's existing entries.
                    if (e.TargetLink == ContentReference.WasteBasket)
                    {
                        httpStatus = Constants.GONE_410;
                        _urlProvider.ArchivePage(e.ContentLink.ID);
                    }


                    // This restore check runs after the archive step, so it only stops the writing
                    // of new entries.
                    if (e is MoveContentEventArgs && (e as MoveContentEventArgs).OriginalParent == ContentReference.WasteBasket)
                    {
                        //Ignoring paste operation as here we don't need to update the urls.
                        return;
                    }
                    var allDescendents = _contentService.GetDescendents(e.ContentLink, true);
                    var urlList = _urlProvider.CreateUrlDatasForPages(allDescendents, httpStatus).ToList();
                    foreach (var url in urlList)
                    {
                        _urlFormatter.RemoveProtocolAndHost(url);
                    }
                    // Entries are saved before the move completes, while the generated URLs still
                    // reflect the old location.
                    _urlProvider.SaveUrlDatas(urlList, false, true);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Instance_MovingContent", ex);
            }
        }

        private void ClearSeoManagerCache(string siteId)
        {
            _urlProvider.ClearCacheForUrlProvider();
        }

        /// <summary>
        /// This archives the stored entries for one language of a local page when that language
        /// version is deleted. It has no try/catch, so an exception from the providers reaches the
        /// caller of the CMS event.
        /// </summary>
        protected void InstanceDeletedPageLanguage(object sender, ContentEventArgs e)
        {
            if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
            {
                _log.Debug("SEO Toolbox is inactive either by user settings or by license");
            }
            else if (e.ContentLink.ProviderName == null && e.Content is PageData)
            {
                var siteDefinition = _siteProvider.GetSiteDefinition(e.ContentLink);
                var siteName = siteDefinition.Name;
                var pageId = e.ContentLink.ID;
                _urlProvider.ArchivePageLanguage(pageId, ((PageData)e.Content).Language.Name);
            }
        }

        /// <summary>
        /// When a page's URL segment changes on publish, this writes 301 entries for the page and
        /// its descendants in the published language.
        /// </summary>
        private void InstancePublishingPage(object sender, ContentEventArgs e)
        {
            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || !(e.Content is PageData) || GlobalSettings.DisableEventsHandlers)
                {
                    return;
                }

                var contentLoader = ServiceLocator.Current.GetInstance<IContentLoader>();
                // A reference built from the ID alone carries no version, so the loader returns
                // the currently published page rather than the version being published.
                var publishedPageReference = new ContentReference(e.ContentLink.ID);
                if (!ContentReference.IsNullOrEmpty(publishedPageReference))
                {
                    var page = e.Content as PageData;
                    var selector = new LanguageSelector(page.Language.Name);
                    var publishedPage = contentLoader.Get<PageData>(publishedPageReference, selector);
                    // The published segment is compared with the incoming one. For example,
                    // "about" changing to "about-us" triggers entries, while a publish with the
                    // same segment writes nothing.
                    if (publishedPage != null && publishedPage.URLSegment != page.URLSegment)
                    {
                        // The language selector limits the descendants, and therefore the entries,
                        // to the language being published.
                        var allDescendents = _contentService.GetDescendents(publishedPage.PageLink, true, selector);
                        var urlList = _urlProvider.CreateUrlDatasForPages(allDescendents, Constants.PERMANENT_REDIRECT_301).ToList();
                        foreach (var url in urlList)
                        {
                            _urlFormatter.RemoveProtocolAndHost(url);
                        }
                        _urlProvider.SaveUrlDatas(urlList, false, true);
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("InstancePublishingPage", ex);
            }
        }

        /// <summary>
        /// This runs before the delete, so entries for local content are archived by ID while the
        /// content still exists. Provider content is skipped here and handled in
        /// InstanceDeletingContent.
        /// </summary>
        protected void InstanceDeletingPage(object sender, ContentEventArgs e)
        {

            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                {
                    _log.Debug("SEO Toolbox is inactive either by user settings or by license");
                    return;
                }


                // The site definition and name read below are not used further; only the page ID
                // reaches ArchivePage.
                if (e.ContentLink.ProviderName == null)
                {
                    var siteDefinition = _siteProvider.GetSiteDefinition(e.ContentLink);
                    var siteName = siteDefinition.Name;
                    var pageId = e.ContentLink.ID;

                    _log.Debug(string.Format("Execute EpiUrlGenerator.ArchivePage({0}).", pageId));
                    _urlProvider.ArchivePage(pageId);
                }
            }
            catch (Exception ex)
            {
                _log.Error("InstanceDeletingPage", ex);
            }
        }

        protected void InstanceDeletingContent(object sender, ContentEventArgs e)
        {
            try
            {
                if (!GlobalSettings.SeoManagerShouldHandleRequests || GlobalSettings.DisableEventsHandlers)
                {
                    _log.Debug("SEO Toolbox is inactive either by user settings or by license");
                    return;
                }

                if (e.ContentLink.ProviderName == null)
                {
                    // Local non-page content is archived by ID. Empty references are skipped.
                    if (!(e.Content is PageData) && !ContentReference.IsNullOrEmpty(e.ContentLink))
                    {
                        var siteDefinition = _siteProvider.GetSiteDefinition(e.ContentLink);
                        var siteName = siteDefinition.Name;
                        _urlProvider.ArchivePage(e.ContentLink.ID);
                    }
                }
                else
                {
                    // Errors from the provider handler are swallowed by this inner catch and are
                    // not logged, unlike those caught by the outer block.
                    try
                    {
                        IEventHandler eventHandler;
                        if (ServiceLocator.Current.TryGetExistingInstance(out eventHandler))
                        {
                            eventHandler.ArchivePage(e.ContentLink);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("InstanceDeletingContent", ex);
            }
        }
        #endregion

        #region IInitializableModule Members

        /// <summary>
        /// This detaches with the same method references and groups used in Initialize, and only
        /// where the matching flag shows the group was attached.
        /// </summary>
        public void Uninitialize(EPiServer.Framework.Initialization.InitializationEngine context)
        {
            var contentEvents = context.Locate.Advanced.GetInstance<IContentEvents>();
            if (_eventPublishingPageAttached)
            {
                contentEvents.PublishingContent -= InstancePublishingPage;
                contentEvents.PublishingContent -= Instance_PublishingContent;
                contentEvents.SavingContent -= Instance_SavingContent;
            }
            if (_eventDeletedPageAttached)
            {
                contentEvents.DeletingContent -= InstanceDeletingPage;
                contentEvents.DeletingContent -= InstanceDeletingContent;
            }

            if (_eventDeletedPageLanguagePageAttached)
            {
                contentEvents.DeletedContentLanguage -= InstanceDeletedPageLanguage;
            }
            if (_eventMovingPageAttached)
            {
                contentEvents.MovingContent -= Instance_MovingPage;
                contentEvents.MovingContent -= Instance_MovingContent;
            }
            if (_eventMovedPageAttached)
            {
                contentEvents.MovedContent -= Instance_MovedPage;
                contentEvents.MovedContent -= Instance_MovedContent;
            }
            if (_siteDefinitonChangeAttached)
            {
                ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>().SiteDefinitionChanged -= PageEventsModule_SiteDefinitionChanged;
            }

            _log.Debug("BraverioSeoUrlPageModule Uninitialize.");
        }

        public void Preload(string[] parameters)
        {
        }
        #endregion
    }
}
