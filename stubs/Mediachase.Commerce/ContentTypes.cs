// Stand-in for the EPiServer Commerce catalogue content model (EPiServer.Commerce.Catalog.ContentTypes):
// catalogues, nodes and entries as CMS content (IContent, ILocalizable, IRoutable, IVersionable).
using EPiServer.Core;

namespace EPiServer.Commerce.Catalog.ContentTypes
{
    /// <summary>
    /// Catalogue content. Name is the language-neutral name of the catalogue object; Language, RouteSegment,
    /// the publish dates and Status belong to the language branch. Published branches have Status Published.
    /// </summary>
    public abstract class CatalogContentBase : ContentBase
    {
    }

    /// <summary>A catalogue (the child of the catalogue root).</summary>
    public class CatalogContent : CatalogContentBase
    {
    }

    /// <summary>A catalogue node (category).</summary>
    public class NodeContent : CatalogContentBase
    {
        public virtual string DisplayName { get; set; }
        /// <summary>The node's SEO URI in the branch's language (e.g. "clothes.aspx").</summary>
        public virtual string SeoUri { get; set; }
    }

    /// <summary>A catalogue entry.</summary>
    public abstract class EntryContentBase : CatalogContentBase
    {
        public virtual string DisplayName { get; set; }
        /// <summary>The entry's SEO URI in the branch's language (e.g. "shirt.aspx").</summary>
        public virtual string SeoUri { get; set; }
    }

    /// <summary>A variation (a sellable entry).</summary>
    public class VariationContent : EntryContentBase
    {
    }
}

namespace EPiServer.Commerce.Catalog
{
    /// <summary>Keeps the namespace, which the Commerce part imports without using a type from it.</summary>
    internal static class NamespaceMarker { }
}
