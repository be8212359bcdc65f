/*
 * Drives the SEO manager's settings page. Each action builds a fresh view model through Init from
 * the view handler's stored settings for the site in SessionHandler.SelectedSite, copies the
 * stored values into the form field properties, and renders the same view. The settings posts
 * first rebuild the ignored URL list and ignored pattern dictionary from the posted form keys,
 * dropping the row whose index is in hidObjectId when one is given. They then copy the form fields
 * back into the stored values, save through the view handler, call Init again and put the save
 * message back, because Init replaces the model. Other actions export and import all URL records
 * as XML, edit robots.txt content, maintain regex redirect rows through IUrlProvider, and read or
 * change access rights as JSON. ViewModel is per-request state that every helper reads and writes,
 * so an action must set it, either from the bound input or through Init, before calling the
 * helpers.
 */
namespace Braverio.SeoManager.Controllers
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net.Mime;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Xml.Serialization;
    using EPiServer.Core;
    using EPiServer.ServiceLocation;
    using EPiServer.Web;
    using Logic.Core;
    using Logic.Data;
    using Logic.PackageInitializer;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Primitives;
    using modules.BraverioSeoUrl;
    using modules.BraverioSeoUrl.Helper;
    using modules.BraverioSeoUrl.UserControls;
    using HttpMethods = Microsoft.AspNetCore.Http.HttpMethods;
    using Microsoft.AspNetCore.Authorization;

    using Microsoft.AspNetCore.Http;

    /// <summary>
    /// Only members of these roles reach any action. The per-page checks in Init (NotHaveRights)
    /// decide which sections are shown; the actions that delete all URLs or change access rights
    /// check the same rights.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class LicenseAndSettingsController : BaseController
    {
        protected UrlData currUrl;

        /// <summary>
        /// The model each action fills and returns to the view. Init replaces it, so anything set
        /// on it before Init is lost unless it is saved and restored afterwards, as the settings
        /// actions do with SaveResultLabelText.
        /// </summary>
        protected LicenseAndSettingsViewModel ViewModel { get; set; }
        protected ILicenseAndSettingsViewHandler ViewHandler { get; set; }

        public LicenseAndSettingsController(ILicenseAndSettingsViewHandler viewHandler, IWebControlsHelper webControlsHelper) : base(webControlsHelper)
        {
            this.ViewHandler = viewHandler;

            // If the container passed no handler, the service locator supplies one, so ViewHandler
            // is set before any action runs.
            if (ViewHandler == null)
                this.ViewHandler = ServiceLocator.Current.GetInstance<ILicenseAndSettingsViewHandler>();
        }
        /// <summary>
        /// Loads the stored settings into a new model, then mirrors each stored value into its
        /// matching form property (labels, text boxes, radio values) so the view shows the saved
        /// state. SaveSettingsToDds does the reverse copy, so a new setting needs a line in both
        /// methods. Booleans become radio values through ToString with the invariant culture, so
        /// true gives "True", which SaveSettingsToDds parses back.
        /// </summary>
        private void Init()
        {
            this.ViewModel = this.ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);

            this.ViewModel.Selected = SelectedTab.LicenseAndSettings;
            // The right keys "AccRig" and "SettD" only hide sections here. DeleteSiteUrls and the
            // access-right actions check the same keys again before they act.
            this.ViewModel.CanSeeAccessRights = !this.NotHaveRights("AccRig");
            this.ViewModel.CanSeeDeleteAll = !this.NotHaveRights("SettD");
            this.ViewModel.lbDelText = this.ViewModel.DeleteText;
            this.ViewModel.lbDelOnClientClick = this.ViewModel.AreYouSure;

            this.ViewModel.SaveSettingsText = this.ViewModel.SaveSettings;
            this.ViewModel.btnExportText = this.ViewModel.Export;
            this.ViewModel.btnExportQuickText = this.ViewModel.ExportQuick;
            this.ViewModel.btnImportText = this.ViewModel.Import;
            this.ViewModel.btnImportQuickText = this.ViewModel.ImportQuick;
            this.ViewModel.btnCreateRobotsText = this.ViewModel.CreatBtn;
            this.ViewModel.AddIgnoredPatternLinkButtonToolTip = this.ViewModel.AddIgnoredUrlLinkButtonToolTip = this.ViewModel.AddToolTip;

            // The display and edit repeaters share one list, so both show the same rows in the
            // same order. The handlers below read the posted rows back from form keys named
            // IgnoredUrls or IgnoredPatternValue followed by a number.
            this.ViewModel.rptIgnoredUrlsDataSource = this.ViewModel.rptEditIgnoredUrlsDataSource = this.ViewModel.IgnoredUrlsValue;
            this.ViewModel.rptIgnoredPatternsDataSource = this.ViewModel.rptEditIgnoredPatternsDataSource = this.ViewModel.IgnoredPatternsValue;

            // One required-field text serves as both the shown text and the error message of the
            // two validators.
            this.ViewModel.fileGoneReqValErrorMessage = this.ViewModel.fileGoneReqValText = this.ViewModel.fileNotFoundReqValText = this.ViewModel.fileNotFoundReqValErrorMessage = this.ViewModel.RequiredFieldError;

            this.ViewModel.fileNotFoundTextBoxText = this.ViewModel.FileNotFoundValue;
            this.ViewModel.fileGoneTextBoxText = this.ViewModel.FileGoneValue;
            this.ViewModel.useAlternateLangUrlsRadioButtonListSelectedValue = this.ViewModel.UseAlternateLanguageUrlsValue.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.tbInvalidCharsRegexPatternText = this.ViewModel.InvalidCharsRegexPatternValue;
            this.ViewModel.tbInvalidCharsToRemoveRegexPatternText = this.ViewModel.InvalidCharsToRemoveRegexPatternValue;
            this.ViewModel.regExUrlPatternCacheTimeoutTextBoxText = this.ViewModel.RegExUrlPatternCacheTimeoutValue.ToString(CultureInfo.InvariantCulture);

            this.ViewModel.rblUseDefaultUrlFormatSelectedValue = this.ViewModel.UseEPiServerDefaultUrlFormat.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblEnableCanonicalLinkInMVCSelectedValue = this.ViewModel.EnableCanonicalLinkInMVC.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblAllowOverridingSelectedValue = this.ViewModel.AllowOverriding.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblUseEpiSimpleURLAsMasterURLSelectedValue = this.ViewModel.UseEpiSimpleURLAsMasterURL.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblEnableFallbackRedirectionsSelectedValue = this.ViewModel.EnableFallbackRedirections.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblDisableEventsHandlersSelectedValue = this.ViewModel.DisableEventsHandlers.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblDisableDefaultRedirectionSelectedValue = this.ViewModel.DisableDefaultRedirection.ToString(CultureInfo.InvariantCulture);
            this.ViewModel.rblAllowAbsoluteURLsSelectedValue = this.ViewModel.AllowAbsoluteURLs.ToString(CultureInfo.InvariantCulture);

            this.ViewModel.tbHrefLangReplacementsText = this.ViewModel.HrefLangReplacementsValue;
            this.ViewModel.tbXDefaultLanguageText = this.ViewModel.XDefaultLanguageValue;

            // Regex redirect rows are bound on every Init, so any row saved before Init appears in
            // the rendered list.
            this.BindRegexURLs();

            this.ViewModel.tbRobotsText = this.LoadRobotsTxt();

            this.ViewModel.HSC = this.ViewHandler.GetHttpStatusCount();

            // On a post the robots message is cleared. CreateRobotsTxt sets its own message after
            // calling Init. On a get, a missing language setting puts a note in the save result
            // label; the settings posts overwrite that label with their own result after Init.
            if (this.Request.Method == "POST")
            {
                this.ViewModel.lblRobMessageText = "";
            }
            else
            {
                if (this.ViewModel.ShowMissingLanguageSettingMessage)
                {
                    this.ViewModel.SaveResultLabelText = "<p>" + this.ViewModel.MissingLanguageSettingMessage + "</p>";
                }
            }
        }

        /// <summary>
        /// Reads the regex redirect rows for the session-selected site from the provider into the
        /// repeater source on the current ViewModel.
        /// </summary>
        private void BindRegexURLs()
        {
            var provider = ServiceLocator.Current.GetInstance<IUrlProvider>();

            this.ViewModel.rptRegexURLsDataSource = provider.GetRegExURLs(SessionHandler.SelectedSite);
        }

        private string LoadRobotsTxt()
        {
            string url;

            if (this.Request.IsHttps)
                url = "https://" + this.Request.Host.ToString();
            else
                url = "http://" + this.Request.Host.ToString();

            string retVal = RobotsTxtHandler.GetContent(SiteDefinition.Current.Id);

            if (!string.IsNullOrWhiteSpace(retVal))
                this.ViewModel.btnCreateRobotsText = this.ViewModel.UpdatBtn;
            else
                retVal = "Sitemap: " + url + "/BraverioSeoManagerSitemap\r\nSitemap: " + url + "/BraverioSeoManagerMobileSitemap\r\n";
            return retVal;
        }

        #region List events

        /// <summary>
        /// Renders the page from the stored settings through Init.
        /// </summary>
        [HttpGet]
        public ActionResult Index(LicenseAndSettingsViewModel viewModel, int pg)
        {
            this.Init();
            return View(this.ViewModel);
        }

        #endregion

        #region Robots.txt events

        /// <summary>
        /// Saves the posted robots text for the current site definition and then rebuilds the
        /// model. Because Init runs inside the try block, the view shows the text as read back from
        /// storage. The message and colour are set after Init because Init clears lblRobMessageText
        /// on posts. If saving throws, the catch block runs Init again, so the view shows whatever
        /// content is still stored, not the posted text, and the error text ends with the exception
        /// message.
        /// </summary>
        [HttpPost]
        public ActionResult CreateRobotsTxt(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            try
            {
                RobotsTxtHandler.SetContent(SiteDefinition.Current.Id, this.ViewModel.tbRobotsText);
                this.Init();
                this.ViewModel.lblRobMessageText = this.ViewModel.RobUpdated;
                this.ViewModel.lblRobMessageForeColor = System.Drawing.Color.Green;
                this.ViewModel.btnCreateRobotsText = this.ViewModel.UpdatBtn;
            }
            catch (Exception ex)
            {
                this.Init();
                this.ViewModel.lblRobMessageForeColor = System.Drawing.Color.Red;
                this.ViewModel.lblRobMessageText = this.ViewModel.RobError + ex.Message;
            }
            return View(this.ViewModel);
        }

        #endregion

        #region Ignore SiteUrls events
        /// <summary>
        /// Rebuilds the ignored URL list from the posted form in form key order. Each key of the
        /// form IgnoredUrls plus a number adds its value, except the row whose number equals
        /// ignoreUrlId; -1 matches no row. A non-empty AddIgnoredUrlsTextBox value is appended
        /// where its key appears, unless a posted row holds the same value. The check is an exact,
        /// case-sensitive match and includes the row being removed. Example: IgnoredUrls0="/a",
        /// IgnoredUrls1="/b", ignoreUrlId 1 and new "/c" give ["/a", "/c"] when the text box key
        /// comes after the rows. Posted rows are not deduplicated among themselves.
        /// </summary>
        private List<string> HandleEditIgnoreUrlRows(int ignoreUrlId)
        {
            List<string> updatedValues = new List<string>();

            foreach (var key in Request.Form.Keys)
            {
                if (key == "AddIgnoredUrlsTextBox")
                {
                    if (!string.IsNullOrEmpty((string)HttpContext.Request.Form["AddIgnoredUrlsTextBox"]))
                    {
                        // The new value is checked against all listed rows, whatever the order of
                        // the form keys.
                        if (!Request.Form.Keys.Where(k => k.StartsWith("IgnoredUrls")).Select(k => (string)Request.Form[k]).Contains((string)HttpContext.Request.Form["AddIgnoredUrlsTextBox"]))
                        {
                            updatedValues.Add((string)HttpContext.Request.Form["AddIgnoredUrlsTextBox"]);
                        }
                    }
                }
                else if (key.StartsWith("IgnoredUrls"))
                {
                    // A key such as IgnoredUrls12 gives 12. A suffix that is not a number makes
                    // Convert.ToInt32 throw a FormatException, which ends the action.
                    int newIndex = Convert.ToInt32(key.Replace("IgnoredUrls", ""));

                    if (ignoreUrlId != newIndex)
                    {
                        updatedValues.Add((string)HttpContext.Request.Form["IgnoredUrls" + newIndex]);
                    }
                }
            }

            this.ViewModel.rptIgnoredUrlsDataSource = this.ViewModel.rptEditIgnoredUrlsDataSource = updatedValues;

            return updatedValues;
        }

        /// <summary>
        /// Rebuilds the ignored pattern dictionary, mapping a name to its pattern. For each key of
        /// the form IgnoredPatternValue plus a number, it pairs that value with IgnoredPatternName
        /// plus the same number, skipping the number equal to ignoreUrlId. The new name and pattern
        /// are added only after the loop, only when both are non-empty, and only when the name is
        /// not already taken. Example: rows 0 ("home", "^/$") and 1 ("news", "^/news"), ignoreUrlId
        /// 0 and new ("blog", "^/blog") give {news, blog}.
        /// </summary>
        private Dictionary<string, string> HandleIgnoredPatternRows(int ignoreUrlId)
        {
            Dictionary<string, string> updatedValues = new Dictionary<string, string>();

            string newName = "", newPattern = "";

            foreach (var key in Request.Form.Keys)
            {
                if (key == "AddIgnoredPatternNameTextBox")
                {
                    if (!string.IsNullOrEmpty((string)HttpContext.Request.Form["AddIgnoredPatternNameTextBox"]))
                    {
                        newName = (string)HttpContext.Request.Form["AddIgnoredPatternNameTextBox"];
                    }
                }
                else if (key == "AddIgnoredPatternValueTextBox")
                {
                    if (!string.IsNullOrEmpty((string)HttpContext.Request.Form["AddIgnoredPatternValueTextBox"]))
                    {
                        newPattern = (string)HttpContext.Request.Form["AddIgnoredPatternValueTextBox"];
                    }
                }
                else if (key.StartsWith("IgnoredPatternValue"))
                {
                    int newIndex = Convert.ToInt32(key.Replace("IgnoredPatternValue", ""));

                    if (ignoreUrlId != newIndex)
                    {
                        // When two posted rows share a name, the first one is kept, as a new row
                        // never replaces an existing pattern.
                        updatedValues.TryAdd((string)HttpContext.Request.Form["IgnoredPatternName" + newIndex], (string)HttpContext.Request.Form["IgnoredPatternValue" + newIndex]);
                    }
                }
            }

            // Unlike the URL list, this name check sees only the rows that were kept, so a name
            // removed in the same post can be added again.
            if (!string.IsNullOrEmpty(newName) && !string.IsNullOrEmpty(newPattern) && !updatedValues.ContainsKey(newName))
            {
                updatedValues.Add(newName, newPattern);
            }

            this.ViewModel.rptIgnoredPatternsDataSource = this.ViewModel.rptEditIgnoredPatternsDataSource = updatedValues;

            return updatedValues;
        }

        /// <summary>
        /// Copies the posted form properties back into the stored-value properties, saves the whole
        /// model through the view handler, and writes the outcome into SaveResultLabelText. The
        /// caller supplies the ignored lists rebuilt from the form, and these replace the stored
        /// lists entirely, so any row not posted is dropped.
        /// </summary>
        private void SaveSettingsToDds(List<string> ignoredUrlsValue, Dictionary<string, string> ignoredPatternsValue)
        {
            this.ViewModel.FileNotFoundValue = this.ViewModel.fileNotFoundTextBoxText;
            this.ViewModel.FileGoneValue = this.ViewModel.fileGoneTextBoxText;
            this.ViewModel.HrefLangReplacementsValue = this.ViewModel.tbHrefLangReplacementsText;
            this.ViewModel.XDefaultLanguageValue = this.ViewModel.tbXDefaultLanguageText;

            // bool.Parse accepts only "True" or "False", ignoring case and surrounding spaces. Any
            // other value, or a missing one, throws, and that exception leaves the action.
            this.ViewModel.UseAlternateLanguageUrlsValue = bool.Parse(this.ViewModel.useAlternateLangUrlsRadioButtonListSelectedValue);

            // TryParse sets val to false when parsing fails, so a missing or unexpected radio
            // value saves that option as off instead of throwing.
            bool val;
            bool.TryParse(this.ViewModel.rblUseDefaultUrlFormatSelectedValue, out val);
            this.ViewModel.UseEPiServerDefaultUrlFormat = val;

            bool.TryParse(this.ViewModel.rblEnableCanonicalLinkInMVCSelectedValue, out val);
            this.ViewModel.EnableCanonicalLinkInMVC = val;

            bool.TryParse(this.ViewModel.rblAllowOverridingSelectedValue, out val);
            this.ViewModel.AllowOverriding = val;

            bool.TryParse(this.ViewModel.rblUseEpiSimpleURLAsMasterURLSelectedValue, out val);
            this.ViewModel.UseEpiSimpleURLAsMasterURL = val;

            bool.TryParse(this.ViewModel.rblEnableFallbackRedirectionsSelectedValue, out val);
            this.ViewModel.EnableFallbackRedirections = val;

            bool.TryParse(this.ViewModel.rblDisableEventsHandlersSelectedValue, out val);
            this.ViewModel.DisableEventsHandlers = val;

            bool.TryParse(this.ViewModel.rblDisableDefaultRedirectionSelectedValue, out val);
            this.ViewModel.DisableDefaultRedirection = val;

            bool.TryParse(this.ViewModel.rblAllowAbsoluteURLsSelectedValue, out val);
            this.ViewModel.AllowAbsoluteURLs = val;

            this.ViewModel.IgnoredUrlsValue = ignoredUrlsValue;
            this.ViewModel.IgnoredPatternsValue = ignoredPatternsValue;

            this.ViewModel.InvalidCharsRegexPatternValue = this.ViewModel.tbInvalidCharsRegexPatternText;
            this.ViewModel.InvalidCharsToRemoveRegexPatternValue = this.ViewModel.tbInvalidCharsToRemoveRegexPatternText;

            try
            {
                // If the timeout text is not an integer, the stored timeout is saved unchanged.
                this.ViewModel.RegExUrlPatternCacheTimeoutValue = Convert.ToInt32(this.ViewModel.regExUrlPatternCacheTimeoutTextBoxText);
            }
            catch
            {
                this.ViewModel.RegExUrlPatternCacheTimeoutValue = Logic.Common.Configuration.Global.GlobalSettings.RegExUrlPatternCacheTimeout;
            }
            // A non-empty return is treated as an error and placed in the SaveErrorMessage format.
            // For example, "timeout" with the format "Error: {0}" gives "<p>Error: timeout</p>".
            // Otherwise the success text is shown.
            string msg = this.ViewHandler.SaveSettings(this.ViewModel);
            this.ViewHandler.TranslateSaveMessages(this.ViewModel);
            this.ViewModel.SaveResultLabelText = "<p>" + (!string.IsNullOrEmpty(msg) ? string.Format(this.ViewModel.SaveErrorMessage, msg) : this.ViewModel.SaveSuccessMessage) + "</p>";
        }

        /// <summary>
        /// Saves every setting with no row removed, since -1 matches no row index. The save message
        /// is read before Init and restored after it.
        /// </summary>
        [HttpPost]
        public ActionResult SaveSettings_OnClick(LicenseAndSettingsViewModel viewModel)
        {
            this.ViewModel = viewModel;
            List<string> ignoredUrlsValue = this.HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatternsValue = this.HandleIgnoredPatternRows(-1);

            this.SaveSettingsToDds(ignoredUrlsValue, ignoredPatternsValue);
            string saveResult = this.ViewModel.SaveResultLabelText;
            this.Init();
            this.ViewModel.SaveResultLabelText = saveResult;

            return View(this.ViewModel);
        }
        /// <summary>
        /// Returns every URL record from the provider, serialized by XmlSerializer as a
        /// UrlDataBackup, as a download named SEOManagerURLs.xml. btnImport_OnClick deserializes
        /// this same type.
        /// </summary>
        [HttpGet]
        public ActionResult btnExport_OnClick()
        {
            UrlDataBackup backup = new UrlDataBackup();
            var provider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            backup.UrlDatas = provider.GetAll().ToList(); //Retrieve all url's
            ContentDisposition disposition = new ContentDisposition
            {
                FileName = "SEOManagerURLs.xml",
                Inline = false
            };

            Response.Headers.Add("Content-Disposition", disposition.ToString());

            var serializer = new XmlSerializer(typeof(UrlDataBackup));
            string xml;

            using (var ms = new System.IO.MemoryStream())
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(ms))
                {
                    // Serialize to memory.
                    serializer.Serialize(sw, backup);

                    // Read the memoryStream content as text
                    ms.Position = 0;
                    // The stream is rewound so the reader starts at the first byte written. The
                    // text is then encoded again as UTF-8 bytes for the file result.
                    var streamReader = new System.IO.StreamReader(ms);
                    xml = streamReader.ReadToEnd();

                    sw.Close();
                }
            }
            //GetBytes
            var output = System.Text.Encoding.UTF8.GetBytes(xml);

            return File(output, "text/xml");
        }

        /// <summary>
        /// Builds the download from the repository's XML text instead of from provider objects.
        /// Each regex removes an attribute with a non-empty quoted value that is preceded by a
        /// space, so ' Id="5"' is removed while ' StoreId' needs its own pattern. After that, each
        /// UrlData element starts on a new line, and the whole text is wrapped in a UrlDataBackup
        /// root under an XML declaration. Example: '&lt;UrlData Id="5" ItemType="x"&gt;' becomes a
        /// line break followed by '&lt;UrlData&gt;'.
        /// </summary>
        [HttpGet]
        public ActionResult btnExportQuick_OnClick(LicenseAndSettingsViewModel viewModel)
        {
            IUrlRepository repository = ServiceLocator.Current.GetInstance<IUrlRepository>();
            string xml = repository.GetAllURLsAsXML();

            xml = Regex.Replace(xml, " Id=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, " StoreId=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, " ExternalId=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, " ItemType=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, "<UrlData", "\r\n<UrlData");
            xml = string.Format("{0}{1}{2}", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<UrlDataBackup xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">", xml, "\r\n</UrlDataBackup>");
            ContentDisposition disposition = new ContentDisposition
            {
                FileName = "SEOManagerURLs.xml",
                Inline = false
            };

            Response.Headers.Add("Content-Disposition", disposition.ToString());

            //GetBytes
            var output = System.Text.Encoding.UTF8.GetBytes(xml);

            return File(output, "text/xml");
        }

        /// <summary>
        /// Init runs first so the message fields set afterwards survive into the view. A null or
        /// empty upload shows PleaseSelect in red.
        /// </summary>
        [HttpPost]
        public ActionResult btnImport_OnClick(IFormFile fileUpload)
        {
            this.Init();
            this.ViewModel.lblMessageText = "";
            this.ViewModel.lblMessageForeColor = System.Drawing.Color.Black;

            // check file was submitted
            if (fileUpload != null && fileUpload.Length > 0)
            {
               
                try
                {
                    // File succesfully submitted.. process it..

                    using (System.IO.Stream stream = fileUpload.OpenReadStream())
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(UrlDataBackup));
                        // Each deserialized record is saved through the provider one at a time and
                        // counted, then the provider cache is cleared. If any step throws, for
                        // example on bad XML or a failing save, ImportWarning shows the exception
                        // message. Records saved before the failure are not rolled back here, and
                        // the cache is not cleared in that case.
                        UrlDataBackup backup = (UrlDataBackup)deserializer.Deserialize(stream);
                        var provider = ServiceLocator.Current.GetInstance<IUrlProvider>();

                        int numberOfUrls = 0;
                        foreach (UrlData urlData in backup.UrlDatas)
                        {
                            provider.SaveUrlData(urlData);
                            numberOfUrls++;
                        }
                        provider.ClearCacheForUrlProvider();
                        this.ViewModel.lblMessageText = string.Format(this.ViewModel.UrlImported, numberOfUrls);
                    }

                }
                catch (Exception ex)
                {
                    this.ViewModel.lblMessageText = string.Format(this.ViewModel.ImportWarning, ex.Message);
                    this.ViewModel.lblMessageForeColor = System.Drawing.Color.Red;
                }

            }
            else
            {
                this.ViewModel.lblMessageText = this.ViewModel.PleaseSelect;
                this.ViewModel.lblMessageForeColor = System.Drawing.Color.Red;
            }

            return View(this.ViewModel);
        }

        /// <summary>
        /// Passes the raw file text to BigTableHandler.QuickImport, which returns the number of
        /// URLs imported, and times the call. The message receives the count and the elapsed
        /// milliseconds as its two format arguments.
        /// </summary>
        [HttpPost]
        public ActionResult btnImportQuick_OnClick(IFormFile fileUpload)
        {
            this.Init();
            this.ViewModel.lblMessageText = "";
            this.ViewModel.lblMessageForeColor = System.Drawing.Color.Black;

            // check file was submitted
            if (fileUpload != null && fileUpload.Length > 0)
            {
                try
                {
                    // File succesfully submitted.. process it..
                    System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
                    string xml;

                    using (var streamReader = new System.IO.StreamReader(fileUpload.OpenReadStream()))
                    {
                        xml = streamReader.ReadToEnd();
                    }
                    int numberOfUrls = BigTableHandler.QuickImport(xml);
                    stopwatch.Stop();

                    // The provider cache is cleared only after QuickImport returns without
                    // throwing.
                    ServiceLocator.Current.GetInstance<IUrlProvider>().ClearCacheForUrlProvider();

                    this.ViewModel.lblMessageText = string.Format(this.ViewModel.UrlImportedQuick, numberOfUrls, stopwatch.ElapsedMilliseconds);
                }
                catch (Exception ex)
                {
                    this.ViewModel.lblMessageText = string.Format(this.ViewModel.ImportWarning, ex.Message);
                    this.ViewModel.lblMessageForeColor = System.Drawing.Color.Red;
                }

            }
            else
            {
                this.ViewModel.lblMessageText = this.ViewModel.PleaseSelect;
            }

            return View(this.ViewModel);
        }

        /// <summary>
        /// Removes the ignored URL row whose index is posted in hidObjectId and saves all settings,
        /// so other edits in the form are saved as well. Convert.ToInt32 turns a null hidObjectId
        /// into 0, which removes row 0.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteIgnoredUrls(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            List<string> ignoredUrlsValue = this.HandleEditIgnoreUrlRows(Convert.ToInt32(inputModel.hidObjectId));
            Dictionary<string, string> ignoredPatternsValue = this.HandleIgnoredPatternRows(-1);

            this.SaveSettingsToDds(ignoredUrlsValue, ignoredPatternsValue);
            string saveResult = this.ViewModel.SaveResultLabelText;
            this.Init();
            this.ViewModel.SaveResultLabelText = saveResult;

            return View(this.ViewModel);
        }

        /// <summary>
        /// The new URL comes from AddIgnoredUrlsTextBox through HandleEditIgnoreUrlRows. Apart from
        /// that, the steps are the same as in SaveSettings_OnClick.
        /// </summary>
        [HttpPost]
        public ActionResult AddIgnoredLinkButton_OnClick(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            List<string> ignoredUrlsValue = this.HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatternsValue = this.HandleIgnoredPatternRows(-1);

            this.SaveSettingsToDds(ignoredUrlsValue, ignoredPatternsValue);
            string saveResult = this.ViewModel.SaveResultLabelText;
            this.Init();
            this.ViewModel.SaveResultLabelText = saveResult;

            return View(this.ViewModel);
        }

        #endregion
        #region Edit IgnoredPattern events
        /// <summary>
        /// Removes the pattern row numbered by hidObjectId while keeping every ignored URL, then
        /// saves everything. A null id again converts to 0.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteIgnoredPatterns(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            List<string> ignoredUrlsValue = this.HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatternsValue = this.HandleIgnoredPatternRows(Convert.ToInt32(inputModel.hidObjectId));

            this.SaveSettingsToDds(ignoredUrlsValue, ignoredPatternsValue);
            string saveResult = this.ViewModel.SaveResultLabelText;
            this.Init();
            this.ViewModel.SaveResultLabelText = saveResult;
            return View(this.ViewModel);
        }

        /// <summary>
        /// The pattern is added only when both Add text boxes are filled and the name is new.
        /// Otherwise the settings are saved without it.
        /// </summary>
        [HttpPost]
        public ActionResult AddIgnoredPatternLinkButton_OnClick(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            List<string> ignoredUrlsValue = this.HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatternsValue = this.HandleIgnoredPatternRows(-1);

            this.SaveSettingsToDds(ignoredUrlsValue, ignoredPatternsValue);
            string saveResult = this.ViewModel.SaveResultLabelText;
            this.Init();
            this.ViewModel.SaveResultLabelText = saveResult;

            return View(this.ViewModel);
        }
        #endregion

        /// <summary>
        /// Needs the "SettD" right on top of the class roles. Init runs after the delete, so values
        /// such as HSC are read from the store as it is after the delete. The result of
        /// DeleteSiteTreeUrls chooses between the success and error text.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteSiteUrls()
        {
            if (NotHaveRights("SettD")) return Forbid();
            bool operationSuccesfull = this.ViewHandler.DeleteSiteTreeUrls();
            this.Init();
            if (operationSuccesfull)
                this.ViewModel.UserMessageText = "<p>" + this.ViewModel.ResultDeletedText + "</p>";
            else
                this.ViewModel.UserMessageText = "<p>" + this.ViewModel.ErrDeletedText + "</p>";
            return View(this.ViewModel);
        }
        #region Edit Redirections events
        /// <summary>
        /// Creates a custom redirect row for the given site with the language "en" and saves it
        /// through SaveUrlDataWithCollideCheck. It then clears the provider's settings regex cache
        /// for that site.
        /// </summary>
        private void AddUrlData(string requestUrl, string redirectUrl, string siteId, int status)
        {
            var urlData = new UrlData()
            {
                RequestUrl = requestUrl,
                RedirectUrl = redirectUrl,
                CustomSetting = true,
                HttpStatus = status,
                SiteId = siteId,
                Language = "en"
            };

            var provider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            provider.SaveUrlDataWithCollideCheck(urlData, true, true);

            provider.ClearSettingsRegexesCache(siteId);
        }

        /// <summary>
        /// Loads the row by id, replaces its request URL, redirect URL and status, and saves it. An
        /// unknown id changes nothing. The cache cleared is the one for the session-selected site,
        /// not the row's SiteId.
        /// </summary>
        private void UpdateUrlData(int urlId, string requestUrl, string redirectUrl, int status)
        {
            var provider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            var urlData = provider.GetUrlData(urlId);
            if (urlData != null)
            {
                urlData.RequestUrl = requestUrl;
                urlData.RedirectUrl = redirectUrl;
                urlData.HttpStatus = status;

                provider.SaveUrlData(urlData);
                provider.ClearSettingsRegexesCache(SessionHandler.SelectedSite);
            }
        }

        [HttpPost]
        public ActionResult lbAddClick(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            // The status comes from the drop-down as text, so "301" gives 301. A value that is not
            // a number makes Convert.ToInt32 throw.
            this.AddUrlData(this.ViewModel.tbInputText, this.ViewModel.tbOutputText, SessionHandler.SelectedSite, Convert.ToInt32(this.ViewModel.ddlStatusSelectedValue));

            this.BindRegexURLs();

            this.Init();
            return View(this.ViewModel);
        }

        /// <summary>
        /// Deletes the regex row with the posted id and clears the site's regex cache. After Init,
        /// the list is bound again and shows the remaining rows.
        /// </summary>
        [HttpPost]
        public ActionResult btnRemoveClick(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            var provider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            provider.DeleteUrlData(Convert.ToInt32(inputModel.hidObjectId));
            provider.ClearSettingsRegexesCache(SessionHandler.SelectedSite);
            this.Init();
            this.BindRegexURLs();
            return View(this.ViewModel);
        }

        [HttpPost]
        public ActionResult btnUpdateClick(LicenseAndSettingsViewModel inputModel)
        {
            this.ViewModel = inputModel;
            if (inputModel.hidObjectId != null)
            {
                // Edited values come from fields whose names end in the row id, so id 7 reads
                // tbReq7, tbRed7 and ddlSta7. A missing field casts to null, and the update runs
                // only when all three are posted. Otherwise the page renders again with nothing
                // changed.
                string tbReqValue = (string)HttpContext.Request.Form["tbReq" + inputModel.hidObjectId];
                string tbRedValue = (string)HttpContext.Request.Form["tbRed" + inputModel.hidObjectId];
                string ddlStaValue = (string)HttpContext.Request.Form["ddlSta" + inputModel.hidObjectId];
                if (tbReqValue != null && tbRedValue != null && ddlStaValue != null)
                {
                    this.UpdateUrlData(Convert.ToInt32(inputModel.hidObjectId), tbReqValue, tbRedValue, Convert.ToInt32(ddlStaValue));
                }
            }
            this.Init();
            return View(this.ViewModel);
        }

        [HttpPost]
        public ActionResult LoadUsersAndGroups([FromBody]SelPage selPage)
        {
           // Returns as JSON the access rights that AccessRightsHandler gives for the page named
           // in the JSON body.
           return Json(AccessRightsHandler.GetAccessRightsForPage(selPage.selectedPage));
        }

        [HttpPost]
        public ActionResult RemoveUsersAndGroups([FromBody]SelGUs selGUs)
        { 
            if (NotHaveRights("AccRig")) return Forbid();
            // The body holds one comma-separated string, split as it is, so "a,b" gives ["a",
            // "b"]. The handler's result is returned as JSON.
            return Json(AccessRightsHandler.RemoveAccessRights(selGUs.selectedGUs.Split(',')));
        }

        [HttpPost]
        public ActionResult AddAccessRights([FromBody]AccRight myAccRight)
        {
            if (NotHaveRights("AccRig")) return Forbid();
            List<SeoManagerAccessRight> rights = new List<SeoManagerAccessRight>();
            // arrRet holds entries separated by "|_|", and each entry has fields separated by
            // "|||". The first field is passed on, and a second field of "1" means a group while
            // any other value means a user. Example: "editors|||1|_|userA|||0" gives group
            // "editors" and user "userA".
            string[] entries = myAccRight.arrRet.Split(new string[] { "|_|" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                try
                {
                    // Both splits drop empty pieces, so an entry with only one field throws an
                    // IndexOutOfRangeException. Like any entry that throws, it is skipped, and
                    // only the non-null results go into the returned JSON.
                    string[] fields = entries[i].Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
                    SeoManagerAccessRight right = AccessRightsHandler.AddNewAccessRight(myAccRight.pageName, fields[0], fields[1] == "1" ? UserType.GROUP : UserType.USER);
                    if (right != null)
                    {
                        rights.Add(right);
                    }
                }
                catch { }
            }
            return Json(rights);
        }

        /// <summary>
        /// Body shapes for the three access-right actions, bound from the posted JSON by property
        /// name.
        /// </summary>
        public class SelPage { public string selectedPage { get; set; } }
        public class SelGUs { public string selectedGUs { get; set; } }
        public class AccRight { public string arrRet { get; set; } public virtual string pageName { get; set; } }

        #endregion

    }
}
