/*
 * Lets an administrator upload a CSV of URLs, preview the parsed URL pairs in a grid, and then
 * save them as redirect records. The first button click parses the file through the view handler
 * and keeps the parse result in ViewState. The second click reads that result back, rebuilds the
 * records with the current checkbox options, and commits them. The upload postback must therefore
 * come before the commit postback. The urltype and pn query values are passed unchanged to both
 * conversions, and urltype=404 hides the four option checkboxes.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using EPiServer.DataAbstraction;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = EPiServer.Security.AccessLevel.Administer)]
    public partial class BulkLoadNotFoundUrls: BasePopupPage
    {
        protected BulkLoadNotFoundUrlsViewModel ViewModel { get; set; }

        public IBulkLoadNotFoundUrlsViewHandler ViewHandler { get; set; }
        /// <summary>
        /// The handler is resolved from the service locator when nothing has already been assigned
        /// to the property.
        /// </summary>
        public BulkLoadNotFoundUrls()
        {
            if (ViewHandler == null)
            {
                ViewHandler = ServiceLocator.Current.GetInstance<IBulkLoadNotFoundUrlsViewHandler>();
            }
        }

        #region UI Events

        protected override void OnInit(EventArgs e)
        {
            // ViewModel must be filled before the checkboxes and buttons are labelled below,
            // because every text comes from it.
            ViewModel = ViewHandler.GetDefaultViewModel();

            // For urltype=404 the import, map, preserve and absolute options are hidden rather
            // than labelled, so the user cannot change them on this page.
            if (Request.QueryString["urltype"] != "404")
            {
                chkImport2.Text = ViewModel.ChkImport;
                chkMapToExisting.Text = ViewModel.MapToExisting;
                chkPreserve.Text = ViewModel.ChkPreserve;
                chkAllowAbsolute.Text = ViewModel.ChkAllowAbsolute;
            }
            else
            {
                chkImport2.Visible = false;
                chkMapToExisting.Visible = false;
                chkPreserve.Visible = false;
                chkAllowAbsolute.Visible = false;
            }

            BindViewModelToControls(ViewModel);

            base.OnInit(e);
        }

        protected void uploadFileButton_OnClick(object sender, EventArgs e)
        {
            lblWarning.Text = "";
            // Mapping to existing content is only offered when import is ticked, and this is
            // worked out again on every upload click.
            chkMapToExisting.Enabled = chkImport2.Checked;

            if (CheckFileContent())
            {
                // The uploaded bytes are wrapped in a new MemoryStream, so the handler reads the
                // file from memory.
                var fileBytes = fileUploadControl.FileBytes;
                var formState = new BulkLoadNotFoundUrlsFormState
                {
                    File = new MemoryStream(fileBytes),
                    Lang = SessionHandler.SelectedLanguage
                };

                var result = ViewHandler.BulkLoad(
                    formState,
                    SessionHandler.SelectedSite, chkAllowAbsolute.Checked);

                if (result.Success)
                {
                    // Kept in ViewState so the commit postback can rebuild the records without a
                    // new upload. ViewState can only hold serializable objects, so the response
                    // object must be serializable.
                    ViewState["BulkLoad404TemporaryStorage"] = result;

                    var listToShow = this.ViewHandler.ConvertToUrlDatas(
                        result.UrlsPairs,
                        formState.Lang,
                        SessionHandler.SelectedSite,
                        Request.QueryString["pn"],
                        Request.QueryString["urltype"],
                        chkImport2.Checked,
                        chkMapToExisting.Checked,
                        chkPreserve.Checked
                    );

                    fileGridView.DataSource = listToShow;
                    fileGridView.DataBind();

                    // The language check only runs when more than one language is enabled, because
                    // otherwise no record can belong to another language.
                    var activeLanguages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled();

                    if (activeLanguages.Count > 1)
                    {
                        var recordsWithOtherLang = false;
                        foreach (var item in result.UrlsPairs)
                        {
                            foreach (var lang in activeLanguages)
                            {
                                if (string.Compare(lang.LanguageID, formState.Lang, true) != 0)
                                {
                                    // A source URL counts as another language when that language
                                    // code followed by a slash sits at index 0 or 1, which allows
                                    // one leading slash. Example: selected language en, enabled
                                    // sv, and From /sv/produkter gives IndexOf("sv/") = 1, so the
                                    // warning is shown and both loops stop.
                                    if (item.From.IndexOf(lang.LanguageID + "/") == 0 || item.From.IndexOf(lang.LanguageID + "/") == 1)
                                    {
                                        recordsWithOtherLang = true;
                                        lblWarning.Text = ViewModel.LanguageWarning;
                                        break;
                                    }
                                }
                            }

                            if (recordsWithOtherLang)
                            {
                                break;
                            }
                        }
                    }

                    // Set the current visible view.
                    uploadMultiView.SetActiveView(commitView);
                }
                else
                {
                    // A failed parse keeps the upload view and shows the files placeholder
                    // together with the error text.
                    errorMessageLabel.Text = ViewModel.ErrorUploadingFile;
                    filesPlaceHolder.Visible = true;
                }
            }
            else
            {
                errorMessageLabel.Text = ViewModel.NotAcceptedFileTypeText;
            }
        }

        protected void commitFileImport_OnClick(object sender, EventArgs e)
        {
            // Depends on the ViewState entry written by a successful upload click in an earlier
            // postback of this page.
            var result = ViewState["BulkLoad404TemporaryStorage"] as BulkLoadResponse;
            // Records are rebuilt with the checkbox states and session language at commit time, so
            // options changed after the preview are the ones that get saved.
            var listToShow = this.ViewHandler.ConvertToUrlDatas(
                result.UrlsPairs,
                SessionHandler.SelectedLanguage,
                SessionHandler.SelectedSite,
                Request.QueryString["pn"],
                Request.QueryString["urltype"],
                chkImport2.Checked,
                chkMapToExisting.Checked,
                chkPreserve.Checked);

            // On failure the user is sent back to the upload view, and the options stay visible.
            if (!ViewHandler.CommitBulkLoad(listToShow).Success)
            {
                errorMessageLabel.Text = ViewModel.ErrorUploadingFile;
                uploadMultiView.SetActiveView(uploadView);
                return;
            }

            // Set the current visible view.
            uploadMultiView.SetActiveView(successView);
            // After a successful commit the options are hidden because the import is finished.
            chkPreserve.Visible = false;
            chkImport2.Visible = false;
            chkMapToExisting.Visible = false;
            chkAllowAbsolute.Visible = false;
        }

        #endregion

        #region Private Methods
        private void BindViewModelToControls(BulkLoadNotFoundUrlsViewModel viewModel)
        {
            uploadFileButton.Text = uploadFileButton.ToolTip = viewModel.UploadButtonText;
            commitFileImport.Text = commitFileImport.ToolTip = viewModel.CommitUploadButtonText;
        }

        /// <summary>
        /// Accepts only an uploaded file whose lower-cased extension is .csv. For example, Urls.CSV
        /// passes, while a name with no extension gives an empty extension and fails.
        /// </summary>
        private bool CheckFileContent()
        {
            // Get the setup file name and extension.
            if (fileUploadControl.HasFile)
            {
                var filePath = Path.GetExtension(fileUploadControl.FileName);
                if (filePath != null)
                {
                    var fileExtension = filePath.ToLower();
                    var allowedExtensions = new[] { ".csv" };

                    foreach (var allowedExtension in allowedExtensions)
                    {
                        if (fileExtension == allowedExtension)
                            return true;
                    }
                }
            }

            return false;
        }
        
        #endregion

    }
}
