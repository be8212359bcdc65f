// Registers the given generated view classes at the paths MVC looks up. The stray
// LicenseAndSettings "Index - Copy" class (a copy of GoneUrls/Index) is compiled and not registered.
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_CustomUrls_Index), "mvc.1.0.view", "/Views/CustomUrls/Index.cshtml")]
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_TempUrls_Index), "mvc.1.0.view", "/Views/TempUrls/Index.cshtml")]
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_GoneUrls_Index), "mvc.1.0.view", "/Views/GoneUrls/Index.cshtml")]
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_NotFoundUrls_Index), "mvc.1.0.view", "/Views/NotFoundUrls/Index.cshtml")]
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_LicenseAndSettings_Index), "mvc.1.0.view", "/Views/LicenseAndSettings/Index.cshtml")]
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_Shared_Header), "mvc.1.0.view", "/Views/Shared/Header.cshtml")]
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItem(typeof(AspNetCore.Braverio_Seo_Manager_Package_Views_Views_Shared_TabNavigation), "mvc.1.0.view", "/Views/Shared/TabNavigation.cshtml")]
