/*
 * Builds the view model for one UrlData's metadata table. The extension rows come from the URL
 * provider by ID, and the two column labels come from Translate. The constructor sets
 * BaseTranslationPath to "/pages/notfoundurl/".
 */
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class TableMetaDataViewHandler : BaseAdminPageViewHandler, ITableMetaDataViewHandler
    {
        public TableMetaDataViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter,
            ISiteProvider siteProvider, IContentService contentService) :
            base(adminManager, urlProvider, urlFormatter, siteProvider, contentService) =>
            BaseTranslationPath = "/pages/notfoundurl/";

        public TableMetaDataViewModel GetDefaultViewModel(int urlDataId)
        {
            // The urlDataId is passed straight to the provider; the labels use the keys "name" and
            // "value".
            return new TableMetaDataViewModel
            {
                DataExtensions = UrlProvider.GetUrlDataExtensions(urlDataId),
                Name = Translate("name"),
                Value = Translate("value")
            };
        }
    }
}
