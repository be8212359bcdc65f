/*
 * Builds the header view model and toggles error display on a given model through RevealError's
 * flag.
 */
using EPiServer;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic;
using Braverio.SeoManager.Logic.Core;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public interface IHeaderViewHandler
    {
        HeaderViewModel GetDefaultViewModel();

        void RevealError(bool reveal, HeaderViewModel model);
    }
}
