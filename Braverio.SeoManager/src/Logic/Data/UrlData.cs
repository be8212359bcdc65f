/*
 * Holds one URL record, with its request URL, HTTP status, node, language, site and redirect
 * target, plus lists of related previous, alternate and canonical records. A record can be built
 * empty, copied from another record, read from a DataRow, or rebuilt from SerializationInfo.
 * GetObjectData writes exactly the keys that the serialization constructor reads back. The
 * XmlAttribute and XmlIgnore marks decide what XML serialization keeps. Equality and hashing cover
 * the same stored fields. A static helper checks that NodeId is a positive integer, and
 * UrlDataExtension is a separate name/value record kept in the EPiServer dynamic data store and
 * linked by ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAbstraction.RuntimeModel;
#pragma warning disable CS0618

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// Binary serialization goes through the ISerializable members below rather than field by
    /// field, so only the keys named in GetObjectData survive a round trip.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{ObjectId}: {RequestUrl} [{HttpStatus}]-> {NodeId}")]
    public class UrlData : ISerializable
    {
        /// <summary>
        /// The three lists start empty so callers can add related records without a null check.
        /// </summary>
        public UrlData()
        {
            PreviousUrls = new List<UrlData>();
            AlternateUrls = new List<UrlData>();
            CanonicalUrls = new List<UrlData>();
        }
        
        /// <summary>
        /// The three lists are copied by reference, so both records share the same list objects and
        /// an Add on one is seen through the other. Id, Hits, Handled, UrlId, UrlDataExtensions,
        /// IsCanonical and CanBeRedirected are not copied and keep their defaults.
        /// </summary>
        public UrlData(UrlData urlData)
        {
            PreviousUrls = urlData.PreviousUrls;
            AlternateUrls = urlData.AlternateUrls;
            CanonicalUrls = urlData.CanonicalUrls;
            ObjectId = urlData.ObjectId;
            RequestUrl = urlData.RequestUrl;
            CreatedAt = urlData.CreatedAt;
            CustomSetting = urlData.CustomSetting;
            HttpStatus = urlData.HttpStatus;
            IsMaster = urlData.IsMaster;
            Language = urlData.Language;
            MasterId = urlData.MasterId;
            ModifiedAt = urlData.ModifiedAt;
            NodeId = urlData.NodeId;
            NodeIdPath = urlData.NodeIdPath;
            RedirectUrl = urlData.RedirectUrl;
            RequestUrl = urlData.RequestUrl;
            RouteUrl = urlData.RouteUrl;
            SiteId = urlData.SiteId;
            ExcludeFromSitemap = urlData.ExcludeFromSitemap;
            LanguageSegment = urlData.LanguageSegment;
            PageProvider = urlData.PageProvider;
        }

        /// <summary>
        /// A missing column makes the indexer throw. A database NULL in a string column becomes an
        /// empty string through Convert.ToString, while a NULL in an int, bool or date column
        /// throws. MasterId, NodeIdPath and RouteUrl are not read and keep their defaults.
        /// </summary>
        public UrlData(DataRow dr)
        {
            PreviousUrls = new List<UrlData>();
            AlternateUrls = new List<UrlData>();
            CanonicalUrls = new List<UrlData>();
            ObjectId = Convert.ToInt32(dr["ObjectId"]);
            CreatedAt = Convert.ToDateTime(dr["CreatedAt"]);
            CustomSetting = Convert.ToBoolean(dr["CustomSetting"]);
            ExcludeFromSitemap = Convert.ToBoolean(dr["ExcludeFromSitemap"]);
            HttpStatus = Convert.ToInt32(dr["HttpStatus"]);
            IsMaster = Convert.ToBoolean(dr["IsMaster"]);
            Language = Convert.ToString(dr["Language"]);
            LanguageSegment = Convert.ToString(dr["LanguageSegment"]);
            ModifiedAt = Convert.ToDateTime(dr["ModifiedAt"]);
            NodeId = Convert.ToString(dr["NodeId"]);
            PageProvider = Convert.ToString(dr["PageProvider"]);
            RedirectUrl = Convert.ToString(dr["RedirectUrl"]);
            RequestUrl = Convert.ToString(dr["RequestUrl"]);
            SiteId = Convert.ToString(dr["SiteId"]);
        }
        
        /// <summary>
        /// Each key must be present with the type written by GetObjectData, or GetValue or the cast
        /// throws. The three lists are neither read nor initialized here, so they are null after
        /// deserialization.
        /// </summary>
        public UrlData(SerializationInfo info, StreamingContext ctxt)
        {
            ObjectId = (int)info.GetValue("ObjectId", typeof(int));
            RequestUrl = (string)info.GetValue("RequestUrl", typeof(string));
            CreatedAt = (DateTime)info.GetValue("CreatedAt", typeof(DateTime));
            CustomSetting = (bool)info.GetValue("CustomSetting", typeof(bool));
            HttpStatus = (int)info.GetValue("HttpStatus", typeof(int));
            IsMaster = (bool)info.GetValue("IsMaster", typeof(bool));
            Language = (string)info.GetValue("Language", typeof(string));
            MasterId = (int)info.GetValue("MasterId", typeof(int));
            ModifiedAt = (DateTime)info.GetValue("ModifiedAt", typeof(DateTime));
            NodeId = (string)info.GetValue("NodeId", typeof(string));
            NodeIdPath = (string)info.GetValue("NodeIdPath", typeof(string));
            RedirectUrl = (string)info.GetValue("RedirectUrl", typeof(string));
            RequestUrl = (string)info.GetValue("RequestUrl", typeof(string));
            RouteUrl = (string)info.GetValue("RouteUrl", typeof(string));
            SiteId = (string)info.GetValue("SiteId", typeof(string));
            ExcludeFromSitemap = (bool)info.GetValue("ExcludeFromSitemap", typeof(bool));
            LanguageSegment = (string)info.GetValue("LanguageSegment", typeof(string));
            PageProvider = (string)info.GetValue("PageProvider", typeof(string));
        }

        /// <summary>
        /// Adding a persisted field needs a matching AddValue here and a GetValue in the
        /// serialization constructor. The lists, Id, Hits, Handled, UrlId and the runtime flags are
        /// not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("ObjectId", ObjectId);
            info.AddValue("RequestUrl", RequestUrl);
            info.AddValue("CreatedAt", CreatedAt);
            info.AddValue("CustomSetting", CustomSetting);
            info.AddValue("HttpStatus", HttpStatus);
            info.AddValue("IsMaster", IsMaster);
            info.AddValue("Language", Language);
            info.AddValue("MasterId", MasterId);
            info.AddValue("ModifiedAt", ModifiedAt);
            info.AddValue("NodeId", NodeId);
            info.AddValue("NodeIdPath", NodeIdPath);
            info.AddValue("RedirectUrl", RedirectUrl);
            info.AddValue("RequestUrl", RequestUrl);
            info.AddValue("RouteUrl", RouteUrl);
            info.AddValue("SiteId", SiteId);
            info.AddValue("ExcludeFromSitemap", ExcludeFromSitemap);
            info.AddValue("LanguageSegment", LanguageSegment);
            info.AddValue("PageProvider", PageProvider);
        }
        
        /// <summary>
        /// Id, Hits, Handled and UrlId are left out of XML output. They are also absent from
        /// GetObjectData and from the copy constructor.
        /// </summary>
        [XmlIgnore] public EPiServer.Data.Identity Id { get; set; }
        [XmlAttribute] public int ObjectId { get; set; }
        [XmlAttribute] public string RequestUrl { get; set; }
        [XmlIgnore] public int Hits { get; set; }
        [XmlIgnore] public bool Handled { get; set; }
        [XmlIgnore] public int? UrlId { get; set; }
        [XmlAttribute] public bool CustomSetting { get; set; }
        [XmlAttribute] public int HttpStatus { get; set; }
        [XmlAttribute] public bool IsMaster { get; set; }
        [XmlAttribute] public string Language { get; set; }
        [XmlAttribute] public int MasterId { get; set; }
        [XmlAttribute] public string NodeId { get; set; }
        [XmlAttribute] public string NodeIdPath { get; set; }
        [XmlAttribute] public string RouteUrl { get; set; }
        [XmlAttribute] public string RedirectUrl { get; set; }
        [XmlAttribute] public DateTime CreatedAt { get; set; }
        [XmlAttribute] public DateTime ModifiedAt { get; set; }
        [XmlAttribute] public string SiteId { get; set; }
        [XmlAttribute] public bool ExcludeFromSitemap { get; set; }
        [XmlAttribute] public string LanguageSegment { get; set; }
        [XmlAttribute] public string PageProvider { get; set; }

        /// <summary>
        /// The related-record lists are kept out of XML. Of the constructors, only the default and
        /// DataRow ones create them.
        /// </summary>
        [XmlIgnore] public List<UrlData> PreviousUrls { get; set; }
        [XmlIgnore] public List<UrlData> AlternateUrls { get; set; }
        [XmlIgnore] public List<UrlData> CanonicalUrls { get; set; }

        /// <summary>
        /// No constructor sets this, so it is null until assigned.
        /// </summary>
        [XmlIgnore] public virtual IEnumerable<UrlDataExtension> UrlDataExtensions { get; set; }

        /// <summary>
        /// A request URL that begins with a caret counts as a regular expression: "^/news/.*" gives
        /// true, "/news" gives false. A null RequestUrl throws.
        /// </summary>
        public bool IsRegEx => RequestUrl.StartsWith("^");
        [XmlIgnore] public bool IsCanonical { get; set; }
        [XmlIgnore] public bool CanBeRedirected { get; set; }

        /// <summary>
        /// Compares the stored fields only; LanguageSegment, ExcludeFromSitemap, the lists and the
        /// runtime flags are ignored. A null or non-UrlData argument is not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as UrlData;
            if (other == null) return false;

            return ObjectId == other.ObjectId
                   && CustomSetting.Equals(other.CustomSetting)
                   && HttpStatus == other.HttpStatus
                   && IsMaster.Equals(other.IsMaster)
                   && string.Equals(Language, other.Language)
                   && MasterId == other.MasterId
                   && string.Equals(NodeId, other.NodeId)
                   && string.Equals(NodeIdPath, other.NodeIdPath)
                   && string.Equals(RequestUrl, other.RequestUrl)
                   && string.Equals(RouteUrl, other.RouteUrl)
                   && string.Equals(RedirectUrl, other.RedirectUrl)
                   && CreatedAt.Equals(other.CreatedAt)
                   && ModifiedAt.Equals(other.ModifiedAt)
                   && string.Equals(PageProvider, other.PageProvider)
                   && string.Equals(SiteId, other.SiteId);
        }

        /// <summary>
        /// Hashes only fields that Equals compares, so equal records hash alike; changing any of
        /// these after the record is placed in a hash set or dictionary loses it.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies the running value by 397 and XORs in the next field's hash,
                // and a null string contributes 0. For example, ObjectId 1 with a null RequestUrl
                // gives 1 * 397 ^ 0 = 397 after the first step. The unchecked block lets the
                // multiplications wrap instead of throwing on overflow.
                var hashCode = ObjectId;
                hashCode = (hashCode * 397) ^ (RequestUrl != null ? RequestUrl.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CustomSetting.GetHashCode();
                hashCode = (hashCode * 397) ^ HttpStatus;
                hashCode = (hashCode * 397) ^ IsMaster.GetHashCode();
                hashCode = (hashCode * 397) ^ (Language != null ? Language.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ MasterId;
                hashCode = (hashCode * 397) ^ (NodeId != null ? NodeId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (NodeIdPath != null ? NodeIdPath.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (RouteUrl != null ? RouteUrl.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (RedirectUrl != null ? RedirectUrl.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ CreatedAt.GetHashCode();
                hashCode = (hashCode * 397) ^ ModifiedAt.GetHashCode();
                hashCode = (hashCode * 397) ^ (SiteId != null ? SiteId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (PageProvider != null ? PageProvider.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override string ToString()
        {
            // Lists only the identifying and routing fields, each followed by "\n\r". Status-only
            // fields such as SiteId, RedirectUrl and the dates are not shown.
            var sb = new StringBuilder();
            sb.Append(string.Format("Id:{0}\n\r", ObjectId));
            sb.Append(string.Format("HttpStatus:{0}\n\r", HttpStatus));
            sb.Append(string.Format("IsMaster:{0}\n\r", IsMaster));
            sb.Append(string.Format("Language:{0}\n\r", Language));
            sb.Append(string.Format("MasterId:{0}\n\r", MasterId));
            sb.Append(string.Format("NodeId:{0}\n\r", NodeId));
            sb.Append(string.Format("NodeIdPath:{0}\n\r", NodeIdPath));
            sb.Append(string.Format("RequestUrl:{0}\n\r", RequestUrl));
            sb.Append(string.Format("RouteUrl:{0}\n\r", RouteUrl));
            return sb.ToString();
        }
    }

    public static class UrlDataExtensions
    {
        /// <summary>
        /// Returns true only when NodeId parses as an int greater than zero: "12" gives true, while
        /// "0", "-3", "abc", an empty string or null give false. int.TryParse also accepts
        /// surrounding whitespace, so " 12 " passes. A null url throws.
        /// </summary>
        public static bool NodeIdHasCorrectFormat(this UrlData url)
        {
            if (!string.IsNullOrEmpty(url.NodeId))
            {
                int nodeId = 0;
                if (int.TryParse(url.NodeId, out nodeId))
                {
                    if (nodeId > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
    /**** Data extensions ******/
    [EPiServer.Data.Dynamic.EPiServerDataStoreAttribute(AutomaticallyRemapStore = true)]
    public class UrlDataExtension
    {
        /// <summary>
        /// A name/value pair attached to a URL record. ObjectId and UrlDataId carry store indexes
        /// so queries on them can use the index, and the class attribute lets the store remap its
        /// schema when these properties change.
        /// </summary>
        public EPiServer.Data.Identity Id { get; set; }
        [EPiServer.Data.Dynamic.EPiServerDataIndex]
        public int ObjectId { get; set; }
        [EPiServer.Data.Dynamic.EPiServerDataIndex]
        public int UrlDataId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
