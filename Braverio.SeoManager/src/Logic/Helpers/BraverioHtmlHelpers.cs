/*
 * Builds the canonical and hreflang alternate link tags for the current request from values stored
 * in the request's Items collection. The parameterless GetCanonicalAndAlternateUrls puts the
 * canonical tag first and the alternate tags after it; the HtmlHelper extensions wrap the same
 * text as HtmlString, so views write it without encoding.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using GlobalSettings = Braverio.SeoManager.Logic.Common.Configuration.Global.GlobalSettings;
using System.Text;

namespace Braverio.SeoManager.Logic.Helpers
{
    public static class BraverioHtmlHelpers
    {
        public static HtmlString GetCanonicalAndAlternateUrls(this HtmlHelper html)
        {
            return new HtmlString(GetCanonicalAndAlternateUrls());
        }

        public static string GetCanonicalAndAlternateUrls()
        {
			var sb = new StringBuilder();
			sb.Append(GetCanonicalUrls());
			sb.Append(GetAlternateUrls());

			return sb.ToString();
		}

		public static HtmlString GetCanonicalUrls(this HtmlHelper html)
		{
			return new HtmlString(GetCanonicalUrls().ToString());
		}

		private static StringBuilder GetCanonicalUrls()
		{
			var sb = new StringBuilder();
			// No tag is written when there is no current context or no canonical value for this
			// request.
			if (HttpContextHelper.Current != null && HttpContextHelper.Current.Items[Common.Constants.Routing.CanonicalLinksKey] != null)
			{
				sb.AppendFormat("<link rel=\"canonical\" href=\"{0}\" />\r\n", HttpContextHelper.Current.Items[Common.Constants.Routing.CanonicalLinksKey].ToString());
			}
			return sb;
		}

		public static HtmlString GetAlternateUrls(this HtmlHelper html)
		{
			return new HtmlString(GetAlternateUrls().ToString());
		}

		private static StringBuilder GetAlternateUrls()
		{
			if (HttpContextHelper.Current == null || HttpContextHelper.Current.Items == null || GlobalSettings.UseAlternateLanguageUrls == false)
			{
				return new StringBuilder();
			}
			var sb = new StringBuilder();
			// Each Items key that begins with the prefix carries one language:
			// "seomanageralternateurlen" gives the language "en", and that key's value is the
			// href.
			foreach (var o in HttpContextHelper.Current.Items.Keys)
			{
				var key = o.ToString();
				if (key.StartsWith("seomanageralternateurl"))
				{
					var language = key.Replace("seomanageralternateurl", "");
					// The language configured as x-default gets an extra x-default tag in addition
					// to its own tag below.
					if (GlobalSettings.XDefaultLanguage == language)
					{
						sb.Append("<link rel=\"alternate\" hreflang=\"x-default\" href=\"");
						sb.Append(HttpContextHelper.Current.Items[key]);
						sb.AppendLine("\" />");
					}
					// A configured replacement changes only the hreflang text, not which Items
					// value is written as the href.
					var hrefLang = GlobalSettings.GetHrefLangReplacement(language);
					if (hrefLang != null)
						language = hrefLang;
					sb.Append("<link rel=\"alternate\" hreflang=\"");
					sb.Append(language);
					sb.Append("\" href=\"");
					sb.Append(HttpContextHelper.Current.Items[key]);
					sb.AppendLine("\" />");
				}
			}
			return sb;
		}
	}
}
