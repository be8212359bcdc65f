/*
 * Runs an administrator settings page. Page_Load loads a view model for the site chosen in the
 * session and, on first load only, fills the form controls from it. Each later postback copies the
 * posted values back into that model and saves them through the view handler. The ignored-URL and
 * ignored-pattern lists are rebuilt from raw form fields on every save, add or delete, so each of
 * those actions re-binds both repeater pairs and saves all settings together. Other handlers
 * export and import URL data as XML, edit robots.txt text, manage regex redirect entries and
 * clearing provider caches, and three static web methods handle access rights.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Services;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using EPiServer;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.PackageInitializer;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// RequiredAccess limits this plug-in page to users with Administer access.
    /// </summary>
    [GuiPlugIn(RequiredAccess = AccessLevel.Administer)]
    public class LicenseAndSettings : BaseAdminPage
    {
        /// <summary>
        /// Both visibility flags are recomputed in Page_Load on every request, first loads and
        /// postbacks alike, from the rights checks on AccRights and SettingsDel.
        /// </summary>
        protected bool CanSeeAccessRights;
        protected bool CanSeeDeleteAll;
        protected UrlData currUrl;
        protected HeaderRegion HeaderRegionControl;
        protected Header headerControl;
        protected TabNavigation tabNavigationControl;

        /// <summary>
        /// Protected control fields are bound by ASP.NET to the markup controls with the same IDs;
        /// the attribute turns off the code analysis rule against visible instance fields.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Label SaveResultLabel;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Repeater rptIgnoredUrls;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Repeater rptIgnoredPatterns;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList useAlternateLangUrlsRadioButtonList;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox fileNotFoundTextBox;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RequiredFieldValidator fileNotFoundReqVal;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox fileGoneTextBox;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RequiredFieldValidator fileGoneReqVal;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox regExUrlPatternCacheTimeoutTextBox;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RequiredFieldValidator regExUrlPatternCacheTimeoutReqVal;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton AddIgnoredUrlLinkButton;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Repeater rptEditIgnoredUrls;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton AddIgnoredPatternLinkButton;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Repeater rptEditIgnoredPatterns;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbInvalidCharsRegexPattern;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RequiredFieldValidator rfvInvalidCharsRegexPattern;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbInvalidCharsToRemoveRegexPattern;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RequiredFieldValidator rfvInvalidCharsToRemoveRegexPattern;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbHrefLangReplacements;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbXDefaultLanguage;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected CheckBox cbUseMasterLanguageAsXDefaultLanguage;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblUseDefaultUrlFormat;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblEnableCanonicalLinkInMVC;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblAllowOverriding;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblUseEpiSimpleURLAsMasterURL;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblEnableFallbackRedirections;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblDisableEventsHandlers;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblDisableDefaultRedirection;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected RadioButtonList rblAllowAbsoluteURLs;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton SaveSettings;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton btnExport;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton btnExportQuick;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected FileUpload fileUpload;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton btnImport;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton btnImportQuick;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Label lblMessage;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton lbDel;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Label UserMessage;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbInput;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbOutput;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected DropDownList ddlStatus;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton lbAdd;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Repeater rptRegexURLs;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TextBox tbRobots;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected LinkButton btnCreateRobots;

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Label lblRobMessage;

        /// <summary>
        /// Replaced in Page_Load on every request, so each event handler starts from stored values
        /// and overwrites only the fields it reads back from the form.
        /// </summary>
        public LicenseAndSettingsViewModel ViewModel { get; set; }
        public ILicenseAndSettingsViewHandler ViewHandler { get; set; }
        /// <summary>
        /// Fetched from the view handler on first load and restored from ViewState on postbacks,
        /// which requires HttpStatusCount to be serializable.
        /// </summary>
        public List<HttpStatusCount> HSC { get; set; }

        /// <summary>
        /// Settings is passed to the base admin page. At this point the auto-property is still
        /// null, so the service locator always supplies the view handler here; assigning
        /// ViewHandler later replaces it.
        /// </summary>
        public LicenseAndSettings()
            : base(Settings)
        {
            if (ViewHandler == null)
            {
                ViewHandler = ServiceLocator.Current.GetInstance<ILicenseAndSettingsViewHandler>();
            }
        }

        /// <summary>
        /// ASP.NET runs this before postback event handlers, so ViewModel and the list restored
        /// from ViewState are ready when a click handler such as SaveSettings_OnClick runs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Marks this page's tab as selected in the navigation control on every request.
            tabNavigationControl.Selected = SelectedTab.LicenseAndSettings;

            // Loaded for the session's selected site on every request, including postbacks, so
            // unsaved edits live only in the posted form, never in the model.
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            CanSeeAccessRights = !NotHaveRights(AccRights);
            CanSeeDeleteAll = !NotHaveRights(SettingsDel);

            // Only on the first load are texts, data sources and selections pushed into controls;
            // on postbacks the controls keep their state through ViewState and the posted form
            // values.
            if (!IsPostBack)
            {
                HSC = ViewHandler.GetHttpStatusCount();
                // Kept in ViewState so postbacks can restore the list without asking the view
                // handler again.
                ViewState["HSC"] = HSC;

                if (ViewModel.ShowMissingLanguageSettingMessage)
                {
                    // A Label renders its Text without encoding, so the paragraph tags wrap the
                    // message as HTML.
                    SaveResultLabel.Text = "<p>" + ViewModel.MissingLanguageSettingMessage + "</p>";
                }

                lbDel.Text = ViewModel.DeleteText;
                // The view model's AreYouSure text is used as client-side script run when the
                // delete button is clicked, before its postback.
                lbDel.OnClientClick = ViewModel.AreYouSure;

                SaveSettings.Text = SaveSettings.ToolTip = ViewModel.SaveSettings;
                btnExport.Text = btnExport.ToolTip = ViewModel.Export;
                btnExportQuick.Text = btnExportQuick.ToolTip = ViewModel.ExportQuick;
                btnImport.Text = btnImport.ToolTip = ViewModel.Import;
                btnImportQuick.Text = btnImportQuick.ToolTip = ViewModel.ImportQuick;

                // LoadRobotsTxt, called further down, may replace this label with the update text
                // when stored robots content exists, so this assignment has to come first.
                btnCreateRobots.Text = ViewModel.CreatBtn;

                AddIgnoredUrlLinkButton.ToolTip = AddIgnoredPatternLinkButton.ToolTip = ViewModel.AddToolTip;

                // The read-only and editable repeaters share one data source so both show the same
                // list of ignored URLs; the same holds for the pattern repeaters below.
                rptEditIgnoredUrls.DataSource =
                    rptIgnoredUrls.DataSource = ViewModel.IgnoredUrlsValue;
                rptIgnoredUrls.DataBind();
                rptEditIgnoredUrls.DataBind();

                rptEditIgnoredPatterns.DataSource =
                    rptIgnoredPatterns.DataSource = ViewModel.IgnoredPatternsValue;
                rptIgnoredPatterns.DataBind();
                rptEditIgnoredPatterns.DataBind();

                // Each boolean radio list is cleared and given two items whose text and value are
                // "False" and "True"; Boolean.ToString returns these regardless of culture, which
                // is what bool.Parse and bool.TryParse in SaveSettingsToDds read back.
                useAlternateLangUrlsRadioButtonList.Items.Clear();
                useAlternateLangUrlsRadioButtonList.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                useAlternateLangUrlsRadioButtonList.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblUseDefaultUrlFormat.Items.Clear();
                rblUseDefaultUrlFormat.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblUseDefaultUrlFormat.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblEnableCanonicalLinkInMVC.Items.Clear();
                rblEnableCanonicalLinkInMVC.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblEnableCanonicalLinkInMVC.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblAllowOverriding.Items.Clear();
                rblAllowOverriding.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblAllowOverriding.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));
                
                rblUseEpiSimpleURLAsMasterURL.Items.Clear();
                rblUseEpiSimpleURLAsMasterURL.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblUseEpiSimpleURLAsMasterURL.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblEnableFallbackRedirections.Items.Clear();
                rblEnableFallbackRedirections.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblEnableFallbackRedirections.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblDisableEventsHandlers.Items.Clear();
                rblDisableEventsHandlers.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblDisableEventsHandlers.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblDisableDefaultRedirection.Items.Clear();
                rblDisableDefaultRedirection.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblDisableDefaultRedirection.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));

                rblAllowAbsoluteURLs.Items.Clear();
                rblAllowAbsoluteURLs.Items.Add(new ListItem(false.ToString(CultureInfo.InvariantCulture), false.ToString(CultureInfo.InvariantCulture)));
                rblAllowAbsoluteURLs.Items.Add(new ListItem(true.ToString(CultureInfo.InvariantCulture), true.ToString(CultureInfo.InvariantCulture)));


                // One required-field text serves as both the summary error and the inline text of
                // the two validators.
                fileNotFoundReqVal.ErrorMessage = fileNotFoundReqVal.Text =
                    fileGoneReqVal.ErrorMessage = fileGoneReqVal.Text =
                    ViewModel.RequiredFieldError;

                fileNotFoundTextBox.Text = ViewModel.FileNotFoundValue;
                fileGoneTextBox.Text = ViewModel.FileGoneValue;
                // SelectedValue must equal a value added above; the invariant "True"/"False"
                // strings do, while a value with no matching item makes the list throw.
                useAlternateLangUrlsRadioButtonList.SelectedValue = ViewModel.UseAlternateLanguageUrlsValue.ToString(CultureInfo.InvariantCulture);
                tbInvalidCharsRegexPattern.Text = ViewModel.InvalidCharsRegexPatternValue;
                tbInvalidCharsToRemoveRegexPattern.Text = ViewModel.InvalidCharsToRemoveRegexPatternValue;
                // Written as an invariant integer string; SaveSettingsToDds reads it back with
                // Convert.ToInt32, for example "60" becomes 60.
                regExUrlPatternCacheTimeoutTextBox.Text = ViewModel.RegExUrlPatternCacheTimeoutValue.ToString(CultureInfo.InvariantCulture);
                rblUseDefaultUrlFormat.SelectedValue = ViewModel.UseEPiServerDefaultUrlFormat.ToString(CultureInfo.InvariantCulture);
                rblEnableCanonicalLinkInMVC.SelectedValue = ViewModel.EnableCanonicalLinkInMVC.ToString(CultureInfo.InvariantCulture);
                rblAllowOverriding.SelectedValue = ViewModel.AllowOverriding.ToString(CultureInfo.InvariantCulture);
                rblUseEpiSimpleURLAsMasterURL.SelectedValue = ViewModel.UseEpiSimpleURLAsMasterURL.ToString(CultureInfo.InvariantCulture);
                rblEnableFallbackRedirections.SelectedValue = ViewModel.EnableFallbackRedirections.ToString(CultureInfo.InvariantCulture);
                rblDisableEventsHandlers.SelectedValue = ViewModel.DisableEventsHandlers.ToString(CultureInfo.InvariantCulture);
                rblDisableDefaultRedirection.SelectedValue = ViewModel.DisableDefaultRedirection.ToString(CultureInfo.InvariantCulture);
                rblAllowAbsoluteURLs.SelectedValue = ViewModel.AllowAbsoluteURLs.ToString(CultureInfo.InvariantCulture);
                tbHrefLangReplacements.Text = ViewModel.HrefLangReplacementsValue;
                tbXDefaultLanguage.Text = ViewModel.XDefaultLanguageValue;
                cbUseMasterLanguageAsXDefaultLanguage.Checked = ViewModel.UseMasterLanguageAsXDefaultLanguageValue;

                BindRegexURLs();

                // Evaluates any data-binding expressions on the add button, which the page-wide
                // DataBind is not called for.
                lbAdd.DataBind();

                // Runs last on first load because it can also relabel the robots button.
                tbRobots.Text = LoadRobotsTxt();
                // Ends first-load work so the postback-only steps below are skipped.
                return;
            }

            // Clears a robots message left from an earlier action; CreateRobotsTxt sets a new one
            // when it is the event being handled.
            lblRobMessage.Text = "";

            // Falls back to an empty list when ViewState holds no entry, so HSC is never null
            // after Page_Load.
            if (ViewState["HSC"] != null)
            {
                HSC = (List<HttpStatusCount>)ViewState["HSC"];
            }
            else
            {
                HSC = new List<HttpStatusCount>();
            }
        }

        private string LoadRobotsTxt()
        {
            string httpUrl;
            // IIS sets the HTTPS server variable to "on" for secure requests, compared here
            // without regard to case; any other value, or none, gives the http scheme.
            if (string.Equals(Request.ServerVariables["HTTPS"], "on", StringComparison.InvariantCultureIgnoreCase))
            {
                httpUrl = "https://" + Request.ServerVariables["HTTP_HOST"];
            }
            else
            {
                httpUrl = "http://" + Request.ServerVariables["HTTP_HOST"];
            }

            // Keyed by SiteDefinition.Current, the site serving this request, rather than the
            // session's selected site used by the settings and regex lists.
            string robotsContent = RobotsTxtHandler.GetContent(SiteDefinition.Current.Id);

            // Whitespace-only content counts as none, so the default text is offered and the
            // button keeps its create label.
            if (!string.IsNullOrWhiteSpace(robotsContent))
            {
                btnCreateRobots.Text = ViewModel.UpdatBtn;
            }
            else
            {
                robotsContent = "Sitemap: " + httpUrl + "/BraverioSeoManagerSitemap.aspx\r\n" +
                                "Sitemap: " + httpUrl + "/BraverioSeoManagerMobileSitemap.aspx\r\n";
            }

            return robotsContent;
        }

        /// <summary>
        /// Stores the text box content as-is for the current site. On success it shows a green
        /// message and switches the button to the update label; on any exception it shows a red
        /// message with the exception text appended, and the button label is left unchanged.
        /// </summary>
        protected void CreateRobotsTxt(object sender, EventArgs e)
        {
            try
            {
                RobotsTxtHandler.SetContent(SiteDefinition.Current.Id, tbRobots.Text);
                lblRobMessage.Text = ViewModel.RobUpdated;
                lblRobMessage.ForeColor = Color.Green;
                btnCreateRobots.Text = ViewModel.UpdatBtn;
            }
            catch (Exception ex)
            {
                lblRobMessage.ForeColor = Color.Red;
                lblRobMessage.Text = ViewModel.RobError + ex.Message;
            }
        }

        /// <summary>
        /// Re-reads the regex URL entries for the selected site from the provider each time, so
        /// after an add or remove the repeater shows what was actually stored.
        /// </summary>
        private void BindRegexURLs()
        {
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            rptRegexURLs.DataSource = urlProvider.GetRegExURLs(SessionHandler.SelectedSite);
            rptRegexURLs.DataBind();
        }

        /// <summary>
        /// Passing -1 as the row to drop keeps every numbered row, since a form field named
        /// IgnoredUrls-1 or IgnoredPatternValue-1 would be needed to match it; any pending entries
        /// in the add boxes are picked up and saved too.
        /// </summary>
        protected void SaveSettings_OnClick(object sender, EventArgs e)
        {
            // Save row values ...
            List<string> ignoredUrls = HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatterns = HandleIgnoredPatternRows(-1);
            SaveSettingsToDds(ignoredUrls, ignoredPatterns);
        }

        /// <summary>
        /// Serializes every UrlData returned by the provider's GetAll into a UrlDataBackup with
        /// XmlSerializer and sends it as a downloadable XML file.
        /// </summary>
        protected void btnExport_OnClick(object sender, EventArgs e)
        {
            var backup = new UrlDataBackup();
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            // ToList holds all URL data in memory before any output is written.
            backup.UrlDatas = urlProvider.GetAll().ToList();

            Response.ClearContent();
            Response.ClearHeaders();
            Response.Buffer = true;
            Response.ContentType = "text/xml";
            // The attachment disposition makes the browser download the XML as SEOManagerURLs.xml
            // instead of showing it.
            Response.AddHeader("Content-Disposition", "attachment; filename=SEOManagerURLs.xml");
            var serializer = new XmlSerializer(typeof(UrlDataBackup));
            var writer = new StreamWriter(Response.OutputStream);
            serializer.Serialize(writer, backup);
            // Closing the writer flushes its buffered text into the output stream before the
            // response is flushed.
            writer.Close();
            Response.Flush();
            // Response.End stops the page here, in ASP.NET by raising ThreadAbortException, so no
            // page markup is appended to the downloaded XML.
            Response.End();
        }

        /// <summary>
        /// Builds the export file by string edits on the repository's XML instead of object
        /// serialization, then writes it with an explicit Content-Length.
        /// </summary>
        protected void btnExportQuick_OnClick(object sender, EventArgs e)
        {
            var urlRepository = ServiceLocator.Current.GetInstance<IUrlRepository>();
            var xml = urlRepository.GetAllURLsAsXML();
            // Each pattern removes one attribute with a space before it and a non-empty quoted
            // value. Example: <UrlData Id="5" StoreId="s1" RequestUrl="/a"> becomes <UrlData
            // RequestUrl="/a">, while Id="" has no character for [^"]+ to match and stays.
            xml = Regex.Replace(xml, " Id=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, " StoreId=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, " ExternalId=\"[^\"]+\"", "");
            xml = Regex.Replace(xml, " ItemType=\"[^\"]+\"", "");
            // Starts every UrlData element on its own line.
            xml = Regex.Replace(xml, "<UrlData", "\r\n<UrlData");
            // Wraps the fragments in an XML declaration and a UrlDataBackup root element that
            // declares the xsd and xsi namespaces.
            xml = string.Format("{0}{1}{2}", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<UrlDataBackup xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">", xml, "\r\n</UrlDataBackup>");

            Response.ClearContent();
            Response.ClearHeaders();
            Response.Buffer = true;
            Response.ContentType = "text/xml";
            // The length is in bytes of the response encoding, not characters; in UTF-8 an é
            // counts as two.
            Response.AddHeader("Content-Length", Response.ContentEncoding.GetByteCount(xml).ToString());
            Response.AddHeader("Content-Disposition", "attachment; filename=SEOManagerURLs.xml");
            Response.Write(xml);
            Response.Flush();
            Response.End();
        }

        /// <summary>
        /// Deserializes the upload into a UrlDataBackup, saves each UrlData through the provider
        /// one at a time, then clears the provider cache once. Any exception, from bad XML or from
        /// a save, shows a red warning; records saved before the failure stay saved.
        /// </summary>
        protected void btnImport_OnClick(object sender, EventArgs e)
        {
            // Message text and colour are reset on every click so an earlier red warning does not
            // carry over.
            lblMessage.Text = "";
            lblMessage.ForeColor = Color.Black;
            if (fileUpload.HasFile)
            {
                try
                {
                    var serializer = new XmlSerializer(typeof(UrlDataBackup));
                    UrlDataBackup backup = (UrlDataBackup)serializer.Deserialize(fileUpload.FileContent);

                    var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();

                    int count = 0;
                    // A backup whose UrlDatas list is null throws here, and the catch below
                    // reports it as an import warning.
                    foreach (var urldata in backup.UrlDatas)
                    {
                        urlProvider.SaveUrlData(urldata);
                        count++;
                    }

                    urlProvider.ClearCacheForUrlProvider();

                    // The UrlImported text takes the saved record count as {0}.
                    lblMessage.Text = string.Format(ViewModel.UrlImported, count);
                }
                catch (Exception ex)
                {
                    lblMessage.Text = string.Format(ViewModel.ImportWarning, ex.Message);
                    lblMessage.ForeColor = Color.Red;
                }
            }
            else
            {
                lblMessage.Text = ViewModel.PleaseSelect;
            }
        }

        /// <summary>
        /// Reads the whole upload as one string and hands it to BigTableHandler.QuickImport, which
        /// returns the imported count. The stopwatch covers reading, import and cache clearing, and
        /// the message reports the count as {0} and elapsed milliseconds as {1}.
        /// </summary>
        protected void btnImportQuick_OnClick(object sender, EventArgs e)
        {
            lblMessage.Text = "";
            lblMessage.ForeColor = Color.Black;
            if (fileUpload.HasFile)
            {
                try
                {
                    Stopwatch sw = Stopwatch.StartNew();
                    string content;
                    // Disposing the reader also closes the upload stream, which is fine because
                    // the content has been read in full by then.
                    using (var sr = new StreamReader(fileUpload.FileContent))
                    {
                        content = sr.ReadToEnd();
                    }

                    {
                        var count = BigTableHandler.QuickImport(content);

                        var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
                        urlProvider.ClearCacheForUrlProvider();
                        sw.Stop();

                        lblMessage.Text = string.Format(ViewModel.UrlImportedQuick, count, sw.ElapsedMilliseconds);
                    }


                }
                catch (Exception ex)
                {
                    lblMessage.Text = string.Format(ViewModel.ImportWarning, ex.Message);
                    lblMessage.ForeColor = Color.Red;
                }
            }
            else
            {
                lblMessage.Text = ViewModel.PleaseSelect;
            }
        }

        /// <summary>
        /// Copies the posted values into the current ViewModel, then saves it through the view
        /// handler and shows the outcome in SaveResultLabel. All fields are assigned before the
        /// timeout is parsed, so a bad timeout returns with nothing saved. The model is rebuilt on
        /// the next request anyway.
        /// </summary>
        private void SaveSettingsToDds(List<string> ignoredUrlsValue, Dictionary<string, string> ignoredPatternsValue)
        {
            ViewModel.FileNotFoundValue = fileNotFoundTextBox.Text;
            ViewModel.FileGoneValue = fileGoneTextBox.Text;
            ViewModel.HrefLangReplacementsValue = tbHrefLangReplacements.Text;
            ViewModel.XDefaultLanguageValue = tbXDefaultLanguage.Text;
            ViewModel.UseMasterLanguageAsXDefaultLanguageValue = cbUseMasterLanguageAsXDefaultLanguage.Checked;

            // bool.Parse throws for anything but "True" or "False" (case-insensitive), for example
            // an empty SelectedValue when no item is selected; the TryParse calls below turn such
            // a value into false instead.
            ViewModel.UseAlternateLanguageUrlsValue = bool.Parse(useAlternateLangUrlsRadioButtonList.SelectedValue);
            bool useEPiServerDefaultUrlFormatValue;
            // TryParse leaves the out value false when parsing fails, so an unselected list saves
            // as false.
            bool.TryParse(rblUseDefaultUrlFormat.SelectedValue, out useEPiServerDefaultUrlFormatValue);
            ViewModel.UseEPiServerDefaultUrlFormat = useEPiServerDefaultUrlFormatValue;

            bool enableCanonicalLinkInMVCValue;
            bool.TryParse(rblEnableCanonicalLinkInMVC.SelectedValue, out enableCanonicalLinkInMVCValue);
            ViewModel.EnableCanonicalLinkInMVC = enableCanonicalLinkInMVCValue;

            bool allowOverridingValue;
            bool.TryParse(rblAllowOverriding.SelectedValue, out allowOverridingValue);
            ViewModel.AllowOverriding = allowOverridingValue;

            bool useEpiSimpleURLAsMasterURLValue;
            bool.TryParse(rblUseEpiSimpleURLAsMasterURL.SelectedValue, out useEpiSimpleURLAsMasterURLValue);
            ViewModel.UseEpiSimpleURLAsMasterURL = useEpiSimpleURLAsMasterURLValue;

            bool enableFallbackRedirectionsValue;
            bool.TryParse(rblEnableFallbackRedirections.SelectedValue, out enableFallbackRedirectionsValue);
            ViewModel.EnableFallbackRedirections = enableFallbackRedirectionsValue;

            bool disableEventsHandlersValue;
            bool.TryParse(rblDisableEventsHandlers.SelectedValue, out disableEventsHandlersValue);
            ViewModel.DisableEventsHandlers = disableEventsHandlersValue;

            bool disableDefaultRedirectionValue;
            bool.TryParse(rblDisableDefaultRedirection.SelectedValue, out disableDefaultRedirectionValue);
            ViewModel.DisableDefaultRedirection = disableDefaultRedirectionValue;

            bool allowAbsoluteURLs;
            bool.TryParse(rblAllowAbsoluteURLs.SelectedValue, out allowAbsoluteURLs);
            ViewModel.AllowAbsoluteURLs = allowAbsoluteURLs;

            // Both lists come from the form parsing methods and already reflect any row added or
            // dropped in this request.
            ViewModel.IgnoredUrlsValue = ignoredUrlsValue;
            ViewModel.IgnoredPatternsValue = ignoredPatternsValue;

            ViewModel.InvalidCharsRegexPatternValue = tbInvalidCharsRegexPattern.Text;
            ViewModel.InvalidCharsToRemoveRegexPatternValue = tbInvalidCharsToRemoveRegexPattern.Text;


            try
            {
                // Convert.ToInt32 throws FormatException for text like "" or "12a" and
                // OverflowException for a value such as "3000000000"; either way the error is
                // shown and the save is skipped.
                ViewModel.RegExUrlPatternCacheTimeoutValue = Convert.ToInt32(regExUrlPatternCacheTimeoutTextBox.Text);
            }
            catch (Exception ex)
            {
                SaveResultLabel.Text = "<p>" + string.Format(ViewModel.SaveErrorMessage, ex.Message) + "</p>";
                return;
            }

            // A null or empty result means success; any other string is treated as error detail
            // and formatted into SaveErrorMessage.
            var resultError = ViewHandler.SaveSettings(ViewModel);
            SaveResultLabel.Text = "<p>" + (!string.IsNullOrEmpty(resultError) ? string.Format(ViewModel.SaveErrorMessage, resultError) : ViewModel.SaveSuccessMessage) + "</p>";
        }

        /// <summary>
        /// Rebuilds the ignored URL list from posted form fields. A field named IgnoredUrlsN is an
        /// existing row with index N, and the row whose index equals ignoreUrlId is left out. A
        /// non-empty AddIgnoredUrlsTextBox value is added unless already collected. Order follows
        /// the form's key order. Example: IgnoredUrls0="/a", IgnoredUrls1="/b",
        /// AddIgnoredUrlsTextBox="/c" with ignoreUrlId 1 gives ["/a", "/c"].
        /// </summary>
        private List<string> HandleEditIgnoreUrlRows(int ignoreUrlId)
        {
            var allIgnoreUrls = new List<string>();

            foreach (var key in Request.Form)
            {
                // Only the new entry is checked against what has been collected so far; numbered
                // rows are added without a duplicate check.
                if (key.ToString() == "AddIgnoredUrlsTextBox" && !string.IsNullOrEmpty(Request.Form["AddIgnoredUrlsTextBox"]))
                {
                    if (!allIgnoreUrls.Contains(Request.Form["AddIgnoredUrlsTextBox"]))
                    {
                        allIgnoreUrls.Add(Request.Form["AddIgnoredUrlsTextBox"]);
                    }
                    continue;
                }

                // Matches any key beginning with IgnoredUrls; the rest of the key must parse as an
                // integer or Convert.ToInt32 throws FormatException, so "IgnoredUrls3" gives row
                // 3.
                if (!key.ToString().StartsWith("IgnoredUrls")) continue;

                var rowIndex = Convert.ToInt32(key.ToString().Replace("IgnoredUrls", ""));

                if (ignoreUrlId != rowIndex)
                {
                    allIgnoreUrls.Add(Request.Form["IgnoredUrls" + rowIndex]);
                }
            }

            // Rebinding makes both repeaters render the changed list in the response.
            rptEditIgnoredUrls.DataSource =
                    rptIgnoredUrls.DataSource = allIgnoreUrls;
            rptIgnoredUrls.DataBind();
            rptEditIgnoredUrls.DataBind();

            return allIgnoreUrls;
        }

        /// <summary>
        /// The command argument is the row index to drop. All other settings in the form are saved
        /// along with the deletion.
        /// </summary>
        protected void DeleteIgnoredUrls(object sender, CommandEventArgs e)
        {
            int ignoreUrlId = Convert.ToInt32(e.CommandArgument);

            List<string> ignoredUrls = HandleEditIgnoreUrlRows(ignoreUrlId);
            Dictionary<string, string> ignoredPatterns = HandleIgnoredPatternRows(-1);
            SaveSettingsToDds(ignoredUrls, ignoredPatterns);
        }

        /// <summary>
        /// Collects the add box entry together with the existing rows and saves all settings at
        /// once.
        /// </summary>
        protected void AddIgnoredLinkButton_OnClick(object sender, EventArgs e)
        {
            // Save row values ...
            List<string> ignoredUrls = HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatterns = HandleIgnoredPatternRows(-1);
            SaveSettingsToDds(ignoredUrls, ignoredPatterns);
        }

        /// <summary>
        /// Builds the ignored pattern map of name to pattern from form fields. Each
        /// IgnoredPatternValueN is paired with IgnoredPatternNameN, and row ignoreUrlId is skipped.
        /// If a name repeats, the first row wins. The add-box entry is appended after the loop only
        /// when name and pattern are both non-empty and the name is new. Example: rows 0
        /// ("x","a.*") and 1 ("x","b.*") give just x → a.*.
        /// </summary>
        private Dictionary<string, string> HandleIgnoredPatternRows(int ignoreUrlId)
        {
            var allIgnoredPatterns = new Dictionary<string, string>();
            string addName = "";
            string addPattern = "";

            foreach (var key in Request.Form)
            {
                if (key.ToString() == "AddIgnoredPatternNameTextBox" && !string.IsNullOrEmpty(Request.Form["AddIgnoredPatternNameTextBox"]))
                {
                    addName = Request.Form["AddIgnoredPatternNameTextBox"];
                    continue;
                }

                if (key.ToString() == "AddIgnoredPatternValueTextBox" && !string.IsNullOrEmpty(Request.Form["AddIgnoredPatternValueTextBox"]))
                {
                    addPattern = Request.Form["AddIgnoredPatternValueTextBox"];
                    continue;
                }

                if (!key.ToString().StartsWith("IgnoredPatternValue")) continue;

                // The index comes from the value field's name and then selects the matching name
                // field.
                var rowIndex = Convert.ToInt32(key.ToString().Replace("IgnoredPatternValue", ""));

                // Every IgnoredPatternValueN needs an IgnoredPatternNameN partner; without it the
                // key is null and Dictionary throws ArgumentNullException.
                if (ignoreUrlId != rowIndex && !allIgnoredPatterns.ContainsKey(Request.Form["IgnoredPatternName" + rowIndex]))
                {
                    allIgnoredPatterns.Add(Request.Form["IgnoredPatternName" + rowIndex], Request.Form["IgnoredPatternValue" + rowIndex]);
                }
            }

            // The add boxes are only remembered inside the loop, so their entry is always checked
            // against all existing names first and ends up last.
            if (!string.IsNullOrEmpty(addName) && !string.IsNullOrEmpty(addPattern) && !allIgnoredPatterns.ContainsKey(addName))
            {
                allIgnoredPatterns.Add(addName, addPattern);
            }

            rptEditIgnoredPatterns.DataSource =
                    rptIgnoredPatterns.DataSource = allIgnoredPatterns;
            rptIgnoredPatterns.DataBind();
            rptEditIgnoredPatterns.DataBind();

            return allIgnoredPatterns;
        }

        /// <summary>
        /// The command argument is the pattern row index to drop; ignored URLs are kept and
        /// everything is saved again.
        /// </summary>
        protected void DeleteIgnoredPatterns(object sender, CommandEventArgs e)
        {
            int ignoreUrlId = Convert.ToInt32(e.CommandArgument);

            List<string> ignoredUrls = HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatterns = HandleIgnoredPatternRows(ignoreUrlId);
            SaveSettingsToDds(ignoredUrls, ignoredPatterns);
        }

        /// <summary>
        /// Same save path as the settings button, so a new pattern is stored together with every
        /// other posted setting.
        /// </summary>
        protected void AddIgnoredPatternLinkButton_OnClick(object sender, EventArgs e)
        {
            // Save row values ...
            List<string> ignoredUrls = HandleEditIgnoreUrlRows(-1);
            Dictionary<string, string> ignoredPatterns = HandleIgnoredPatternRows(-1);
            SaveSettingsToDds(ignoredUrls, ignoredPatterns);
        }

        /// <summary>
        /// The view handler reports a single true or false result, and that result selects which of
        /// the two messages is shown.
        /// </summary>
        protected void DeleteSiteUrls(object sender, EventArgs e)
        {
            bool deleted = ViewHandler.DeleteSiteTreeUrls();
            if (deleted)
                UserMessage.Text = "<p>" + ViewModel.ResultDeletedText + "</p>";
            else
                UserMessage.Text = "<p>" + ViewModel.ErrDeletedText + "</p>";
        }

        /// <summary>
        /// Creates a custom UrlData record with the language fixed to "en" and saves it through the
        /// provider's collide-check method with both flags set to true. It then clears the settings
        /// regex cache for the given site.
        /// </summary>
        public void AddUrlData(string requestUrl, string redirectUrl, string siteId, int status)
        {
            UrlData urlData = new UrlData
            {
                RequestUrl = requestUrl,
                RedirectUrl = redirectUrl,
                CustomSetting = true,
                HttpStatus = status,
                SiteId = siteId,
                Language = "en"
            };
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            urlProvider.SaveUrlDataWithCollideCheck(urlData, true, true);
            urlProvider.ClearSettingsRegexesCache(siteId);
        }

        /// <summary>
        /// Loads the record by id; when it is not found, nothing happens and no message is shown.
        /// Only the request URL, redirect URL and status change, and other stored fields are kept.
        /// The cache cleared is that of the session's selected site, not the record's own SiteId.
        /// </summary>
        public void UpdateUrlData(int urlId, string requestUrl, string redirectUrl, int status)
        {
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            UrlData urlData = urlProvider.GetUrlData(urlId);

            if (urlData != null)
            {
                urlData.RequestUrl = requestUrl;
                urlData.RedirectUrl = redirectUrl;
                urlData.HttpStatus = status;

                urlProvider.SaveUrlData(urlData);
                urlProvider.ClearSettingsRegexesCache(SessionHandler.SelectedSite);
            }
        }

        protected void lbAddClick(object sender, EventArgs e)
        {
            // The status drop-down value must parse as an integer or Convert.ToInt32 throws; the
            // list is rebound afterwards so the new entry shows.
            AddUrlData(tbInput.Text, tbOutput.Text, SessionHandler.SelectedSite, Convert.ToInt32(ddlStatus.SelectedValue));
            BindRegexURLs();
        }

        /// <summary>
        /// The command argument is the UrlData id to delete; the site's regex cache is cleared and
        /// the list rebound so the removal shows at once.
        /// </summary>
        protected void btnRemoveClick(object sender, CommandEventArgs e)
        {
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            urlProvider.DeleteUrlData(Convert.ToInt32(e.CommandArgument));
            urlProvider.ClearSettingsRegexesCache(SessionHandler.SelectedSite);
            BindRegexURLs();
        }

        /// <summary>
        /// Finds the edit controls tb1, tb2 and ddl1 inside the button's parent, the same repeater
        /// item, and updates that row's record from them. If any of the three is missing, nothing
        /// is saved. The cast throws for a sender that is not a LinkButton, so the null check only
        /// covers a null sender.
        /// </summary>
        protected void btnUpdateClick(object sender, CommandEventArgs e)
        {
            LinkButton lbtn = (LinkButton)sender;

            if (lbtn != null)
            {
                TextBox tb1 = (TextBox)lbtn.Parent.FindControl("tb1");
                TextBox tb2 = (TextBox)lbtn.Parent.FindControl("tb2");
                DropDownList ddl1 = (DropDownList)lbtn.Parent.FindControl("ddl1");

                if (tb1 != null && tb2 != null && ddl1 != null)
                {
                    UpdateUrlData(Convert.ToInt32(e.CommandArgument), tb1.Text, tb2.Text, Convert.ToInt32(ddl1.SelectedValue));
                }
            }
        }

        /// <summary>
        /// Static page method that script on the page can call; returns the access rights stored
        /// for the named page.
        /// </summary>
        [WebMethod]
        public static List<SeoManagerAccessRight> LoadUsersAndGroups(string selectedPage)
        {
            return AccessRightsHandler.GetAccessRightsForPage(selectedPage);
        }

        [WebMethod]
        public static List<string> RemoveUsersAndGroups(string selectedGUs)
        {
            return AccessRightsHandler.RemoveAccessRights(selectedGUs.Split(','));
        }

        /// <summary>
        /// Parses entries separated by "|_|", each holding a name and a type flag separated by
        /// "|||", where "1" means User and any other flag means Group. Example: "u1|||1|_|g1|||0"
        /// adds user u1 and group g1 to pageName. An entry that throws, such as one lacking a flag,
        /// is skipped by the empty catch. Null results are left out, so the return holds only
        /// rights actually created.
        /// </summary>
        [WebMethod]
        public static List<SeoManagerAccessRight> AddAccessRights(string arrRet, string pageName)
        {
            List<SeoManagerAccessRight> retVal = new List<SeoManagerAccessRight>();
            // RemoveEmptyEntries drops empty pieces, such as one left by a trailing separator.
            var adrList = arrRet.Split(new[] { "|_|" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < adrList.Length; i++)
            {
                try
                {
                    var itemProps = adrList[i].Split(new[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);

                    var oneNewAdr = AccessRightsHandler.AddNewAccessRight(pageName, itemProps[0], (itemProps[1] == "1" ? UserType.User : UserType.Group));
                    if (oneNewAdr != null)
                        retVal.Add(oneNewAdr);
                }
                catch
                {
                }
            }
            return retVal;
        }
    }
}
