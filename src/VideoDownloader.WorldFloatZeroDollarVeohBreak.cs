/*
 * Per-site handlers that turn a page address into a playable media address and then either start a
 * direct download or pass a YouTube address to StartDownloadYoutube. ParseFacebookVideoDataList
 * reads high and normal quality URLs out of an already decoded JSON hashtable and returns them
 * through ref parameters. The WorldFloat and ZeroDollar handlers only pull out a YouTube ID and
 * delegate. The Veoh and Break handlers load the page into the shared strSource, add candidate
 * rows (URL, extension, quality label, number) to the shared oTable, and pick one by
 * m_QualityWithoutSpace, asking the QualityNotAvailable subscriber when nothing fits. They then
 * build a unique file path, set the shared m_* fields, call SaveDetail, raise
 * DownloadStartedHandler and call Start in that order; failures log to oErrorLog, set
 * m_DownloadState to ErrorOccured and raise DownloadErrorHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32.TaskScheduler;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region Parse Facebook Video Data List

        /// <summary>
        /// Fills sHighQualUrl and sNormalUrl from the "progressive" entry, which may be a list of
        /// hashtables or a single hashtable; when a key is missing the caller's values are left as
        /// they were, so callers should pass in their defaults.
        /// </summary>
        private void ParseFacebookVideoDataList(Hashtable oVideoDataHashTable, ref string sHighQualUrl, ref string sNormalUrl)
        {
            try
            {
                // Both the key check and the null check are needed because a Hashtable can hold a
                // key whose value is null; without either, both ref outputs keep their incoming
                // values.
                if (oVideoDataHashTable.ContainsKey("progressive") && oVideoDataHashTable["progressive"] != null)
                {
                    var oObj = oVideoDataHashTable["progressive"];

                    // This is an exact type comparison, so only a plain ArrayList takes the list
                    // branch; anything else is cast to Hashtable below, and a failed cast lands in
                    // the catch.
                    if (oObj.GetType() == typeof(ArrayList))
                    {
                        // Every entry overwrites the outputs, so the last entry carrying a key
                        // wins: if the first entry has hd_src "A" and the second has hd_src "B",
                        // sHighQualUrl ends as "B".
                        foreach (var oItem in (ArrayList)oVideoDataHashTable["progressive"])
                        {
                            // A non-Hashtable element throws InvalidCastException here and ends
                            // the whole parse in the catch; a null element passes the cast and is
                            // skipped by the check below.
                            var oProgressiveHashTable = (Hashtable)oItem;

                            if (oProgressiveHashTable != null)
                            {
                                // The "_no_ratelimit" key is preferred over the plain "hd_src"
                                // key; the plain key is read only when the preferred one is absent
                                // or null.
                                if (oProgressiveHashTable.ContainsKey("hd_src_no_ratelimit") && oProgressiveHashTable["hd_src_no_ratelimit"] != null)
                                {
                                    sHighQualUrl = Convert.ToString(oProgressiveHashTable["hd_src_no_ratelimit"]);
                                }
                                else if (oProgressiveHashTable.ContainsKey("hd_src") && oProgressiveHashTable["hd_src"] != null)
                                {
                                    sHighQualUrl = Convert.ToString(oProgressiveHashTable["hd_src"]);
                                }

                                // The normal-quality choice is independent of the high-quality
                                // one, so an entry can supply just one of the two URLs.
                                if (oProgressiveHashTable.ContainsKey("sd_src_no_ratelimit") && oProgressiveHashTable["sd_src_no_ratelimit"] != null)
                                {
                                    sNormalUrl = Convert.ToString(oProgressiveHashTable["sd_src_no_ratelimit"]);
                                }
                                else if (oProgressiveHashTable.ContainsKey("sd_src") && oProgressiveHashTable["sd_src"] != null)
                                {
                                    sNormalUrl = Convert.ToString(oProgressiveHashTable["sd_src"]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A single object gets the same key preference as one list element.
                        var oProgressiveHashTable = (Hashtable)oObj;

                        if (oProgressiveHashTable != null)
                        {
                            if (oProgressiveHashTable.ContainsKey("hd_src_no_ratelimit") && oProgressiveHashTable["hd_src_no_ratelimit"] != null)
                            {
                                sHighQualUrl = Convert.ToString(oProgressiveHashTable["hd_src_no_ratelimit"]);
                            }
                            else if (oProgressiveHashTable.ContainsKey("hd_src") && oProgressiveHashTable["hd_src"] != null)
                            {
                                sHighQualUrl = Convert.ToString(oProgressiveHashTable["hd_src"]);
                            }

                            if (oProgressiveHashTable.ContainsKey("sd_src_no_ratelimit") && oProgressiveHashTable["sd_src_no_ratelimit"] != null)
                            {
                                sNormalUrl = Convert.ToString(oProgressiveHashTable["sd_src_no_ratelimit"]);
                            }
                            else if (oProgressiveHashTable.ContainsKey("sd_src") && oProgressiveHashTable["sd_src"] != null)
                            {
                                sNormalUrl = Convert.ToString(oProgressiveHashTable["sd_src"]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller of DownloadErrorHandler
                // receives a new exception carrying the localized generic text, not the original
                // one.
                oErrorLog.Write("ParseFacebookVideoDataList", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                DownloadErrorHandler(this, oException);
            }
        }

        #endregion


        #region Download WorldFloat

        /// <summary>
        /// Start Download World Float
        /// </summary>
        private void StartDownloadWorldFloat()
        {
            // ShouldContinue gates every handler in this class; when it returns false nothing is
            // fetched and the state is left alone.
            if (!ShouldContinue())
                return;

            try
            {
                string sYoutubeId = string.Empty;
                string sPattern = "view/(.*?)$";

                Match m = Regex.Match(m_Videourl, sPattern, RegexOptions.IgnoreCase);
                // When nothing matches, sYoutubeId stays empty and the handoff below still runs
                // with a watch URL that ends in "v=".
                if (m != null && !string.IsNullOrEmpty(m.Value))
                {
                    if (m.Groups.Count > 1)
                    {
                        sYoutubeId = m.Groups[1].Value;
                    }
                }

                string sYoutubeUrl = "https://www.youtube.com/watch?v=" + sYoutubeId;

                // From here StartDownloadYoutube owns the rest of the download, including its own
                // state changes and error reporting.
                StartDownloadYoutube(sYoutubeUrl);
            }
            catch (Exception ex)
            {
                // Unlike the Veoh handler's final catch, this one passes the original exception on
                // and calls SaveDetail so the error state is persisted.
                oErrorLog.Write("StartDownloadWorldFloat", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        #endregion


        #region Download ZeroDollar

        /// <summary>
        /// Start Download ZeroDollar
        /// </summary>
        private void StartDownloadZeroDollar()
        {
            if (!ShouldContinue())
                return;

            // strSource is a shared field; clearing it first means a failed read later in this
            // method cannot leave an older page's text to be parsed.
            strSource = string.Empty;
            HttpWebResponse oWebresponse = null;

            try
            {
                HttpWebRequest oRequest = null;

                oRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                oRequest.UserAgent = "Mozilla/5.0";

                // With m_UseProxy the request goes through m_Address:m_Port; otherwise Proxy is
                // set to null, which makes HttpWebRequest connect directly and ignore any system
                // default proxy.
                if (m_UseProxy == true)
                {
                    WebProxy oProxy = new WebProxy(m_Address, m_Port);
                    oRequest.Proxy = oProxy;
                }
                else
                {
                    oRequest.Proxy = null;
                }

                // DoNotUnEscape is applied to the request address before the request is sent, so
                // it must stay ahead of GetResponse.
                Program.DoNotUnEscape(oRequest.Address);

                oWebresponse = (HttpWebResponse)oRequest.GetResponse();

                // The body is read with Encoding.Default, the system ANSI code page on .NET
                // Framework, not with the charset the server announces.
                strSource = new StreamReader(oWebresponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (WebException webEx)
            {
                // A WebException that still carries a response (for example a 404 or 500 status)
                // has its body read as the page, so an error page is parsed like a normal one;
                // only a failure with no response at all, such as a timeout or name lookup
                // failure, is reported as an error here.
                oWebresponse = (HttpWebResponse)webEx.Response;
                if (oWebresponse == null)
                {
                    oErrorLog.Write("StartDownloadZeroDollar|DownloadString", webEx.Message);

                    m_DownloadState = enumDownloadState.ErrorOccured;
                    DownloadErrorHandler(this, webEx);
                    SaveDetail();
                    return;
                }
                strSource = new StreamReader(oWebresponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadZeroDollar|DownloadString", ex.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {
                // An empty page sets the error state and raises the handler but, unlike the
                // catches, does not call SaveDetail.
                if (!string.IsNullOrEmpty(strSource))
                {
                    string sYoutubeId = string.Empty;
                    // Only the first iframe in the page is examined; its src is captured lazily up
                    // to the next double quote.
                    string sPattern = "<iframe.*?src=\"(.*?)\".*?></iframe>";

                    Match m = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                    if (m != null && !string.IsNullOrEmpty(m.Value))
                    {
                        if (m.Groups.Count > 1)
                        {
                            string sIframeUrl = m.Groups[1].Value;

                            if (!string.IsNullOrEmpty(sIframeUrl))
                            {
                                sPattern = "embed/(.*?)(\\?|$)";

                                m = Regex.Match(sIframeUrl, sPattern, RegexOptions.IgnoreCase);
                                if (m != null && !string.IsNullOrEmpty(m.Value))
                                {
                                    if (m.Groups.Count > 1)
                                    {
                                        sYoutubeId = m.Groups[1].Value;
                                    }
                                }
                            }
                        }
                    }

                    // Without an ID the method returns here with m_DownloadState untouched and no
                    // handler raised.
                    if (!string.IsNullOrEmpty(sYoutubeId))
                    {
                        string sYoutubeUrl = "https://www.youtube.com/watch?v=" + sYoutubeId;

                        StartDownloadYoutube(sYoutubeUrl);
                    }
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oException);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadZeroDollar", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        #endregion


        #region Download Veoh

        /// <summary>
        /// Start Download Veoh
        /// </summary>
        private void StartDownloadVeoh()
        {
            // Parameterless entry point that uses the page address already stored in m_Videourl.
            StartDownloadVeoh(m_Videourl);
        }

        /// <summary>
        /// Start Download Veoh
        /// </summary>
        private void StartDownloadVeoh(string sVideoUrl)
        {
            // The download state is checked before any network traffic so a stopped download does
            // not fetch the page.
            if (!ShouldContinue())
                return;

            // sTitle starts empty, so the title lookup further down always runs on this path.
            string sHdUrl = string.Empty, sSdUrl = string.Empty, sPreviewUrl = string.Empty, sTitle = string.Empty, sFileTitle = string.Empty;
            // A new cookie container is made for each call, so cookies set by this page are not
            // carried over to other downloads.
            CookieContainer oCookie = new CookieContainer();

            try
            {
                HttpWebRequest oRequest = null;
                HttpWebResponse oWebresponse = null;

                oRequest = (HttpWebRequest)WebRequest.Create(sVideoUrl);
                oRequest.UserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:81.0) Gecko/20100101 Firefox/81.0";

                if (m_UseProxy == true)
                {
                    WebProxy oProxy = new WebProxy(m_Address, m_Port);
                    oRequest.Proxy = oProxy;
                }
                else
                {
                    oRequest.Proxy = null;
                }

                // The container must be attached before GetResponse for cookies from the response
                // to be captured.
                oRequest.CookieContainer = oCookie;

                Program.DoNotUnEscape(oRequest.Address);


                oWebresponse = (HttpWebResponse)oRequest.GetResponse();
                // The page text goes into the shared strSource field, which every parsing step
                // below reads.
                strSource = new StreamReader(oWebresponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadVeoh|DownloadString", ex.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {
                // Leaves at once if the shared state already says an error occurred, so no rows
                // are added or download started for a failed item.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;

                // Captures the text between the outer braces of "__watch.videoDetailsJSON =
                // '{...}';" up to the first "}';", with Singleline letting "." cross line breaks;
                // for "__watch.videoDetailsJSON = '{"a":1}';" the group is "\"a\":1" and the
                // braces are put back just below.
                const string sPatternPageId = "__watch\\.videoDetailsJSON[ ]{0,}=[ ]{0,}'{(.*?)}';";
                Match m = Regex.Match(strSource, sPatternPageId, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (m != null && !string.IsNullOrEmpty(m.Value))
                {
                    if (m.Groups.Count > 1)
                    {
                        string sVideoDataJson = m.Groups[1].Value;

                        if (!string.IsNullOrEmpty(sVideoDataJson))
                        {
                            sVideoDataJson = "{" + sVideoDataJson + "}";

                            // DecodedUrl runs before JSON decoding; if the decoder returns null or
                            // a non-object, the cast or the Count call throws and the outer catch
                            // reports a generic error.
                            Hashtable oVideoDataHashTable = (Hashtable)cJson.JsonDecode(DecodedUrl(sVideoDataJson));
                            if (oVideoDataHashTable.Count > 0)
                            {
                                // Three keys feed three candidate URLs: fullPreviewHashHighPath
                                // becomes the HD URL, previewUrl the preview URL and
                                // fullPreviewHashLowPath the SD URL; any missing key leaves its
                                // URL empty and no row is added for it.
                                if (oVideoDataHashTable.ContainsKey("fullPreviewHashHighPath") && oVideoDataHashTable["fullPreviewHashHighPath"] != null)
                                {
                                    sHdUrl = Convert.ToString(oVideoDataHashTable["fullPreviewHashHighPath"]);
                                }

                                if (oVideoDataHashTable.ContainsKey("previewUrl") && oVideoDataHashTable["previewUrl"] != null)
                                {
                                    sPreviewUrl = Convert.ToString(oVideoDataHashTable["previewUrl"]);
                                }

                                if (oVideoDataHashTable.ContainsKey("fullPreviewHashLowPath") && oVideoDataHashTable["fullPreviewHashLowPath"] != null)
                                {
                                    sSdUrl = Convert.ToString(oVideoDataHashTable["fullPreviewHashLowPath"]);
                                }
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(sTitle))
                {
                    // The page's title meta tag is tried first; pipes are removed and the ends
                    // trimmed, so "My Clip | Site" becomes "My Clip  Site" with two inner spaces.
                    string sPatternWatchTitle = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";

                    Match oWatchTitleMatch = Regex.Match(strSource, sPatternWatchTitle, RegexOptions.IgnoreCase);
                    if (oWatchTitleMatch != null && !string.IsNullOrEmpty(oWatchTitleMatch.Value))
                    {
                        if (oWatchTitleMatch.Groups.Count > 1)
                        {
                            sTitle = oWatchTitleMatch.Groups[1].Value;
                            sTitle = DecodedUrl(sTitle);
                            sTitle = sTitle.Replace("|", string.Empty);
                            sTitle = sTitle.Trim();
                        }
                    }

                    // Fallback to the og:title meta tag written with a name attribute, cleaned the
                    // same way.
                    if (string.IsNullOrEmpty(sTitle))
                    {
                        sPatternWatchTitle = "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>";

                        oWatchTitleMatch = Regex.Match(strSource, sPatternWatchTitle, RegexOptions.IgnoreCase);
                        if (oWatchTitleMatch != null && !string.IsNullOrEmpty(oWatchTitleMatch.Value))
                        {
                            if (oWatchTitleMatch.Groups.Count > 1)
                            {
                                sTitle = oWatchTitleMatch.Groups[1].Value;
                                sTitle = DecodedUrl(sTitle);
                                sTitle = sTitle.Replace("|", string.Empty);
                                sTitle = sTitle.Trim();
                            }
                        }
                    }
                }

                //ProfilePicture
                var oProfilePictureMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                // Group 2 is the content value because group 1 is the property/name alternation;
                // on this path m_ImagePath is overwritten whenever the tag is found.
                if (oProfilePictureMatch != null && !string.IsNullOrEmpty(oProfilePictureMatch.Value))
                {
                    if (oProfilePictureMatch.Groups.Count > 2)
                    {
                        m_ImagePath = oProfilePictureMatch.Groups[2].ToString();
                    }
                }


                if (!string.IsNullOrEmpty(sTitle))
                {
                    // Encoding the text back to ANSI bytes and reading those bytes as UTF-8 undoes
                    // the ANSI read at the fetch when the page was really UTF-8: the two
                    // characters "Ã©" turn back into "é".
                    Byte[] Arrabyte = Encoding.Default.GetBytes(sTitle);
                    sTitle = Encoding.UTF8.GetString(Arrabyte);

                    // HTML entities are decoded, so "Tom &amp; Jerry" becomes "Tom & Jerry".
                    sFileTitle = HttpUtility.HtmlDecode(sTitle);

                    // The display title keeps the decoded text; only the file-name copy below
                    // loses invalid characters.
                    m_VideoTitle = sTitle = sFileTitle;

                    // The invalid file name characters become one escaped regex character class
                    // and are removed; on Windows "a/b:c" becomes "abc".
                    string sRegInvalidChars = new string(Path.GetInvalidFileNameChars());
                    sFileTitle = Regex.Replace(sFileTitle, "[" + Regex.Escape(sRegInvalidChars) + "]", "");
                }

                // Rows are added in HD, preview, SD order with labels large, medium and small and
                // numbers 480, 360 and 240; a candidate with an empty URL adds no row.
                if (!string.IsNullOrEmpty(sHdUrl))
                {
                    oTable.Rows.Add(sHdUrl, "mp4", "large", 480);
                }

                if (!string.IsNullOrEmpty(sPreviewUrl))
                {
                    oTable.Rows.Add(sPreviewUrl, "mp4", "medium", 360);
                }

                if (!string.IsNullOrEmpty(sSdUrl))
                {
                    oTable.Rows.Add(sSdUrl, "mp4", "small", 240);
                }


                // With no rows at all the method reports a generic error in the else branch and
                // never calls Start.
                if (oTable.Rows.Count > 0)
                {
                    // The requested quality without spaces is computed only when it is not already
                    // set, so a value left by an earlier step is kept; "HD 720" becomes "HD720".
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string sFinalVideoUrl = string.Empty, sExtension = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // With one row the requested quality is ignored: that row's URL and
                        // extension are used and its label replaces m_QualityWithoutSpace, so a
                        // page with only a preview URL saves as "_medium".
                        if (oTable.Rows.Count == 1)
                        {
                            sFinalVideoUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // Lowercasing is used only to pick the switch case; the default case
                            // still hands GetDownloadUrl the original-case value.
                            string sQualityToSearch = m_QualityWithoutSpace.ToLower();

                            switch (sQualityToSearch)
                            {
                                // Every label at or above "large" maps to the "large" row, the
                                // highest label this page can produce; m_QualityWithoutSpace
                                // itself is not changed, so a request for "hd1080" still gives a
                                // file name ending "_hd1080".
                                case "8k":
                                case "4k":
                                case "highres":
                                case "hd1080":
                                case "hd720":
                                case "large":
                                    sFinalVideoUrl = GetDownloadUrl(oTable, "large", ref sExtension);
                                    break;

                                default:
                                    sFinalVideoUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                                    break;
                            }
                        }
                    }

                    // When the chosen label has no row and a QualityNotAvailable subscriber
                    // exists, the handler may replace m_QualityWithoutSpace through ref; spaces
                    // are stripped again and the lookup retried once.
                    if (string.IsNullOrEmpty(sFinalVideoUrl))
                    {
                        if (QualityNotAvailable != null)
                        {
                            if (oTable != null && oTable.Rows.Count > 0)
                            {
                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);

                                m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");

                                sFinalVideoUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                            }
                            else
                            {
                                m_DownloadState = enumDownloadState.ErrorOccured;
                                Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                DownloadErrorHandler(this, oException);
                                return;
                            }
                        }
                    }

                    // The file path is location, cleaned title, "_", quality label and extension:
                    // title "My Clip", label "large" and extension ".mp4" give "My Clip_large.mp4"
                    // inside m_Location, which GetUniqueFileName then receives.
                    sFileTitle = Path.Combine(m_Location, sFileTitle + "_" + m_QualityWithoutSpace + sExtension);
                    sFileTitle = GetUniqueFileName(sFileTitle);

                    // The chosen URL is stored in the shared field before SaveDetail so the saved
                    // record includes it.
                    m_DownloadUrl = sFinalVideoUrl;

                    // When resuming with a stored file name, that name is kept and the newly built
                    // path is discarded; otherwise the new path is stored in both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume == true)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFileTitle;
                    }
                    m_VideoTitle = sTitle;
                    // The state becomes Downloading and is saved before listeners hear of the
                    // start and before Start runs, so the saved record already shows the active
                    // download.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oException);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; listeners get a generic localized exception, and
                // SaveDetail is not called on this path.
                oErrorLog.Write("StartDownloadVeoh", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                DownloadErrorHandler(this, oException);
            }
        }

        #endregion


        #region Download Break

        /// <summary>
        /// Start Download 
        /// </summary>
        private void StartDownloadBreak()
        {
            // Same state gate as the other handlers, checked before the page is fetched.
            if (!ShouldContinue())
                return;


            string sFileName = string.Empty;
            string sTitle = string.Empty;

            try
            {
                // GetStringFromUrl fetches the page with a Firefox user agent; any failure it
                // throws is handled by the first catch below.
                strSource = GetStringFromUrl(m_Videourl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");

                //first way
                string sPatternAvatarClassName = "clipvars[ ]{0,}=[ ]{0,}\\{(.*?)\\};";

                // Captures the body of "clipvars = {...};" up to the first "};", with Singleline
                // letting the match span lines; the same pattern variable is reused for every
                // later pattern on this path.
                Match m = Regex.Match(strSource, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                if (m != null && !string.IsNullOrEmpty(m.Value))
                {
                    if (m.Groups.Count > 1)
                    {
                        string sClipVarsJson = m.Groups[1].Value;

                        // Looks for an array value after "content" and captures up to the first
                        // "]": for "content":[{"url":"a.mp4"},{"url":"b.mp4"}] the group is the
                        // two objects, which are wrapped back in brackets before decoding.
                        sPatternAvatarClassName = "\"content\"[ ]{0,}:.*?\\[(.*?)\\]";

                        m = Regex.Match(sClipVarsJson, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                        if (m != null && !string.IsNullOrEmpty(m.Value))
                        {
                            if (m.Groups.Count > 1)
                            {
                                var oContentObj = cJson.JsonDecode("[" + m.Groups[1].Value + "]");

                                if (oContentObj != null)
                                {
                                    // Each array element is cast to Hashtable, and each non-empty
                                    // "url" becomes a row labelled "large", so several URLs
                                    // produce several rows with the same label.
                                    foreach (Hashtable oHashTable in (ArrayList)oContentObj)
                                    {
                                        if (oHashTable.ContainsKey("url") && oHashTable["url"] != null)
                                        {
                                            string sUrl = Convert.ToString(oHashTable["url"]);

                                            if (!string.IsNullOrEmpty(sUrl))
                                            {
                                                AddToDownloadTable(oTable, sUrl, "mp4", "large");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When "content" is not an array, it is read as an object of height
                            // keys up to the first "}}": "content":{"720":{"url":"x"}} gives the
                            // group "\"720\":{\"url\":\"x\"", and the added "{" and "}}" restore
                            // the full object.
                            sPatternAvatarClassName = "\"content\"[ ]{0,}:.*?\\{(.*?)\\}}";

                            m = Regex.Match(sClipVarsJson, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                            if (m != null && !string.IsNullOrEmpty(m.Value))
                            {
                                if (m.Groups.Count > 1)
                                {
                                    var oDictionaryObj = cJson.JsonDecode("{" + m.Groups[1].Value + "}}");

                                    if (oDictionaryObj != null)
                                    {
                                        Hashtable oHashTable = (Hashtable)oDictionaryObj;

                                        // The keys are copied to an array first, so the loop works
                                        // on a fixed snapshot of the key set.
                                        object[] keys = new object[oHashTable.Keys.Count];
                                        oHashTable.Keys.CopyTo(keys, 0);

                                        foreach (var key in keys)
                                        {
                                            var oResolutionKey = key;
                                            var oValue = oHashTable[key];

                                            // Each key is taken as a pixel height; a non-numeric
                                            // key makes Convert.ToInt32 throw below, and the whole
                                            // attempt ends in the catch.
                                            string sResolution = Convert.ToString(oResolutionKey);

                                            Hashtable oContentHashTable = (Hashtable)oValue;

                                            if (oContentHashTable.ContainsKey("url") && oContentHashTable["url"] != null)
                                            {
                                                string sUrl = Convert.ToString(oContentHashTable["url"]);

                                                if (!string.IsNullOrEmpty(sUrl) && !string.IsNullOrEmpty(sResolution))
                                                {
                                                    string sResolutionValue = string.Empty;

                                                    int iResolutionValue = Convert.ToInt32(sResolution);

                                                    // Each label covers a half-open range with its upper
                                                    // bound included: 720 gives "hd720", 1080 gives
                                                    // "hd1080", 1440 gives "highres", 2160 gives "4k"
                                                    // and anything above 2160 gives "8k"; zero or less
                                                    // gives an empty label.
                                                    if (iResolutionValue > 2160)
                                                    {
                                                        sResolutionValue = "8k";
                                                    }
                                                    else if (iResolutionValue > 1440)
                                                    {
                                                        sResolutionValue = "4k";
                                                    }
                                                    else if (iResolutionValue > 1080)
                                                    {
                                                        sResolutionValue = "highres";
                                                    }
                                                    else if (iResolutionValue > 720)
                                                    {
                                                        sResolutionValue = "hd1080";
                                                    }
                                                    else if (iResolutionValue > 480)
                                                    {
                                                        sResolutionValue = "hd720";
                                                    }
                                                    else if (iResolutionValue > 360)
                                                    {
                                                        sResolutionValue = "large";
                                                    }
                                                    else if (iResolutionValue > 240)
                                                    {
                                                        sResolutionValue = "medium";
                                                    }
                                                    else if (iResolutionValue > 0)
                                                    {
                                                        sResolutionValue = "small";
                                                    }
                                                    else
                                                    {
                                                        sResolutionValue = string.Empty;
                                                    }

                                                    // The computed label goes with the URL, so a
                                                    // specific quality can later be picked by
                                                    // GetDownloadUrl.
                                                    AddToDownloadTable(oTable, sUrl, "mp4", sResolutionValue);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //Title
                        sPatternAvatarClassName = "\"title\"[ ]{0,}:[ ]{0,}\"(.*?)\"";

                        // The title is read from the clipvars text as raw characters; it is
                        // decoded and cleaned further down, after the other title sources.
                        m = Regex.Match(sClipVarsJson, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (m != null && !string.IsNullOrEmpty(m.Value))
                        {
                            if (m.Groups.Count > 1)
                            {
                                sTitle = m.Groups[1].Value;
                            }
                        }

                        //ProfilePicture
                        sPatternAvatarClassName = "\"defaultThumbnailUrl\"[ ]{0,}:[ ]{0,}\"(.*?)\"";

                        // The thumbnail found here is kept, because the og:image lookup further
                        // down only runs while m_ImagePath is empty.
                        m = Regex.Match(sClipVarsJson, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (m != null && !string.IsNullOrEmpty(m.Value))
                        {
                            if (m.Groups.Count > 1)
                            {
                                m_ImagePath = m.Groups[1].Value;
                            }
                        }
                    }
                }

                // The iframe scan runs only when clipvars gave no rows; iframes are checked in
                // page order, and the first whose tag mentions "youtube" or "youtu.be" in any
                // letter case wins.
                if (oTable.Rows.Count == 0)
                {
                    MatchCollection oIframeCollections = Regex.Matches(strSource, "<iframe.*?</iframe>", RegexOptions.IgnoreCase);

                    if (oIframeCollections != null)
                    {
                        foreach (Match oIframeMatch in oIframeCollections)
                        {
                            if (oIframeMatch != null && !string.IsNullOrEmpty(oIframeMatch.Value))
                            {
                                string sIframeTagValue = oIframeMatch.Value;

                                string youtubeSourcePath = sIframeTagValue;
                                if (!string.IsNullOrEmpty(youtubeSourcePath))
                                {
                                    youtubeSourcePath = youtubeSourcePath.ToLower();

                                    if (youtubeSourcePath.Contains("youtube") || youtubeSourcePath.Contains("youtu.be"))
                                    {
                                        // Only a double-quoted src attribute is read from the tag.
                                        Match oIframeSrcMatch = Regex.Match(sIframeTagValue, "src=\"(.*?)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                        if (oIframeSrcMatch != null && !string.IsNullOrEmpty(oIframeSrcMatch.Value))
                                        {
                                            if (oIframeSrcMatch.Groups.Count > 1)
                                            {
                                                string sYoutubeUrl = oIframeSrcMatch.Groups[1].Value;

                                                StartDownloadYoutube(sYoutubeUrl);

                                                // Returning here skips the second try block
                                                // entirely; StartDownloadYoutube handles the rest.
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //first way
                if (oTable.Rows.Count == 0)
                {
                    // As a last step in this block, the first source tag's src, double-quoted
                    // first and then single-quoted, is handed to StartDownloadYoutube whatever
                    // host it names.
                    sPatternAvatarClassName = "<source.*?src=\"(.*?)\"";

                    Match videoSourceMatch = Regex.Match(strSource, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (videoSourceMatch == null || string.IsNullOrEmpty(videoSourceMatch.Value))
                    {
                        sPatternAvatarClassName = "<source.*?src='(.*?)'";

                        videoSourceMatch = Regex.Match(strSource, sPatternAvatarClassName, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    }

                    if (videoSourceMatch != null && !string.IsNullOrEmpty(videoSourceMatch.Value))
                    {
                        if (videoSourceMatch.Groups.Count > 1)
                        {
                            string sVideoUrl = videoSourceMatch.Groups[1].Value;

                            StartDownloadYoutube(sVideoUrl);

                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere in the first block is logged, reported with the original
                // exception, persisted and ends the method.
                oErrorLog.Write("StartDownloadBreak|DownloadString", ex.Message);

                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {
                // Leaves at once if the shared state already marks an error, so nothing further is
                // added or started.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;

                //second way
                if (oTable.Rows.Count == 0)
                {
                    // The first pattern's group keeps the closing "};"; only when no "};" follows
                    // "embedvars = {" at all is the fallback used, which in that case captures
                    // from "{" up to the next "</script>" without the terminator.
                    string sPattern = "embedvars[ ]{0,}=[ ]{0,}({.*?};)";

                    Match m = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (m == null || string.IsNullOrEmpty(m.Value))
                    {
                        sPattern = "embedvars[ ]{0,}=[ ]{0,}({.*?)(};|</script>)";

                        m = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    }

                    if (m != null && !string.IsNullOrEmpty(m.Value))
                    {
                        if (m.Groups.Count > 1)
                        {
                            string sEmbedVarsJson = m.Groups[1].Value;
                            if (!string.IsNullOrEmpty(sEmbedVarsJson))
                            {
                                // The captured text goes through DecodedUrl before JSON decoding;
                                // a null or non-object result throws on the cast or on Count and
                                // lands in the catch.
                                Hashtable oEmbedVarsHashTable = (Hashtable)cJson.JsonDecode(DecodedUrl(sEmbedVarsJson));
                                if (oEmbedVarsHashTable.Count > 0)
                                {
                                    string sYoutubeId = string.Empty;

                                    // A youtubeId in the embed data takes priority over the media
                                    // list: the YouTube watch URL is handed off and the method
                                    // returns.
                                    if (oEmbedVarsHashTable.ContainsKey("youtubeId") && oEmbedVarsHashTable["youtubeId"] != null)
                                    {
                                        sYoutubeId = Convert.ToString(oEmbedVarsHashTable["youtubeId"]);
                                    }

                                    if (!string.IsNullOrEmpty(sYoutubeId))
                                    {
                                        string sYoutubeUrl = "https://www.youtube.com/watch?v=" + sYoutubeId;

                                        StartDownloadYoutube(sYoutubeUrl);

                                        return;
                                    }

                                    // The AuthToken value is appended after "?" to every media URI
                                    // below.
                                    string sToken = string.Empty;

                                    // A contentName key sets the title even when its value is
                                    // null, in which case Convert.ToString gives an empty string
                                    // and the title fallbacks below run.
                                    if (oEmbedVarsHashTable.ContainsKey("contentName"))
                                    {
                                        sTitle = Convert.ToString(oEmbedVarsHashTable["contentName"]);
                                    }

                                    if (oEmbedVarsHashTable.ContainsKey("AuthToken"))
                                    {
                                        sToken = Convert.ToString(oEmbedVarsHashTable["AuthToken"]);
                                    }


                                    if (oEmbedVarsHashTable.ContainsKey("media") && oEmbedVarsHashTable["media"] != null)
                                    {
                                        // Each media element is cast to Hashtable; an element
                                        // needs both a positive height and a non-empty uri to
                                        // become a row.
                                        foreach (Hashtable oItem in (ArrayList)oEmbedVarsHashTable["media"])
                                        {
                                            int iResolution = 0;
                                            string sVideoUrl = string.Empty;

                                            if (oItem.ContainsKey("height") && oItem["height"] != null)
                                            {
                                                iResolution = Convert.ToInt32(oItem["height"]);
                                            }

                                            if (oItem.ContainsKey("uri") && oItem["uri"] != null)
                                            {
                                                sVideoUrl = Convert.ToString(oItem["uri"]);
                                            }

                                            if (!string.IsNullOrEmpty(sVideoUrl) && iResolution > 0)
                                            {
                                                string sQualityToSearch = string.Empty;

                                                // The same height-to-label ranges as the clipvars
                                                // object form: 480 gives "large"? no, 480 gives
                                                // "large" only above 360 and up to 480, so 480 gives
                                                // "large", 481 gives "hd720" and 240 gives "small".
                                                if (iResolution > 2160)
                                                {
                                                    sQualityToSearch = "8k";
                                                }
                                                else if (iResolution > 1440)
                                                {
                                                    sQualityToSearch = "4k";
                                                }
                                                else if (iResolution > 1080)
                                                {
                                                    sQualityToSearch = "highres";
                                                }
                                                else if (iResolution > 720)
                                                {
                                                    sQualityToSearch = "hd1080";
                                                }
                                                else if (iResolution > 480)
                                                {
                                                    sQualityToSearch = "hd720";
                                                }
                                                else if (iResolution > 360)
                                                {
                                                    sQualityToSearch = "large";
                                                }
                                                else if (iResolution > 240)
                                                {
                                                    sQualityToSearch = "medium";
                                                }
                                                else if (iResolution > 0)
                                                {
                                                    sQualityToSearch = "small";
                                                }
                                                else
                                                {
                                                    sQualityToSearch = string.Empty;
                                                }

                                                // A row is added only when the label is a key of
                                                // oResolutionValue, and that dictionary's value for
                                                // the label becomes the row's fourth column.
                                                if (oResolutionValue.ContainsKey(sQualityToSearch))
                                                {
                                                    string sFinalExtension = "mp4";

                                                    // For uri "u" and token "t" the URL is "u?t"; with
                                                    // an empty token it ends in a bare "?".
                                                    string sFinalVideoUrl = sVideoUrl + "?" + sToken;

                                                    oTable.Rows.Add(sFinalVideoUrl, sFinalExtension, sQualityToSearch, oResolutionValue[sQualityToSearch]);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                //Title
                if (string.IsNullOrEmpty(sTitle))
                {
                    // Title sources are tried in order: title meta tag, the title element,
                    // og:title with a name attribute, then og:title with a property attribute; the
                    // title element pattern has no Singleline, so a title split across lines does
                    // not match.
                    string sPatternContentTitle = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";

                    Match oContentTitleMatch = Regex.Match(strSource, sPatternContentTitle, RegexOptions.IgnoreCase);
                    if (oContentTitleMatch == null || string.IsNullOrEmpty(oContentTitleMatch.Value))
                    {
                        oContentTitleMatch = Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }

                    if (oContentTitleMatch == null || string.IsNullOrEmpty(oContentTitleMatch.Value))
                    {
                        oContentTitleMatch = Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }

                    if (oContentTitleMatch == null || string.IsNullOrEmpty(oContentTitleMatch.Value))
                    {
                        oContentTitleMatch = Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }


                    if (oContentTitleMatch != null && !string.IsNullOrEmpty(oContentTitleMatch.Value))
                    {
                        if (oContentTitleMatch.Groups.Count > 1)
                        {
                            sTitle = oContentTitleMatch.Groups[1].Value;
                        }
                    }
                }

                // The cleaning order is ANSI-to-UTF-8 reinterpretation, DecodedUrl, HTML decoding,
                // pipe removal and trimming; the second HTML decode below means "&amp;lt;" ends up
                // as "<".
                if (!string.IsNullOrEmpty(sTitle))
                {
                    Byte[] sTitleArr = Encoding.Default.GetBytes(sTitle);

                    sTitle = Encoding.UTF8.GetString(sTitleArr);
                    sTitle = DecodedUrl(sTitle);
                    sTitle = HttpUtility.HtmlDecode(sTitle);
                    sTitle = sTitle.Replace("|", string.Empty);
                    sTitle = sTitle.Trim();

                    sFileName = HttpUtility.HtmlDecode(sTitle);

                    m_VideoTitle = sTitle = sFileName;

                    // Characters that cannot appear in a file name are removed from the file-name
                    // copy only; m_VideoTitle keeps them.
                    string sRegInvalidChars = new string(Path.GetInvalidFileNameChars());
                    sFileName = Regex.Replace(sFileName, "[" + Regex.Escape(sRegInvalidChars) + "]", "");
                }



                //ProfilePicture
                if (string.IsNullOrEmpty(m_ImagePath))
                {
                    var oProfilePictureMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    if (oProfilePictureMatch != null && !string.IsNullOrEmpty(oProfilePictureMatch.Value))
                    {
                        if (oProfilePictureMatch.Groups.Count > 2)
                        {
                            m_ImagePath = oProfilePictureMatch.Groups[2].ToString();
                        }
                    }
                }


                // Same selection as the Veoh handler, except that no high labels are folded onto
                // "large": the requested label goes to GetDownloadUrl unchanged.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string sFinalVideoUrl = string.Empty, sExtension = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // A single row wins regardless of the requested quality and supplies the
                        // file name's quality label and extension.
                        if (oTable.Rows.Count == 1)
                        {
                            sFinalVideoUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string sQualityToSearch = m_QualityWithoutSpace.ToLower();

                            switch (sQualityToSearch)
                            {
                                default:
                                    sFinalVideoUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                                    break;
                            }
                        }
                    }

                    // When no row matches the requested label and a QualityNotAvailable subscriber
                    // exists, the subscriber may pick another label through ref, which is stripped
                    // of spaces and looked up once more.
                    if (string.IsNullOrEmpty(sFinalVideoUrl))
                    {
                        if (QualityNotAvailable != null)
                        {
                            if (oTable != null && oTable.Rows.Count > 0)
                            {
                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);

                                m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");

                                sFinalVideoUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                            }
                            else
                            {
                                m_DownloadState = enumDownloadState.ErrorOccured;
                                Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                DownloadErrorHandler(this, oException);
                                return;
                            }
                        }
                    }

                    // For title "Clip", label "hd720" and extension ".mp4" the path is
                    // "Clip_hd720.mp4" inside m_Location, then passed to GetUniqueFileName.
                    sFileName = Path.Combine(m_Location, sFileName + "_" + m_QualityWithoutSpace + sExtension);
                    sFileName = GetUniqueFileName(sFileName);

                    m_DownloadUrl = sFinalVideoUrl;

                    // A resumed download with a stored file name keeps that name; otherwise the
                    // newly built path is stored in both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) && m_Resume == true)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFileName;
                    }
                    m_VideoTitle = sTitle;
                    // The state is set and saved before the start event and Start, the same order
                    // as in the Veoh handler.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    // Reached when neither clipvars nor embed data produced a row and no handoff
                    // to StartDownloadYoutube occurred.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oException);
                }
            }
            catch (Exception ex)
            {
                // The original message is logged while listeners get a generic localized
                // exception; SaveDetail is not called on this path.
                oErrorLog.Write("StartDownloadBreak", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                DownloadErrorHandler(this, oException);
            }
        }

        #endregion


    }
}
