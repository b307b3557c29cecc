/*
 * Resolves the eHow or IMDb page in m_Videourl to a media URL and starts the download. Each method
 * fetches the page into the shared strSource field, through the proxy if one is set. It collects
 * candidate stream URLs from JSON in the page into the shared oTable, or for IMDb HLS streams into
 * a numbered map of segment URLs, and picks one by the user's quality setting. It then names the
 * file after the page title under m_Location, sets the download fields and the Downloading state,
 * calls SaveDetail and DownloadStartedHandler, and hands off to Start or
 * StartDownloadMultipartVideo. eHow pages without player data go to StartDownloadYoutube, and
 * failures set ErrorOccured and go to DownloadErrorHandler.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Loads an eHow page and reads the title and the HD and SD stream URLs from its flashvars
        /// objects. It picks one URL by quality and starts a single-file download. A page that has
        /// only a video id is passed to the YouTube path instead.
        /// </summary>
        private void StartDownloadEHow()
        {

            // Returns before any request is made or any state is changed when ShouldContinue says
            // not to go on.
            if (!ShouldContinue())
            {
                return;
            }

            // Both stream URLs start empty, and either one stays empty when no flashvars block has
            // the matching key.
            string sDownloadUrlHD = string.Empty;
            string sDownloadUrlSD = string.Empty;
            string sFinalFileName = string.Empty;

            // The page fetch has its own try so a network failure is logged under a separate tag
            // and ends the method before any parsing starts.
            try
            {
                HttpWebRequest oWebRequest = null;
                HttpWebResponse oWebResponse = null;

                oWebRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                // A fixed desktop browser user agent is sent with the page request.
                oWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0";

                // With m_UseProxy set, the request goes through m_Address and m_Port. Otherwise
                // Proxy is set to null, so no proxy is used, not even the system default one.
                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    oWebRequest.Proxy = myProxy;
                }
                else
                {
                    oWebRequest.Proxy = null;
                }

                // Program.DoNotUnEscape is applied to the request's Uri before GetResponse sends
                // the request.
                Program.DoNotUnEscape(oWebRequest.Address);
                oWebResponse = (HttpWebResponse)oWebRequest.GetResponse();

                // The whole body is read as text in the system default encoding into strSource,
                // which every later pattern in this method searches.
                strSource = new StreamReader(oWebResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception exception)
            {
                // The DownloadString tag separates fetch failures from parse failures, which are
                // logged under StartDownloadEHow alone.
                oErrorLog.Write("StartDownloadEHow|DownloadString", exception.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exception);

                // SaveDetail runs after the state is set to ErrorOccured, so it sees the failed
                // state.
                SaveDetail();

                return;
            }
            // Parsing and the hand-off sit in a second try, so any failure there, failed casts
            // included, is logged, reported and saved by the catch at the end.
            try
            {
                // An ErrorOccured state already set on this object stops the method here with no
                // further report.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }

                string sTitle = string.Empty;

                // Matches assignments such as flashvars = {...}; with any number of spaces around
                // the equals sign. The lazy {.*?}; with Singleline stops at the first "};" even
                // across lines, so group 1 is the object literal; for example
                // flashvars={"source":"a.flv"}; yields {"source":"a.flv"}.
                string sPattern = "flashvars[ ]{0,}=[ ]{0,}({.*?});";

                MatchCollection oMatchPlayerData = Regex.Matches(strSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                // Without any flashvars block the page is treated as a YouTube embed. The quoted
                // value after videoid: becomes the v parameter, StartDownloadYoutube takes over,
                // and none of the table, title or file-name steps below run here.
                if (oMatchPlayerData == null || oMatchPlayerData.Count == 0)
                {
                    sPattern = "videoid:[ ]{0,}\"(.*?)\"";
                    string sVideoId = string.Empty;
                    Match oMatch = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        sVideoId = oMatch.Groups[1].Value;
                    }

                    string sUrl = "https://www.youtube.com/watch?v=" + sVideoId;
                    StartDownloadYoutube(sUrl);

                    return;
                }

                if (oMatchPlayerData != null && oMatchPlayerData.Count > 0)
                {
                    // Every flashvars block is decoded in turn, and a later block's TITLE or
                    // non-empty source replaces what an earlier block set.
                    foreach (Match oMatchData in oMatchPlayerData)
                    {
                        if (oMatchData != null && !string.IsNullOrEmpty(oMatchData.Value) && oMatchData.Groups.Count > 1)
                        {
                            // Group 1 is the captured object literal, passed to cJson.JsonDecode
                            // without the surrounding assignment.
                            object oJsonResponse = cJson.JsonDecode(oMatchData.Groups[1].Value);
                            if (oJsonResponse != null)
                            {
                                // The cast assumes the decoded JSON is an object. An array would
                                // throw here and be caught by the outer handler, which reports it.
                                Hashtable oData = (Hashtable)oJsonResponse;

                                // An empty decoded object contributes nothing, and the URLs and
                                // title keep their earlier values.
                                if (oData.Count > 0)
                                {
                                    // TITLE is preferred, and video_title is read only while no
                                    // non-empty title has been found, including from earlier
                                    // blocks.
                                    if (oData.ContainsKey("TITLE") && oData["TITLE"] != null)
                                    {
                                        sTitle = Convert.ToString(oData["TITLE"]);
                                    }

                                    if (string.IsNullOrEmpty(sTitle))
                                    {
                                        if (oData.ContainsKey("video_title") && oData["video_title"] != null)
                                        {
                                            sTitle = Convert.ToString(oData["video_title"]);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(sTitle))
                                    {
                                        // The title is URL-decoded here, so How+to%20Knit becomes
                                        // How to Knit; HTML entities are decoded later.
                                        sTitle = System.Web.HttpUtility.UrlDecode(sTitle);
                                    }

                                    string sSource = string.Empty;

                                    if (oData.ContainsKey("source") && oData["source"] != null)
                                    {
                                        sSource = Convert.ToString(oData["source"]);
                                    }

                                    if (!string.IsNullOrEmpty(sSource))
                                    {
                                        sDownloadUrlSD = sSource;
                                        sDownloadUrlSD = System.Web.HttpUtility.UrlDecode(sDownloadUrlSD);
                                    }

                                    if (oData.ContainsKey("sourcehd") && oData["sourcehd"] != null)
                                    {
                                        sSource = Convert.ToString(oData["sourcehd"]);
                                    }

                                    if (!string.IsNullOrEmpty(sSource))
                                    {
                                        sDownloadUrlHD = sSource;

                                        sDownloadUrlHD = System.Web.HttpUtility.UrlDecode(sDownloadUrlHD);
                                    }
                                }
                            }
                        }
                    }
                }

                // The HD URL goes into oTable under quality hd720 and the SD URL under medium,
                // both with extension flv. These labels are what the quality mapping below asks
                // GetDownloadUrl for.
                AddToDownloadTable(oTable, sDownloadUrlHD, "flv", "hd720");

                AddToDownloadTable(oTable, sDownloadUrlSD, "flv", "medium");

                // The title is reread as UTF-8, HTML-decoded and stored in m_VideoTitle, then
                // every character from Path.GetInvalidFileNameChars is removed to form the base
                // file name.
                if (!string.IsNullOrEmpty(sTitle))
                {
                    // Taking the bytes back out in the default encoding and decoding them as UTF-8
                    // reverses reading a UTF-8 page as default-encoded text; when the default
                    // encoding is UTF-8 already, valid text comes through unchanged.
                    byte[] bytes = Encoding.Default.GetBytes(sTitle);
                    sTitle = Encoding.UTF8.GetString(bytes);

                    string sTemp = HttpUtility.HtmlDecode(sTitle);

                    m_VideoTitle = sTitle = sTemp;

                    // The invalid characters are escaped and wrapped in one character class, so a
                    // single Regex.Replace removes them all; on Windows "A: B/C?" becomes "A BC".
                    string str = new string(Path.GetInvalidFileNameChars());
                    sTemp = Regex.Replace(sTemp, "[" + Regex.Escape(str) + "]", "");
                    sFinalFileName = sTemp;
                }

                Match oMatchImage;
                // The thumbnail is taken from an og:image meta tag written with single spaces
                // exactly as in the pattern. Group 1 is property or name, so the content URL is
                // group 2, and without a match m_ImagePath keeps its previous value.
                oMatchImage = oMatchImage = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (oMatchImage != null && !string.IsNullOrEmpty(oMatchImage.Value) && oMatchImage.Groups.Count > 2)
                {
                    m_ImagePath = oMatchImage.Groups[2].ToString();
                }

                // With no rows in oTable the else branch below reports a generic error, and unlike
                // the catch it does not call SaveDetail.
                if (oTable.Rows.Count > 0)
                {
                    // m_QualityWithoutSpace is derived from m_Quality only when empty, with all
                    // spaces removed, so "a b" becomes "ab"; a value already set is kept.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string sDownloadUrl = string.Empty;
                    string sExtension = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // A single row is used whatever quality was asked for, and
                        // m_QualityWithoutSpace takes that row's quality so the file name shows
                        // what is downloaded. Row items are read as URL, extension and quality at
                        // indexes 0, 1 and 2.
                        if (oTable.Rows.Count == 1)
                        {
                            sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // With several rows, the request is folded onto the two labels this
                            // path adds. Any of 8k, 4k, highres, hd1080 and hd720 asks for hd720,
                            // large, medium and small ask for medium, and any other value is
                            // looked up as given, with sExtension passed by ref for GetDownloadUrl
                            // to fill.
                            string sQuality = m_QualityWithoutSpace.ToLower();

                            if (sQuality == "8k" ||
                                sQuality == "4k" ||
                                sQuality == "highres" ||
                                sQuality == "hd1080" ||
                                sQuality == "hd720")
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, "hd720", ref sExtension);
                            }
                            else if (sQuality == "large" ||
                                sQuality == "medium" ||
                                sQuality == "small")
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, "medium", ref sExtension);
                            }
                            else

                                sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                        }
                    }

                    // When no row matched and a QualityNotAvailable handler is attached,
                    // QualityNotAvailableHandler gets the table and may change
                    // m_QualityWithoutSpace through ref. Spaces are stripped again, and the lookup
                    // is tried once more with the new value.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");

                            sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);

                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            // The error text comes from the culture-specific resource
                            // VideoDownload_ErrorOccured and is wrapped in a plain Exception for
                            // DownloadErrorHandler.
                            Exception oEx = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));

                            DownloadErrorHandler(this, oEx);
                            return;
                        }
                    }

                    // The path is title, underscore, quality and extension under m_Location, so
                    // title How to Knit with hd720 and .flv gives "How to Knit_hd720.flv"; with no
                    // title the name starts with the underscore. The result is then passed through
                    // GetUniqueFileName.
                    sFinalFileName = Path.Combine(m_Location, (sFinalFileName + "_" + m_QualityWithoutSpace + sExtension));

                    sFinalFileName = GetUniqueFileName(sFinalFileName);
                    m_DownloadUrl = sDownloadUrl;

                    // When resuming with a file name already recorded, that name is kept instead
                    // of the new one. Otherwise the new name is stored in both m_FileName and
                    // m_DownloadFileName, and the single & evaluates both operands, which has no
                    // side effect here.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFinalFileName;
                    }


                    m_VideoTitle = sTitle;

                    // URL, file name, title and the Downloading state are all set before
                    // SaveDetail and DownloadStartedHandler run, and Start() is called only after
                    // both.
                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    DownloadStartedHandler(this, sTitle, m_ImagePath);

                    Start();

                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oEx = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oEx);
                }
            }
            catch (Exception exception)
            {
                // Errors after the fetch are logged, reported and saved, so the UI is told about
                // the failure.
                oErrorLog.Write("StartDownloadEHow", exception.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exception);

                SaveDetail();
            }
        }
        /// <summary>
        /// Loads an IMDb video page, rewriting a list URL to a video URL first, and gathers MP4
        /// renditions or an HLS playlist from the page's JSON. If nothing is found, it falls back
        /// to embed pages named in script. An HLS stream is downloaded as numbered parts; otherwise
        /// one MP4 is chosen by quality.
        /// </summary>
        private void StartDownloadImdb()
        {
            // As in the eHow path, nothing is fetched or changed when ShouldContinue says not to
            // go on.
            if (!ShouldContinue())
            {
                return;
            }

            string sFinalFileName = string.Empty;

            // Request and response are declared outside both tries because the embed-page loop
            // further down reuses them.
            HttpWebRequest oWebRequest = null;
            HttpWebResponse oWebResponse = null;

            try
            {

                if (m_Videourl.Contains("imdb.com/list"))
                {
                    string sUrl = m_Videourl.Split(new string[] { "?" }, StringSplitOptions.None)[0];

                    if (sUrl.EndsWith("/"))
                    {
                        sUrl = sUrl.Substring(0, sUrl.Length - 1);
                    }

                    string[] sSplitUrl = sUrl.Split(new string[] { "/" }, StringSplitOptions.None);
                    string sCode = sSplitUrl[sSplitUrl.Length - 1];

                    m_Videourl = "https://www.imdb.com/video/" + sCode + "/";
                }

                oWebRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                // Unlike the eHow request, only the bare Mozilla/5.0 user agent string is sent.
                oWebRequest.UserAgent = "Mozilla/5.0";

                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    oWebRequest.Proxy = myProxy;
                }
                else
                {
                    oWebRequest.Proxy = null;
                }

                Program.DoNotUnEscape(oWebRequest.Address);
                oWebResponse = (HttpWebResponse)oWebRequest.GetResponse();

                // The page text goes into strSource, which the playbackData, __NEXT_DATA__, url=
                // and title patterns below all search.
                strSource = new StreamReader(oWebResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception exception)
            {
                oErrorLog.Write("StartDownloadImdb|DownloadString", exception.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exception);

                SaveDetail();

                return;
            }

            try
            {
                // An ErrorOccured state already set on this object stops the method here without a
                // new report.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }

                string sTitle = string.Empty;

                // lUrl holds embed page URLs, filled only by the last-resort url= pattern further
                // down.
                List<string> lUrl = new List<string>();

                string sHlsPlaylistUrl = string.Empty;
                string sHlsVideoUrl = string.Empty;
                // dHlsPart maps segment sequence numbers to segment URLs; when it is non-empty it
                // takes priority over any oTable rows.
                Dictionary<int, string> dHlsPart = new Dictionary<int, string>();
                int iPartIndex = 0;

                // Captures the inside of the "playbackData":[...] array, lazily and across lines,
                // up to the first "]," after it.
                string sPattern = "\"playbackData\":\\[(.*?)\\],";

                Match oMatch = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                {
                    string sData = oMatch.Groups[1].Value;
                    if (sData != null)
                    {
                        // The brackets are put back around the captured text so it decodes as an
                        // array.
                        object oJsonResponse = cJson.JsonDecode("[" + sData + "]");
                        if (oJsonResponse != null)
                        {
                            ArrayList oData = (ArrayList)oJsonResponse;

                            for (int iIndex = 0; iIndex < oData.Count; iIndex++)
                            {
                                // Each element is re-serialized through Convert.ToString and
                                // decoded again. This works only if that element is itself a JSON
                                // string holding an array; otherwise the cast throws and the outer
                                // catch ends the download with an error.
                                ArrayList oDataInside = (ArrayList)cJson.JsonDecode(Convert.ToString(oData[iIndex]));

                                // Each object in the inner array may carry videoLegacyEncodings, a
                                // list of entries with mimeType, url and definition.
                                for (int jIndex = 0; jIndex < oDataInside.Count; jIndex++)
                                {
                                    Hashtable h = (Hashtable)oDataInside[jIndex];

                                    if (h.ContainsKey("videoLegacyEncodings") && h["videoLegacyEncodings"] != null)
                                    {
                                        // Entries are cast to Hashtable one by one, so any
                                        // non-object entry throws and the outer catch ends the
                                        // download.
                                        ArrayList oLegacyEncodings = (ArrayList)h["videoLegacyEncodings"];

                                        for (int kIndex = 0; kIndex < oLegacyEncodings.Count; kIndex++)
                                        {
                                            Hashtable mh = (Hashtable)oLegacyEncodings[kIndex];

                                            string sMimeType = string.Empty;
                                            string sUrl = string.Empty;
                                            string sDefinition = string.Empty;

                                            if (mh.ContainsKey("mimeType") && mh["mimeType"] != null)
                                            {
                                                sMimeType = Convert.ToString(mh["mimeType"]);
                                            }

                                            if (mh.ContainsKey("url") && mh["url"] != null)
                                            {
                                                sUrl = Convert.ToString(mh["url"]);
                                            }

                                            if (mh.ContainsKey("definition") && mh["definition"] != null)
                                            {
                                                sDefinition = Convert.ToString(mh["definition"]);
                                            }

                                            // An HLS mimeType marks the master playlist URL, and
                                            // only the last such URL is kept. The test is
                                            // case-sensitive on this path because mimeType is not
                                            // lower-cased here.
                                            if (sMimeType.Contains("x-mpegurl"))
                                            {
                                                sHlsPlaylistUrl = sUrl;
                                            }
                                            else
                                            {
                                                // Definitions map exactly: sd to small, 480p to
                                                // large, 720p to hd720 and 1080p to hd1080. Any
                                                // other value leaves the quality empty, and the URL
                                                // is still passed to AddToDownloadTable as an mp4
                                                // row.
                                                if (!string.IsNullOrEmpty(sDefinition))
                                                {
                                                    sDefinition = sDefinition.ToLower();
                                                }
                                                string sQuality = string.Empty;

                                                if (sDefinition == "sd")
                                                {
                                                    sQuality = "small";
                                                }
                                                else if (sDefinition == "480p")
                                                {
                                                    sQuality = "large";
                                                }
                                                else if (sDefinition == "720p")
                                                {
                                                    sQuality = "hd720";
                                                }
                                                else if (sDefinition == "1080p")
                                                {
                                                    sQuality = "hd1080";
                                                }

                                                AddToDownloadTable(oTable, sUrl, "mp4", sQuality);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // __NEXT_DATA__ is searched only when the playbackData pattern did not match at
                // all; a match that yielded no rows skips it.
                bool bNextDataTried = false;
                if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                {
                    // The pattern takes the body of the script tag whose id is __NEXT_DATA__, and
                    // that body is decoded as one JSON object.
                    sPattern = "<script[^<>]{1,}id=\"__NEXT_DATA__\".*?>(.*?)</script>";

                    oMatch = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    bNextDataTried = true;
                }

                if (bNextDataTried && oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                {
                    string sData = oMatch.Groups[1].Value;

                    if (sData != null)
                    {
                        object oJsonResponse = cJson.JsonDecode(sData);
                        if (oJsonResponse != null)
                        {
                            // props.pageProps.videoPlaybackData.video is walked one level at a
                            // time. A missing or null key at any level skips the rest without
                            // error, while a present key of the wrong type throws in its cast.
                            Hashtable oData = (Hashtable)oJsonResponse;

                            if (oData.ContainsKey("props") && oData["props"] != null)
                            {
                                Hashtable oProps = (Hashtable)oData["props"];

                                if (oProps.ContainsKey("pageProps") && oProps["pageProps"] != null)
                                {
                                    Hashtable oPageProps = (Hashtable)oProps["pageProps"];

                                    if (oPageProps.ContainsKey("videoPlaybackData") && oPageProps["videoPlaybackData"] != null)
                                    {
                                        Hashtable oVideoPlaybackData = (Hashtable)oPageProps["videoPlaybackData"];

                                        if (oVideoPlaybackData.ContainsKey("video") && oVideoPlaybackData["video"] != null)
                                        {
                                            Hashtable oVideo = (Hashtable)oVideoPlaybackData["video"];

                                            // The title from primaryTitle.titleText.text lasts
                                            // only if none of the title meta tags or the title
                                            // element match later, since those overwrite sTitle.
                                            if (oVideo.ContainsKey("primaryTitle") && oVideo["primaryTitle"] != null)
                                            {
                                                Hashtable oPrimaryTitle = (Hashtable)oVideo["primaryTitle"];

                                                if (oPrimaryTitle.ContainsKey("titleText") && oPrimaryTitle["titleText"] != null)
                                                {
                                                    Hashtable oTitleToText = (Hashtable)oPrimaryTitle["titleText"];

                                                    if (oTitleToText.ContainsKey("text") && oTitleToText["text"] != null)
                                                    {
                                                        sTitle = Convert.ToString(oTitleToText["text"]);
                                                    }
                                                }
                                            }

                                            if (oVideo.ContainsKey("playbackURLs") && oVideo["playbackURLs"] != null)
                                            {
                                                ArrayList oPlaybackUrl = (ArrayList)oVideo["playbackURLs"];

                                                for (int iIndex = 0; iIndex < oPlaybackUrl.Count; iIndex++)
                                                {
                                                    Hashtable oUrl = (Hashtable)oPlaybackUrl[iIndex];

                                                    string sMimeType = string.Empty;
                                                    string sUrl = string.Empty;
                                                    string sDefinition = string.Empty;

                                                    if (oUrl.ContainsKey("videoMimeType") && oUrl["videoMimeType"] != null)
                                                    {
                                                        sMimeType = Convert.ToString(oUrl["videoMimeType"]);
                                                    }

                                                    if (oUrl.ContainsKey("url") && oUrl["url"] != null)
                                                    {
                                                        sUrl = Convert.ToString(oUrl["url"]);
                                                    }

                                                    if (oUrl.ContainsKey("videoDefinition") && oUrl["videoDefinition"] != null)
                                                    {
                                                        sDefinition = Convert.ToString(oUrl["videoDefinition"]);
                                                    }

                                                    if (!string.IsNullOrEmpty(sDefinition))
                                                    {
                                                        sDefinition = sDefinition.ToLower();
                                                    }

                                                    if (!string.IsNullOrEmpty(sMimeType))
                                                    {
                                                        sMimeType = sMimeType.ToLower();
                                                    }

                                                    // Here both values are lower-cased and matched with
                                                    // Contains, and m3u8 also marks HLS. The definition
                                                    // is tested for sd before 480p, 720p and 1080p, so
                                                    // the first token found in that order decides.
                                                    if (sMimeType.Contains("x-mpegurl") || sMimeType.Contains("m3u8"))
                                                    {
                                                        sHlsPlaylistUrl = sUrl;
                                                    }
                                                    else
                                                    {
                                                        string sQuality = string.Empty;

                                                        if (sDefinition.Contains("sd"))
                                                        {
                                                            sQuality = "small";
                                                        }
                                                        else if (sDefinition.Contains("480p"))
                                                        {
                                                            sQuality = "large";
                                                        }
                                                        else if (sDefinition.Contains("720p"))
                                                        {
                                                            sQuality = "hd720";
                                                        }
                                                        else if (sDefinition.Contains("1080p"))
                                                        {
                                                            sQuality = "hd1080";
                                                        }

                                                        AddToDownloadTable(oTable, sUrl, "mp4", sQuality);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }

                // The master playlist is fetched with GetStringFromUrlTwitch and split on
                // newlines. Each variant's playlist path is indexed by height, one height is
                // chosen by quality, and that variant's segments are collected into dHlsPart.
                if (!string.IsNullOrEmpty(sHlsPlaylistUrl))
                {
                    string sPlaylistText = GetStringFromUrlTwitch(sHlsPlaylistUrl);

                    if (!string.IsNullOrEmpty(sPlaylistText))
                    {
                        Dictionary<string, string> dVodM3u8 = new Dictionary<string, string>();
                        // The running highest and lowest heights start as the strings "0" and
                        // "5000" and are compared as integers, so any real height in between
                        // replaces them.
                        string sHighestResolution = "0";
                        string sLowestResolution = "5000";

                        string[] sPlaylistTextSplit = sPlaylistText.Split(new string[] { "\n" }, StringSplitOptions.None);

                        for (int iPlaylistIndex = 0; iPlaylistIndex < sPlaylistTextSplit.Length; iPlaylistIndex++)
                        {
                            string sPlaylistEntry = sPlaylistTextSplit[iPlaylistIndex];

                            if (string.IsNullOrEmpty(sPlaylistEntry))
                            {
                                continue;
                            }
                            // Only the tag line is lower-cased; the playlist path on the next line
                            // is read from the original array, so its case is kept.
                            sPlaylistEntry = sPlaylistEntry.ToLower();

                            // For a tag such as
                            // #ext-x-stream-inf:bandwidth=800000,resolution=640x360,codecs=x the
                            // pattern gives width 640 in group 1 and height 360 in group 2, ending
                            // at the first non-word character or the end of the line.
                            if (sPlaylistEntry.StartsWith("#") && sPlaylistEntry.Contains("resolution"))
                            {
                                sPattern = "resolution=(.*?)x(.*?)(\\W|$)";

                                Match oResolutionMatch = Regex.Match(sPlaylistEntry, sPattern, RegexOptions.IgnoreCase);
                                if (oResolutionMatch != null && !string.IsNullOrEmpty(oResolutionMatch.Value) && oResolutionMatch.Groups.Count > 2)
                                {
                                    string sHeight = oResolutionMatch.Groups[2].Value;


                                    // The line right after a resolution tag is taken as that
                                    // variant's playlist path, and the loop skips past it.
                                    iPlaylistIndex++;
                                    string sSecondPlaylistUrl = sPlaylistTextSplit[iPlaylistIndex];

                                    // A repeated height keeps the playlist line of the later tag.
                                    if (!dVodM3u8.ContainsKey(sHeight))
                                    {
                                        dVodM3u8.Add(sHeight, sSecondPlaylistUrl);
                                    }
                                    else
                                    {
                                        dVodM3u8[sHeight] = sSecondPlaylistUrl;
                                    }

                                    // A non-numeric height throws a FormatException here, which
                                    // the outer catch reports.
                                    int iHeight = Convert.ToInt32(sHeight);
                                    if (iHeight > Convert.ToInt32(sHighestResolution))
                                    {
                                        sHighestResolution = sHeight;
                                    }
                                    if (iHeight < Convert.ToInt32(sLowestResolution))
                                    {
                                        sLowestResolution = sHeight;
                                    }
                                }
                            }
                        }

                        string sBasePathForNestedM3U8 = sHlsPlaylistUrl.Substring(0, sHlsPlaylistUrl.LastIndexOf("/"));

                        string sResolutionToUse = string.Empty;

                        // As in the eHow path, m_QualityWithoutSpace is derived from m_Quality
                        // with spaces removed only when it is still empty.
                        if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                        {
                            m_QualityWithoutSpace = m_Quality;
                            m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                        }

                        string sQuality = m_QualityWithoutSpace.ToLower();

                        // A single variant or the best-available setting takes the highest height,
                        // as do 8k, 4k, highres, hd1080 and hd720. Large takes the highest with
                        // exactly two variants and the fixed height 360 otherwise, and anything
                        // else takes the lowest; with heights 240, 360 and 720, large picks 360
                        // and small picks 240.
                        if (dVodM3u8.Count == 1 || sQuality == sBestAvailable)
                        {
                            sResolutionToUse = sHighestResolution;
                        }
                        else if (sQuality == "8k" ||
                                sQuality == "4k" ||
                                sQuality == "highres" ||
                                sQuality == "hd1080" ||
                                sQuality == "hd720")
                        {
                            sResolutionToUse = sHighestResolution;
                        }
                        else if (sQuality == "large")
                        {
                            if (dVodM3u8.Count == 2)
                            {
                                sResolutionToUse = sHighestResolution;
                            }
                            else
                            {
                                sResolutionToUse = "360";
                            }
                        }
                        else
                        {
                            sResolutionToUse = sLowestResolution;
                        }

                        // The chosen height must be a key. With no resolution tags in the master,
                        // or with large asked for among three or more variants and none at 360,
                        // the lookup throws KeyNotFoundException and the outer catch reports it.
                        string sPlaylistToUse = dVodM3u8[sResolutionToUse];
                        sHlsVideoUrl = sBasePathForNestedM3U8 + "/" + sPlaylistToUse;

                        string[] sNestedPlaylistTextSplit = GetStringFromUrlTwitch(sHlsVideoUrl).Split(new string[] { "\n" }, StringSplitOptions.None);

                        // iPartIndex restarts at 0 and numbers any segment whose name carries no
                        // index number.
                        iPartIndex = 0;

                        for (int iPlaylistIndex = 0; iPlaylistIndex < sNestedPlaylistTextSplit.Length; iPlaylistIndex++)
                        {
                            string sPlaylistEntry = sNestedPlaylistTextSplit[iPlaylistIndex];

                            if (string.IsNullOrEmpty(sPlaylistEntry))
                            {
                                continue;
                            }

                            sPlaylistEntry = sPlaylistEntry.ToLower();

                            // Each #EXTINF tag is followed by its segment line. A line starting
                            // with http is used as it is, and any other line is joined to the
                            // master playlist's base path, not to the variant playlist's.
                            if (sPlaylistEntry.StartsWith("#extinf"))
                            {
                                iPlaylistIndex++;
                                string sFileLine = sNestedPlaylistTextSplit[iPlaylistIndex];
                                string sFileLowerCase = sFileLine;
                                string sFilePath = string.Empty;
                                if (!string.IsNullOrEmpty(sFileLowerCase))
                                {
                                    sFileLowerCase = sFileLowerCase.ToLower();

                                    if (sFileLowerCase.StartsWith("http"))
                                    {
                                        sFilePath = sFileLine;
                                    }
                                    else
                                    {
                                        sFilePath = sBasePathForNestedM3U8 + "/" + sFileLine;
                                    }
                                }

                                // A segment name containing index-N sets the key to N, so
                                // seg/index-12.ts gives 12 and the next unnumbered segment gets
                                // 13. The same pattern is also stored in the sSequencePattern
                                // field.
                                sPattern = "index-([0-9]{1,})";
                                sSequencePattern = "index-([0-9]{1,})";
                                Match oMatchSequenceNumber = Regex.Match(sFileLine, sPattern, RegexOptions.IgnoreCase);
                                if (oMatchSequenceNumber != null && !string.IsNullOrEmpty(oMatchSequenceNumber.Value) && oMatchSequenceNumber.Groups.Count > 1)
                                {
                                    iPartIndex = Convert.ToInt32(oMatchSequenceNumber.Groups[1].Value);
                                }

                                // Dictionary.Add throws on a repeated sequence number, and the
                                // outer catch then reports the error.
                                dHlsPart.Add(iPartIndex, sFilePath);
                                iPartIndex++;
                            }
                        }
                        // Leaves iPartIndex on the last key assigned, or at -1 when no segment was
                        // found.
                        iPartIndex--;
                    }

                }

                // The embed-page fallback runs only when neither an HLS playlist nor any table row
                // was found. Every url = '...'; assignment in the page is trimmed and queued in
                // lUrl.
                if (string.IsNullOrEmpty(sHlsPlaylistUrl) && oTable.Rows.Count == 0)
                {
                    sPattern = "url[ ]{0,}=[ ]{0,}'(.*?)';";

                    MatchCollection omatches = Regex.Matches(strSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                    if (omatches != null && omatches.Count > 0)
                    {
                        foreach (Match oMatch1 in omatches)
                        {
                            if (oMatch1 != null && !string.IsNullOrEmpty(oMatch1.Value) && oMatch1.Groups.Count > 1)
                            {
                                string sTemp = oMatch1.Groups[1].Value;
                                sTemp = sTemp.Trim();

                                lUrl.Add(sTemp);
                            }
                        }
                    }
                }

                // Title lookup order is meta name=title, then the title element, meta
                // property=title, og:title as name and then as property, and meta name=shorttitle,
                // and the first match wins. The [^<>] runs let other attributes sit in between,
                // but the name or property attribute must come before content.
                string sTitlePattern = "<meta[^<>]{1,}name=\"title\"[^<>]{1,}content=\"(.*?)\"";

                Match oMatchTitle = Regex.Match(strSource, sTitlePattern, RegexOptions.IgnoreCase);

                if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                {
                    sTitlePattern = "<title>(.*?)</title>";
                    oMatchTitle = Regex.Match(strSource, sTitlePattern, RegexOptions.IgnoreCase);
                }

                if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                {
                    sTitlePattern = "<meta[^<>]{1,}property=\"title\"[^<>]{1,}content=\"(.*?)\"";
                    oMatchTitle = Regex.Match(strSource, sTitlePattern, RegexOptions.IgnoreCase);
                }

                if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                {
                    sTitlePattern = "<meta[^<>]{1,}name=\"og:title\"[^<>]{1,}content=\"(.*?)\"";
                    oMatchTitle = Regex.Match(strSource, sTitlePattern, RegexOptions.IgnoreCase);
                }

                if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                {
                    sTitlePattern = "<meta[^<>]{1,}property=\"og:title\"[^<>]{1,}content=\"(.*?)\"";
                    oMatchTitle = Regex.Match(strSource, sTitlePattern, RegexOptions.IgnoreCase);
                }

                if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                {
                    sTitlePattern = "<meta[^<>]{1,}name=\"shorttitle\"[^<>]{1,}content=\"(.*?)\"";
                    oMatchTitle = Regex.Match(strSource, sTitlePattern, RegexOptions.IgnoreCase);
                }

                if (oMatchTitle != null && !string.IsNullOrEmpty(oMatchTitle.Value) && oMatchTitle.Groups.Count > 1)
                {
                    sTitle = oMatchTitle.Groups[1].Value;
                    // Undoes the ANSI decoding of the page, as in the eHow path. The round trip
                    // below is skipped for a title taken here, so it is done only once.
                    byte[] bytes = Encoding.Default.GetBytes(sTitle);
                    sTitle = Encoding.UTF8.GetString(bytes);
                    // After the UTF-8 reread, DecodedUrl and HTML decoding run, every vertical bar
                    // is removed and the ends are trimmed, so "Trailer | Site" becomes "Trailer
                    // Site" with two inner spaces.
                    sTitle = DecodedUrl(sTitle);
                    sTitle = HttpUtility.HtmlDecode(sTitle);
                    sTitle = sTitle.Replace("|", string.Empty);
                    sTitle = sTitle.Trim();
                }



                // Each embed page is fetched with the same user agent and proxy settings. Its
                // imdb-player-data script JSON is read for the url and ffname of
                // videoPlayerObject.video.
                if (lUrl.Count > 0)
                {
                    foreach (string sUrl in lUrl)
                    {
                        // These requests are not inside their own try. One failing embed URL
                        // aborts the whole method through the outer catch, which raises the
                        // error state.
                        oWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);
                        oWebRequest.UserAgent = "Mozilla/5.0";

                        if (m_UseProxy)
                        {
                            WebProxy myProxy = new WebProxy(m_Address, m_Port);
                            oWebRequest.Proxy = myProxy;
                        }
                        else
                        {
                            oWebRequest.Proxy = null;
                        }

                        Program.DoNotUnEscape(oWebRequest.Address);
                        oWebResponse = (HttpWebResponse)oWebRequest.GetResponse();

                        // Embed pages are read into a local string, so strSource still holds the
                        // main page for the og:image lookup below.
                        string sEmbededSource = new StreamReader(oWebResponse.GetResponseStream(), Encoding.Default).ReadToEnd();

                        sPattern = "<script[ ]{0,}class=\"imdb-player-data\".*?>(.*?)</script>";

                        Match oUrlMatch = Regex.Match(sEmbededSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                        if (oUrlMatch != null && !string.IsNullOrEmpty(oUrlMatch.Value) && oUrlMatch.Groups.Count > 1)
                        {
                            object oJsonResponse = cJson.JsonDecode(oUrlMatch.Groups[1].Value.Trim());
                            if (oJsonResponse != null)
                            {
                                Hashtable oData = (Hashtable)oJsonResponse;

                                if (oData.ContainsKey("videoPlayerObject") && oData["videoPlayerObject"] != null)
                                {
                                    Hashtable oVideoPlayerObject = (Hashtable)oData["videoPlayerObject"];

                                    if (oVideoPlayerObject.ContainsKey("video") && oVideoPlayerObject["video"] != null)
                                    {
                                        Hashtable oVideo = (Hashtable)oVideoPlayerObject["video"];

                                        string sUrl1 = string.Empty;
                                        string sFriendlyName = string.Empty;
                                        string sQuality = string.Empty;

                                        if (oVideo.ContainsKey("url") && oVideo["url"] != null)
                                        {
                                            sUrl1 = Convert.ToString(oVideo["url"]);
                                        }

                                        if (oVideo.ContainsKey("ffname") && oVideo["ffname"] != null)
                                        {
                                            sFriendlyName = Convert.ToString(oVideo["ffname"]);
                                        }

                                        if (!string.IsNullOrEmpty(sFriendlyName))
                                        {
                                            sFriendlyName = sFriendlyName.ToLower();
                                        }

                                        // ffname maps exactly: sd to small, 480p to large and 720p
                                        // to hd720. Every other name, 1080p included, gives an
                                        // empty quality.
                                        if (sFriendlyName == "sd")
                                        {
                                            sQuality = "small";
                                        }
                                        else if (sFriendlyName == "480p")
                                        {
                                            sQuality = "large";
                                        }
                                        else if (sFriendlyName == "720p")
                                        {
                                            sQuality = "hd720";
                                        }

                                        AddToDownloadTable(oTable, sUrl1, "mp4", sQuality);
                                    }
                                }
                            }
                        }
                    }
                }

                // lUrl is cleared and dropped once every embed page has been read.
                lUrl.Clear();
                lUrl = null;

                // The title is HTML-decoded into m_VideoTitle, and invalid file-name characters
                // are stripped to form the base name, the same steps as in the eHow path.
                if (!string.IsNullOrEmpty(sTitle))
                {
                    if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value) || oMatchTitle.Groups.Count <= 1)
                    {
                        byte[] bytes = Encoding.Default.GetBytes(sTitle);
                        sTitle = Encoding.UTF8.GetString(bytes);
                    }

                    string sTemp = HttpUtility.HtmlDecode(sTitle);
                    m_VideoTitle = sTitle = sTemp;

                    string str = new string(Path.GetInvalidFileNameChars());
                    sTemp = Regex.Replace(sTemp, "[" + Regex.Escape(str) + "]", "");
                    sFinalFileName = sTemp;
                }

                Match oMatchImage;
                // The thumbnail comes from the main page's og:image meta tag in the exact
                // single-space form. The content URL is group 2, and without a match m_ImagePath
                // is left unchanged.
                oMatchImage = oMatchImage = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (oMatchImage != null && !string.IsNullOrEmpty(oMatchImage.Value) && oMatchImage.Groups.Count > 2)
                {
                    m_ImagePath = oMatchImage.Groups[2].ToString();
                }

                if (dHlsPart.Count > 0)
                {
                    if (string.IsNullOrEmpty(sTitle))
                    {
                        sTitle = m_Videourl;
                    }

                    if (!string.IsNullOrEmpty(sTitle))
                    {
                        string sTemp = HttpUtility.HtmlDecode(sTitle);
                        m_VideoTitle = sTitle = sTemp;

                        string str = new string(Path.GetInvalidFileNameChars());
                        sTemp = Regex.Replace(sTemp, "[" + Regex.Escape(str) + "]", "");
                        sFinalFileName = sTemp;
                    }

                    // HLS output is named title plus .mp4 with no quality suffix, and
                    // m_DownloadUrl is cleared because the segment URLs go to
                    // StartDownloadMultipartVideo in dHlsPart.
                    sFinalFileName = Path.Combine(m_Location, (sFinalFileName + ".mp4"));

                    sFinalFileName = GetUniqueFileName(sFinalFileName);
                    m_DownloadUrl = "";

                    // When resuming with a file name already recorded, that name is kept;
                    // otherwise the new unique name goes into both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFinalFileName;
                    }


                    m_VideoTitle = sTitle;

                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    DownloadStartedHandler(this, sTitle, m_ImagePath);

                    // The fields, the state, SaveDetail and the start event come first, and then
                    // the parts map is handed over in place of Start().
                    StartDownloadMultipartVideo(dHlsPart);
                }
                else if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string sDownloadUrl = string.Empty;
                    string sExtension = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // A single row is used whatever quality was asked for, and its own
                        // quality, extension and URL are read from items 2, 1 and 0.
                        if (oTable.Rows.Count == 1)
                        {
                            sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // This mapping differs from the eHow one. Highres, hd1080 and hd720
                            // ask for hd720, large and medium ask for large, and every other
                            // value, 8k, 4k and small included, is looked up as given.
                            string sQuality = m_QualityWithoutSpace.ToLower();

                            if (sQuality == "highres" ||
                                sQuality == "hd1080" ||
                                sQuality == "hd720")
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, "hd720", ref sExtension);
                            }
                            else if (sQuality == "large" ||
                                sQuality == "medium")
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, "large", ref sExtension);
                            }
                            else
                                sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                        }
                    }

                    // The fallback is the same as in the eHow path: an attached
                    // QualityNotAvailable handler may pick another quality through ref, which is
                    // stripped of spaces and looked up once more.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");

                            sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);

                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception oEx = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));

                            DownloadErrorHandler(this, oEx);
                            return;
                        }
                    }

                    // For example, title Trailer with quality large and extension .mp4 gives
                    // Trailer_large.mp4 under m_Location before GetUniqueFileName is applied.
                    sFinalFileName = Path.Combine(m_Location, (sFinalFileName + "_" + m_QualityWithoutSpace + sExtension));

                    sFinalFileName = GetUniqueFileName(sFinalFileName);
                    m_DownloadUrl = sDownloadUrl;

                    // When resuming with a file name already recorded, that name is kept;
                    // otherwise the new unique name goes into both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFinalFileName;
                    }


                    // URL, file name, title and the Downloading state are set before SaveDetail
                    // and DownloadStartedHandler, and Start() runs last.
                    m_VideoTitle = sTitle;

                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    DownloadStartedHandler(this, sTitle, m_ImagePath);

                    Start();

                }
                else
                {
                    // With no HLS parts and no table rows, a generic error is reported, and unlike
                    // the catch below this branch does not call SaveDetail.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oEx = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oEx);
                }
            }
            catch (Exception exception)
            {
                // As in the eHow path, failures after the fetch are logged, reported and saved so
                // the UI is told.
                oErrorLog.Write("StartDownloadImdb", exception.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exception);

                SaveDetail();
            }
        }
    }
}
