using EPiServer;
using EPiServer.PlugIn;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Braverio.SeoManager
{
	[PagePlugIn]
	public class AlternateUrlPagePlugIn
	{
		/// <summary>
		/// The page set up for the current request, kept in the request's items so that concurrent
		/// requests do not share it; the PreRender handler writes to its header.
		/// </summary>
		private static PageBase _currentPage
		{
			get { return HttpContext.Current.Items["AlternateUrlPagePlugIn.CurrentPage"] as PageBase; }
			set { HttpContext.Current.Items["AlternateUrlPagePlugIn.CurrentPage"] = value; }
		}

		public static void Initialize(int bitflags)
		{
			try
			{
				PageBase.PageSetup += PageBasePageSetup;
			}
			catch { }
		}

		public static void PageBasePageSetup(PageBase sender, PageSetupEventArgs e)
		{
			try
			{
				// Hooks PreRender only while both the feature and alternate-language URLs are on.
				if (GlobalSettings.UseAlternateLanguageUrls && GlobalSettings.SeoManagerShouldHandleRequests)
				{
					_currentPage = sender;
					_currentPage.PreRender += new EventHandler(SenderPreRenderAlternateUrls);
				}
			}
			catch { }
		}

		/// <summary>
		/// I don't know why, but for once. I will use the prerender event to update the header.
		/// </summary>
		public static void SenderPreRenderAlternateUrls(object sender, EventArgs e)
		{
			try
			{
				string hrefLang;
				// Each request item keyed "seomanageralternateurl" plus a language code yields one
				// alternate link. The x-default language gets an extra x-default link.
				foreach (var key in HttpContext.Current.Items.Keys.OfType<string>())
				{
					if (key.StartsWith("seomanageralternateurl"))
					{
						hrefLang = key.Replace("seomanageralternateurl", "");
						if (GlobalSettings.XDefaultLanguage == hrefLang)
						{
							_currentPage.Header.Controls.Add(new LiteralControl(string.Format("<link rel=\"alternate\" hreflang=\"x-default\" href=\"{0}\" />", HttpContext.Current.Items[key])));
						}

						// change hrefLang, if setting says it is needed
						var replacement = GlobalSettings.GetHrefLangReplacement(hrefLang);
						if (replacement != null)
						{
							hrefLang = replacement;
						}

						_currentPage.Header.Controls.Add(new LiteralControl(string.Format("<link rel=\"alternate\" hreflang=\"{0}\" href=\"{1}\" />", hrefLang, HttpContext.Current.Items[key])));
					}
				}
			}
			catch { }
		}
	}
}
