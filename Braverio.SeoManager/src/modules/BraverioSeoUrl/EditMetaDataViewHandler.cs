/*
 * Builds the view model for an admin page that adds or edits one URL record and its name/value
 * metadata rows, then writes the posted form back through the URL provider. GetDefaultViewModel
 * loads the record by id, or uses an empty record when none is found, and fills the translated
 * labels. For gone (410) entries it also makes the URL read-only. UpdateViewModel first saves the
 * URL record itself when the form reports a change, which can produce a new id. It then uses that
 * id to save or delete each metadata row, and EditMetaDataFormState and EditMetaDataRow carry the
 * posted values into it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Net;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using Microsoft.AspNetCore.Routing;
using Language = Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.Language;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    /// <summary>
    /// Registered with the service locator under IEditMetaDataViewHandler, so callers resolve it
    /// through that interface.
    /// </summary>
    [ServiceConfiguration(typeof(IEditMetaDataViewHandler))]
    public class EditMetaDataViewHandler : BaseAdminPageViewHandler, IEditMetaDataViewHandler
    {

        public EditMetaDataViewHandler(IAdminManager adminManager, IUrlProvider urlProvider, IUrlFormatter urlFormatter, ISiteProvider siteProvider, IContentService contentService) : base(adminManager, urlProvider,
             urlFormatter, siteProvider, contentService)
        {
            // Prefix for this page's label keys, set in the constructor so it is in place before
            // any Translate call in this handler.
            BaseTranslationPath = "/pages/editmetadata/";
        }

        public EditMetaDataViewModel GetDefaultViewModel(int urlId, int urlType, string siteId)
        {

            UrlData urlDataItem = UrlProvider.GetUrlData(urlId);
            // When no record exists for the id, for example urlId 0 for a new URL, an empty
            // UrlData with an empty extension list is used instead, so the view can read
            // UrlDataExtensions without a null check.
            if (urlDataItem == null)
            {
                urlDataItem = new UrlData();
                urlDataItem.UrlDataExtensions = new List<UrlDataExtension>();
            }

            // The headline depends only on urlId: 0 picks the "addurl" text and any other id picks
            // "editurl", even when the lookup found nothing.
            var model = new EditMetaDataViewModel
            {
                UrlType = urlType,

                UrlDataItem = urlDataItem,

                HeadlineText = (urlId == 0) ? Translate("addurl") : Translate("editurl"),
                UrlText = Translate("url"),

                SiteUrlText = Translate("siteurl"),
                MetadataText = Translate("metadata"),
                MetaNameText = Translate("metaname"),
                MetaValueText = Translate("metavalue"),
                SaveButtonText = Translate("savebutton"),
                New = Translate("new"),
                UrlAlreadyExistsErrorMessage = Translate("errormessage"),
                UrlInputType = "text",
                LanguageText = Translate("languagetext"),
                Languages = GetSiteLanguages(siteId),
                LanguageTranslations=GetLanguageTranslations(),
                PressEnterToEdit = Translate("pressentertoedit"),
                PressEnterToSave = Translate("pressentertosave"),
                DeleteButtonText = Translate("deletebuttontext"),
                LanguageWarning =Translate("languagewarning")
            };

            // A 410 URL is not editable here: the input becomes hidden and the stored request URL
            // is appended to the site URL label, so a label "Site: " with "/old-page" becomes
            // "Site: /old-page". The headline changes only if its translated text contains "404".
            if (urlType == Constants.GONE_410)
            {
                model.UrlInputType = "hidden";
                model.SiteUrlText = model.SiteUrlText + model.UrlDataItem.RequestUrl;
                model.HeadlineText = model.HeadlineText.Replace("404", "410");
            }

            return model;
        }

        /// <summary>
        /// Returns the id the metadata rows were saved under: the id assigned by the save for a new
        /// record, otherwise formState.UrlDataId.
        /// </summary>
        public int UpdateViewModel(EditMetaDataFormState formState)
        {
            int urlId = formState.UrlDataId;

            // When IsChanged is false the URL record is left untouched, and only the metadata rows
            // below are processed, using the id from the form.
            if (formState.IsChanged)
            {
                UrlData urlData = new UrlData();

                if (urlId != 0)
                {
                    urlData = UrlProvider.GetUrlData(urlId);
                    // Only 404 records take the posted URL, language and site. For any other
                    // status the stored values are saved back unchanged.
                    if (urlData.HttpStatus == Constants.NOT_FOUND_404)
                    {
                        urlData.RequestUrl = formState.RequestUrl;
                        urlData.Language = formState.Language;
                        urlData.SiteId = formState.SiteId;
                    }
                    // Extensions with a repeated name are collapsed, keeping the first of each, so
                    // names ["title","title","desc"] become ["title","desc"] before the save.
                    if (urlData.UrlDataExtensions.Any())
                    {
                        urlData.UrlDataExtensions =
                            urlData.UrlDataExtensions.GroupBy(x => x.Name).Select(ue => ue.First()).ToList();
                    }

                    UrlProvider.SaveUrlData(urlData);
                }
                else
                {
                    urlData.Language = formState.Language;
                    urlData.RequestUrl = formState.RequestUrl;
                    urlData.SiteId = formState.SiteId;

                    // A record without an id is marked as a custom 404 master entry before its
                    // first save.
                    if (urlData.ObjectId == 0)
                    {
                        urlData.CustomSetting = true;
                        urlData.HttpStatus = Convert.ToInt32(HttpStatusCode.NotFound);
                        urlData.IsMaster = true;
                    }

                    // New records go through the collide-checking save instead of the plain
                    // SaveUrlData used for existing ones.
                    UrlProvider.SaveUrlDataWithCollideCheck(urlData, true, true);
                }

                // If the save filled in ObjectId, the new id replaces 0 so the rows below attach
                // to the created record. If ObjectId stays 0, the rows are saved with UrlDataId 0.
                if (urlId == 0 && urlData.ObjectId > 0)
                {
                    urlId = urlData.ObjectId;
                }
            }

            // Each row is either deleted or saved. A row marked Delete never reaches the save
            // call.
            foreach (var metaDataRow in formState.Rows)
            {
                if (metaDataRow.Delete)
                {
                    // A row marked for deletion with Id 0 was never stored, so it is simply
                    // skipped.
                    if (metaDataRow.Id != 0)
                    {
                        // The record is reloaded for each deleted row so the stored extension can
                        // be found by its id.
                        var urlData = UrlProvider.GetUrlData(urlId);
                        var extension = urlData.UrlDataExtensions.FirstOrDefault(x => x.ObjectId == metaDataRow.Id);
                        UrlProvider.DeleteUrlDataExtension(extension);
                    }

                    continue;
                }

                // The row's Id is passed as ObjectId, so new rows (Id 0) and existing rows go
                // through the same save call.
                var urlDataExtension = new UrlDataExtension
                {
                    ObjectId = metaDataRow.Id,
                    UrlDataId = urlId,
                    Name = metaDataRow.Name,
                    Value = metaDataRow.Value
                };

                UrlProvider.SaveUrlDataExtension(urlDataExtension);
            }

            return urlId;
        }
    }

    /// <summary>
    /// Data for the edit page: the record being edited plus translated labels. The properties after
    /// LanguageWarning are not set by GetDefaultViewModel.
    /// </summary>
    public class EditMetaDataViewModel : BaseViewModel
    {
        public int UrlType { get; set; }

        public string HeadlineText { get; set; }
        public string UrlText { get; set; }
        public string SiteUrlText { get; set; }
        public string UrlInputType { get; set; }

        public string MetadataText { get; set; }
        public string MetaNameText { get; set; }
        public string MetaValueText { get; set; }
        public string SaveButtonText { get; set; }

        public UrlData UrlDataItem { get; set; }

        public string New { get; set; }
        public string UrlAlreadyExistsErrorMessage { get; set; }

        public string LanguageText { get; set; }
        public List<Language> Languages { get; set; }
        public NameValueCollection LanguageTranslations { get; set; }

        public string PressEnterToEdit { get; set; }
        public string PressEnterToSave { get; set; }
        public string DeleteButtonText { get; set; }

        public string LanguageWarning { get; set; }

        public string SaveChangesButtonText { get; set; }
        public string SelectedLanguage { get; set; }

        public string StartupScript { get; set; }

        public string form1Action { get; set; }

        public string eCommandArgument { get; set; }

        public string MyQueryString { get; set; }
    }

    /// <summary>
    /// Posted form data for UpdateViewModel. UrlDataId 0 means a new URL record, and IsChanged
    /// decides whether the URL record itself is saved.
    /// </summary>
    public class EditMetaDataFormState
    {
        public int UrlDataId { get; set; }
        public string RequestUrl { get; set; }
        public List<EditMetaDataRow> Rows { get; set; }
        public string Language { get; set; }
        public string SiteId { get; set; }
        public bool IsChanged { get; set; }
    }

    /// <summary>
    /// One metadata name/value row. Id 0 marks a row that is not yet stored, and Delete tells
    /// UpdateViewModel to remove the row instead of saving it.
    /// </summary>
    public class EditMetaDataRow
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Delete { get; set; }
    }
}
