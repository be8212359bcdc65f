namespace Braverio.SeoManager.Commerce.Logic.Common
{
    using System.Collections.Generic;
    using System.Linq;

    using EPiServer.Commerce.Catalog.ContentTypes;
    using EPiServer.Commerce.Catalog.Linking;
    using EPiServer.Core;
    using EPiServer.Framework;
    using EPiServer.ServiceLocation;

    public static class NodeContentExtensions
    {
        // <summary>
        // Extension method to get a list of the categories relating to the specified node.
        // </summary>
        // <param name="node" />The node to get the category relations of.
        public static IEnumerable<ContentReference> GetCategories(this NodeContent node)
        {
            // The repository is resolved from the service locator on every call, so the container
            // must already be configured when this runs.
            return node.GetCategories(ServiceLocator.Current.GetInstance<ILinksRepository>());
        }

        // <summary>
        // Extension method to get a list of the categories relating to the specified node.
        // </summary>
        // <param name="node" />The node to get the category relations of.
        // <param name="relationRepository" />The <see cref="ILinksRepository" /> implementation which will
        // be used to find the relations.
        public static IEnumerable<ContentReference> GetCategories(this NodeContent node, ILinksRepository relationRepository)
        {
            // These checks run at call time, not at enumeration, because this method is not an
            // iterator.
            Validator.ThrowIfNull("node", node);
            Validator.ThrowIfNull("relationRepository", relationRepository);

            // Relations are fetched immediately and only the projection to their targets is
            // deferred. A node with no outgoing relations yields an empty sequence.
            return
                relationRepository.GetRelationsBySource(node.ContentLink)
                    .Select(f => f.Target);
        }
    }
}
