/*
 * Keeps the SEO manager's URL table in step with catalog changes. ArchivePage, PublishObject and
 * MoveObject gather an item with its descendants, build UrlData entries through
 * CreateUrlDatasForPages, and save them through the URL provider: 410 for archived items and 301
 * for renamed or moved ones. CreateMultipleUrlDatasForNode then adds entries for the other
 * categories an item is linked to and rewrites the descendants' paths under each of them. For a
 * 301 it also points earlier redirects at the new segment. CleanUrl turns every URL these methods
 * build into a host-free path, and GetParentID finds an entry's first relation parent.
 */
using EPiServer;
using EPiServer.Commerce.Catalog;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Commerce.Logic.Common;
using Braverio.SeoManager.Commerce.Models;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Braverio.SeoManager.Commerce.Logic.Common
{
    public class CommerceEventHandler : IEventHandler
    {
        private readonly IContentRepository _contentRepository;
        /// <summary>
        /// _urlRepository is only read, to find existing entries; _urlProvider archives entries and
        /// saves new or changed ones.
        /// </summary>
        IUrlProvider _urlProvider;
        IUrlRepository _urlRepository;
        private readonly IContentService _contentService;
        private readonly ISiteProvider _siteProvider;
        IRelationRepository _relationRepository;

        public CommerceEventHandler(IContentRepository contentRepository, IUrlProvider urlProvider, IContentService contentService, ISiteProvider siteProvider, IUrlRepository urlRepository, IRelationRepository relationRepository)
          
        {
            _contentRepository = contentRepository;
            _urlProvider = urlProvider;
            _contentService = contentService;
            _siteProvider = siteProvider;
            this._urlRepository = urlRepository;
            this._relationRepository = relationRepository;

        }

        /// <summary>
        /// Archives the existing commerce entries of the item and of every descendant. It then
        /// stores 410 entries for all their language versions, SEO URIs included, and 410 entries
        /// for the item's paths under its other categories.
        /// </summary>
        public void ArchivePage( ContentReference contentLink)
        {
            IEnumerable<ContentReference> allChildren = _contentRepository.GetDescendents( contentLink);
            // The item itself is appended after its descendants. Later code looks for the item's
            // own entries after those of its descendants, so this order matters.
            allChildren = allChildren.Add(contentLink);          
            foreach (var node in allChildren)
            {
                // Only entries registered under the commerce page provider match, so entries of
                // other providers with the same node ID stay as they are.
                var urlsToArchive = _urlRepository.GetUrlDatas(new SearchUrlRequest
                {
                    NodeId = node.ID.ToString(),
                    SpecifyPageProvider =true,
                    PageProvider = CommerceConstants.PageProvider
                }).ToList();
                _urlProvider.ArchiveUrls(urlsToArchive);
            }
            // Every language version is collected, so each node yields one master-URL entry per
            // language plus one per non-empty SEO URI.
            var allPages = new List<IContent>();
            foreach (var nodeReference in allChildren)
            {
                allPages.AddRange(_contentService.GetContentLanguageVersions(nodeReference));
            }
            // allChildUrls is a lazy iterator: each pass over it, here and in
            // CreateMultipleUrlDatasForNode, repeats the language, URL and site lookups.
            IEnumerable<UrlData> allChildUrls = CreateUrlDatasForPages(allPages, Constants.GONE_410, true);
            _urlProvider.SaveUrlDatas(allChildUrls,false,true);           
            // With no new segment the category entries get a null RedirectUrl. The 301 follow-up
            // pass is skipped because the status is 410.
            CreateMultipleUrlDatasForNode(_contentRepository.Get<IContent>(contentLink), Constants.GONE_410,null, allChildUrls);
        }

        /// <summary>
        /// Yields, for each content version, its master URL in that version's language and, when
        /// addSeoUri is set, its SEO URI, both with the given status. SEO URI entries are marked
        /// CanBeRedirected, which CreateMultipleUrlDatasForNode uses to tell them apart from
        /// path-based entries.
        /// </summary>
        IEnumerable<UrlData> CreateUrlDatasForPages(IEnumerable<IContent> allPages, int httpStatus, bool addSeoUri)
        {

            foreach (var pageVersion in allPages)
            {
                LanguageBranch lang = _contentService.GetLanguageBranch(pageVersion);

                string masterUrl = _contentService.GetContentMasterUrl(pageVersion.ContentLink, lang.LanguageID);

                UrlData urlData = new UrlData
                {
                    SiteId = _siteProvider.GetSiteDefinition(pageVersion.ContentLink).Name,
                    NodeId = pageVersion.ContentLink.ID.ToString(),
                    Language = lang.LanguageID,
                    RequestUrl = CleanUrl(masterUrl),
                    HttpStatus=httpStatus,
                    PageProvider = CommerceConstants.PageProvider,
                    IsMaster = false
                };
                yield return urlData;

                if (addSeoUri)
                {
                    string seoUri = (pageVersion as CatalogContentBase).GetSeoUri();
                    // An empty or missing SEO URI gets no entry.
                    if (!string.IsNullOrEmpty(seoUri))
                    {
                        // The SEO URI is made root-relative: "boot-x" becomes "/boot-x", and
                        // "/boot-x" is kept as is.
                        urlData = new UrlData
                        {
                            SiteId = _siteProvider.GetSiteDefinition(pageVersion.ContentLink).Name,
                            NodeId = pageVersion.ContentLink.ID.ToString(),
                            Language = lang.LanguageID,
                            RequestUrl = CleanUrl(seoUri.StartsWith("/") ? seoUri : "/" + seoUri),
                            HttpStatus = httpStatus,
                            PageProvider = CommerceConstants.PageProvider,
                            IsMaster = false,
                            CanBeRedirected = true
                        };
                        yield return urlData;
                    }
                }

            }
            
        }

        public string CleanUrl(string originalURL)
        {
            if (!string.IsNullOrWhiteSpace(originalURL))
            {
                var protocolIndex = originalURL.IndexOf("://");
                if (protocolIndex > -1)
                {
                    // Expects a "/" after the host. Without one, IndexOf returns -1 and Substring
                    // throws.
                    originalURL = originalURL.Substring(originalURL.IndexOf("/", protocolIndex + 3)); // strip protocol and domain
                }
                return originalURL.Replace("//", "/"); // only single slash in url path
            }
            else
                return originalURL;
        }


        /// <summary>
        /// Compares the new content with the published version found below. For a changed route
        /// segment or SEO URI, it records 301 entries for the old addresses. Content that is not
        /// catalog content, or has no published version in its language, is ignored.
        /// </summary>
        public void PublishObject(ContentReference contentReference, IContent content)
        {
            if (!ContentReference.IsNullOrEmpty(contentReference))
            {
                var contentLoader = ServiceLocator.Current.GetInstance<EPiServer.IContentLoader>();
                if (!(content is CatalogContentBase newContent)) return;
                // Taking the last published version gives the version being replaced, so oldContent
                // holds the old segment and old SEO URI.
                var updatedVersion = ServiceLocator.Current.GetInstance<IContentVersionRepository>().List(contentReference).Where(p => p.Status == VersionStatus.Published && p.LanguageBranch == newContent.Language.Name).LastOrDefault();
                if (updatedVersion != null)
                {
                    if (contentLoader.Get<IContent>(updatedVersion.ContentLink) is CatalogContentBase oldContent)
                    {
                        // A changed segment changes the path of the item and of every descendant,
                        // so all their old paths in this language get 301 entries.
                        if (newContent.RouteSegment != oldContent.RouteSegment)
                        {

                            var allChildren = _contentRepository.GetDescendents(oldContent.ContentLink);
                            allChildren = allChildren.Add(oldContent.ContentLink);
                            // Descendants are loaded in the old version's language, so each gets
                            // an entry in that language only.
                            LanguageSelector languageLoaderOption = new LanguageSelector(updatedVersion.LanguageBranch);
                            List<IContent> contents = new List<IContent>();
                            foreach (var node in allChildren)
                            {
                                contents.Add(contentLoader.Get<IContent>(node,languageLoaderOption));
                            }
                            // The item itself is last in the list. For entries, a writable clone
                            // takes its place, with its ParentLink set to the first relation parent,
                            // so its URLs are built from that category.
                            if (contents.Count > 0 && contents[contents.Count - 1] is EntryContentBase)
                            {
                                contents[contents.Count - 1] = (IContent)((CatalogContentBase)contents[contents.Count - 1]).CreateWritableClone();
                                // GetParentID is called here only to change the clone's
                                // ParentLink; its return value is not used.
                                GetParentID(contents[contents.Count - 1] as CatalogContentBase, true);
                            }
                            // SEO URIs are left out here; a changed SEO URI of the item is handled
                            // on its own below.
                            IEnumerable<UrlData> childUrls = CreateUrlDatasForPages(contents, Constants.PERMANENT_REDIRECT_301, false);
                            _urlProvider.SaveUrlDatas(childUrls, false, true);

                            // Passing childUrls lets CreateMultipleUrlDatasForNode repeat the
                            // descendants' 301 entries under each extra category of the item.
                            CreateMultipleUrlDatasForNode(oldContent, Constants.PERMANENT_REDIRECT_301,newContent.RouteSegment,childUrls);
                        }
                        if (newContent.GetSeoUri() != oldContent.GetSeoUri())
                        {
                            // A stored SEO URI with a leading slash gives "//boot-x" here, which
                            // CleanUrl turns back into "/boot-x".
                            string oldUri = "/" + oldContent.GetSeoUri();
                            UrlData data = new UrlData
                            {
                                SiteId = _siteProvider.GetSiteDefinition(oldContent.ContentLink).Name,
                                NodeId = oldContent.ContentLink.ID.ToString(),
                                Language = oldContent.Language.Name,
                                RequestUrl = CleanUrl(oldUri),
                                HttpStatus = Constants.PERMANENT_REDIRECT_301,
                                PageProvider = CommerceConstants.PageProvider,
                                IsMaster = false,
                                CanBeRedirected = true
                            };
                            _urlProvider.SaveUrlDatas(new List<UrlData> { data }, false, true);
                        }
                    }


                }
            }
        }


        /// <summary>
        /// For each language version, builds 301 entries from the current URLs of the item and its
        /// descendants in that language and saves them. Unlike PublishObject, it adds no category
        /// or SEO URI entries and sets no RedirectUrl.
        /// </summary>
        public void MoveObject(ContentReference contentReference)
        {
          if (!ContentReference.IsNullOrEmpty(contentReference))
            {
               List<IContent> languageVersions = _contentService.GetContentLanguageVersions(contentReference).ToList();
                var contentLoader = ServiceLocator.Current.GetInstance<EPiServer.IContentLoader>();
                foreach(var content in languageVersions)
                {
                    var allChildren = _contentRepository.GetDescendents(content.ContentLink);
                    allChildren = allChildren.Add(content.ContentLink);
                    LanguageSelector languageLoaderOption = new LanguageSelector((content as CatalogContentBase).Language.Name);
                    List<IContent> contents = new List<IContent>();
                    foreach (var node in allChildren)
                    {
                        contents.Add(contentLoader.Get<IContent>(node, languageLoaderOption));
                    }

                    IEnumerable<UrlData> childUrls = CreateUrlDatasForPages(contents, Constants.PERMANENT_REDIRECT_301, false);
                    _urlProvider.SaveUrlDatas(childUrls, false, true);
                }
            }
        }
        /// <summary>
        /// Handles the categories an item is linked to besides its primary parent. For each one, it
        /// adds an entry for the item's path under that category and, from childUrls, entries for
        /// its descendants' paths there. A null newSegment gives no redirect target; otherwise each
        /// RedirectUrl swaps the old segment for the new one.
        /// </summary>
        private void CreateMultipleUrlDatasForNode(IContent node, int  httpStatus, string newSegment, IEnumerable<UrlData> childUrls)
        {
            if (node == null || ContentReference.IsNullOrEmpty(node.ContentLink)) return;
           

            var nodeContent = node as NodeContent;
            var entryContent = node as EntryContentBase;
            IEnumerable<ContentReference> categories = null;
            int parentID = 0;
            // For a category node the primary parent is its ParentLink; for an entry it is the
            // first relation parent. Other content gets no categories, so only the 301 pass at the
            // end can run for it.
            if (nodeContent != null)
            {
                categories = nodeContent.GetCategories();
                parentID = nodeContent.ParentLink.ID;
            }
            else if (entryContent != null)
            {
                categories = entryContent.GetCategories();
                parentID = GetParentID(entryContent);
            }

            // Nothing is added when the item has no route segment or no categories.
            if (node is CatalogContentBase content && content.RouteSegment !=null && categories != null && categories.Count() > 0)
            {
                // Both segments are lowercased, so the stored paths are lower case whatever the
                // segment's casing.
                if (newSegment != null) newSegment = newSegment.ToLower();

                List<UrlData> datas = new List<UrlData>();
                string oldSegment = content.RouteSegment.ToLower();
                foreach (var category in categories)
                {
                    // Catalog Entries are linked to Virtual folder for Entries, thus it should not be treated here 
                    if (category == null) { continue; }
                    // The primary parent is skipped, because the item's path under it is already
                    // among childUrls.
                    if (category.ID == parentID) { continue; }
                    LanguageSelector languageOption = new LanguageSelector(content.Language.Name);
                    if (languageOption == null) { continue; }
                    IContent categoryContent = ServiceLocator.Current.GetInstance<EPiServer.IContentLoader>().Get<IContent>(category, languageOption);
                    if (categoryContent == null) { continue; }

                    var parentUrl = _contentService.GetContentMasterUrl(categoryContent.ContentLink, languageOption.LanguageBranch);
                    if (parentUrl == null) { continue; }
                 

                    var site = _siteProvider.GetSiteDefinition(node.ContentLink);
                    if (site == null) { continue; }

                    // Example: category URL "/en/sale/", old segment "boots" and new segment
                    // "winter-boots" give RequestUrl "/en/sale/boots" and RedirectUrl
                    // "/en/sale/winter-boots". A category URL without a trailing "/" gets one
                    // inserted.
                    UrlData redirect301Data = new UrlData
                    {
                        SiteId = site.Name,
                        NodeId = node.ContentLink.ID.ToString(),
                        Language = languageOption.LanguageBranch,
                        RequestUrl = CleanUrl(parentUrl.EndsWith("/") ? parentUrl + oldSegment : parentUrl + "/" + oldSegment),
                        HttpStatus = httpStatus,
                        PageProvider = CommerceConstants.PageProvider,
                        IsMaster = false,
                        RedirectUrl = CleanUrl(newSegment !=null ? (parentUrl.EndsWith("/") ? parentUrl + newSegment : parentUrl + "/" + newSegment):null)

                    };
                    datas.Add(redirect301Data);
                    // The callers put the item's own entries after its descendants', so the
                    // item's path entry in this language is the last one for its node that is no
                    // SEO URI entry. Everything before it in that language is a descendant.
                    if (childUrls != null && childUrls.Count() > 1)
                    {
                        var parentUrlIndex = childUrls.ToList().FindLastIndex(u => u != null && !u.CanBeRedirected && u.NodeId == redirect301Data.NodeId && u.Language == redirect301Data.Language);
                        // An index of -1 means the item has no path entry in this language, so no
                        // descendant entries are written.
                        UrlData oldParentUrl = parentUrlIndex < 0 ? null : childUrls.ElementAt(parentUrlIndex);
                        if (oldParentUrl !=null && oldParentUrl.RequestUrl !=null)
                        {
                            for (int i = 0; i < parentUrlIndex; i++)
                            {
                                UrlData childData = childUrls.ElementAt(i);
                                // SEO URI entries are not path-based, so prefix replacement does
                                // not apply to them, nor to the entries of other languages.
                                if (childData != null && ( childData.CanBeRedirected || childData.RequestUrl ==null || childData.Language != oldParentUrl.Language))
                                { continue; }
                                // Example: item entry "/en/shoes/boots/", descendant
                                // "/en/shoes/boots/boot-x/" and category RequestUrl
                                // "/en/sale/boots" give "/en/sale/boots/boot-x/", because
                                // ReplaceUrls adds back the slash the old prefix had.
                                datas.Add(new UrlData
                                {
                                    SiteId = childData.SiteId,
                                    NodeId = childData.NodeId,
                                    Language = childData.Language,
                                    RequestUrl = CleanUrl(ReplaceUrls(childData.RequestUrl, oldParentUrl.RequestUrl, redirect301Data.RequestUrl)),
                                    HttpStatus = httpStatus,
                                    PageProvider = CommerceConstants.PageProvider,
                                    IsMaster = false,
                                    RedirectUrl = redirect301Data.RedirectUrl == null ? null : CleanUrl(ReplaceUrls(childData.RequestUrl, oldParentUrl.RequestUrl, redirect301Data.RedirectUrl))
                                });
                            }
                        }

                    }


                }
                // The category entries for the item and its descendants are saved together in one
                // call after the loop.
                _urlProvider.SaveUrlDatas(datas, false, true);
            }

            // Earlier 301 entries for this node in its language still point to the previous segment.
            // Their last path segment is replaced with the new one, and a trailing slash is kept.
            if (httpStatus == Constants.PERMANENT_REDIRECT_301) // when moving record, we need to offset previously moved url
            {
                // Only this node's 301 commerce entries in its language are read. Entries whose
                // RedirectUrl already ends with the new segment, such as those built above, are
                // neither changed nor saved again.
                List<UrlData> datas = _urlRepository.GetUrlDatas(new SearchUrlRequest
                {
                    NodeId = node.ContentLink.ID.ToString(),
                    LanguageId = (node as CatalogContentBase)?.Language.Name,
                    HttpStatus = Constants.PERMANENT_REDIRECT_301,
                    SpecifyPageProvider = true,
                    PageProvider = CommerceConstants.PageProvider
                }).ToList();
                foreach (var data in datas)
                {
                    if (data != null && !string.IsNullOrWhiteSpace(data.RedirectUrl))
                    {
                        if (data.RedirectUrl.EndsWith("/"))
                        {
                            if (!data.RedirectUrl.EndsWith(newSegment + "/"))
                            {
                                // Example: "/en/sale/boots/" with segment "winter-boots" becomes
                                // "/en/sale/winter-boots/".
                                data.RedirectUrl = Regex.Replace(data.RedirectUrl, @"/[^/]+/$", "/" + newSegment + "/");
                                _urlProvider.SaveUrlData(data);
                            }
                        }
                        else
                        {
                            if (!data.RedirectUrl.EndsWith(newSegment))
                            {
                                // Example: "/en/sale/boots" with segment "winter-boots" becomes
                                // "/en/sale/winter-boots".
                                data.RedirectUrl = Regex.Replace(data.RedirectUrl, @"/[^/]+$", "/" + newSegment);
                                _urlProvider.SaveUrlData(data);
                            }
                        }
                    }
                }
            }
        }

            /// <summary>
            /// Replaces prefix oldPrefix with newPrefix inside url, with newPrefix's trailing slash
            /// adjusted to match oldPrefix's. For example, ("/a/b/c", "/a/b", "/x/y/") gives "/x/y/c".
            /// </summary>
            public static string ReplaceUrls (string url, string oldPrefix, string newPrefix)
             {
             // string.Replace swaps every occurrence of oldPrefix in url, not only a leading one.
             // With oldPrefix "/a/b/" and newPrefix "/x", a slash is added, so "/a/b/c" becomes
             // "/x/c".
             if(oldPrefix.EndsWith("/"))
             {
                 if (newPrefix.EndsWith("/")) return url.Replace(oldPrefix, newPrefix);
                 else return url.Replace(oldPrefix, newPrefix+"/");

             } else
             {
                    if (newPrefix.EndsWith("/")) return url.Replace(oldPrefix, newPrefix.Substring(0, newPrefix.Length - 1));
                    else return url.Replace(oldPrefix, newPrefix);
                }
            }

        /// <summary>
        /// Returns the ID of the first parent given by the relation repository, or 0 when content
        /// is null or has no relations. With changeParentID set, it also writes that ID into
        /// content.ParentLink; PublishObject calls it this way on a writable clone.
        /// </summary>
        public int GetParentID(CatalogContentBase content, bool changeParentID = false)
        {
            if (content != null)
            {
                var rlinks = _relationRepository.GetParents<Relation>(content.ContentLink);
                if (rlinks.Any())
                {

                    var relation = rlinks.FirstOrDefault();
                    if (relation != null)
                    {
                        var parent = _contentRepository.Get<IContent>(relation.Parent);
                        if (parent != null)
                        {
                            if (changeParentID)
                            {
                                // This changes the ID on the ContentReference already held in
                                // ParentLink rather than assigning a new reference.
                                content.ParentLink.ID = parent.ContentLink.ID;
                            }
                            return parent.ContentLink.ID;
                        }

                    }
                }
            }
            return 0;
           
        }
    }
}
