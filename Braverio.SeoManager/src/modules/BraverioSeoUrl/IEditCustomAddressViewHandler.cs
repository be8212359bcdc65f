/*
 * Backs custom address editing: builds or fills view models by site and URL id, creates records
 * with AddUrlData and changes them with UpdateUrlData.
 */
using EPiServer.Web.Routing;
using EPiServer.ServiceLocation;
using EPiServer;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface IEditCustomAddressViewHandler
    {
        /// <summary>
        /// urlId is a string here but an int in the update and lookup methods.
        /// </summary>
        EditCustomAddressViewModel GetDefaultViewModel(string siteId, string urlId);

        void FillDefaultViewModel(string siteId, string urlId, EditCustomAddressViewModel ViewModel);

        void AddUrlData(string requestUrl, string redirectUrl, string nodeId, string language, string siteId, string providerName, bool preserveQueryStrings);

        void UpdateUrlData(int urlId, string redirectUrl, string nodeId, string language, string siteId, bool preserveQueryStrings);
        UrlData GetUrlData(int urlId);
    }
}
