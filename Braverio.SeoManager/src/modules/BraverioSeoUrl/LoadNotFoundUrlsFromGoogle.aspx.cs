/*
 * Walks an administrator through importing not-found URLs from Google: log in through OAuth, pick
 * one of the account's sites, fetch its notFound and soft404 URLs, tick the ones to keep, and save
 * them as redirects. The visibility of the phLogin, phSites and phImpSuccess placeholders decides
 * which step is shown. Responses from GoogleWMTService are read as raw text and scanned with
 * regular expressions for siteUrl and pageUrl values. The drop-down filled by ShowSites has a
 * prompt at index 0, which lbGetUlrs_Click relies on to tell that no site was chosen.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using Braverio.SeoManager.Logic.Helpers;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [GuiPlugIn(RequiredAccess = EPiServer.Security.AccessLevel.Administer)]
    public partial class LoadNotFoundUrlsFromGoogle : BasePopupPage
    {
        /// <summary>
        /// Matches one pageUrl value per line, ignoring case; the greedy group runs up to the last
        /// quote on that line.
        /// </summary>
        private static readonly Regex reURLV3 = new Regex("\"pageUrl\": \"(.+)\"", RegexOptions.IgnoreCase);
        protected GoogleLoadNotFoundUrlsViewModel ViewModel { get; set; }

        public IGoogleLoadNotFoundUrlsViewHandler ViewHandler { get; set; }

        /// <summary>
        /// Evaluated once per page instance, when the object is constructed.
        /// </summary>
        protected string AuthURL = GoogleWMTService.GetAuthorizationURL();

        public LoadNotFoundUrlsFromGoogle()
        {
            if (ViewHandler == null)
            {
                ViewHandler = ServiceLocator.Current.GetInstance<IGoogleLoadNotFoundUrlsViewHandler>();
            }
        }

        #region Events

        protected override void OnInit(EventArgs e)
        {
            ViewModel = ViewHandler.GetDefaultViewModel();
            btnFetch.Text = ViewModel.Fetch;
            lbLoginAgain.Text = ViewModel.LoginAgain;
            lbGetUlrs.Text = ViewModel.GetUrls;
            btnCommit.Text = ViewModel.Commit;
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only on the first request: an existing Google login skips the login step and lists
            // the sites straight away.
            if (!IsPostBack)
            {
                if (GoogleWMTService.IsLoggedIn())
                {
                    phLogin.Visible = false;
                    phSites.Visible = true;
                    ShowSites();
                }
            }
        }

        protected void btnCommit_Click(object sender, EventArgs e)
        {
            var urls = new List<string>();
            foreach (RepeaterItem ri in rptURLs.Items)
            {
                // Relies on the repeater template order, where child control 1 is the checkbox and
                // child 2 is the bound literal holding the URL. Reordering the template breaks
                // these casts.
                if (((CheckBox)ri.Controls[1]).Checked)
                {
                    var url = ((System.Web.UI.DataBoundLiteralControl)ri.Controls[2]).Text;
                    // HTML tags around the URL are stripped and whitespace is trimmed before
                    // saving.
                    urls.Add(Regex.Replace(url, @"<[^>]+>", "").Trim());
                }
            }
            // pn is passed as the provider name, and the handler turns a blank value into null.
            var list = ViewHandler.ConvertToUrlDatas(urls, SessionHandler.SelectedLanguage, SessionHandler.SelectedSite, Request.QueryString["pn"]);
            ViewHandler.CommitBulkLoad(list);
            phImpSuccess.Visible = true;
            phSites.Visible = false;
            lblImportSuccess.Text = ViewModel.ImportSuccess;
        }

        protected void lbLoginAgain_Click(object sender, EventArgs e)
        {
            phLogin.Visible = true;
            lblMessage.Text = "";
            phSites.Visible = false;
            phImpSuccess.Visible = false;
            lblImportSuccess.Text = "";
        }

        protected void lbGetUlrs_Click(object sender, EventArgs e)
        {
            litURLs.Text = "";
            // Index 0 is the prompt item added by ShowSites and -1 means nothing is selected, so
            // both cases stop here.
            if (ddlSites.SelectedIndex < 1)
            {
                rptURLs.Visible = false;
                litURLs.Text = ViewModel.YouMust;
            }
            else
            {
                var urls = new List<string>();
                // The site URL is escaped as a single data string before the service call.
                var resp = GoogleWMTService.GetUrls(System.Uri.EscapeDataString(ddlSites.SelectedValue), "notFound", "web");
                if (resp.Success)
                {
                    var mat = reURLV3.Matches(resp.Response);
                    if (mat.Count > 0)
                    {
                        foreach (Match m in mat)
                        {
                            // Paths without a leading slash get one, so shop/item becomes
                            // /shop/item.
                            if (m.Groups[1].Value.StartsWith("/"))
                            {
                                urls.Add(m.Groups[1].Value);
                            }
                            else
                            {
                                urls.Add("/" + m.Groups[1].Value);
                            }
                        }
                    }

                    // The soft404 results are appended to the notFound results, so the list shows
                    // both categories together.
                    resp = GoogleWMTService.GetUrls(System.Uri.EscapeDataString(ddlSites.SelectedValue), "soft404", "web");
                    mat = reURLV3.Matches(resp.Response);
                    if (mat.Count > 0)
                    {
                        foreach (Match m in mat)
                        {
                            if (m.Groups[1].Value.StartsWith("/"))
                            {
                                urls.Add(m.Groups[1].Value);
                            }
                            else
                            {
                                urls.Add("/" + m.Groups[1].Value);
                            }
                        }
                    }

                    if (urls.Count == 0)
                    {
                        if (litURLs.Text == "")
                        {
                            litURLs.Text = ViewModel.NoURLs;
                        }
                        btnCommit.Enabled = false;
                        rptURLs.Visible = false;
                    }
                    else
                    {
                        // URLsFound is a format string that receives the combined count.
                        litURLs.Text = string.Format(ViewModel.URLsFound, urls.Count);
                        btnCommit.Enabled = true;
                        rptURLs.Visible = true;
                        rptURLs.DataSource = urls;
                        rptURLs.DataBind();
                    }
                }
                else
                {
                    // The error text is wrapped in line breaks because the literal renders raw
                    // HTML.
                    litURLs.Text = "<br/>" + string.Format(ViewModel.ErrorFormatted, resp.Error) + "<br/>";
                    rptURLs.Visible = false;
                }
            }
        }

        protected void btnFetch_Click(object sender, EventArgs e)
        {
            lblMessage.Text = "";
            // Cleared first so that repeated fetches do not add the sites twice.
            ddlSites.Items.Clear();

            // The authorization code is read from the hidCode posted form field.
            var resp = GoogleWMTService.OAuth2LogIn(Request.Form["hidCode"]);

            if (!resp.Success)
            {
                // The message is built as HTML with br separators, and the service error is added
                // only when it is not blank.
                lblMessage.Text = "<br/>" + ViewModel.LoginWasNot;
                if (!string.IsNullOrWhiteSpace(resp.Error))
                {
                    lblMessage.Text += "<br/>" + resp.Error;
                }

                lblMessage.Text += "<br/>";
                return;
            }

            phLogin.Visible = false;
            phSites.Visible = true;

            ShowSites();
        }

        #endregion

        #region private methods

        private void ShowSites()
        {
            var siteResp = GoogleWMTService.GetSites();

            if (siteResp.Success)
            {
                var respString = siteResp.Response;

                var re = new Regex("\"siteUrl\": \"(.+)\"", RegexOptions.IgnoreCase);
                var sitesMat = re.Matches(respString);

                if (sitesMat.Count > 0)
                {
                    // The prompt must stay first, at index 0, for the selection check in
                    // lbGetUlrs_Click.
                    ddlSites.Items.Add(ViewModel.PleaseSelect);
                    for (int i = 0; i < sitesMat.Count; i++)
                    {
                        ddlSites.Items.Add(sitesMat[i].Groups[1].Value);
                    }
                    phLogin.Visible = false;
                    phSites.Visible = true;
                }
                else
                {
                    // The no-sites message is written only when no earlier message is already
                    // present.
                    if (lblMessage.Text == "")
                    {
                        lblMessage.Text = "<br/>" + ViewModel.YouDoNotHaveSites + "<br/>";
                    }
                }
            }
            else
            {
                lblMessage.Text = "<br/>" + string.Format(ViewModel.ErrorFormatted, siteResp.Error) + "<br/>";
            }
        }
        #endregion

    }
}
