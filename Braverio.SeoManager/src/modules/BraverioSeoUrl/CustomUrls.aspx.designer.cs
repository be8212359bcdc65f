namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public partial class CustomUrls
    {
        protected global::Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.HeaderRegion HeaderRegionControl;

        protected global::Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.Header headerControl;

        protected global::Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.TabNavigation tabNavigationControl;

        protected global::System.Web.UI.WebControls.LinkButton btnDeleteAll;

        protected global::System.Web.UI.WebControls.LinkButton btnDeleteAllLanguage;

        protected global::System.Web.UI.WebControls.LinkButton btnDeleteChecked;

        protected global::System.Web.UI.WebControls.LinkButton btnDownload;

        protected global::System.Web.UI.WebControls.Label lblPreserve;

        protected global::System.Web.UI.WebControls.DropDownList ddlPreserve;

        protected global::System.Web.UI.WebControls.LinkButton lbUpdate;

        protected global::System.Web.UI.WebControls.DropDownList ddFilterLanguages;

        protected global::System.Web.UI.WebControls.DropDownList ddlCustomURL;

        protected global::System.Web.UI.WebControls.TextBox txtFilter;

        protected global::System.Web.UI.WebControls.LinkButton btnFilter;

        protected global::System.Web.UI.WebControls.Repeater rptCustomUrls;

        protected global::System.Web.UI.WebControls.Repeater rptPaging;
    }
}
