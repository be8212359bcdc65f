/*
 * Collects the optional criteria for a URL search in one settable object. Nullable members let a
 * caller leave a criterion unset instead of forcing a default value.
 */
using System.Collections.Generic;

namespace Braverio.SeoManager.Logic.Data
{
    public class SearchUrlRequest
    {
        public string RequestUrl { get; set; }
        public int? HttpStatus { get; set; }
        public string NodeId { get; set; }
        public string LanguageId { get; set; }
        public string SiteId { get; set; }
        public bool? CustomSetting { get; set; }
        public bool PopulateDataExtensions { get; set; }
        public int? Skip { get; set; }
        public int? MaxCount { get; set; }
        public IEnumerable<string> RequestUrlFilters { get; set; }
        public bool? IsMaster { get; set; }

        public string PageProvider { get; set; }
        public bool SpecifyPageProvider { get; set; }

        public SearchUrlRequest()
        {
            // The filter list starts as an empty array rather than null, so it can be enumerated
            // straight away unless a caller sets it to null.
            RequestUrlFilters = new string[] { };
        }
    }
}
