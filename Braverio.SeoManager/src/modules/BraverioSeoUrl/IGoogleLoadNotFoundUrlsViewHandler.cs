/*
 * Declares three view-handler operations: a default view model, a bulk commit of UrlData items,
 * and converting URL strings to UrlData.
 */
using System.Collections.Generic;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface IGoogleLoadNotFoundUrlsViewHandler
    {
        GoogleLoadNotFoundUrlsViewModel GetDefaultViewModel();
        CommitBulkLoadResponse CommitBulkLoad(IEnumerable<UrlData> items);
        List<UrlData> ConvertToUrlDatas(List<string> urls, string language, string siteId, string providerName);
    }
}
