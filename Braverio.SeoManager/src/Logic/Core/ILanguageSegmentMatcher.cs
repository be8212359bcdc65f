namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Given a segment of the URL (assumed to be a language segment)
    /// returns language id if it is supported, false otherwise.
    /// </summary>
    public interface ILanguageSegmentMatcher
    {
        bool TryGetLanguageId(string urlSegment, out string languageId);
        /// <summary>
        /// Reverse of TryGetLanguageId: maps a language id to its url segment and returns false
        /// when none is known.
        /// </summary>
        bool TryGetLanguageUrlSegment(string languageId, out string urlSegment);
    }
}
