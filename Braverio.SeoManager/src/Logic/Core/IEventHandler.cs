using EPiServer.Core;

namespace Braverio.SeoManager.Logic.Core
{
	/// <summary>
	/// Hooks for content lifecycle events: archive, publish and move.
	/// </summary>
	public interface IEventHandler
    {
        /// <summary>
        /// Archive the urls for a specific page
        /// </summary>
        /// <param name="contentLink">Reference to the page to archive</param>
        void ArchivePage(ContentReference contentLink);
        void PublishObject(ContentReference contentReference, IContent content);

        void MoveObject(ContentReference contentReference);
    }
}
