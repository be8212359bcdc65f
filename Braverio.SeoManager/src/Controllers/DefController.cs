/*
 * Shows the module's landing page to users in the listed roles, rendering its view with a new,
 * empty DefViewModel on GET.
 */
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Braverio.SeoManager.modules.BraverioSeoUrl;

namespace Braverio.SeoManager.Controllers
{
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class DefController : BaseController
    {
        public DefController()
            : base()
        {  }

        [HttpGet]
        public ActionResult Index()
        {
            return View(new DefViewModel());
        }
    }
}
