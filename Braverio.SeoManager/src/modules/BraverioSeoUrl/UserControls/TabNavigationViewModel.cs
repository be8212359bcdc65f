namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    /// <summary>
    /// The tabs of the admin screens: each tab's label, link title and text, whether it is the
    /// selected one (and the class fragment that marks it), and the "pn" query the links carry.
    /// </summary>
    public class TabNavigationViewModel
    {
        public string StartTitle { get; set; }
        public string StartLinkTitle { get; set; }
        public string StartText { get; set; }
        public bool StartSelected { get; set; }
        public string StartSelectedHtml { get; set; } = "";

        public string ViewTitle { get; set; }
        public string ViewLinkTitle { get; set; }
        public string ViewText { get; set; }
        public bool ViewSelected { get; set; }
        public string ViewSelectedHtml { get; set; } = "";

        public string CustomTitle { get; set; }
        public string CustomLinkTitle { get; set; }
        public string CustomText { get; set; }
        public bool CustomSelected { get; set; }
        public string CustomSelectedHtml { get; set; } = "";

        public string TempTitle { get; set; }
        public string TempLinkTitle { get; set; }
        public string TempText { get; set; }
        public bool TempSelected { get; set; }
        public string TempSelectedHtml { get; set; } = "";

        public string NotFoundTitle { get; set; }
        public string NotFoundLinkTitle { get; set; }
        public string NotFoundText { get; set; }
        public bool NotFoundSelected { get; set; }
        public string NotFoundSelectedHtml { get; set; } = "";

        public string GoneTitle { get; set; }
        public string GoneLinkTitle { get; set; }
        public string GoneText { get; set; }
        public bool GoneSelected { get; set; }
        public string GoneSelectedHtml { get; set; } = "";

        public string LicenseSettingsTitle { get; set; }
        public string LicenseSettingsLinkTitle { get; set; }
        public string LicenseSettingsText { get; set; }
        public bool LicenseSelected { get; set; }
        public string LicenseSettingsSelectedHtml { get; set; } = "";

        public string HelpTitle { get; set; }
        public string HelpLinkTitle { get; set; }

        /// <summary>
        /// "?pn=name" when the screen works on another page provider than the CMS pages, else "".
        /// </summary>
        public string PNQuery { get; set; } = "";
    }
}
