// Stand-in for the CMS content routing endpoint (filled by the content part of the stand-in).
using Microsoft.AspNetCore.Routing;

namespace EPiServer.Web.Routing
{
    public static class ContentEndpoints
    {
        public static void Map(IEndpointRouteBuilder endpoints) { }
    }
}
