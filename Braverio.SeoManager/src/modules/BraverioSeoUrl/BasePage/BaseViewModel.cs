using System.Collections.Specialized;
using EPiServer.Shell;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage
{
    /// <summary>
    /// What every admin screen's model has: the module's resource root, the selected tab, the
    /// language names and the labels the list screens share.
    /// </summary>
    public class BaseViewModel
    {
        public string ModulesPath { get; set; } = Paths.ToResource("Braverio.Seo.Manager.Package", "");
        public SelectedTab Selected { get; set; }
        public NameValueCollection LanguageTranslations { get; set; } = new NameValueCollection();
        public string CheckAll { get; set; }
        public string UnCheckAll { get; set; }
        public string DeleteAllCustom { get; set; }
        public string DeleteAllCustomLang { get; set; }
        public string DeleteChecked { get; set; }
        public string LangFilter { get; set; }
        public string TypeFilter { get; set; }
        public string TextFilter { get; set; }
    }
}
