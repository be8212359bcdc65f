using System;
using System.Linq;
using System.Net;
using System.Text;

using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Security;
using EPiServer.Web;

using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using System.Globalization;

#nullable disable

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Renders one level of a jstree as nested ul/li HTML. A non-empty lang lists pages and an
    /// empty lang lists media assets.
    /// </summary>
    public class NodesHController : Controller
    {
        private readonly IContentRepository _contentRepository;
        private readonly IContentService _contentService;

        public NodesHController(
            IContentRepository contentRepository,
            IContentService contentService)
        {
            _contentRepository = contentRepository;
            _contentService = contentService;
        }

        /// <summary>
        /// Any cache may keep the response, but for one second only.
        /// </summary>
        [ResponseCache(Location = ResponseCacheLocation.Any, Duration = 1)]
        public IActionResult Index()
        {
            // When a provider name is given, a matching ITreeNodesHandler chosen by Name renders
            // the response instead. Any exception in the lookup or the handler is swallowed and
            // the built-in tree is used.
            if (Request.Query[Constants.ProviderNameKey].Count > 0)
            {
                try
                {
                    var tnHandlers = ServiceLocator.Current.GetAllInstances<ITreeNodesHandler>();
                    var tnHandler = tnHandlers.Where(p => p.Name == Request.Query[Constants.ProviderNameKey]).FirstOrDefault();

                    if(tnHandler != null)
                    {
                        return Content(tnHandler.GetResponse(Request.Query["pId"], Request.Query["lang"]));
                    }
                }
                catch { }
            }

            var response = new StringBuilder();

            int pageId;

            // An absent pId, or "#", starts at the root page.
            if (Request.Query["pId"].Count == 0 || Request.Query["pId"] == "#")
            {
                pageId = ContentReference.RootPage.ID;
            }
            else
            {
                // An unparseable pId leaves pageId at 0, which skips the page branch.
                Int32.TryParse(Request.Query["pId"], out pageId);
            }

            // An absent lang gives null, so neither branch runs and the body is empty. "lang="
            // with no value selects the asset tree.
            string culture = Request.Query["lang"];

            if (pageId > 0 && !string.IsNullOrEmpty(culture))
            {
                // loader option that falls back to the master language when no specific language exists
                var options =
                  new LoaderOptions
                  {
                      LanguageLoaderOption.FallbackWithMaster(
                          CultureInfo.GetCultureInfo(culture)
                      )
                  };

                // get all children for parent, taking custom loader options as second argument
                var children = _contentRepository.GetChildren<PageData>(new PageReference(pageId), options);

                response.Append("<ul>");

                // At the root, children sit under an open, disabled "Root" node that cannot be
                // selected.
                if (pageId == ContentReference.RootPage.ID)
                {
                    response.Append("<li class='jstree-open' data-jstree='{\"disabled\":true}'>Root<ul>");
                }

                foreach (var child in children)
                {
                    // Pages in the wastebasket are left out of the tree.
                    if (child.ContentLink.ID == ContentReference.WasteBasket.ID)
                    {
                        continue;
                    }

                    response.Append("<li title='");
                    response.Append(_contentService.GetMasterUrl(child.ContentLink, culture));
                    response.Append("' id=");
                    response.Append(child.PageLink.ID);

                    // Pages without a template are listed but cannot be selected.
                    if (!child.HasTemplate())
                    {
                        response.Append(" data-jstree='{\"disabled\":true}'");
                    }

                    // Each child's children are loaded only to decide whether it is marked
                    // jstree-closed (expandable). This costs one extra query per child.
                    response.Append(_contentRepository.GetChildren<PageData>(child.ContentLink, options)
                      .Count() > 0 ? " class='jstree-closed'>" : ">");

                    response.Append(WebUtility.HtmlEncode(child.Name));
                    response.Append("</li>");
                }

                if (pageId == ContentReference.RootPage.ID)
                {
                    response.Append("</ul></li>");
                }
                response.Append("</ul>");
            }
            else if (culture == "")
            {
                // In asset mode, a request for the root page is moved to the site assets root.
                if(pageId == ContentReference.RootPage.ID)
                {
                    pageId = SiteDefinition.Current.SiteAssetsRoot.ID;
                }
                var children = _contentRepository.GetChildren<IContent>(new ContentReference(pageId));
                response.Append("<ul>");
                if (pageId == SiteDefinition.Current.SiteAssetsRoot.ID)
                {
                    response.Append("<li class='jstree-open' data-jstree='{\"disabled\":true}'>Site Assets<ul>");
                }

                foreach (var child in children)
                {
                    response.Append("<li title='");
                    response.Append(_contentService.GetContentMasterUrl(child.ContentLink, ""));
                    response.Append("' id=");
                    response.Append(child.ContentLink.ID);
                    // Only media items are selectable. Folders and other content are disabled.
                    if (!(child is MediaData))
                    {
                        response.Append(" data-jstree='{\"disabled\":true}'");
                    }

                    response.Append(_contentRepository.GetChildren<IContent>(child.ContentLink)
                      .Count() > 0 ? " class='jstree-closed'>" : ">");

                    response.Append(WebUtility.HtmlEncode(child.Name));
                    response.Append("</li>");
                }

                if (pageId == SiteDefinition.Current.SiteAssetsRoot.ID)
                {
                    response.Append("</ul></li>");
                }
                response.Append("</ul>");

                // At the top level only, the content assets root follows the site assets as a
                // second open, disabled group, built the same way.
                if (pageId == SiteDefinition.Current.SiteAssetsRoot.ID)
                {
                    pageId = SiteDefinition.Current.ContentAssetsRoot.ID;
                    children = _contentRepository.GetChildren<IContent>(new ContentReference(pageId));
                    response.Append("<ul><li class='jstree-open' data-jstree='{\"disabled\":true}'>Content Assets<ul>");

                    foreach (var child in children)
                    {
                        response.Append("<li title='");
                        response.Append(_contentService.GetContentMasterUrl(child.ContentLink, ""));
                        response.Append("' id=");
                        response.Append(child.ContentLink.ID);
                        if (!(child is MediaData))
                        {
                            response.Append(" data-jstree='{\"disabled\":true}'");
                        }

                        response.Append(_contentRepository.GetChildren<IContent>(child.ContentLink)
                          .Count() > 0 ? " class='jstree-closed'>" : ">");

                        response.Append(WebUtility.HtmlEncode(child.Name));
                        response.Append("</li>");
                    }
                    response.Append("</ul></li></ul>");
                }
            }
            return Content(response.ToString());
        }
    }
}
