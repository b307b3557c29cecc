/*
 * Resolves a video page address to a direct MP4 link and starts its download: StartDownloadVimeo
 * handles Vimeo pages and StartDownloadDailyMotion_old handles Dailymotion pages. Both read the
 * page into the shared strSource field, using the proxy settings, and pull a JSON configuration
 * out of it with regular expressions and cJson.JsonDecode. They then add rows of (url, extension,
 * quality name, height) to oTable. The requested quality is matched with GetDownloadUrl, and
 * QualityNotAvailableHandler is the fallback. The chosen link and a unique output path are stored
 * before SaveDetail, DownloadStartedHandler and Start run, in that order.
 */
using System;
using System.Collections;
using System.Data;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;
using System.Management;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Resolves a Vimeo page to a list of MP4 files, picks one by the requested quality, names
        /// the output file and starts the download. Every failure path reports through
        /// DownloadErrorHandler.
        /// </summary>
        private void StartDownloadVimeo()
        {
            // Group 1 takes everything from the first "http" up to the first "?" or the end of the
            // line, so the query string is dropped: a URL ending in "/123?autoplay=1" gives a
            // group 1 ending in "/123".
            string pattern1;
            pattern1 = "(http(s){0,1}.*?)(\\?|$)";
            Match v1 = Regex.Match(m_Videourl, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            string vimeoCode = string.Empty;
            string HDDownloadlink = string.Empty;
            string SDDownloadlink = string.Empty;
            string MobileDownloadLing = string.Empty;
            Hashtable decoded = null;
            // An empty match means the URL contains no "http" at all, and the last else branch
            // reports that.
            if (v1 != null && !string.IsNullOrEmpty(v1.Value))
            {
                //Send web request
                if (v1.Groups.Count > 1)
                {
                    try
                    {
                        HttpWebRequest httpsource = null;
                        HttpWebResponse webResponsesource = null;
                        // The page is first requested exactly as the user gave it, query string
                        // included.
                        httpsource = (HttpWebRequest)WebRequest.Create(m_Videourl);
                        // With no proxy configured, Proxy is set to null so the request goes out
                        // directly and ignores any system default proxy.
                        if (this.m_UseProxy == true)
                        {
                            WebProxy prox = new WebProxy(m_Address, m_Port);
                            httpsource.Proxy = prox;
                        }
                        else
                        {
                            httpsource.Proxy = null;
                        }
                        Program.DoNotUnEscape(httpsource.Address);
                        // A desktop browser user agent is sent with the page request.
                        httpsource.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0";
                        try
                        {
                            // GetResponse throws on an error status, which sends control to the
                            // retry below instead of the outer catch.
                            webResponsesource = (HttpWebResponse)httpsource.GetResponse();
                            strSource = new StreamReader(webResponsesource.GetResponseStream(), Encoding.Default).ReadToEnd();
                        }
                        catch (Exception)
                        {
                            // On failure the last path segment of the query-less URL is taken as
                            // the video code, and the page is fetched again at the main vimeo.com
                            // address for that code. For example, a URL ending in "/video/123"
                            // gives the code "123".
                            string tempvimeurl = v1.Groups[1].Value;
                            string[] arrurlsplit = tempvimeurl.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            string tempCode = arrurlsplit[arrurlsplit.Length - 1];
                            tempvimeurl = "https://vimeo.com/" + tempCode;
                            strSource = GetStringFromUrl(tempvimeurl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");
                        }

                        // First search: the lazy pattern takes the shortest text that starts with
                        // {" and ends at the first "}};". Because '.' does not match a newline
                        // here, a candidate must lie on one line. The first candidate whose
                        // decoded top level has a "video" key is kept, and the others are
                        // discarded.
                        pattern1 = "{\".*?}};";
                        MatchCollection v2 = Regex.Matches(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        if (v2 != null && v2.Count > 0)
                        {
                            foreach (Match m in v2)
                            {
                                if (m != null && !string.IsNullOrEmpty(m.Value))
                                {
                                    object oDecoded = cJson.JsonDecode(m.Value);
                                    if (oDecoded != null)
                                    {
                                        decoded = (Hashtable)oDecoded;
                                        if (decoded.ContainsKey("video"))
                                            break;
                                        else
                                            decoded = null;
                                    }
                                }
                            }
                        }

                        if (decoded == null)
                        {
                            // Second search, for an assignment such as config = {...}; with
                            // optional spaces around '='. Group 1 is the body without its outer
                            // braces, so the braces are put back before decoding. Example: config
                            // = {"video":{}}; gives group 1 "video":{} and then {"video":{}}.
                            pattern1 = "config[ ]{0,}=[ ]{0,}{(.*?)};";
                            v2 = Regex.Matches(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                            if (v2 != null && v2.Count > 0)
                            {
                                foreach (Match m in v2)
                                {
                                    if (m != null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count > 1)
                                    {
                                        string sConfig = m.Groups[1].Value;
                                        if (!string.IsNullOrEmpty(sConfig))
                                            sConfig = "{" + sConfig + "}";
                                        object oDecoded = cJson.JsonDecode(sConfig);
                                        if (oDecoded != null)
                                        {
                                            decoded = (Hashtable)oDecoded;
                                            if (decoded.ContainsKey("video"))
                                                break;
                                            else
                                                decoded = null;
                                        }
                                    }
                                }
                            }
                        }

                        // When neither embedded object has a "video" key, a separate config
                        // document is located and fetched, and it replaces strSource.
                        if (decoded == null)
                        {
                            // Get the video id from URL.
                            string[] arrUrls = v1.Groups[1].Value.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                            // This code is used only when no config URL can be found, in the
                            // last-resort address below.
                            vimeoCode = arrUrls[arrUrls.Length - 1];
                            // The config address is looked for in this order: an HTML
                            // data-config-url attribute, a JSON "config_url" property, a
                            // review-page data lookup, and finally a player address built from the
                            // code.
                            pattern1 = "data-config-url=\"(.*?)\"";
                            Match v3 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                            string URL = string.Empty;
                            if(v3 == null  || string.IsNullOrEmpty(v3.Value))
                            {
                                pattern1 = "\"config_url\":\"(.*?)\"";
                                v3 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                            }
                            if (v3 != null && !string.IsNullOrEmpty(v3.Value) && v3.Groups.Count > 1)
                            {
                                URL = v3.Groups[1].Value;
                                // HtmlDecode turns entities such as &amp; back into '&', and
                                // removing backslashes turns JSON-escaped "\/" into "/".
                                URL = HttpUtility.HtmlDecode(URL)
                                    .Replace("\\", string.Empty);
                            }
                            if (string.IsNullOrEmpty(URL))
                            {
                                string realurl = m_Videourl.ToLower();
                                if(realurl.Contains("review"))
                                {
                                    // The six characters at "review" are taken from the
                                    // original-case URL so the replacement matches the text as
                                    // written. "/data" is inserted after them, so
                                    // ".../review/123/abc" becomes ".../review/data/123/abc". The
                                    // JSON returned there supplies clipData.configUrl.
                                    string reviewtxt = m_Videourl.Substring(realurl.IndexOf("review"), 6);
                                    string lastpart = m_Videourl.Replace(reviewtxt, reviewtxt + "/data");
                                    strSource = GetStringFromUrl(lastpart, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");
                                    if (!string.IsNullOrEmpty(strSource))
                                    {
                                        object oDecodedlast = cJson.JsonDecode(strSource);
                                        if (oDecodedlast != null)
                                        {
                                            Hashtable decodedlast = (Hashtable)oDecodedlast;
                                            if(decodedlast.ContainsKey("clipData") && decodedlast["clipData"] != null)
                                            {
                                                Hashtable htclipdata = (Hashtable)decodedlast["clipData"];
                                                if(htclipdata.ContainsKey("configUrl") && htclipdata["configUrl"] != null)
                                                {
                                                    URL = (string)htclipdata["configUrl"];
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            if(string.IsNullOrEmpty(URL))
                                URL = "http://player.vimeo.com/config/" + vimeoCode;

                            HttpWebRequest http = null;
                            HttpWebResponse webResponse = null;
                            // This request uses a short user agent and the same proxy rule. Its
                            // body overwrites strSource and is decoded in the next try block. An
                            // error status here lands in the catch below.
                            http = (HttpWebRequest)WebRequest.Create(URL);
                            http.UserAgent = "Mozilla/5.0";
                            if (this.m_UseProxy == true)
                            {
                                WebProxy prox = new WebProxy(m_Address, m_Port);
                                http.Proxy = prox;
                            }
                            else
                            {
                                http.Proxy = null;
                            }
                            Program.DoNotUnEscape(http.Address);
                            webResponse = (HttpWebResponse)http.GetResponse();
                            strSource = new StreamReader(webResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while fetching or locating the config is logged, persisted
                        // through SaveDetail and reported. The method then returns, so the parsing
                        // block never runs.
                        oErrorLog.Write("StartDownloadVimeo|DownloadString", ex.Message);
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        DownloadErrorHandler(this, ex);
                        SaveDetail();
                        return;
                    }

                    try
                    {
                        // If the download is already in the error state, the method leaves without
                        // reporting it a second time.
                        if (m_DownloadState == enumDownloadState.ErrorOccured)
                            return;

                        string vidTitle = string.Empty, oTitle = string.Empty;
                        bool bHDVideo = false;
                        // decoded is still null only when the config was fetched separately, so
                        // that fetched text is decoded here.
                        if(decoded == null)
                            decoded = (Hashtable)cJson.JsonDecode(strSource);
                        if (decoded.ContainsKey("video"))
                        {
                            Hashtable htVideo = (Hashtable)decoded["video"];
                            if (htVideo != null)
                            {
                                if (htVideo.ContainsKey("title"))
                                {
                                    vidTitle = Convert.ToString(htVideo["title"]);
                                    // Every page was read with Encoding.Default, so the title is
                                    // turned back into those bytes and reread as UTF-8. On a
                                    // system whose default code page is Windows-1252, a UTF-8 "é"
                                    // read as "Ã©" comes back as "é".
                                    Byte[] byteInforDisplay = Encoding.Default.GetBytes(vidTitle);
                                    vidTitle = Encoding.UTF8.GetString(byteInforDisplay);
                                    // m_VideoTitle and oTitle keep the readable title, while
                                    // vidTitle becomes the file-name stem. Characters that are
                                    // invalid in file names are removed, so "a:b" becomes "ab".
                                    m_VideoTitle = oTitle = vidTitle;
                                    string invalidChars = new String(Path.GetInvalidFileNameChars());
                                    vidTitle = Regex.Replace(vidTitle, "[" + Regex.Escape(invalidChars) + "]", "");
                                }

                                // The "hd" flag marks the video as HD only when it parses to
                                // exactly 1. Otherwise the h264 "hd" entry below is ignored.
                                if (htVideo.ContainsKey("hd"))
                                {
                                    double hdValue = 0;
                                    string sHDValue = Convert.ToString(htVideo["hd"]);
                                    if (string.IsNullOrEmpty(sHDValue))
                                        sHDValue = "0";
                                    try
                                    {
                                        hdValue = Convert.ToDouble(sHDValue);
                                    }
                                    catch (Exception)
                                    {
                                        if (sHDValue.Contains(".") && Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator != ".")
                                        {
                                            if (sHDValue.Contains(","))
                                                sHDValue = sHDValue.Replace(sHDValue, "");
                                            sHDValue = sHDValue.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                                        }
                                        if (!string.IsNullOrEmpty(sHDValue))
                                            hdValue = Convert.ToDouble(sHDValue);
                                    }
                                    if (hdValue == 1)
                                        bHDVideo = true;
                                }
                            }
                        }
                        // Two layouts are read: files.h264, which has hd, sd and mobile entries,
                        // and, only when h264 is absent, files.progressive, which is a list of
                        // entries.
                        if (decoded.ContainsKey("request") && decoded["request"] != null)
                        {
                            Hashtable htRequest = (Hashtable)decoded["request"];
                            if (htRequest.ContainsKey("files") && htRequest["files"] != null)
                            {
                                Hashtable htFiles = (Hashtable)htRequest["files"];
                                if (htFiles.ContainsKey("h264") && htFiles["h264"] != null)
                                {
                                    Hashtable htH264 = (Hashtable)htFiles["h264"];
                                    if (bHDVideo && htH264.ContainsKey("hd") && htH264["hd"] != null)
                                    {
                                        Hashtable htHD = (Hashtable)htH264["hd"];
                                        if (htHD.ContainsKey("url") && htHD["url"] != null)
                                        {
                                            HDDownloadlink = (string)htHD["url"];
                                        }
                                        // The HD link is added twice, as hd720 and as hd1080, so a
                                        // request for either name finds the same file.
                                        oTable.Rows.Add(HDDownloadlink, "mp4", "hd720",720);
                                        oTable.Rows.Add(HDDownloadlink, "mp4", "hd1080",1080);
                                    }
                                    if (htH264.ContainsKey("sd") && htH264["sd"] != null)
                                    {
                                        Hashtable htSD = (Hashtable)htH264["sd"];
                                        if (htSD.ContainsKey("url") && htSD["url"] != null)
                                        {
                                            SDDownloadlink = (string)htSD["url"];
                                        }
                                        // The h264 "sd" entry is listed as "large" at 480, and
                                        // "mobile" below is listed as "small" at 270.
                                        oTable.Rows.Add(SDDownloadlink, "mp4", "large",480);
                                    }
                                    if (htH264.ContainsKey("mobile") && htH264["mobile"] != null)
                                    {
                                        Hashtable htMobile = (Hashtable)htH264["mobile"];
                                        if (htMobile.ContainsKey("url") && htMobile["url"] != null)
                                        {
                                            MobileDownloadLing = (string)htMobile["url"];
                                        }
                                        oTable.Rows.Add(MobileDownloadLing, "mp4", "small",270);
                                    }
                                }
                                else if (htFiles.ContainsKey("progressive") && htFiles["progressive"] != null)
                                {
                                    ArrayList alProgressive = (ArrayList)htFiles["progressive"];
                                    // Entries without a positive height or a url are skipped. A
                                    // quality label other than 1080p, 720p, 540p or 360p still
                                    // adds a row, but with an empty quality name. For example,
                                    // {"quality":"720p","height":720,"url":u} becomes (u, "mp4",
                                    // "hd720", 720).
                                    foreach (Hashtable ht in alProgressive)
                                    {
                                        int iHeight = 0;
                                        string vURL = string.Empty;
                                        string vType = string.Empty;
                                        if (ht.ContainsKey("height") && ht["height"] != null)
                                        {
                                            iHeight = Convert.ToInt32(ht["height"]);
                                        }
                                        if (ht.ContainsKey("url") && ht["url"] != null)
                                        {
                                            vURL = Convert.ToString(ht["url"]);
                                        }
                                        if (ht.ContainsKey("quality") && ht["quality"] != null)
                                        {
                                            vType = Convert.ToString(ht["quality"]);
                                        }

                                        if (iHeight > 0 && !string.IsNullOrEmpty(vURL))
                                        {
                                            string format = string.Empty;
                                            if(vType == "1080p")
                                            {
                                                format = "hd1080";
                                            }
                                            else if(vType == "720p")
                                            {
                                                format = "hd720";
                                            }
                                            else if(vType == "540p")
                                            {
                                                format = "large";
                                            }
                                            else if(vType == "360p")
                                            {
                                                format = "small";
                                            }
                                            oTable.Rows.Add(vURL, "mp4", format, iHeight);
                                        }
                                    }
                                }
                            }
                        }
                        // The decoded config is cleared once the rows are built; nothing after
                        // this point reads it.
                        if (decoded != null)
                            decoded.Clear();
                        decoded = null;
                        if (oTable.Rows.Count > 0)
                        {
                            // The quality name is derived only when it has not been set yet, by
                            // removing spaces from m_Quality: "HD 720" becomes "HD720", which
                            // lowercases to "hd720" below.
                            if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                            {
                                m_QualityWithoutSpace = m_Quality;
                                m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                            }
                            string sFileURI = string.Empty;
                            string FileExtension = string.Empty;
                            #region resolutions-old code
                            if (oTable.Rows.Count > 0)
                            {
                                if (oTable.Rows.Count == 1)
                                {
                                    // With a single row, that row is used whatever quality was
                                    // requested, and the quality name is replaced by the row's
                                    // name so that the file name shows what is actually
                                    // downloaded.
                                    sFileURI = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                                    m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                                    FileExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                                }
                                else
                                {
                                    // Requested names are compared in lowercase and mapped to row
                                    // names: 8k, 4k, highres and hd1080 go to hd1080, and large
                                    // and medium go to large. An unmatched name is passed through
                                    // unchanged. m_QualityWithoutSpace itself is not changed, so a
                                    // request for "4K" downloads the hd1080 row but the file ends
                                    // in "_4K.mp4".
                                    string sQuality = m_QualityWithoutSpace.ToLower();
                                    if (sQuality == "8k" || sQuality == "4k" || sQuality == "highres" || sQuality == "hd1080")
                                    {
                                        // GetDownloadUrl fills FileExtension through the ref
                                        // argument and returns the matched link.
                                        sFileURI = GetDownloadUrl(oTable, "hd1080", ref FileExtension);
                                    }
                                    else if (sQuality == "hd720")
                                    {
                                        sFileURI = GetDownloadUrl(oTable, "hd720", ref FileExtension);
                                    }
                                    else if (sQuality == "large" || sQuality == "medium")
                                    {
                                        sFileURI = GetDownloadUrl(oTable, "large", ref FileExtension);
                                    }
                                    else if (sQuality == "small")
                                    {
                                        sFileURI = GetDownloadUrl(oTable, "small", ref FileExtension);
                                    }
                                    else
                                    {
                                        sFileURI = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref FileExtension);
                                    }
                                }
                            }
                            #endregion

                            // When no row matched and QualityNotAvailable has a subscriber, the
                            // handler gets the table and may rewrite the quality name by ref.
                            // Spaces are removed and the lookup is repeated. Without a subscriber,
                            // sFileURI stays empty and the code goes on.
                            if (string.IsNullOrEmpty(sFileURI) && QualityNotAvailable != null)
                            {
                                if (oTable != null && oTable.Rows.Count > 0)
                                {
                                    QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                    m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                                    sFileURI = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref FileExtension);
                                }
                                else
                                {
                                    m_DownloadState = enumDownloadState.ErrorOccured;
                                    Exception tempException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                    DownloadErrorHandler(this, tempException);
                                    return;
                                }
                            }
                            // The output path is the location plus title, "_", quality and
                            // extension. For example, "My Clip", "hd720" and ".mp4" give "My
                            // Clip_hd720.mp4". GetUniqueFileName then adjusts it against existing
                            // files.
                            vidTitle = Path.Combine(m_Location, vidTitle + "_" + m_QualityWithoutSpace + FileExtension);
                            vidTitle = GetUniqueFileName(vidTitle);
                            m_DownloadUrl = sFileURI;
                            // When resuming with a saved file name, that name is kept and the path
                            // computed above is not used. Otherwise the new path is stored in both
                            // fields.
                            if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume == true)
                            {
                                m_FileName = m_DownloadFileName;
                            }
                            else
                            {
                                m_FileName = m_DownloadFileName = vidTitle;
                            }

                            m_VideoTitle = oTitle;
                            // The state is set to Downloading and persisted before listeners hear
                            // about the start, and only then does Start run.
                            m_DownloadState = enumDownloadState.Downloading;
                            SaveDetail();
                            DownloadStartedHandler(this, oTitle,m_ImagePath);
                            Start();
                        }
                        else
                        {
                            // An empty table means no playable file was found in either layout.
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in this block are logged and reported through the error
                        // handler.
                        oErrorLog.Write("StartDownloadVimeo", ex.Message);
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        DownloadErrorHandler(this, ex);
                        SaveDetail();
                    }
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                    return;
                }
            }
            else
            {
                // URLs that contain no "http" end here.
                m_DownloadState = enumDownloadState.ErrorOccured;
                Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                DownloadErrorHandler(this, ex);
                return;
            }

        }

        private void StartDownloadDailyMotion_old()
        {
            // Matches a call of the form ("sequence", "…"). Group 1 is the quoted, URL-escaped
            // JSON text.
            string pattren = "\\(\"sequence\",[ :]{1,}\"(.*?)\"\\)";
            string URL3 = string.Empty;
            string SDURL = string.Empty;
            string HQURL = string.Empty;
            string URL1080 = string.Empty;
            string URL720 = string.Empty;
            string vidTitle;
            try
            {
                HttpWebRequest httpsource = null;
                HttpWebResponse webResponsesource = null;
                // The page is fetched with the same proxy rule but no user agent. A failure is
                // logged, persisted and reported, and the method returns.
                httpsource = (HttpWebRequest)WebRequest.Create(m_Videourl);
                if (this.m_UseProxy == true)
                {
                    WebProxy prox = new WebProxy(m_Address, m_Port);
                    httpsource.Proxy = prox;
                }
                else
                {
                    httpsource.Proxy = null;
                }
                Program.DoNotUnEscape(httpsource.Address);
                webResponsesource = (HttpWebResponse)httpsource.GetResponse();
                strSource = new StreamReader(webResponsesource.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadVimeo|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }
            try
            {
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;
                string m_vidTitle = string.Empty;
                // The title comes from the og:title meta tag, is HTML-decoded and kept readable in
                // m_VideoTitle, and is then stripped of characters that are invalid in file names
                // for use as the file-name stem.
                Match v1 = Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}[/]{0,1}>", RegexOptions.IgnoreCase);
                vidTitle = string.Empty;
                if (v1 != null)
                {
                    vidTitle = HttpUtility.HtmlDecode(v1.Groups[1].ToString());
                    m_VideoTitle = m_vidTitle = vidTitle;
                    string invalidChars = new String(Path.GetInvalidFileNameChars());
                    vidTitle = Regex.Replace(vidTitle, "[" + Regex.Escape(invalidChars) + "]", "");
                }
                v1 = Regex.Match(strSource, pattren, RegexOptions.IgnoreCase);
                if (v1 == null || string.IsNullOrEmpty(v1.Value))
                {
                    // If the call form is absent, the JSON property form "sequence": "…" is tried.
                    pattren = "\"sequence\"[ :]{1,}\"(.*?)\"";
                    v1 = Regex.Match(strSource, pattren, RegexOptions.IgnoreCase);
                }
                if (v1 != null && !string.IsNullOrEmpty(v1.Value))
                {
                    // Percent-escapes are undone before decoding. The result is either an object
                    // holding a "sequence" list or the list itself.
                    object oDecoded = cJson.JsonDecode(Uri.UnescapeDataString(v1.Groups[1].Value));
                    ArrayList arrSequence = null;
                    if (oDecoded.GetType() == typeof(Hashtable))
                        arrSequence = (ArrayList)((Hashtable)oDecoded)["sequence"];
                    else
                        arrSequence = (ArrayList)oDecoded;
                    // The walk goes from the first sequence's layerList[0] to its sequenceList,
                    // then to the entry named "main" and its layerList, then to the entry named
                    // "video" and its param table. From there it reads ldURL, sdURL, hqURL,
                    // hd720URL and hd1080URL.
                    foreach (DictionaryEntry d in (Hashtable)arrSequence[0])
                    {
                        if (Convert.ToString(d.Key) == "layerList")
                        {
                            Hashtable h1 = (Hashtable)((ArrayList)d.Value)[0];
                            if (h1.Contains("sequenceList"))
                            {
                                foreach (Hashtable h2 in (ArrayList)h1["sequenceList"])
                                {
                                    if (h2.ContainsKey("name") && Convert.ToString(h2["name"]) == "main" && h2.ContainsKey("layerList"))
                                    {
                                        foreach (Hashtable h3 in (ArrayList)h2["layerList"])
                                        {
                                            if (h3.ContainsKey("name") && Convert.ToString(h3["name"]) == "video" && h3.ContainsKey("param"))
                                            {
                                                Hashtable params1 = (Hashtable)h3["param"];
                                                if (params1.ContainsKey("ldURL"))
                                                {
                                                    URL3 = Convert.ToString(params1["ldURL"]);
                                                }
                                                if (params1.ContainsKey("sdURL"))
                                                {
                                                    SDURL = Convert.ToString(params1["sdURL"]);
                                                }
                                                if (params1.ContainsKey("hqURL"))
                                                {
                                                    HQURL = Convert.ToString(params1["hqURL"]);
                                                }
                                                if (params1.ContainsKey("hd1080URL"))
                                                {
                                                    URL1080 = Convert.ToString(params1["hd1080URL"]);
                                                }
                                                if (params1.ContainsKey("hd720URL"))
                                                {
                                                    URL720 = Convert.ToString(params1["hd720URL"]);
                                                }
                                                // Rows are added from highest to lowest: hd1080 at
                                                // 1080, hd720 at 720, hq as large at 480, sd as
                                                // medium at 360, and ld as small at 240. Empty links
                                                // are skipped.
                                                if (!string.IsNullOrEmpty(URL1080))
                                                    oTable.Rows.Add(URL1080, "mp4", "hd1080",1080);
                                                if (!string.IsNullOrEmpty(URL720))
                                                    oTable.Rows.Add(URL720, "mp4", "hd720",720);
                                                if (!string.IsNullOrEmpty(HQURL))
                                                    oTable.Rows.Add(HQURL, "mp4", "large",480);
                                                if (!string.IsNullOrEmpty(SDURL))
                                                    oTable.Rows.Add(SDURL, "mp4", "medium",360);
                                                if (!string.IsNullOrEmpty(URL3))
                                                    oTable.Rows.Add(URL3, "mp4", "small",240);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string sFileURI = string.Empty;
                    string FileExtension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        string sQuality = m_QualityWithoutSpace.ToLower();
                        // Unlike the Vimeo path, the requested name goes straight to
                        // GetDownloadUrl with no alias mapping, so it must equal a row name such
                        // as "hd720".
                        sFileURI = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref FileExtension);
                    }

                    // This uses the same quality fallback as the Vimeo path: the subscriber may
                    // rewrite the quality name by ref, and the lookup is repeated.
                    if (string.IsNullOrEmpty(sFileURI) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            sFileURI = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref FileExtension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception tempException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, tempException);
                            return;
                        }
                    }
                    // This uses the same path naming and resume rule as the Vimeo path. The start
                    // sequence then runs in the same order: state, SaveDetail, notification,
                    // Start.
                    vidTitle = Path.Combine(m_Location, vidTitle + "_" + m_QualityWithoutSpace + FileExtension);
                    vidTitle = GetUniqueFileName(vidTitle);
                    m_DownloadUrl = sFileURI;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume == true)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = vidTitle;
                    }

                    m_VideoTitle = m_vidTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, m_vidTitle, m_ImagePath);
                    Start();
                }
            }
            catch (Exception ex)
            {
                // Failures while parsing or starting are only logged here. The state is not
                // changed and DownloadErrorHandler is not called.
                oErrorLog.Write("StartDownloadDailyMotion", ex.Message);
            }
        }

        private void StartDownloadDailyMotion()
        {
            // The stored page URL is forwarded to the overload that takes a URL.
            StartDownloadDailyMotion(m_Videourl);
        }
    }
}
