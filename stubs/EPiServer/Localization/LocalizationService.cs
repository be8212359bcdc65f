// Stand-in for the CMS localization service (EPiServer.Framework.Localization): strings from the XML
// language files in the lang folders beside the application, e.g. "/pages/customurls/filter".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EPiServer.Framework.Localization
{
    public class LocalizationService
    {
        private static LocalizationService _current;
        private readonly List<XElement> _languages;

        private LocalizationService(IEnumerable<string> files)
        {
            _languages = files.Select(f => XDocument.Load(f).Root).SelectMany(r => r.Elements("language")).ToList();
        }

        public static LocalizationService Current =>
            _current ??= new LocalizationService(Directory.Exists(Path.Combine(AppContext.BaseDirectory, "lang"))
                ? Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "lang"), "*.xml", SearchOption.AllDirectories)
                : new string[0]);

        /// <summary>The string under the key's path in the first language file that has it, else the key's last part.</summary>
        public string GetString(string resourceKey)
        {
            var parts = resourceKey.Split('/', StringSplitOptions.RemoveEmptyEntries);
            foreach (var language in _languages)
            {
                XElement element = language;
                foreach (var part in parts)
                {
                    element = element?.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, part, StringComparison.OrdinalIgnoreCase));
                }
                if (element != null) return element.Value;
            }
            return parts.LastOrDefault() ?? "";
        }
    }
}
