using System.Collections.Generic;
using System.Collections.Specialized;
using EPiServer.Framework.Localization;
using EPiServer.Logging;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage
{
    /// <summary>
    /// Base of the admin screens' view handlers: the services they share, and the screen's texts
    /// from the language file under BaseTranslationPath.
    /// </summary>
    public abstract class BaseAdminPageViewHandler
    {
        /// <summary>
        /// Passed to Translate for the texts all screens share, under /pages/global/.
        /// </summary>
        protected const bool Global = true;

        protected readonly ILogger _log;
        protected readonly ISiteProvider _SiteProvider;
        protected readonly IContentService _contentService;

        /// <summary>
        /// The logger is named after the concrete handler, because GetType returns the derived
        /// type.
        /// </summary>
        protected BaseAdminPageViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService)
        {
            AdminManager = adminManager;
            UrlProvider = urlProvider;
            UrlFormatter = urlFormatter;
            _SiteProvider = siteProvider;
            _contentService = contentService;
            _log = LogManager.GetLogger(GetType());
        }

        public IAdminManager AdminManager { get; }
        public IUrlProvider UrlProvider { get; }
        public IUrlFormatter UrlFormatter { get; }
        public string BaseTranslationPath { get; set; }

        /// <summary>
        /// The key is appended straight to BaseTranslationPath, so the path must end with a slash:
        /// "/pages/googleload/" + "heading".
        /// </summary>
        public string Translate(string key)
        {
            return TranslateFromRoot(BaseTranslationPath + key);
        }

        /// <summary>
        /// The parameter hides the Global constant. True reads /pages/global/key, and false uses
        /// the screen's own path.
        /// </summary>
        public string Translate(string key, bool Global)
        {
            return Global ? TranslateFromRoot("/pages/global/" + key) : Translate(key);
        }

        public string TranslateFromRoot(string absolutePath)
        {
            return LocalizationService.Current.GetString(absolutePath);
        }

        public List<Language> GetSiteLanguages(string siteId)
        {
            return _SiteProvider.GetSiteLanguages(siteId);
        }

        /// <summary>
        /// The enabled languages' display names by language id.
        /// </summary>
        public NameValueCollection GetLanguageTranslations()
        {
            var translations = new NameValueCollection();
            foreach (var language in _SiteProvider.GetSiteLanguages(_SiteProvider.GetCurrentSiteId()))
            {
                // The indexer replaces an existing value, so for a duplicate language id the last
                // name wins instead of a second value being added.
                translations[language.LanguageId] = language.Name;
            }
            return translations;
        }
    }
}
