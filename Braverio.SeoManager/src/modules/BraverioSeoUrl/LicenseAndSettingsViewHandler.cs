/*
 * Builds the data for an admin page that shows license and settings tabs: each label is looked up
 * through the inherited Translate helpers, and each editable value is read from the current
 * GlobalSettings and UrlRewriterSettings. Edited values travel back in the same
 * LicenseAndSettingsViewModel type and are handed to AdminManager.SaveSettings as one ordered
 * argument list. The handler also reports how many stored addresses exist, both per HTTP status
 * and in total, and can delete all of them. It keeps no state of its own; every member works
 * through the UrlProvider, AdminManager and site provider held by the base class.
 */
using System.Collections.Generic;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Registered with the service locator as the implementation of ILicenseAndSettingsViewHandler.
    /// </summary>
    [ServiceConfiguration(typeof(ILicenseAndSettingsViewHandler))]
    public class LicenseAndSettingsViewHandler : BaseAdminPageViewHandler, ILicenseAndSettingsViewHandler
    {
        /// <summary>
        /// The five services are only passed on to the base class; later members reach them through
        /// the base's properties.
        /// </summary>
        public LicenseAndSettingsViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter,
            ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider, urlFormatter, siteProvider,
            contentService)
        {
            // Keys without a leading root, such as "savesettings", resolve under
            // "/pages/licenseandsettings/"; tab titles use TranslateFromRoot to read the shared
            // navigation texts instead.
            BaseTranslationPath = "/pages/licenseandsettings/";
        }

        /// <summary>
        /// Builds the model with one site-provider check, a series of translation lookups and
        /// settings reads; nothing is written to the store here.
        /// </summary>
        public LicenseAndSettingsViewModel GetDefaultViewModel(string siteId)
        {
            // Checked first so the page can warn when any host lacks a default language.
            bool showMissingLanguageSettingMessage = _SiteProvider.DefaultLanguageHasNotBeenSetForAllHosts();

            // Each setting is paired with a translated label; the "Value" properties are read from
            // the current GlobalSettings and UrlRewriterSettings, so the form opens with the live
            // configuration.
            var viewModel = new LicenseAndSettingsViewModel
            {
                ShowMissingLanguageSettingMessage = showMissingLanguageSettingMessage,

                MissingLanguageSettingMessage = Translate("defaultlanguageismissing"),

                ActivatedResultText = Translate("resultactivatetext"),
                DeactivatedResultText = Translate("resultdeactivatetext"),
                LicenseTabText = Translate("licensetabtext"),
                SettingsTabText = Translate("settingstabtext"),
                ExpTabText = Translate("exptabtext"),

                LicenseHeading = Translate("licenseheading"),
                SettingsHeading = Translate("settingsheading"),

                UseAlternateLanguageUrls = Translate("usealternatelanguageurls"),
                FileNotFound = Translate("filenotfound"),
                FileGone = Translate("filegone"),

                UseAlternateLanguageUrlsValue = GlobalSettings.UseAlternateLanguageUrls,
                FileNotFoundValue = GlobalSettings.FileNotFound,
                FileGoneValue = GlobalSettings.FileGone,

                IgnoredUrls = Translate("ignoredurls"),
                IgnoredUrlsValue = UrlRewriterSettings.IgnoreUrl,

                IgnoredPatterns = Translate("ignoredpatterns"),
                IgnoredPatternsValue = UrlRewriterSettings.IgnorePattern,

                InvalidCharsRegexPattern = Translate("invalidcharsregexpattern"),
                InvalidCharsRegexPatternValue = UrlRewriterSettings.InvalidCharsRegexPattern,

                InvalidCharsToRemoveRegexPattern = Translate("invalidcharstoremoveregexpattern"),
                InvalidCharsToRemoveRegexPatternValue = UrlRewriterSettings.InvalidCharsToRemoveRegexPattern,

                ReplacementChar = Translate("replacementchar"),
                ReplacementCharValue = UrlRewriterSettings.ReplacementChar,

                LaunchSEOManagerText = Translate("launchseomanagertext"),
                CreatedText = Translate("createdtext"),
                RebuildText = Translate("rebuildtext"),
                ErrText = Translate("errtext"),
                ResultDeletedText = Translate("resultdeletedtext"),
                ErrDeletedText = Translate("errdeletedtext"),
                LaunchButtonActivateText = Translate("launchbuttontext"),
                LaunchButtonDeactivateText = Translate("launchbuttondeactivatetext"),
                DeleteButtonText = Translate("deletebuttontext"),
            
                SaveSettings = Translate("savesettings"),
                EditSettings = Translate("editsettings"),
                RequiredFieldError = Translate("requiredfielderror"),
                IntGreaterThanZeroError = Translate("intgreaterthanzeroerror"),
                SaveSuccessMessage = Translate("savesuccessmessage"),
                SaveErrorMessage = Translate("saveerrormessage"),
                AddToolTip = Translate("addtooltip"),
                DeleteToolTip = Translate("deletetooltip"),
                RegExUrlPatternCacheTimeout = Translate("regexurlpatterncachetimeout"),
                RegExUrlPatternCacheTimeoutValue = GlobalSettings.RegExUrlPatternCacheTimeout,
                UseEPiServerDefaultUrlFormatLabel = Translate("UseEPiServerDefaultUrlFormatLabel"),
                UseEPiServerDefaultUrlFormat = GlobalSettings.UseEPiServerDefaultUrlFormat,
                EnableCanonicalLinkInMVC = GlobalSettings.EnableCanonicalLinkInMVC,
                EnableCanonicalLinkInMVCLabel = Translate("EnableCanonicalLinkInMVCLabel"),
                Export = Translate("export"),
                ExportQuick = Translate("exportquick"),
                Import = Translate("import"),
                ImportQuick = Translate("importquick"),
                UseIt = Translate("useit"),
                DeleteIt = Translate("deleteit"),
                UrlImported = Translate("urlimported"),
                UrlImportedQuick = Translate("urlimportedquick"),
                PleaseSelect = Translate("pleaseselect"),
                AllowOverriding = GlobalSettings.AllowOverriding,
                AllowOverridingLabel = Translate("allowoverriding"),
                UseEpiSimpleURLAsMasterURL = GlobalSettings.UseEPiSimpleUrlAsMasterUrl,
                UseEpiSimpleURLAsMasterURLLabel = Translate("useepisimpleasmaster"),
                EnableFallbackRedirections = GlobalSettings.EnableFallbackRedirections,
                EnableFallbackRedirectionsLabel = Translate("enablefallbackredirections"),
                DisableEventsHandlers = GlobalSettings.DisableEventsHandlers,
                DisableEventsHandlersLabel = Translate("disableeventshandlers"),
                DisableDefaultRedirection = GlobalSettings.DisableDefaultRedirection,
                DisableDefaultRedirectionLabel = Translate("disabledefaultredirection"),
                AllowAbsoluteURLs = GlobalSettings.AllowAbsoluteURLs,
                AllowAbsoluteURLsLabel = Translate("allowabsoluteurls"),
                HrefLangReplacementsValue = GlobalSettings.HrefLangReplacements,
                HrefLangReplacementsLabel = Translate("hreflangreplacements"),
                XDefaultLanguageValue = GlobalSettings.XDefaultLanguage,
                XDefaultLanguageLabel = Translate("xdefault"),
                RequiresRestart = Translate("requiresrestart"),
                ImportWarning = Translate("importwarn"),
                AreYouSure = Translate("areyousure"),
                DeleteText = Translate("delete"),
                DelMessage = Translate("delmessage"),
                ExportHeading = Translate("expheading"),
                ExportDesc = Translate("expdesc"),
                ImportHeading = Translate("impheading"),
                ImportDesc = Translate("impdesc"),
                RulesText = Translate("rulestext"),
                RulesTitle = Translate("rulestitle"),
                RulesInfo = Translate("rulesinfo"),
                InputPattern = Translate("inputpattern"),
                Output = Translate("output"),
                Status = Translate("status"),
                Update = Translate("update"),
                AccessText = Translate("accesstext"),
                AccessTitle = Translate("accesstitle"),
                AccessInfo = Translate("accessinfo"),
                PagesText = Translate("pages"),
                Start = TranslateFromRoot("/usercontrols/tabnavigation/starttitle"),
                View = TranslateFromRoot("/usercontrols/tabnavigation/viewtitle"),
                Custom301 = TranslateFromRoot("/usercontrols/tabnavigation/customtitle"),
                Custom302 = TranslateFromRoot("/usercontrols/tabnavigation/temptitle"),
                Pages404 = TranslateFromRoot("/usercontrols/tabnavigation/notfoundtitle"),
                Pages410 = TranslateFromRoot("/usercontrols/tabnavigation/gonetitle"),
                Settings = TranslateFromRoot("/usercontrols/tabnavigation/licensesettingstitle"),
                LimitedGU = Translate("limitedgu"),
                AddForbidden = Translate("addforbidden"),
                RemoveSelected = Translate("removeselected"),
                MustSelectPage = Translate("mustselectpage"),
                RobotsP = Translate("robotsp"),
                CreatBtn = Translate("creatbtn"),
                UpdatBtn = Translate("updatbtn"),
                RobCreated = Translate("robcreated"),
                RobUpdated = Translate("robupdated"),
                RobError = Translate("roberror"),
                Custom301Del = Translate("del301"),
                Custom302Del = Translate("del302"),
                Pages404Del = Translate("del404"),
                Pages410Del = Translate("del410"),
                SettingsDel = Translate("delset"),
                AccRights = Translate("accrig"),
                ViewDel = Translate("viewdel"),
                NumOfURLs = Translate("numofurls")
            };

            // A new model is created on each call and nothing is cached, so a later call picks up
            // any settings saved in the meantime.
            return viewModel;
        }

        /// <summary>
        /// Returns the provider's result, which tells the caller whether all stored addresses were
        /// removed.
        /// </summary>
        public bool DeleteSiteTreeUrls()
        {
            // Runs on every call with no confirmation and no site or language filter, since
            // DeleteAllUrls takes no arguments; any prompt to the user has to come before this
            // method is called.
            return UrlProvider.DeleteAllUrls();
        }

        /// <summary>
        /// The argument order must match AdminManager.SaveSettings exactly; most of the values are
        /// bools, so swapping two would still compile and silently store the wrong setting. The
        /// returned string is passed back to the caller unchanged.
        /// </summary>
        public string SaveSettings(LicenseAndSettingsViewModel viewModel)
        {
            // No value is checked or converted before the call, so an empty pattern or a zero
            // cache timeout reaches AdminManager exactly as it was set on the model.
            return AdminManager.SaveSettings(viewModel.UseAlternateLanguageUrlsValue, viewModel.FileNotFoundValue, viewModel.FileGoneValue,
                viewModel.RegExUrlPatternCacheTimeoutValue, viewModel.IgnoredUrlsValue, viewModel.IgnoredPatternsValue,
                viewModel.UseEPiServerDefaultUrlFormat, viewModel.EnableCanonicalLinkInMVC,
                viewModel.AllowOverriding, viewModel.InvalidCharsRegexPatternValue, viewModel.InvalidCharsToRemoveRegexPatternValue, viewModel.UseEpiSimpleURLAsMasterURL,
                viewModel.EnableFallbackRedirections, viewModel.DisableEventsHandlers, viewModel.DisableDefaultRedirection,
                viewModel.HrefLangReplacementsValue, viewModel.XDefaultLanguageValue, viewModel.AllowAbsoluteURLs);
        }

        /// <summary>
        /// Returns the same five statuses in the same order on every call, whatever the store
        /// holds.
        /// </summary>
        public List<HttpStatusCount> GetHttpStatusCount()
        {

            // Every listed status appears in the result even when the store has no rows for it, in
            // which case Count keeps its default; statuses outside these five are never reported.
            List<HttpStatusCount> statusCounts = new List<HttpStatusCount>()
            {
                new HttpStatusCount(){HttpStatus = Constants.OK_200},
                new HttpStatusCount(){HttpStatus = Constants.PERMANENT_REDIRECT_301},
                new HttpStatusCount(){HttpStatus = Constants.TEMP_REDIRECT_302},

                new HttpStatusCount(){HttpStatus = Constants.NOT_FOUND_404},
                new HttpStatusCount(){HttpStatus = Constants.GONE_410},
            };


            // The provider is called once; its result is then walked again for each of the five
            // fixed entries in the nested loop below.
            IEnumerable<HttpStatusCount> counts = UrlProvider.GetHttpStatusCount();

            // Copies the first matching count from the store into each fixed entry, so the output
            // order is always 200, 301, 302, 404, 410.
            foreach (HttpStatusCount statusCount in statusCounts)
            {
                // Example: if the store returns 404 with Count 12 and 200 with Count 3, the result
                // reads 200 with 3, 301 with the default, 302 with the default, 404 with 12 and
                // 410 with the default.
                foreach (HttpStatusCount storedCount in counts)
                {
                    // Rows are matched on the status code alone, so a stored row for a status
                    // outside the five, such as 500, matches no entry and is dropped.
                    if (statusCount.HttpStatus == storedCount.HttpStatus)
                    {
                        // The count is copied as stored; nothing is added, so each entry holds at
                        // most one stored row's count.
                        statusCount.Count = storedCount.Count;
                        // If the store returns two rows with the same status, only the first one
                        // is used and the later ones are ignored rather than added together.
                        break;
                    }
                }
            }

            // The list always holds exactly five entries, built in the fixed order above.
            return statusCounts;
        }

        /// <summary>
        /// The total comes from its own provider call and is not worked out from
        /// GetHttpStatusCount, so the two results are read at different moments.
        /// </summary>
        public int GetAllUrlsCount()
        {
            // The number is passed back exactly as the provider returns it.
            return UrlProvider.GetAllUrlsCount();
        }

        /// <summary>
        /// Refills only the two save messages, so a model posted back from the form can show them
        /// without rebuilding every label.
        /// </summary>
        public void TranslateSaveMessages(LicenseAndSettingsViewModel viewModel)
        {
            // These are the same keys that GetDefaultViewModel uses, so the messages read the same
            // whether the model was built fresh or refilled here; no other property on the model
            // is changed.
            viewModel.SaveSuccessMessage = Translate("savesuccessmessage");
            viewModel.SaveErrorMessage = Translate("saveerrormessage");
        }
    }
}
