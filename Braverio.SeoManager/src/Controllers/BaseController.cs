using System;
using System.Linq;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Mvc;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.Helper;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Base of the admin screens' controllers: the user's selections and rights, and the URL check.
    /// </summary>
    public abstract class BaseController : Controller
    {
        private SessionHandler _sessionHandler;
        private IWebControlsHelper _webControlsHelper;

        protected BaseController()
        {
        }

        protected BaseController(IWebControlsHelper webControlsHelper)
        {
            _webControlsHelper = webControlsHelper;
        }

        public SessionHandler SessionHandler
        {
            get { return _sessionHandler ??= new SessionHandler(HttpContext); }
        }

        public IWebControlsHelper WebControlsHelper
        {
            get { return _webControlsHelper ??= ServiceLocator.Current.GetInstance<IWebControlsHelper>(); }
        }

        /// <summary>
        /// True unless the signed-in user, or one of the user's roles, has been given the right to the page.
        /// With no right stored for the page, the roles that the admin screens admit have it.
        /// </summary>
        public bool NotHaveRights(string pageName)
        {
            try
            {
                if (User?.Identity == null || !User.Identity.IsAuthenticated) return true;
                var accessRights = AccessRightsHandler.GetAccessRightsForPage(pageName);
                if (accessRights.Count == 0) return !new[] { "Administrators", "WebAdmins", "SEOGroup" }.Any(User.IsInRole);
                foreach (var accessRight in accessRights)
                {
                    if (accessRight.UserType == UserType.GROUP)
                    {
                        if (User.IsInRole(accessRight.UserOrGroupName)) return false;
                    }
                    else if (User.Identity.Name.Equals(accessRight.UserOrGroupName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// A field of the CSV downloads, quoted with inner quotes doubled when it holds a comma, a quote or a line break.
        /// </summary>
        protected static string CsvField(string value)
        {
            return value != null && value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        public bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false)
        {
            return WebControlsHelper.UrlExist(url, siteId, language, ignoreExpired);
        }
    }
}
