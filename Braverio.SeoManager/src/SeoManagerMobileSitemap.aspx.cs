/*
 * Serves an XML sitemap of the current site's mobile URLs. The URL list comes from the URL
 * provider, filtered by two app settings, and every entry carries the mobile tag. The page writes
 * raw XML as text/xml and ends the response, so no page markup is rendered.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common.Configuration;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Utilities;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager
{
    public class SeoManagerMobileSitemap : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            var siteProvider = ServiceLocator.Current.GetInstance<ISiteProvider>();
            string siteId = siteProvider.GetCurrentSiteId();
            // Only the exact strings "true" or "1" turn this filter on; "True" does not.
            bool onlyVisibleInMenu = (ConfigurationManager.AppSettings["SEOSitemapOnlyVisibleInMenu"] == "true" || ConfigurationManager.AppSettings["SEOSitemapOnlyVisibleInMenu"] == "1");
            // The list is split on commas without trimming, so "en, sv" yields "en" and " sv". An
            // empty or blank setting passes null instead of a list.
            List<string> filterOnlyLanguages = string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["OnlyThisLanguagesInSitemap"]) ? null : ConfigurationManager.AppSettings["OnlyThisLanguagesInSitemap"].Split(',').ToList();
            var pages =
                urlProvider.GetMobileSitemap(siteId, onlyVisibleInMenu, filterOnlyLanguages);
            // HTTPS is chosen if any one of these holds: the app setting is "1", the request
            // scheme is https, an "https" query parameter is present with any value, a
            // forwarded-proto header or server variable says https, or the cluster variable is
            // "on".
            bool useHttps = ConfigurationManager.AppSettings["UseHttpsInSitemap"] == "1" || Request.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || Request.QueryString["https"] != null || string.Equals(Request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || string.Equals(Request.ServerVariables["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || string.Equals(Request.ServerVariables["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

            string serverAddress = Request.Url.GetLeftPart(UriPartial.Authority);
            if (serverAddress != null && serverAddress.EndsWith("/"))
                serverAddress = serverAddress.Substring(0, serverAddress.Length - 1);
            if (useHttps)
                serverAddress = serverAddress.Replace("http:/",
                    "https:/");

            Response.Clear();
            Response.ContentType = "text/xml";

            var sitemapXml = new StringBuilder();
            sitemapXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<urlset xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/TR/xhtml11/xhtml11_schema.html http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd\" xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/TR/xhtml11/xhtml11_schema.html\" xmlns:mobile=\"http://www.google.com/schemas/sitemap-mobile/1.0\">");
            foreach (UrlData data in pages)
            {
                sitemapXml.Append(@"<url>");
                if (data.RequestUrl.StartsWith("http:/"))
                {
                    // Full path as source
                    if (useHttps)
                    {
                        sitemapXml.Append(
                            $"<loc>{HttpUtility.HtmlEncode(data.RequestUrl.Replace("http:/", "https:/"))}</loc>");
                    }
                    else
                    {
                        sitemapXml.Append($"<loc>{HttpUtility.HtmlEncode(data.RequestUrl)}</loc>");
                    }
                }
                else if (data.RequestUrl.StartsWith("https:/"))
                {
                    // Full path as source, both http and https
                    sitemapXml.Append($"<loc>{HttpUtility.HtmlEncode(data.RequestUrl)}</loc>");
                }
                else
                {
                    // Only destination url path
                    sitemapXml.Append($"<loc>{serverAddress}{HttpUtility.HtmlEncode(data.RequestUrl)}</loc>");
                }

                // The mobile:mobile element marks each URL, using the mobile namespace declared on
                // the urlset root.
                sitemapXml.Append(@"<mobile:mobile/>");
                sitemapXml.Append(@"</url>");
            }

            sitemapXml.Append("</urlset>");
            Response.Write(sitemapXml.ToString());
            // Response.End stops the request here, so nothing is written after the XML.
            Response.End();
        }
    }
}
