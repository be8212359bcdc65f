using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Framework.Web;

namespace Braverio.SeoManager.Logic.Core
{
    /// <summary>
    /// Extensions that ask the registered template resolver about a page's rendering.
    /// </summary>
    public static class PageDataExtensions
    {
        /// <summary>
        /// A fixed combination of template type category flags used for every check.
        /// </summary>
        private const TemplateTypeCategories RequestTemplateCategories = TemplateTypeCategories.Request;

        /// <summary>
        /// Takes a page and returns true if it has a template pathway.
        /// </summary>
        /// <param name="pageData"></param>
        /// <returns></returns>
        public static bool HasTemplate(this PageData pageData)
        {
            var templateResolver = ServiceLocator.Current.GetInstance<ITemplateResolver>();
            // True only when the resolver finds a template for the page within those categories.
            return templateResolver.HasTemplate(pageData, RequestTemplateCategories);
        }
    }
}
