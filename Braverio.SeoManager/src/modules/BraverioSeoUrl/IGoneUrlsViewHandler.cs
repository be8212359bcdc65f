/*
 * Backs the 410 URL view: builds full or keyword-filtered models with the total count returned
 * through out, and deletes entries by id, provider, or provider and language.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface IGoneUrlsViewHandler
    {
        GoneUrlsViewModel GetDefaultViewModel(string site, string language, int maxHits, out int totalNumber, string providerName);
        /// <summary>
        /// Overload without hit limit, provider or total count.
        /// </summary>
        GoneUrlsViewModel GetDefaultViewModel(string site, string language);

        GoneUrlsViewModel GetFilteredViewModel(string site, string keywords, string language, int maxHits, out int totalNumber, int skip, string providerName);

        void DeleteUrlData(int urlId);

        void DeleteAll410URLs(string pageProvider, string siteId = null);

        void DeleteAll410URLsInSelectedLanguage(string pageProvider, string language, string siteId = null);

    }
}
