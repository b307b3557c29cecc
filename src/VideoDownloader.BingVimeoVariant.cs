/*
 * Turns the page URL in m_Videourl into a direct media URL and starts the download, with one
 * routine for pages that carry a "videofiles" list and one for Vimeo pages. Each routine first
 * fetches the page into the shared strSource field, using the proxy settings, and then parses that
 * text. Parsing adds rows to oTable (URL, extension, resolution label, number), and one row is
 * chosen by the space-free quality in m_QualityWithoutSpace; QualityNotAvailable subscribers are
 * asked when no row matches. Both routines end the same way: build a unique file name, set the
 * download fields, switch to Downloading, call SaveDetail, raise the started event, then call
 * Start.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Fetches the page, then either hands the URL of an embedded iframe back to StartDownload
        /// or reads the page's videofiles entries into oTable, picks one and starts the download.
        /// </summary>
        private void StartDownloadBing()
        {
            try
            {
                System.Net.HttpWebRequest request = null;
                System.Net.HttpWebResponse response = null;
                // When m_UseProxy is set, the request goes through a WebProxy built from m_Address
                // and m_Port; otherwise Proxy is set to null, which also bypasses the system
                // default proxy.
                request = (HttpWebRequest)System.Net.WebRequest.Create(m_Videourl);
                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    request.Proxy = myProxy;
                }
                else
                    request.Proxy = null;

                Program.DoNotUnEscape(request.Address);
                request.UserAgent = "Mozilla/5.0 Gecko/20100101 Firefox/124.0";
                response = (HttpWebResponse)request.GetResponse();
                // The body is decoded with the system default code page and kept in the shared
                // strSource field, which all later parsing in this method reads.
                strSource = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // A failed fetch is logged, the state set to error, the error event raised and the
                // detail saved; the return keeps the parsing block from running on a missing page.
                oErrorLog.Write("StartDownloadBing|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                this.SaveDetail();
                return;
            }
            try
            {
                // Nothing is parsed while the download is already in the error state.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;

                string sTitle = string.Empty;
                // Singleline lets the lazy pattern span newlines, so each match runs from an
                // opening iframe tag to the nearest closing tag.
                string strPattern = "<iframe.*?</iframe>";
                MatchCollection matches = Regex.Matches(strSource, strPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                if (matches != null && matches.Count > 0)
                {
                    // Only the first non-empty iframe is looked at: either its src redirects the
                    // work or the break at the end of the loop stops the search.
                    foreach (Match m in matches)
                    {
                        if (m != null && !string.IsNullOrEmpty(m.Value))
                        {
                            string strMatch = m.Value;
                            string lower = strMatch;
                            if (!string.IsNullOrEmpty(lower))
                                lower = lower.ToLower();

                            strPattern = "src=\"(.*?)\"";
                            Match vMatch = Regex.Match(strMatch, strPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            // Groups.Count is always 2 for this pattern, so it is the non-empty
                            // Value that shows a src attribute was found.
                            if (vMatch != null && !string.IsNullOrEmpty(vMatch.Value) && vMatch.Groups.Count > 1)
                            {
                                string vUrl = vMatch.Groups[1].Value;
                                vUrl = this.MakeValidUrl(vUrl);
                                // The iframe source, after MakeValidUrl, replaces m_Videourl and
                                // StartDownload is run again on it; this method returns so the
                                // outer page is not parsed as well.
                                m_Videourl = vUrl;
                                this.StartDownload();
                                return;
                            }
                            // An iframe without src ends the loop, and parsing goes on with the
                            // page's own meta tags.
                            break;
                        }
                    }
                }

                // The title meta tag must end in ">" or "/>", with optional spaces before it;
                // group 1 holds the content value.
                Match TitleMatch = Regex.Match(strSource, "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}(>|/>)", RegexOptions.IgnoreCase);
                string filename = string.Empty;
                if (TitleMatch != null && !string.IsNullOrEmpty(TitleMatch.Value))
                {
                    filename = HttpUtility.HtmlDecode(TitleMatch.Groups[1].ToString());
                    byte[] btArray = System.Text.Encoding.Default.GetBytes(filename);
                    filename = System.Text.Encoding.UTF8.GetString(btArray);

                    string strFileName = new string(Path.GetInvalidFileNameChars());
                    // Every character not allowed in a file name is removed, so the title can be
                    // used as the stem of the output file name.
                    filename = Regex.Replace(filename, "[" + Regex.Escape(strFileName) + "]", "");
                    m_VideoTitle = sTitle = filename;
                }

                // The og:image content is kept in m_ImagePath and later passed to
                // DownloadStartedHandler.
                TitleMatch = Regex.Match(strSource, "<meta property=\"og:image\" content=\"(.*?)\"[ ]{0,}(>|/>)", RegexOptions.IgnoreCase);
                if (TitleMatch != null && !string.IsNullOrEmpty(TitleMatch.Value))
                {
                    m_ImagePath = TitleMatch.Groups[1].ToString();
                }

                // Entities are decoded first so the videofiles text can be matched in plain form.
                // The pattern needs at least one space after the colon, and because the lazy match
                // stops at the first "]" and runs without Singleline, the whole array must sit on
                // one line.
                string sourceString = HttpUtility.HtmlDecode(strSource);
                strPattern = "videofiles:[ ]{1,}(\\[.*?])";

                MatchCollection sourceMatches = Regex.Matches(sourceString, strPattern, RegexOptions.IgnoreCase);

                string strVideoJson = string.Empty;
                // Each later non-empty match overwrites strVideoJson, so the last videofiles array
                // in the page is the one used.
                foreach (Match sourceMatch in sourceMatches)
                {
                    if (sourceMatch != null && !string.IsNullOrEmpty(sourceMatch.Value))
                    {
                        if (sourceMatch.Groups.Count > 1 && !string.IsNullOrEmpty(sourceMatch.Groups[1].Value))
                        {
                            strVideoJson = sourceMatch.Groups[1].Value;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strVideoJson))
                {
                    // Each backslash-x escape with two hex digits is passed to MatchEvaluter, with
                    // case ignored, before the entries are split.
                    strVideoJson = Regex.Replace(strVideoJson, @"\\x([0-9a-f][0-9a-f])", new MatchEvaluator(MatchEvaluter), RegexOptions.IgnoreCase);
                }

                if (!string.IsNullOrEmpty(strVideoJson))
                {
                    // Each object starting with "{formatCode:" is taken up to its first closing
                    // brace, so the objects must not contain nested braces.
                    strPattern = "{formatCode:.*?}";
                    MatchCollection VideoMatches = Regex.Matches(strVideoJson, strPattern, RegexOptions.IgnoreCase);
                    foreach (Match VideoMatch in VideoMatches)
                    {
                        if (VideoMatch != null && !string.IsNullOrEmpty(VideoMatch.Value))
                        {
                            string strMatch = VideoMatch.Value;
                            strPattern = "{formatcode:[ ]{1,}(.*?),[ ]{1,}url:[ ]{1,}'(.*?)',[ ]{1,}width:[ ]{1,}(.*?),[ ]{1,}height:[ ]{1,}(.*?),[ ]{1,}bitrate:[ ]{1,}(.*?)\\}";

                            Match matchDetail = Regex.Match(strMatch, strPattern, RegexOptions.IgnoreCase);
                            if (matchDetail != null && !string.IsNullOrEmpty(matchDetail.Value))
                            {
                                string strFormatCode = matchDetail.Groups[1].Value;
                                string strUrl = matchDetail.Groups[2].Value;
                                strUrl = Regex.Replace(strUrl, @"\\x([0-9a-f][0-9a-f])", new MatchEvaluator(MatchEvaluter), RegexOptions.IgnoreCase);
                                // The extension is taken from the URL with its leading dot
                                // removed, so the example URL gives "mp4".
                                string strExtension = Path.GetExtension(strUrl);
                                strExtension = strExtension.Substring(1);
                                // Only format codes found as keys in oResolutionValueBing become
                                // rows; the row gets that key's resolution label and the numeric
                                // code. A code that is not numeric makes Convert.ToInt32 throw,
                                // and the outer catch reports it.
                                if (oResolutionValueBing.ContainsKey(Convert.ToInt32(strFormatCode)))
                                {
                                    oTable.Rows.Add(strUrl, strExtension, oResolutionValueBing[Convert.ToInt32(strFormatCode)], Convert.ToInt32(strFormatCode));
                                }
                            }
                        }
                    }
                    // The quality is set from m_Quality only when it is still empty, with spaces
                    // removed ("hd 720" becomes "hd720"); a value already set is kept.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    // Single quotes are doubled so the quality stays a valid string literal in the
                    // DataTable filter: "a'b" gives VideoResolution='a''b'.
                    DataRow[] foundRow = oTable.Select("VideoResolution='" + (m_QualityWithoutSpace ?? string.Empty).Replace("'", "''") + "'");
                    {
                        string sURL = string.Empty;
                        string sExtension = string.Empty;

                        if (foundRow != null)
                        {
                            // GetDownloadUrl looks up the row for the quality in oTable and
                            // returns its URL, filling sExtension through the ref parameter.
                            sURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                        }
                        // When no URL was found and QualityNotAvailable has subscribers, the
                        // handler gets the table and may change m_QualityWithoutSpace through the
                        // ref parameter. The new value has its spaces removed and is looked up
                        // again.
                        if (string.IsNullOrEmpty(sURL) && QualityNotAvailable != null)
                        {
                            // With no rows to offer, the download fails with the localized error
                            // message and returns without saving the detail.
                            if (oTable != null && oTable.Rows.Count > 0)
                            {
                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                                sURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExtension);
                            }
                            else
                            {
                                m_DownloadState = enumDownloadState.ErrorOccured;
                                Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                DownloadErrorHandler(this, ex);
                                return;
                            }
                        }

                        // The file name is title, underscore, quality and extension in m_Location,
                        // passed through GetUniqueFileName. For example title "Clip", quality
                        // "hd720" and extension ".mp4" give m_Location\Clip_hd720.mp4 before that
                        // call.
                        filename = Path.Combine(m_Location, filename + "_" + m_QualityWithoutSpace + sExtension);
                        filename = GetUniqueFileName(filename);

                        m_DownloadUrl = sURL;
                        // When resuming with a stored file name, that name is kept so the download
                        // continues in the same file; otherwise the new name is stored in both
                        // fields.
                        if (!string.IsNullOrEmpty(m_DownloadFileName) && m_Resume)
                            m_FileName = m_DownloadFileName;
                        else
                            m_FileName = m_DownloadFileName = filename;
                        m_VideoTitle = sTitle;
                        // The order is fixed: the Downloading state is set and saved first, then
                        // the started event gets the title and image, and only then does Start
                        // begin the transfer.
                        m_DownloadState = enumDownloadState.Downloading;
                        this.SaveDetail();
                        DownloadStartedHandler(this, sTitle, this.m_ImagePath);
                        this.Start();
                    }
                }
                else
                {
                    //No video URL found
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Failures in parsing and selection are logged, the state is set to error and an
                // error event is raised.
                oErrorLog.Write("StartDownloadBing", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Fetches a Vimeo page, finds its player config URL, downloads the config JSON, adds a row
        /// to oTable for each h264 or progressive file, picks one by quality and starts the
        /// download.
        /// </summary>
        private void StartDownloadVimeo_currentworking()
        {
            string patternString = "(http(s){0,1}.*?)(\\?|$)";
            Match matchURL = Regex.Match(m_Videourl, patternString, RegexOptions.IgnoreCase | RegexOptions.Multiline);

            string vimeoVideoId = string.Empty;
            string HQURL = string.Empty;
            string SDURL = string.Empty;
            string MobileURL = string.Empty;

            string strTitle = string.Empty;
            if (matchURL != null && !string.IsNullOrEmpty(matchURL.Value))
            {
                if (matchURL.Groups.Count > 1)
                {
                    try
                    {
                        System.Net.HttpWebRequest request = null;
                        System.Net.HttpWebResponse response = null;
                        // The page request uses the same proxy rule as the Bing fetch and a fixed
                        // browser user agent; its body replaces strSource.
                        request = (HttpWebRequest)System.Net.WebRequest.Create(m_Videourl);
                        if (m_UseProxy)
                        {
                            WebProxy myProxy = new WebProxy(m_Address, m_Port);
                            request.Proxy = myProxy;
                        }
                        else
                            request.Proxy = null;
                        Program.DoNotUnEscape(request.Address);
                        request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0";
                        response = (HttpWebResponse)request.GetResponse();
                        strSource = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();

                        string patString1 = "{\".*?}};";
                        Match m00 = Regex.Match(strSource, patString1, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        if (m00 != null && !string.IsNullOrEmpty(m00.Value))
                        {
                            object o1 = cJson.JsonDecode(m00.Value);
                            if (o1 != null)
                            {
                                Hashtable htPage = (Hashtable)o1;
                            }
                        }

                        string[] totalMatch = matchURL.Groups[1].Value.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        vimeoVideoId = totalMatch[totalMatch.Length - 1];
                        // The config URL is first looked for in a data-config-url attribute and,
                        // failing that, in a "config_url" JSON key in the page.
                        patternString = "data-config-url=\"(.*?)\"";

                        Match config_m1 = Regex.Match(strSource, patternString, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        string configURL = string.Empty;
                        if (config_m1 == null || string.IsNullOrEmpty(config_m1.Value))
                        {
                            patternString = "\"config_url\":\"(.*?)\"";
                            config_m1 = Regex.Match(strSource, patternString, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        }

                        if (config_m1 != null && !string.IsNullOrEmpty(config_m1.Value) && config_m1.Groups.Count > 1)
                        {
                            configURL = config_m1.Groups[1].Value;
                            if (!string.IsNullOrEmpty(configURL))
                            {
                                configURL = HttpUtility.HtmlDecode(configURL);
                                configURL = configURL.Replace("\\", string.Empty);
                            }
                        }

                        if (string.IsNullOrEmpty(configURL))
                        {
                            // With no config URL in the page, one is built from the video id.
                            configURL = "http://player.vimeo.com/config/" + vimeoVideoId;
                        }

                        HttpWebRequest request1 = null;
                        HttpWebResponse response1 = null;
                        // The config request has a short user agent but the same proxy rule, and
                        // its body overwrites strSource, so the parsing below reads the config
                        // JSON and not the page.
                        request1 = (HttpWebRequest)System.Net.WebRequest.Create(configURL);
                        request1.UserAgent = "Mozilla/5.0";

                        if (m_UseProxy)
                        {
                            WebProxy myProxy = new WebProxy(m_Address, m_Port);
                            request1.Proxy = myProxy;
                        }
                        else
                            request1.Proxy = null;

                        Program.DoNotUnEscape(request1.Address);
                        response1 = (HttpWebResponse)request1.GetResponse();
                        strSource = new System.IO.StreamReader(response1.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();
                    }
                    catch (Exception ex)
                    {
                        // A failed page or config fetch is logged, the state set to error, the
                        // error event raised and the detail saved; the return skips parsing.
                        oErrorLog.Write("StartDownloadVimeo|DownloadString", ex.Message);
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        DownloadErrorHandler(this, ex);
                        this.SaveDetail();
                        return;
                    }
                    try
                    {
                        if (m_DownloadState == enumDownloadState.ErrorOccured)
                        {
                            return;
                        }

                        string sTitle = string.Empty;
                        bool isHD = false;

                        #region New Code for getting ALL Video URLs
                        // The cast throws if the config JSON is not an object. That exception ends
                        // in the catch at the bottom, which reports the error.
                        Hashtable hashResult = (Hashtable)cJson.JsonDecode(strSource);
                        // The "video" object supplies the title and the hd flag that controls
                        // whether hd rows are added below.
                        if (hashResult.ContainsKey("video"))
                        {
                            Hashtable htVideo = (Hashtable)hashResult["video"];
                            if (htVideo != null)
                            {
                                if (htVideo.ContainsKey("title"))
                                {
                                    strTitle = Convert.ToString(htVideo["title"]);
                                    // Same re-decoding as in the Bing routine: default code page
                                    // bytes are read again as UTF-8.
                                    byte[] btArray = System.Text.Encoding.Default.GetBytes(strTitle);
                                    strTitle = System.Text.Encoding.UTF8.GetString(btArray);
                                    // m_VideoTitle and sTitle keep the title as decoded, while
                                    // strTitle loses its invalid file name characters and becomes
                                    // the file name stem.
                                    m_VideoTitle = sTitle = strTitle;

                                    string strFileName = new string(Path.GetInvalidFileNameChars());
                                    strTitle = Regex.Replace(strTitle, "[" + Regex.Escape(strFileName) + "]", "");
                                }
                                if (htVideo.ContainsKey("hd") && htVideo["hd"] != null)
                                {
                                    double dHD = 0;
                                    string sHD = Convert.ToString(htVideo["hd"]);
                                    if (string.IsNullOrEmpty(sHD))
                                        sHD = "0";
                                    try
                                    {
                                        dHD = Convert.ToDouble(sHD);
                                    }
                                    catch (Exception)
                                    {
                                        if (sHD.Contains(".") && Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator != ".")
                                        {
                                            if (sHD.Contains(","))
                                            {
                                                sHD = sHD.Replace(sHD, "");
                                            }
                                            // On that failure, a "." is swapped for the culture's
                                            // currency decimal separator before parsing again, so
                                            // "1.0" becomes "1,0" and parses to 1. A second
                                            // failure reaches the outer catch.
                                            sHD = sHD.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                                        }

                                        if (!string.IsNullOrEmpty(sHD))
                                        {
                                            dHD = Convert.ToDouble(sHD);
                                        }
                                    }

                                    // Only a value of exactly 1 marks the video as HD.
                                    if (dHD == 1)
                                    {
                                        isHD = true;
                                    }
                                }
                            }
                        }
                        if (hashResult.ContainsKey("request") && hashResult["request"] != null)
                        {
                            Hashtable htRequest = (Hashtable)hashResult["request"];
                            if (htRequest.ContainsKey("files") && htRequest["files"] != null)
                            {
                                Hashtable htFiles = (Hashtable)htRequest["files"];
                                if (htFiles.ContainsKey("h264") && htFiles["h264"] != null)
                                {
                                    Hashtable htH264 = (Hashtable)htFiles["h264"];
                                    // The HD file is added twice, as "hd720" with 720 and as
                                    // "hd1080" with 1080, so a request for either quality finds
                                    // this single URL.
                                    if (isHD && htH264.ContainsKey("hd") && htH264["hd"] != null)
                                    {
                                        Hashtable htHD = (Hashtable)htH264["hd"];
                                        if (htHD.ContainsKey("url") && htHD["url"] != null)
                                            HQURL = (string)htHD["url"];

                                        oTable.Rows.Add(HQURL, "mp4", "hd720", 720);
                                        oTable.Rows.Add(HQURL, "mp4", "hd1080", 1080);
                                    }
                                    // The sd file becomes the "large" row with 480, and the mobile
                                    // file the "small" row with 270.
                                    if (htH264.ContainsKey("sd") && htH264["sd"] != null)
                                    {
                                        Hashtable htSD = (Hashtable)htH264["sd"];
                                        if (htSD.ContainsKey("url") && htSD["url"] != null)
                                            SDURL = (string)htSD["url"];

                                        oTable.Rows.Add(SDURL, "mp4", "large", 480);
                                    }
                                    if (htH264.ContainsKey("mobile") && htH264["mobile"] != null)
                                    {
                                        Hashtable htMobile = (Hashtable)htH264["mobile"];
                                        if (htMobile.ContainsKey("url") && htMobile["url"] != null)
                                            MobileURL = (string)htMobile["url"];

                                        oTable.Rows.Add(MobileURL, "mp4", "small", 270);
                                    }
                                }
                                else if (htFiles.ContainsKey("progressive") && htFiles["progressive"] != null)
                                {
                                    foreach (Hashtable item in (ArrayList)htFiles["progressive"])
                                    {
                                        int height = 0;
                                        string url = string.Empty;
                                        string quality = string.Empty;
                                        if (item.ContainsKey("height") && item["height"] != null)
                                        {
                                            height = Convert.ToInt32(item["height"]);
                                        }
                                        if (item.ContainsKey("url") && item["url"] != null)
                                        {
                                            url = Convert.ToString(item["url"]);
                                        }
                                        if (item.ContainsKey("quality") && item["quality"] != null)
                                        {
                                            quality = Convert.ToString(item["quality"]);
                                        }
                                        // Only entries with a positive height and a URL become
                                        // rows. Quality 1080p, 720p, 540p and 360p map to hd1080,
                                        // hd720, large and small; any other quality gets an empty
                                        // label. For example quality "540p" with height 540 adds
                                        // (url, "mp4", "large", 540).
                                        if (height > 0 && !string.IsNullOrEmpty(url))
                                        {
                                            string strResolution = string.Empty;
                                            if (quality == "1080p")
                                            {
                                                strResolution = "hd1080";
                                            }
                                            else if (quality == "720p")
                                            {
                                                strResolution = "hd720";
                                            }
                                            else if (quality == "540p")
                                            {
                                                strResolution = "large";
                                            }
                                            else if (quality == "360p")
                                            {
                                                strResolution = "small";
                                            }

                                            oTable.Rows.Add(url, "mp4", strResolution, height);
                                        }
                                    }
                                }
                            }
                        }

                        // The decoded config is cleared once the rows are built, since only oTable
                        // is used from here on.
                        hashResult.Clear();
                        hashResult = null;
                        #endregion

                        if (oTable.Rows.Count > 0)
                        {
                            // As in the Bing routine, the quality comes from m_Quality without
                            // spaces only when it is not already set.
                            if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                            {
                                m_QualityWithoutSpace = m_Quality;
                                m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                            }

                            string videoURL = string.Empty;
                            string videoExtension = string.Empty;
                            if (oTable.Rows.Count > 0)
                            {
                                // With a single row it is used whatever quality was asked for, and
                                // m_QualityWithoutSpace takes that row's label, so a lone "large"
                                // row gives a file name ending in "_large.mp4".
                                if (oTable.Rows.Count == 1)
                                {
                                    videoURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                                    m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                                    videoExtension = ("." + Convert.ToString(oTable.Rows[0].ItemArray[1]));
                                }
                                else
                                {
                                    // Requested qualities are matched without regard to case and
                                    // mapped to the labels used above: "highres" and "hd1080" to
                                    // hd1080, "medium" and "large" to large. Any other value is
                                    // looked up as it is.
                                    string lowerQuality = m_QualityWithoutSpace.ToLower();
                                    if (lowerQuality == "highres" || lowerQuality == "hd1080")
                                    {
                                        videoURL = GetDownloadUrl(oTable, "hd1080", ref videoExtension);
                                    }
                                    else if (lowerQuality == "hd720")
                                    {
                                        videoURL = GetDownloadUrl(oTable, "hd720", ref videoExtension);
                                    }
                                    else if (lowerQuality == "large" || lowerQuality == "medium")
                                    {
                                        videoURL = GetDownloadUrl(oTable, "large", ref videoExtension);
                                    }
                                    else if (lowerQuality == "small")
                                    {
                                        videoURL = GetDownloadUrl(oTable, "small", ref videoExtension);
                                    }
                                    else
                                    {
                                        videoURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref videoExtension);
                                    }
                                }
                            }

                            // When no URL matched, QualityNotAvailable subscribers may pick
                            // another quality through the ref parameter, which is then looked up
                            // again without spaces.
                            if (string.IsNullOrEmpty(videoURL) && QualityNotAvailable != null)
                            {
                                if (oTable != null && oTable.Rows.Count > 0)
                                {
                                    QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                    m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                                    videoURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref videoExtension);
                                }
                                else
                                {
                                    m_DownloadState = enumDownloadState.ErrorOccured;
                                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                    DownloadErrorHandler(this, ex);
                                    return;
                                }
                            }

                            // The output file is title, underscore, quality and extension in
                            // m_Location, made unique by GetUniqueFileName; a resumed download
                            // keeps its stored file name.
                            strTitle = Path.Combine(m_Location, strTitle + "_" + m_QualityWithoutSpace + videoExtension);
                            strTitle = GetUniqueFileName(strTitle);

                            m_DownloadUrl = videoURL;
                            if (!string.IsNullOrEmpty(m_DownloadFileName) && m_Resume)
                                m_FileName = m_DownloadFileName;
                            else
                                m_FileName = m_DownloadFileName = strTitle;
                            m_VideoTitle = sTitle;
                            // The state is saved as Downloading before the started event is raised
                            // and before Start runs.
                            m_DownloadState = enumDownloadState.Downloading;
                            this.SaveDetail();
                            DownloadStartedHandler(this, sTitle, this.m_ImagePath);
                            this.Start();
                        }
                        else
                        {
                            //No video URL found
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            // An empty oTable means neither h264 nor progressive files were found,
                            // so the download fails with the localized error.
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Parsing failures here are logged, the state is set to error and an
                        // error event is raised.
                        oErrorLog.Write("StartDownloadVimeo", ex.Message);
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        DownloadErrorHandler(this, ex);
                        this.SaveDetail();
                    }
                }
                else
                {
                    //No video URL found
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                    return;
                }
            }
            else
            {
                //Unknown URL
                m_DownloadState = enumDownloadState.ErrorOccured;
                // When no http or https URL appears in m_Videourl, no request is made and the
                // download fails straight away.
                Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                DownloadErrorHandler(this, ex);
                return;
            }
        }
    }
}
