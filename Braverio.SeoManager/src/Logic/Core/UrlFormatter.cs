using EPiServer;
using EPiServer.DataAbstraction;
using EPiServer.Globalization;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using EPiServer.Core;

namespace Braverio.SeoManager.Logic.Core
{    
    /// <summary>
    /// Registered as the IUrlFormatter service; the parameterless constructor leaves the language
    /// matcher null, so RemoveDefaultLanguage needs the injecting constructor.
    /// </summary>
    [ServiceConfiguration(ServiceType = typeof(IUrlFormatter))]
    public class UrlFormatter : IUrlFormatter
    {
        private readonly ILanguageSegmentMatcher _languageMatcher;

        public UrlFormatter(ILanguageSegmentMatcher languageMatcher)
        {
            _languageMatcher = languageMatcher;
        }

        public UrlFormatter()
        {
        }

        /// <summary>
        /// Sanitizes url names, removing friendly url unfriendly chars like dots, path separators, etc..
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public string BeautifyUrlSegment(string name)
        {
            // Order matters: invalid characters become the replacement character first, then
            // removable ones are dropped, then runs of dashes collapse to one. For example "a..b"
            // with "-" as replacement gives "a--b", then "a-b".
            var beautifyUrlSegment = Regex.Replace(name, UrlRewriterSettings.InvalidCharsRegexPattern, UrlRewriterSettings.ReplacementChar);
            beautifyUrlSegment = Regex.Replace(beautifyUrlSegment, UrlRewriterSettings.InvalidCharsToRemoveRegexPattern, "");
            beautifyUrlSegment = Regex.Replace(beautifyUrlSegment, "[-]{2,}", "-");

            // Remove last dash if any
            if (beautifyUrlSegment.EndsWith("-") && beautifyUrlSegment != "-")
            {
                beautifyUrlSegment = beautifyUrlSegment.Substring(0, beautifyUrlSegment.Length - 1);
            }

            return beautifyUrlSegment.ToLower();
        }

        /// <summary>
        /// Cached once per process; languages enabled later are not picked up. Entries look like
        /// "/en/".
        /// </summary>
        private static List<string> FormattedLanguages;
        private static List<string> GetLanguages()
        {
            if (FormattedLanguages == null)
            {
                FormattedLanguages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled().Select(l => "/"+l.LanguageID+"/").ToList();
            }
            return FormattedLanguages;
        }
        
        /// <summary>
        /// Gets the default language URL format.
        /// </summary>
        /// <param name="url">The ASP.NET configured URL map.</param>
        /// <param name="removeDefaultLanguageTag">Tells us if we want to remove the default language tag or not.</param>
        /// <param name="masterLanguageId"></param>
        /// <param name="contentReference">ContentReference</param>
        /// <returns></returns>
        public UrlBuilder ToDefaultUrlFormat(UrlBuilder url, bool removeDefaultLanguageTag = true, string masterLanguageId = null, ContentReference contentReference = null)
        {

            UrlBuilder builder = new UrlBuilder(url);

            // The checks below compare against "/xx/" prefixes, so the path must start with a
            // slash.
            builder.Path = AddStartingSlash(builder.Path);


            if (GlobalSettings.UseEPiSimpleUrlAsMasterUrl)
            {
                // Route returns null for content that is not a page route, such as media.
                var page = UrlResolver.Current.Route(builder); //Nullable if its a media file ex
                if (page != null)
                {
                    PageData pd = page as PageData;
                    if (pd != null && !string.IsNullOrWhiteSpace(pd.ExternalURL))
                    {
                        bool isHandledInLanguageLoop = false;
                        // Every matching language prefix rewrites the path, so the last match in
                        // the list wins.
                        foreach (var l in GetLanguages()) {
                            if (builder.Path.StartsWith(l))
                            {
                                isHandledInLanguageLoop = true;
                                builder.Path = l + pd.ExternalURL;
                            }       
                        }
                        if (!isHandledInLanguageLoop)
                        {
                            //Not in the languages
                            builder.Path = "/" + pd.ExternalURL;                  
                        }
                        
                    }
                }
            }

            if (removeDefaultLanguageTag)
            {
                // Without an explicit master language, the host's language decides which prefix
                // counts as default.
                if (masterLanguageId == null)
                    masterLanguageId = LanguageSelection.GetLanguageFromHost();

                builder.Path = RemoveDefaultLanguage(builder.Path, masterLanguageId);
            }
            // Use EPiServer default url format?
            if (GlobalSettings.UseEPiServerDefaultUrlFormat)
            {
                if (contentReference != null && contentReference.ProviderName == null)
                {
                    // With a content reference from the default provider, the resolver's URL
                    // replaces the path entirely, including any language prefix removed above;
                    // the current path is kept if the resolver returns null.
                    builder.Path = UrlResolver.Current.GetUrl(contentReference) ?? builder.Path;
                }
                else if (!builder.Path.EndsWith("/"))
                {
                    builder.Path = builder.Path + "/";
                }
            }
            // Else make it old school :)
            else
            {
                if (contentReference != null && contentReference.ProviderName == null)
                {
                    // Keeps the current path if the resolver returns null.
                    builder.Path = UrlResolver.Current.GetUrl(contentReference)??builder.Path;
                }

                builder.Path = RemoveTrailingSlash(builder.Path);
                // Lower-casing comes after the resolver call so its result is also lower-cased.
                builder.Path = builder.Path.ToLowerInvariant();
            }

            return builder;
        }

        /// <summary>
        /// Adds starting slash to Url path if the path doesn't start with one.
        /// This means for instance that the root page gets a Url path that starts with a slash instead of just being an empty string.
        /// </summary>
        /// <param name="urlToFix">The current Url path.</param>
        /// <returns>The result Url path.</returns>
        public static string AddStartingSlash(string urlToFix)
        {
            if (!urlToFix.StartsWith("/"))
            {
                urlToFix = urlToFix.Insert(0, "/");
            }

            return urlToFix;
        }

        /// <summary>
        /// Add meta data to the Url sent to EPiServer integrated URL rewriter,
        /// this data is then used for custom redirection like 410 handling.
        /// </summary>
        /// <param name="urlData">The Url data for what to do with this Url.</param>
        /// <param name="url">The current Url.</param>
        public static void AddMetaDataQueryString(UrlData urlData, UrlBuilder url)
        {
            // The page id is only added for 410 Gone entries that have a node id, so the redirect
            // handler can identify the removed page.
            if (urlData.HttpStatus == (int) HttpStatusCode.Gone && !string.IsNullOrEmpty(urlData.NodeId))
            {
                url.QueryCollection.Add("pageid", urlData.NodeId);
            }

            if (urlData.UrlDataExtensions.Any())
            {
                foreach (var urlDataExtension in urlData.UrlDataExtensions)
                {
                    url.QueryCollection.Add(urlDataExtension.Name, urlDataExtension.Value);
                }
            }
        }

        /// <summary>
        /// Removes a starting slash from a given an URL if si exists.
        /// </summary>
        /// <param name="urlToFix">The URL to correct.</param>
        /// <returns>The corrected URL.</returns>
        public static string RemoveStartingSlash(string urlToFix)
        {
            if (urlToFix.StartsWith("/"))
            {
                urlToFix = urlToFix.Remove(0, 1);
            }

            return urlToFix;
        }
        
        private string RemoveDefaultLanguage(string urlToFix, string masterLanguageId)
        {
            // The return value is ignored; if no segment is found, the language id itself is used
            // as the prefix.
            _languageMatcher.TryGetLanguageUrlSegment(masterLanguageId, out var languageSegment);
            var editedSegment = languageSegment ?? masterLanguageId;
            
            //If url starts with the master language, remove it
            if (urlToFix.StartsWith(String.Format("/{0}/", editedSegment), StringComparison.InvariantCultureIgnoreCase))
            {
                // Cuts at the second slash: "/en/about" becomes "/about".
                urlToFix = urlToFix.Substring(urlToFix.IndexOf("/", 1, StringComparison.InvariantCulture));
            }

            //If url is the startpage and in the master language, change it to the root
            if (urlToFix.Equals(String.Format("/{0}", editedSegment), StringComparison.InvariantCultureIgnoreCase))
            {
                urlToFix = "/";
            }
            return urlToFix;
        }

        /// <summary>
        /// Remove tailing slash as we do not like having double Urls (Url with and without trailing slash pointing at the same page result in Google links penalty).
        /// </summary>
        /// <param name="urlToFix">The URL to check.</param>
        /// <returns>An updated string without trailing slash.</returns>
        private string RemoveTrailingSlash(string urlToFix)
        {
            var pathLength = urlToFix.Length;
            // A lone "/" is kept so the root path never becomes empty.
            if (pathLength > 1 && urlToFix[pathLength - 1] == '/')
            {
                urlToFix = urlToFix.Substring(0, pathLength - 1);
            }
            return urlToFix;
        }

        private static string PathAfterHost(string url, int startOfUrl)
        {
            var startOfPath = url.IndexOf("/", startOfUrl + 3);
            return startOfPath > -1 ? url.Substring(startOfPath) : "/";
        }

        /// <summary>
        /// Remove protocol and domain from incoming and outgoing urls.
        /// Returns true if url is updated.
        /// </summary>
        /// <param name="url">The Url data for what to do with this Url.</param>
        public bool RemoveProtocolAndHost(UrlData url)
        {
            var isUpdated = false;
            if (!string.IsNullOrWhiteSpace(url.RequestUrl))
            {
                // Only absolute URLs containing "://" are changed; relative paths pass through
                // unchanged.
                var startOfUrl = url.RequestUrl.IndexOf("://");
                if (startOfUrl > -1)
                {
                    url.RequestUrl = PathAfterHost(url.RequestUrl, startOfUrl);
                    isUpdated = true;
                }
            }
            if (!string.IsNullOrWhiteSpace(url.RedirectUrl))
            {
                var startOfUrl = url.RedirectUrl.IndexOf("://");
                if (startOfUrl > -1)
                {
                    url.RedirectUrl = PathAfterHost(url.RedirectUrl, startOfUrl);
                    isUpdated = true;
                }
            }

            return isUpdated;
        }
        /// <summary>
        /// Returns the path without protocol and host, and leaves the builder unchanged.
        /// </summary>
        public string RemoveProtocolAndHost(UrlBuilder url)
        {
            if (!string.IsNullOrWhiteSpace(url.Path))
            {
                var startOfUrl = url.Path.IndexOf("://");
                if (startOfUrl > -1)
                {
                    return PathAfterHost(url.Path, startOfUrl);
                }
            }

            return url.Path;
        }


        /// <summary>
        /// Null, empty or relative input is returned as given.
        /// </summary>
        public string RemoveProtocolAndHost(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                var startOfUrl = url.IndexOf("://");
                if (startOfUrl > -1)
                {
                    return PathAfterHost(url, startOfUrl);
                }
            }

            return url;
        }
    }
}
