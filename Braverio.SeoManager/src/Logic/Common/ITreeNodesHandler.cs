/*
 * Produces a string response for a tree node id and language; Name identifies the handler.
 */
namespace Braverio.SeoManager.Logic.Common
{
	public interface ITreeNodesHandler
	{
		string GetResponse(string id, string language);

		string Name { get; }
	}
}
