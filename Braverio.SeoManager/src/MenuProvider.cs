/*
 * Adds one "SEO Toolbox" entry to the CMS shell menu, shown only to users in the SEOGroup or
 * CmsAdmins roles. MyUrlMenuItem overrides selection, so the entry is highlighted on any request
 * whose path contains "/Braverio.Seo", not only on its own URL.
 */
using System;
using System.Collections.Generic;
using EPiServer.Security;
using EPiServer.Shell;
using EPiServer.Shell.Navigation;
using Microsoft.AspNetCore.Http;

namespace Braverio.SeoManager
{
    [MenuProvider]
    public class MenuProvider : IMenuProvider
    {
        readonly IPrincipalAccessor _principalAccessor;

        public MenuProvider(IPrincipalAccessor principalAccessor)
        {
            _principalAccessor = principalAccessor;
        }

        public IEnumerable<MenuItem> GetMenuItems()
        {
            List<MenuItem> menuItems = new List<MenuItem>();

            // Evaluated each time the item's availability is asked, so the lambda below reports the
            // roles of the requesting user, not of the user the menu was built for.
            Func<HttpContext, bool> menuVisible = e => _principalAccessor.Principal.IsInRole("SEOGroup") || _principalAccessor.Principal.IsInRole("CmsAdmins");
            // The second argument is the item's place in the menu tree, under the admin
            // scheduled-jobs branch; the link goes to the module's Start resource, and SortIndex
            // orders it among its siblings.
            MyUrlMenuItem menuItem = new MyUrlMenuItem("SEO Toolbox", "/global/cms/admin/scheduledjobs/seotoolbox", Paths.ToResource(GetType(), "Start")) { SortIndex = 100099, IsAvailable = menuVisible };
            menuItems.Add(menuItem);

            return menuItems;
        }
    }

    public class MyUrlMenuItem : UrlMenuItem
    {
        public MyUrlMenuItem(string text, string path, string url) : base(text, path, url) { }

        public override bool IsSelected(HttpContext requestContext)
        {
            if (!String.IsNullOrEmpty(Url))
            {
                string currentUrl = requestContext.Request?.Path.Value;
                // The match ignores case and may sit anywhere in the path, so a path such as
                // "/modules/braverio.seomanager/start" selects the item.
                return currentUrl.Contains("/Braverio.Seo", StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                return false;
            }
        }
    }
}
