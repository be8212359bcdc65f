/*
 * Backs the URL tab for one content item: builds its view from a ContentReference, adds canonical
 * URLs, sets a URL back to its previous value by id, and checks URL existence.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface IUrlTabViewHandler
	{
        string Name { get; }

        UrlTabViewModel GetDefaultView(ContentReference contentReference);

        void AddCanonicalUrl(string requestUrl, string nodeId, string language, string siteId);

        void UpdateUrlToPrevious(int urlId);

        bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false);
    }
}
