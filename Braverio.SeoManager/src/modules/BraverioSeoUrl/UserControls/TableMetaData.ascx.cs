/*
 * User control that shows a URL record's metadata: the caller sets UrlDataId and calls
 * ShowMetaData, which loads the model through the view handler and binds its data extensions.
 */
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class TableMetaData : UserControl
    {
        protected Repeater rptMetaData;

        protected TableMetaDataViewModel ViewModel { get; set; }
        public ITableMetaDataViewHandler ViewHandler { get; set; }
        public int UrlDataId { get; set; }

        public void ShowMetaData()
        {
            ViewHandler = ServiceLocator.Current.GetInstance<ITableMetaDataViewHandler>();
            ViewModel = ViewHandler.GetDefaultViewModel(UrlDataId);

            // With no extensions the repeater is hidden and left unbound.
            if (ViewModel.DataExtensions.Count == 0)
            {
                rptMetaData.Visible = false;
                return;
            }

            rptMetaData.DataSource = ViewModel.DataExtensions;
            rptMetaData.DataBind();
        }
    }
}
