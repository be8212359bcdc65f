// Stand-in for the EPiServer Commerce catalogue relations (EPiServer.Commerce.Catalog.Linking): the links
// between entries and the nodes they are in, read from the catalogue data.
using System.Collections.Generic;
using EPiServer.Core;

namespace EPiServer.Commerce.Catalog.Linking
{
    /// <summary>A link between a node (Parent) and an entry in it (Child).</summary>
    public class Relation
    {
        public ContentReference Parent { get; set; }
        public ContentReference Child { get; set; }
        /// <summary>The older name of Parent: the node that a relation of an entry points to.</summary>
        public ContentReference Target => Parent;
    }

    /// <summary>The relation of an entry to a node it is in.</summary>
    public class NodeRelation : Relation { }

    public interface IRelationRepository
    {
        /// <summary>The relations whose Child is the given content (the nodes an entry is in).</summary>
        IEnumerable<T> GetParents<T>(ContentReference childLink) where T : Relation;
    }

    /// <summary>The older relation API.</summary>
    public interface ILinksRepository
    {
        /// <summary>The relations from the given content (its Child side) to the nodes it is in.</summary>
        IEnumerable<Relation> GetRelationsBySource(ContentReference source);
    }
}
