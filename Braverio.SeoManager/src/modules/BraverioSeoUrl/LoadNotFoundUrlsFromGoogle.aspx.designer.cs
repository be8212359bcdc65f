namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public partial class LoadNotFoundUrlsFromGoogle
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.PlaceHolder phLogin;
        protected global::System.Web.UI.WebControls.LinkButton btnFetch;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.PlaceHolder phSites;
        protected global::System.Web.UI.WebControls.DropDownList ddlSites;
        protected global::System.Web.UI.WebControls.LinkButton lbLoginAgain;
        protected global::System.Web.UI.WebControls.LinkButton lbGetUlrs;
        protected global::System.Web.UI.WebControls.Repeater rptURLs;
        protected global::System.Web.UI.WebControls.Literal litURLs;
        protected global::System.Web.UI.WebControls.LinkButton btnCommit;
        protected global::System.Web.UI.WebControls.PlaceHolder phImpSuccess;
        protected global::System.Web.UI.WebControls.Label lblImportSuccess;
    }
}
