/*
 * Registers SEOToolboxMiddleware in the ASP.NET Core request pipeline and returns the same builder
 * so calls can be chained.
 */
using Microsoft.AspNetCore.Builder;
using Braverio.SeoManager.Logic.Core;

namespace Braverio.SeoManager.Logic.Initialization
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder UseSEOToolbox(this IApplicationBuilder app)
        {
            app.UseMiddleware<SEOToolboxMiddleware>();
            return app;
        }
    }
}
