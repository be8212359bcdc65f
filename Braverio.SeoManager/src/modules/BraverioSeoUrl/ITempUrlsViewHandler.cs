/*
 * Backs the temporary 302 URL view: builds its model per site and deletes entries by id, per
 * provider, or per provider and language.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface ITempUrlsViewHandler
    {
        TempUrlsViewModel GetDefaultViewModel(string siteId);

        void DeleteUrlData(int urlId);

        void DeleteAllTemp302URLs(string pageProvider, string siteId = null);

        void DeleteAllTemp302URLsInSelectedLanguage(string pageProvider, string language, string siteId = null);

    }
}
