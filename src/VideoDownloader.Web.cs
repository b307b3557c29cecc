using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region Variables
        private WebBrowser oWebBrowser;
        #endregion

        #region Download by site

        /// <summary>
        /// Starts the download of Videourl. frmMain sets the state to Downloading before every
        /// start; a Pending or Scheduled entry is left waiting. The page is read on a background
        /// thread, so the call returns at once and the events come from that thread.
        /// </summary>
        public void DownloadVideo()
        {
            try
            {
                // A pending or scheduled download is only kept, to start later.
                if (m_DownloadState != enumDownloadState.Downloading)
                {
                    SaveDetail();
                    return;
                }
                m_Pause = m_Cancel = m_Stop = false;
                m_tryUnknown = true;
                oErrorObj = null;
                Thread oThread = new Thread(new ThreadStart(StartDownload));
                oThread.IsBackground = true;
                oThread.Start();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("DownloadVideo", oException.Message);
            }
        }

        /// <summary>
        /// Calls the site method that serves the host of m_Videourl; any other host goes to
        /// StartDownloadUnknown.
        /// </summary>
        private void StartDownload()
        {
            try
            {
                // Rows of an earlier try (a retry or a resume) are not offered again.
                oTable.Rows.Clear();

                Uri oUri;
                string sHost = string.Empty;
                if (Uri.TryCreate(m_Videourl, UriKind.Absolute, out oUri) || Uri.TryCreate("http://" + m_Videourl, UriKind.Absolute, out oUri))
                {
                    sHost = oUri.Host.ToLower();
                }
                // A domain matches itself and its subdomains: "vimeo.com" takes "player.vimeo.com".
                Func<string, bool> IsHost = sDomain => ("." + sHost).EndsWith("." + sDomain);

                if (IsHost("youtube.com") || IsHost("youtu.be")) StartDownloadYoutube(m_Videourl);
                else if (IsHost("vimeo.com")) StartDownloadVimeo();
                else if (IsHost("dailymotion.com")) StartDownloadDailyMotion();
                else if (IsHost("metacafe.com")) StartDownloadMetacafe();
                else if (IsHost("facebook.com")) StartDownloadFacebook_old();
                else if (IsHost("twitch.tv")) StartDownloadTwitchTv();
                else if (IsHost("ustream.tv")) StartDownloadUstreamTv();
                else if (IsHost("bing.com")) StartDownloadBing();
                else if (IsHost("collegehumor.com")) StartDownloadCollegeHumor();
                else if (IsHost("academicearth.org")) StartDownloadAcademicearth();
                else if (IsHost("blip.tv")) StartDownloadBliptv();
                else if (IsHost("blinkx.com")) StartDownloadBlinkx();
                else if (IsHost("flickr.com")) StartDownloadFlickr();
                else if (IsHost("tv.adobe.com")) StartDownloadAdobeTv();
                else if (IsHost("56.com")) StartDownloadS56();
                else if (IsHost("bambuser.com")) StartDownloadBambuser();
                else if (IsHost("thevideo.me")) StartDownloadTheVideo();
                else if (IsHost("godtube.com")) StartDownloadGodTube();
                else if (IsHost("fc2.com")) StartDownloadVideofc2();
                else if (IsHost("lemonde.fr")) StartDownloadLemonde();
                else if (IsHost("photobucket.com")) StartDownloadPhotoBucket();
                else if (IsHost("sohu.com")) StartDownloadSohu();
                else if (IsHost("liveleak.com")) StartDownloadLiveleak();
                else if (IsHost("ign.com")) StartDownloadIGN();
                else if (IsHost("videa.hu")) StartDownloadVideahu();
                else if (IsHost("pandora.tv")) StartDownloadPandoraTv();
                else if (IsHost("rutube.ru")) StartDownloadRutube();
                else if (IsHost("bitchute.com")) StartDownloadBitchute();
                else if (IsHost("ok.ru")) StartDownloadOkru();
                else if (IsHost("rumble.com")) StartDownloadrumble();
                else if (IsHost("veoh.com")) StartDownloadVeoh();
                else if (IsHost("break.com")) StartDownloadBreak();
                else if (IsHost("ehow.com")) StartDownloadEHow();
                else if (IsHost("imdb.com")) StartDownloadImdb();
                // Hosts known only by the name their method carries.
                else if (sHost.Contains("anitube")) StartDownloadAnitube();
                else if (sHost.Contains("saymove") || sHost.Contains("say-move")) StartDownloadSayMove();
                else if (sHost.Contains("fmovies")) StartDownloadFmoviespe();
                else if (sHost.Contains("inspiretv")) StartDownloadInspiretv();
                else if (sHost.Contains("gardatec")) StartDownloadgardatec();
                else if (sHost.Contains("alvovik")) StartDownloadalvovik();
                else if (sHost.Contains("rutv")) StartDownloadRutv();
                else if (sHost.Contains("usawatchdog")) StartDownloadusawatchdog();
                else if (sHost.Contains("worldfloat")) StartDownloadWorldFloat();
                else if (sHost.Contains("zerodollar")) StartDownloadZeroDollar();
                else StartDownloadUnknown();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownload", oException.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, oException);
            }
        }

        /// <summary>
        /// Adds one stream to a table shaped like oTable: URL, type (extension without the dot),
        /// quality name, and the quality's number from oResolutionValue (0 for a name it lacks).
        /// </summary>
        private void AddToDownloadTable(DataTable oDownloadTable, string sUrl, string sType, string sQuality)
        {
            try
            {
                int nResolution = 0;
                if (sQuality != null && oResolutionValue.ContainsKey(sQuality))
                {
                    nResolution = oResolutionValue[sQuality];
                }
                oDownloadTable.Rows.Add(sUrl, sType, sQuality, nResolution, false);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("AddToDownloadTable", oException.Message);
            }
        }

        #endregion

        #region Page fetching

        private string GetStringFromUrl(string sUrl, string sUserAgent)
        {
            return GetStringFromUrl(sUrl, sUserAgent, bUseCookie);
        }

        /// <summary>
        /// With bKeepCookie the saved cookie (sCurrentCookie) goes with the request and a new
        /// Set-Cookie from the answer replaces it, so a page and the requests after it share a session.
        /// </summary>
        private string GetStringFromUrl(string sUrl, string sUserAgent, bool bKeepCookie)
        {
            CookieContainer oCookieContainer = oCookieContainerClassLevel;
            return GetStringFromUrl(sUrl, sUserAgent, bKeepCookie, ref oCookieContainer);
        }

        /// <summary>
        /// The container collects the cookies of every answer and sends them on the next request
        /// that gets the same container.
        /// </summary>
        private string GetStringFromUrl(string sUrl, string sUserAgent, bool bKeepCookie, ref CookieContainer oCookieContainer)
        {
            string sResponseUri = string.Empty, sContentType = string.Empty, sSetCookie = string.Empty;
            string sCookie = (bKeepCookie ? sCurrentCookie : string.Empty);
            string sResult = GetWebResponseText(sUrl, sUserAgent, string.Empty, sCookie, oCookieContainer, true, ref sResponseUri, ref sContentType, ref sSetCookie);
            if (bKeepCookie && !string.IsNullOrEmpty(sSetCookie))
            {
                sCurrentCookie = sSetCookie;
            }
            return sResult;
        }

        private string GetStringFromUrlUsingReferer(string sUrl, string sUserAgent, string sReferer)
        {
            string sResponseUri = string.Empty, sContentType = string.Empty, sSetCookie = string.Empty;
            return GetWebResponseText(sUrl, sUserAgent, sReferer, string.Empty, null, true, ref sResponseUri, ref sContentType, ref sSetCookie);
        }

        /// <summary>
        /// Requests a media link with a referer and returns the address it finally answers from
        /// (after redirects); its content type, without parameters, goes back through sContentType.
        /// The body is not read.
        /// </summary>
        private string GetStringFromUrlUsingRefererReturnResponseUri(string sUrl, string sUserAgent, string sReferer, ref string sContentType)
        {
            string sResponseUri = string.Empty, sSetCookie = string.Empty;
            GetWebResponseText(sUrl, sUserAgent, sReferer, string.Empty, null, false, ref sResponseUri, ref sContentType, ref sSetCookie);
            return sResponseUri;
        }

        /// <summary>
        /// Asks up to nCallCount times until an answer has text. Never returns null.
        /// </summary>
        private string GetStringFromUrlCallMultiple(string sUrl, string sUserAgent, int nCallCount)
        {
            string sResult = string.Empty;
            for (int nCall = 0; nCall < nCallCount && string.IsNullOrEmpty(sResult); nCall++)
            {
                sResult = GetStringFromUrl(sUrl, sUserAgent);
            }
            return sResult;
        }

        /// <summary>
        /// Sends sCookie (when given) and returns the answer's Set-Cookie through sReturnedCookie.
        /// </summary>
        private string GetStringFromUrlAndReturnCookie(string sUrl, string sUserAgent, string sCookie, ref string sReturnedCookie)
        {
            string sResponseUri = string.Empty, sContentType = string.Empty;
            return GetWebResponseText(sUrl, sUserAgent, string.Empty, sCookie, null, true, ref sResponseUri, ref sContentType, ref sReturnedCookie);
        }

        /// <summary>
        /// One request through the proxy when UseProxy is set, as GetStringFromUrlTwitch does. An
        /// answer of a video or audio type is a direct file: bDirectDownload is set and its content
        /// type is returned instead of the body. Any failure gives an empty string and is kept in
        /// oErrorObj.
        /// </summary>
        private string GetWebResponseText(string sUrl, string sUserAgent, string sReferer, string sCookie, CookieContainer oCookieContainer, bool bReadBody, ref string sResponseUri, ref string sContentType, ref string sSetCookie)
        {
            string sOutput = string.Empty;
            HttpWebResponse oResponse = null;
            try
            {
                bDirectDownload = false;
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(new Uri(sUrl));
                if (m_UseProxy)
                {
                    oRequest.Proxy = new WebProxy(m_Address, m_Port);
                }
                else
                {
                    oRequest.Proxy = null;
                }
                if (!string.IsNullOrEmpty(sUserAgent))
                {
                    oRequest.UserAgent = sUserAgent;
                }
                if (!string.IsNullOrEmpty(sReferer))
                {
                    oRequest.Referer = sReferer;
                }
                if (oCookieContainer != null)
                {
                    oRequest.CookieContainer = oCookieContainer;
                }
                if (!string.IsNullOrEmpty(sCookie))
                {
                    oRequest.Headers.Add(HttpRequestHeader.Cookie, sCookie);
                }
                Program.DoNotUnEscape(oRequest.Address);
                oResponse = (HttpWebResponse)oRequest.GetResponse();

                sResponseUri = oResponse.ResponseUri.ToString();
                sContentType = Convert.ToString(oResponse.ContentType).Split(';')[0].Trim().ToLower();
                sSetCookie = oResponse.Headers[HttpResponseHeader.SetCookie];
                if (sContentType.StartsWith("video/") || sContentType.StartsWith("audio/"))
                {
                    bDirectDownload = true;
                    sOutput = sContentType;
                }
                else if (bReadBody)
                {
                    using (StreamReader oReader = new StreamReader(oResponse.GetResponseStream(), Encoding.Default))
                    {
                        sOutput = oReader.ReadToEnd();
                    }
                }
            }
            catch (Exception oException)
            {
                oErrorObj = oException;
                if (!(oException is WebException))
                {
                    oErrorLog.Write("GetStringFromUrl", oException.Message);
                }
            }
            finally
            {
                if (oResponse != null)
                {
                    oResponse.Close();
                }
            }
            return sOutput;
        }

        /// <summary>
        /// Reads a Flickr video playlist and returns its stream address (the APP part followed by
        /// the FULLPATH part of the first STREAM element), or an empty string.
        /// </summary>
        private string GetFlickerDownloadUrl(string sPlaylistUrl)
        {
            string sDownloadUrl = string.Empty;
            try
            {
                string sXml = GetStringFromUrl(sPlaylistUrl, "Mozilla/5.0");
                if (!string.IsNullOrEmpty(sXml))
                {
                    XmlDocument oXmlDoc = new XmlDocument();
                    oXmlDoc.XmlResolver = null;
                    oXmlDoc.LoadXml(sXml);
                    XmlNodeList oStreams = oXmlDoc.GetElementsByTagName("STREAM");
                    if (oStreams.Count > 0)
                    {
                        XmlElement oStream = (XmlElement)oStreams[0];
                        sDownloadUrl = HttpUtility.HtmlDecode(oStream.GetAttribute("APP") + oStream.GetAttribute("FULLPATH"));
                    }
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("GetFlickerDownloadUrl", oException.Message);
            }
            return sDownloadUrl;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Makes a link found on the current page absolute.
        /// </summary>
        private string MakeValidUrl(string sUrl)
        {
            return MakeValidUrl(sUrl, m_Videourl);
        }

        /// <summary>
        /// Makes a link absolute against sBaseUrl: "//host/x" takes the base's scheme, "/x" and
        /// "x" are resolved against the base; an absolute link is returned as it is.
        /// </summary>
        private string MakeValidUrl(string sUrl, string sBaseUrl)
        {
            try
            {
                if (string.IsNullOrEmpty(sUrl))
                {
                    return sUrl;
                }
                sUrl = sUrl.Trim().Replace(@"\/", "/");
                if (sUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || sUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    return sUrl;
                }
                Uri oBaseUri = new Uri(sBaseUrl);
                if (sUrl.StartsWith("//"))
                {
                    return oBaseUri.Scheme + ":" + sUrl;
                }
                return new Uri(oBaseUri, sUrl).ToString();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("MakeValidUrl", oException.Message);
            }
            return sUrl;
        }

        /// <summary>
        /// Decodes URL escapes (%xx and +).
        /// </summary>
        private string DecodedUrl(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return sText;
            }
            return HttpUtility.UrlDecode(sText);
        }

        /// <summary>
        /// Group 1 of the first match of sPattern in sSource, or an empty string.
        /// </summary>
        private static string GetMatchedValue(string sSource, string sPattern)
        {
            if (string.IsNullOrEmpty(sSource))
            {
                return string.Empty;
            }
            Match oMatch = Regex.Match(sSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (oMatch.Success && oMatch.Groups.Count > 1)
            {
                return oMatch.Groups[1].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns a \xNN escape (group 1 holds the two hex digits) into its character.
        /// </summary>
        private string MatchEvaluter(Match oMatch)
        {
            return ((char)Convert.ToInt32(oMatch.Groups[1].Value, 16)).ToString();
        }

        /// <summary>
        /// Creates the downloader's WebBrowser once. Under Mono it constructs and shows nothing.
        /// </summary>
        private void CreateWbInstance()
        {
            try
            {
                if (oWebBrowser == null)
                {
                    oWebBrowser = new WebBrowser();
                    oWebBrowser.ScriptErrorsSuppressed = true;
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("CreateWbInstance", oException.Message);
            }
        }

        #endregion
    }
}
