using System.Xml.Linq;

namespace Braverio.SeoManager.Logic.Common.Configuration
{
    /// <summary>
    /// Locates and loads the configuration document and the SEO manager path.
    /// </summary>
    public interface IConfigSettingsHandler
	{
		string GetBraverioConfigurationXDocumentPath();

		XDocument GetBraverioConfigurationXDocument();

		string GetSeoManagerPath();
	}
}
