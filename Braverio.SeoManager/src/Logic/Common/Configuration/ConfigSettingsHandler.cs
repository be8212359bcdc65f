using System;
using System.IO;
using System.Xml.Linq;
using EPiServer.Packaging.Configuration;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Hosting;

namespace Braverio.SeoManager.Logic.Common.Configuration
{
    /// <summary>
    /// Reads the add-on's configuration file, Braverio.SeoManager.config, shipped beside its assembly.
    /// </summary>
    [ServiceConfiguration(typeof(IConfigSettingsHandler))]
    public class ConfigSettingsHandler : IConfigSettingsHandler
    {
        public IPackagingConfiguration PackagingConfiguration { get; set; }

        public string GetBraverioConfigurationXDocumentPath()
        {
            return Path.Combine(GetSeoManagerPath(), "Braverio.SeoManager.config");
        }

        public XDocument GetBraverioConfigurationXDocument()
        {
            return XDocument.Load(GetBraverioConfigurationXDocumentPath());
        }

        public string GetSeoManagerPath()
        {
            return Path.GetDirectoryName(typeof(ConfigSettingsHandler).Assembly.Location);
        }

        /// <summary>
        /// The site's App_Data folder, where the backup of the URL data is kept.
        /// </summary>
        public string GetLocalRepositoryPath()
        {
            return Path.Combine(ServiceLocator.Current.GetInstance<IWebHostEnvironment>().ContentRootPath, "App_Data");
        }
    }
}
