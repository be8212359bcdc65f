/*
 * User control for a row's redirect button, with its view model and view handler. A caller sets
 * Item and calls ShowData, which resolves the handler and loads the two button texts through
 * translations.
 */
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Web.UI;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class RedirectButton : UserControl
    {
        protected RedirectButtonViewModel ViewModel { get; set; }
        public IRedirectButtonViewHandler ViewHandler { get; set; }
        /// <summary>
        /// URL record of the row, assigned by the repeater's item-bound handler before ShowData
        /// runs.
        /// </summary>
        public UrlData Item { get; set; }

        public void ShowData()
        {
            ViewHandler = ServiceLocator.Current.GetInstance<IRedirectButtonViewHandler>();
            ViewModel = ViewHandler.GetDefaultViewModel();
        }
    }

    public class RedirectButtonViewModel : BaseViewModel
    {

        public string RedirectButtonDisabledText { get; set; }

        public string RedirectText { get; set; }
    }

    public class RedirectButtonViewHandler : BaseAdminPageViewHandler, IRedirectButtonViewHandler
    {
        public RedirectButtonViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // Set before the Translate calls in GetDefaultViewModel, which both use it.
            BaseTranslationPath = "/pages/goneurls/";
        }

        public RedirectButtonViewModel GetDefaultViewModel()
        {
            var model = new RedirectButtonViewModel()
            {
                RedirectButtonDisabledText = Translate("redirectbuttonDisabledText"),
                RedirectText = Translate("redirect"),
            };

            return model;
        }

    }
}
