using System.Linq;
using System.Text.RegularExpressions;

using EPiServer.ServiceLocation;
using EPiServer.Shell;

using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using Braverio.SeoManager.Logic.Common;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Headers;
using Microsoft.AspNetCore.Mvc;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Any one of the listed roles grants access to every action in this controller.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class SiteTreeController : BaseController
    {
        protected SiteTreeViewModel ViewModel { get; set; }
        protected ISiteTreeViewHandler ViewHandler { get; set; }

        public SiteTreeController()
        {
        }

        [HttpGet]
        public ActionResult Index()
        {
            ViewHandler = GetViewHandler(this.Request);
            ViewModel = ViewHandler.GetDefaultViewModel(SessionHandler.SelectedSite);
            // Deleting is offered only to users with the ViewDel right.
            ViewModel.DeletingIsAllowed = !NotHaveRights("ViewDel");

            ViewModel.Selected = SelectedTab.View;
            ViewModel.SelectedLanguage = SessionHandler.SelectedLanguage;
            return View(ViewModel);
        }

        [HttpPost]
        public ActionResult GetSelectedNodeInformation([FromBody]node myNode)
        {
            SiteTreeViewModel viewModel = new SiteTreeViewModel();
            var viewHandler = GetViewHandler(this.Request);
            viewModel.AreYouSure = viewHandler.TranslateKeyword("areyousure");
            viewModel.HeadingDelete = viewHandler.TranslateKeyword("headingdelete");
            viewHandler.PopulateSelectedNode(viewModel, myNode.nodeId, myNode.language);
            return Json(viewModel);
        }

        [HttpPost]
        public ActionResult LanguageChanged(string SelectedLanguage)
        {
            SessionHandler.SelectedLanguage = SelectedLanguage;
            // QueryString.ToString() includes the leading "?", or is empty, so the current query
            // is carried over unchanged.
            return Redirect(Paths.ToResource("Braverio.Seo.Manager.Package", "SiteTree") + this.Request.QueryString.ToString());
        }

        public class node
        {
            public string nodeId { get; set; }
            public virtual string language { get; set; }
        }

        [HttpPost]
        public ActionResult DeleteUrlData([FromBody] url myUrl)
        {
            // Without the ViewDel right the request is refused before anything is deleted.
            if (NotHaveRights("ViewDel")) return Forbid();
            var viewHandler = GetViewHandler(this.Request);
            // A null urlId converts to 0. Non-numeric text throws FormatException.
            viewHandler.DeleteUrlData(System.Convert.ToInt32(myUrl.urlId));

            return Json("OK");
        }

        public class url
        {
            public string urlId { get; set; }
        }

        /// <summary>
        /// The handler is picked by the provider name in the query string, or else by a "pn=" value
        /// in the referrer's query. \w+ stops at the first character that is not a letter, digit or
        /// underscore. An unknown name or any lookup failure falls back to SiteTreeViewHandler.
        /// </summary>
        public static ISiteTreeViewHandler GetViewHandler(HttpRequest request)
        {
            ISiteTreeViewHandler viewHandler = null;
            Regex regex = new Regex(@"pn\=(\w+)");
            string providerName = (string)request.Query[Constants.ProviderNameKey];

            RequestHeaders headers = request.GetTypedHeaders();
            if (string.IsNullOrWhiteSpace(providerName) && headers.Referer != null)
            {
                var match = regex.Match(headers.Referer.Query);
                if (match.Success)
                {
                    providerName = match.Groups[1].Value;
                }
            }
            if (!string.IsNullOrWhiteSpace(providerName))
            {
                try
                {
                    var tnHandlers = ServiceLocator.Current.GetAllInstances<ISiteTreeViewHandler>();
                    var tnHandler = tnHandlers.Where(p => p.Name == providerName).FirstOrDefault();

                    if (tnHandler != null)
                    {
                        viewHandler = tnHandler;
                    }
                }
                catch { }
            }
            return viewHandler ?? ServiceLocator.Current.GetInstance<SiteTreeViewHandler>();
        }
    }
}
