/*
 * Serves an editor panel in the CMS assets area that shows the canonical URLs of the content being
 * edited and lets a user add one or revert one. Every action first picks an IUrlTabViewHandler by
 * the content link's provider name. Init then replaces ViewModel with that handler's default view,
 * and CheckLicense adjusts it. Because Init discards anything set earlier, the flags are set after
 * it. The POST actions change data before Init, so the returned list already shows the change.
 */
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using EPiServer.Web;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Braverio.SeoManager.Licensing;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration;
using EpiUrlSegmentGenerator = EPiServer.Web.IUrlSegmentGenerator;
using GlobalSettings = Braverio.SeoManager.Logic.Common.Configuration.Global.GlobalSettings;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using System;
using System.Globalization;
using System.Linq;

namespace Braverio.SeoManager.Controllers
{
	/// <summary>
	/// The panel reloads when the editing context changes, so each load is a fresh request and
	/// CurrentContentLink is resolved again. Authorize limits every action to the four listed
	/// roles.
	/// </summary>
	[IFrameComponent(Url = "UrlTab", ReloadOnContextChange = true, PlugInAreas = "/episerver/cms/assets", Categories = "cms",
		MinHeight = 400, MaxHeight = 650, SortOrder = 201,
		Title = "SEO Toolbox URLs",
		Description = "Shows the current page URLs.",
		IsAvailableForUserSelection = true
	 )]
	[Authorize(Roles = "Administrators,WebAdmins,WebEditors,SEOGroup")]
	public class UrlTabController : Controller
	{
		protected UrlTabViewModel ViewModel { get; set; }
		/// <summary>
		/// Chosen per request by SetAppropriateUrlTabViewHandler; stays null when no registered
		/// handler has a matching or empty Name.
		/// </summary>
		public IUrlTabViewHandler ViewHandler { get; set; }
		private ContentReference _currentLink;
		public ContentReference CurrentContentLink
		{
			// Tries the routed content link, then the id query parameter, then the start page,
			// then the root page. It stops at the first non-empty one and caches it. E.g. with no
			// routed content and ?id=42 the result is content 42, and later reads return it
			// without any lookup.
			get
			{
				if (ContentReference.IsNullOrEmpty(_currentLink))
				{
					_currentLink = ServiceLocator.Current.GetInstance<IContentRouteHelper>().ContentLink;
					if (ContentReference.IsNullOrEmpty(_currentLink)) ContentReference.TryParse(_httpContextAccessor.HttpContext.Request.Query["id"], out _currentLink);
					if (ContentReference.IsNullOrEmpty(_currentLink))
					{
						_currentLink = ContentReference.StartPage;
						if (ContentReference.IsNullOrEmpty(_currentLink)) _currentLink = ContentReference.RootPage;
					}
				}
				return _currentLink;
			}
			set
			{
				_currentLink = value;
			}
		}

		private readonly IHttpContextAccessor _httpContextAccessor;

		public UrlTabController(IHttpContextAccessor httpContextAccessor)
		{
			this._httpContextAccessor = httpContextAccessor;
		}

		[HttpGet]
		public ActionResult Index()
		{
			SetAppropriateUrlTabViewHandler();
			Init();
			CheckLicense();
			ViewModel.pnlUrlsNotGeneratedVisible = !GlobalSettings.SeoManagerShouldHandleRequests;
			ViewModel.btnAddCanonicalUrlEnabled = GlobalSettings.SeoManagerShouldHandleRequests;
			return View(ViewModel);
		}

		/// <summary>
		/// Normalises the posted URL and adds it as a canonical URL of the current content in the
		/// selected language, unless it already exists for the current site. It then rebuilds the
		/// view; on a duplicate the view carries an alert script instead.
		/// </summary>
		[HttpPost]
		public ActionResult btnSaveUrlClick(UrlTabViewModel viewModel)
        {
			SetAppropriateUrlTabViewHandler();
			// An empty box binds as null and is taken as "". The value is trimmed
			// and lower-cased before segment generation, e.g. " About-Us " becomes "about-us".
			var newUrl = (viewModel.txtRequestUrl ?? "").Trim().ToLower();
			// Allowed characters passed to the segment generator: letters of any script, digits,
			// slash, hyphen, underscore, tilde, dot and dollar.
			var options = new EPiServer.Web.UrlSegmentOptions();
			options.ValidCharacters = @"\p{L}0-9/\-_~\.\$";
			newUrl = ServiceLocator.Current.GetInstance<EpiUrlSegmentGenerator>().Create(newUrl, options);
			// Guarantees a leading slash, e.g. "about-us" becomes "/about-us"; an already rooted
			// value is left as is.
			if (!newUrl.StartsWith("/"))
				newUrl = "/" + newUrl;

			bool urlAlreadyExists = false;
			var pageId = CurrentContentLink.ID.ToString(CultureInfo.InvariantCulture);
			// The existence check and the add both use the current site name and the posted
			// language; ignoreExpired is false.
			if (!ViewHandler.UrlExist(newUrl, SiteDefinition.Current.Name, viewModel.SelectedLanguage, false))
				ViewHandler.AddCanonicalUrl(newUrl, pageId, viewModel.SelectedLanguage, SiteDefinition.Current.Name);
			else
				urlAlreadyExists = true;

			Init();
			CheckLicense();
			if (urlAlreadyExists)
				ViewModel.Popupscript = "<script language='javascript'>alert('" + String.Format(ViewModel.UrlAlreadyExistsErrorMessage, newUrl) + "')</script>";
			// After a post the list leaves out entries with a null Language, as Init does for Index.
			ViewModel.rptCanonicalUrls = ViewModel.CanonicalUrls.Where(url => url.Language != null).ToList();
			ViewModel.pnlUrlsNotGeneratedVisible = !GlobalSettings.SeoManagerShouldHandleRequests;
			ViewModel.btnAddCanonicalUrlEnabled = GlobalSettings.SeoManagerShouldHandleRequests;
			return View(ViewModel);
		}

		[HttpPost]
		public ActionResult btnRemoveClick(UrlTabViewModel viewModel)
        {
			SetAppropriateUrlTabViewHandler();
			// Convert.ToInt32 gives 0 for a null argument and throws FormatException for
			// non-numeric text.
			ViewHandler.UpdateUrlToPrevious(Convert.ToInt32(viewModel.CommandArgument));
			Init();
			CheckLicense();
			ViewModel.rptCanonicalUrls = ViewModel.CanonicalUrls.Where(url => url.Language != null).ToList();
			ViewModel.pnlUrlsNotGeneratedVisible = !GlobalSettings.SeoManagerShouldHandleRequests;
			ViewModel.btnAddCanonicalUrlEnabled = GlobalSettings.SeoManagerShouldHandleRequests;
			return View(ViewModel);
		}

		/// <summary>
		/// For unsupported content only the unsupported placeholder is shown, and rptCanonicalUrls
		/// is left as the handler returned it. Otherwise the URL placeholder is shown and the list
		/// holds only canonical URLs that have a language.
		/// </summary>
		private void Init()
		{
			ViewModel = ViewHandler.GetDefaultView(CurrentContentLink);
			if (ViewModel.UnsupportedContentType)
			{
				ViewModel.phUnsupportedContentTypeIsVisible = true;
				ViewModel.phUrlInfoForPageIsVisible = false;
			}
			else
			{
				ViewModel.phUnsupportedContentTypeIsVisible = false;
				ViewModel.phUrlInfoForPageIsVisible = true;
				ViewModel.rptCanonicalUrls = ViewModel.CanonicalUrls.Where(
					url => url.Language != null).ToList();
			}
		}

		/// <summary>
		/// Reading CurrentContentLink here is what first resolves and caches the content link for
		/// the request.
		/// </summary>
		protected void SetAppropriateUrlTabViewHandler()
        {
			var tabViewHandlers = ServiceLocator.Current.GetAllInstances<IUrlTabViewHandler>();

			if (CurrentContentLink != null && CurrentContentLink.ProviderName != null)
			{
				// Any exception while matching falls back to the handler with an empty Name.
				try
				{
					IUrlTabViewHandler matchingHandler = tabViewHandlers.FirstOrDefault(s => s.Name == CurrentContentLink.ProviderName);
					// When no handler matches the provider name, the handler with an empty Name is used.
					ViewHandler = matchingHandler ?? tabViewHandlers.FirstOrDefault(s => s.Name == "");
				}
				catch
				{
					ViewHandler = tabViewHandlers.FirstOrDefault(s => s.Name == "");
				}
			}
			else
			{
				ViewHandler = tabViewHandlers.FirstOrDefault(s => s.Name == "");
			}
		}

		/// <summary>
		/// Must run after Init, since it edits the current ViewModel. When unlicensed it shows the
		/// license panel with "UnlicensedVersion - provider error", disables both buttons and
		/// clears LicenseOK.
		/// </summary>
		protected void CheckLicense()
		{
			if (!LicensingProvider.LicenseIsValid)
			{
				ViewModel.pnlLicenseVisible = true;
				ViewModel.errorMessage = string.Format("{0} - {1}", Constants.UnlicensedVersion, LicensingProvider.ErrorMessage);
				ViewModel.btnAddCanonicalUrlEnabled = false;
				ViewModel.btnSaveUrlEnabled = false;
				ViewModel.LicenseOK = false;

			}
			else
			{
				ViewModel.pnlLicenseVisible = false;
			}

			// Appended after a line break only for unsupported content and only when the message
			// has visible text.
			if (ViewModel.phUnsupportedContentTypeIsVisible && !string.IsNullOrWhiteSpace(LicensingProvider.EpiServerCommerceNotSupportedMessage))
			{
				ViewModel.UnsupportedContentTypeMessage += "<br/>" + LicensingProvider.EpiServerCommerceNotSupportedMessage;
			}
		}
	}
}
