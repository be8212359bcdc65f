using System.Linq;
using System.Threading.Tasks;
using EPiServer.Security;
using EPiServer.Shell.Web.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Any one of the listed roles grants access to every action in this controller.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class MembershipBrowserController : BaseController
    {
        readonly SecurityEntityProvider _securityEntityProvider;

        public MembershipBrowserController(SecurityEntityProvider securityEntityProvider)
        {
            _securityEntityProvider = securityEntityProvider;
        }

        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// A request without searchText binds to the empty default.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> GetAllRoles
            (string searchText = "")
        {
            return
            new JsonDataResult(
              (await SearchRolesByName(searchText)));
        }

        [HttpGet]
        public async Task<ActionResult> GetAllUsers
            (string searchText = "")
        {
            return
            new JsonDataResult(
              (await SearchUsersByNameAndEmailAsync(searchText)));
        }

        /// <summary>
        /// Collects users matched by name or by e-mail. Union drops duplicates, so a user found
        /// both ways is listed once, with name matches first.
        /// </summary>
        private async Task<System.Collections.Generic.IEnumerable<string>>
            SearchUsersByNameAndEmailAsync(string name)
        {
            var usersByName =
              (await _securityEntityProvider.SearchUsersByNameAsync(name))
                              .Select(u => u.Name);

            var usersByEmail =
              (await _securityEntityProvider.SearchUsersByEmailAsync(name))
                              .Select(u => u.Name);

            var users =
              usersByName.Union(usersByEmail);

            return users;
        }

        private async Task<System.Collections.Generic.IEnumerable<string>>
            SearchRolesByName(string name)
        {
            // Null search text becomes empty. Other text is lowercased with the current culture
            // before the role search.
            string lowerQuery = name == null ?
                    string.Empty :
                    name.ToLower();

            var roles =
              (await _securityEntityProvider.SearchRolesAsync(lowerQuery))
                    .Select(r => r.Name);

            return roles;
        }
    }
}
