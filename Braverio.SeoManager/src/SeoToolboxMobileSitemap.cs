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
    /// <summary>
    /// Builds the mobile sitemap for site pages only and can cache the XML per host.
    /// </summary>
    public class SeoToolboxMobileSitemap
    {
        /// <summary>
        /// This name serves both as the config key for the cache lifetime and as the prefix of the
        /// cache key.
        /// </summary>
        private static string CacheKey = "SEOCaSiMaMob";

        public static string GetSitemap()
        {
            var _configuration = ServiceLocator.Current.GetInstance<IConfiguration>();

            // Get the instance of HttpContext.Current
            var _httpContextAccessor = ServiceLocator.Current.GetInstance<IHttpContextAccessor>();

            if(_httpContextAccessor == null)
            {
                return "HttpContext is not available<br/>";
            }

            var request = _httpContextAccessor.HttpContext.Request;

            // The host without the port is part of the cache key, so each domain gets its own
            // cached sitemap.
            var _domainKey = request.Host.Host;

            var _cacheKey = CacheKey + _domainKey;

            int _cacheKeySeconds = 0;

            // Caching is used only when the config value parses as a positive integer; otherwise
            // every request rebuilds the XML.
            if (int.TryParse(_configuration[CacheKey], out _cacheKeySeconds) && _cacheKeySeconds > 0)
            {
                var _memoryCache = ServiceLocator.Current.GetInstance<IMemoryCache>();

                if (_memoryCache.TryGetValue(_cacheKey, out string _cachedValue))
                {
                    return _cachedValue;
                }
            }

            

            var _urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();

            if (_urlProvider == null)
            {
                return "URL provider is not available<br/>";
            } 

            var _siteProvider = ServiceLocator.Current.GetInstance<ISiteProvider>();

            if (_siteProvider == null)
            {
                return "Site provider is not available<br/>";
            }

            var _siteId = _siteProvider.GetCurrentSiteId();
            var _onlyVisibleInMenu = _configuration["SEOSitemapOnlyVisibleInMenu"] == "true" || _configuration["SEOSitemapOnlyVisibleInMenu"] == "1";
            var _onlyThisLanguages = String.IsNullOrWhiteSpace(_configuration["OnlyThisLanguagesInSitemap"]) ? null : (_configuration["OnlyThisLanguagesInSitemap"]).Split(',').ToList();
            var _urlData = _urlProvider.GetMobileSitemap(_siteId, _onlyVisibleInMenu, _onlyThisLanguages);

            var _useHttps = _configuration["UseHttpsInSitemap"] == "1" || request.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || (string)request.Query["https"] != null || String.Equals(request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

            // Unlike the commerce variants, a failure here is not caught and propagates to the
            // caller.
            var _domainUrl = string.Format("{0}://{1}", request.Scheme, request.Host);

            if (_domainUrl != null && _domainUrl.EndsWith("/"))
            {
                _domainUrl = _domainUrl.Substring(0, _domainUrl.Length - 1);
            }

            if (_useHttps)
            {
                _domainUrl = _domainUrl.Replace("http:/", "https:/");
            }

            var _strSiteMap = new StringBuilder();
            _strSiteMap.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
            + "<urlset xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" "
            + "xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/TR/xhtml11/xhtml11_schema.html http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd\" "
            + "xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/TR/xhtml11/xhtml11_schema.html\" xmlns:mobile=\"http://www.google.com/schemas/sitemap-mobile/1.0\">");
            foreach (var _url in _urlData)
            {
                _strSiteMap.Append("<url>");

                // A null RequestUrl throws here, since entries are not checked for null in this
                // loop.
                if (_url.RequestUrl.StartsWith("http:/"))
                {
                    if (_useHttps)
                    {
                        _strSiteMap.Append(string.Format("<loc>{0}</loc>", WebUtility.HtmlEncode(_url.RequestUrl.Replace("http:/", "https:/"))));
                    }
                    else
                    {
                        _strSiteMap.Append(string.Format("<loc>{0}</loc>", WebUtility.HtmlEncode(_url.RequestUrl)));
                    }
                }
                else if (_url.RequestUrl.StartsWith("https:/"))
                {
                    _strSiteMap.Append(string.Format("<loc>{0}</loc>", WebUtility.HtmlEncode(_url.RequestUrl)));
                }
                else
                {
                    _strSiteMap.Append(string.Format("<loc>{0}{1}</loc>", _domainUrl, WebUtility.HtmlEncode(_url.RequestUrl)));
                }
                _strSiteMap.Append("<mobile:mobile/>");
                _strSiteMap.Append("</url>");
            }

            _strSiteMap.Append("</urlset>");

            var _result = _strSiteMap.ToString();

            // The count is applied as minutes in the expiration below, despite the variable name;
            // 5 keeps the XML for five minutes.
            if (_cacheKeySeconds > 0)
            {
                var _memoryCache = ServiceLocator.Current.GetInstance<IMemoryCache>();

                var _cachedValue = _result;

                var _cacheEntryOptions = new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(_cacheKeySeconds));

                // Save data in cache.
                _memoryCache.Set(_cacheKey, _cachedValue, _cacheEntryOptions);

                return _cachedValue;
            }
            else
            {
                return _result;
            }

        }

    }
}
