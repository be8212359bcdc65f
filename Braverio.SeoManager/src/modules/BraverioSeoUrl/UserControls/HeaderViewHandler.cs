using System.Collections.Generic;
using System.Linq;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;
using Braverio.SeoManager.Licensing;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    [ServiceConfiguration(typeof(IHeaderViewHandler))]
    public class HeaderViewHandler : BaseAdminPageViewHandler, IHeaderViewHandler
    {
        private readonly IEnumerable<IPageProvider> _pageProviders;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public HeaderViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService,
            IEnumerable<IPageProvider> pageProviders, IHttpContextAccessor httpContextAccessor) : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            _pageProviders = pageProviders;
            _httpContextAccessor = httpContextAccessor;
        }

        public HeaderViewModel GetDefaultViewModel()
        {
            var model = new HeaderViewModel { MenuItems = GetMenuItems(), ErrorMessage = GetLicenseMessage() };
            // The "site tree not generated" message appears only while the SEO manager is
            // inactive.
            RevealError(!GlobalSettings.SeoManagerIsActive, model);
            return model;
        }

        public void RevealError(bool reveal, HeaderViewModel model)
        {
            // Null clears the message.
            model.SiteTreeNotGeneratedErrorMessage = reveal ? Translate("sitetreenotgenerated", Global) : null;
        }

        /// <summary>
        /// One item per page provider when there is more than one; the one the request's "pn"
        /// names is selected, the CMS pages' one ("") when there is none.
        /// </summary>
        private List<PageProviderMenuItem> GetMenuItems()
        {
            // With fewer than two page providers there is no menu, and null is returned.
            if (_pageProviders.Count() < 2) return null;
            var menuItems = _pageProviders.Select(p => p.GetProviderMenuItem()).ToList();
            // Without a current HttpContext, pn is null and the item with provider name "" is
            // selected. If no item matches, none is selected.
            string pn = _httpContextAccessor.HttpContext?.Request.Query[Constants.ProviderNameKey];
            var selectedItem = menuItems.FirstOrDefault(m => m.ProviderName == (pn ?? ""));
            if (selectedItem != null) selectedItem.Selected = true;
            return menuItems;
        }

        /// <summary>
        /// Unlicensed, the message always shows, prefixed with the unlicensed notice.
        /// </summary>
        private static string GetLicenseMessage()
        {
            // With a valid license, ErrorMessage is returned without the prefix.
            string errorMessage = LicensingProvider.LicenseIsValid
                ? LicensingProvider.ErrorMessage
                : string.Format("{0} - {1}", Constants.UnlicensedVersion, LicensingProvider.ErrorMessage);
            if (!string.IsNullOrWhiteSpace(LicensingProvider.EpiServerCommerceNotSupportedMessage))
            {
                // The commerce notice is appended directly, with no separator.
                errorMessage += LicensingProvider.EpiServerCommerceNotSupportedMessage;
            }
            return errorMessage;
        }
    }
}
