/*
 * Stores URL records and their extra name/value entries in two Dynamic Data Store stores, and
 * reads some records through SQL queries on the "EPiServerDB" connection string. Most reads pass a
 * dictionary of field keys to the store's Find for exact matching, then filter, page and count the
 * result in memory. Each record also carries an integer ObjectId that is taken from its store
 * identity on first save. Lookups, updates and deletes find records by that ObjectId. UpdateUrl
 * works as an upsert, matching first by ObjectId and then by request URL, site and language, and
 * reads attach extension entries to 404 and 410 records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using EPiServer.Data.Dynamic;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using static Braverio.SeoManager.Logic.Common.Constants;

namespace Braverio.SeoManager.Logic.Data
{
    /// <summary>
    /// Registers this class as the IUrlRepository implementation in the service container, so
    /// callers receive it through IUrlRepository.
    /// </summary>
    [ServiceConfiguration(typeof(IUrlRepository))]
    public class UrlRepository : IUrlRepository
    {
        /// <summary>
        /// Logger used by the extension methods, which catch and log errors instead of throwing,
        /// and by the delete methods.
        /// </summary>
        private readonly ILogger _log;
        /// <summary>
        /// Source of the "EPiServerDB" connection string for the methods that query the database
        /// directly through SQL.
        /// </summary>
        private readonly IConfiguration _configuration;

        public UrlRepository(IConfiguration configuration)
        {
            _log = LogManager.GetLogger(typeof(UrlRepository));
            _configuration = configuration;
        }

        /// <summary>
        /// Get the data store for the UrlDatas.
        /// </summary>
        protected DynamicDataStore GetStoreUrlDatas
        {
            // Each access asks the factory for the store again. Methods that use the store several
            // times copy it to a local variable first.
            get { return DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDatasStoreKey); }
        }

        /// <summary>
        /// Get the data store for the UrlDataExtensions.
        /// </summary>
        protected DynamicDataStore GetStoreUrlDataExtensions
        {
            // Store for the name/value entries that belong to 404 and 410 URL records, linked
            // through their UrlDataId field.
            get { return DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDataExtensionsStoreKey); }
        }

        /// <summary>
        /// Gets single urlData based on urlDataId
        /// </summary>
        public UrlData GetUrlData(int urlDataId)
        {
            // Matches on the record's own ObjectId, not on the store identity, so the id must be
            // one that SaveUrlDataWithId assigned.
            var parameters = new Dictionary<string, object>
            {
                {DynamicDataStoreSettings.UrlDatasFieldKeys.ObjectId, urlDataId}
            };

            // Returns null when no record has this ObjectId. PopulateDataExtensions accepts null,
            // so no exception is thrown in that case.
            var urlData = GetStoreUrlDatas.Find<UrlData>(parameters).FirstOrDefault();

            PopulateDataExtensions(urlData);
            return urlData;
        }

        /// <summary>
        /// Updates an URL
        /// </summary>
        public void UpdateUrl(UrlData urlData)
        {
            if (urlData != null && urlData.RedirectUrl != null && !urlData.RedirectUrl.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) && !urlData.RedirectUrl.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase) && !urlData.RedirectUrl.StartsWith("/"))
            {
                urlData.RedirectUrl = "/" + urlData.RedirectUrl;
            }

            var store = GetStoreUrlDatas;

            UrlData updateUrlData = null;

            // An ObjectId of 0 means the record has never been saved, so the lookup by id is
            // skipped and the code goes straight to the match by URL below.
            if (urlData.ObjectId != 0)
            {
                updateUrlData = store.Find<UrlData>(DynamicDataStoreSettings.UrlDatasFieldKeys.ObjectId, urlData.ObjectId).FirstOrDefault();
            }

            //If no updateUrlData found with ObjectId, see if existing url
            if (updateUrlData == null)
            {
                //See if RequestUrl exists in UrlData table
                UrlData existingUrlData = GetUrlDatas(new SearchUrlRequest { RequestUrl = urlData.RequestUrl, SiteId = urlData.SiteId, LanguageId = urlData.Language }).FirstOrDefault();

                // The exact-match search by RequestUrl, SiteId and language may still return a
                // record whose RequestUrl is not ordinally equal to the incoming one. Such a match
                // is dropped, so a new record is created instead.
                if (existingUrlData != null && string.CompareOrdinal(existingUrlData.RequestUrl, urlData.RequestUrl) != 0)
                    existingUrlData = null;
                else if (existingUrlData != null && urlData.IsCanonical && string.CompareOrdinal(existingUrlData.RequestUrl, urlData.RequestUrl) == 0 && existingUrlData.NodeId == urlData.NodeId && existingUrlData.RedirectUrl == null)
                {
                    // The old entry is deleted before the rebuilt copy is saved, so the store
                    // never holds two entries with the same ObjectId. The rebuilt copy is the
                    // update, so nothing else is saved.
                    store.Delete(existingUrlData);
                    // A canonical update for the same node whose stored record has no redirect
                    // becomes a 200 record. It keeps the stored ObjectId, CreatedAt, node, site,
                    // language and routing fields. Only IsMaster, MasterId, NodeIdPath and
                    // RequestUrl come from the incoming data.
                    UrlData newExistingUrlData = new UrlData
                    {
                        ObjectId = existingUrlData.ObjectId,
                        CreatedAt = existingUrlData.CreatedAt,
                        CustomSetting = existingUrlData.CustomSetting,
                        HttpStatus = OK_200,
                        IsMaster = urlData.IsMaster,
                        Language = existingUrlData.Language,
                        LanguageSegment = existingUrlData.LanguageSegment,
                        PageProvider = existingUrlData.PageProvider,
                        MasterId = urlData.MasterId,
                        ModifiedAt = DateTime.Now,
                        NodeId = existingUrlData.NodeId,
                        NodeIdPath = urlData.NodeIdPath,
                        RedirectUrl = existingUrlData.RedirectUrl,
                        RequestUrl = urlData.RequestUrl,
                        RouteUrl = existingUrlData.RouteUrl,
                        SiteId = existingUrlData.SiteId,
                        ExcludeFromSitemap = existingUrlData.ExcludeFromSitemap
                    };
                    // The copy already holds a non-zero ObjectId, unless the stored record had 0,
                    // so this is normally a single Save. The return skips the insert and merge
                    // branches below.
                    SaveUrlDataWithId(newExistingUrlData, store);
                    return;
                }

                // No matching URL exists, so the incoming object is stored as a new record.
                // SaveUrlDataWithId gives it an ObjectId if it still has 0.
                if (existingUrlData == null)
                {
                    urlData.CreatedAt = DateTime.Now;
                    SaveUrlDataWithId(urlData, store);
                }
                else
                {
                    // An incoming master replaces the matched record outright. The old record and
                    // its ObjectId are removed, and the incoming object is saved with its own
                    // ObjectId, or a new one if that is 0.
                    if (urlData.IsMaster)
                    {
                        GetStoreUrlDatas.Delete(existingUrlData);

                        urlData.CreatedAt = DateTime.Now;
                        SaveUrlDataWithId(urlData, store);
                    }
                    else
                    {
                        // A non-master merges into the matched record. That record is read again
                        // by ObjectId, and if nothing is found, the method returns without saving
                        // anything.
                        updateUrlData = store.Find<UrlData>(DynamicDataStoreSettings.UrlDatasFieldKeys.ObjectId, existingUrlData.ObjectId).FirstOrDefault();

                        if (updateUrlData == null) return;

                        updateUrlData.CanBeRedirected = urlData.CanBeRedirected;
                        updateUrlData.Language = urlData.Language;
                        updateUrlData.LanguageSegment = urlData.LanguageSegment;
                        updateUrlData.PageProvider = urlData.PageProvider;
                        updateUrlData.CustomSetting = urlData.CustomSetting;
                        updateUrlData.NodeIdPath = urlData.NodeIdPath;
                        updateUrlData.IsMaster = urlData.IsMaster;
                        updateUrlData.MasterId = urlData.MasterId;
                        updateUrlData.NodeId = urlData.NodeId;
                        updateUrlData.RouteUrl = urlData.RouteUrl;
                        updateUrlData.RequestUrl = urlData.RequestUrl;
                        updateUrlData.RedirectUrl = urlData.RedirectUrl;
                        updateUrlData.HttpStatus = urlData.HttpStatus;
                        updateUrlData.ModifiedAt = DateTime.Now;
                        // SiteId and CreatedAt keep their stored values, and every other listed
                        // field is overwritten by the incoming data.
                        updateUrlData.SiteId = existingUrlData.SiteId;
                        updateUrlData.ExcludeFromSitemap = urlData.ExcludeFromSitemap;

                        SaveUrlDataWithId(updateUrlData, store);
                    }
                }
            }
            else
            {
                // The record was found by ObjectId, so its fields are overwritten in place and
                // CreatedAt is kept. Unlike the merge branch above, CanBeRedirected is not copied
                // here and keeps its stored value.
                updateUrlData.IsMaster = urlData.IsMaster;
                updateUrlData.MasterId = urlData.MasterId;
                updateUrlData.NodeId = urlData.NodeId;
                updateUrlData.NodeIdPath = urlData.NodeIdPath;
                updateUrlData.RouteUrl = urlData.RouteUrl;
                updateUrlData.RequestUrl = urlData.RequestUrl;
                updateUrlData.RedirectUrl = urlData.RedirectUrl;
                updateUrlData.HttpStatus = urlData.HttpStatus;
                updateUrlData.Language = urlData.Language;
                updateUrlData.LanguageSegment = urlData.LanguageSegment;
                updateUrlData.PageProvider = urlData.PageProvider;
                updateUrlData.CustomSetting = urlData.CustomSetting;
                updateUrlData.ModifiedAt = DateTime.Now;
                updateUrlData.SiteId = updateUrlData.SiteId;
                updateUrlData.ExcludeFromSitemap = urlData.ExcludeFromSitemap;

                SaveUrlDataWithId(updateUrlData, store);
            }
        }

        /// <summary>
        /// Saves a record and, on its first save, copies the store identity into ObjectId. For
        /// example, if Save returns StoreId 57 for a record with ObjectId 0, ObjectId becomes 57
        /// and a second Save writes that value to the stored record.
        /// </summary>
        private void SaveUrlDataWithId(UrlData updateUrlData, DynamicDataStore store)
        {
            var savedId = store.Save(updateUrlData);

            if (updateUrlData.ObjectId == 0)
            {
                // StoreId is a long, so Convert.ToInt32 throws OverflowException once identities
                // pass int.MaxValue.
                updateUrlData.ObjectId = Convert.ToInt32(savedId.StoreId);
                store.Save(updateUrlData);
            }
        }

        /// <summary>
        /// Get one instance of an UrlData that is a master for a specific node and language.
        /// </summary>
        public UrlData GetMasterUrl(string nodeId, string language)
        {
            // All four conditions must match: status 200, node, language and a master flag of 1.
            // If several records qualify, the first one the store returns is used.
            var parameters = new Dictionary<string, object>
            {
                {DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, OK_200},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.NodeId, nodeId},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, language},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.IsMaster, 1}
            };

            return GetStoreUrlDatas.Find<UrlData>(parameters).FirstOrDefault();
        }
        /// <summary>
        /// Get one instance of an UrlData that is a master for a specific raw route.
        /// </summary>
        public UrlData GetMasterForRawUrl(string rawUrl, string siteId)
        {
            // Looks up a master record by its route URL within one site. It returns null when the
            // route has no 200 master there.
            var parameters = new Dictionary<string, object>
            {
                {DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, siteId},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, OK_200},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.IsMaster, 1},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.RouteUrl, rawUrl}
            };

            return GetStoreUrlDatas.Find<UrlData>(parameters).FirstOrDefault();
        }

        /// <summary>
        /// Gets the alternate urls.
        /// </summary>
        public List<UrlData> GetAlternateUrls(int notUrlDataId, string nodeId, string nodeIdPath)
        {
            // Finds the 200 master records for the same node and node path. The record with
            // ObjectId notUrlDataId is left out, so passing a record's own id returns only its
            // alternates.
            var parameters = new Dictionary<string, object>
            {
                { DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, OK_200 },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.NodeId, nodeId },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.NodeIdPath, nodeIdPath },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.IsMaster, 1 }
            };

            // The exclusion runs in memory after the store query. Passing 0 excludes nothing,
            // unless a record still has ObjectId 0.
            return GetStoreUrlDatas.Find<UrlData>(parameters).Where(u => u.ObjectId != notUrlDataId).ToList();
        }

        /// <summary>
        /// Get all UrlDatas for a specific NodeId
        /// </summary>
        public List<UrlData> GetNodeUrls(string nodeId)
        {
            var parameters = new Dictionary<string, object>
            {
                { DynamicDataStoreSettings.UrlDatasFieldKeys.NodeId, nodeId }
            };

            // Returns records of any status and language for the node, without loading their
            // extensions.
            return GetStoreUrlDatas.Find<UrlData>(parameters).ToList();
        }

        /// <summary>
        /// Gets the url data.
        /// Provide siteId, language, http code and a url filter.
        /// </summary>
        public List<UrlData> GetUrlDatas(string siteId, int httpStatus, string language, string urlFilter, int count)
        {
            var parameters = new Dictionary<string, object>
            {
                { DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, siteId },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, httpStatus },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, language }
            };

            // The text filter runs in memory with case-sensitive Contains and matches either
            // RequestUrl or RouteUrl. An empty filter matches every record, and a count of 0
            // returns an empty list.
            var urlDatas = GetStoreUrlDatas.Find<UrlData>(parameters).Where(
                x => x.RequestUrl.Contains(urlFilter) || x.RouteUrl.Contains(urlFilter)).Take(count).ToList();

            PopulateDataExtensions(urlDatas);

            return urlDatas;
        }

        /// <summary>
        /// Gets the url datas by filters
        /// </summary>
        public List<UrlData> GetUrlDatas(string siteId, int httpStatus, string language, List<string> urlFilters, int count, out int totalNumber, int skip)
        {
            IEnumerable<UrlData> urlData;
            if (string.IsNullOrEmpty(language))
            {
                // An empty or null language selects records whose language is empty or null,
                // instead of matching every language.
                urlData = GetStoreUrlDatas.Items<UrlData>().Where(urlData => (urlData.Language == "" || urlData.Language == null) && urlData.HttpStatus == httpStatus && urlData.SiteId == siteId);
            }
            else
            {
                urlData = GetStoreUrlDatas.Items<UrlData>().Where(urlData => urlData.Language == language && urlData.HttpStatus == httpStatus && urlData.SiteId == siteId);
            }

            // Each filter adds another condition, so a record must contain all of them. For
            // example, filters "news" and "archive" keep only request URLs that contain both
            // words.
            foreach (var filter in urlFilters)
                urlData = urlData.Where(url => url.RequestUrl.Contains(filter));

            // The total is taken after the filters and before paging, so it gives the size of the
            // whole filtered set.
            totalNumber = urlData.Count();

            // A skip that reaches past the end falls back to the first page. With 30 matches, a
            // skip of 30 or 40 becomes 0 and the first count records are returned.
            if (totalNumber <= skip)
                skip = 0;

            var results = urlData.Skip(skip).Take(count).ToList();

            PopulateDataExtensions(results);

            return results;
        }

        /// <summary>
        /// Get list of urlDatas with custom 301 redirects that was manual entered.
        /// </summary>
        public IEnumerable<UrlData> GetCustom301UrlDatas(string siteId, string language)
        {
            // Only records that are 301, for the given site and language, and have CustomSetting
            // set to 1 are returned. Extensions are not loaded, and the store's sequence is
            // returned as it is.
            var parameters = new Dictionary<string, object>
            {
                { DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, siteId },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, language },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, PERMANENT_REDIRECT_301 },
                { DynamicDataStoreSettings.UrlDatasFieldKeys.CustomSetting, 1 },
            };
            return GetStoreUrlDatas.Find<UrlData>(parameters);
        }

        /// <summary>
        /// Gets the url data extensions for 404/410 URLS.
        /// </summary>
        public List<UrlDataExtension> GetUrlDataExtensions(int urlDataId)
        {
            // The list starts empty, so a failed query returns an empty list after logging instead
            // of null or an exception.
            var urlDataExtensions = new List<UrlDataExtension>();

            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.UrlDataId, urlDataId }
                };

                // Extension entries point to their URL record through UrlDataId, which holds the
                // record's ObjectId.
                urlDataExtensions =
                    GetStoreUrlDataExtensions.Find<UrlDataExtension>(parameters).ToList();
            }
            catch(Exception ex)
            {
                _log.Error("GetUrlDataExtensions", ex);
            }

            return urlDataExtensions;
        }

        /// <summary>
        /// Gets the url data extensions for 404/410 URLS.
        /// </summary>
        public UrlDataExtension GetUrlDataExtension(int urlDataExtensionId)
        {
            // Stays null when no entry has this ObjectId or the query throws. The error is only
            // logged.
            UrlDataExtension urlDataExtension = null;

            try
            {
                var parameters = new Dictionary<string, object>();

                parameters.Add(DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.ObjectId, urlDataExtensionId);

                var foundItems = GetStoreUrlDataExtensions.Find<UrlDataExtension>(parameters).ToList();

                if (foundItems.Any())
                {
                    urlDataExtension = foundItems.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                _log.Error("GetUrlDataExtension", ex);
            }

            return urlDataExtension;
        }

        /// <summary>
        /// Null input and store errors are logged and swallowed, so the caller cannot tell whether
        /// the entry was stored.
        /// </summary>
        public void CreateUrlDataExtension(UrlDataExtension urlDataExtension)
        {
            try
            {
                if (urlDataExtension == null)
                {
                    _log.Warning("UrlDataExtension was null when trying to save to DDS");
                    return;
                }

                // A new entry with ObjectId 0 gets its ObjectId from the store identity inside
                // this call.
                SaveUrlDataExtensionWithId(urlDataExtension);
            }
            catch (Exception ex)
            {
                _log.Error("Could not create UrlDataExtension", ex);
            }
        }

        /// <summary>
        /// Finds the stored entry by ObjectId. Only Name and Value are copied from the input, and
        /// if no entry matches, nothing is saved.
        /// </summary>
        public void UpdateUrlDataExtension(UrlDataExtension urlDataExtension)
        {
            try
            {
                if (urlDataExtension == null)
                {
                    _log.Warning("UrlDataExtension was null when trying to update to DDS");
                    return;
                }

                var parameters = new Dictionary<string, object>
                {
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.ObjectId, urlDataExtension.ObjectId }
                };

                var store = GetStoreUrlDataExtensions;

                var existing = store.Find<UrlDataExtension>(parameters).FirstOrDefault();

                if (existing != null)
                {
                    existing.Name = urlDataExtension.Name;
                    existing.Value = urlDataExtension.Value;

                    // Saving under the existing store Id overwrites that record instead of adding
                    // a second one.
                    store.Save(existing, existing.Id);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not update UrlDataExtension", ex);
            }
        }

        /// <summary>
        /// Deletes the stored entry that has the same ObjectId as the input. If none is found,
        /// nothing happens, and errors are logged, not thrown.
        /// </summary>
        public void DeleteUrlDataExtension(UrlDataExtension urlDataExtension)
        {
            try
            {
                if (urlDataExtension == null)
                {
                    _log.Warning("UrlDataExtension was null when trying to delete in DDS");
                    return;
                }

                var parameters = new Dictionary<string, object>
                {
                    { DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.ObjectId, urlDataExtension.ObjectId }
                };

                var store = GetStoreUrlDataExtensions;

                var existing = store.Find<UrlDataExtension>(parameters).FirstOrDefault();

                if (existing != null)
                    store.Delete(existing);
            }
            catch (Exception ex)
            {
                _log.Error("Could not delete UrlDataExtension", ex);
            }
        }

        /// <summary>
        /// Get all UrlData
        /// </summary>
        public List<UrlData> GetAllUrlDatas()
        {
            // Loads every record in the store into memory, without extensions.
            return GetStoreUrlDatas.LoadAll<UrlData>().ToList();
        }

        /// <summary>
        /// Delete an UrlData object
        /// </summary>
        public void DeleteUrl(int objectId)
        {
            var store = GetStoreUrlDatas;
            var parameters = new Dictionary<string, object>
            {
                {DynamicDataStoreSettings.UrlDatasFieldKeys.ObjectId, objectId}
            };

            // Deletes only the first record with this ObjectId. A missing id is ignored without a
            // log entry.
            var foundUrlData = store.Find<UrlData>(parameters).FirstOrDefault();

            if (foundUrlData != null)
            {
                store.Delete(foundUrlData);
                _log.Debug(string.Format("Deleted URL {0}", objectId));
            }            
        }

        /// <summary>
        /// Delete UrlDatas
        /// </summary>
        public void DeleteUrls(int httpStatus, string pageProvider = null, string language = null, string siteId = null, int customSetting = -1, bool all = false)
        {
            // HttpStatus and PageProvider are always part of the match, so a null pageProvider
            // matches only records whose PageProvider is null.
            var store = GetStoreUrlDatas;
            var parameters = new Dictionary<string, object>
            {
                {DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, httpStatus},
                {DynamicDataStoreSettings.UrlDatasFieldKeys.PageProvider, pageProvider},
            };

            if (!all)
            {
                // Unless all is set, language is always matched, and a null language then matches
                // records with a null language.
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, language);
            }

            // A null or blank siteId means no site filter, so matching records are deleted across
            // all sites.
            if (!string.IsNullOrWhiteSpace(siteId))
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, siteId);
            }

            // -1 is the value that means no CustomSetting filter. Any other value must match
            // exactly.
            if (customSetting != -1)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.CustomSetting, customSetting);
            }

            var foundUrlDatas = store.Find<UrlData>(parameters).ToList();

            if (foundUrlDatas != null)
            {
                foreach (var urlData in foundUrlDatas)
                {
                    // Deletes by store Id, so each record found above is removed directly without
                    // another lookup.
                    store.Delete(urlData.Id);
                }
            }

            //Delete records with empty language
            if (language == "" && !all)
            {
                // An empty language also covers records with a null language. The query runs a
                // second time with LanguageId set to null, and those records are deleted as well.
                parameters.Remove(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId);
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, null);

                foundUrlDatas = store.Find<UrlData>(parameters).ToList();

                if (foundUrlDatas != null)
                {
                    foreach (var urlData in foundUrlDatas)
                    {
                        store.Delete(urlData.Id);
                    }
                }
            }
            
        }

        /// <summary>
        /// Deletes matching rows with a single SQL statement. A null siteId or pageProvider adds no
        /// condition for that field.
        /// </summary>
        public void DeleteDirectlyAllCustomUrlsWithStatus(int httpStatus, string pageProvider = null, string siteId = null)
        {
            try
            {
                // httpStatus is an int and is joined into the SQL text. siteId and pageProvider
                // are passed as command parameters.
                string sql = "DELETE FROM tblBigTable WHERE Indexed_Integer01 = " + httpStatus.ToString() + " AND Boolean01 = 1";

                if (siteId != null)
                    sql += " AND Indexed_String03 = @siteId";

                if (pageProvider != null)
                    sql += " AND String04 = @pageProvider";

                using (var conn = new SqlConnection(_configuration.GetConnectionString("EPiServerDB")))
                {
                    var command = new SqlCommand(sql, conn);

                    if (siteId != null)
                        command.Parameters.AddWithValue("@siteId", siteId);

                    if (pageProvider != null)
                        command.Parameters.AddWithValue("@pageProvider", pageProvider);
                    
                    conn.Open();

                    // Runs the DELETE and ignores the count of affected rows.
                    command.ExecuteNonQuery();

                    conn.Close();
                }
            }
            catch 
            {
                // Any failure falls back to a store-based delete with customSetting 1 for all
                // languages. In that path, a null pageProvider matches only records whose
                // PageProvider is null, which differs from the SQL conditions above.
                DeleteUrls(httpStatus, pageProvider, null, siteId, 1, true);
            }
        }

        /// <summary>
        /// Delete all UrlData
        /// </summary>
        public bool DeleteAllUrls()
        {
            bool success = false;
            try
            {
                // Removes every URL record from the store, but not the extension entries.
                GetStoreUrlDatas.DeleteAll();
                success = true;
                _log.Debug("Deleted all URLs");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the method returns false.
                _log.Error("Error deleting URLs" + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Saves an extension entry, and on its first save copies the store identity into ObjectId
        /// and saves again. Entries that already have a non-zero ObjectId are saved once and the
        /// method returns.
        /// </summary>
        private void SaveUrlDataExtensionWithId(UrlDataExtension urlDataExtension)
        {
            var store = GetStoreUrlDataExtensions;

            var savedId = store.Save(urlDataExtension);

            if (urlDataExtension.ObjectId != 0)
                return;

            // StoreId is a long, so identities above int.MaxValue make Convert.ToInt32 throw.
            // CreateUrlDataExtension catches and logs that exception.
            urlDataExtension.ObjectId = Convert.ToInt32(savedId.StoreId);
            store.Save(urlDataExtension);
            
            // After the new id is written, any records in the extensions store that still hold
            // ObjectId 0 are deleted.
            var parameters = new Dictionary<string, object>
            {
                    {DynamicDataStoreSettings.UrlDataExtensionsFieldKeys.ObjectId, 0}
            };

            var urlsDatasToDelete = store.Find<UrlData>(parameters);
            foreach (var urlDataToDelete in urlsDatasToDelete)
            {
                store.Delete(urlDataToDelete.Id);
            }
        }

        /// <summary>
        /// A null sequence is ignored. Each record is handled by the single-record overload below.
        /// </summary>
        private void PopulateDataExtensions(IEnumerable<UrlData> urlDatas)
        {
            if (urlDatas != null)
            {
                foreach (var urlData in urlDatas)
                {
                    PopulateDataExtensions(urlData);
                }
            }           
        }

        public void PopulateDataExtensions(UrlData urlData)
        {
            if (urlData != null)
            {
                // Only 404 and 410 records get extensions. Other records keep whatever
                // UrlDataExtensions they already hold, and each qualifying record costs one store
                // query.
                if (urlData.HttpStatus == NOT_FOUND_404 ||
                    urlData.HttpStatus == GONE_410)
                {
                    urlData.UrlDataExtensions = GetUrlDataExtensions(urlData.ObjectId);
                }                
            }
        }

        /// <summary>
        /// Get all custom UrlData of a site with http status codes above 1000 (regular expression urls)
        /// </summary>
        public IEnumerable<UrlData> GetRegExURLs(string siteId)
        {
            var regexpUrlDatas = new List<UrlData>();
            using (var conn = new SqlConnection(_configuration.GetConnectionString("EPiServerDB")))
            {
                // Reads from the view through SQL instead of the store. It keeps custom records of
                // the given site whose HttpStatus is above 1000.
                var sql = "SELECT * FROM [VW_SeoManagerUrlDatas] WHERE [HttpStatus] > 1000 AND CustomSetting = 1 AND SiteId = @siteId";

                var cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@siteId", siteId);
                
                // SqlDataAdapter.Fill opens and closes the connection itself, so no explicit Open
                // is needed.
                var da = new SqlDataAdapter(cmd);
                var dt = new DataSet();
                da.Fill(dt);

                // With no rows the empty list is returned. Each row is turned into a UrlData by
                // its DataRow constructor.
                if (dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0)
                {
                    foreach (var row in dt.Tables[0].Rows)
                    {
                        regexpUrlDatas.Add(new UrlData((DataRow) row));
                    }
                }
            }

            return regexpUrlDatas;
        }

        /// <summary>
        /// Get all UrlData that are custom 301 redirects with a regexp request url
        /// </summary>
        public IEnumerable<UrlData> GetAllRegExRedirects(string siteId)
        {
            var regexpUrlDatas = new List<UrlData>();
            using (var conn = new SqlConnection(_configuration.GetConnectionString("EPiServerDB")))
            {
                // LIKE '^%' keeps request URLs whose first character is a caret, limited to custom
                // 301 records of the given site.
                var sql = "SELECT * FROM [VW_SeoManagerUrlDatas] WHERE [HttpStatus] = 301 AND CustomSetting = 1 AND SiteId = @siteId AND RequestUrl LIKE '^%'";

                var cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@siteId", siteId);
                
                var da = new SqlDataAdapter(cmd);
                var dt = new DataSet();
                da.Fill(dt);

                if (dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0)
                {
                    foreach (var row in dt.Tables[0].Rows)
                    {
                        regexpUrlDatas.Add(new UrlData((DataRow) row));
                    }
                }
            }

            return regexpUrlDatas;
        }

        public string GetAllURLsAsXML()
        {
            var xml = "";
            using (var conn = new SqlConnection(_configuration.GetConnectionString("EPiServerDB")))
            {
                // FOR XML RAW with ROOT returns one XML document. The root element is UrlDatas,
                // and each view row becomes a UrlData element whose columns are attributes.
                var sql = "SELECT * FROM [VW_SeoManagerUrlDatas] FOR XML RAW ('UrlData'), ROOT('UrlDatas')";

                var cmd = new SqlCommand(sql, conn);
                conn.Open();
                // Reading the result as XML needs an open connection, unlike the adapter-based
                // reads above.
                var reader = cmd.ExecuteXmlReader();
                reader.Read();
                // ReadOuterXml reads the whole root element and moves past it, so the loop ends
                // after one pass, once the reader reaches end of file.
                while (reader.ReadState != ReadState.EndOfFile)
                {
                    xml = reader.ReadOuterXml(); //Only one row
                }

                conn.Close();
            }

            return xml;
        }

        /// <summary>
        /// Builds an exact-match query from the request fields that are set. When
        /// SpecifyPageProvider is true, a null PageProvider is also matched as null. The result is
        /// lazy: filters and paging act on the sequence as it is enumerated, unless extensions are
        /// loaded, which loads the list once.
        /// </summary>
        public IEnumerable<UrlData> GetUrlDatas(SearchUrlRequest request)
        {
            // Fields left unset in the request add no condition. For example, a request with only
            // SiteId set returns every record of that site.
            var parameters = new Dictionary<string, object>();

            if (request.CustomSetting.HasValue)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.CustomSetting, request.CustomSetting);
            }

            if (request.HttpStatus != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, request.HttpStatus);
            }

            if (request.LanguageId != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, request.LanguageId);
            }

            if (request.NodeId != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.NodeId, request.NodeId);
            }

            if (request.RequestUrl != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.RequestUrl, request.RequestUrl);
            }

            if (request.SiteId != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, request.SiteId);
            }

            if (request.IsMaster.HasValue)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.IsMaster, request.IsMaster);
            }

            if (request.SpecifyPageProvider || request.PageProvider != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.PageProvider, request.PageProvider);
            }

            var urlDatas = GetStoreUrlDatas.Find<UrlData>(parameters);

            // RequestUrlFilters must not be null, because Any is called on it. Each non-empty
            // filter adds a case-sensitive Contains condition, and all of them must match.
            if (request.RequestUrlFilters.Any())
            {
                foreach (var requestFilter in request.RequestUrlFilters)
                {
                    if (!string.IsNullOrEmpty(requestFilter))
                    {
                        urlDatas = urlDatas.Where(url => url.RequestUrl.Contains(requestFilter));
                    }
                }
            }

            // Skip runs before Take. With Skip 20 and MaxCount 10, records 21 to 30 of the
            // filtered sequence are returned, and zero or null values disable paging.
            if (request.Skip != null && request.Skip > 0)
            {
                urlDatas = urlDatas.Skip(request.Skip.Value);
            }

            if (request.MaxCount != null && request.MaxCount > 0)
            {
                urlDatas = urlDatas.Take(request.MaxCount.Value);
            }

            if (request.PopulateDataExtensions)
            {
                // The list is loaded once, so the caller gets the objects that hold the extensions.
                urlDatas = urlDatas.ToList();
                PopulateDataExtensions(urlDatas);
            }

            return urlDatas;
        }

        /// <summary>
        /// Builds the same query as the overload above and also returns the filtered total through
        /// totalNumber.
        /// </summary>
        public IEnumerable<UrlData> GetUrlDatas(SearchUrlRequest request, out int totalNumber)
        {
            var parameters = new Dictionary<string, object>();

            if (request.CustomSetting.HasValue)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.CustomSetting, request.CustomSetting);
            }

            if (request.HttpStatus != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.HttpStatus, request.HttpStatus);
            }

            if (request.LanguageId != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.LanguageId, request.LanguageId);
            }

            if (request.NodeId != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.NodeId, request.NodeId);
            }

            if (request.RequestUrl != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.RequestUrl, request.RequestUrl);
            }

            if (request.SiteId != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, request.SiteId);
            }

            if (request.IsMaster.HasValue)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.IsMaster, request.IsMaster);
            }

            if (request.SpecifyPageProvider || request.PageProvider != null)
            {
                parameters.Add(DynamicDataStoreSettings.UrlDatasFieldKeys.PageProvider, request.PageProvider);
            }

            // Conditions are matched exactly by the store. The text filters below then narrow the
            // sequence in memory.
            var urlDatas = GetStoreUrlDatas.Find<UrlData>(parameters);

            if (request.RequestUrlFilters.Any())
            {
                foreach (var requestFilter in request.RequestUrlFilters)
                {
                    if (!string.IsNullOrEmpty(requestFilter))
                    {
                        urlDatas = urlDatas.Where(url => url.RequestUrl.Contains(requestFilter));
                    }
                }
            }

            // The total is counted after the text filters and before paging.
            totalNumber = urlDatas.Count();

            // Unlike the string-based overload, an out-of-range Skip is not reset here. With 30
            // matches and Skip 40, the page is empty while totalNumber is 30.
            if (request.Skip != null && request.Skip > 0)
            {
                urlDatas = urlDatas.Skip(request.Skip.Value);
            }

            if (request.MaxCount != null && request.MaxCount > 0)
            {
                urlDatas = urlDatas.Take(request.MaxCount.Value);
            }

            if (request.PopulateDataExtensions)
            {
                // The list is loaded once, so extensions are attached to the same objects the
                // caller receives.
                urlDatas = urlDatas.ToList();
                PopulateDataExtensions(urlDatas);
            }

            return urlDatas;
        }

        /// <summary>
        /// Returns the SiteId of the first record whose MasterId is startPageId and whose
        /// RedirectUrl is "/". If there is no such record, it returns null.
        /// </summary>
        public string GetSeoManagerSiteName(int startPageId)
        {
            var parameters = new Dictionary<string, object>()
            {
                {DynamicDataStoreSettings.UrlDatasFieldKeys.MasterId, startPageId},                
                {DynamicDataStoreSettings.UrlDatasFieldKeys.RedirectUrl, "/"},                
            };
                       
            var urlData = GetStoreUrlDatas.Find<UrlData>(parameters).FirstOrDefault();
            return urlData?.SiteId;
        }

        /// <summary>
        /// Moves every record of the old site name to the new one. If no record matches, nothing is
        /// saved.
        /// </summary>
        public void SetSiteId(string oldSiteName, string newSiteName)
        {
            var parameters = new Dictionary<string, object>()
            {
                { DynamicDataStoreSettings.UrlDatasFieldKeys.SiteId, oldSiteName },
            };

            var store = GetStoreUrlDatas;

            var urlDatas = store.Find<UrlData>(parameters).ToList();

            foreach (var urlData in urlDatas)
            {
                urlData.SiteId = newSiteName;
                // Saving under each record's own store Id updates it in place, so no duplicates
                // are created.
                store.Save(urlData, urlData.Id);
            }
        }
    }
}
