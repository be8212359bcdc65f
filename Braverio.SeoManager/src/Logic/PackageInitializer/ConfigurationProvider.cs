/*
 * Keeps two Dynamic Data Store records, the URL rewriter settings and the global settings, in step
 * with the package's setup, removal and upgrade. Seeding reads attributes and child elements from
 * the supplied XML document. It saves one record per store only when that store holds none, so
 * values edited later are left alone. Removal deletes both stores and clears the matching cached
 * settings. Migration loads the first record of each store, deletes the store, copies the known
 * fields into a new record and saves it in a recreated store. All three methods find the stores by
 * the same DynamicDataStoreSettings keys.
 */
using EPiServer.Logging;
using EPiServer.Data.Dynamic;
using EPiServer.ServiceLocation;
using static Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using EPiServer.Data;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
    /// <summary>
    /// Seeds, removes and migrates the global and rewriter settings stores.
    /// BraverioConfigurationXDocument has to be set before AddBraverioSectionGroupDefinition runs.
    /// </summary>
    [ServiceConfiguration(typeof(IConfigurationProvider))]
    public class ConfigurationProvider : IConfigurationProvider
    {
        /// <summary>
        /// Written to only for the start and end debug messages of seeding and removal.
        /// </summary>
        private readonly ILogger _log;

        /// <summary>
        /// Only AddBraverioSectionGroupDefinition reads this. If it is null, that method's first
        /// Descendants call throws a NullReferenceException.
        /// </summary>
        public XDocument BraverioConfigurationXDocument { get; set; }

        public ConfigurationProvider()
        {
            _log = LogManager.GetLogger(typeof(ConfigurationProvider));
        }


        /// <summary>
        /// The rewriter and global sections are handled independently. Calling this again leaves
        /// existing records untouched because of the emptiness checks before each save.
        /// </summary>
        public void AddBraverioSectionGroupDefinition()
        {
            _log.Debug("Starting AddBraverioSectionGroupDefinition");

            #region UrlRewriter

            // Descendants searches the whole tree, so the first UrlRewriter element at any depth
            // is used. Without one, the rewriter store is neither created nor seeded.
            var UrlRewriterXmlElement = BraverioConfigurationXDocument.Descendants("UrlRewriter").FirstOrDefault();
            if (UrlRewriterXmlElement != null)
            {
                List<string> ignoredUrlsValue = new List<string>();
                // This lookup also searches the whole document, not just inside UrlRewriter, and
                // only the first ignoreurl element counts.
                XElement ignoredUrlsElement = BraverioConfigurationXDocument.Descendants("ignoreurl").FirstOrDefault();
                if (ignoredUrlsElement != null)
                {
                    // Descendants also picks up nested add elements. Elements without a url
                    // attribute are dropped, so two add elements, one with url "/a" and one
                    // without, give the list ["/a"].
                    List<XElement> children = ignoredUrlsElement.Descendants("add").ToList();

                    //extract url attribute from children
                    var urls = children.Select(node => new { node, url = node.Attribute("url") }).Where(e => e.url != null).Select(e => e.url.Value);
                    ignoredUrlsValue.AddRange(urls);
                }

                Dictionary<string, string> ignoredPatternsValue = new Dictionary<string, string>();
                XElement ignorePatternElement = BraverioConfigurationXDocument.Descendants("ignorepattern").FirstOrDefault();
                if (ignorePatternElement != null)
                {
                    List<XElement> children = ignorePatternElement.Descendants("add").ToList();

                    foreach (XElement ignorePatternNode in children)
                    {
                        XAttribute nameAttribute = ignorePatternNode.Attribute("name");
                        XAttribute patternAttribute = ignorePatternNode.Attribute("pattern");
                        if (nameAttribute != null && patternAttribute != null)
                        {
                            // Dictionary.Add throws ArgumentException on a repeated name, and
                            // nothing here catches it, so seeding stops there. Entries missing
                            // either attribute are skipped silently.
                            ignoredPatternsValue.Add(nameAttribute.Value, patternAttribute.Value);
                        }
                    }
                }

                // Each missing string attribute becomes an empty string rather than null, and the
                // same holds for the two attributes below.
                XAttribute invalidCharsRegexPatternAtt = UrlRewriterXmlElement.Attribute("InvalidCharsRegexPattern");
                string invalidCharsRegexPatternValue = "";
                if (invalidCharsRegexPatternAtt != null)
                {
                    invalidCharsRegexPatternValue = invalidCharsRegexPatternAtt.Value;
                }

                XAttribute ReplacementCharAtt = UrlRewriterXmlElement.Attribute("ReplacementChar");
                string ReplacementCharValue = "";
                if (ReplacementCharAtt != null)
                {
                    ReplacementCharValue = ReplacementCharAtt.Value;
                }

                XAttribute invalidCharsToRemoveRegexPatternAtt = UrlRewriterXmlElement.Attribute("InvalidCharsToRemoveRegexPattern");
                string invalidCharsToRemoveRegexPatternValue = "";
                if (invalidCharsToRemoveRegexPatternAtt != null)
                {
                    invalidCharsToRemoveRegexPatternValue = invalidCharsToRemoveRegexPatternAtt.Value;
                }

                UrlRewriterSettingsDds urlRewriterSettingsDds = new UrlRewriterSettingsDds()
                {
                    IgnoreUrl = ignoredUrlsValue,
                    IgnorePattern = ignoredPatternsValue,
                    InvalidCharsRegexPattern = invalidCharsRegexPatternValue,
                    ReplacementChar = ReplacementCharValue,
                    InvalidCharsToRemoveRegexPattern = invalidCharsToRemoveRegexPatternValue
                };

                // GetStore returns null when no store exists under the key. In that case a store
                // is created and mapped to UrlRewriterSettingsDds.
                var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey)
                            ?? DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey, typeof(UrlRewriterSettingsDds));

                if (!store.LoadAll<UrlRewriterSettingsDds>().Any())//Only if we didnt have settings already, these will not overwrite newer ones
                {
                    store.Save(urlRewriterSettingsDds);
                }
            }

            #endregion

            #region Global

            // The global section is independent of the rewriter one, so either XML element can
            // appear without the other.
            var globalXmlElement = BraverioConfigurationXDocument.Descendants("Global").FirstOrDefault();
            if (globalXmlElement != null)
            {
                XAttribute useAlternateLanguageUrlsAtt = globalXmlElement.Attribute("UseAlternateLanguageUrls");
                bool useAlternateLanguageUrlsValue = false;
                if (useAlternateLanguageUrlsAtt != null)
                {
                    // TryParse accepts only "true" or "false", in any case. Any other text leaves
                    // the value false, because a failed parse sets the out value to false.
                    bool.TryParse(useAlternateLanguageUrlsAtt.Value, out useAlternateLanguageUrlsValue);
                }

                XAttribute fileNotFoundAtt = globalXmlElement.Attribute("FileNotFound");
                string fileNotFoundValue = "";
                if (fileNotFoundAtt != null)
                {
                    fileNotFoundValue = fileNotFoundAtt.Value;
                }

                XAttribute fileGoneAtt = globalXmlElement.Attribute("FileGone");
                string fileGoneValue = "";
                if (fileGoneAtt != null)
                {
                    fileGoneValue = fileGoneAtt.Value;
                }

                // This timeout and the three below go through Convert.ToInt32, which throws
                // FormatException on empty or non-numeric text. Nothing catches it, so a bad value
                // ends seeding before the global store is touched, although the rewriter record
                // may already be saved.
                XAttribute regExUrlPatternCacheTimeoutAtt = globalXmlElement.Attribute("RegExUrlPatternCacheTimeout");
                int regExUrlPatternCacheTimeout = 0;
                if (regExUrlPatternCacheTimeoutAtt != null)
                {
                    regExUrlPatternCacheTimeout = Convert.ToInt32(regExUrlPatternCacheTimeoutAtt.Value);
                }

                XAttribute CacheSiteUrlsTimeoutAtt = globalXmlElement.Attribute("CacheSiteUrlsTimeout");
                int CacheSiteUrlsTimeout = 0;
                if (CacheSiteUrlsTimeoutAtt != null)
                {
                    CacheSiteUrlsTimeout = Convert.ToInt32(CacheSiteUrlsTimeoutAtt.Value);
                }

                XAttribute CacheVirtualPathTimeoutInSecondsAtt = globalXmlElement.Attribute("CacheVirtualPathTimeoutInSeconds");
                int CacheVirtualPathTimeoutInSeconds = 0;
                if (CacheVirtualPathTimeoutInSecondsAtt != null)
                {
                    CacheVirtualPathTimeoutInSeconds = Convert.ToInt32(CacheVirtualPathTimeoutInSecondsAtt.Value);
                }

                XAttribute RewriteUrlCacheTimeoutAtt = globalXmlElement.Attribute("RewriteUrlCacheTimeout");
                int RewriteUrlCacheTimeout = 0;
                if (RewriteUrlCacheTimeoutAtt != null)
                {
                    RewriteUrlCacheTimeout = Convert.ToInt32(RewriteUrlCacheTimeoutAtt.Value);
                }
                // Switches not read from the XML start at fixed values: the manager inactive, the
                // default URL format on and the listed flags off. Fields not listed keep their
                // type defaults.
                GlobalSettingsDds globalSettingsDds = new GlobalSettingsDds()
                {
                    UseAlternateLanguageUrls = useAlternateLanguageUrlsValue,
                    FileNotFound = fileNotFoundValue,
                    FileGone = fileGoneValue,
                    RegExUrlPatternCacheTimeout = regExUrlPatternCacheTimeout,
                    SeoManagerIsActive = false,
                    UseEPiServerDefaultUrlFormat = true,
                    EnableCanonicalLinkInMVC = false,
                    AllowOverriding = false,
                    UseEPiSimpleUrlAsMasterUrl = false,
                    EnableFallbackRedirections = false,
                };

                // The same get-or-create and save-if-empty steps as the rewriter store, but for
                // the global record.
                var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey)
                            ?? DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey, typeof(GlobalSettingsDds));

                if (!store.LoadAll<GlobalSettingsDds>().Any())//Only if we didnt have settings already, these will not overwrite newer ones
                {
                    store.Save(globalSettingsDds);
                }
            }

            #endregion

            _log.Debug("Ending AddBraverioSectionGroupDefinition");
        }

        /// <summary>
        /// Deletes both stores without first checking that they exist or hold records, then clears
        /// the two cached settings.
        /// </summary>
        public void RemoveBraverioSectionGroupDefinition()
        {
            _log.Debug("Starting RemoveBraverioSectionGroupDefinition");
            // The same store keys as the seeding above uses. The second argument also deletes the
            // stored records.
            DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey, true);
            DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey, true);
            // The cache clears come after both deletes, the same order that migration uses.
            UrlRewriterSettings.DeleteFromCache();
            GlobalSettings.DeleteFromCache();
            _log.Debug("Ending RemoveBraverioSectionGroupDefinition");
        }

        /// <summary>
        /// Rebuilds each store by copying the saved fields into a fresh record, so the store picks
        /// up the current type definition. Fields new to the type start at their defaults.
        /// </summary>
        public void UpdateBraverioSectionGroupDefinition()
        {
            // Only the first record is migrated. If the store is missing or empty, the global part
            // is skipped and nothing is deleted or created.
            var oldGlobalSettingsStore = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey);
            GlobalSettingsDds oldGlobalSettingDds = null;
            if (oldGlobalSettingsStore != null)
            {
                oldGlobalSettingDds = oldGlobalSettingsStore.LoadAll<GlobalSettingsDds>().FirstOrDefault();
            }

            if (oldGlobalSettingDds != null)
            {
                // After this delete, oldGlobalSettingDds is the only copy of the saved values
                // until the new record is saved below.
                DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey, true);
                GlobalSettings.DeleteFromCache();
                GlobalSettingsDds globalSettingsDds = new GlobalSettingsDds();

                try //because new add here may be added new properties
                {
                    globalSettingsDds.UseAlternateLanguageUrls = oldGlobalSettingDds.UseAlternateLanguageUrls;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    globalSettingsDds.FileNotFound = oldGlobalSettingDds.FileNotFound;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    globalSettingsDds.FileGone = oldGlobalSettingDds.FileGone;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    globalSettingsDds.RegExUrlPatternCacheTimeout = oldGlobalSettingDds.RegExUrlPatternCacheTimeout;
                }
                catch
                { }

                // Unlike the single-field blocks above, these eleven assignments share one try. An
                // exception on one leaves it and every later assignment at default values, while
                // the earlier ones stay copied.
                try //because new add here may be added new properties
                {
                    globalSettingsDds.SeoManagerIsActive = oldGlobalSettingDds.SeoManagerIsActive;
                    globalSettingsDds.UseEPiServerDefaultUrlFormat = oldGlobalSettingDds.UseEPiServerDefaultUrlFormat;
                    globalSettingsDds.EnableCanonicalLinkInMVC = oldGlobalSettingDds.EnableCanonicalLinkInMVC;
                    globalSettingsDds.AllowOverriding = oldGlobalSettingDds.AllowOverriding;
                    globalSettingsDds.UseEPiSimpleUrlAsMasterUrl = oldGlobalSettingDds.UseEPiSimpleUrlAsMasterUrl;
                    globalSettingsDds.EnableFallbackRedirections = oldGlobalSettingDds.EnableFallbackRedirections;
                    globalSettingsDds.DisableEventsHandlers = oldGlobalSettingDds.DisableEventsHandlers;
                    globalSettingsDds.DisableDefaultRedirection = oldGlobalSettingDds.DisableDefaultRedirection;
                    globalSettingsDds.AllowAbsoluteURLs = oldGlobalSettingDds.AllowAbsoluteURLs;
                    globalSettingsDds.HrefLangReplacements = oldGlobalSettingDds.HrefLangReplacements;
                    globalSettingsDds.XDefaultLanguage = oldGlobalSettingDds.XDefaultLanguage;
                }
                catch { }

                // The store was just deleted, so GetStore normally returns null and a store is
                // created for the current GlobalSettingsDds. It is then empty and the copied
                // record is saved.
                oldGlobalSettingsStore = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey)
                            ?? DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey, typeof(GlobalSettingsDds));

                if (!oldGlobalSettingsStore.LoadAll<GlobalSettingsDds>().Any())//Only if we didnt have settings already, these will not overwrite newer ones
                {
                    oldGlobalSettingsStore.Save(globalSettingsDds);
                }
            }

            // The rewriter store goes through the same steps, and runs even when the global part
            // was skipped.
            var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey);
            UrlRewriterSettingsDds oldUrlRewriterSettingDds = null;
            if (store != null)
            {
                oldUrlRewriterSettingDds = store.LoadAll<UrlRewriterSettingsDds>().FirstOrDefault();
            }

            if (oldUrlRewriterSettingDds != null)
            {
                DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey, true);
                UrlRewriterSettings.DeleteFromCache();
                // Each field is copied in its own try, so one failing copy leaves only that field
                // at its default.
                UrlRewriterSettingsDds urlRewriterSettingsDds = new UrlRewriterSettingsDds();

                try //because new add here may be added new properties
                {
                    urlRewriterSettingsDds.IgnoreUrl = oldUrlRewriterSettingDds.IgnoreUrl;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    urlRewriterSettingsDds.IgnorePattern = oldUrlRewriterSettingDds.IgnorePattern;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    urlRewriterSettingsDds.InvalidCharsRegexPattern = oldUrlRewriterSettingDds.InvalidCharsRegexPattern;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    urlRewriterSettingsDds.ReplacementChar = oldUrlRewriterSettingDds.ReplacementChar;
                }
                catch { }

                try //because new add here may be added new properties
                {
                    urlRewriterSettingsDds.InvalidCharsToRemoveRegexPattern = oldUrlRewriterSettingDds.InvalidCharsToRemoveRegexPattern;
                }
                catch
                {
                }

                // As with the global store, the recreated store is empty after the delete, so the
                // copied record is saved.
                store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey)
                        ?? DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey, typeof(UrlRewriterSettingsDds));

                if (!store.LoadAll<UrlRewriterSettingsDds>().Any())//Only if we didnt have settings already, these will not overwrite newer ones
                {
                    store.Save(urlRewriterSettingsDds);
                }
            }
        }
    }
}
