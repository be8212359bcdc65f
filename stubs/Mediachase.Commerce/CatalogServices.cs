// Stand-in for the EPiServer Commerce services over the catalogue data: the catalogue content provider
// (ProviderName "CatalogContent") that the CMS content repository and UrlResolver forward to, the
// catalogue system behind CatalogContext.Current and the relation repositories.
using System.Collections.Generic;
using System.Linq;
using EPiServer.Commerce.Catalog.Linking;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Mediachase.Commerce.Catalog.Dto;

namespace Mediachase.Commerce.Catalog.Internal
{
    [ServiceConfiguration(typeof(ContentProvider), Lifecycle = ServiceInstanceScope.Singleton)]
    public class CatalogContentProvider : ContentProvider
    {
        private readonly CatalogStore _store;
        public CatalogContentProvider(CatalogStore store) { _store = store; }

        public override string ProviderKey => ReferenceConverter.ProviderName;
        public override IContent Load(ContentReference contentLink, string language) => _store.Load(contentLink, language);
        public override IEnumerable<ContentReference> LoadChildrenReferences(ContentReference contentLink) => _store.ChildReferences(contentLink);
        public override string MasterLanguage(ContentReference contentLink) => _store.MasterLanguage(contentLink);
        public override IEnumerable<string> Languages(ContentReference contentLink) => _store.Languages(contentLink);
        public override string GetRoutePath(ContentReference contentLink, string language) => _store.RoutePath(contentLink, language);
        public override ContentReference Route(IList<string> segments, string language) => _store.Route(segments, language);
        public override bool CanMove(ContentReference contentLink, ContentReference destination) => _store.CanMove(contentLink, destination);
        public override void Move(ContentReference contentLink, ContentReference destination) => _store.Move(contentLink, destination);
        public override IEnumerable<ContentVersion> ListVersions(ContentReference contentLink) => _store.Versions(contentLink);
        public override void Publish(IContent content) => _store.Publish(content);
    }

    [ServiceConfiguration(typeof(ICatalogSystem), Lifecycle = ServiceInstanceScope.Singleton)]
    public class CatalogSystem : ICatalogSystem
    {
        private readonly CatalogStore _store;
        public CatalogSystem(CatalogStore store) { _store = store; }

        public CatalogDto GetCatalogDto() => _store.CatalogDto();
        public CatalogNodeDto GetCatalogNodesDto(int catalogId, int parentNodeId) => _store.CatalogNodesDto(catalogId, parentNodeId);
    }

    [ServiceConfiguration(typeof(IRelationRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(ILinksRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    public class CatalogRelationRepository : IRelationRepository, ILinksRepository
    {
        private readonly CatalogStore _store;
        public CatalogRelationRepository(CatalogStore store) { _store = store; }

        public IEnumerable<T> GetParents<T>(ContentReference childLink) where T : Relation =>
            _store.Relations().Where(r => r.Child.CompareToIgnoreWorkID(childLink)).OfType<T>().ToList();

        public IEnumerable<Relation> GetRelationsBySource(ContentReference source) =>
            _store.Relations().Where(r => r.Child.CompareToIgnoreWorkID(source)).ToList();
    }
}
