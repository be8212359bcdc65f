/*
 * Returns HTML list fragments for a lazily loaded jsTree picker, showing either CMS pages or asset
 * content. A named ITreeNodesHandler chosen by the pn query value gets the first chance to answer.
 * Otherwise the pId and lang query values choose between the page tree and the asset tree. Each
 * node carries its id, a master URL in its title, a disabled flag when it cannot be picked, and
 * the jstree-closed class when it has children, so that jsTree calls this handler again for that
 * node.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Braverio.SeoManager.Logic.Core;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public class NodesH: IHttpHandler
    {
        private readonly IContentRepository _contentRepository;
        private readonly IContentService _contentService;


        public NodesH(IContentRepository contentRepository, IContentService contentService)
        {
            _contentRepository = contentRepository;
            _contentService = contentService;
        }

        public NodesH()
        {
            _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            _contentService = ServiceLocator.Current.GetInstance<IContentService>();

        }

        public void ProcessRequest(HttpContext context)
        {
            // Cacheability is public, but the expiry is DateTime.MinValue, which is already past,
            // so any cached copy is stale at once.
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            context.Response.Cache.SetExpires(DateTime.MinValue);
            if (!string.IsNullOrWhiteSpace(context.Request.QueryString["pn"]))
            {
                try
                {
                    // Resolves a named registration. A null result or any exception falls through
                    // to the built-in trees below.
                    var treeHandler = ServiceLocator.Current.GetInstance<ITreeNodesHandler>(context.Request.QueryString["pn"]);
                    if (treeHandler != null)
                    {
                        context.Response.Write(treeHandler.GetResponse(context.Request.QueryString["pId"], context.Request.QueryString["lang"]));
                        return;
                    }
                }
                catch { }
            }

            var sb = new StringBuilder();
            int folderID;
            // An empty pId, or the # id that jsTree sends for the top level, means the root page.
            // Any other value that fails to parse leaves folderID at 0.
            if (string.IsNullOrWhiteSpace(context.Request.QueryString["pId"]) || context.Request.QueryString["pId"] == "#")
            {
                folderID = PageReference.RootPage.ID;
            }
            else
            {
                int.TryParse(context.Request.QueryString["pId"], out folderID);
            }
            var lang = context.Request.QueryString["lang"];
            // The page tree needs a positive id and a non-empty language. Only an empty lang
            // reaches the asset tree, and a null lang writes an empty response.
            if (folderID > 0 && !string.IsNullOrEmpty(lang))
            {
                var loaderOptions = new LoaderOptions();
                // Pages missing in the requested language fall back to their master language.
                loaderOptions.Add(LanguageLoaderOption.FallbackWithMaster(CultureInfo.GetCultureInfo(lang)));
                var pages = _contentRepository.GetChildren<PageData>(new PageReference(folderID), loaderOptions);
                sb.Append("<ul>");
                if (folderID == ContentReference.RootPage.ID)
                {
                    // At the root, the children are wrapped in an open, disabled Root node so the
                    // top level itself cannot be selected.
                    sb.Append("<li class='jstree-open' data-jstree='{\"disabled\":true}'>Root<ul>");
                }

                foreach (var page in pages)
                {
                    // The waste basket is left out of the page tree.
                    if (page.ContentLink.ID != ContentReference.WasteBasket.ID)
                    {
                        sb.Append("<li title='");
                        sb.Append(_contentService.GetMasterUrl(page.ContentLink, lang));
                        sb.Append("' id=");
                        sb.Append(page.PageLink.ID);

                        // Pages without a template are listed but cannot be selected.
                        if (!page.HasTemplate())
                        {
                            sb.Append(" data-jstree='{\"disabled\":true}'");
                        }

                        // Each node costs one extra GetChildren call to decide whether it is drawn
                        // as expandable.
                        sb.Append(_contentRepository.GetChildren<PageData>(page.ContentLink, loaderOptions).Count() > 0 ? " class='jstree-closed'>" : ">");
                        // The page name is HTML-encoded before it is placed inside the li element.
                        sb.Append(HttpUtility.HtmlEncode(page.Name));
                        sb.Append("</li>");
                    }
                }
                if (folderID == ContentReference.RootPage.ID)
                {
                    sb.Append("</ul></li>");
                } //workaround for Root problem
                sb.Append("</ul>");
            }
            else if (lang == "")
            {
                //Content Assets
                if (folderID == ContentReference.RootPage.ID) //sets to site assets root when root is requested
                {
                    // A request for the root page id is moved to the site assets root, so the
                    // first asset level shows the site's own assets.
                    folderID = SiteDefinition.Current.SiteAssetsRoot.ID;
                }

                var cons = _contentRepository.GetChildren<IContent>(new ContentReference(folderID));

                sb.Append("<ul>");
                if (folderID == SiteDefinition.Current.SiteAssetsRoot.ID)
                {
                    // The site asset children are wrapped in an open, disabled Site Assets node.
                    sb.Append("<li class='jstree-open' data-jstree='{\"disabled\":true}'>Site Assets<ul>");
                } //Workaround for Site Assets problem
                foreach (var con in cons)
                {

                    sb.Append("<li title='");
                    sb.Append(_contentService.GetContentMasterUrl(con.ContentLink, ""));
                    sb.Append("' id=");
                    sb.Append(con.ContentLink.ID);
                    // Only media items can be selected; every other content item is marked
                    // disabled.
                    if (!(con is MediaData))
                    {
                        sb.Append(" data-jstree='{\"disabled\":true}'");
                    }

                    sb.Append(_contentRepository.GetChildren<IContent>(con.ContentLink).Count() > 0 ? " class='jstree-closed'>" : ">");
                    sb.Append(HttpUtility.HtmlEncode(con.Name));
                    sb.Append("</li>");
                }

                if (folderID == SiteDefinition.Current.SiteAssetsRoot.ID)
                {
                    sb.Append("</ul></li>");
                } //Workaround for Site Assets problem
                sb.Append("</ul>");

                // At the site assets level, a second list for the content assets root is appended,
                // so one response holds both top-level asset trees.
                if (folderID == SiteDefinition.Current.SiteAssetsRoot.ID)
                {
                    folderID = SiteDefinition.Current.ContentAssetsRoot.ID;//Content Assets Folder
                    cons = _contentRepository.GetChildren<IContent>(new ContentReference(folderID));

                    sb.Append("<ul><li class='jstree-open' data-jstree='{\"disabled\":true}'>Content Assets<ul>");

                    foreach (var con in cons)
                    {
                        sb.Append("<li title='");
                        sb.Append(_contentService.GetContentMasterUrl(con.ContentLink, ""));
                        sb.Append("' id=");
                        sb.Append(con.ContentLink.ID);
                        if (!(con is MediaData))
                        {
                            sb.Append(" data-jstree='{\"disabled\":true}'");
                        }

                        sb.Append(_contentRepository.GetChildren<IContent>(con.ContentLink).Count() > 0 ? " class='jstree-closed'>" : ">");
                        sb.Append(HttpUtility.HtmlEncode(con.Name));
                        sb.Append("</li>");
                    }

                    sb.Append("</ul></li></ul>");

                }
            }
            context.Response.Write(sb.ToString());
        }

        public bool IsReusable
        {
            // Returning false makes ASP.NET create a new handler instance for each request.
            get { return false; }
        }
    }
}
