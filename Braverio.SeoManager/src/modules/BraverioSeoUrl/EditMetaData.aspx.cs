/*
 * Edits the name/value metadata extensions attached to one URL record in an admin popup, and
 * creates the record when no id is given. OnInit reads the URL id, type and language from the
 * query string, falling back to posted form fields. It then loads the view model and, on first
 * load only, binds the extension repeater and the language list. SaveChanges and
 * DeleteUrlDataExtension both rebuild every posted row through HandleEditMetaDataRows, send the
 * rows to ViewHandler.UpdateViewModel, reload the view model with the returned id and rebind. For
 * a new URL, saving first rejects a URL that already exists, and afterwards points the form at the
 * new id.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using EPiServer;
using EPiServer.Core;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.PageExtensions;
using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;

#endregion

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = EPiServer.Security.AccessLevel.Administer)]
    public class EditMetaData : BasePopupPage
    {

        /// <summary>
        /// Loaded in OnInit on every request and replaced after each update, so event handlers
        /// always see the current record's texts and extensions.
        /// </summary>
        protected EditMetaDataViewModel ViewModel { get; set; }

        public IEditMetaDataViewHandler ViewHandler { get; set; }

        public IAdminManager AdminManager { get; set; }

        /// <summary>
        /// Zero means no record yet. It is set in OnInit and replaced by the id returned from an
        /// update that created a record.
        /// </summary>
        private int _urlId;
        private int _urlType;

        protected HtmlForm form1;
        protected DropDownList ddLanguages;
        protected Repeater rptrExtensions;
        protected LinkButton SaveChangesButton;

        /// <summary>
        /// Overwritten in OnInit by the "lang" query value, which is null when absent. It
        /// preselects the language list and is carried into the relocated form action.
        /// </summary>
        private string _lang = "";

        /// <summary>
        /// Both properties are still null while the constructor runs, so both services always come
        /// from the service locator here.
        /// </summary>
        public EditMetaData()
            : base()
        {
            if (ViewHandler == null)
                ViewHandler = ServiceLocator.Current.GetInstance<IEditMetaDataViewHandler>();

            if (AdminManager == null)
                AdminManager = ServiceLocator.Current.GetInstance<IAdminManager>();
        }

        protected override void OnInit(EventArgs e)
        {
            try
            {
                // Convert.ToInt32 turns a missing value into 0 and throws on non-numeric text.
                // Example: no urlid, posted UrlDataItemId=12 gives _urlId 12.
                _urlId = Convert.ToInt32(Request.QueryString["urlid"]);
                if (_urlId == 0 && Convert.ToInt32(Request.Form["UrlDataItemId"]) != 0)
                    _urlId = Convert.ToInt32(Request.Form["UrlDataItemId"]);
            }
            catch
            {
                // Reached when either value fails to parse; _urlId then keeps whatever was set
                // before the exception, normally 0.
                Response.Write("Did not get a urlid, we will create a new url...<br/>");
            }
            try
            {
                // Same query-then-form fallback as the id; parse errors are ignored and leave
                // whatever was set before the failure, normally 0.
                _urlType = Convert.ToInt32(Request.QueryString["urltype"]);
                if (_urlType == 0 && Convert.ToInt32(Request.Form["UrlType"]) != 0)
                    _urlType = Convert.ToInt32(Request.Form["UrlType"]);
            }
            catch { }

            try
            {
                _lang = Request.QueryString["lang"];
            }
            catch { }

            
            // Loaded before postback event handlers run, because SaveChanges reads its error
            // message and the rows from this model.
            ViewModel = ViewHandler.GetDefaultViewModel(_urlId, _urlType, base.SessionHandler.SelectedSite);
                
            // On postbacks the repeater and drop-down are not rebound here; the event handlers
            // rebind the repeater after their updates.
            if (!Page.IsPostBack)
            {
                rptrExtensions.DataSource = ViewModel.UrlDataItem.UrlDataExtensions;
                rptrExtensions.DataBind();
        
                base.SetupLanguageDropDown(ddLanguages, ViewModel.Languages);
                ddLanguages.SelectedValue = _lang;
            }


            SaveChangesButton.Text = SaveChangesButton.ToolTip = ViewModel.SaveButtonText;

            base.OnInit(e);
        }

       
        protected void Page_Load(object sender, System.EventArgs e)
        {
           
        }

        protected void SaveChanges(object sender, EventArgs e)
        {
            var needToRelocateForm = false;

            var requestUrl = Request.Form["RequestUrl"];
            // The posted URL is normalised by AdminManager before the existence check and the save
            // use it.
            requestUrl = AdminManager.HandleUrlStrings(requestUrl);

            // Create versus edit is decided by the query string alone, not by _urlId, which may
            // have come from the posted UrlDataItemId.
            var urlIdParam = Convert.ToInt32(Request.QueryString["urlid"]);
            if (urlIdParam == 0)
            {
                needToRelocateForm = true;
                // When the URL already exists, a startup alert shows the view model's message and
                // nothing is saved.
                if (UrlExist(requestUrl, base.SessionHandler.SelectedSite, ddLanguages.SelectedValue, true))
                {
                    ClientScript.RegisterStartupScript(GetType(), "popupscript", "<script language='javascript'>alert('" + ViewModel.UrlAlreadyExistsErrorMessage + "')</script>");
                    return;
                }
            }

            // Passing 0 gives Delete = true only to a posted row whose parsed id is 0; every other
            // row is sent unchanged.
            var editMetaDataRows = HandleEditMetaDataRows(0);
            var editMetaDataFormState = new EditMetaDataFormState()
            {
                UrlDataId = _urlId,
                RequestUrl = requestUrl,
                Rows = editMetaDataRows,
                Language = ddLanguages.SelectedValue,
                SiteId = base.SessionHandler.SelectedSite,
                IsChanged = true
            };

            // Returns the record id, which may be new; the view model and repeater are reloaded
            // from that id.
            var result = ViewHandler.UpdateViewModel(editMetaDataFormState);
            ViewModel = ViewHandler.GetDefaultViewModel(result, _urlType, base.SessionHandler.SelectedSite);

            rptrExtensions.DataSource = ViewModel.UrlDataItem.UrlDataExtensions;
            rptrExtensions.DataBind();

            // Continues only when this save created a record. Example: _urlId 0, result 57 gives
            // _urlId 57.
            if (_urlId != 0 || result == 0)
                return;

            _urlId = result;

            // The next postback then carries urlid=57 in its query string, so it edits that record
            // instead of creating another. The type in that action is always 404.
            if (needToRelocateForm)
                form1.Action = string.Format("EditMetaData.aspx?urlid={0}&urltype=404&lang={1}", result.ToString(), _lang);
        }

        /// <summary>
        /// CommandArgument is the id of the extension to remove. All posted rows are sent with that
        /// one marked Delete, and IsChanged is false, unlike in SaveChanges.
        /// </summary>
        protected void DeleteUrlDataExtension(object sender, CommandEventArgs e)
        {
            var requestUrl = Request.Form["RequestUrl"];
            var editMetaDataRows = HandleEditMetaDataRows(Convert.ToInt32(e.CommandArgument));

            var editMetaDataFormState = new EditMetaDataFormState()
            {
                UrlDataId = _urlId,
                RequestUrl = requestUrl,
                Rows = editMetaDataRows,
                Language = ddLanguages.SelectedValue,
                SiteId = base.SessionHandler.SelectedSite,
                IsChanged = false
            };

            var result = ViewHandler.UpdateViewModel(editMetaDataFormState);
            ViewModel = ViewHandler.GetDefaultViewModel(result, _urlType, base.SessionHandler.SelectedSite);

            rptrExtensions.DataSource = ViewModel.UrlDataItem.UrlDataExtensions;
            rptrExtensions.DataBind();

            // Keeps the new id for the rest of this request when the update created the record.
            if (_urlId == 0 && result != 0)
                _urlId = result;
        }

        /// <summary>
        /// Each form key DataExtensionName&lt;id&gt; yields one existing row. Example: key
        /// DataExtensionName14 gives Id 14, its name, the value of DataExtensionValue14, and Delete
        /// when urlExtensionId is 14. A non-numeric suffix throws FormatException.
        /// </summary>
        private List<EditMetaDataRow> HandleEditMetaDataRows(int urlExtensionId)
        {
            var editList = new List<EditMetaDataRow>();

            foreach (var key in Request.Form)
            {
                if (!key.ToString().StartsWith("DataExtensionName"))
                    continue;

                var id = Convert.ToInt32(key.ToString().Replace("DataExtensionName", ""));

                editList.Add(new EditMetaDataRow()
                {
                    Id = id,
                    Name = Request.Form["DataExtensionName" + id],
                    Value = Request.Form["DataExtensionValue" + id],
                    Delete = (urlExtensionId == id)
                });
            }

            // Adds at most one new row with Id 0, from the AddDataExtension fields. It is skipped
            // when the name is empty or equals an existing row's name.
            foreach (var key in Request.Form)
            {
                if (key.ToString() != "AddDataExtensionName")
                    continue;

                if (string.IsNullOrEmpty(Request.Form["AddDataExtensionName"]) || AlreadyExists(editList, Request.Form["AddDataExtensionName"]))
                    continue;

                editList.Add(new EditMetaDataRow()
                {
                    Id = 0,
                    Name = Request.Form["AddDataExtensionName"],
                    Value = Request.Form["AddDataExtensionValue"],
                    Delete = false
                });
            }

            return editList;
        }

        /// <summary>
        /// Exact, case-sensitive match on Name.
        /// </summary>
        private bool AlreadyExists(IEnumerable<EditMetaDataRow> dataExtList, string name)
        {
            return dataExtList.Any(row => row.Name == name);
        }
    }
}
