/*
 * Renders one level of the catalog tree as an HTML list for jsTree, returning the children of the
 * node whose id is passed. When the id is empty, "#" or unparsable, it lists every available
 * catalog as a disabled, expanded item holding that catalog's published top-level nodes. Otherwise
 * it lists the published, non-variation children of the given content id. Each child item carries
 * its URL in the title and gets the jstree-closed class when it has at least one child. Deeper
 * item ids take the form "childId_parentId", and callers split them at the underscore.
 */
using EPiServer;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using EPiServer.Filters;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Mediachase.Commerce.Catalog;
using Mediachase.Commerce.Catalog.Dto;
using Braverio.SeoManager.Logic.Common;
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace Braverio.SeoManager.Commerce.Logic.Common
{
    public class CommerceTreeNodesHandler : ITreeNodesHandler
    {
        public string Name
        {
            get
            {
                return CommerceConstants.PageProvider;
            }
        }

        /// <summary>
        /// Returns an empty string when the language is empty or the parsed id is negative.
        /// </summary>
        public string GetResponse(string id, string language)
        {
            StringBuilder sb = new StringBuilder();

            int parentId;
            if(string.IsNullOrWhiteSpace(id) || id == "#")
            {
                parentId = 0;
            }
            else
            {
                if (id.Contains("_"))
                {
                    // TryParse sets parentId to 0 on failure, so an unreadable id falls back to
                    // the catalog root listing.
                    int.TryParse(id.Substring(0, id.IndexOf("_")), out parentId);
                }
                else
                {
                    int.TryParse(id, out parentId);
                }
            }
      
            if (parentId >= 0 && !string.IsNullOrEmpty(language))
            {
                sb.Append("<ul>");
                var selector = new LanguageSelector(language);
                var referenceConverter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                var urlResolver = ServiceLocator.Current.GetInstance<UrlResolver>();
                FilterPublished publishedFilter = new FilterPublished();

                if(parentId == 0)
                {
                    // Catalogs for which IsAvailable is false are skipped entirely, and nodes not
                    // published in the requested language are left out.
                    foreach (var catalogRow in CatalogContext.Current.GetCatalogDto().Catalog)
                    {
                        if(!catalogRow.IsAvailable())
                        {
                            continue;
                        }

                        sb.Append($"<li class='jstree-open' data-jstree='{{\"disabled\":true}}'>{WebUtility.HtmlEncode(catalogRow.Name)}<ul>");
                        var dto = CatalogContext.Current.GetCatalogNodesDto(catalogRow.CatalogId, 0);

                        foreach (var row in dto.CatalogNode)
                        {
                            if(!row.IsPublished(language))
                            {
                                continue;
                            }

                            // Top-level node ids are written without the parent suffix, unlike
                            // deeper children.
                            var contentLink = referenceConverter.GetContentLink(row.CatalogNodeId, CatalogContentType.CatalogNode, 0);
                            sb.Append("<li title='");
                            sb.Append(WebUtility.HtmlEncode(urlResolver.GetUrl(contentLink, language)));
                            sb.Append("' id=");
                            sb.Append(contentLink.ID);
                            // Asking for at most one child is enough to decide whether the item
                            // shows as expandable.
                            sb.Append(contentRepository.GetChildren<CatalogContentBase>(contentLink, selector, 0, 1).Count() > 0 ? " class='jstree-closed'>" : ">");
                            sb.Append(WebUtility.HtmlEncode(row.Name));
                            sb.Append("</li>");
                        }

                        sb.Append("</ul></li>");
                    }
                }
                else 
                {
                    var contentLink = new ContentReference(parentId, CommerceConstants.PageProvider);
                    // Unpublished items and variations are dropped, so only nodes and other entry
                    // types appear.
                    var content = contentRepository.GetChildren<CatalogContentBase>(contentLink, selector)
                        .Where(c => !publishedFilter.ShouldFilter(c) && !(c is VariationContent));
                  
                    NodeContent nodeContent;

                    foreach (var child in content)
                    {
                        sb.Append("<li title='");
                        sb.Append(WebUtility.HtmlEncode(urlResolver.GetUrl(child.ContentLink, language)));
                        sb.Append("' id=");
                        sb.Append(child.ContentLink.ID);
                        // Appending the parent id gives ids like "42_7", so the same content
                        // listed under two parents gets distinct ids.
                        sb.Append("_");
                        sb.Append(parentId);
                        sb.Append(contentRepository.GetChildren<CatalogContentBase>(child.ContentLink, selector, 0, 1).Count() > 0 ? " class='jstree-closed'>" : ">");

                        nodeContent = child as NodeContent;
                        // Nodes show their DisplayName when it is set; everything else falls back
                        // to Name.
                        sb.Append(WebUtility.HtmlEncode(nodeContent != null && !string.IsNullOrWhiteSpace(nodeContent.DisplayName) ? nodeContent.DisplayName : child.Name));
                        sb.Append("</li>");
                    }
                }

                sb.Append("</ul>");
            }

            return sb.ToString();
        }
    }
}
