/*
 * Backs the custom 301 URL view: builds its model per site and deletes entries by id, per
 * provider, or per provider and language.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface ICustomUrlsViewHandler
    {
        CustomUrlsViewModel GetDefaultViewModel(string siteId);

        void DeleteUrlData(int urlId);

        void DeleteAllCustom301URLs(string pageProvider, string siteId = null);

        void DeleteAllCustom301URLsInSelectedLanguage(string pageProvider, string language, string siteId = null);

    }
}
