// Stand-in for the EPiServer Commerce catalogue system (Mediachase.Commerce.Catalog): the catalogue DTO
// access (CatalogContext.Current) and the mapping between catalogue object ids and content references.
using System;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog.Dto;

namespace Mediachase.Commerce.Catalog
{
    public enum CatalogContentType { CatalogEntry, CatalogNode, Catalog }

    public interface ICatalogSystem
    {
        /// <summary>All catalogues.</summary>
        CatalogDto GetCatalogDto();
        /// <summary>The nodes of a catalogue directly below a node (0 = the catalogue's top level).</summary>
        CatalogNodeDto GetCatalogNodesDto(int catalogId, int parentNodeId);
    }

    public static class CatalogContext
    {
        public static ICatalogSystem Current => ServiceLocator.Current.GetInstance<ICatalogSystem>();
    }

    /// <summary>
    /// Catalogue objects have ids of their own per kind (catalogue, node, entry); as content their id is
    /// the object id plus an offset per kind: entries 1000000 + id, nodes 2000000 + id, catalogues
    /// 3000000 + id, and 3000000 itself is the catalogue root. The provider name is "CatalogContent".
    /// </summary>
    [ServiceConfiguration(typeof(ReferenceConverter), Lifecycle = ServiceInstanceScope.Singleton)]
    public class ReferenceConverter
    {
        internal const string ProviderName = "CatalogContent";
        private const int Span = 1000000;

        public ContentReference GetContentLink(int objectId, CatalogContentType contentType, int versionId)
        {
            if (objectId < 0 || objectId >= Span) throw new ArgumentOutOfRangeException(nameof(objectId));
            return new ContentReference(Offset(contentType) + objectId, versionId, ProviderName);
        }

        public ContentReference GetRootLink() => new ContentReference(Offset(CatalogContentType.Catalog), ProviderName);

        private static int Offset(CatalogContentType type) => type switch
        {
            CatalogContentType.CatalogEntry => Span,
            CatalogContentType.CatalogNode => 2 * Span,
            _ => 3 * Span
        };

        /// <summary>The kind and object id of a catalogue reference (the root is the catalogue 0).</summary>
        internal static bool TryParse(ContentReference link, out CatalogContentType type, out int objectId)
        {
            type = CatalogContentType.Catalog; objectId = 0;
            if (link is null || !string.Equals(link.ProviderName, ProviderName, StringComparison.OrdinalIgnoreCase)) return false;
            var kind = link.ID / Span;
            if (kind < 1 || kind > 3) return false;
            type = kind == 1 ? CatalogContentType.CatalogEntry : kind == 2 ? CatalogContentType.CatalogNode : CatalogContentType.Catalog;
            objectId = link.ID % Span;
            return type == CatalogContentType.Catalog || objectId > 0;
        }
    }
}
