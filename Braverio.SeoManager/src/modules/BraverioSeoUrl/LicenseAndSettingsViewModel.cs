using System.Collections.Generic;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// The settings screen: the translated labels, the current settings (the "Value" members), the
    /// posted form fields (the control-named members) and what the page lists.
    /// The colours are CSS colour names, written into the labels' style.
    /// </summary>
    public class LicenseAndSettingsViewModel : BaseViewModel
    {
        public string AccessInfo { get; set; }
        public string AccessText { get; set; }
        public string AccessTitle { get; set; }
        public string AccRights { get; set; }
        public string ActivatedResultText { get; set; }
        public string AddForbidden { get; set; }
        public string AddIgnoredPatternLinkButtonToolTip { get; set; }
        public string AddIgnoredUrlLinkButtonToolTip { get; set; }
        public string AddToolTip { get; set; }
        /// <summary>
        /// Each setting comes as three members. The bool holds the current value, a "Label" string
        /// holds its translated text, and an "rbl…SelectedValue" string holds the posted radio
        /// choice, which stays a string until it is read.
        /// </summary>
        public bool AllowAbsoluteURLs { get; set; }
        public string AllowAbsoluteURLsLabel { get; set; }
        public bool AllowOverriding { get; set; }
        public string AllowOverridingLabel { get; set; }
        public string AreYouSure { get; set; }
        public string btnCreateRobotsText { get; set; }
        public string btnExportQuickText { get; set; }
        public string btnExportText { get; set; }
        public string btnImportQuickText { get; set; }
        public string btnImportText { get; set; }
        public bool CanSeeAccessRights { get; set; }
        public bool CanSeeDeleteAll { get; set; }
        public string CreatBtn { get; set; }
        public string CreatedText { get; set; }
        public string Custom301 { get; set; }
        public string Custom301Del { get; set; }
        public string Custom302 { get; set; }
        public string Custom302Del { get; set; }
        public string ddlStatusSelectedValue { get; set; }
        public string DeactivatedResultText { get; set; }
        public string DeleteButtonText { get; set; }
        public string DeleteIt { get; set; }
        public string DeleteText { get; set; }
        public string DeleteToolTip { get; set; }
        public string DelMessage { get; set; }
        public bool DisableDefaultRedirection { get; set; }
        public string DisableDefaultRedirectionLabel { get; set; }
        public bool DisableEventsHandlers { get; set; }
        public string DisableEventsHandlersLabel { get; set; }
        public string EditSettings { get; set; }
        public bool EnableCanonicalLinkInMVC { get; set; }
        public string EnableCanonicalLinkInMVCLabel { get; set; }
        public bool EnableFallbackRedirections { get; set; }
        public string EnableFallbackRedirectionsLabel { get; set; }
        public string ErrDeletedText { get; set; }
        public string ErrText { get; set; }
        public string Export { get; set; }
        public string ExportDesc { get; set; }
        public string ExportHeading { get; set; }
        public string ExportQuick { get; set; }
        public string ExpTabText { get; set; }
        public string FileGone { get; set; }
        public string fileGoneReqValErrorMessage { get; set; }
        public string fileGoneReqValText { get; set; }
        public string fileGoneTextBoxText { get; set; }
        public string FileGoneValue { get; set; }
        public string FileNotFound { get; set; }
        public string fileNotFoundReqValErrorMessage { get; set; }
        public string fileNotFoundReqValText { get; set; }
        public string fileNotFoundTextBoxText { get; set; }
        public string FileNotFoundValue { get; set; }
        public string hidObjectId { get; set; }
        public string HrefLangReplacementsLabel { get; set; }
        public string HrefLangReplacementsValue { get; set; }
        public List<HttpStatusCount> HSC { get; set; }
        public string IgnoredPatterns { get; set; }
        /// <summary>
        /// A Dictionary holds each key once, so two ignored patterns under the same key cannot both
        /// be kept. The URL list below accepts duplicates.
        /// </summary>
        public Dictionary<string, string> IgnoredPatternsValue { get; set; }
        public string IgnoredUrls { get; set; }
        public List<string> IgnoredUrlsValue { get; set; }
        public string Import { get; set; }
        public string ImportDesc { get; set; }
        public string ImportHeading { get; set; }
        public string ImportQuick { get; set; }
        public string ImportWarning { get; set; }
        public string InputPattern { get; set; }
        public string IntGreaterThanZeroError { get; set; }
        public string InvalidCharsRegexPattern { get; set; }
        public string InvalidCharsRegexPatternValue { get; set; }
        public string InvalidCharsToRemoveRegexPattern { get; set; }
        public string InvalidCharsToRemoveRegexPatternValue { get; set; }
        public string LaunchButtonActivateText { get; set; }
        public string LaunchButtonDeactivateText { get; set; }
        public string LaunchSEOManagerText { get; set; }
        public string lbDelOnClientClick { get; set; }
        public string lbDelText { get; set; }
        /// <summary>
        /// Left unset, this writes an empty colour name, so the label gets no colour style.
        /// </summary>
        public LabelColor lblMessageForeColor { get; set; }
        public string lblMessageText { get; set; }
        public LabelColor lblRobMessageForeColor { get; set; }
        public string lblRobMessageText { get; set; }
        public string LicenseHeading { get; set; }
        public string LicenseTabText { get; set; }
        public string LimitedGU { get; set; }
        public string MissingLanguageSettingMessage { get; set; }
        public string MustSelectPage { get; set; }
        public string NumOfURLs { get; set; }
        public string Output { get; set; }
        public string Pages404 { get; set; }
        public string Pages404Del { get; set; }
        public string Pages410 { get; set; }
        public string Pages410Del { get; set; }
        public string PagesText { get; set; }
        public string PleaseSelect { get; set; }
        public string rblAllowAbsoluteURLsSelectedValue { get; set; }
        public string rblAllowOverridingSelectedValue { get; set; }
        public string rblDisableDefaultRedirectionSelectedValue { get; set; }
        public string rblDisableEventsHandlersSelectedValue { get; set; }
        public string rblEnableCanonicalLinkInMVCSelectedValue { get; set; }
        public string rblEnableFallbackRedirectionsSelectedValue { get; set; }
        /// <summary>
        /// This is the posted choice for UseEPiServerDefaultUrlFormat, despite the shorter name.
        /// </summary>
        public string rblUseDefaultUrlFormatSelectedValue { get; set; }
        public string rblUseEpiSimpleURLAsMasterURLSelectedValue { get; set; }
        public string RebuildText { get; set; }
        public string RegExUrlPatternCacheTimeout { get; set; }
        public string regExUrlPatternCacheTimeoutTextBoxText { get; set; }
        /// <summary>
        /// The posted text arrives separately, as a string, in
        /// regExUrlPatternCacheTimeoutTextBoxText.
        /// </summary>
        public int RegExUrlPatternCacheTimeoutValue { get; set; }
        public string RemoveSelected { get; set; }
        public string ReplacementChar { get; set; }
        public string ReplacementCharValue { get; set; }
        public string RequiredFieldError { get; set; }
        public string RequiresRestart { get; set; }
        public string ResultDeletedText { get; set; }
        public string RobCreated { get; set; }
        public string RobError { get; set; }
        public string RobotsP { get; set; }
        public string RobUpdated { get; set; }
        /// <summary>
        /// Dictionary sources bind one repeater row per key/value pair, and the list sources bind
        /// one row per string.
        /// </summary>
        public Dictionary<string, string> rptEditIgnoredPatternsDataSource { get; set; }
        public List<string> rptEditIgnoredUrlsDataSource { get; set; }
        public Dictionary<string, string> rptIgnoredPatternsDataSource { get; set; }
        public List<string> rptIgnoredUrlsDataSource { get; set; }
        /// <summary>
        /// As an IEnumerable, this may be a deferred query that runs when the repeater binds, not
        /// when it is assigned.
        /// </summary>
        public IEnumerable<UrlData> rptRegexURLsDataSource { get; set; }
        public string RulesInfo { get; set; }
        public string RulesText { get; set; }
        public string RulesTitle { get; set; }
        public string SaveErrorMessage { get; set; }
        public string SaveResultLabelText { get; set; }
        public string SaveSettings { get; set; }
        public string SaveSettingsText { get; set; }
        public string SaveSuccessMessage { get; set; }
        public string Settings { get; set; }
        public string SettingsDel { get; set; }
        public string SettingsHeading { get; set; }
        public string SettingsTabText { get; set; }
        public bool ShowMissingLanguageSettingMessage { get; set; }
        public string Start { get; set; }
        public string Status { get; set; }
        public string tbHrefLangReplacementsText { get; set; }
        public string tbInputText { get; set; }
        public string tbInvalidCharsRegexPatternText { get; set; }
        public string tbInvalidCharsToRemoveRegexPatternText { get; set; }
        public string tbOutputText { get; set; }
        public string tbRobotsText { get; set; }
        public string tbXDefaultLanguageText { get; set; }
        public string UpdatBtn { get; set; }
        public string Update { get; set; }
        public string UrlImported { get; set; }
        public string UrlImportedQuick { get; set; }
        public string UseAlternateLanguageUrls { get; set; }
        /// <summary>
        /// This member breaks the naming pattern. The bool carries the "Value" suffix, the label
        /// has no suffix, and the posted field is useAlternateLangUrlsRadioButtonListSelectedValue.
        /// </summary>
        public bool UseAlternateLanguageUrlsValue { get; set; }
        public string useAlternateLangUrlsRadioButtonListSelectedValue { get; set; }
        public bool UseEPiServerDefaultUrlFormat { get; set; }
        public string UseEPiServerDefaultUrlFormatLabel { get; set; }
        public bool UseEpiSimpleURLAsMasterURL { get; set; }
        public string UseEpiSimpleURLAsMasterURLLabel { get; set; }
        public string UseIt { get; set; }
        public string UserMessageText { get; set; }
        public string View { get; set; }
        public string ViewDel { get; set; }
        public string XDefaultLanguageLabel { get; set; }
        public string XDefaultLanguageValue { get; set; }
    }

    /// <summary>
    /// A message label's colour, written into the page's style by its name (e.g. "Red").
    /// </summary>
    public struct LabelColor
    {
        /// <summary>
        /// default(LabelColor), as in an unset property, holds Color.Empty.
        /// </summary>
        private readonly System.Drawing.Color _color;

        private LabelColor(System.Drawing.Color color)
        {
            _color = color;
        }

        /// <summary>
        /// Lets a System.Drawing.Color be assigned directly, e.g. lblMessageForeColor = Color.Red.
        /// </summary>
        public static implicit operator LabelColor(System.Drawing.Color color)
        {
            return new LabelColor(color);
        }

        public override string ToString()
        {
            // A named colour gives its name, so Color.Red gives "Red". A colour built with
            // Color.FromArgb(255, 0, 0) gives "ffff0000", which is not a CSS colour name, so only
            // named colours suit this style.
            return _color.IsEmpty ? "" : _color.Name;
        }
    }
}
