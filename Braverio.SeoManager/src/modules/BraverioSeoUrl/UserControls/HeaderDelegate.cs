/*
 * Delegate for handlers that receive the selected site as a string.
 */
namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
	public delegate void HeaderDelegate(string selectedSite);
}
