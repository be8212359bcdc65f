using System.Collections.Generic;
using System.Linq;
using EPiServer.Data.Dynamic;
using static Braverio.SeoManager.Logic.Common.Constants;

namespace Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter
{
    /// <summary>
    /// The URL rewriter settings, read once from their store and kept until DeleteFromCache.
    /// </summary>
    public static class UrlRewriterSettings
    {
        private static UrlRewriterSettingsDds _settings;

        private static UrlRewriterSettingsDds Settings
        {
            get
            {
                // A local copy, so that a DeleteFromCache running at the same time cannot turn the
                // result into null.
                var settings = _settings;
                if (settings == null)
                {
                    var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey);
                    // When the store is missing or empty, the settings are null.
                    settings = store?.LoadAll<UrlRewriterSettingsDds>().FirstOrDefault();
                    // Nothing is kept until the store holds the settings, so the first read after seeding finds them.
                    _settings = settings;
                    // The defaults are not cached, so each read queries the store again until
                    // settings exist.
                    settings = settings ?? new UrlRewriterSettingsDds();
                }
                return settings;
            }
        }

        /// <summary>
        /// Unset values read as empty, never null.
        /// </summary>
        public static List<string> IgnoreUrl { get { return Settings.IgnoreUrl ?? new List<string>(); } }
        public static Dictionary<string, string> IgnorePattern { get { return Settings.IgnorePattern ?? new Dictionary<string, string>(); } }
        public static string InvalidCharsRegexPattern { get { return Settings.InvalidCharsRegexPattern ?? ""; } }
        public static string InvalidCharsToRemoveRegexPattern { get { return Settings.InvalidCharsToRemoveRegexPattern ?? ""; } }
        public static string ReplacementChar { get { return Settings.ReplacementChar ?? ""; } }

        public static void DeleteFromCache()
        {
            // The next read loads the settings from the store again.
            _settings = null;
        }
    }
}
