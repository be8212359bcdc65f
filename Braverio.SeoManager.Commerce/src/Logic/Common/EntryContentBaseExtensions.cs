namespace Braverio.SeoManager.Commerce.Logic.Common
{
    using System.Collections.Generic;
    using System.Linq;
    using EPiServer.Commerce.Catalog.ContentTypes;
    using EPiServer.Commerce.Catalog.Linking;
    using EPiServer.Core;
    using EPiServer.Framework;
    using EPiServer.ServiceLocation;

    public static class EntryContentBaseExtensions
    {
        public static IEnumerable<ContentReference> GetCategories(this EntryContentBase entry)
        {
            // Resolves the repository from the service locator on each call, which requires an
            // initialised container.
            return entry.GetCategories(ServiceLocator.Current.GetInstance<ILinksRepository>());
        }

        public static IEnumerable<ContentReference> GetCategories(this EntryContentBase entry, ILinksRepository relationRepository)
        {
            // Throws at call time, before any enumeration.
            Validator.ThrowIfNull("entry", entry);
            Validator.ThrowIfNull("relationRepository", relationRepository);

            // Only the node relations whose source is this entry are used (not those to its
            // variants or bundle parts), and an empty sequence means none exist.
            return relationRepository.GetRelationsBySource(entry.ContentLink).OfType<NodeRelation>().Select(f => f.Target);
        }
    }
}
