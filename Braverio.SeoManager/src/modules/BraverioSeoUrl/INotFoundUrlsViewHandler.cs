/*
 * Backs the 404 URL view: builds default or keyword-filtered models, with a total through out, and
 * deletes entries by id, provider, or provider and language.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface INotFoundUrlsViewHandler
    {
        NotFoundUrlsViewModel GetDefaultViewModel(string site, string language);

        /// <summary>
        /// Unlike the gone view, takes no provider name.
        /// </summary>
        NotFoundUrlsViewModel GetFilteredViewModel(string site, string keywords, string language, int maxHits, out int totalNumber, int skip);

        void DeleteUrlData(int urlId);
        void DeleteAll404URLs(string pageProvider, string siteId = null);

        void DeleteAll404URLsInSelectedLanguage(string pageProvider, string language, string siteId = null);

    }
}
