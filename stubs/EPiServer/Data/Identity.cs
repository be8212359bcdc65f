// Stand-in for the EPiServer CMS 12 Dynamic Data Store identity (EPiServer.Data.Identity).
using System;

namespace EPiServer.Data
{
    /// <summary>Identity of a stored object: the row id in tblBigTable (StoreId) and a Guid (ExternalId).</summary>
    public class Identity : IEquatable<Identity>
    {
        public Identity(long storeId, Guid externalId)
        {
            StoreId = storeId;
            ExternalId = externalId;
        }

        public long StoreId { get; }
        public Guid ExternalId { get; }

        public static Identity NewIdentity() => new Identity(0, Guid.NewGuid());
        public static Identity NewIdentity(Guid externalId) => new Identity(0, externalId);

        public bool Equals(Identity other)
        {
            if (other is null) return false;
            if (ExternalId != Guid.Empty && other.ExternalId != Guid.Empty) return ExternalId == other.ExternalId;
            return StoreId == other.StoreId;
        }

        public override bool Equals(object obj) => Equals(obj as Identity);
        public override int GetHashCode() => ExternalId != Guid.Empty ? ExternalId.GetHashCode() : StoreId.GetHashCode();
        public static bool operator ==(Identity a, Identity b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(Identity a, Identity b) => !(a == b);
        public override string ToString() => StoreId + ":" + ExternalId;
    }
}
