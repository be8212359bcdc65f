/*
 * Extension helpers that treat catalog nodes and entries alike, each choosing its branch by the
 * runtime type of the content.
 */
using EPiServer.Commerce.Catalog.ContentTypes;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Collections.Generic;
using System.Linq;

namespace Braverio.SeoManager.Commerce.Models
{
    public static class CatalogContentBaseExtensions
    {
        public static bool IsSupported(this CatalogContentBase ccb)
        {
            // Only nodes and entries are supported; every other catalog type returns false.
            if (ccb is NodeContent || ccb is EntryContentBase)
            {
                return true;
            }

            return false;
        }

        public static string GetSeoUri(this CatalogContentBase ccb)
        {
            if (ccb is EntryContentBase)
            {
                return ((EntryContentBase)ccb).SeoUri;
            }
            else if (ccb is NodeContent)
            {
                return ((NodeContent)ccb).SeoUri;
            }

            // Other types give an empty string, which GetDefaultView treats as having no SEO URI.
            return "";
        }

        public static string GetDisplayName(this CatalogContentBase ccb)
        {
            if (ccb is EntryContentBase)
            {
                return ((EntryContentBase)ccb).DisplayName;
            }
            else if (ccb is NodeContent)
            {
                return ((NodeContent)ccb).DisplayName;
            }

            // Types that are neither entry nor node fall back to the content Name.
            return ccb.Name;
        }

        public static List<Language> GetLanguages(this CatalogContentBase ccb, IContentService contentService)
        {
            // Creates one Language per existing language; LanguageId and Culture both hold the
            // culture name, such as "sv", and Name comes from the content service.
            var languages = ccb.ExistingLanguages.Select((p, i) => new Language
            {
                LanguageId = p.Name,
                Culture = p.Name,
                Name = contentService.GetLanguageName(p.Name)
            });

            return languages.ToList();
        }
    }
}
