/*
 * Copies three page files (the configured 404 and 410 pages and the sitemap page) from the module
 * folder into the site's content root, and deletes them from there again. SeoManagerPath must be
 * assigned before copying; the content root is looked up through the service locator on every use.
 * Both public methods return true only when their work finished, and they log the details of any
 * failure.
 */
using System;
using System.IO;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Hosting;
using Braverio.SeoManager.Logic.Common.Configuration.Global;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
    public class FileProvider : IFileProvider
    {
        private readonly ILogger _log;

        /// <summary>
        /// Set from outside before CopyProtectedFilesToSiteRoot runs. A null value interpolates as
        /// an empty string, so the source path would become just a backslash and the file name.
        /// </summary>
        public string SeoManagerPath { get; set; }

        private static string SiteRoot
        {
            // Read again on every access. The trailing '/' is trimmed so that the joins below add
            // exactly one separator; a trailing backslash is not trimmed.
            get { return ServiceLocator.Current.GetInstance<IWebHostEnvironment>().ContentRootPath.TrimEnd('/'); }
        }

        public FileProvider()
        {
            _log = LogManager.GetLogger(typeof(FileProvider));
        }

        public bool CopyProtectedFilesToSiteRoot()
        {
            // `&=` on bool does not short-circuit, so all three copies are tried even after one
            // fails. The result is true only if every copy succeeded.
            bool ret = true;
            ret &= CopyFileFromModuleToRoot(GlobalSettings.FileNotFound);
            ret &= CopyFileFromModuleToRoot(GlobalSettings.FileGone);
            ret &= CopyFileFromModuleToRoot("BraverioSeoManagerSitemap.aspx");
            return ret;
        }

        /// <summary>
        /// File.Copy does not overwrite, so a file already in the site root makes the copy fail and
        /// this returns false. Only IOException is caught; other failures, such as access errors or
        /// a missing site root, reach the caller.
        /// </summary>
        private bool CopyFileFromModuleToRoot(string fileName)
        {
            bool ret = false;

            try
            {
                // The source path is joined with a backslash and the destination with a forward
                // slash. With a module path "M" and the name "x.aspx", the source is "M\x.aspx".
                string sourcePath = $"{SeoManagerPath}\\{fileName}";
                string destinationPath = $"{SiteRoot}/{fileName}";
                _log.Debug($"Copying file to site root, from: {sourcePath} to {destinationPath}");
                File.Copy(sourcePath, destinationPath);
                ret = true;
            }
            catch (IOException ex)
            {
                _log.Error("CopyFileFromModuleToRoot", ex);
            }

            return ret;
        }

        public bool DeleteProtectedFilesFromRoot()
        {
            // Stays false if an IOException escapes any of the first three deletes. In that case
            // the deletes that follow are skipped; other exception types reach the caller.
            bool ret = false;
            string serverPath = SiteRoot + "/";

            try
            {
                // The 404 file is deleted only when the configured name equals the default name,
                // ignoring case. A file with any other configured name stays in the site root.
                if (string.Compare(GlobalSettings.FileNotFound, "BraverioSeoManagerPageNotFound.aspx", true) == 0)
                {
                    string destinationPath = $"{serverPath}{GlobalSettings.FileNotFound}";
                    _log.Debug($"Deleting 404 file {destinationPath} from site root");
                    File.Delete(destinationPath);
                }

                if (string.Compare(GlobalSettings.FileGone, "BraverioSeoManagerPageGone.aspx", true) == 0)
                {
                    string destinationPath = $"{serverPath}{GlobalSettings.FileGone}";
                    _log.Debug($"Deleting 410 file {destinationPath} from site root");
                    File.Delete(destinationPath);
                }

                // The sitemap file is deleted on every call.
                if (string.Compare("BraverioSeoManagerSitemap.aspx", "BraverioSeoManagerSitemap.aspx", true) == 0)
                {
                    string destinationPath = $"{serverPath}BraverioSeoManagerSitemap.aspx";
                    _log.Debug($"Deleting sitemap file {destinationPath} from site root");
                    File.Delete(destinationPath);
                }

                // This inner try catches every exception type and only logs it. A failure to
                // delete the mobile sitemap therefore never changes the result. File.Delete does
                // not throw when the file is absent.
                try
                {
                    // Mobile sitemap remove any ways
                    string destinationPath = serverPath + "BraverioSeoManagerMobileSitemap.aspx";
                    File.Delete(destinationPath);
                }
                catch (Exception exx)
                {
                    _log.Error("Delete error", exx);
                }

                ret = true;
            }
            catch (IOException ex)
            {
                _log.Error("Delete error", ex);
            }

            return ret;
        }
    }
}
