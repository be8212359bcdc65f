using System.Collections.Generic;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// The URL tab of a content item: its URLs per language, its added simple addresses and its
    /// previous URLs, with the texts and the panel flags of the screen.
    /// </summary>
    public class UrlTabViewModel : BaseViewModel
    {
        public bool UnsupportedContentType { get; set; }
        public string UnsupportedContentTypeMessage { get; set; }
        public string Headline { get; set; }
        public string LanguageText { get; set; }
        public string MasterUrlText { get; set; }
        public string SitemapIncludeText { get; set; }
        public string CanonicalUrlText { get; set; }
        public string CanonicalAddressText { get; set; }
        public string PreviousUrlText { get; set; }
        public string RedirectToText { get; set; }
        public string StatusText { get; set; }
        public string NoPreviousUrlText { get; set; }
        public List<UrlData> CanonicalUrls { get; set; } = new List<UrlData>();
        public List<UrlData> MasterUrls { get; set; } = new List<UrlData>();
        public List<UrlData> PreviousUrls { get; set; } = new List<UrlData>();
        public string NodeId { get; set; }
        public List<Language> Languages { get; set; } = new List<Language>();
        public string SaveText { get; set; }
        public string ModalDesc { get; set; }
        public string ModalHeadline { get; set; }
        public string AddUrlText { get; set; }
        public string UrlAlreadyExistsErrorMessage { get; set; }
        public string DeleteText { get; set; }
        public string SiteTreeNotGeneratedErrorMessage { get; set; }
        public string PatternLinkWarning { get; set; }
        public string UrlPatternValidationError { get; set; }
        public string RequiredFieldError { get; set; }
        public bool DisableCanonicalUrl { get; set; }
        public string AreYouSure { get; set; }

        public bool phUnsupportedContentTypeIsVisible { get; set; }
        public bool phUrlInfoForPageIsVisible { get; set; }
        public List<UrlData> rptCanonicalUrls { get; set; } = new List<UrlData>();
        public bool pnlLicenseVisible { get; set; }
        public string errorMessage { get; set; }
        public bool btnAddCanonicalUrlEnabled { get; set; }
        public bool btnSaveUrlEnabled { get; set; } = true;
        public bool LicenseOK { get; set; } = true;
        public bool pnlUrlsNotGeneratedVisible { get; set; }
        public string Popupscript { get; set; }

        /// <summary>Posted by the add form: the new address and its language.</summary>
        public string txtRequestUrl { get; set; }
        public string SelectedLanguage { get; set; }

        /// <summary>Posted by a remove button: the id of the URL to turn into a previous URL.</summary>
        public string CommandArgument { get; set; }
    }
}
