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
        /// Builds the full sitemap with catalogue entries, alternate language links and
        /// last-modified dates for each URL.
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
            var _onlyVisibleInMenu = _configuration["SEOSitemapOnlyVisibleInMenu"] == "true" || _configuration["SEOSitemapOnlyVisibleInMenu"] == "1";
            var _onlyThisLanguages = String.IsNullOrWhiteSpace(_configuration["OnlyThisLanguagesInSitemap"]) ? null : (_configuration["OnlyThisLanguagesInSitemap"]).Split(',').ToList();
            // Materialised to a list so the catalogue entries can be appended and the items
            // enumerated once.
            var _urlData = _urlProvider.GetSitemap(_siteId, _onlyVisibleInMenu, _onlyThisLanguages).ToList();
            try
            {
                var _catalogProvider = ServiceLocator.Current.GetAllInstances<ISitemapProvider>().FirstOrDefault(p => p.Name == "CatalogContent");
                // Errors from the catalogue provider are ignored, leaving only page URLs in the
                // sitemap.
                if (_catalogProvider != null) _urlData = _urlData.Concat(_catalogProvider.GetSitemap(_onlyThisLanguages).ToList()).ToList();
            }
            catch { }

            var _domainUrl = "";
            try
            {
                _domainUrl = string.Format("{0}://{1}", request.Scheme, request.Host);
            }
            catch { }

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
            + "xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/1999/xhtml http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd\" "
            + "xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xhtml=\"http://www.w3.org/1999/xhtml\">");


            foreach (var _url in _urlData)
            {
                // Entries with no URL are skipped so one bad item does not abort the whole
                // document.
                if (_url == null || _url.RequestUrl == null) continue;

                _strSiteMap.Append("<url>");
                if (_url.RequestUrl.StartsWith("http:/"))
                {
                    if (_useHttps)
                        _strSiteMap.AppendFormat("<loc>{0}</loc>", WebUtility.HtmlEncode(_url.RequestUrl.Replace("http:/", "https:/")));
                    else
                        _strSiteMap.AppendFormat("<loc>{0}</loc>", WebUtility.HtmlEncode(_url.RequestUrl));
                }
                else if (_url.RequestUrl.StartsWith("https:/"))
                {
                    _strSiteMap.AppendFormat("<loc>{0}</loc>", WebUtility.HtmlEncode(_url.RequestUrl));
                }
                else
                {
                    _strSiteMap.AppendFormat("<loc>{0}{1}</loc>", _domainUrl, WebUtility.HtmlEncode(_url.RequestUrl));
                }

                // The alternates are looked up for the CMS pages' entries only: an entry of another
                // content provider (the catalogue's) carries that provider's id, which is no page.
                var _alternateLanguageUrls = string.IsNullOrEmpty(_url.PageProvider) ? _urlProvider.GetAlternateLanguageUrlsForSitemap(_url.NodeId) : new List<UrlData>();
                // Links are written only when at least two language versions exist, since a single
                // version has no alternates.
                if (_alternateLanguageUrls.Any() && _alternateLanguageUrls.Count() > 1)
                {
                    // The language filter runs after the count check, so filtering can leave one
                    // or zero links.
                    if (_onlyThisLanguages != null) _alternateLanguageUrls = _alternateLanguageUrls.Where(p => _onlyThisLanguages.Contains(p.Language)).ToList();

                    foreach (var _alternateLanguage in _alternateLanguageUrls)
                    {
                        if (_alternateLanguage == null || _alternateLanguage.RequestUrl == null) continue;

                        // The entry's own URL is left out, so each page lists only its other
                        // language versions.
                        if (_alternateLanguage.RequestUrl != _url.RequestUrl)
                        {
                            if (_alternateLanguage.RequestUrl.StartsWith("http:/") || _alternateLanguage.RequestUrl.StartsWith("https:/"))
                            {
                                _strSiteMap.AppendFormat("<xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}\"/>", _alternateLanguage.Language, WebUtility.HtmlEncode(_useHttps ? _alternateLanguage.RequestUrl.Replace("http:/", "https:/") : _alternateLanguage.RequestUrl));
                            }
                            else
                            {
                                _strSiteMap.AppendFormat("<xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}{2}\"/>", _alternateLanguage.Language, _domainUrl, WebUtility.HtmlEncode(_alternateLanguage.RequestUrl));
                            }
                        }


                    }
                }

                // The "s" format gives "2021-05-04T10:30:00", and "zzz" appends the local offset at
                // that date (e.g. "+02:00" in summer, "+05:30"), as a W3C datetime.
                _strSiteMap.AppendFormat("<lastmod>{0}{1}</lastmod></url>", _url.ModifiedAt.ToString("s"), _url.ModifiedAt.ToString("zzz"));
            }

            _strSiteMap.Append("</urlset>");
            return _strSiteMap.ToString();
        }

        /// <summary>
        /// Swaps template links that carry an id query for friendly URLs, removing the id and
        /// language query values.
        /// </summary>
        protected string SetFriendlyURLs(string xhtmlstring)
        {
            var _match = new Regex("href=\"(/Templates[^\"]+id=\\d+[^\"]*)\"", RegexOptions.IgnoreCase);

            var _matches = _match.Matches(xhtmlstring);

            foreach (Match _match1 in _matches)
            {
                var _matchReplace = UrlResolver.Current.GetUrl(_match1.Groups[1].Value);

                if (string.IsNullOrEmpty(_matchReplace))
                    continue;

                var _oUrlBuilder = new UrlBuilder(_matchReplace);

                _oUrlBuilder.QueryCollection.Remove("id");
                _oUrlBuilder.QueryCollection.Remove("epslanguage");

                // A replaced link is substituted everywhere it occurs in the text, not only at the
                // match position.
                xhtmlstring = xhtmlstring.Replace(_match1.Groups[1].Value, _oUrlBuilder);
            }
            return xhtmlstring;
        }
    }
}
