using System;
using System.Collections.Generic;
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

namespace Braverio.SeoManager
{
    public class SeoToolboxCommerceMobileSitemap
    {
        /// <summary>
        /// Builds the mobile sitemap from site pages plus catalogue entries; on a missing service
        /// it returns a short HTML message instead of XML.
        /// </summary>
        public static string GetSitemap()
        {

            var _configuration = ServiceLocator.Current.GetInstance<IConfiguration>();
            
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

            var _httpContextAccessor = ServiceLocator.Current.GetInstance<IHttpContextAccessor>();

            if (_httpContextAccessor == null)
            {
                return "HttpContext is not available<br/>";
            }

            var request = _httpContextAccessor.HttpContext.Request;

            var _siteId = _siteProvider.GetCurrentSiteId();
            // Only the literal values "true" or "1" turn the menu filter on; any other value, or
            // none, leaves it off.
            var _onlyVisibleInMenu = _configuration["SEOSitemapOnlyVisibleInMenu"] == "true" || _configuration["SEOSitemapOnlyVisibleInMenu"] == "1";
            // A comma list such as "en,sv" becomes ["en", "sv"]; blank means no language filter
            // and is passed on as null.
            var _onlyThisLanguages = String.IsNullOrWhiteSpace(_configuration["OnlyThisLanguagesInSitemap"]) ? null : (_configuration["OnlyThisLanguagesInSitemap"]).Split(',').ToList();
            IEnumerable<UrlData> _urlData = _urlProvider.GetMobileSitemap(_siteId, _onlyVisibleInMenu, _onlyThisLanguages);

            try
            {
                // Failures from the catalogue provider are swallowed so the page sitemap is still
                // returned without catalogue entries.
                var _catalogProvider = ServiceLocator.Current.GetAllInstances<ISitemapProvider>().FirstOrDefault(p => p.Name == "CatalogContent");
                if (_catalogProvider != null) _urlData = _urlData.Concat(_catalogProvider.GetSitemap(_onlyThisLanguages));
            }
            catch { }

            var _domainUrl = "";
            try
            {
                _domainUrl = string.Format("{0}://{1}", request.Scheme, request.Host);
            }
            catch { }

            // Any one signal forces https links: the config flag, the request scheme, an "https"
            // query key, or proxy headers.
            var _useHttps = _configuration["UseHttpsInSitemap"] == "1" || request.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || (string)request.Query["https"] != null || String.Equals(request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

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

                // Absolute URLs keep their own host; only relative ones are prefixed with the
                // domain of the current request.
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
                    // The domain is inserted without encoding; only the relative path is
                    // HTML-encoded.
                    _strSiteMap.Append(string.Format("<loc>{0}{1}</loc>", _domainUrl, WebUtility.HtmlEncode(_url.RequestUrl)));
                }
                // Every entry carries the mobile marker, which needs the mobile namespace declared
                // in the root element.
                _strSiteMap.Append("<mobile:mobile/>");
                _strSiteMap.Append("</url>");
            }

            _strSiteMap.Append("</urlset>");
            return _strSiteMap.ToString();
        }

    }
}
