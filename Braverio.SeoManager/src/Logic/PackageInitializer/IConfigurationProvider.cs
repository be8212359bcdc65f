/*
 * Adds, removes and updates a configuration section group definition, and exposes the
 * configuration XML document as a settable property.
 */
using System.Xml.Linq;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
	public interface IConfigurationProvider
	{
		void AddBraverioSectionGroupDefinition();

		void RemoveBraverioSectionGroupDefinition();

		void UpdateBraverioSectionGroupDefinition();

		XDocument BraverioConfigurationXDocument { get; set; }
	}
}
