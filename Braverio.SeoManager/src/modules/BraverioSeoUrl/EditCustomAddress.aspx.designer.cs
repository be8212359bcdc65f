namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public partial class EditCustomAddress
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.PlaceHolder phAdd;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden txthidSelectedUrlId;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRequestUrl;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden txthidSelectedNodeId;

        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRedirectedUrl;

        protected global::System.Web.UI.WebControls.DropDownList ddLanguages;

        protected global::System.Web.UI.WebControls.CheckBox cbPreserve;

        protected global::Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.PagePicker PagePicker;

        protected global::System.Web.UI.WebControls.LinkButton btnRedirect;

        protected global::System.Web.UI.WebControls.PlaceHolder phSuccess;
    }
}
