/*
 * Turns an uploaded list of addresses into redirect or not-found entries in two steps. BulkLoad
 * reads the stream into rows, normalises each source address with HandleUrl and returns the pairs
 * for preview. ConvertToUrlDatas then turns the chosen pairs into UrlData records, and
 * CommitBulkLoad saves them through the URL provider. The redirect status comes from the "status"
 * query value of the current request, so ConvertToUrlDatas needs a live request.
 * GetDefaultViewModel supplies the translated labels for the upload screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Helpers;
using Braverio.SeoManager.Logic.Presentation;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    #region Using Declarations

    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Braverio.SeoManager.Logic.Core;
    using Braverio.SeoManager.Logic.Data;
    using Braverio.SeoManager.Logic.Helpers;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

    #endregion

    /// <summary>
    /// Registered with the service locator as the IBulkLoadNotFoundUrlsViewHandler implementation;
    /// the constructor passes its dependencies unchanged to the base handler, whose UrlProvider and
    /// Translate the methods below use.
    /// </summary>
    [ServiceConfiguration(typeof(IBulkLoadNotFoundUrlsViewHandler))]
    public class BulkLoadNotFoundUrlsViewHandler : BaseAdminPageViewHandler, IBulkLoadNotFoundUrlsViewHandler
    {
        #region Constructors and Destructors

        public BulkLoadNotFoundUrlsViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // Sets the base path that Translate uses when it looks up the keys in this class, such
            // as "importsuccess".
            BaseTranslationPath = "/pages/customurls/";
        }

        #endregion

        /// <summary>
        /// Returns the same text that GetDefaultViewModel puts in ImportSuccess, without building
        /// the whole view model.
        /// </summary>
        public string TranslateImportSuccess()
        {
            return Translate("importsuccess");
        }
        
        #region Methods
        private static Regex rePath = new Regex(@"^[^:]+://[^/]+(.+)");
        ///	this is the default handler, called when there are no parameters
        public BulkLoadNotFoundUrlsViewModel GetDefaultViewModel()
        {
            // Only label texts are set here; the four visibility flags keep their default of true
            // and every other property is left for the caller to fill.
            var viewModel = new BulkLoadNotFoundUrlsViewModel
                                {
                                    FileUploadLabel = Translate("uploadlabel"),
                                    SelectFileText = Translate("uploadselectfile"),
                                    NoFileSelectedText = Translate("uploadnofileselected"),
                                    Heading = Translate("uploadheading"),
                                    UploadButtonText = Translate("uploadbutton"),
                                    CommitUploadButtonText = Translate("commituploadbutton"),
                                    NotAcceptedFileTypeText = Translate("notacceptedfiltetypetext"),
                                    ImportSuccess = Translate("importsuccess"),
                                    ErrorUploadingFile = Translate("erroruploadingfile"),
                                    DuplicatedUrlsWarning = Translate("duplicatedurlswarning"),
                                    LanguageWarning = Translate("languagewarning"),
                                    ChkImport = Translate("chkimport"),
                                    MapToExisting = Translate("maptoexisting"),
                                    ChkPreserve = Translate("chkpreserve"),
                                    ChkAllowAbsolute = Translate("allowabsolute")
                                };

            return viewModel;
        }

        /// <summary>
        /// Returns a failed response unless the file yields at least one usable row. Each pair
        /// takes its source from HandleUrl and its target from the row's URLS value as is, and rows
        /// for which HandleUrl gives null or empty are dropped. Any exception while reading is
        /// logged and swallowed, so the caller sees Success false and UrlsPairs may still be null.
        /// </summary>
        public BulkLoadResponse BulkLoad(BulkLoadNotFoundUrlsFormState request, string siteId, bool blnAllowAbsolute)
        {
            var response = new BulkLoadResponse { Success = false };

            try
            {

                var engine = new BraverioFileHelperEngine();
                var sr = new StreamReader(request.File);
                var urls = engine.ReadStream(sr);


                // Each row is paired with its normalised address, so HandleUrl runs once per row
                // and its result serves both the filter and From.
                response.UrlsPairs = urls.Select(r => new { r, handledUrl = HandleUrl(r, blnAllowAbsolute) })
                    .Where(e => !string.IsNullOrEmpty(e.handledUrl))
                    .Select(e => new RedirectionPair { From = e.handledUrl, To = e.r.URLS }).ToList();

                response.Success = response.UrlsPairs.Any();

            }
            catch (Exception ex)
            {
                _log.Error("Could not load csv-file", ex);
            }

            return response;
        }

        /// <summary>
        /// Builds one UrlData for each pair with a non-empty From. A urlType of "404" gives status
        /// 404 to every item. Any other value gives 302 when the current request has status=302 in
        /// its query, and 301 otherwise. The target address and node are stored only when
        /// importRedirectedTo is set. preserveQueryStrings is recorded as LanguageSegment "1", and
        /// a blank providerName is stored as null.
        /// </summary>
        public List<UrlData> ConvertToUrlDatas(List<RedirectionPair> urls, string language, string siteId, string providerName, string urlType, bool importRedirectedTo, bool mapToExistingPages, bool preserveQueryStrings)
        {
            const int STATUS_ERROR = 404;
            const int STATUS_REDIRECT = 301;
            const int STATUS_REDIRECT_SEARCH_ENGINE = 302;
            int httpStatus;

            if (string.IsNullOrWhiteSpace(providerName))
            {
                providerName = null;
            }

            if (urlType == "404")
            {
                httpStatus = STATUS_ERROR;
            }
            else
            {
                httpStatus = HttpContextHelper.Current.Request.Query["status"] == "302"
                    ? STATUS_REDIRECT_SEARCH_ENGINE
                    : STATUS_REDIRECT;
            }


            return urls.Where(r => !string.IsNullOrEmpty(r.From))
                        .Select(r =>
                            new UrlData
                            {
                                CustomSetting = true,
                                RequestUrl = r.From,
                                HttpStatus = httpStatus,
                                Language = language,
                                SiteId = siteId,
                                NodeId = importRedirectedTo ? GetNodeId(r.To, mapToExistingPages) : null,
                                PageProvider = providerName,
                                RedirectUrl = importRedirectedTo ? r.To : null,
                                LanguageSegment = preserveQueryStrings ? "1" : null
                            })
                                .ToList();
        }

        /// <summary>
        /// Resolves a target address to a content ID through the routing UrlResolver, but only when
        /// tryToMap is set. If mapping is off, the target is null or nothing routes to it, the
        /// result is an empty string for a non-blank target and null for a null or blank one.
        /// </summary>
        private string GetNodeId(string toURL, bool tryToMap)
        {
            if (tryToMap && toURL != null)
            {
                UrlBuilder builder = new UrlBuilder(toURL);
                IContent content = UrlResolver.Current.Route(builder);
                if (content != null)
                { 
                    return content.ContentLink.ID.ToString();
                }
            }

            return !string.IsNullOrWhiteSpace(toURL) ? "" : null;
        }


        private string HandleUrl(CrawlErrorRow r, bool blnAllowAbsolute)
        {
            // A row whose URL value is the literal text "URL" gives null, so BulkLoad leaves it
            // out.
            if (r.URL == "URL")
            {
                return null;
            }
            var url = !string.IsNullOrEmpty(r.URL) ? r.URL : !string.IsNullOrEmpty(r.Address) ? r.Address : r.URLS;
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Trim();
                if (!blnAllowAbsolute)
                {
                    int idxProtocol = url.IndexOf("://");
                    if (idxProtocol > -1)
                    {
                        int idxPath = url.IndexOf("/", idxProtocol + 3); //Plussa med längden på schema, kolon och snedstreck
                        url = idxPath > -1 ? url.Substring(idxPath) : "";
                    }

                    // Addresses starting with "^" keep their form without a slash; the save paths
                    // treat that prefix specially by clearing the provider's cache.
                    if (!url.StartsWith("/") && !url.StartsWith("^"))
                    {
                        url = "/" + url;
                    }
                }
                return url;
            }
            return null;
        }

        /// <summary>
        /// Saves each item with the collide-checking save and reports Success only if every save
        /// completes. An exception stops the loop and is logged, and the items saved before it stay
        /// saved while the response says Success false.
        /// </summary>
        public CommitBulkLoadResponse CommitBulkLoad(IEnumerable<UrlData> items)
        {
            var response = new CommitBulkLoadResponse();
            response.Success = false;
            try
            {
                foreach (var item in items)
                {
                    UrlProvider.SaveUrlDataWithCollideCheck(item, true, true);
                }
                // A single cache clear after the loop covers every item whose request address
                // starts with "^", rather than one clear per item.
                if (items.Any(p => p.RequestUrl != null && p.RequestUrl.StartsWith("^")))
                {
                    UrlProvider.ClearCacheForUrlProvider();
                }
                response.Success = true;

            }
            catch (Exception ex)
            {
                _log.Error("Could not save BulkLoad", ex);
            }
            return response;
        }

        #endregion
    }

    #region Using Declarations

    #endregion

    /// <summary>
    /// Carries the label texts, the form's current values and options, and the flags that choose
    /// whether the upload, commit or success view is shown.
    /// </summary>
    public class BulkLoadNotFoundUrlsViewModel
    {
        #region Public Properties
        /// <summary>
        /// The four option checkboxes are shown unless a caller turns them off.
        /// </summary>
        public bool chkImport2Visible { get; set; } = true;
        public bool chkMapToExistingVisible { get; set; } = true;
        public bool chkPreserveVisible { get; set; } = true;
        public bool chkAllowAbsoluteVisible { get; set; } = true;

        public string UploadButtonText { get; set; }

        public string Heading { get; set; }

        public string FileUploadLabel { get; set; }

        public string SelectFileText { get; set; }

        public string NoFileSelectedText { get; set; }

        public string CommitUploadButtonText { get; set; }

        public string NotAcceptedFileTypeText { get; set; }

        public string ImportSuccess { get; set; }

        public string ErrorUploadingFile { get; set; }

        public string DuplicatedUrlsWarning { get; set; }

        public string LanguageWarning { get; set; }

        public List<UrlData> UrlDataItems { get; internal set; }

        public string ChkImport { get; set; }

        public string MapToExisting { get; set; }

        public string ChkPreserve { get; set; }

        public string ChkAllowAbsolute { get; set; }
        public string chkImport2Text { get; set; }
        public string chkMapToExistingText { get; set; }
        public string chkPreserveText { get; set; }
        public string chkAllowAbsoluteText { get; set; }
        public string uploadFileButtonText { get; set; }
        public string commitFileImportText { get; set; }
        public string lblWarningText { get; set; }
        public List<RedirectionPair> UrlsPairs { get; set; }
        public bool chkMapToExistingEnabled { get; set; }
        public bool chkImport2Checked { get; set; }
        public bool chkPreserveChecked { get; set; }
        public bool chkMapToExistingChecked { get; set; }
        public string errorMessageLabelText { get; set; }
        public bool filesPlaceHolderVisible { get; set; }
        public bool chkAllowAbsoluteChecked { get; set; }

        public bool commitViewVisible { get; set; }

        public bool successViewVisible { get; set; }

        public bool uploadViewVisible { get; set; }

        /// <summary>
        /// The store id of the uploaded file's pairs, kept between the preview and the commit.
        /// </summary>
        public string BulkLoadId { get; set; }

        #endregion
    }

    /// <summary>
    /// Posted form data: the chosen language and the uploaded file's stream, which BulkLoad reads.
    /// </summary>
    public class BulkLoadNotFoundUrlsFormState
    {
        #region Public Properties

        public string Lang { get; set; }

        public Stream File { get; set; }

        #endregion
    }

    /// <summary>
    /// The Dynamic Data Store attribute lets this response be persisted, with its store remapped
    /// automatically when the class's properties change; the view model's BulkLoadId refers to such
    /// a stored entry.
    /// </summary>
    [Serializable]
    [EPiServer.Data.Dynamic.EPiServerDataStore(AutomaticallyRemapStore = true)]
    public class BulkLoadResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// Is Populated from CSV. The first element is always the Url that should trigger a redirect and the
        /// second element should be represent the Url that the redirect should lead to.
        /// </summary>
        public List<RedirectionPair> UrlsPairs { get; set; }
    }

    #region Using Declarations

    #endregion

    /// <summary>
    /// Reports only whether CommitBulkLoad saved all items.
    /// </summary>
    public class CommitBulkLoadResponse
    {
        #region Public Properties


        public bool Success { get; set; }

        #endregion
    }

    /// <summary>
    /// Built based on export from Google Search Console, "Crawl Error"
    /// </summary>
    public class CrawlErrorRow
    {
        /// <summary>
        /// HandleUrl takes the source address from URL first, then Address, then URLS, while
        /// BulkLoad always uses URLS as the redirect target.
        /// </summary>
        public string URL;
        public string URLS;
        public string Address;
    }

}
