/*
 * Builds the commerce part of the sitemap. Every catalog item below the catalog root that is
 * inside its publish window now, optionally limited to the given languages, becomes one UrlData
 * with its resolved URL, language, node ID and start-publish time.
 */
using EPiServer;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Mediachase.Commerce.Catalog;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Braverio.SeoManager.Commerce.Logic.Common
{
    public class CommerceSitemapProvider: ISitemapProvider
    {
        public string Name => CommerceConstants.PageProvider;

        public IEnumerable<UrlData> GetSitemap(List<string> onlyThisLanguages)
        {
            // Iterates through all published pages and produces a sitemap
            ReferenceConverter referenceConverter = ServiceLocator.Current.GetInstance<ReferenceConverter>();
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            IContentService contentService = ServiceLocator.Current.GetInstance<IContentService>();
            // A null StartPublish makes the lifted comparison false, so items without a start date
            // are left out, while a null StopPublish means no end. Both are compared with local
            // DateTime.Now.
            IEnumerable<CatalogContentBase> allPublishedPages = onlyThisLanguages == null ? contentService.GetDescendents(referenceConverter.GetRootLink(),false).OfType<CatalogContentBase>().Where(p =>p.StartPublish < DateTime.Now && (p.StopPublish > DateTime.Now || p.StopPublish == null))
                                              : contentService.GetDescendents(referenceConverter.GetRootLink(), false).OfType<CatalogContentBase>().Where(p => (p.StartPublish < DateTime.Now && (p.StopPublish > DateTime.Now || p.StopPublish == null)) && onlyThisLanguages.Contains(p.Language.Name) );
            
            // The projection is deferred, so URLs are resolved only when the caller enumerates the
            // result.
            return allPublishedPages.Select(page => new UrlData
            {
                Language = page.Language.Name,
                RequestUrl = UrlResolver.Current.GetUrl(page.ContentLink, page.Language.Name),
                ModifiedAt = page.StartPublish ?? DateTime.MinValue,
                NodeId = page.ContentLink.ID.ToString(CultureInfo.InvariantCulture),
                PageProvider = Name
            } 
               
                
            );
        }
    }
}
