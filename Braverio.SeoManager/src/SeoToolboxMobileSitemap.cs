/*
 * Builds the mobile sitemap for CMS pages only, with an optional per-host cache in IMemoryCache.
 * The configuration value stored under the cache key name sets the lifetime in minutes. When it
 * parses to a positive number, a cached XML string for the request's host is returned before any
 * provider is resolved, and a newly built one is stored afterwards; otherwise every call rebuilds.
 * Filtering, https handling and URL prefixing use the same configuration keys and request checks
 * as the other sitemap builders.
 */
using System;
using System.Linq;
using System.Text;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using EPiServer;
using Microsoft.AspNetCore.Http;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Microsoft.Extensions.Configuration;
using System.Net;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.AspNetCore.Http.Extensions;

namespace Braverio.SeoManager
{
    public class SeoToolboxMobileSitemap
    {
        /// <summary>
        /// Serves both as the configuration key holding the cache minutes and as the prefix of each
        /// per-host cache key.
        /// </summary>
        private static string CacheKey = "SEOCaSiMaMob";

        public static string GetSitemap()
        {
            var configuration = ServiceLocator.Current.GetInstance<IConfiguration>();

            // Get the instance of HttpContext.Current
            var httpContextAccessor = ServiceLocator.Current.GetInstance<IHttpContextAccessor>();

            if(httpContextAccessor == null)
            {
                return "HttpContext is not available<br/>";
            }

            var request = httpContextAccessor.HttpContext.Request;

            // Host without the port, so the same host name on different ports shares one cache
            // entry, while different host names get separate sitemaps since their URLs are
            // prefixed differently.
            var domainKey = request.Host.Host;

            var cacheKey = CacheKey + domainKey;

            int cacheMinutes = 0;

            // A missing, non-numeric, zero or negative value turns caching off: cacheMinutes ends
            // at zero or below, so nothing is read here or stored later.
            if (int.TryParse(configuration[CacheKey], out cacheMinutes) && cacheMinutes > 0)
            {
                var memoryCache = ServiceLocator.Current.GetInstance<IMemoryCache>();

                // A hit returns the stored string unchanged, including the https decision of the
                // request that built it, so page or configuration changes appear only after the
                // entry expires.
                if (memoryCache.TryGetValue(cacheKey, out string cachedValue))
                {
                    return cachedValue;
                }
            }

            

            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();

            if (urlProvider == null)
            {
                return "URL provider is not available<br/>";
            } 

            var siteProvider = ServiceLocator.Current.GetInstance<ISiteProvider>();

            if (siteProvider == null)
            {
                return "Site provider is not available<br/>";
            }

            var siteId = siteProvider.GetCurrentSiteId();
            var onlyVisibleInMenu = configuration["SEOSitemapOnlyVisibleInMenu"] == "true" || configuration["SEOSitemapOnlyVisibleInMenu"] == "1";
            var onlyThisLanguages = String.IsNullOrWhiteSpace(configuration["OnlyThisLanguagesInSitemap"]) ? null : (configuration["OnlyThisLanguagesInSitemap"]).Split(',').ToList();
            // Only CMS pages are listed; no catalogue provider is asked here.
            var urlDatas = urlProvider.GetMobileSitemap(siteId, onlyVisibleInMenu, onlyThisLanguages);

            // https is chosen when the key is "1", the scheme is https, any "https" query
            // parameter is present, or a proxy header reports "https" or "on".
            var useHttps = configuration["UseHttpsInSitemap"] == "1" || request.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || (string)request.Query["https"] != null || String.Equals(request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

            var domainUrl = string.Format("{0}://{1}", request.Scheme, request.Host);

            if (domainUrl != null && domainUrl.EndsWith("/"))
            {
                domainUrl = domainUrl.Substring(0, domainUrl.Length - 1);
            }

            if (useHttps)
            {
                domainUrl = domainUrl.Replace("http:/", "https:/");
            }

            var sitemapXml = new StringBuilder();
            sitemapXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
            + "<urlset xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" "
            + "xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/TR/xhtml11/xhtml11_schema.html http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd\" "
            + "xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/TR/xhtml11/xhtml11_schema.html\" xmlns:mobile=\"http://www.google.com/schemas/sitemap-mobile/1.0\">");
            foreach (var url in urlDatas)
            {
                sitemapXml.Append("<url>");

                // Absolute http URLs follow the https switch, absolute https URLs pass through,
                // and any other URL is treated as relative and prefixed with domainUrl.
                if (url.RequestUrl.StartsWith("http:/"))
                {
                    if (useHttps)
                    {
                        sitemapXml.Append(string.Format("<loc>{0}</loc>", WebUtility.HtmlEncode(url.RequestUrl.Replace("http:/", "https:/"))));
                    }
                    else
                    {
                        sitemapXml.Append(string.Format("<loc>{0}</loc>", WebUtility.HtmlEncode(url.RequestUrl)));
                    }
                }
                else if (url.RequestUrl.StartsWith("https:/"))
                {
                    sitemapXml.Append(string.Format("<loc>{0}</loc>", WebUtility.HtmlEncode(url.RequestUrl)));
                }
                else
                {
                    sitemapXml.Append(string.Format("<loc>{0}{1}</loc>", domainUrl, WebUtility.HtmlEncode(url.RequestUrl)));
                }
                sitemapXml.Append("<mobile:mobile/>");
                sitemapXml.Append("</url>");
            }

            sitemapXml.Append("</urlset>");

            var result = sitemapXml.ToString();

            // The count is applied as minutes in the expiration below; 5 keeps the XML for five
            // minutes.
            if (cacheMinutes > 0)
            {
                var memoryCache = ServiceLocator.Current.GetInstance<IMemoryCache>();

                // With an absolute expiration the entry is dropped a fixed time after it is
                // stored, however often it is read in between.
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(cacheMinutes));

                // Save data in cache.
                memoryCache.Set(cacheKey, result, cacheEntryOptions);

                return result;
            }
            else
            {
                return result;
            }

        }

    }
}
