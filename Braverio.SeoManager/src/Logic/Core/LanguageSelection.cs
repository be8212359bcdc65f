using Microsoft.AspNetCore.Http;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Resolves the site language for the current request by looking up the request host in the
    /// host-to-language mappings.
    /// </summary>
    public class LanguageSelection
    {
        internal static Injected<HostLanguageResolver> HostLanguageResolver { get; set; }
        internal static Injected<IHttpContextAccessor> MyHttpContextAccessor { get; set; }

        /// <summary>
        /// Gets the language from host.
        /// </summary>
        /// <returns></returns>
        public static string GetLanguageFromHost()
        {
            // Under HTTP/2, the header field name is ":authority", not "Host" so we need to fall back to
            // Request.Host.Host to lookup header
            // More info: https://datatracker.ietf.org/doc/html/rfc7540#section-8.1.2.3
            var request = MyHttpContextAccessor.Service.HttpContext;
            if (request == null)
            {
                // No HTTP context, for example outside a request, so no host and no language.
                return null;
            }
            string hostName = request.Request.Headers["host"];
            // When no "host" header is present, falls back to the parsed request host.
            hostName ??= request.Request.Host.Host;
            return string.IsNullOrEmpty(hostName) ? null : HostLanguageResolver.Service.HostLanguageMappings[hostName];
        }

        public static string GetDefaultHostLanguage()
        {
            // The "*" key holds the language used when no host-specific mapping applies.
            return HostLanguageResolver.Service.HostLanguageMappings["*"];
        }
    }
}
