/*
 * Backs the site tree view: builds its model per site, then yields a model with a node selected by
 * id and language or with the selection cleared, deletes URL data and translates keywords.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
	public interface ISiteTreeViewHandler
	{
        string Name { get; }

        SiteTreeViewModel GetDefaultViewModel(string siteId);

        SiteTreeViewModel PopulateSelectedNode(SiteTreeViewModel model, string nodeId, string language);

        SiteTreeViewModel ClearSelectedNode(SiteTreeViewModel model);

        void DeleteUrlData(int nodeId);

        string TranslateKeyword(string keyword);
    }
}
