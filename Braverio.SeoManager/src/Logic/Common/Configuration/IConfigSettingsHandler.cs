/*
 * Exposes the XML configuration document and its path, the module and local repository paths, and
 * a settable packaging configuration.
 */
using System.Xml.Linq;
using EPiServer.Packaging.Configuration;

namespace Braverio.SeoManager.Logic.Common.Configuration
{
    public interface IConfigSettingsHandler
	{
		string GetBraverioConfigurationXDocumentPath();

		XDocument GetBraverioConfigurationXDocument();

		string GetSeoManagerPath();

		IPackagingConfiguration PackagingConfiguration { get; set; }

		string GetLocalRepositoryPath();
	}
}
