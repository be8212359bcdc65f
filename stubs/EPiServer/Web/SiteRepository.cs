// Stand-in for the EPiServer CMS 12 site definition and language branch repositories, over the sites and
// languages of content.json; saving a site raises SiteDefinitionChanged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core.Internal;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;

namespace EPiServer.Web.Internal
{
    [ServiceConfiguration(typeof(ISiteDefinitionRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    [ServiceConfiguration(typeof(ILanguageBranchRepository), Lifecycle = ServiceInstanceScope.Singleton)]
    public class SiteRepository : ISiteDefinitionRepository, ILanguageBranchRepository
    {
        private readonly object _lock = new object();
        private List<SiteDefinition> _sites;
        /// <summary>
        /// The language branches are read once and never change. Unlike the CMS repository, this
        /// stub has no way to save or delete them.
        /// </summary>
        private readonly List<LanguageBranch> _languages;

        public SiteRepository(ContentFile file)
        {
            _sites = file.Sites.Select(s => s.CreateWritableClone()).ToList();
            _languages = file.Languages.ToList();
        }

        public event EventHandler<SiteDefinitionEventArgs> SiteDefinitionChanged;

        public IEnumerable<SiteDefinition> List() { lock (_lock) return _sites.ToArray(); }

        public SiteDefinition Get(Guid id) => List().FirstOrDefault(s => s.Id == id);

        public SiteDefinition Get(string name) => List().FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

        public SiteDefinition ForHost(string host)
        {
            var sites = List();
            if (!string.IsNullOrEmpty(host))
            {
                var bare = host.Split(':')[0];
                var match = sites.FirstOrDefault(s => s.Hosts.Any(h => string.Equals(h.Name, host, StringComparison.OrdinalIgnoreCase)))
                            ?? sites.FirstOrDefault(s => s.Hosts.Any(h => string.Equals(h.Name, bare, StringComparison.OrdinalIgnoreCase)));
                if (match != null) return match;
            }
            return sites.FirstOrDefault(s => s.Hosts.Any(h => h.Name == HostDefinition.WildcardHostName)) ?? sites.FirstOrDefault();
        }

        /// <summary>The language of the host (name or name:port) in the site, or null when it has none.</summary>
        public static CultureInfo HostLanguage(SiteDefinition site, string host)
        {
            if (site == null) return null;
            var bare = (host ?? "").Split(':')[0];
            var match = site.Hosts.FirstOrDefault(h => string.Equals(h.Name, host, StringComparison.OrdinalIgnoreCase))
                        ?? site.Hosts.FirstOrDefault(h => string.Equals(h.Name, bare, StringComparison.OrdinalIgnoreCase))
                        ?? site.Hosts.FirstOrDefault(h => h.Name == HostDefinition.WildcardHostName);
            return match?.Language;
        }

        public void Save(SiteDefinition site)
        {
            if (site == null) throw new ArgumentNullException(nameof(site));
            var stored = site.CreateWritableClone();
            if (stored.Id == Guid.Empty) stored.Id = Guid.NewGuid();
            SiteDefinition previous;
            lock (_lock)
            {
                previous = _sites.FirstOrDefault(s => s.Id == stored.Id);
                var sites = _sites.ToList();
                if (previous == null) sites.Add(stored); else sites[sites.IndexOf(previous)] = stored;
                _sites = sites;
            }
            site.Id = stored.Id;
            SiteDefinitionChanged?.Invoke(this, new SiteDefinitionEventArgs(stored, previous));
        }

        public IList<LanguageBranch> ListEnabled() => _languages.Where(l => l.Enabled).OrderBy(l => l.SortIndex).ToList();
        public IList<LanguageBranch> ListAll() => _languages.OrderBy(l => l.SortIndex).ToList();
        public LanguageBranch Load(string languageID) => _languages.FirstOrDefault(l => string.Equals(l.LanguageID, languageID, StringComparison.OrdinalIgnoreCase));
        public LanguageBranch Load(CultureInfo language) => Load(language?.Name);
    }
}
