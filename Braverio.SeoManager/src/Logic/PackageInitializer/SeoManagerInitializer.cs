/*
 * Runs the add-on's package lifecycle in the CMS. Initialize resolves the services, fills in the
 * paths through InitConfiguration, and runs AfterInstall itself when the UrlData store does not
 * exist yet. Install adds the configuration section, creates the tables, copies the page files and
 * restores UrlData from an XML backup. Uninstall writes that backup first, then deletes the files,
 * removes the configuration and drops the tables. Every hook reads the fields that Initialize
 * sets, so Initialize has to run before them.
 */
using System;
using System.IO;
using System.Linq;
using EPiServer.Data.Dynamic;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Logging;
using EPiServer.Packaging;
using EPiServer.Packaging.Configuration;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Braverio.SeoManager.Logic.Common.Configuration;
using static Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
    /// <summary>
    /// ModuleDependency makes the CMS initialize the packaging module and the web initialization
    /// module before this one.
    /// </summary>
    [ModuleDependency(typeof(PackagingInitialization))]
    [InitializableModule]
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule))]
    public class SeoManagerInitializer : EPiServer.Packaging.PackageInitializer
    {
        private IConfigurationProvider _config;
        private IBraverioDatabaseProvider _database;
        private IConfigSettingsHandler _configSettingsHandler;
        private IFileProvider _fileProvider;
        private IUrlProvider _urlProvider;
        private ILogger _log;
        /// <summary>
        /// BeforeUninstall writes this file and AfterInstall reads it, so UrlData saved at
        /// uninstall comes back on a later install.
        /// </summary>
        private string _backupFilePath;

        /// <summary>
        /// Each step has its own try so that one failure does not stop the rest. The second and
        /// third swallow their exceptions without logging, so a failure shows up only as a missing
        /// table or file.
        /// </summary>
        public override void AfterInstall()
        {
            _log.Debug("AfterInstall is called.");
            try
            {
                _config.AddBraverioSectionGroupDefinition();
                _log.Information($"Added SeoManager configuration from web.config.");
            }
            catch (Exception ex)
            {
                _log.Error("Could not add SeoManager configuration.", ex);
            }

            try
            {
                string dbResult = _database.CreateDatabaseTables();
                // An empty string means success; any other text is the error message, which is
                // appended to the log entry.
                if (dbResult == "")
                {
                    _log.Information("Created tables in DB");
                }
                else
                {
                    _log.Error(@"Could not create tables in the DB. See ex.Message for details: " + dbResult);
                }
            }
            catch { }

            try
            {
                bool isSuccess = _fileProvider.CopyProtectedFilesToSiteRoot();
                if (isSuccess)
                {
                    _log.Information(
                        "404, 410 and sitemap files successfully copied to site root.");
                }
                else
                {
                    _log.Error(
                        "404, 410 and sitemap files could not be copied to site root.");
                }
            }
            catch { }

            try
            {
                // Records are saved one at a time. If an exception occurs partway, the records
                // already saved stay and the rest are skipped. The backup file is left in place
                // after the restore.
                if (File.Exists(_backupFilePath))
                {
                    _log.Information($"Found the file {_backupFilePath}");
                    var ser = new Serializer();
                    _log.Information($"Start deserialize {_backupFilePath}");
                    var backUp = ser.DeSerializeObject<UrlDataBackup>(_backupFilePath);
                    foreach (UrlData urlData in backUp.UrlDatas)
                    {
                        _urlProvider.SaveUrlData(urlData);
                    }
                    _log.Information($"Finished deserialize {_backupFilePath}");
                }
            }
            catch (Exception ex)
            {
                _log.Error("Could not restore UrlData.", ex);
            }
        }

        /// <summary>
        /// Has to run after the services are resolved, because it writes into _config,
        /// _fileProvider and _configSettingsHandler.
        /// </summary>
        private void InitConfiguration()
        {
            _log.Debug("InitConfiguration is called.");
            _configSettingsHandler.PackagingConfiguration = ServiceLocator.Current.GetInstance<IPackagingConfiguration>();
            _config.BraverioConfigurationXDocument = _configSettingsHandler.GetBraverioConfigurationXDocument();
            _fileProvider.SeoManagerPath = _configSettingsHandler.GetSeoManagerPath();
            // The backup path is joined with a backslash. A repository path "D:\pkgs" gives
            // "D:\pkgs\SEOManagerUrlDataBackup.xml".
            _backupFilePath = $"{_configSettingsHandler.GetLocalRepositoryPath()}\\SEOManagerUrlDataBackup.xml";
        }

        public override void AfterUpdate()
        {
            _log.Debug("AfterUpdate is called.");
            // An update only remaps the stores; the configuration, table and file steps of install
            // are not repeated.
            _database.RemapStores();
        }

        public override void BeforeUninstall()
        {
            _log.Debug("BeforeUninstall is called.");
            try
            {
                // The backup runs before the tables are dropped, while the data can still be read.
                // If it fails, the error is logged and uninstall goes on.
                var backUp = new UrlDataBackup();
                _log.Information("Get all UrlData");
                backUp.UrlDatas = _urlProvider.GetAll().ToList();
                var ser = new Serializer();
                _log.Information($"Serialize UrlData to {_backupFilePath}");
                ser.SerializeObject(_backupFilePath, backUp);
                _log.Information("UrlData backup done.");
            }
            catch (Exception ex)
            {
                _log.Error("UrlData backup failed.", ex);
            }

            // None of the steps from here on has its own try. An exception from any of them
            // reaches the caller and skips every later step.
            bool isSuccess = _fileProvider.DeleteProtectedFilesFromRoot();
            if (isSuccess)
            {
                _log.Information(
                    "404, 410 and sitemap files successfully removed from site root.");
            }
            else
            {
                _log.Error(
                    "404, 410 and sitemap files could not be removed from site root.");
            }

            _config.RemoveBraverioSectionGroupDefinition();
            _log.Information($"Removed SeoManager configuration from episerver.config.");

            string dbResult = _database.DropDatabaseTables();
            if (dbResult == "")
            {
                _log.Information("Dropped databases in DB");
            }
            else
            {
                _log.Error(@"Could not drop tables in the DB. See ex.Message for details: " + dbResult);
            }
        }

        public override void Initialize(InitializationEngine context)
        {
            // All the dependencies are resolved here, not in a constructor.
            _log = LogManager.GetLogger(typeof(SeoManagerInitializer));
            _database = ServiceLocator.Current.GetInstance<IBraverioDatabaseProvider>();
            _config = ServiceLocator.Current.GetInstance<IConfigurationProvider>();
            _fileProvider = ServiceLocator.Current.GetInstance<IFileProvider>();
            _configSettingsHandler = ServiceLocator.Current.GetInstance<IConfigSettingsHandler>();
            _urlProvider = ServiceLocator.Current.GetInstance<IUrlProvider>();
            InitConfiguration();
            base.Initialize(context);

            // A missing UrlData store is taken as a fresh install, and the install steps are run
            // directly. Once the store exists, this call is skipped.
            if (DynamicDataStoreFactory.Instance.GetStore(DynamicDataStoreSettings.UrlDatasStoreKey) == null)
            {
                AfterInstall();
            }
        }
    }
}
