/*
 * Maps a request host name to the language set on the matching host definition. The nested
 * HostLanguageMap keeps a reference to its resolver and reads every site definition again on each
 * indexer access, so changes to sites apply on the next lookup.
 */
using System;
using System.Linq;
using EPiServer.Web;

namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// The languages the sites' host definitions give their host names.
    /// </summary>
    public class HostLanguageResolver
    {
        private readonly ISiteDefinitionRepository _siteDefinitionRepository;

        public HostLanguageResolver(ISiteDefinitionRepository siteDefinitionRepository)
        {
            _siteDefinitionRepository = siteDefinitionRepository;
            HostLanguageMappings = new HostLanguageMap(this);
        }

        public HostLanguageMap HostLanguageMappings { get; }

        /// <summary>
        /// Host name (with or without port) to language id; null for a host with no language.
        /// </summary>
        public class HostLanguageMap
        {
            private readonly HostLanguageResolver _resolver;

            internal HostLanguageMap(HostLanguageResolver resolver)
            {
                _resolver = resolver;
            }

            public string this[string host]
            {
                get
                {
                    // Hosts of all sites are pooled, so the first match wins regardless of which
                    // site it belongs to.
                    var hosts = _resolver._siteDefinitionRepository.List().SelectMany(s => s.Hosts).ToList();
                    var bare = host.Split(':')[0];
                    // Precedence is the exact host with its port, then the host with the port
                    // stripped (both case-insensitive), then the wildcard "*". For example,
                    // "shop:8080" tries "shop:8080", then "shop", then "*".
                    var match = hosts.FirstOrDefault(h => string.Equals(h.Name, host, StringComparison.OrdinalIgnoreCase))
                                ?? hosts.FirstOrDefault(h => string.Equals(h.Name, bare, StringComparison.OrdinalIgnoreCase))
                                ?? hosts.FirstOrDefault(h => h.Name == "*");
                    // Null when no host matches or the matched host has no language.
                    return match?.Language?.Name;
                }
            }
        }
    }
}
