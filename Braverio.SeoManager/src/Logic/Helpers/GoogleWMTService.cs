/*
 * Talks to Google's OAuth 2.0 and Webmasters v3 endpoints over HttpWebRequest, and keeps the
 * access and refresh tokens in HttpOnly cookies on the current HTTP context. A caller sends the
 * user to GetAuthorizationURL, passes the returned code to OAuth2LogIn, which stores the tokens,
 * and then calls GetSites or GetUrls. Those wrappers retry once after RefreshAccessToken when the
 * first call fails with 401. Most calls need HttpContext.Current, and failures come back inside
 * Resp objects rather than as exceptions.
 */
using System;
using System.Data;
using System.Text;
using System.Net;
using System.IO;
using System.Web;
using System.Text.RegularExpressions;
namespace Braverio.SeoManager.Logic.Helpers
{
	internal class GoogleWMTService
	{
		private const string TokenType = "Bearer";
		private const string ClientID = "YOUR_CLIENT_ID";
		private const string ClientSecret = "YOUR_CLIENT_SECRET";
		private const string Scope = "https://www.googleapis.com/auth/webmasters.readonly";
		private const string RedirectUri = "https://oauth-redirect.example/oauth2.html";
		/// <summary>
		/// GetAuthorizationURL fills the placeholders {0}, {1} and {2} with the redirect URI,
		/// client ID and scope, unencoded; access_type=offline asks Google to issue a refresh
		/// token.
		/// </summary>
		private static string AuthURL = "https://accounts.google.com/o/oauth2/auth?redirect_uri={0}&response_type=code&client_id={1}&scope={2}&approval_prompt=force&access_type=offline";
		/// <summary>
		/// Chooses the redirect URI from the HTTPS server variable: when it equals "on" in any
		/// case, any "http:" in the constant becomes "https:". OAuth2LogIn must send the same URI
		/// as the authorization URL, so both of them call this method.
		/// </summary>
		private static string GetRedirectUri()
		{
			if (string.Equals(HttpContext.Current.Request.ServerVariables["HTTPS"], "on", StringComparison.InvariantCultureIgnoreCase))
			{
				return RedirectUri.Replace("http:", "https:");
			}
			return RedirectUri;
		}
		/// <summary>
		/// The getter reads the incoming request cookie and returns null when there is no HTTP
		/// context or no value. The setter writes an HttpOnly response cookie that expires one day
		/// later and is marked Secure only on HTTPS requests.
		/// </summary>
		private static string RefreshToken
		{
			get
			{
				if (HttpContext.Current != null && HttpContext.Current.Request.Cookies["RefreshToken"] != null && HttpContext.Current.Request.Cookies["RefreshToken"].Value != null)
				{
					return HttpContext.Current.Request.Cookies["RefreshToken"].Value;
				}
				return null;
			}
			set
			{
				HttpCookie httpCookie = HttpContext.Current.Response.Cookies["RefreshToken"] ?? new HttpCookie("RefreshToken");
				httpCookie.Value = value;
				httpCookie.HttpOnly = true;
				httpCookie.Secure = HttpContext.Current.Request.IsSecureConnection;
				httpCookie.Expires = System.DateTime.Now.AddDays(1.0);
				HttpContext.Current.Response.Cookies.Set(httpCookie);
			}
		}
		/// <summary>
		/// Uses the same cookie scheme as RefreshToken, under the name AccessToken.
		/// </summary>
		private static string AccessToken
		{
			get
			{
				if (HttpContext.Current != null && HttpContext.Current.Request.Cookies["AccessToken"] != null && HttpContext.Current.Request.Cookies["AccessToken"].Value != null)
				{
					return HttpContext.Current.Request.Cookies["AccessToken"].Value;
				}
				return null;
			}
			set
			{
				HttpCookie httpCookie = HttpContext.Current.Response.Cookies["AccessToken"] ?? new HttpCookie("AccessToken");
				httpCookie.Value = value;
				httpCookie.HttpOnly = true;
				httpCookie.Secure = HttpContext.Current.Request.IsSecureConnection;
				httpCookie.Expires = System.DateTime.Now.AddDays(1.0);
				HttpContext.Current.Response.Cookies.Set(httpCookie);
			}
		}
		/// <summary>
		/// A user counts as logged in when a non-empty refresh token cookie came with the request;
		/// the access token is not checked.
		/// </summary>
		public static bool IsLoggedIn()
		{
			return !string.IsNullOrEmpty(GoogleWMTService.RefreshToken);
		}
		public static string GetAuthorizationURL()
		{
			return string.Format(GoogleWMTService.AuthURL, GoogleWMTService.GetRedirectUri(), ClientID, Scope);
		}
		/// <summary>
		/// Trades the stored refresh token for a new access token, saves it to the cookie and
		/// returns it. It returns an empty string when the POST fails for any reason or the body
		/// has no access_token, and GetSites and GetUrls test for that before they retry.
		/// </summary>
		public static string RefreshAccessToken()
		{
			string accessToken = "";
			string requestUriString = "https://accounts.google.com/o/oauth2/token";
			string format = "refresh_token={0}&client_id={1}&client_secret={2}&grant_type=refresh_token";
			string postData = string.Format(format, GoogleWMTService.RefreshToken, ClientID, ClientSecret);
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(requestUriString);
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.Method = "POST";
				byte[] bytes = Encoding.UTF8.GetBytes(postData);
				httpWebRequest.ContentLength = bytes.Length;
				using (Stream requestStream = httpWebRequest.GetRequestStream())
				{
					requestStream.Write(bytes, 0, bytes.Length);
					requestStream.Close();
					string input;
					using (Stream responseStream = httpWebRequest.GetResponse().GetResponseStream())
					{
						using (StreamReader streamReader = new StreamReader(responseStream))
						{
							input = streamReader.ReadToEnd();
							streamReader.Close();
							responseStream.Close();
						}
					}
					// Matches "access_token" : "value" with optional whitespace around the colon;
					// group 1 is the token.
					Regex regex = new Regex("\"access_token\"\\s*\\:\\s*\"([^\"]+)\"");
					Match match = regex.Match(input);
					if (match.Success)
					{
						GoogleWMTService.AccessToken = match.Groups[1].Value;
						accessToken = match.Groups[1].Value;
					}
				}
			}
			catch
			{
			}
			return accessToken;
		}
		/// <summary>
		/// Swaps an authorization code for tokens; Success depends only on whether an access token
		/// came back, and Response holds the raw body.
		/// </summary>
		public static Resp OAuth2LogIn(string code)
		{
			Resp resp = new Resp();
			try
			{
				// The input may be a bare code or text that holds code=. For example,
				// "?code=4abc&state=x" yields "4abc"; input without code= is used unchanged.
				Regex regex = new Regex("code=([^&#]+)", RegexOptions.IgnoreCase);
				Match match = regex.Match(code);
				if (match.Success)
				{
					code = match.Groups[1].Value;
				}
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("https://www.googleapis.com/oauth2/v3/token");
				httpWebRequest.Method = "POST";
				string format = "code={0}&redirect_uri={1}&client_id={2}&client_secret={3}&scope=&grant_type=authorization_code";
				string postData = string.Format(format, new object[]
				{
					code,
					GoogleWMTService.GetRedirectUri(),
					ClientID,
					ClientSecret
				});
				byte[] bytes = Encoding.UTF8.GetBytes(postData);
				httpWebRequest.ContentType = "application/x-www-form-urlencoded";
				httpWebRequest.ContentLength = bytes.Length;
				Stream requestStream = httpWebRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				WebResponse response = httpWebRequest.GetResponse();
				requestStream = response.GetResponseStream();
				string responseText = "";
				using (StreamReader streamReader = new StreamReader(requestStream))
				{
					responseText = streamReader.ReadToEnd();
					streamReader.Close();
				}
				requestStream.Close();
				response.Close();
				// This pattern needs exactly one space after the colon.
				regex = new Regex("\"access_token\"\\: \"(.+)\"", RegexOptions.IgnoreCase);
				match = regex.Match(responseText);
				if (match.Success)
				{
					GoogleWMTService.AccessToken = match.Groups[1].Value;
					resp.Success = true;
				}
				else
				{
					resp.Success = false;
				}
				// The refresh token is written only when the body contains one, so otherwise the
				// cookie is left as it was.
				regex = new Regex("\"refresh_token\"\\: \"(.+)\"", RegexOptions.IgnoreCase);
				match = regex.Match(responseText);
				if (match.Success)
				{
					GoogleWMTService.RefreshToken = match.Groups[1].Value;
				}
				resp.Response = responseText;
			}
			catch (System.Exception ex)
			{
				// The error body is read and then discarded; only the exception message reaches
				// the caller.
				if (ex is WebException && ((WebException)ex).Response != null)
				{
					WebException webException = ex as WebException;
					using (StreamReader errorReader = new StreamReader(webException.Response.GetResponseStream()))
					{
						errorReader.ReadToEnd();
						errorReader.Close();
					}
				}
				resp.Success = false;
				resp.Error = ex.Message;
			}
			return resp;
		}
		/// <summary>
		/// Example: an expired access token makes _GetSites fail with Unauthorized true. If
		/// RefreshAccessToken then returns a non-empty token, _GetSites runs a second and final
		/// time; otherwise the first Resp is returned.
		/// </summary>
		public static Resp GetSites()
		{
			Resp resp = GoogleWMTService._GetSites();
			if (!resp.Success && resp.Unauthorized && GoogleWMTService.RefreshAccessToken() != "")
			{
				resp = GoogleWMTService._GetSites();
			}
			return resp;
		}
		/// <summary>
		/// Success is set only when GetResponse returns without throwing, which for HttpWebRequest
		/// means a success status; Response then holds the raw JSON.
		/// </summary>
		private static Resp _GetSites()
		{
			Resp resp = new Resp();
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create("https://www.googleapis.com/webmasters/v3/sites");
				httpWebRequest.Method = "GET";
				httpWebRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + GoogleWMTService.AccessToken);
				WebResponse response = httpWebRequest.GetResponse();
				Stream responseStream = response.GetResponseStream();
				string responseText = "";
				using (StreamReader streamReader = new StreamReader(responseStream))
				{
					responseText = streamReader.ReadToEnd();
					streamReader.Close();
				}
				responseStream.Close();
				response.Close();
				resp.Response = responseText;
				resp.Success = true;
			}
			catch (System.Exception ex)
			{
				if (ex is WebException && ((WebException)ex).Response != null)
				{
					WebException webException = ex as WebException;
					using (StreamReader streamReader = new StreamReader(webException.Response.GetResponseStream()))
					{
						streamReader.ReadToEnd();
						streamReader.Close();
						// Unauthorized is set only for a 401 that a WebException carries, so other
						// failures leave it false and the wrapper does not retry them.
						resp.Unauthorized = (((HttpWebResponse)webException.Response).StatusCode == HttpStatusCode.Unauthorized);
					}
				}
				resp.Success = false;
				resp.Error = ex.Message;
			}
			return resp;
		}
		/// <summary>
		/// Follows the same single-retry rule as GetSites.
		/// </summary>
		public static Resp GetUrls(string site, string category, string platform)
		{
			Resp resp = GoogleWMTService._GetUrls(site, category, platform);
			if (!resp.Success && resp.Unauthorized && GoogleWMTService.RefreshAccessToken() != "")
			{
				resp = GoogleWMTService._GetUrls(site, category, platform);
			}
			return resp;
		}
		private static Resp _GetUrls(string site, string category, string platform)
		{
			Resp resp = new Resp();
			try
			{
                // site, category and platform are joined into the URL exactly as given, so any
                // encoding they need has to be done by the caller.
                Uri uri = new Uri("https://www.googleapis.com/webmasters/v3/sites/" + site + "/urlCrawlErrorsSamples?category=" + category + "&platform=" + platform);
                // The Uri is changed in place before WebRequest.Create receives it.
                ForceCanonicalPathAndQuery(uri);
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                httpWebRequest.Method = "GET";
                httpWebRequest.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + AccessToken);
                WebResponse response = httpWebRequest.GetResponse();
                Stream responseStream = response.GetResponseStream();
                string responseText = "";
                using (StreamReader streamReader = new StreamReader(responseStream))
                {
                    responseText = streamReader.ReadToEnd();
                    streamReader.Close();
                }
                responseStream.Close();
                response.Close();
                resp.Response = responseText;
                resp.Success = true;
            }
			catch (System.Exception ex)
			{
				if (ex is WebException && ((WebException)ex).Response != null)
				{
					WebException webException = ex as WebException;
					using (StreamReader streamReader = new StreamReader(webException.Response.GetResponseStream()))
					{
						streamReader.ReadToEnd();
						streamReader.Close();
						resp.Unauthorized = (((HttpWebResponse)webException.Response).StatusCode == HttpStatusCode.Unauthorized);
					}
				}
				resp.Success = false;
				resp.Error = ex.Message;
			}
			return resp;
		}
		/// <summary>
		/// Reads PathAndQuery, then clears the 0x30 bits of Uri's private m_Flags field through
		/// reflection, which changes the passed instance. Any failure, such as the field being
		/// absent or not a ulong, is swallowed and leaves the Uri unchanged.
		/// </summary>
		private static void ForceCanonicalPathAndQuery(Uri uri)
		{
			try
			{
				string pathAndQuery = uri.PathAndQuery;
				var fieldInfo = typeof(Uri).GetField("m_Flags", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				var flags = (ulong)fieldInfo.GetValue(uri);
				flags &= 0xffffffffffffffcf;
				fieldInfo.SetValue(uri, flags);
			}
			catch
			{
			}
		}
	}
}
