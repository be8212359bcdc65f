// Stand-in for EPiServer.UrlBuilder: a mutable URL (optional scheme/host, path, live query collection).
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

namespace EPiServer
{
    public class UrlBuilder
    {
        public UrlBuilder(string url) { Parse(url ?? ""); }

        public UrlBuilder(Uri uri) { Parse(uri?.OriginalString ?? ""); }

        public UrlBuilder(UrlBuilder url)
        {
            Scheme = url.Scheme; Host = url.Host; Port = url.Port; Path = url.Path; Fragment = url.Fragment;
            QueryCollection = new NameValueCollection(url.QueryCollection);
        }

        public string Scheme { get; set; }
        public string Host { get; set; }
        public int Port { get; set; } = -1;
        public string Path { get; set; }
        public string Fragment { get; set; }

        /// <summary>The query parameters; changes show in <see cref="Query"/> and <see cref="ToString"/>.</summary>
        public NameValueCollection QueryCollection { get; private set; } = new NameValueCollection();

        /// <summary>The query with its leading "?", or "" when there is none.</summary>
        public string Query
        {
            get
            {
                var parts = QueryCollection.AllKeys.SelectMany(k => (QueryCollection.GetValues(k) ?? new string[] { null })
                    .Select(v => k == null ? HttpUtility.UrlEncode(v) : v == null ? HttpUtility.UrlEncode(k) : HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(v)));
                var query = string.Join("&", parts);
                return query.Length == 0 ? "" : "?" + query;
            }
            set { QueryCollection = ParseQuery(value); }
        }

        public bool IsAbsolute => !string.IsNullOrEmpty(Host);

        public Uri Uri => IsAbsolute ? new Uri(ToString(), UriKind.Absolute) : new Uri(ToString(), UriKind.Relative);

        public void MergeQueryCollection(NameValueCollection collection)
        {
            if (collection == null) return;
            foreach (var key in collection.AllKeys) QueryCollection[key] = collection[key];
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            if (IsAbsolute)
            {
                sb.Append(Scheme ?? "http").Append("://").Append(Host);
                if (Port > 0 && !((Scheme == "http" && Port == 80) || (Scheme == "https" && Port == 443))) sb.Append(':').Append(Port);
            }
            sb.Append(Path).Append(Query);
            if (!string.IsNullOrEmpty(Fragment)) sb.Append('#').Append(Fragment.TrimStart('#'));
            return sb.ToString();
        }

        public static implicit operator string(UrlBuilder url) => url?.ToString();

        private void Parse(string url)
        {
            var hash = url.IndexOf('#');
            if (hash >= 0) { Fragment = url.Substring(hash + 1); url = url.Substring(0, hash); }
            var question = url.IndexOf('?');
            if (question >= 0) { QueryCollection = ParseQuery(url.Substring(question)); url = url.Substring(0, question); }
            var scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme > 0 && url.Substring(0, scheme).All(char.IsLetter))
            {
                Scheme = url.Substring(0, scheme).ToLowerInvariant();
                var rest = url.Substring(scheme + 3);
                var slash = rest.IndexOf('/');
                var authority = slash < 0 ? rest : rest.Substring(0, slash);
                url = slash < 0 ? "/" : rest.Substring(slash);
                var colon = authority.LastIndexOf(':');
                if (colon > 0 && int.TryParse(authority.Substring(colon + 1), out var port)) { Port = port; authority = authority.Substring(0, colon); }
                else Port = Scheme == "https" ? 443 : 80;
                Host = authority;
            }
            Path = url;
        }

        private static NameValueCollection ParseQuery(string query)
        {
            var result = new NameValueCollection();
            foreach (var pair in (query ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                if (eq < 0) result.Add(HttpUtility.UrlDecode(pair), null);
                else result.Add(HttpUtility.UrlDecode(pair.Substring(0, eq)), HttpUtility.UrlDecode(pair.Substring(eq + 1)));
            }
            return result;
        }
    }
}
