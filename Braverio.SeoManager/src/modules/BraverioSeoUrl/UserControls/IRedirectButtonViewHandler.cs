/*
 * Declares one method supplying the default RedirectButtonViewModel.
 */
namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public interface IRedirectButtonViewHandler
	{
		RedirectButtonViewModel GetDefaultViewModel();
	}
}
