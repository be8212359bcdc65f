/*
 * User control that binds a list of URL records to its repeater when ShowData is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class RelatedUrls : UserControl
    {
        protected Repeater rptRelatedUrls;

        public List<UrlData> Items { get; set; }

        public void ShowData()
        {
            // A null or empty list leaves the repeater unbound.
            if (Items != null && Items.Any())
            {
                rptRelatedUrls.DataSource = Items;
                rptRelatedUrls.DataBind();
            }
        }        
    }
}
