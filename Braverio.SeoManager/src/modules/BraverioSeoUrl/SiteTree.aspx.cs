/*
 * Admin page that shows the site tree, with a language filter and two page methods that client
 * script calls to load a selected node's details and to delete a URL record. GetViewHandler
 * chooses the view handler per request from a provider name in the pn query value or, failing
 * that, in the referring URL, and falls back to the default SiteTreeViewHandler. Page_Load
 * rebuilds the handler and model on every request. The language drop-down is filled on the first
 * load, on a site change and on a language change.
 */
using System;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = AccessLevel.Administer)]
    public class SiteTree : BaseAdminPage
    {
        public SiteTreeViewModel ViewModel { get; set; }
        public ISiteTreeViewHandler ViewHandler { get; set; }
        /// <summary>
        /// Set from the ViewDel right on every load.
        /// </summary>
        protected bool deletingIsAllowed;

        protected HeaderRegion HeaderRegionControl;
        protected Header headerControl;
        protected TabNavigation tabNavigationControl;
        protected DropDownList ddFilterLanguages;
        protected PagePicker PagePicker;

        public SiteTree()
            : base(View)
        {
        }

        /// <summary>
        /// Static so both the page and the static web methods can use it. Example: with no pn in
        /// the query and a referrer query of ?pn=Custom&amp;x=1, the pattern captures Custom, since
        /// \w+ stops at the ampersand.
        /// </summary>
        static ISiteTreeViewHandler GetViewHandler()
        {
            ISiteTreeViewHandler viewHandler = null;

            Regex pattern = new Regex("pn\\=(\\w+)");
            string providerName = HttpContext.Current.Request.QueryString["pn"];

            if (string.IsNullOrWhiteSpace(providerName))
            {
                if (HttpContext.Current.Request.UrlReferrer != null)
                {
                    Match match = pattern.Match(HttpContext.Current.Request.UrlReferrer.Query);
                    if (match.Success)
                    {
                       providerName = match.Groups[1].Value;
                    }
                }
            }


            // A handler registered under the provider name is tried; a lookup that throws is
            // ignored, leaving the default below.
            if (!string.IsNullOrWhiteSpace(providerName))
            {
                try
                {
                    var tmpHandler = ServiceLocator.Current.GetInstance<ISiteTreeViewHandler>(providerName);
                    if (tmpHandler != null)
                        viewHandler = tmpHandler;
                }
                catch
                {
                }
            }

            // Default handler when no name was found or the named lookup gave nothing.
            if (viewHandler == null)
                return ServiceLocator.Current.GetInstance<SiteTreeViewHandler>();

            return viewHandler;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Removes the control at a fixed ID in the master page when it is an HtmlMeta and adds
            // an x-ua-compatible header; any exception here is swallowed so the page still loads.
            try
            {
                Control title = Master.FindControl("ctl00$ctl02");
                if (title != null && title is HtmlMeta)
                    Master.Controls[0].Controls.Remove(title);

                Response.AddHeader("x-ua-compatible", "ie=edge");
            }
            catch
            {
            }

            deletingIsAllowed = !NotHaveRights(ViewDel);

            tabNavigationControl.Selected = SelectedTab.View;
            // Handler and model are rebuilt on every request, postbacks included, before the
            // postback's event handlers run.
            ViewHandler = GetViewHandler();
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);

            if (!IsPostBack)
            {
                SetupFilterLanguages();
            }
        }

        #region WebMethods

        /// <summary>
        /// Page method: builds a fresh model with the translated confirm and heading texts, then
        /// lets the handler fill in the node for the given id and language.
        /// </summary>
        [WebMethod]
        public static SiteTreeViewModel GetSelectedNodeInformation(string nodeId, string language)
        {
            var model = new SiteTreeViewModel();
            var viewHandler = GetViewHandler();
            model.AreYouSure = viewHandler.TranslateKeyword("areyousure");
            model.HeadingDelete = viewHandler.TranslateKeyword("headingdelete");

            viewHandler.PopulateSelectedNode(model, nodeId, language);

            return model;
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Reloads the model for the newly selected session site and refills the language list.
        /// </summary>
        protected void headerControl_HeaderEvent(string selectedSite)
        {
            //Reload viewModel when changing site
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);

            SetupFilterLanguages();
        }

        protected void ddFilterLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedLanguage = ((DropDownList)sender).SelectedValue;

            OnLanguageChanged(selectedLanguage);
        }

        #endregion

        #region LogicHandlers

        /// <summary>
        /// Stores the language, refills the drop-down, clears the selected node in the model and
        /// rebinds the page.
        /// </summary>
        void OnLanguageChanged(string selectedLanguage)
        {
            SessionHandler.SelectedLanguage = selectedLanguage;

            SetupFilterLanguages();

            //Clear old selection
            ViewModel = ViewHandler.ClearSelectedNode(ViewModel);

            DataBind();
        }

        #endregion

        #region Ajax

        [WebMethod]
        public static string DeleteUrlData(string urlId)
        {
            // A static page method is reached without the page, so the delete right is checked here.
            if (NotHaveRights(ViewDel))
                throw new HttpException(403, "Forbidden");

            // Convert.ToInt32 throws on a non-numeric id; success is reported as the string OK.
            var viewHandler = GetViewHandler();
            viewHandler.DeleteUrlData(Convert.ToInt32(urlId));

            return "OK";
        }

        #endregion

        #region SetupDropdowns

        private void SetupFilterLanguages()
        {
            SetupLanguageDropDown(ddFilterLanguages, ViewModel.Languages);
        }

        #endregion
    }
}
