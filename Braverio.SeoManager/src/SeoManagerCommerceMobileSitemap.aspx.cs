/*
 * Serves a sitemap XML document in which each URL is marked as mobile. Page_Load gathers the
 * current site's mobile URLs through IUrlProvider, filtered by the menu and language app settings.
 * It appends catalog URLs when a sitemap provider registered as "CatalogContent" resolves. It then
 * writes each URL as a loc element, prefixing relative ones with the request's scheme and host.
 */
using System;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
using System.Linq;
using Braverio.SeoManager.Logic.Data;
using System.Configuration;
using Braverio.SeoManager.Logic.Core;
using System.Collections.Generic;
namespace Braverio.SeoManager {
	public class SeoManagerCommerceMobileSitemap : System.Web.UI.Page {
		protected void Page_Load(object sender, EventArgs e) {
			var dataProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();

			var siteProvider = ServiceLocator.Current.GetInstance<ISiteProvider>();
			string siteId = siteProvider.GetCurrentSiteId();
			// Only the literal values "true" or "1" turn the menu filter on; any other value or a
			// missing key leaves it off.
			var onlyThoseInMenu = ConfigurationManager.AppSettings["SEOSitemapOnlyVisibleInMenu"] == "true" || ConfigurationManager.AppSettings["SEOSitemapOnlyVisibleInMenu"] == "1";
			// An empty or missing setting passes null as the language filter; otherwise "en,sv"
			// becomes the list ["en", "sv"].
			List<string> onlyThisLanguages = string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["OnlyThisLanguagesInSitemap"]) ? null : ConfigurationManager.AppSettings["OnlyThisLanguagesInSitemap"].Split(',').ToList();
			IEnumerable<UrlData> urlDatas = dataProvider.GetMobileSitemap(siteId, onlyThoseInMenu, onlyThisLanguages);
			ISitemapProvider catalogContentSitemapProvider;
			try {
				// Get the CatalogContent sitemap provider if it exists
				catalogContentSitemapProvider = ServiceLocator.Current.GetInstance<ISitemapProvider>("CatalogContent");
				// Concat is deferred, so catalog entries are only enumerated in the foreach below,
				// outside this try.
				if (catalogContentSitemapProvider != null) urlDatas = urlDatas.Concat(catalogContentSitemapProvider.GetSitemap(onlyThisLanguages));
			}
			catch {
				// sitemap provider for commerce module wasn't found
			}

			string baseUrl = "";
			try {
				// GetLeftPart(Authority) keeps scheme, host and port but no path; if it throws,
				// baseUrl stays empty and relative URLs are written without a host.
				baseUrl = Request.Url.GetLeftPart( UriPartial.Authority );
			}
			catch { }

			// Any one source forces https links: the app setting, the request scheme, an https
			// query parameter of any value, or forwarded-protocol headers.
			var useHttps = ConfigurationManager.AppSettings["UseHttpsInSitemap"] == "1"
					|| Request.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase)
					|| Request.QueryString["https"] != null
					|| string.Equals(Request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Request.ServerVariables["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Request.ServerVariables["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

			if (baseUrl != null && baseUrl.EndsWith("/")) baseUrl = baseUrl.Substring(0, baseUrl.Length - 1);
			if (useHttps) {
				baseUrl = baseUrl.Replace("http:/", "https:/");
			}
			Response.Clear();
			Response.ContentType = "text/xml";
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append( @"<?xml version=""1.0"" encoding=""UTF-8""?>" + "\n" + @"<urlset xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xsi:schemaLocation=""http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/TR/xhtml11/xhtml11_schema.html http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd"" xmlns=""http://www.sitemaps.org/schemas/sitemap/0.9"" xmlns:xhtml=""http://www.w3.org/TR/xhtml11/xhtml11_schema.html"" xmlns:mobile=""http://www.google.com/schemas/sitemap-mobile/1.0"">" );
			foreach (var urlData in urlDatas) {
				stringBuilder.Append( "<url>" );
				// To be able to handle subsites.
				if (urlData.RequestUrl.StartsWith( "http:/" )) {
					if (useHttps) {
						stringBuilder.Append( string.Format( "<loc>{0}</loc>", System.Web.HttpUtility.HtmlEncode( urlData.RequestUrl.Replace( "http:/", "https:/" ) ) ) );
					}
					else {
						stringBuilder.Append( string.Format( "<loc>{0}</loc>", System.Web.HttpUtility.HtmlEncode( urlData.RequestUrl ) ) );
					}
				}
				else if (urlData.RequestUrl.StartsWith( "https:/" )) {
					stringBuilder.Append( string.Format( "<loc>{0}</loc>", System.Web.HttpUtility.HtmlEncode( urlData.RequestUrl ) ) );
				}
				else {
					// Only the relative part is HTML-encoded; the base is written as it is.
					stringBuilder.Append( string.Format( "<loc>{0}{1}</loc>", baseUrl, System.Web.HttpUtility.HtmlEncode( urlData.RequestUrl ) ) );
				}
				stringBuilder.Append( "<mobile:mobile/>" );
				stringBuilder.Append( "</url>" );
			}
			stringBuilder.Append( "</urlset>" );
			Response.Write( stringBuilder.ToString() );
			Response.End();
		}
	}
}
