/*
 * Manages the EPiServer Dynamic Data Stores behind the SEO manager: it creates missing stores,
 * remaps existing ones to their current column layout, and deletes them on request. The URL data
 * store is described by an explicit column dictionary plus four indexes. The extension, global
 * settings and URL rewriter stores are remapped from their CLR types. CreateDatabaseTables and
 * DropDatabaseTables report failure as the exception message, and an empty string means success. A
 * private cleanup routine uses the URL repository and content service to delete URL records that
 * repeat what a page's own URL already gives.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer.Core;
using EPiServer.Data.Dynamic;
using EPiServer.Framework;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Common.Configuration.UrlRewriter;
using static Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
    /// <summary>
    /// The attribute registers this class with the EPiServer service container as the
    /// implementation of IBraverioDatabaseProvider, and the container supplies the two constructor
    /// dependencies.
    /// </summary>
    [ServiceConfiguration(typeof(IBraverioDatabaseProvider))]
    public class BraverioDatabaseProvider : IBraverioDatabaseProvider
    {
        private ILogger _log;
        /// <summary>
        /// Used only by the cleanup routine, to query and delete URL records.
        /// </summary>
        private readonly IUrlRepository _urlRepository = null;
        /// <summary>
        /// Used only by the cleanup routine, to resolve a page's master URL for a language.
        /// </summary>
        private readonly IContentService _contentService = null;

        public BraverioDatabaseProvider(IUrlRepository urlRepository, IContentService contentService)
        {
            _urlRepository = urlRepository;
            _contentService = contentService;
            _log = LogManager.GetLogger(typeof(BraverioDatabaseProvider));
        }

        /// <summary>
        /// Returns the requered column names/types
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, Type> GetUrlDataMappings()
        {
            // Seventeen column names mapped to their CLR types, built fresh on each call. The same
            // mapping is used when the store is first created and when it is remapped, so a column
            // added here also reaches existing databases through RemapStore.
            return new Dictionary<string, Type>
            {
                { DynamicDataStoreSettings.UrlDatasFieldKeys.ObjectId, typeof(int) },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, typeof(string) },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.CustomSetting, typeof(bool)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, typeof(string) },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.RequestUrl, typeof(string)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.IsMaster, typeof(bool)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.MasterId, typeof(int)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, typeof(int)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.NodeId, typeof(string)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.NodeIdPath, typeof(string)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.RouteUrl, typeof(string)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.RedirectUrl, typeof(string)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.ModifiedAt, typeof(DateTime)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.CreatedAt, typeof(DateTime)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.ExcludeFromSitemap, typeof(bool)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageSegment, typeof(string)},
                { DynamicDataStoreSettings.UrlDatasFieldKeys.PageProvider, typeof(string)}
            };
        }

        /// <summary>
        /// Returns Indexed names for urldata tables to create indexes for.
        /// </summary>
        /// <returns></returns>
        private StoreDefinitionParameters GetUrlDatasStoreDefinitionParameters()
        {
            var definitionParameters = new StoreDefinitionParameters();
            // Indexes are requested on SiteId, LanguageId, RequestUrl and HttpStatus only; every
            // other column is stored without an index.
            definitionParameters.IndexNames.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId);
            definitionParameters.IndexNames.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId);
            definitionParameters.IndexNames.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.RequestUrl);
            definitionParameters.IndexNames.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus);
            return definitionParameters;
        }

        /// <summary>
        /// Creates required Dynamic Data Stores and indexes for Braverio urldatas/metadata.
        /// </summary>
        public void CreateUrlDatasStore()
        {
            // GetStore returns null when no store with this key exists yet, which selects the
            // create branch.
            var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDatasStoreKey);

            if (store == null)
            {
                var columnMappings = GetUrlDataMappings();

                var definitionParameters = GetUrlDatasStoreDefinitionParameters();
                DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.UrlDatasStoreKey, columnMappings,
                    definitionParameters);
            }
            else
            {
                // An existing store is brought up to the current mapping and index set instead of
                // being recreated, so its rows are kept.
                RemapStore(DynamicDataStoreSettings.UrlDatasStoreKey, GetUrlDataMappings(), GetUrlDatasStoreDefinitionParameters());
            }
        }

        /// <summary>
        /// Creates required Dynamic Data Stores and indexes for Braverio urldata extensions.
        /// </summary>
        public void CreateUrlDataExtensionsStore()
        {
            var store = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDataExtensionsStoreKey);

            if (store == null)
            {
                // On first creation this store gets four explicit columns, but later runs remap it
                // from the UrlDataExtension type, so that type's properties set the layout once a
                // mismatch is found.
                var columnMappings = new Dictionary<string, Type>()
                {
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.ObjectId, typeof(int) },
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.UrlDataId, typeof(int) },
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.Name, typeof(string) },
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.Value, typeof(string) },
                };

                // No StoreDefinitionParameters are passed, so this store is created without extra
                // indexes.
                DynamicDataStoreFactory.Instance.CreateStore(DynamicDataStoreSettings.UrlDataExtensionsStoreKey,
                    columnMappings);
                
            }
            else
            {
                RemapStore<UrlDataExtension>(DynamicDataStoreSettings.UrlDataExtensionsStoreKey);
            }
        }

        public string CreateDatabaseTables()
        {
            // The URL data store is created before the extension store; if the first call throws,
            // the second is not attempted and the message is returned instead.
            try
            {
                CreateUrlDatasStore();
                CreateUrlDataExtensionsStore();
            }
            catch (Exception ex)
            {
                _log.Error("Dynamic Data Store tables creation failure.", ex);
                return ex.Message;
            }
            // An empty string tells the caller both stores were created or remapped without error.
            return string.Empty;
        }

        /// <summary>
        /// remap stores for db upgrade.
        /// </summary>
        public void RemapStores()
        {
            // Remaps four stores; a key with no store yet is skipped inside RemapStore, so this
            // method never creates a store.
            _log.Debug($"Remapping dynamic data stores...");
            // The URL data store goes through the explicit-mapping overload; the other three are
            // remapped from their CLR types.
            RemapStore(DynamicDataStoreSettings.UrlDatasStoreKey, GetUrlDataMappings(), GetUrlDatasStoreDefinitionParameters());
            RemapStore<UrlDataExtension>(DynamicDataStoreSettings.UrlDataExtensionsStoreKey);
            RemapStore<GlobalSettingsDds>(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey);
            RemapStore<UrlRewriterSettingsDds>(DynamicDataStoreSettings.UrlRewriterSettingStoreKey);
        }

        /// <summary>
        /// Remap a dynamic data store by explicit column mappings
        /// </summary>
        /// <param name="key"></param>
        /// <param name="mappings"></param>
        /// <param name="parameters"></param>
        private void RemapStore(string key, Dictionary<string, Type> mappings, StoreDefinitionParameters parameters)
        {
            // Unlike the generic overload, this one remaps whenever the store exists, even when
            // validation finds no differences; the validation call here only gathers reasons for
            // the log.
            var store = DynamicDataStoreFactory.Instance.GetStore(key);
            if (store != null)
            {
                IList<string> reasons;
                store.StoreDefinition.ValidateAgainstMappings(mappings, parameters,
                    out reasons);
                foreach (var reason in reasons)
                {
                    _log.Warning($"Store definition has changed. Remapping:{ reason}");
                }

                // The remapped definition is committed and the store refreshed so later reads and
                // writes use the new layout.
                store.StoreDefinition.Remap(mappings, parameters);
                store.StoreDefinition.CommitChanges();
                store.Refresh();
            }
        }

        /// <summary>
        /// Removes slow and old versions of urldata from seo toolbox
        /// </summary>
        private void CleanUrlDatas()
        {
            // Any exception, from a lookup, a parse or a delete, is logged and ends the cleanup;
            // records not yet reached are left as they are.
            try
            {
                _log.Debug(
                    $"Cleaning old urldata. Checking for old urldatas with the same url as page. This is handled by a rule now so don't need this entry...");
                // First pass: every master record with HTTP status 200 is deleted.
                var masterUrls = _urlRepository.GetUrlDatas(new SearchUrlRequest()
                {
                    HttpStatus = OK_200, IsMaster = true
                }).ToList();
                _log.Debug($"Found {masterUrls.Count()} old masterurls to delete.");
                foreach (var urlData in masterUrls)
                {
                    // Records with an ObjectId of zero or below are skipped and not deleted.
                    if (urlData.ObjectId > 0)
                    {
                        _log.Debug($"Deleting url: {urlData.ToString()}");
                        _urlRepository.DeleteUrl(urlData.ObjectId);
                    }
                }

                _log.Debug(
                    $"Removing colliding urls...(basically old 301s from language versions and to strip slashes. This is handled by rules now so don't need any urldatas for them...");
                // Second pass: each 301 record is compared with the current master URL of its page
                // in the record's language.
                var redirect301Urls = _urlRepository.GetUrlDatas(new SearchUrlRequest()
                {
                    HttpStatus = PERMANENT_REDIRECT_301
                }).ToList();
                foreach (var urlData in redirect301Urls)
                {
                    _log.Debug($"Testing url:{urlData?.ToString()}");
                    // NodeId is parsed as an integer content ID; a value that is not a number
                    // throws and falls through to the outer catch, which stops the rest of the
                    // pass.
                    string masterUrl = _contentService.GetMasterUrl(new ContentReference(Int32.Parse(urlData.NodeId)),
                        urlData.Language);
                    _log.Debug($"Master url:{masterUrl}");

                    // Three variants are tried; for master URL "/about" and language "en" they are
                    // "/about/", "/en/about/" and "/en/about".
                    string urlDataTest1 =
                        $"{masterUrl}/";
                    string urlDataTest2 =
                        $"/{urlData.Language}{masterUrl}/";
                    string urlDataTest3 =
                        $"/{urlData.Language}{masterUrl}";
                    _log.Debug($"Comparing against: {urlDataTest1},{urlDataTest2},{urlDataTest3}");
                    // Comparison ignores case under the invariant culture, so a request URL of
                    // "/EN/About" matches "/en/about" and the record is deleted.
                    if (String.Compare(urlData.RequestUrl, urlDataTest1, true, CultureInfo.InvariantCulture) == 0 ||
                        String.Compare(urlData.RequestUrl, urlDataTest2, true, CultureInfo.InvariantCulture) == 0 ||
                        String.Compare(urlData.RequestUrl, urlDataTest3, true, CultureInfo.InvariantCulture) == 0)
                    {
                        _urlRepository.DeleteUrl(urlData.ObjectId);
                        _log.Warning($"Found colliding url for old language version for request url:{urlData.RequestUrl}");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Failed to clean up old data for SEO Toolbox.", ex);
            }
        }

        /// <summary>
        /// Remap arbitrary typed dynamic data store
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        private void RemapStore<T>(string key)
        {
            // A missing store is ignored, as in the explicit-mapping overload.
            var store = DynamicDataStoreFactory.Instance.GetStore(key);
            if (store != null)
            {
                // Remapping happens only when the store definition no longer matches the
                // properties of T; a matching store is left untouched.
                if (!store.StoreDefinition.ValidateAgainstMappings(typeof(T), false))
                {
                    IList<string> reasons;
                    // This second validation, with default parameters, only collects the
                    // differences for the warning log.
                    store.StoreDefinition.ValidateAgainstMappings(typeof(T), new StoreDefinitionParameters(),
                        out reasons);
                    foreach (var reason in reasons)
                    {
                        _log.Warning($"Store definition has changed. Remapping:{ reason}");
                    }

                    store.StoreDefinition.Remap(typeof(T));
                    store.StoreDefinition.CommitChanges();
                    store.Refresh();
                }
            }
        }

        public string DropDatabaseTables()
        {
            try
            {
                // Each store is looked up first and deleted only if it exists, so a store that was
                // never created is skipped. The true argument asks DeleteStore to remove the
                // stored data along with the store.
                var urlDatasStore = DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDatasStoreKey);
                if (urlDatasStore != null) DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.UrlDatasStoreKey, true);

                var urlDataExtensionStore =
                    DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDataExtensionsStoreKey);
                if (urlDataExtensionStore != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.UrlDataExtensionsStoreKey, true);

                var unhandledRequestsStore =
                    DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UnhandledRequestsStoreKey);
                if (unhandledRequestsStore != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.UnhandledRequestsStoreKey, true);

                var seoManagerSettingsStore =
                    DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey);
                if (seoManagerSettingsStore != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.SeoManagerGlobalSettingsStoreKey, true);

                var seoManagerEpiSettingsStore =
                    DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.SeoManagerEPiSettingsStoreKey);
                if (seoManagerEpiSettingsStore != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.SeoManagerEPiSettingsStoreKey, true);

                var urlRewriterSettingStore =
                    DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey);
                if (urlRewriterSettingStore != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(DynamicDataStoreSettings.UrlRewriterSettingStoreKey, true);

                // The last two stores are found by CLR type rather than by key.
                var accessRights =
                    DynamicDataStoreFactory.Instance.GetStore(typeof(SeoManagerAccessRight));
                if (accessRights != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(typeof(SeoManagerAccessRight), true);

                var sessions =
                    DynamicDataStoreFactory.Instance.GetStore(typeof(SeoManagerSession));
                if (sessions != null)
                    DynamicDataStoreFactory.Instance.DeleteStore(typeof(SeoManagerSession), true);
            }
            catch (Exception ex)
            {
                // An exception stops the remaining deletions; stores already deleted stay deleted,
                // and the message goes back to the caller.
                _log.Error("Deleting Dynamic Data Stores failed.", ex);
                return ex.Message;
            }
            // An empty string means every store that existed was deleted.
            return string.Empty;
        }
    }
}
