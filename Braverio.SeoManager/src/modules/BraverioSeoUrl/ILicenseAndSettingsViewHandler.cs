/*
 * Backs license and settings: builds the model for a selected site, saves settings from it
 * returning a string, counts URLs overall and per HTTP status, and deletes site-tree URLs.
 */
using System.Collections.Generic;
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic;
using Braverio.SeoManager.Logic.Core;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface ILicenseAndSettingsViewHandler
    {
        LicenseAndSettingsViewModel GetDefaultViewModel(string selectedSite);

        bool DeleteSiteTreeUrls();

        List<HttpStatusCount> GetHttpStatusCount();

        string SaveSettings(LicenseAndSettingsViewModel viewModel);

        int GetAllUrlsCount();

        void TranslateSaveMessages(LicenseAndSettingsViewModel viewModel);
    }
}
