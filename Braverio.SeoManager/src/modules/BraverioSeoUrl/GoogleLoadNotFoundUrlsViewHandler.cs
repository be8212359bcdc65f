/*
 * Backs the page that imports not-found URLs from Google. It supplies the translated labels, turns
 * plain URL strings into redirect records, and saves a batch of records through the URL provider.
 * The page calls ConvertToUrlDatas on the chosen URLs first and then passes the result to
 * CommitBulkLoad. The private helpers reduce a crawl-error row to a site-relative path string
 * before handing it to AdminManager.HandleUrlStrings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using EPiServer.Logging;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Helpers;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{

    public class GoogleLoadNotFoundUrlsViewHandler : BaseAdminPageViewHandler, IGoogleLoadNotFoundUrlsViewHandler
    {
        public GoogleLoadNotFoundUrlsViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            // Set on the base handler in the constructor, so it is in place before
            // GetDefaultViewModel calls Translate.
            this.BaseTranslationPath = "/pages/googleload/";
        }

        public GoogleLoadNotFoundUrlsViewModel GetDefaultViewModel()
        {
            var vModel = new GoogleLoadNotFoundUrlsViewModel
            {
                Heading = Translate("heading"),
                Username = Translate("username"),
                Password = Translate("password"),
                Fetch = Translate("fetch"),
                LoginAgain = Translate("loginagain"),
                YourSites = Translate("yoursites"),
                GetUrls = Translate("geturls"),
                Commit = Translate("commit"),
                YouMust = Translate("youmust"),
                NoURLs = Translate("nourls"),
                URLsFound = Translate("urlsfound"),
                ErrorFormatted = Translate("error"),
                LoginWasNot = Translate("loginwasnot"),
                PleaseSelect = Translate("pleaseselect"),
                YouDoNotHaveSites = Translate("youdonothavesites"),
                DuplicatedUrlsWarning = Translate("duplicatedurlswarning"),
                ImportSuccess = Translate("importsuccess"),
                Note1 = Translate("note1"),
                Note2 = Translate("note2"),
                IENotWork = Translate("ienotwork")
            };

            return vModel;
        }

        public List<UrlData> ConvertToUrlDatas(List<string> urls, string language, string siteId, string providerName)
        {
            // A blank provider name is stored as null, not as whitespace.
            if (string.IsNullOrWhiteSpace(providerName))
            {
                providerName = null;
            }
            // Reads the current HTTP request, so this only works inside a request. A status query
            // value of exactly 302 gives 302; any other value, or none, gives 301.
            var status = System.Web.HttpContext.Current.Request.QueryString["status"] == "302" ? 302 : 301;
            // Null and empty strings are dropped, and each remaining entry becomes one custom
            // record with the shared status, language, site and provider.
            return (from r in urls
                   where !string.IsNullOrEmpty(r)
                   select new UrlData
                   {
                       CustomSetting = true,
                       RequestUrl = r,
                       HttpStatus = status,
                       Language = language,
                       SiteId = siteId,
                       PageProvider = providerName
                   }).ToList();
        }

        private static readonly System.Text.RegularExpressions.Regex rePath = new System.Text.RegularExpressions.Regex(@"^[^:]+://[^/]+(.+)");

        /// <summary>
        /// Quotes are removed first. A value that is not an absolute URI is retried with a fixed
        /// http host put in front, so a relative path such as /old/page parses; any other failure
        /// returns null.
        /// </summary>
        private static System.Uri GetUri(string url)
        {
            var isFormat = false;
            System.Uri uri = null;
            url = url.Replace("\"", "");
            try
            {
                uri = new System.Uri(url);
            }
            catch (System.UriFormatException) { isFormat = true; }
            catch (Exception) { uri = null; }

            if (uri == null)
            {
                if (isFormat)
                {
                    try
                    {
                        uri = new System.Uri(string.Format("http://yoursite.com{0}", url));
                    }
                    catch (Exception) { uri = null; }
                }
            }
            return uri;
        }

        private string HandleUrl(CrawlErrorRow r)
        {
            // A row whose URL value is the literal text URL is treated as a header row and
            // skipped.
            if (r.URL == "URL")
            {
                return null;
            }

            // The URL column is used first, then Address, then URLS.
            string url = !string.IsNullOrEmpty(r.URL) ? r.URL : !string.IsNullOrEmpty(r.Address) ? r.Address : r.URLS;
            if (!string.IsNullOrEmpty(url))
            {
                System.Uri uri = GetUri(url);
                if (uri != null)
                {
                    var m = rePath.Match(uri.OriginalString);
                    if (m.Success)
                    {
                        return AdminManager.HandleUrlStrings(m.Groups[1].Value);
                    }

                    // When the pattern does not match, the URL-decoded PathAndQuery is used
                    // instead, which is / for a bare host.
                    return AdminManager.HandleUrlStrings(System.Web.HttpUtility.UrlDecode(uri.PathAndQuery));
                }
            }

            return null;
        }

        public CommitBulkLoadResponse CommitBulkLoad(IEnumerable<UrlData> items)
        {
            var response = new CommitBulkLoadResponse();
            response.Success = false;

            try
            {
                foreach (var item in items)
                {
                    // Each record is saved through the provider's collide check with both flags
                    // set to true.
                    UrlProvider.SaveUrlDataWithCollideCheck(item, true, true);
                }

                // clear cache for regex urls
                if (items.Any(p => p.RequestUrl != null && p.RequestUrl.StartsWith("^")))
                {
                    UrlProvider.ClearCacheForUrlProvider();
                }

                response.Success = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and Success stays false. Records saved before the
                // failure are not reverted by this method.
                _log.Error("Could not save BulkLoad", ex);
            }

            return response;
        }
    }
}
