using System.Linq;
using EPiServer.Data.Dynamic;
using EPiServer.Web;
using Microsoft.AspNetCore.Http;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// What the admin screens work on: the current site, and the language the user last selected,
    /// kept per user in the SeoManagerSession store.
    /// </summary>
    public class SessionHandler
    {
        private readonly HttpContext _context;

        public SessionHandler(HttpContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The name of the current site, which the stored URLs carry as their SiteId.
        /// </summary>
        public string SelectedSite
        {
            get { return SiteDefinition.Current?.Name; }
        }

        public string SelectedLanguage
        {
            get { return Session(false)?.SelectedLanguage; }
            set
            {
                var session = Session(true);
                session.SelectedLanguage = value;
                typeof(SeoManagerSession).GetOrCreateStore().Save(session);
            }
        }

        private SeoManagerSession Session(bool create)
        {
            string userName = _context?.User?.Identity?.Name ?? "";
            var session = typeof(SeoManagerSession).GetOrCreateStore().Find<SeoManagerSession>("UserName", userName).FirstOrDefault();
            return session ?? (create ? new SeoManagerSession { UserName = userName } : null);
        }
    }
}
