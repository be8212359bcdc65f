using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Razor;

namespace Braverio.SeoManager.Logic.Presentation
{
    /// <summary>
    /// The add-on's POST actions (e.g. btnFilter_OnClick) re-render their screen with View(model):
    /// a screen view of the add-on's controllers that has no view of its own is the controller's
    /// Index view.
    /// </summary>
    public class IndexViewLocationExpander : IViewLocationExpander
    {
        private const string Key = "seomanager";

        public void PopulateValues(ViewLocationExpanderContext context)
        {
            var action = context.ActionContext.ActionDescriptor as ControllerActionDescriptor;
            if (context.IsMainPage && action != null && action.ControllerTypeInfo.Assembly == typeof(IndexViewLocationExpander).Assembly)
            {
                context.Values[Key] = "1";
            }
        }

        public IEnumerable<string> ExpandViewLocations(ViewLocationExpanderContext context, IEnumerable<string> viewLocations)
        {
            if (!context.Values.ContainsKey(Key)) return viewLocations;
            return viewLocations.Concat(viewLocations.Where(l => l.Contains("{1}")).Select(l => l.Replace("{0}", "Index")));
        }
    }
}
