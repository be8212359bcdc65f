using System;
using System.Linq;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Matches URL segments to the enabled languages' URL segments.
    /// </summary>
    [ServiceConfiguration(typeof(ILanguageSegmentMatcher))]
    public class LanguageSegmentMatcher : ILanguageSegmentMatcher
    {
        private readonly ILanguageBranchRepository _languageBranchRepository;

        public LanguageSegmentMatcher(ILanguageBranchRepository languageBranchRepository)
        {
            _languageBranchRepository = languageBranchRepository;
        }

        private static string Segment(LanguageBranch language)
        {
            // A language with no URL segment is matched by its language ID.
            return string.IsNullOrEmpty(language.URLSegment) ? language.LanguageID : language.URLSegment;
        }

        public bool TryGetLanguageId(string urlSegment, out string languageId)
        {
            // Only enabled languages are considered, ignoring case. If two share a segment, the
            // first listed wins.
            languageId = _languageBranchRepository.ListEnabled()
                .FirstOrDefault(l => string.Equals(Segment(l), urlSegment, StringComparison.OrdinalIgnoreCase))?.LanguageID;
            return languageId != null;
        }

        public bool TryGetLanguageUrlSegment(string languageId, out string urlSegment)
        {
            var language = _languageBranchRepository.ListEnabled()
                .FirstOrDefault(l => string.Equals(l.LanguageID, languageId, StringComparison.OrdinalIgnoreCase));
            // An unknown or disabled language gives false and a null segment.
            urlSegment = language == null ? null : Segment(language);
            return urlSegment != null;
        }
    }
}
