/*
 * Edit-view component that lists a content item's canonical URLs and lets an editor add one or
 * revert one to its previous value. Each request picks a view handler from the content link's
 * provider name, loads the model in Init, applies the license state and shows a notice when
 * request handling is off. Init binds the URL repeater and language list only on the first load,
 * so the add and remove handlers rebind the repeater themselves after reloading the model.
 */
using System;
using Braverio.SeoManager.Licensing;
using EPiServer.Shell.ViewComposition;
using EPiServer.Web;
using System.Linq;
using System.Web.UI.WebControls;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Registers the page as an iframe component in the CMS assets area, reloaded when the edit
    /// context changes, with a height between 400 and 650.
    /// </summary>
    [IFrameComponent(Url = "modules/BraverioSeoUrl/UrlTab.aspx",
        ReloadOnContextChange = true,
        PlugInAreas = "/episerver/cms/assets",
        Categories = "cms",
        MinHeight = 400,
        MaxHeight = 650,
        SortOrder = 201,
        Title = "SEO Toolbox URLs",
        Description = "Shows the current page URLs.",
        IsAvailableForUserSelection = true)]
    public class UrlTab : BaseContentPage
    {
        /// <summary>
        /// Message and flag set when the license check fails.
        /// </summary>
        protected string errorMessage = "";
        protected bool LicenseOK = true;

        protected PlaceHolder phUnsupportedContentType;
        protected PlaceHolder phUrlInfoForPage;
        protected Panel pnlLicense;
        protected Panel pnlUrlsNotGenerated;
        protected Repeater rptCanonicalUrls;
        protected EPiServer.UI.WebControls.ToolButton btnAddCanonicalUrl;
        protected TextBox txtRequestUrl;
        protected RequiredFieldValidator resultUrlReqVal;
        protected RegularExpressionValidator resultUrlRegexVal;
        protected DropDownList ddlLanguage;
        protected Button btnSaveUrl;

        protected UrlTabViewModel ViewModel { get; set; }
        public IUrlTabViewHandler ViewHandler { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Look for appropriate ViewHandler
            SetAppropriateUrlTabViewHandler();

            // Evaluates the data-binding expressions in the page header.
            Page.Header.DataBind();

            // Init must run before CheckLicense, which reads phUnsupportedContentType.Visible and
            // writes to the model that Init loads.
            Init();

            CheckLicense();

            // Both follow the global request-handling setting: when it is false the notice shows
            // and adding is disabled.
            pnlUrlsNotGenerated.Visible = !Logic.Common.Configuration.Global.GlobalSettings.SeoManagerShouldHandleRequests;
            btnAddCanonicalUrl.Enabled = Logic.Common.Configuration.Global.GlobalSettings.SeoManagerShouldHandleRequests;
        }

        /// <summary>
        /// Looks up a handler registered under the content link's provider name; if that lookup
        /// throws, or there is no link or provider name, the default UrlTabViewHandler is used.
        /// </summary>
        protected void SetAppropriateUrlTabViewHandler()
        {
            // Assumption, the PageData associated with this view could be of some custom type !!
            if (CurrentContentLink != null && CurrentContentLink.ProviderName != null)
            {
                try
                {
                    var tmpHandler = ServiceLocator.Current.GetInstance<IUrlTabViewHandler>(CurrentContentLink.ProviderName.ToString());
                    if (tmpHandler != null)
                        ViewHandler = tmpHandler;
                }
                catch
                {
                    ViewHandler = ServiceLocator.Current.GetInstance<UrlTabViewHandler>();
                }
            }
            else
            {
                ViewHandler = ServiceLocator.Current.GetInstance<UrlTabViewHandler>();
            }
        }

        /// <summary>
        /// Without a valid license the license panel shows the prefixed error and both buttons are
        /// disabled; for unsupported content the commerce notice is appended to the model's message
        /// after a line break.
        /// </summary>
        protected void CheckLicense()
        {
            if (LicensingProvider.LicenseIsValid)
            {
                pnlLicense.Visible = false;
            }
            else
            {
                // show error, unlicensed product!!
                pnlLicense.Visible = true;
				errorMessage = string.Format("{0} - {1}", "This site is using an unlicensed version of the SEO Toolbox by Telsavex", LicensingProvider.ErrorMessage);
                btnAddCanonicalUrl.Enabled = false;
                btnSaveUrl.Enabled = false;
                LicenseOK = false;
            }

            if (phUnsupportedContentType.Visible && !string.IsNullOrWhiteSpace(LicensingProvider.EpiServerCommerceNotSupportedMessage))
                ViewModel.UnsupportedContentTypeMessage += "<br/>" + LicensingProvider.EpiServerCommerceNotSupportedMessage;
        }

        protected void btnSaveUrlClick(object sender, EventArgs e)
        {
			// The URL is trimmed and lowercased, passed through the segment generator with
			// letters, digits and / - _ ~ . $ as valid characters, and given a leading slash, so
			// news/item becomes /news/item.
			string manualUrl = txtRequestUrl.Text.Trim().ToLower();
			var options = new UrlSegmentOptions();
			
			options.ValidCharacters = @"\p{L}0-9/\-_~\.\$";
			
			manualUrl = ServiceLocator.Current.GetInstance<IUrlSegmentGenerator>().Create(manualUrl, options);
			
			if (!manualUrl.StartsWith("/"))
                manualUrl = "/" + manualUrl;
            
			// The URL is added for the current site and selected language only when it does not
			// already exist; otherwise an alert shows the model's message formatted with the URL.
			if (!ViewHandler.UrlExist(manualUrl, SiteDefinition.Current.Name, ddlLanguage.SelectedValue, false))
            {
                ViewHandler.AddCanonicalUrl(manualUrl, ViewModel.NodeId, ddlLanguage.SelectedValue, SiteDefinition.Current.Name);
            }
            else
            {
                // Popup javascript alert
                Page.ClientScript.RegisterStartupScript(
                    GetType(),
                    "popupscript",
                    "<script language='javascript'>alert('" + string.Format(ViewModel.UrlAlreadyExistsErrorMessage, manualUrl) + "')</script>");
            }

            // Init returns before binding on postbacks, so the repeater is rebound here from the
            // reloaded model, skipping entries with no language.
            Init();
            rptCanonicalUrls.DataSource = ViewModel.CanonicalUrls.Where(url => url.Language != null);
            rptCanonicalUrls.DataBind();
        }

        protected void btnRemoveClick(object sender, CommandEventArgs e)
        {
            // Reverts the record in the command argument to its previous URL, then reloads and
            // rebinds as the save handler does.
            ViewHandler.UpdateUrlToPrevious(Convert.ToInt32(e.CommandArgument));

            Init();
            rptCanonicalUrls.DataSource = ViewModel.CanonicalUrls.Where(url => url.Language != null);
            rptCanonicalUrls.DataBind();
        }

        #region Helperfunctions

        /// <summary>
        /// Loads the model for the current content. Unsupported types only swap the placeholders;
        /// otherwise button texts and validator messages are applied on every call, and the regex
        /// validator gets its pattern but stays disabled.
        /// </summary>
        private void Init()
        {
            //Setup UI
            ViewModel = ViewHandler.GetDefaultView(CurrentContent.ContentLink);

            if (ViewModel.UnsupportedContentType)
            {
                // Not supported content type, hide UI.
                phUnsupportedContentType.Visible = true;
                phUrlInfoForPage.Visible = false;
            }
            else
            {
                btnSaveUrl.Text = btnSaveUrl.ToolTip = ViewModel.SaveText;
                btnSaveUrl.Enabled = !ViewModel.DisableCanonicalUrl;
                btnAddCanonicalUrl.Text = btnAddCanonicalUrl.ToolTip = ViewModel.AddUrlText;

                resultUrlRegexVal.ErrorMessage = ViewModel.UrlPatternValidationError;
                resultUrlRegexVal.ValidationExpression = Logic.Common.Constants.UrlRegex;
                resultUrlReqVal.ErrorMessage = ViewModel.RequiredFieldError;
                resultUrlRegexVal.Enabled = false;

                if (IsPostBack)
                    return;
                
                // Only Databind if not PostBack!!
                // OBS! Datasources tied to other sources OnSelectedIndexChanged must only be populated on first load
                rptCanonicalUrls.DataSource = ViewModel.CanonicalUrls
                    .Where(url => url.Language != null);
                rptCanonicalUrls.DataBind();
            
                // Languages bind with Culture as the value, which the save handler passes on as
                // the language, and Name as the text.
                ddlLanguage.DataSource = ViewModel.Languages;
                ddlLanguage.DataValueField = "Culture";
                ddlLanguage.DataTextField = "Name";
                ddlLanguage.DataBind();
            }

        }

        #endregion
    }
}
