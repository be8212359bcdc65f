/*
 * Returns URL records for a sitemap, limited to the given languages; Name identifies the provider.
 */
using System.Collections.Generic;

namespace Braverio.SeoManager.Logic.Core
{
	using Logic.Data;

    public interface ISitemapProvider
	{
		IEnumerable<UrlData> GetSitemap(List<string> onlyThisLanguages);

		string Name { get; }
	}
}
