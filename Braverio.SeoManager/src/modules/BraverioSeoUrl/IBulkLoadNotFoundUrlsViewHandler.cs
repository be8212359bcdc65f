/*
 * Supports bulk import of not-found URLs: form state goes through BulkLoad, RedirectionPair lists
 * become UrlData via ConvertToUrlDatas, and CommitBulkLoad takes UrlData items.
 */
using System.Collections.Generic;
using EPiServer;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Braverio.SeoManager.Logic;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface IBulkLoadNotFoundUrlsViewHandler
    {
        BulkLoadNotFoundUrlsViewModel GetDefaultViewModel();

        BulkLoadResponse BulkLoad(BulkLoadNotFoundUrlsFormState formState, string siteId, bool blnAllowAbsolute);

        CommitBulkLoadResponse CommitBulkLoad(IEnumerable<UrlData> items);

        /// <summary>
        /// All pairs in one call share the same language, site, provider, URL type and flags.
        /// </summary>
        List<UrlData> ConvertToUrlDatas(List<RedirectionPair> urls, string language, string siteId, string providerName, string urlType, bool importRedirectedTo, bool mapToExistingPages, bool preserveQueryStrings);

        string TranslateImportSuccess();
    }
}
