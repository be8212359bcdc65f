/*
 * Loads the meta-data edit view by URL id, type and site, and applies submitted form state,
 * returning an int.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface IEditMetaDataViewHandler
    {
        EditMetaDataViewModel GetDefaultViewModel(int urlId, int urlType, string siteId);

        int UpdateViewModel(EditMetaDataFormState formState);
    }
}
