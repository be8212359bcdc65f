/*
 * Builds an XML sitemap for the current site and writes it as the whole response. Page_Load
 * resolves a URL provider and a site provider from the service locator, and stops with a plain
 * message if either is missing. It then reads app settings to filter pages and languages and to
 * decide whether links use https. Each returned UrlData becomes a url entry holding its location,
 * alternate-language links and a lastmod stamp, with relative addresses prefixed by the request's
 * scheme and authority. The document is assembled in a StringBuilder and written in one go before
 * the response ends.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager
{
	public class SeoManagerSitemap : Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			var urlProvider = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IUrlProvider>();
			var siteProvider = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<ISiteProvider>();
			// A missing provider ends the request early: the message is flushed, later output is
			// suppressed and CompleteRequest skips the rest of the pipeline, so no XML is
			// produced.
			if (urlProvider == null)
			{
				Response.Write("URL provider is not available<br/>");
				Response.Flush();
				Response.SuppressContent = true;
				HttpContext.Current.ApplicationInstance.CompleteRequest();
				return;
			}

			if (siteProvider == null)
			{
				Response.Write("Site provider is not available<br/>");
				Response.Flush();
				Response.SuppressContent = true;
				HttpContext.Current.ApplicationInstance.CompleteRequest();
				return;
			}

			var siteId = siteProvider.GetCurrentSiteId();
			// Only the exact strings "true" or "1" turn this filter on; "True" or any other value
			// leaves it off.
			var onlyVisibleInMenu = ConfigurationManager.AppSettings["SEOSitemapOnlyVisibleInMenu"] == "true" || ConfigurationManager.AppSettings["SEOSitemapOnlyVisibleInMenu"] == "1";
			// The setting is split on commas as it stands, e.g. "en,sv" gives two codes; the same
			// list later filters the alternate links.
			var onlyThisLanguages = string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["OnlyThisLanguagesInSitemap"]) ? null : ConfigurationManager.AppSettings["OnlyThisLanguagesInSitemap"].Split(',').ToList(); //if null or only empty list - we show all languages
			List<UrlData> urlDatas = urlProvider.GetSitemap(siteId, onlyVisibleInMenu, onlyThisLanguages).ToList();

			Uri originalURLrequest = Request.Url;
			// Any single signal turns https on: the setting "1", an https request, a non-null
			// "https" query value, an "https" forwarded-proto header or server variable, or a
			// cluster variable of "on".
			bool useHttps = ConfigurationManager.AppSettings["UseHttpsInSitemap"] == "1" || Request.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) //gży używamy https
			                || Request.QueryString["https"] != null //opcjonalna forma sprawdzenia, czy sitemap ma być na http czy https - jeśli mamy "?https" to xml będzie na https
			                || String.Equals(Request.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || String
				                .Equals(Request.ServerVariables["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) //HTTP_X_FORWARDED_PROTO jest może zduplikowane z Request.Headers["X-Forwarded-Proto"]
			                || String.Equals(Request.ServerVariables["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);
			var siteUrl = originalURLrequest.GetLeftPart(UriPartial.Authority);
			if (siteUrl != null)
			{
				if (siteUrl.EndsWith("/"))
				{
					siteUrl = siteUrl.Substring(0, siteUrl.Length - 1);
				}

				if (useHttps)
				{
					siteUrl = siteUrl.Replace("http:/", "https:/");
				}
			}

			// Clearing drops anything already buffered, so the XML declaration is the first thing
			// in the body.
			Response.Clear();
			Response.ContentType = "text/xml";
			StringBuilder sitemapXml = new StringBuilder();
			sitemapXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<urlset xmlns=\"http://www.sitemaps.org/schemas/sitemap/0.9\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xhtml=\"http://www.w3.org/1999/xhtml\" xsi:schemaLocation=\"http://www.sitemaps.org/schemas/sitemap/0.9 http://www.sitemaps.org/schemas/sitemap/0.9/sitemap.xsd http://www.w3.org/1999/xhtml http://www.w3.org/2002/08/xhtml/xhtml1-strict.xsd\">");
			if (urlDatas != null)
			{
				foreach (var url in urlDatas)
				{
					if (url != null && url.RequestUrl != null)
					{
						sitemapXml.Append("<url>");
						// Absolute http links are upgraded when useHttps is set; https links are
						// written unchanged, so they are never downgraded.
						if (url.RequestUrl.StartsWith("http:/"))
						{
							// link begins with http
							if (useHttps)
							{
								sitemapXml.AppendFormat("<loc>{0}</loc>", HttpUtility.HtmlEncode(url.RequestUrl.Replace("http:/", "https:/")));
							}
							else
							{
								sitemapXml.AppendFormat("<loc>{0}</loc>", HttpUtility.HtmlEncode(url.RequestUrl));
							}
						}
						else
						{
							if (url.RequestUrl.StartsWith("https:/"))
							{
								// link begins with https
								sitemapXml.AppendFormat("<loc>{0}</loc>", HttpUtility.HtmlEncode(url.RequestUrl));
							}
							else
							{
								sitemapXml.AppendFormat("<loc>{0}{1}</loc>", siteUrl, HttpUtility.HtmlEncode(url.RequestUrl));
							}
						}

						var alternateUrlDatas = urlProvider.GetAlternateLanguageUrlsForSitemap(url.NodeId);
						// Alternate links are written only when the provider returns at least two
						// entries.
						if (alternateUrlDatas != null && alternateUrlDatas.Any() && alternateUrlDatas.Count() > 1)
						{
							if (onlyThisLanguages != null)
							{
								// The language filter runs after the count check, so it can leave
								// zero or one alternates to write.
								alternateUrlDatas = alternateUrlDatas.Where(p => onlyThisLanguages.Contains(p.Language)).ToList();
							}

							foreach (var alternateUrlData in alternateUrlDatas)
							{
								// The page's own address is skipped. Absolute alternate addresses
								// are switched to https as the page's own address is.
								if (alternateUrlData != null && alternateUrlData.RequestUrl != null && alternateUrlData.RequestUrl != url.RequestUrl)
								{
									if (alternateUrlData.RequestUrl.StartsWith("http:/") || alternateUrlData.RequestUrl.StartsWith("https:/"))
									{
										sitemapXml.AppendFormat("<xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}\"/>", alternateUrlData.Language, HttpUtility.HtmlEncode(useHttps ? alternateUrlData.RequestUrl.Replace("http:/", "https:/") : alternateUrlData.RequestUrl));
									}
									else
									{
										// Relative alternates get siteUrl, which already carries
										// the https choice made above.
										sitemapXml.AppendFormat("<xhtml:link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}{2}\"/>", alternateUrlData.Language, siteUrl, HttpUtility.HtmlEncode(alternateUrlData.RequestUrl));
									}
								}
							}
						}

						// The "s" format has no zone, so the local zone's offset at that date is appended
						// to form a W3C datetime; daylight saving and half-hour zones count, e.g. "+05:30".
						sitemapXml.AppendFormat("<lastmod>{0}{1}</lastmod></url>", url.ModifiedAt.ToString("s"), url.ModifiedAt.ToString("zzz"));
					}
				}
			}

			sitemapXml.Append("</urlset>");
			Response.Write(sitemapXml.ToString());
			// Response.End stops the request after the XML, so none of the page's own markup is
			// rendered.
			Response.End();
		}
	}
}
