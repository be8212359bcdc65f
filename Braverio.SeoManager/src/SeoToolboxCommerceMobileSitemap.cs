/*
 * Builds a mobile sitemap XML string for the current site and request. CMS page URLs come from
 * IUrlProvider.GetMobileSitemap, and the entries of a sitemap provider named "CatalogContent" are
 * appended when one is registered. Configuration keys can limit the list to menu-visible pages or
 * to given languages, and can force https. Relative URLs get the request's scheme and host as a
 * prefix, and each entry is written as a url element with a mobile:mobile marker. When a needed
 * service cannot be resolved, a short HTML message is returned in place of XML.
 */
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
        public static string GetSitemap()
        {

            var configuration = ServiceLocator.Current.GetInstance<IConfiguration>();
            
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();


            // Each of these checks returns an HTML fragment rather than XML, so the caller gets a
            // string either way.
            if (urlProvider == null)
            {
                return "URL provider is not available<br/>";
            }

            var siteProvider = ServiceLocator.Current.GetInstance<ISiteProvider>();

            if (siteProvider == null)
            {
                return "Site provider is not available<br/>";
            }

            var httpContextAccessor = ServiceLocator.Current.GetInstance<IHttpContextAccessor>();

            if (httpContextAccessor == null)
            {
                return "HttpContext is not available<br/>";
            }

            var request = httpContextAccessor.HttpContext.Request;

            var siteId = siteProvider.GetCurrentSiteId();
            // Only the exact strings "true" or "1" turn the menu filter on; "True", "yes" or a
            // missing key leave it off.
            var onlyVisibleInMenu = configuration["SEOSitemapOnlyVisibleInMenu"] == "true" || configuration["SEOSitemapOnlyVisibleInMenu"] == "1";
            // A blank or missing key gives null; "en,sv" splits into "en" and "sv" with no
            // trimming, so "en, sv" yields " sv".
            var onlyThisLanguages = String.IsNullOrWhiteSpace(configuration["OnlyThisLanguagesInSitemap"]) ? null : (configuration["OnlyThisLanguagesInSitemap"]).Split(',').ToList();
            IEnumerable<UrlData> urlDatas = urlProvider.GetMobileSitemap(siteId, onlyVisibleInMenu, onlyThisLanguages);

            try
            {
                var catalogProvider = ServiceLocator.Current.GetAllInstances<ISitemapProvider>().FirstOrDefault(p => p.Name == "CatalogContent");
                // Concat is lazy: the catalogue entries are only enumerated by the loop below,
                // outside this try, so only failures in finding the provider or in the GetSitemap
                // call itself are swallowed here.
                if (catalogProvider != null) urlDatas = urlDatas.Concat(catalogProvider.GetSitemap(onlyThisLanguages));
            }
            catch { }

            var domainUrl = "";
            try
            {
                domainUrl = string.Format("{0}://{1}", request.Scheme, request.Host);
            }
            catch { }

            // https is chosen when the key is "1", the request scheme is https, an "https" query
            // parameter is present with any value, or one of the proxy headers reports "https" or
            // "on".
            var useHttps = configuration["UseHttpsInSitemap"] == "1" || request.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || (string)request.Query["https"] != null || String.Equals(request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

            // Trimming a trailing slash avoids a double slash when a root-relative URL such as
            // "/about/" is appended.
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
                // and any other URL is treated as relative and gets domainUrl in front.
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
                    // Only the relative part is HTML-encoded; domainUrl is inserted as it stands.
                    sitemapXml.Append(string.Format("<loc>{0}{1}</loc>", domainUrl, WebUtility.HtmlEncode(url.RequestUrl)));
                }
                // Empty element from the mobile namespace declared on urlset, marking the URL as a
                // mobile page.
                sitemapXml.Append("<mobile:mobile/>");
                sitemapXml.Append("</url>");
            }

            sitemapXml.Append("</urlset>");
            return sitemapXml.ToString();
        }

    }
}
