using System.Collections.Generic;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// The columns of tblBigTable that the SeoManagerUrlDatas store keeps its properties in: each kind
    /// in alphabetical order of property name, the indexed ones in the Indexed_ columns.
    /// </summary>
    public static class DDSMapper
    {
        public static Dictionary<string, string> Columns { get; } = new Dictionary<string, string>
        {
            { "CustomSetting", "Boolean01" },
            { "ExcludeFromSitemap", "Boolean02" },
            { "IsMaster", "Boolean03" },
            { "CreatedAt", "DateTime01" },
            { "ModifiedAt", "DateTime02" },
            { "HttpStatus", "Indexed_Integer01" },
            { "MasterId", "Integer01" },
            { "ObjectId", "Integer02" },
            { "Language", "Indexed_String01" },
            { "RequestUrl", "Indexed_String02" },
            { "SiteId", "Indexed_String03" },
            { "LanguageSegment", "String01" },
            { "NodeId", "String02" },
            { "NodeIdPath", "String03" },
            { "PageProvider", "String04" },
            { "RedirectUrl", "String05" },
            { "RouteUrl", "String06" }
        };

        public static string GetBigTableColumnName(string propertyName)
        {
            return Columns[propertyName];
        }
    }
}
