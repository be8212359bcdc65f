namespace Braverio.SeoManager.Logic.Core
{
    using Common.Configuration;
    using Data;
    using EPiServer;
    using EPiServer.Core;
    using EPiServer.Web;

    public interface IUrlFormatter
    {
	    /// <summary>
	    /// By default the language tag is removed; masterLanguageId and contentReference are optional.
	    /// </summary>
	    UrlBuilder ToDefaultUrlFormat(UrlBuilder url, bool removeDefaultLanguageTag = true, string masterLanguageId = null, ContentReference contentReference = null);
	    string BeautifyUrlSegment(string name);
	    /// <summary>
	    /// The UrlData overload returns bool, while the others return the shortened string.
	    /// </summary>
	    bool RemoveProtocolAndHost(UrlData url);
        string RemoveProtocolAndHost(UrlBuilder url);
        string RemoveProtocolAndHost(string url);
    }
}
