namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public partial class BulkLoadNotFoundUrls
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.MultiView uploadMultiView;
        protected global::System.Web.UI.WebControls.View uploadView;
        protected global::System.Web.UI.WebControls.FileUpload fileUploadControl;
        protected global::System.Web.UI.WebControls.LinkButton uploadFileButton;
        protected global::System.Web.UI.WebControls.Label errorMessageLabel;
        protected global::System.Web.UI.WebControls.PlaceHolder filesPlaceHolder;
        protected global::System.Web.UI.WebControls.View commitView;
        protected global::System.Web.UI.WebControls.GridView fileGridView;
        protected global::System.Web.UI.WebControls.LinkButton commitFileImport;
        protected global::System.Web.UI.WebControls.Label lblWarning;
        protected global::System.Web.UI.WebControls.View successView;
        protected global::System.Web.UI.WebControls.CheckBox chkPreserve;
        protected global::System.Web.UI.WebControls.CheckBox chkAllowAbsolute;
        protected global::System.Web.UI.WebControls.CheckBox chkImport2;
        protected global::System.Web.UI.WebControls.CheckBox chkMapToExisting;
    }
}
