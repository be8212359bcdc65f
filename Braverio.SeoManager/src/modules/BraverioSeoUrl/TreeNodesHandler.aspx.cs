/*
 * Declares one method returning a string response for an id and language.
 */
namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    public interface ITreeNodesHandler
    {
        string GetResponse(string id, string language);
    }
}
