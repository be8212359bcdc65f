using System.Collections.Specialized;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage
{
    public static class NVCExtensions
    {
        /// <summary>
        /// The language's display name; a language not in the collection yet is looked up and added.
        /// </summary>
        public static string GetLang(this NameValueCollection languageTranslations, string languageId)
        {
            // A null id is read under the "" key.
            if (languageTranslations[languageId ?? ""] == null)
            {
                try
                {
                    var thisLanguage = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().Load(languageId);
                    // The name is stored under the branch's own LanguageID, which later calls find
                    // as long as it matches languageId.
                    if (thisLanguage != null) languageTranslations.Add(thisLanguage.LanguageID, thisLanguage.Name);
                    // Returns null when Load finds nothing. An exception falls through to the
                    // collection read below.
                    return thisLanguage?.Name;
                }
                catch
                {
                }
            }
            return languageTranslations[languageId ?? ""];
        }
    }
}
