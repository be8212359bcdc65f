/*
 * Loads the one global settings record from its dynamic data store on first read and holds it in a
 * static field, and every setting property reads through that held record. The request-handling
 * flags join the active setting with the licence checks, the licence check running only when the
 * add-on is active. Save writes over the stored record and clears the held copy, so the next read
 * loads the saved values.
 */
using System;
using System.Linq;
using Braverio.SeoManager.Licensing;
using EPiServer.Data.Dynamic;
using static Braverio.SeoManager.Logic.Common.Constants;

namespace Braverio.SeoManager.Logic.Common.Configuration.Global
{
    /// <summary>
    /// The global settings, read once from their store and kept until DeleteFromCache.
    /// </summary>
    public static class GlobalSettings
    {
        /// <summary>
        /// Null until a stored record has been read, and again after DeleteFromCache.
        /// </summary>
        private static GlobalSettingsDds _settings;

        public static GlobalSettingsDds GlobalSettingsFromDds
        {
            get
            {
                // Reading the field once into a local means a DeleteFromCache call between the
                // null check and the return cannot make this getter return null.
                var settings = _settings;
                if (settings == null)
                {
                    // GetStore gives null before the store is first created; the null-conditional
                    // call then leads to the defaults below.
                    var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey);
                    settings = store?.LoadAll<GlobalSettingsDds>().FirstOrDefault();
                    // Nothing is kept until the store holds the settings, so the first read after seeding finds them.
                    _settings = settings;
                    // With no stored record, a new record with default values (false, null, 0) is
                    // returned on every read, without being cached.
                    settings = settings ?? new GlobalSettingsDds();
                }
                return settings;
            }
        }

        /// <summary>
        /// The add-on handles requests and content events only when it is active and licensed for the current site.
        /// </summary>
        public static bool SeoManagerShouldHandleRequests
        {
            // The && means IsLicenseOK is not called while the add-on is inactive.
            get { return SeoManagerIsActive && LicensingProvider.IsLicenseOK(); }
        }

        /// <summary>
        /// As SeoManagerShouldHandleRequests, without the licence's site restriction.
        /// </summary>
        public static bool SeoManagerShouldHandleRequestsShort
        {
            get { return SeoManagerIsActive && LicensingProvider.IsLicenseOKShort(); }
        }

        public static bool SeoManagerIsActive { get { return GlobalSettingsFromDds.SeoManagerIsActive; } }
        public static bool UseAlternateLanguageUrls { get { return GlobalSettingsFromDds.UseAlternateLanguageUrls; } }
        public static bool UseEPiServerDefaultUrlFormat { get { return GlobalSettingsFromDds.UseEPiServerDefaultUrlFormat; } }
        public static bool EnableCanonicalLinkInMVC { get { return GlobalSettingsFromDds.EnableCanonicalLinkInMVC; } }
        public static bool AllowOverriding { get { return GlobalSettingsFromDds.AllowOverriding; } }
        public static bool UseEPiSimpleUrlAsMasterUrl { get { return GlobalSettingsFromDds.UseEPiSimpleUrlAsMasterUrl; } }
        public static bool EnableFallbackRedirections { get { return GlobalSettingsFromDds.EnableFallbackRedirections; } }
        public static bool DisableEventsHandlers { get { return GlobalSettingsFromDds.DisableEventsHandlers; } }
        public static bool DisableDefaultRedirection { get { return GlobalSettingsFromDds.DisableDefaultRedirection; } }
        public static bool AllowAbsoluteURLs { get { return GlobalSettingsFromDds.AllowAbsoluteURLs; } }
        public static string FileNotFound { get { return GlobalSettingsFromDds.FileNotFound; } }
        public static string FileGone { get { return GlobalSettingsFromDds.FileGone; } }
        public static string HrefLangReplacements { get { return GlobalSettingsFromDds.HrefLangReplacements; } }
        public static string XDefaultLanguage { get { return GlobalSettingsFromDds.XDefaultLanguage; } }
        public static int RegExUrlPatternCacheTimeout { get { return GlobalSettingsFromDds.RegExUrlPatternCacheTimeout; } }

        /// <summary>
        /// HrefLangReplacements holds pairs such as "en:en-gb;sv:sv-se"; returns the hreflang for the
        /// language, or null when it has none.
        /// </summary>
        public static string GetHrefLangReplacement(string languageId)
        {
            // For "en:en-gb;sv:sv-se" and languageId "SV": the split gives "en:en-gb" and
            // "sv:sv-se", each is split once into key and value, "sv" matches ignoring case, and
            // "sv-se" is returned. A null setting or a language with no pair gives null, and with
            // duplicate keys the first pair wins.
            return (HrefLangReplacements ?? "")
                .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { ':', '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim().Equals(languageId, StringComparison.OrdinalIgnoreCase))
                .Select(pair => pair[1].Trim())
                .FirstOrDefault();
        }

        /// <summary>
        /// Replaces the stored record with the given one.
        /// </summary>
        public static void Save(GlobalSettingsDds settings)
        {
            // The store is created on the first save if it does not exist yet.
            var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey)
                        ?? DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey, typeof(GlobalSettingsDds));
            var old = store.LoadAll<GlobalSettingsDds>().FirstOrDefault();
            if (old != null)
            {
                // Saving under the old record's Id overwrites it instead of adding a second
                // record, so LoadAll().FirstOrDefault() keeps finding a single current record.
                store.Save(settings, old.Id);
            }
            else
            {
                store.Save(settings);
            }
            // Without this, readers would keep the values cached before the save.
            DeleteFromCache();
        }

        public static void DeleteFromCache()
        {
            _settings = null;
        }
    }
}
