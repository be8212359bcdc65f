/*
 * Popup page that adds a custom redirect URL or changes the target of an existing one. Page_Load
 * builds the view model from the site and the URL id in the query string. The first load fills the
 * language list, preselects the session language and prefills the fields from query parameters.
 * Two hidden fields, the row id and the target content id, carry state across postbacks. On save,
 * the redirect URL is routed to content, and the content id is stored when the URL matches that
 * content's own URL. A successful save swaps the form for the success placeholder.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Presentation;
using EPiServer.ServiceLocation;
using EditCustomAddressKeys = Braverio.SeoManager.Logic.Common.Constants.QuerystringParameterKeys.EditCustomAddress;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public partial class EditCustomAddress : BasePopupPage
    {
        public static string FileName = "EditCustomAddress.aspx";

        public EditCustomAddress()
        {
            if (ViewHandler == null)
            {
                ViewHandler = ServiceLocator.Current.GetInstance<IEditCustomAddressViewHandler>();
            }
            if (ContentService == null)
            {
                ContentService = ServiceLocator.Current.GetInstance<IContentService>();
            }
            if (AdminManager == null)
            {
                AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();
            }
            
        }

        protected EditCustomAddressViewModel ViewModel;

        public IEditCustomAddressViewHandler ViewHandler { get; set; }

        public IContentService ContentService { get; set; }

        public IAdminManager AdminManager { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, Request.QueryString[EditCustomAddressKeys.UrlId]);

            if (!IsPostBack)
            {
                btnRedirect.Text = btnRedirect.ToolTip = ViewModel.ButtonSaveText;
                SetupLanguageDropDown(this.ddLanguages, this.ViewModel.Languages);
                ddLanguages.SelectedValue = SessionHandler.SelectedLanguage;

                SetValuesFromQueryString();
                cbPreserve.Text = ViewModel.PreserveQueryStrings;
            }
        }

        /// <summary>
        /// SetValuesFromQueryString always writes a number, "0" when there is no id, so this is
        /// true after the first load even for a new entry. btnRedirectClick therefore also checks
        /// whether the request field is disabled.
        /// </summary>
        protected bool UpdateMode
        {
            get
            {
                return !string.IsNullOrWhiteSpace(txthidSelectedUrlId.Value);
            }
        }

        /// <summary>
        /// A missing or non-numeric id leaves urlId at 0, which means add mode.
        /// </summary>
        private void SetValuesFromQueryString()
        {
            int urlId = 0;
            try
            {                
                int.TryParse(Request.QueryString[EditCustomAddressKeys.UrlId], out urlId);
            }
            catch
            {
                Response.Write("Did not get the URL ID, we will create a new url...<br/>");
            }

            // An existing row's request URL is locked, so only its target can change.
            txtRequestUrl.Disabled = urlId > 0;
            
            txthidSelectedUrlId.Value = urlId.ToString(System.Globalization.CultureInfo.InvariantCulture);

            string requestUrl = Request.QueryString[EditCustomAddressKeys.RequestUrl] ?? string.Empty;

            string redirectUrl = Request.QueryString[EditCustomAddressKeys.RedirectUrl] ?? string.Empty;
            string nodeId = Request.QueryString[EditCustomAddressKeys.NodeId] ?? string.Empty;
            string hashId = Request.QueryString[EditCustomAddressKeys.HashId] ?? string.Empty;
            
            txtRequestUrl.Value = requestUrl;
            // A hash parameter is appended as a fragment. For example, redirect "/a" with hash
            // "top" gives "/a#top".
            txtRedirectedUrl.Value = !string.IsNullOrEmpty(hashId) ? string.Format("{0}#{1}", redirectUrl, hashId) : redirectUrl;
            txthidSelectedNodeId.Value = nodeId;

            if (urlId > 0)
            {
                UrlData url = ViewHandler.GetUrlData(urlId);
                if (url != null)
                {
                    // The preserve checkbox is checked when the stored row's LanguageSegment
                    // equals "1".
                    cbPreserve.Checked = url.LanguageSegment == "1";
                }
            }
        }


        /// <summary>
        /// Update and add both trim the typed values and pass them through HandleUrlStrings before
        /// routing. When no content id results, the trimmed raw text is saved instead of the
        /// processed string. The save flag stays false only when an add finds a duplicate, so the
        /// form stays visible.
        /// </summary>
        protected void btnRedirectClick(object sender, EventArgs e)
        {
            bool saved = false;
            if (txtRequestUrl.Disabled && UpdateMode)
            { // Update mode admin is only allowed to change what to redirect to.
                
                txtRedirectedUrl.Value = txtRedirectedUrl.Value.Trim();                
                string redirectUrl = AdminManager.HandleUrlStrings(txtRedirectedUrl.Value);

                try
                {
                    // Routing failures, including exceptions, clear the content id, so the row is
                    // saved as a plain URL.
                    var content = global::EPiServer.Web.Routing.UrlResolver.Current.Route(new global::EPiServer.UrlBuilder(redirectUrl));

                    if (content != null)
                    {
                        if (content is global::EPiServer.Core.PageData)
                        {
                            // A page or media item keeps its id only if its URL in its own
                            // language equals the entered URL, ignoring case. Other content types
                            // keep the id without this check.
                            if (redirectUrl.Equals(global::EPiServer.Web.Routing.UrlResolver.Current.GetUrl(content.ContentLink, (content as global::EPiServer.Core.PageData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                            {

                                txthidSelectedNodeId.Value = content.ContentLink.ID.ToString();
                            }
                            else
                            {
                                txthidSelectedNodeId.Value = "";
                            }
                        }
                        else if (content is global::EPiServer.Core.MediaData)
                        {
                            if (redirectUrl.Equals(global::EPiServer.Web.Routing.UrlResolver.Current.GetUrl(content.ContentLink, (content as global::EPiServer.Core.MediaData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                            {

                                txthidSelectedNodeId.Value = content.ContentLink.ID.ToString();
                            }
                            else
                            {
                                txthidSelectedNodeId.Value = "";
                            }
                        }
                        else
                        {
                            txthidSelectedNodeId.Value = content.ContentLink.ID.ToString();
                        }
                    }
                    else
                    {
                        txthidSelectedNodeId.Value = "";
                    }
                }
                catch
                {
                    txthidSelectedNodeId.Value = "";
                }

                if (txthidSelectedNodeId.Value == "")
                {
                    ViewHandler.UpdateUrlData(Convert.ToInt32(txthidSelectedUrlId.Value), txtRedirectedUrl.Value, txthidSelectedNodeId.Value, ddLanguages.SelectedValue, SessionHandler.SelectedSite, cbPreserve.Checked);
                }
                else
                {
                    ViewHandler.UpdateUrlData(Convert.ToInt32(txthidSelectedUrlId.Value), redirectUrl, txthidSelectedNodeId.Value, ddLanguages.SelectedValue, SessionHandler.SelectedSite, cbPreserve.Checked);
                }

                saved = true;
            }
            else
            { // In Add mode, all fields are possible to chnage  
                txtRequestUrl.Value = txtRequestUrl.Value.Trim();
                string requestUrl = AdminManager.HandleUrlStrings(txtRequestUrl.Value);

                // No default redirect, URL must be unique.
                bool urlExist = UrlExist(requestUrl, SessionHandler.SelectedSite, ddLanguages.SelectedValue, true);
                if (urlExist)
                {
                    // The message is JavaScript-encoded because it sits inside a single-quoted
                    // alert call.
                    ClientScript.RegisterStartupScript(GetType(), "popupscript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(string.Format(ViewModel.UrlAlreadyExistsErrorMessage, requestUrl)) + "')</script>");
                }
                else
                {
                    txtRedirectedUrl.Value = txtRedirectedUrl.Value.Trim();
                    string redirectUrl = AdminManager.HandleUrlStrings(txtRedirectedUrl.Value);

                    // Routing runs only when no content id is already in the hidden field. Unlike
                    // the update branch, it has no try/catch, and content that is neither page nor
                    // media leaves the field empty.
                    if (string.IsNullOrEmpty(txthidSelectedNodeId.Value))
                    {
                        var content = global::EPiServer.Web.Routing.UrlResolver.Current.Route(new global::EPiServer.UrlBuilder(redirectUrl));

                        if (content != null)
                        {
                            if (content is global::EPiServer.Core.PageData)
                            {
                                if (redirectUrl.Equals(global::EPiServer.Web.Routing.UrlResolver.Current.GetUrl(content.ContentLink, (content as global::EPiServer.Core.PageData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    txthidSelectedNodeId.Value = content.ContentLink.ID.ToString();
                                }
                                else
                                {
                                    txthidSelectedNodeId.Value = "";
                                }
                            }
                            else if (content is global::EPiServer.Core.MediaData)
                            {
                                if (redirectUrl.Equals(global::EPiServer.Web.Routing.UrlResolver.Current.GetUrl(content.ContentLink, (content as global::EPiServer.Core.MediaData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                                {
                                    txthidSelectedNodeId.Value = content.ContentLink.ID.ToString();
                                }
                                else
                                {
                                    txthidSelectedNodeId.Value = "";
                                }
                            }
                        }
                    }

                    if (txthidSelectedNodeId.Value == "")
                    {                        
                        // The provider name comes from the "pn" query parameter.
                        ViewHandler.AddUrlData(requestUrl, txtRedirectedUrl.Value, txthidSelectedNodeId.Value, ddLanguages.SelectedValue, SessionHandler.SelectedSite, Request.QueryString["pn"], cbPreserve.Checked);
                    }
                    else
                    {
                        ViewHandler.AddUrlData(requestUrl, redirectUrl, txthidSelectedNodeId.Value, ddLanguages.SelectedValue, SessionHandler.SelectedSite, Request.QueryString["pn"], cbPreserve.Checked);
                    }

                    saved = true;
                }
            }

            if (saved)
            {
                phAdd.Visible = false;
                phSuccess.Visible = true;
            }
        }

        /// <summary>
        /// Fires on a postback from the language list and does not save anything.
        /// </summary>
        protected void ddLanguages_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing language clears the target and its picked node, since a link chosen for one
            // language may not resolve in another.
            txtRedirectedUrl.Value = "";
            txthidSelectedNodeId.Value = "";
        }
    }
}
