using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Braverio.SeoManager.Logic.Core.Routing;

namespace Braverio.SeoManager.Logic.Core
{
    public class SEOToolboxMiddleware
    {

        private readonly RequestDelegate _next;

        public SEOToolboxMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// This method will not attempt to check content is not found before running SEO Toolbox logic as that is
        /// injected before the Episerver 404 maker.
        /// </summary>
        public async Task InvokeAsync(HttpContext context, SeoToolboxRoute seoToolboxRoute)
        {
            // The CMS has routed the request by now; what RoutedContent recommended for the routed
            // page is acted on first, and a redirect answers without the page.
            SeoToolboxRouteHandler.HandleRequest(context);
            if (context.Response.StatusCode is StatusCodes.Status301MovedPermanently or StatusCodes.Status302Found)
                return;

            await _next(context);

            // Only responses that ended in "not found" are checked against the redirect table.
            if (context?.Response?.StatusCode != StatusCodes.Status404NotFound)
                return;

            var routeData = seoToolboxRoute.GetRouteData(context);

            if (routeData == null)
                return;

            var routeFeature = new RoutingFeature()
            {
                RouteData = routeData
            };

            // Route values and the routing feature are replaced so the re-run pipeline routes to
            // the stored target.
            context.Request.RouteValues = routeData.Values;
            context.Features.Set<IRoutingFeature>(routeFeature);

            SeoToolboxRouteHandler.HandleRequest(context);
            // HandleRequest sets SEO:OldURL only when it rewrote the request, and only then is the
            // pipeline run again.
            if (context.Items["SEO:OldURL"] != null)
            {

                try
                {
                    // The finally puts back the original path and query string even if the second
                    // pass throws, so later middleware and logging see the requested address.
                    await _next(context);
                }
                finally
                {
                    //revert path and raw url
                    context.Request.Path = context.Items["SEO:OldURL"].ToString();
                    context.Request.QueryString = (QueryString)context.Items["SEO:OldQS"];
                }
            }
        }
    }
}
