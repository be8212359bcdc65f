/*
 * Serves an admin page for editing the named metadata values stored with one URL record, limited
 * by role to the listed groups. Every action first runs Init, which reads the record id, URL type
 * and language from the query string, with form fallbacks, and loads the matching view model.
 * SaveChanges and DeleteUrlDataExtension both build the row list from posted form fields, pass it
 * to the view handler in a form state and reload the model for the id it returns. A save with no
 * record id checks the request URL for duplicates and, once the record is created, points the form
 * at the new id.
 */
namespace Braverio.SeoManager.Controllers
{
    using System;

    using EPiServer;
    using EPiServer.Core;
    using EPiServer.ServiceLocation;
    using EPiServer.Web.Routing;

    using Braverio.SeoManager.Logic.Common;
    using Braverio.SeoManager.Logic.Core;
    using Braverio.SeoManager.Logic.Data;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.modules.BraverioSeoUrl;

    using IContent = EPiServer.Core.IContent;
    using System.Linq;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Authorization;
    using System.Collections.Generic;

    [Authorize(Roles = "Administrators,WebAdmins,SEOGroup")]
    public class EditMetaDataController : BaseController
    {
        #region Private Fields

        /// <summary>
        /// Per-request values set by Init; both stay 0 when absent or not numeric.
        /// </summary>
        private int _urlId = 0;
        private int _urlType = 0;
        protected EditMetaDataViewModel ViewModel { get; set; }
        #endregion

        #region MEMBERS
        public IEditMetaDataViewHandler ViewHandler { get; set; }
        public IAdminManager AdminManager { get; set; }
        #endregion

        #region CONSTRUCTOR
        private string _lang = "";
        public EditMetaDataController(IEditMetaDataViewHandler viewHandler,
            IAdminManager adminManager)
        {
            this.ViewHandler = viewHandler;
            this.AdminManager = adminManager;

            if (this.ViewHandler == null)
                this.ViewHandler = ServiceLocator.Current.GetInstance<IEditMetaDataViewHandler>();

            if (this.AdminManager == null)
                this.AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();
        }
        #endregion

        /// <summary>
        /// Must run before any action reads _urlId, _urlType, _lang or ViewModel. Convert.ToInt32
        /// gives 0 for a missing value, so the form field is consulted only when the query gives 0
        /// or nothing. A non-numeric query value throws inside the try and skips the form fallback.
        /// </summary>
        private void Init()
        {
            try
            {
                _urlId = Convert.ToInt32((string)Request.Query["urlid"]);
                if (_urlId == 0 && Convert.ToInt32((string)Request.Form["UrlDataItemId"]) != 0)
                    _urlId = Convert.ToInt32((string)Request.Form["UrlDataItemId"]);
            }
            catch { ; }
            try
            {
                _urlType = Convert.ToInt32((string)Request.Query["urltype"]);
                if (_urlType == 0 && Convert.ToInt32((string)Request.Form["UrlType"]) != 0)
                    _urlType = Convert.ToInt32((string)Request.Form["UrlType"]);
            }
            catch { ; }
            try
            {
                // A missing "lang" key gives null here, which is copied into the view model as the
                // language.
                _lang = (string)Request.Query["lang"];
            }
            catch { ; }

            this.ViewModel = ViewHandler.GetDefaultViewModel(_urlId, _urlType, SessionHandler.SelectedSite);

            ViewModel.SelectedLanguage = _lang;
            ViewModel.SaveChangesButtonText = ViewModel.SaveButtonText;
        }

        // GET: EditMetaData
        [HttpGet]
        public IActionResult Index()
        {
            this.Init();
            return View(ViewModel);
        }

        [HttpPost]
        public IActionResult SaveChanges(EditMetaDataViewModel viewModel)
        {
            bool newRequestUrl = false;
            this.Init();
            // A language posted with the form replaces the one from the query string for the
            // duplicate check and the save.
            if (viewModel?.SelectedLanguage != null)
            {
                _lang = viewModel.SelectedLanguage;
            }

            var requestUrl = Request.Form["RequestUrl"];
            requestUrl = AdminManager.HandleUrlStrings(requestUrl);


            // Only a request with no url id, in the query string or the posted form, counts as new
            // and is checked for duplicates.
            if (this._urlId == 0)
            {
                newRequestUrl = true;
                if (UrlExist(requestUrl, SessionHandler.SelectedSite, _lang, true))
                {
                    ViewModel.StartupScript = "<script language='javascript'>alert('" + ViewModel.UrlAlreadyExistsErrorMessage + "')</script>";
                    return View(ViewModel);
                }
            }

            // Passing 0 keeps every row, since only a row whose id equals the argument is flagged
            // for deletion.
            var rows = this.HandleEditMetaDataRows(0);

            EditMetaDataFormState state = new EditMetaDataFormState()
            {
                UrlDataId = this._urlId,
                RequestUrl = requestUrl,
                Rows = rows,
                Language = _lang,
                SiteId = SessionHandler.SelectedSite,
                IsChanged = true
            };

            int urlDataId = ViewHandler.UpdateViewModel(state);

            ViewModel = ViewHandler.GetDefaultViewModel(urlDataId, _urlType, SessionHandler.SelectedSite);
            ViewModel.SelectedLanguage = _lang;
            ViewModel.SaveChangesButtonText = ViewModel.SaveButtonText;

            // A record that already existed, or a save that returned id 0, just reloads. Only a
            // newly created record goes on to repoint the form.
            if (this._urlId != 0 || urlDataId == 0)
                return View(ViewModel);

            _urlId = urlDataId;
            if (newRequestUrl)
            {
                // Points the next post at the new record, so a second save updates it instead of
                // creating another. For id 42 and language "en" the query becomes
                // "?urlid=42&urltype=404&lang=en".
                ViewModel.form1Action = string.Format(ViewModel.ModulesPath + "EditMetaData?urlid={0}&urltype=404&lang={1}", urlDataId.ToString(), _lang);
                ViewModel.MyQueryString = string.Format("?urlid={0}&urltype=404&lang={1}", urlDataId.ToString(), _lang);
            }
            return View(ViewModel);
        }

        [HttpPost]
        public IActionResult DeleteUrlDataExtension(EditMetaDataViewModel viewModel)
        {
            this.Init();

            // The request URL is passed as posted, without the normalising and duplicate check
            // that SaveChanges applies.
            var requestUrl = Request.Form["RequestUrl"];

            // The posted command argument is the id of the row to remove, and that row alone is
            // flagged for deletion.
            var rows = HandleEditMetaDataRows(Convert.ToInt32(viewModel.eCommandArgument));

            EditMetaDataFormState state = new EditMetaDataFormState()
            {
                UrlDataId = this._urlId,
                RequestUrl = requestUrl,
                Rows = rows,
                Language = _lang,
                SiteId = SessionHandler.SelectedSite,
                IsChanged = false
            };

            int urlDataId = ViewHandler.UpdateViewModel(state);

            ViewModel = ViewHandler.GetDefaultViewModel(urlDataId, _urlType, SessionHandler.SelectedSite);
            ViewModel.SelectedLanguage = _lang;
            ViewModel.SaveChangesButtonText = ViewModel.SaveButtonText;


            if (this._urlId == 0 && urlDataId != 0)
            {
                _urlId = urlDataId;
            }
            return View(ViewModel);

        }

        /// <summary>
        /// Rebuilds the rows from form fields named "DataExtensionName" followed by an id, such as
        /// "DataExtensionName7" paired with "DataExtensionValue7". A suffix that is not a number
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private List<EditMetaDataRow> HandleEditMetaDataRows(int urlExtensionId)
        {
            List<EditMetaDataRow> dataExtentionList = new List<EditMetaDataRow>();
            foreach (var key in Request.Form.Keys)
            {
                if (key != null && key.StartsWith("DataExtensionName"))
                {
                    int id = Convert.ToInt32(key.Replace("DataExtensionName", ""));
                    dataExtentionList.Add(
                        new EditMetaDataRow()
                        {
                            Id = id,
                            Name = Request.Form["DataExtensionName" + id],
                            Value = Request.Form["DataExtensionValue" + id],
                            Delete = urlExtensionId == id,
                        }
                        );
                }
            }
            // new extension
            foreach (var key in Request.Form.Keys)
            {
                // The add fields become one extra row with id 0, only when a name was entered and
                // no posted row already has that name.
                if (key == "AddDataExtensionName" && !string.IsNullOrEmpty(Request.Form["AddDataExtensionName"]))
                {
                    if (!AlreadyExists(dataExtentionList, Request.Form["AddDataExtensionName"]))
                    {
                        dataExtentionList.Add(
                        new EditMetaDataRow()
                        {
                            Id = 0,
                            Name = Request.Form["AddDataExtensionName"],
                            Value = Request.Form["AddDataExtensionValue"],
                            Delete = false
                        }
                        );
                    }
                }
            }

            return dataExtentionList;
        }


        private bool AlreadyExists(List<EditMetaDataRow> dataExtList, string name)
        {
            // Requires an exact name match, so the same name in another case is not a duplicate.
            return dataExtList.Any(row => row.Name == name);
        }
    }
}
