/*
 * Base for edit-mode pages. It fills injectable properties on construction, keeps the master page,
 * and finds an icon path for a language.
 */
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.UI;

namespace Braverio.SeoManager.modules.BraverioSeoUrl.BasePage
{
	public class BaseContentPage : EditContentWebFormsBase
	{
		public BaseContentPage()
		{
			ServiceLocator.Current.Buildup(this);    // for injecting what we need
		}

		protected override bool SetMasterPageOnPreInit
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Tries the language's resolved icon path first, then its system icon path. When neither
		/// exists, or loading throws, it builds a path from the id, so "sv" gives
		/// "/App_Themes/Default/Images/flags/sv.gif".
		/// </summary>
		public string GetLanguageIcon(string languageId)
		{
			var languageBranchRepository = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>();
			try
			{
				var lang = languageBranchRepository.Load(languageId);
				if (lang != null)
				{
					if (lang.ResolvedIconPath != null)
					{
						return lang.ResolvedIconPath;
					}
					else if (lang.SystemIconPath() != null)
					{
						return lang.SystemIconPath();
					}
				}
			}
			catch
			{
			}

			return string.Format("/App_Themes/Default/Images/flags/{0}.gif", languageId);
		}
	}
}
