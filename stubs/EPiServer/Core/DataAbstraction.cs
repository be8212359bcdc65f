// Stand-in for EPiServer.DataAbstraction (languages, versions, language settings), EPiServer.Filters,
// the content part of EPiServer.Security, EPiServer.Packaging and EPiServer.UI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EPiServer.Core;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Hosting;

namespace EPiServer.DataAbstraction
{
    public class LanguageBranch
    {
        public LanguageBranch(string languageID, string name, bool enabled = true, int sortIndex = 0)
        {
            LanguageID = languageID; Name = name ?? languageID; Enabled = enabled; SortIndex = sortIndex;
            URLSegment = languageID;
        }
        public string LanguageID { get; }
        public CultureInfo Culture => CultureInfo.GetCultureInfo(LanguageID);
        public string Name { get; }
        public bool Enabled { get; }
        public int SortIndex { get; }
        /// <summary>The segment that starts the URLs of this language ("/sv/...").</summary>
        public string URLSegment { get; set; }
        public string IconPath { get; set; }
        public string ResolvedIconPath => string.IsNullOrEmpty(IconPath) ? SystemIconPath() : IconPath;
        public string SystemIconPath() => "/App_Themes/Default/Images/flags/" + LanguageID + ".gif";
    }

    public interface ILanguageBranchRepository
    {
        IList<LanguageBranch> ListEnabled();
        IList<LanguageBranch> ListAll();
        LanguageBranch Load(string languageID);
        LanguageBranch Load(CultureInfo language);
    }

    public class ContentVersion
    {
        public ContentVersion(ContentReference contentLink, string name, string languageBranch, VersionStatus status, DateTime saved, bool isMasterLanguageBranch)
        {
            ContentLink = contentLink; Name = name; LanguageBranch = languageBranch; Status = status; Saved = saved; IsMasterLanguageBranch = isMasterLanguageBranch;
        }
        public ContentReference ContentLink { get; }
        public string Name { get; }
        public string LanguageBranch { get; }
        public VersionStatus Status { get; }
        public DateTime Saved { get; }
        public bool IsMasterLanguageBranch { get; }
    }

    public interface IContentVersionRepository
    {
        /// <summary>The item's versions, oldest first.</summary>
        IEnumerable<ContentVersion> List(ContentReference contentLink);
        ContentVersion Load(ContentReference contentLink);
    }

    public interface IContentLanguageSettingsHandler
    {
        /// <summary>The fallback languages set on the item (or inherited from its ancestors) for a language.</summary>
        string[] GetFallbackLanguages(ContentReference contentLink, string languageBranch);
    }
}

namespace EPiServer.Filters
{
    /// <summary>Filters out content that is not published now (not published yet, expired, a draft or deleted).</summary>
    public class FilterPublished
    {
        public FilterPublished() { }

        public bool ShouldFilter(IContent content)
        {
            if (content == null || content.IsDeleted) return true;
            if (!(content is IVersionable v)) return false;
            var now = DateTime.Now;
            return v.Status != VersionStatus.Published || (v.StartPublish.HasValue && v.StartPublish.Value > now) || (v.StopPublish.HasValue && v.StopPublish.Value <= now);
        }
    }

    /// <summary>Filters out content that has no template to render it.</summary>
    public class FilterTemplate
    {
        public FilterTemplate() { }

        public bool ShouldFilter(IContent content) =>
            content == null || !ServiceLocator.Current.GetInstance<EPiServer.Web.ITemplateResolver>()
                .HasTemplate(content, EPiServer.Framework.Web.TemplateTypeCategories.Request);
    }
}

namespace EPiServer.Security
{
    [Flags]
    public enum AccessLevel { NoAccess = 0, Read = 1, Create = 2, Edit = 4, Delete = 8, Publish = 16, Administer = 32, FullAccess = 63, Undefined = 0x40000000 }

    public static class ContentSecurityExtensions
    {
        /// <summary>Roles that may change content (everyone may read it).</summary>
        public static readonly string[] EditorRoles = { "WebEditors", "WebAdmins", "Administrators", "CmsAdmins", "CmsEditors" };
        public static readonly string[] AdministratorRoles = { "WebAdmins", "Administrators", "CmsAdmins" };

        /// <summary>Whether the current user has the access level on the content.</summary>
        public static bool QueryDistinctAccess(this IContent content, AccessLevel access)
        {
            if (access == AccessLevel.NoAccess || access == AccessLevel.Read) return content != null;
            var principal = PrincipalInfo.CurrentPrincipal;
            if (principal?.Identity == null || !principal.Identity.IsAuthenticated) return false;
            var roles = (access & AccessLevel.Administer) != 0 ? AdministratorRoles : EditorRoles;
            return roles.Any(principal.IsInRole);
        }
    }
}

namespace EPiServer.Packaging
{
    /// <summary>Marker module: the package system's start-up.</summary>
    public class PackagingInitialization { }

    /// <summary>
    /// Base of an add-on's package initializer. The hooks are called by the package manager when it
    /// installs, updates or removes the package; this host has no package manager, so every start runs
    /// AfterUpdate, and the others run only when the add-on itself calls them (e.g. AfterInstall on first start).
    /// </summary>
    public abstract class PackageInitializer : IInitializableModule
    {
        public virtual void AfterInstall() { }
        public virtual void AfterUpdate() { }
        public virtual void BeforeUninstall() { }
        public virtual void Initialize(InitializationEngine context) { AfterUpdate(); }
        public virtual void Uninitialize(InitializationEngine context) { }
    }
}

namespace EPiServer.Packaging.Configuration
{
    public interface IPackagingConfiguration
    {
        /// <summary>Folder of the installed packages' files.</summary>
        string RepositoryPath { get; }
        /// <summary>Folder of the protected add-ons.</summary>
        string ProtectedAddOnsPath { get; }
    }

    [ServiceConfiguration(typeof(IPackagingConfiguration), Lifecycle = ServiceInstanceScope.Singleton)]
    public class PackagingConfiguration : IPackagingConfiguration
    {
        public PackagingConfiguration(IWebHostEnvironment environment)
        {
            RepositoryPath = Path.Combine(environment.ContentRootPath, "App_Data", "Packages");
            ProtectedAddOnsPath = Path.Combine(environment.ContentRootPath, "modules", "_protected");
        }
        public string RepositoryPath { get; }
        public string ProtectedAddOnsPath { get; }
    }
}

namespace EPiServer.UI
{
    /// <summary>The WebForms edit-page base of older CMS versions.</summary>
    public class EditContentWebFormsBase
    {
        protected virtual bool SetMasterPageOnPreInit => true;
    }
}
