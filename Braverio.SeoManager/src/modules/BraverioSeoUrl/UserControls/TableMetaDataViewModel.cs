/*
 * Holds a UrlData's extension rows and two column labels for the metadata table.
 */
using System.Collections.Generic;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class TableMetaDataViewModel : BaseViewModel
    {
        public List<UrlDataExtension> DataExtensions { get; set; }

        /// <summary>
        /// The list starts empty, so a fresh model can be iterated at once; the setter can still
        /// replace it, including with null.
        /// </summary>
        public TableMetaDataViewModel() =>
            DataExtensions = new List<UrlDataExtension>();
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
