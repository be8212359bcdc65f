using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// The landing screen: turn the add-on on or off, see how many URLs are stored, delete them all.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class StartController : BaseController
    {
        private readonly IAdminDefaultViewHandler _viewHandler;

        public StartController(IAdminDefaultViewHandler viewHandler, IWebControlsHelper webControlsHelper)
            : base(webControlsHelper)
        {
            _viewHandler = viewHandler;
        }

        [HttpGet]
        public ActionResult Index()
        {
            return View(GetViewModel());
        }

        [HttpPost]
        public ActionResult ActivateSeoManager()
        {
            _viewHandler.ActivateSeoManager();
            // The model is read after the toggle, so the screen shows the new state.
            return View(GetViewModel());
        }

        [HttpPost]
        public ActionResult DeleteSiteUrls()
        {
            bool deleted = _viewHandler.DeleteSiteTreeUrls();
            var viewModel = GetViewModel();
            // The model is built after the delete, so the count shown is the number left.
            viewModel.UserMessage = deleted ? viewModel.ResultDeletedText : viewModel.ErrDeletedText;
            return View(viewModel);
        }

        private AdminDefaultViewModel GetViewModel()
        {
            var viewModel = _viewHandler.GetDefaultViewModel();
            // The translated text is a format string whose {0} takes the URL count; for example
            // "{0} URLs" with 120 stored gives "120 URLs".
            viewModel.NumberOfAllURLs = string.Format(viewModel.NumberOfAllURLs, _viewHandler.GetAllUrlsCount());
            return viewModel;
        }
    }
}
