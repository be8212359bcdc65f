/*
 * User control that reads the file version of the assembly holding this code on each load and
 * exposes it as AssemblyVersion.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System.Diagnostics;
using System.Reflection;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
    public class HeaderRegion : UserControl
    {
        public string AssemblyVersion { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            // The version comes from the file's version resource at asm.Location.
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(asm.Location);
            AssemblyVersion = fvi.FileVersion;
        }        
    }
}
