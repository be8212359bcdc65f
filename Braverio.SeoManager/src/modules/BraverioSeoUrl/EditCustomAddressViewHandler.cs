/*
 * Backs the form for adding or editing a single redirect entry, and for turning a gone (410) entry
 * into a redirect. The view model is filled with translated labels and the site's languages.
 * AddUrlData, UpdateUrlData and Redirect410Url then write UrlData records through the URL
 * provider. Every status these methods set is 302 when the current request has status=302 in its
 * query and 301 otherwise, so they must run inside a request. AddUrlData and UpdateUrlData clear
 * the provider's cache after saving an entry whose request address starts with "^".
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    #region Using Declarations
    
    using Braverio.SeoManager.Logic.Core;
    using Braverio.SeoManager.Logic.Data;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

    #endregion

    /// <summary>
    /// Registered as the IEditCustomAddressViewHandler implementation; the constructor passes its
    /// dependencies unchanged to the base handler.
    /// </summary>
    [ServiceConfiguration(typeof(IEditCustomAddressViewHandler))]
    public class EditCustomAddressViewHandler : BaseAdminPageViewHandler, IEditCustomAddressViewHandler
    {
        #region Constructors and Destructors

        public EditCustomAddressViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            BaseTranslationPath = "/pages/editcustomaddress/";
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// A urlId of "0", null or empty selects the add heading, and any other value selects the
        /// edit heading.
        /// </summary>
        public EditCustomAddressViewModel GetDefaultViewModel(string siteId, string urlId)
        {
            var viewModel = new EditCustomAddressViewModel
                                {
                                    ButtonSaveText = Translate("save"),
                                    HeadingAddUrls = urlId == "0" || string.IsNullOrEmpty(urlId) ? Translate("addurl") : Translate("editurl"),
                                    HeadingRedirectingFrom = Translate("redirectedfrom"),
                                    HeadingRedirectingFromExample = Translate("redirectedfromexample"),
                                    HeadingRedirectingTo = Translate("redirectedto"),
                                    HeadingCustomUrl = Translate("customurl"),
                                    UrlAlreadyExistsErrorMessage = Translate("errormessage"),
                                    Choose = Translate("choose"),
                                    Languages = GetSiteLanguages(siteId),
                                    LanguageTranslations = GetLanguageTranslations(),
                                    LanguageWarning = Translate("languagewarning"),
                                    PreserveQueryStrings = Translate("preservequerystrings")
                                };

            return viewModel;
        }

        /// <summary>
        /// Sets the same labels as GetDefaultViewModel on an existing model, leaving its form
        /// values, such as the entered addresses, as they are.
        /// </summary>
        public void FillDefaultViewModel(string siteId, string urlId, EditCustomAddressViewModel viewModel)
        {
            viewModel.ButtonSaveText = Translate("save");
            viewModel.HeadingAddUrls = urlId == "0" || string.IsNullOrEmpty(urlId) ? Translate("addurl") : Translate("editurl") ;
            viewModel.HeadingRedirectingFrom = Translate("redirectedfrom");
            viewModel.HeadingRedirectingFromExample = Translate("redirectedfromexample");
            viewModel.HeadingRedirectingTo = Translate("redirectedto");
            viewModel.HeadingCustomUrl = Translate("customurl");
            viewModel.UrlAlreadyExistsErrorMessage = Translate("errormessage");
            viewModel.Choose = Translate("choose");
            viewModel.Languages = GetSiteLanguages(siteId);
            viewModel.LanguageTranslations = GetLanguageTranslations();
            viewModel.LanguageWarning = Translate("languagewarning");
            viewModel.PreserveQueryStrings = Translate("preservequerystrings");
        }

        /// <summary>
        /// Creates a new custom entry and saves it with the collide-checking save. A blank
        /// providerName is stored as null, and preserveQueryStrings is recorded as LanguageSegment
        /// "1".
        /// </summary>
        public void AddUrlData(string requestUrl, string redirectUrl, string nodeId, string language, string siteId, string providerName, bool preserveQueryStrings)
        {
            const int redirectStatus = 301;
            const int redirectStatusSearchEngine = 302;

            if (string.IsNullOrWhiteSpace(providerName))
            {
                providerName = null;
            }

            var newUrl = new UrlData
            {
                RequestUrl = requestUrl,
                RedirectUrl = redirectUrl,
                Language = language,
                NodeId = nodeId,
                CustomSetting = true,
                HttpStatus = HttpContextHelper.Current.Request.Query["status"] == "302" ? redirectStatusSearchEngine : redirectStatus,
                SiteId = siteId,
                PageProvider = providerName,
                LanguageSegment = preserveQueryStrings ? "1" : null
            };
            UrlProvider.SaveUrlDataWithCollideCheck(newUrl, true, true);
            if (newUrl.RequestUrl != null && newUrl.RequestUrl.StartsWith("^"))
            {
                UrlProvider.ClearCacheForUrlProvider();
            }
        }

        /// <summary>
        /// Does nothing when no entry has the given id. A gone (410) entry goes to Redirect410Url,
        /// which uses only nodeId and redirectUrl, so language, siteId and preserveQueryStrings are
        /// ignored on that path. Any other entry has its fields overwritten and is saved with
        /// SaveUrlData, without the collide check that AddUrlData uses.
        /// </summary>
        public void UpdateUrlData(int urlId, string redirectUrl, string nodeId, string language, string siteId, bool preserveQueryStrings)
        {
            var urlData = UrlProvider.GetUrlData(urlId);
            if (urlData != null)
            {
                if (urlData.HttpStatus == Constants.GONE_410)
                {
                    Redirect410Url(urlData, nodeId, redirectUrl);
                }
                else
                {
                    urlData.Language = language;
                    urlData.RedirectUrl = redirectUrl;
                    urlData.NodeId = nodeId;
                    urlData.CustomSetting = true;
                    const int redirectStatus = 301;
                    const int redirectStatusSearchEngine = 302;
                    urlData.HttpStatus = HttpContextHelper.Current.Request.Query["status"] == "302" ? redirectStatusSearchEngine : redirectStatus;
                    urlData.SiteId = siteId;
                    urlData.LanguageSegment = preserveQueryStrings ? "1" : null;
                    UrlProvider.SaveUrlData(urlData);
                }

                // Runs after either path, and neither path changes RequestUrl, so the check sees
                // the stored address.
                if (urlData.RequestUrl != null && urlData.RequestUrl.StartsWith("^"))
                {
                    UrlProvider.ClearCacheForUrlProvider();
                }
            }
        }

        public UrlData GetUrlData(int urlId)
        {
            return UrlProvider.GetUrlData(urlId);
        }

        /// <summary>
        /// Both queries run before the gone entry is saved, so their results come from the node's
        /// state before the change. Redirects are fetched with the status the new ones will get,
        /// and masters with status 200. A gone entry without a node has no such entries (a search
        /// without a node would find those of every node).
        /// </summary>
        public void Redirect410Url(UrlData goneMasterUrlData, string redirectNodeId, string redirectUrl)
        {
            // Empty lists leave RedirectUrls with nothing to do when the gone entry has no node.
            var redirectUrlsToSave = new List<UrlData>();
            var masterUrlsToSave = new List<UrlData>();
            if (!string.IsNullOrEmpty(goneMasterUrlData.NodeId))
            {
                //Get the redirects
                redirectUrlsToSave = UrlProvider.GetUrlData(new SearchUrlRequest {NodeId = goneMasterUrlData.NodeId ,HttpStatus = HttpContextHelper.Current.Request.Query["status"] == "302" ? Constants.TEMP_REDIRECT_302 : Constants.PERMANENT_REDIRECT_301 }).ToList();
                //Get the masters
                masterUrlsToSave = UrlProvider.GetUrlData(new SearchUrlRequest { NodeId = goneMasterUrlData.NodeId, HttpStatus = Constants.OK_200 }).ToList();
            }

            //Remember to do the gone url!
            TransformToUrl(goneMasterUrlData, redirectNodeId, redirectUrl);
            // The gone entry is saved before the other entries of its former node are moved to the
            // same target.
            UrlProvider.SaveUrlData(goneMasterUrlData);

            //Start the transform
            RedirectUrls(redirectUrlsToSave, redirectNodeId, redirectUrl);
            // The node's former master entries lose IsMaster and become redirects to the same
            // target as well.
            RedirectUrls(masterUrlsToSave, redirectNodeId, redirectUrl);
        }

        /// <summary>
        /// Applies TransformToUrl to each entry and saves it on its own, so an exception partway
        /// leaves the earlier entries saved.
        /// </summary>
        private void RedirectUrls(IEnumerable<UrlData> urlsToRedirect, string redirectNodeId, string redirectUrl)
        {
            foreach (var urlToRedirect in urlsToRedirect)
            {
                TransformToUrl(urlToRedirect, redirectNodeId, redirectUrl);
                UrlProvider.SaveUrlData(urlToRedirect);
            }
        }
        /// <summary>
        /// Turns an entry into a custom redirect in place. Its RequestUrl stays, so the old address
        /// now leads to redirectUrl and redirectNodeId, and both targets are written even when
        /// null.
        /// </summary>
        private void TransformToUrl(UrlData urlToTransform, string redirectNodeId, string redirectUrl)
        {
            urlToTransform.HttpStatus = HttpContextHelper.Current.Request.Query["status"] == "302" ? Constants.TEMP_REDIRECT_302 : Constants.PERMANENT_REDIRECT_301;
            urlToTransform.IsMaster = false;
            urlToTransform.CustomSetting = true;
            urlToTransform.RedirectUrl = redirectUrl;
            urlToTransform.NodeId = redirectNodeId;
        }

        #endregion
    }

    #region Using Declarations

    
    #endregion

    /// <summary>
    /// Holds the edit form's labels, the site's languages, the entry being edited, and the form's
    /// current values and visibility flags.
    /// </summary>
    public class EditCustomAddressViewModel:BaseViewModel
    {
        #region Public Properties

        public string StartupScript { get; set; }

        public string HeadingAddUrls { get; set; }

        public string HeadingRedirectingFrom { get; set; }

        public string HeadingRedirectingFromExample { get; set; }

        public string HeadingRedirectingTo { get; set; }

        public string HeadingCustomUrl { get; set; }

        public string Choose { get; set; }

        /// <summary>
        /// The add section is shown unless a caller hides it.
        /// </summary>
        public bool phAddVisible { get; set; } = true;

        
        public string ButtonSaveText { get; set; }

        public string UrlAlreadyExistsErrorMessage { get; set; }

        /// <summary>
        /// Fully qualified, so this is the BasePage Language type that GetSiteLanguages fills.
        /// </summary>
        public List<Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.Language> Languages { get; set; }

        public UrlData UrlDataItem { get; set; }

        public string LanguageWarning { get; set; }

        public string PreserveQueryStrings { get; set; }
        
        #endregion

        /// <summary>
        /// These form values and flags are not set by any method of the handler above; they are
        /// left to whatever code drives the page.
        /// </summary>
        public string btnRedirectText { get; set; }
        public string cbPreserveText { get; set; }
        public string SelectedLanguage { get; set; }
        public bool cbPreserveChecked { get; set; }
        public bool txtRequestUrlDisabled { get; set; }
        public string txthidSelectedUrlIdValue { get; set; }
        public string txtRequestUrlValue { get; set; }
        public string txtRedirectedUrlValue { get; set; }
        public string txthidSelectedNodeIdValue { get; set; }
        public bool phSuccessVisible { get; set; }
    }
}
