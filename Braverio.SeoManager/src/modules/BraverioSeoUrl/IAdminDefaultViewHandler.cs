/*
 * Backs the admin start view: builds its view model, decides whether to send the user to license
 * and settings, counts all URLs, deletes site-tree URLs with a bool outcome, and activates the
 * module.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic;
using Braverio.SeoManager.Models.Domain;
using EPiServer.Cms.Shell.UI.Rest;
using EPiServer.Cms.Shell.UI.Rest.Models;
using EPiServer.Web;
using System.Xml.Serialization;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Presentation;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
	public interface IAdminDefaultViewHandler
    {
        AdminDefaultViewModel GetDefaultViewModel();

        bool ShouldRedirectToLicenseAndSettings();

        bool DeleteSiteTreeUrls();

        int GetAllUrlsCount();

        void ActivateSeoManager();
    }
}
