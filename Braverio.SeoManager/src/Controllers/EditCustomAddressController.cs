/*
 * Serves an admin page for creating or editing a custom address that redirects one request URL to
 * a target URL, limited by role to the listed administrator and SEO groups. Index builds the view
 * model from the site held in session and the query string, which can prefill the URLs, the picked
 * content node and an existing record id. btnRedirectClick chooses by the posted model: with a
 * locked request URL and an id it updates that record, otherwise it checks for a duplicate and
 * adds a new one. Before saving, both paths try to resolve the target URL to a content item so its
 * id can be stored with it. Changing the language clears the target and stores the new language in
 * session, which Index reads on later visits.
 */
namespace Braverio.SeoManager.Controllers
{
    using System;

    using EPiServer;
    using EPiServer.Core;
    using EPiServer.ServiceLocation;
    using EPiServer.Web.Routing;

    using Braverio.SeoManager.Logic.Common;
    using static Braverio.SeoManager.Logic.Common.Constants;
    using Braverio.SeoManager.Logic.Core;
    using Braverio.SeoManager.Logic.Data;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.modules.BraverioSeoUrl;

    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Authorization;
    using System.Globalization;
    using System.Text.Encodings.Web;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using EPiServer.Web;

    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class EditCustomAddressController : BaseController
    {
        /// <summary>
        /// Holds the model of the current request; each action replaces it before rendering, so
        /// nothing carries over between requests.
        /// </summary>
        protected EditCustomAddressViewModel ViewModel;
        public static string FileName = "EditCustomAddress";

        public IEditCustomAddressViewHandler ViewHandler { get; set; }
        public IContentService ContentService { get; set; }
        public IAdminManager AdminManager { get; set; }

        /// <summary>
        /// Any dependency passed in as null is taken from the global service locator instead, so
        /// every property is set once construction ends.
        /// </summary>
        public EditCustomAddressController(IEditCustomAddressViewHandler viewHandler, IAdminManager adminManager, IContentService contentService)
        {
            this.ViewHandler = viewHandler;
            this.AdminManager = adminManager;
            this.ContentService = contentService;

            if (this.ViewHandler == null)
                this.ViewHandler = ServiceLocator.Current.GetInstance<IEditCustomAddressViewHandler>();

            if (this.ContentService == null)
                this.ContentService = ServiceLocator.Current.GetInstance<IContentService>();

            if (this.AdminManager == null)
                this.AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();
        }

        [HttpGet]
        public IActionResult Index()
        {
            // The query's url id is passed through as raw text; SetValuesFromQueryString below
            // parses it again for its own use.
            this.ViewModel = this.ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite, (string)Request.Query[QuerystringParameterKeys.EditCustomAddress.UrlId]);
            this.ViewModel.btnRedirectText =
                this.ViewModel.ButtonSaveText;

            this.ViewModel.SelectedLanguage =
                SessionHandler.SelectedLanguage;

            #region Querystring Items

            // Runs after the defaults are loaded, so values from the query string override them.
            this.SetValuesFromQueryString();

            #endregion
            this.ViewModel.cbPreserveText = this.ViewModel.PreserveQueryStrings;

            return View(this.ViewModel);
        }

        private void SetValuesFromQueryString()
        {
            // UrlId
            int urlId = 0;
            try
            {
                // TryParse leaves urlId at 0 when the value is missing or not a number, so such
                // requests are treated as new addresses.
                int.TryParse(
                    (string)Request.Query[QuerystringParameterKeys.EditCustomAddress.UrlId],
                    out urlId);
            }
            catch { ; }
            // A positive id locks the request URL box, and btnRedirectClick later reads this flag
            // to choose the update path.
            this.ViewModel.txtRequestUrlDisabled =
                urlId > 0;

            // Always holds a number as text, "0" for new addresses, so UpdateMode is true whenever
            // this method has run; the lock flag above is the deciding check.
            this.ViewModel.txthidSelectedUrlIdValue =
                urlId.ToString(CultureInfo.InvariantCulture);

            // Urls
            string requestUrl = (string)Request.Query[QuerystringParameterKeys.EditCustomAddress.RequestUrl] ?? string.Empty;
            string redirectedUrl = (string)Request.Query[QuerystringParameterKeys.EditCustomAddress.RedirectUrl] ?? string.Empty;
            string nodeId = (string)Request.Query[QuerystringParameterKeys.EditCustomAddress.NodeId] ?? string.Empty;

            // append #hashid
            string hashid = (string)Request.Query[QuerystringParameterKeys.EditCustomAddress.HashId] ?? string.Empty;

            ViewModel.txtRequestUrlValue = requestUrl;

            // A hash id is kept by appending it as a fragment, so redirect "/page" with hash "top"
            // becomes "/page#top".
            this.ViewModel.txtRedirectedUrlValue =
                !string.IsNullOrEmpty(hashid)
                ? string.Format("{0}#{1}", redirectedUrl, hashid)
                : redirectedUrl;

            this.ViewModel.txthidSelectedNodeIdValue =
                nodeId;

            if (urlId > 0)
            {
                var urlData = this.ViewHandler.GetUrlData(urlId);
                if (urlData != null)
                {
                    // The stored record's LanguageSegment of "1" stands for a checked preserve
                    // box; any other value leaves it unchecked.
                    this.ViewModel.cbPreserveChecked = urlData.LanguageSegment == "1";
                 }
            }

        }

        /// <summary>
        /// True for any non-blank hidden id, including "0"; it only takes the update path together
        /// with txtRequestUrlDisabled.
        /// </summary>
        protected bool UpdateMode
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.ViewModel.txthidSelectedUrlIdValue);
            }
        }

        [HttpPost]
        public IActionResult btnRedirectClick(EditCustomAddressViewModel viewModel)
        {
            bool successful = false;
            ViewModel = viewModel;


            // Refills the view model's default texts and lists, which are not part of the posted
            // form values.
            this.ViewHandler.FillDefaultViewModel(SessionHandler.SelectedSite, (string)this.Request.Query[QuerystringParameterKeys.EditCustomAddress.UrlId], ViewModel);

            if (this.ViewModel.txtRequestUrlDisabled && this.UpdateMode)
            {
                this.ViewModel.txtRedirectedUrlValue =
                    (this.ViewModel.txtRedirectedUrlValue ?? "").Trim();

                // Normalises the trimmed target through the admin manager; the routing below and
                // the stored value on a match use this normalised form.
                string redirectToUrl =
                    this.AdminManager.HandleUrlStrings(
                        this.ViewModel.txtRedirectedUrlValue);

                try
                {
                    // Routes the target to content. A page or media item counts as a match only if
                    // its own URL in its language equals the target, ignoring case, so "/About"
                    // matches a page at "/about". Other routed content is accepted at once, and no
                    // content or any error leaves no node.
                    var content = UrlResolver.Current.Route(new UrlBuilder(redirectToUrl));
                    if (content is PageData)
                    {
                        if (redirectToUrl.Equals(UrlResolver.Current.GetUrl(content.ContentLink, (content as PageData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                            this.ViewModel.txthidSelectedNodeIdValue = content.ContentLink.ID.ToString();
                        else
                            this.ViewModel.txthidSelectedNodeIdValue = "";
                    }
                    else if (content is MediaData)
                    {
                        if (redirectToUrl.Equals(UrlResolver.Current.GetUrl(content.ContentLink, (content as MediaData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                            this.ViewModel.txthidSelectedNodeIdValue = content.ContentLink.ID.ToString();
                        else
                            this.ViewModel.txthidSelectedNodeIdValue = "";
                    }
                    else if (content != null)
                        this.ViewModel.txthidSelectedNodeIdValue = content.ContentLink.ID.ToString();
                    else
                        this.ViewModel.txthidSelectedNodeIdValue = "";
                }
                catch
                {
                    this.ViewModel.txthidSelectedNodeIdValue = "";
                }

                // With no matched node, the trimmed text as typed is saved instead of the
                // normalised URL, together with the empty node id.
                if (this.ViewModel.txthidSelectedNodeIdValue == "")
                {
                    this.ViewHandler.UpdateUrlData(
                       Convert.ToInt32(this.ViewModel.txthidSelectedUrlIdValue),
                       this.ViewModel.txtRedirectedUrlValue,
                       this.ViewModel.txthidSelectedNodeIdValue,
                       this.ViewModel.SelectedLanguage,
                       SessionHandler.SelectedSite,
                       this.ViewModel.cbPreserveChecked);
                }
                else
                {
                    this.ViewHandler.UpdateUrlData(
                        Convert.ToInt32(this.ViewModel.txthidSelectedUrlIdValue),
                        redirectToUrl,
                        this.ViewModel.txthidSelectedNodeIdValue,
                        this.ViewModel.SelectedLanguage,
                        SessionHandler.SelectedSite,
                        this.ViewModel.cbPreserveChecked);
                }
                // The update path counts as successful whether or not a node was matched.
                successful = true;

            }
            else
            {
                this.ViewModel.txtRequestUrlValue =
                    (this.ViewModel.txtRequestUrlValue ?? "").Trim();

                string requestUrl =
                    this.AdminManager.HandleUrlStrings(
                        this.ViewModel.txtRequestUrlValue);

                // A request URL already stored for this site and language stops the add and shows
                // a browser alert. The message is JavaScript-encoded so quotes in the URL cannot
                // break the script string.
                if (UrlExist(requestUrl, SessionHandler.SelectedSite, this.ViewModel.SelectedLanguage, true))
                {
                    this.ViewModel.StartupScript = "<script language='javascript'>alert('" + JavaScriptEncoder.Default.Encode(string.Format(this.ViewModel.UrlAlreadyExistsErrorMessage, requestUrl)) + "')</script>";
                }
                else
                {

                    this.ViewModel.txtRedirectedUrlValue =
                        (this.ViewModel.txtRedirectedUrlValue ?? "").Trim();

                    string redirectUrl =
                        this.AdminManager.HandleUrlStrings(
                            this.ViewModel.txtRedirectedUrlValue);

                    // Resolution is skipped when a node id was already picked, and that id is
                    // kept. Unlike the update path, routed content that is neither a page nor
                    // media leaves the value as it was.
                    if (string.IsNullOrEmpty(this.ViewModel.txthidSelectedNodeIdValue))
                    {
                        try
                        {
                            var content = UrlResolver.Current.Route(new UrlBuilder(redirectUrl));
                            if (content is PageData)
                            {
                                if (redirectUrl.Equals(UrlResolver.Current.GetUrl(content.ContentLink, (content as PageData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                                    this.ViewModel.txthidSelectedNodeIdValue = content.ContentLink.ID.ToString();
                                else
                                    this.ViewModel.txthidSelectedNodeIdValue = "";
                            }
                            else if (content is MediaData)
                            {
                                if (redirectUrl.Equals(UrlResolver.Current.GetUrl(content.ContentLink, (content as MediaData).Language.Name), StringComparison.InvariantCultureIgnoreCase))
                                    this.ViewModel.txthidSelectedNodeIdValue = content.ContentLink.ID.ToString();
                                else
                                    this.ViewModel.txthidSelectedNodeIdValue = "";
                            }
                        }
                        catch
                        {
                            this.ViewModel.txthidSelectedNodeIdValue = "";
                        }
                    }
                    if (this.ViewModel.txthidSelectedNodeIdValue == "")
                    {
                        // The provider name is read from the current query string, not from the
                        // posted model.
                        this.ViewHandler.AddUrlData(
                            requestUrl,
                            this.ViewModel.txtRedirectedUrlValue,
                            this.ViewModel.txthidSelectedNodeIdValue,
                            this.ViewModel.SelectedLanguage,
                            SessionHandler.SelectedSite,
                            (string)this.Request.Query[Constants.ProviderNameKey],
                            this.ViewModel.cbPreserveChecked);
                    }
                    else
                    {
                        this.ViewHandler.AddUrlData(
                             requestUrl,
                             redirectUrl,
                             this.ViewModel.txthidSelectedNodeIdValue,
                             this.ViewModel.SelectedLanguage,
                             SessionHandler.SelectedSite,
                             (string)this.Request.Query[Constants.ProviderNameKey],
                             this.ViewModel.cbPreserveChecked);
                    }
                    successful = true;

                }
            }
            // Success swaps the add form for the success panel. A duplicate is the only failing
            // case, and it restores the button and checkbox texts for the form shown again.
            if (successful)
            {
                this.ViewModel.phAddVisible = false;
                this.ViewModel.phSuccessVisible = true;
            }
            else
            {
                this.ViewModel.cbPreserveText = this.ViewModel.PreserveQueryStrings;
                this.ViewModel.btnRedirectText =
                    this.ViewModel.ButtonSaveText;
            }

            return View(this.ViewModel);
        }

        [HttpPost]
        public IActionResult ddLanguages_OnSelectedIndexChanged(EditCustomAddressViewModel viewModel)
        {
            ViewModel = viewModel;

            this.ViewHandler.FillDefaultViewModel(SessionHandler.SelectedSite, (string)this.Request.Query[QuerystringParameterKeys.EditCustomAddress.UrlId], ViewModel);

            // Changing language clears the redirect box and its picked node, since the previous
            // target was resolved for the other language.
            this.ViewModel.txtRedirectedUrlValue = "";
            this.ViewModel.txthidSelectedNodeIdValue = "";

            // Saving the choice in session makes it the default language for the next Index
            // request and other pages that read it.
            SessionHandler.SelectedLanguage = ViewModel.SelectedLanguage;

            this.ViewModel.cbPreserveText = this.ViewModel.PreserveQueryStrings;

            return View(this.ViewModel);
        }
    }
}
