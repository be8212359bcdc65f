using EPiServer;
using EPiServer.PlugIn;
using Braverio.SeoManager.Licensing;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using System;
using System.Web;
using System.Web.UI;

namespace Braverio.SeoManager
{
	/// <summary>
	/// Performs stuff that should be performed on page level
	/// </summary>
	[PagePlugIn]
	public class CanonicalPagePlugIn
	{
		/// <summary>
		/// The page set up for the current request, kept in the request's items so that concurrent
		/// requests do not share it; the PreRenderComplete handler reads it.
		/// </summary>
		private static PageBase _currentPage
		{
			get { return HttpContext.Current.Items["CanonicalPagePlugIn.CurrentPage"] as PageBase; }
			set { HttpContext.Current.Items["CanonicalPagePlugIn.CurrentPage"] = value; }
		}

		public static void Initialize(int bitflags)
		{
			// To insert Canonical url into HTML Header
			PageBase.PageSetup += PageBasePageSetup;
		}

		public static void PageBasePageSetup(PageBase sender, PageSetupEventArgs e)
		{
			if (GlobalSettings.SeoManagerShouldHandleRequests)
			{
				_currentPage = sender;
				// PreRenderComplete runs after the PreRender handlers, so the canonical link
				// follows any alternate links in the header.
				_currentPage.PreRenderComplete += new EventHandler(SenderPreRender);
			}
		}

		/// <summary>
		/// I don't know why, but for once. I will use the prerender event to update the header.
		/// </summary>
		public static void SenderPreRender(object sender, EventArgs e)
		{
			var canonicalUrl = string.Empty;

			try
			{
				// When no canonical is stored, the cast gives null and IndexOf throws inside the
				// try, which leaves the URL empty and adds no link.
				canonicalUrl = (string)HttpContext.Current.Items[Logic.Common.Constants.Routing.CanonicalLinksKey];

				// add domain if needed
				if (canonicalUrl.IndexOf(":/") == -1) //if we dont have http or https
				{
					canonicalUrl = string.Format("{0}{1}", HttpContext.Current.Request.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped), canonicalUrl);
				}
			}
			catch { }

			if (!string.IsNullOrEmpty(canonicalUrl) && _currentPage.Header != null)
			{
				_currentPage.Header.Controls.Add(new LiteralControl(string.Format("<link rel=\"canonical\" href=\"{0}\"/>", canonicalUrl)));
			}

			// Runs whether or not a canonical link was written.
			CheckLicense();
		}

		protected static void CheckLicense()
		{
			if (!LicensingProvider.LicenseIsValid)
			{
				if (_currentPage.Header != null && _currentPage.Header.Title != null)
				{
					if (!string.IsNullOrEmpty(_currentPage.Header.Title))
					{
						_currentPage.Header.Title = string.Format("{0} - {1}{2}", _currentPage.Header.Title, "This site is using an unlicensed version of the SEO Toolbox by Telsavex", LicensingProvider.ErrorMessage);
					}
					else
					{
						_currentPage.Header.Title = string.Format("{0}{1}", "This site is using an unlicensed version of the SEO Toolbox by Telsavex", LicensingProvider.ErrorMessage);
					}
				}
			}
		}
	}
}
