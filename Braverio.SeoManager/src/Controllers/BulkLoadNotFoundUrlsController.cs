using System;
using System.IO;
using System.Linq;
using EPiServer.Data;
using EPiServer.Data.Dynamic;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Braverio.SeoManager.modules.BraverioSeoUrl;
using Braverio.SeoManager.Logic.Common;

namespace Braverio.SeoManager.Controllers
{
    /// <summary>
    /// Loads URLs from a CSV file: upload, preview, then commit them as 404s (urltype=404) or as
    /// redirects, 302 with status=302 and 301 otherwise. The parsed file waits in the
    /// BulkLoadResponse store between the preview and the commit.
    /// </summary>
    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class BulkLoadNotFoundUrlsController : BaseController
    {
        /// <summary>
        /// Holds the model built by Init on each request. The posted model only supplies checkbox
        /// states.
        /// </summary>
        protected BulkLoadNotFoundUrlsViewModel ViewModel { get; set; }

        public IBulkLoadNotFoundUrlsViewHandler ViewHandler { get; set; }

        public BulkLoadNotFoundUrlsController(IBulkLoadNotFoundUrlsViewHandler viewHandler)
        {
            // The injected handler wins. The service locator supplies one only when null is
            // passed.
            ViewHandler = viewHandler ?? ServiceLocator.Current.GetInstance<IBulkLoadNotFoundUrlsViewHandler>();
        }

        [HttpGet]
        public IActionResult Index()
        {
            Init(null);
            ViewModel.uploadViewVisible = true;
            return View(ViewModel);
        }

        [HttpPost]
        public IActionResult uploadFileButton_OnClick(BulkLoadNotFoundUrlsViewModel viewModel, IFormFile fileUploadControl)
        {
            Init(viewModel);
            ViewModel.lblWarningText = "";
            // Mapping to existing URLs can only be chosen when the import option is checked.
            ViewModel.chkMapToExistingEnabled = ViewModel.chkImport2Checked;

            if (!CheckFileContent(fileUploadControl))
            {
                ViewModel.errorMessageLabelText = ViewModel.NotAcceptedFileTypeText;
                ViewModel.uploadViewVisible = true;
                return View(ViewModel);
            }

            BulkLoadResponse result;
            var formState = new BulkLoadNotFoundUrlsFormState { Lang = SessionHandler.SelectedLanguage };
            // The upload stream is disposed when this block ends, so BulkLoad must read the whole
            // file before it returns.
            using (var stream = fileUploadControl.OpenReadStream())
            {
                formState.File = stream;
                result = ViewHandler.BulkLoad(formState, SessionHandler.SelectedSite, ViewModel.chkAllowAbsoluteChecked);
            }

            if (!result.Success)
            {
                ViewModel.errorMessageLabelText = ViewModel.ErrorUploadingFile;
                ViewModel.filesPlaceHolderVisible = true;
                ViewModel.uploadViewVisible = true;
                return View(ViewModel);
            }

            var id = Identity.NewIdentity();
            // The parsed result is kept under a new identity. Its Guid goes out in BulkLoadId and
            // comes back with the commit post.
            typeof(BulkLoadResponse).GetOrCreateStore().Save(result, id);
            ViewModel.BulkLoadId = id.ExternalId.ToString();
            ViewModel.UrlsPairs = result.UrlsPairs;
            // The preview uses the options as posted with the upload.
            ViewModel.UrlDataItems = ViewHandler.ConvertToUrlDatas(result.UrlsPairs, formState.Lang, SessionHandler.SelectedSite,
                Request.Query[Constants.ProviderNameKey], Request.Query["urltype"], ViewModel.chkImport2Checked, ViewModel.chkMapToExistingChecked, ViewModel.chkPreserveChecked);

            // Rows that start with the segment of another enabled language than the selected one
            // get the warning, e.g. "/sv/..." while English is selected.
            var activeLanguages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled();
            // Checked only when more than one language is enabled. A match at index 0 or 1 covers
            // paths with and without a leading slash, e.g. "sv/a" and "/sv/a". Language ids
            // compare ignoring case.
            if (activeLanguages.Count > 1 && result.UrlsPairs.Any(pair => activeLanguages.Any(lang =>
                    string.Compare(lang.LanguageID, formState.Lang, true) != 0
                    && (pair.From.IndexOf(lang.LanguageID + "/") == 0 || pair.From.IndexOf(lang.LanguageID + "/") == 1))))
            {
                ViewModel.lblWarningText = ViewModel.LanguageWarning;
            }

            ViewModel.commitViewVisible = true;
            return View(ViewModel);
        }

        [HttpPost]
        public IActionResult commitFileImport_OnClick(BulkLoadNotFoundUrlsViewModel viewModel)
        {
            Init(viewModel);
            var store = typeof(BulkLoadResponse).GetOrCreateStore();
            // A missing or malformed BulkLoadId yields no id and ends on the error screen.
            var id = Guid.TryParse(viewModel?.BulkLoadId, out var guid) ? Identity.NewIdentity(guid) : null;
            var result = id == null ? null : store.Load<BulkLoadResponse>(id);
            if (result == null || result.UrlsPairs == null)
            {
                ViewModel.errorMessageLabelText = ViewModel.ErrorUploadingFile;
                ViewModel.uploadViewVisible = true;
                return View(ViewModel);
            }

            // Rows are converted again from the stored pairs, with the options as posted with the
            // commit, so changes made since the preview apply.
            var listToShow = ViewHandler.ConvertToUrlDatas(result.UrlsPairs, SessionHandler.SelectedLanguage, SessionHandler.SelectedSite,
                Request.Query[Constants.ProviderNameKey], Request.Query["urltype"], ViewModel.chkImport2Checked, ViewModel.chkMapToExistingChecked, ViewModel.chkPreserveChecked);
            var committed = ViewHandler.CommitBulkLoad(listToShow);
            // The stored upload is deleted whether or not the commit succeeds. After a failure the
            // file must be uploaded again.
            store.Delete(id);

            if (!committed.Success)
            {
                ViewModel.errorMessageLabelText = ViewModel.ErrorUploadingFile;
                ViewModel.uploadViewVisible = true;
                return View(ViewModel);
            }

            ViewModel.successViewVisible = true;
            ViewModel.chkPreserveVisible = false;
            ViewModel.chkImport2Visible = false;
            ViewModel.chkMapToExistingVisible = false;
            ViewModel.chkAllowAbsoluteVisible = false;
            return View(ViewModel);
        }

        /// <summary>
        /// The screen's texts, and the options as posted; the options are offered for redirects
        /// only, not for 404s.
        /// </summary>
        private void Init(BulkLoadNotFoundUrlsViewModel posted)
        {
            // A fresh default model is built on each request.
            ViewModel = ViewHandler.GetDefaultViewModel();
            ViewModel.uploadFileButtonText = ViewModel.UploadButtonText;
            ViewModel.commitFileImportText = ViewModel.CommitUploadButtonText;
            // urltype is read from the query string, so posts must keep it in the URL for a 404
            // load to hide the options.
            if (Request.Query["urltype"] != "404")
            {
                ViewModel.chkImport2Text = ViewModel.ChkImport;
                ViewModel.chkMapToExistingText = ViewModel.MapToExisting;
                ViewModel.chkPreserveText = ViewModel.ChkPreserve;
                ViewModel.chkAllowAbsoluteText = ViewModel.ChkAllowAbsolute;
                if (posted != null)
                {
                    ViewModel.chkImport2Checked = posted.chkImport2Checked;
                    ViewModel.chkMapToExistingChecked = posted.chkMapToExistingChecked;
                    ViewModel.chkPreserveChecked = posted.chkPreserveChecked;
                    ViewModel.chkAllowAbsoluteChecked = posted.chkAllowAbsoluteChecked;
                }
            }
            else
            {
                ViewModel.chkImport2Visible = false;
                ViewModel.chkMapToExistingVisible = false;
                ViewModel.chkPreserveVisible = false;
                ViewModel.chkAllowAbsoluteVisible = false;
            }
        }

        /// <summary>
        /// Only a non-empty .csv file is taken.
        /// </summary>
        private static bool CheckFileContent(IFormFile file)
        {
            // The extension compare ignores case, so "urls.CSV" passes. A null or zero-length file
            // fails.
            return file != null && file.Length > 0
                   && string.Equals(Path.GetExtension(file.FileName), ".csv", StringComparison.OrdinalIgnoreCase);
        }
    }
}
