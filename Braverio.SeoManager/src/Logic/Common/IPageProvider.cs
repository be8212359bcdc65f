/*
 * Single method returning a PageProviderMenuItem that describes a page provider.
 */
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.Common
{
	public interface IPageProvider
	{
		PageProviderMenuItem GetProviderMenuItem();
	}
}
