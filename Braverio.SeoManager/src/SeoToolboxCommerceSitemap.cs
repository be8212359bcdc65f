/*
 * Builds the standard XML sitemap for the current site from CMS pages (IUrlProvider.GetSitemap)
 * plus, when one is registered, the entries of the "CatalogContent" sitemap provider.
 * Configuration filters by menu visibility and language and can force https, and relative URLs get
 * the request's scheme and host. For each CMS page with more than one language URL, xhtml:link
 * alternates with hreflang are added, and every entry ends with a lastmod in W3C datetime form.
 * Here both lists are materialised and null entries or URLs are skipped. SetFriendlyURLs is a
 * separate helper that GetSitemap does not call.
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
using System.Text.RegularExpressions;
using System.Net;

namespace Braverio.SeoManager
{
    /// <summary>
    /// Create a sitemap from pages.
    /// </summary>
    public class SeoToolboxCommerceSitemap
    {
        /// <summary>
        /// Returns the sitemap XML, or a short HTML message when the URL provider, site provider or
        /// HTTP context accessor cannot be resolved.
        /// </summary>
        public static string GetSitemap()
        {

            var configuration = ServiceLocator.Current.GetInstance<IConfiguration>();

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

            var httpContextAccessor = ServiceLocator.Current.GetInstance<IHttpContextAccessor>();

            if (httpContextAccessor == null)
            {
                return "HttpContext is not available<br/>";
            }

            var request = httpContextAccessor.HttpContext.Request;

            var siteId = siteProvider.GetCurrentSiteId();
            var onlyVisibleInMenu = configuration["SEOSitemapOnlyVisibleInMenu"] == "true" || configuration["SEOSitemapOnlyVisibleInMenu"] == "1";
            var onlyThisLanguages = String.IsNullOrWhiteSpace(configuration["OnlyThisLanguagesInSitemap"]) ? null : (configuration["OnlyThisLanguagesInSitemap"]).Split(',').ToList();
            // ToList reads the pages once into a list, which the catalogue entries are then
            // appended to and the loop below walks.
            var urlDatas = urlProvider.GetSitemap(siteId, onlyVisibleInMenu, onlyThisLanguages).ToList();
            try
            {
                var catalogProvider = ServiceLocator.Current.GetAllInstances<ISitemapProvider>().FirstOrDefault(p => p.Name == "CatalogContent");
                // Both sides are materialised inside the try, so a failure while reading catalogue
                // entries is swallowed here instead of breaking the loop; the page entries stay
                // either way.
                if (catalogProvider != null) urlDatas = urlDatas.Concat(catalogProvider.GetSitemap(onlyThisLanguages).ToList()).ToList();
            }
            catch { }

            var domainUrl = "";
            try
            {
                domainUrl = string.Format("{0}://{1}", request.Scheme, request.Host);
            }
            catch { }

            // Same https decision as for the page prefix: the config key "1", an https scheme, any
            // "https" query parameter, or a proxy header reporting https.
            var useHttps = configuration["UseHttpsInSitemap"] == "1" || request.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || (string)request.Query["https"] != null || String.Equals(request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || String.Equals(request.Headers["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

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
            + "xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/1999/xhtml http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd\" "
            + "xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/1999/xhtml\">");


            foreach (var url in urlDatas)
            {
                // Entries without a URL are dropped, because the prefix checks and the alternate
                // lookup all read RequestUrl.
                if (url == null || url.RequestUrl == null) continue;

                sitemapXml.Append("<url>");
                if (url.RequestUrl.StartsWith("http:/"))
                {
                    if (useHttps)
                        sitemapXml.AppendFormat("<loc>{0}</loc>", WebUtility.HtmlEncode(url.RequestUrl.Replace("http:/", "https:/")));
                    else
                        sitemapXml.AppendFormat("<loc>{0}</loc>", WebUtility.HtmlEncode(url.RequestUrl));
                }
                else if (url.RequestUrl.StartsWith("https:/"))
                {
                    sitemapXml.AppendFormat("<loc>{0}</loc>", WebUtility.HtmlEncode(url.RequestUrl));
                }
                else
                {
                    sitemapXml.AppendFormat("<loc>{0}{1}</loc>", domainUrl, WebUtility.HtmlEncode(url.RequestUrl));
                }

                // The alternates are looked up for the CMS pages' entries only: an entry of another
                // content provider (the catalogue's) carries that provider's id, which is no page.
                var alternateLanguageUrls = string.IsNullOrEmpty(url.PageProvider) ? urlProvider.GetAlternateLanguageUrlsForSitemap(url.NodeId) : new List<UrlData>();
                // A page with a single language URL gets no alternates.
                if (alternateLanguageUrls.Any() && alternateLanguageUrls.Count() > 1)
                {
                    // The language filter runs after the count check, so a page with two versions
                    // of which only one language is allowed still enters the loop and may write
                    // one alternate or none.
                    if (onlyThisLanguages != null) alternateLanguageUrls = alternateLanguageUrls.Where(p => onlyThisLanguages.Contains(p.Language)).ToList();

                    foreach (var alternateLanguageUrl in alternateLanguageUrls)
                    {
                        if (alternateLanguageUrl == null || alternateLanguageUrl.RequestUrl == null) continue;

                        // The entry's own URL is left out of its alternates by exact string
                        // comparison; the same address with another scheme or case would still be
                        // written.
                        if (alternateLanguageUrl.RequestUrl != url.RequestUrl)
                        {
                            // Absolute alternates are upgraded to https when useHttps is set;
                            // relative ones get domainUrl, e.g. language "sv" with "/sv/om/" gives
                            // hreflang="sv" and an href of domainUrl followed by "/sv/om/".
                            if (alternateLanguageUrl.RequestUrl.StartsWith("http:/") || alternateLanguageUrl.RequestUrl.StartsWith("https:/"))
                            {
                                sitemapXml.AppendFormat("<xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}\"/>", alternateLanguageUrl.Language, WebUtility.HtmlEncode(useHttps ? alternateLanguageUrl.RequestUrl.Replace("http:/", "https:/") : alternateLanguageUrl.RequestUrl));
                            }
                            else
                            {
                                sitemapXml.AppendFormat("<xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}{2}\"/>", alternateLanguageUrl.Language, domainUrl, WebUtility.HtmlEncode(alternateLanguageUrl.RequestUrl));
                            }
                        }


                    }
                }

                // The "s" format gives "2021-05-04T10:30:00", and "zzz" appends the local offset at
                // that date (e.g. "+02:00" in summer, "+05:30"), as a W3C datetime.
                sitemapXml.AppendFormat("<lastmod>{0}{1}</lastmod></url>", url.ModifiedAt.ToString("s"), url.ModifiedAt.ToString("zzz"));
            }

            sitemapXml.Append("</urlset>");
            return sitemapXml.ToString();
        }

        /// <summary>
        /// Finds href values under /Templates that carry an id=&lt;digits&gt; parameter, such as
        /// "/Templates/Page.aspx?id=12&amp;epslanguage=en", and replaces each with the URL the
        /// resolver returns, minus its id and epslanguage query parameters. Links the resolver
        /// cannot map stay unchanged.
        /// </summary>
        protected string SetFriendlyURLs(string xhtmlstring)
        {
            var regex = new Regex("href=\"(/Templates[^\"]+id=\\d+[^\"]*)\"", RegexOptions.IgnoreCase);

            var matches = regex.Matches(xhtmlstring);

            foreach (Match match in matches)
            {
                var friendlyUrl = UrlResolver.Current.GetUrl(match.Groups[1].Value);

                if (string.IsNullOrEmpty(friendlyUrl))
                    continue;

                var urlBuilder = new UrlBuilder(friendlyUrl);

                urlBuilder.QueryCollection.Remove("id");
                urlBuilder.QueryCollection.Remove("epslanguage");

                // string.Replace rewrites every occurrence of the matched link text, not only this
                // match; the UrlBuilder is turned into a string through its implicit conversion.
                xhtmlstring = xhtmlstring.Replace(match.Groups[1].Value, urlBuilder);
            }
            return xhtmlstring;
        }
    }
}
