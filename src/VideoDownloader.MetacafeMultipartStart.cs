using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using System.Timers;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Resolves a page URL to one or more stream URLs, then starts either a single-file
        /// download or the multipart download. Every failure path sets ErrorOccured and raises
        /// DownloadErrorHandler.
        /// </summary>
        private void StartDownloadMetacafe()
        {
            // Captures the JSON object assigned to flashVarsCache. The lazy ".*?" with Singleline
            // stops at the first "};", so an object that contains "};" inside a string would be
            // cut short.
            string strPattern = "flashVarsCache[ ]{0,}=[ ]{0,}(\\{.*?\\});";
            string strVideoTitle = string.Empty;
            try
            {
                HttpWebRequest oHttpWebRequest = null;
                HttpWebResponse oHttpWebResponse = null;

                oHttpWebRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                oHttpWebRequest.UserAgent = @"Mozilla/5.0";

                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    oHttpWebRequest.Proxy = myProxy;
                }
                else
                {
                    oHttpWebRequest.Proxy = null;
                }
                // Called before GetResponse, so it acts on the request's Address before the
                // request is sent.
                Program.DoNotUnEscape(oHttpWebRequest.Address);
                oHttpWebResponse = (HttpWebResponse)oHttpWebRequest.GetResponse();
                // The page is read with Encoding.Default. The title below is converted back to
                // bytes and decoded again as UTF-8 for this reason.
                strSource = new StreamReader(oHttpWebResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMetacafe|DownloadString", oException.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, oException);
                SaveDetail();
                return;
            }

            try
            {
                // Guards against a state set to ErrorOccured by an earlier run on this instance.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }

                string strBulk = string.Empty;
                Match oMatch = Regex.Match(strSource, strPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                // Pages without flashVarsCache are treated as the playlist-based layout. The
                // flashVars match is passed on even when it is empty, and StartDownloadMetacafe2
                // reports the error in that case.
                if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                {
                    strPattern = "flashVars[ ]{0,}=[ ]{0,}(\\{.*?\\});";
                    oMatch = Regex.Match(strSource, strPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    StartDownloadMetacafe2(oMatch, strSource);
                    return;
                }

                if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                {
                    string sTemp = oMatch.Groups[1].Value;
                    string sData = string.Empty;
                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        sData = sTemp;
                    }

                    if (!string.IsNullOrEmpty(sData))
                    {
                        Hashtable oHashtable = (Hashtable)cJson.JsonDecode(sData);
                        if (oHashtable != null)
                        {
                            if (oHashtable.ContainsKey("affID") && oHashtable["affID"] != null)
                            {
                                string sTestTemp = Convert.ToString(oHashtable["affID"]);
                                if (!string.IsNullOrEmpty(sTestTemp))
                                {
                                    // An "affID" of "yt" means the item is hosted elsewhere. The
                                    // download is handed to StartDownloadYoutube with the itemID,
                                    // and nothing below runs.
                                    if (sTestTemp == "yt")
                                    {
                                        if (oHashtable.ContainsKey("itemID") && oHashtable["itemID"] != null)
                                        {
                                            string sVideoId = Convert.ToString(oHashtable["itemID"]);
                                            if (!string.IsNullOrEmpty(sVideoId))
                                            {
                                                string sYoutubeUrl = "https://www.youtube.com/watch?v=" + sVideoId;
                                                StartDownloadYoutube(sYoutubeUrl);
                                                return;
                                            }
                                        }
                                    }
                                }
                            }

                            // When "mediaData" is present, it is a URL-encoded JSON string and
                            // replaces sData. When it is absent, sData stays as the outer JSON and
                            // is parsed a second time below.
                            if (oHashtable.ContainsKey("mediaData") && oHashtable["mediaData"] != null)
                            {
                                sData = Convert.ToString(oHashtable["mediaData"]);
                                sData = System.Web.HttpUtility.UrlDecode(sData);
                            }
                        }

                        // The cast assumes the decoded value is a JSON object. Anything else
                        // throws and ends up in the outer catch.
                        Hashtable oMediaTable = (Hashtable)cJson.JsonDecode(sData);
                        if (oMediaTable != null)
                        {
                            oMatch = Regex.Match(strSource, "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}(>|/>)", RegexOptions.IgnoreCase);
                            if (oMatch != null)
                            {
                                strVideoTitle = oMatch.Groups[1].ToString();
                                // The bytes are re-read as UTF-8 to undo the Encoding.Default read
                                // of the page. For example, "Ã©" read that way becomes "é" again.
                                Byte[] stringBytes = Encoding.Default.GetBytes(strVideoTitle);
                                strVideoTitle = Encoding.UTF8.GetString(stringBytes);
                                strVideoTitle = System.Web.HttpUtility.HtmlDecode(strVideoTitle);

                                strBulk = strVideoTitle;
                                // m_VideoTitle keeps the readable title. strBulk is turned into a
                                // file name by removing every character that
                                // Path.GetInvalidFileNameChars lists.
                                m_VideoTitle = strBulk;
                                string unsafetitle = new string(Path.GetInvalidFileNameChars());                                
                                strBulk = System.Text.RegularExpressions.Regex.Replace(strBulk, "[" + System.Text.RegularExpressions.Regex.Escape(unsafetitle) + "]", "");
                            }

                            oMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                            if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 2)
                            {
                                m_ImagePath = oMatch.Groups[2].ToString();
                            }

                            string strValue = string.Empty;
                            string strHDValue = string.Empty;
                            // The MP4 entry and the highDefinitionMP4 entry are parsed the same
                            // way. Each one adds at most one row, tagged "large"/480 or
                            // "hd720"/720.
                            if (oMediaTable.ContainsKey("MP4"))
                            {
                                Hashtable oTempTable = (Hashtable)oMediaTable["MP4"];
                                string strTempURL = string.Empty;
                                string strTempKey = string.Empty;
                                string strTempKeyName = string.Empty;

                                if (oTempTable.ContainsKey("mediaURL"))
                                {
                                    strTempURL = Convert.ToString(oTempTable["mediaURL"]);
                                }

                                // A plain "key" field leaves strTempKeyName empty, so the URL gets
                                // "?=key". The "access" list gives both the parameter name and its
                                // value.
                                if (oTempTable.ContainsKey("key"))
                                {
                                    strTempKey = Convert.ToString(oTempTable["key"]);
                                }
                                else if (oTempTable.ContainsKey("access"))
                                {
                                    ArrayList aryTempAccess = (ArrayList)oTempTable["access"];
                                    if (aryTempAccess.Count > 0)
                                    {
                                        // If several entries in the access list have both "key"
                                        // and "value", the last one wins.
                                        foreach (object oObj in aryTempAccess)
                                        {
                                            if (oObj != null)
                                            {
                                                Hashtable oAccessTable = (Hashtable)oObj;
                                                if (oAccessTable.ContainsKey("key") && oAccessTable.ContainsKey("value"))
                                                {
                                                    strTempKey = Convert.ToString(oAccessTable["value"]);
                                                    strTempKeyName = Convert.ToString(oAccessTable["key"]);
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(strTempURL) && !string.IsNullOrEmpty(strTempKey))
                                {
                                    strValue = string.Format("{0}?{2}={1}", strTempURL, strTempKey, strTempKeyName);

                                    // The row columns are URL, extension, quality label and
                                    // height. GetDownloadUrl and QualityNotAvailableHandler read
                                    // oTable in this layout.
                                    object[] row = { strValue, "mp4", "large", 480 };
                                    oTable.Rows.Add(row);
                                }
                            }

                            if (oMediaTable.ContainsKey("highDefinitionMP4"))
                            {
                                Hashtable oTempTable = (Hashtable)oMediaTable["highDefinitionMP4"];
                                string strTempURL = string.Empty;
                                string strTempKey = string.Empty;
                                string strTempKeyName = string.Empty;

                                if (oTempTable.ContainsKey("mediaURL"))
                                {
                                    strTempURL = Convert.ToString(oTempTable["mediaURL"]);
                                }

                                if (oTempTable.ContainsKey("key"))
                                {
                                    strTempKey = Convert.ToString(oTempTable["key"]);
                                }
                                else if (oTempTable.ContainsKey("access"))
                                {
                                    ArrayList aryTempAccess = (ArrayList)oTempTable["access"];
                                    if (aryTempAccess.Count > 0)
                                    {
                                        foreach (object oObj in aryTempAccess)
                                        {
                                            if (oObj != null)
                                            {
                                                Hashtable oAccessTable = (Hashtable)oObj;
                                                if (oAccessTable.ContainsKey("key") && oAccessTable.ContainsKey("value"))
                                                {
                                                    strTempKey = Convert.ToString(oAccessTable["value"]);
                                                    strTempKeyName = Convert.ToString(oAccessTable["key"]);
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(strTempURL) && !string.IsNullOrEmpty(strTempKey))
                                {
                                    strHDValue = string.Format("{0}?{2}={1}", strTempURL, strTempKey, strTempKeyName);

                                    object[] row = { strHDValue, "mp4", "hd720", 720 };
                                    oTable.Rows.Add(row);
                                }
                            }

                            oMediaTable.Clear();
                            oMediaTable = null;
                        }
                    }
                }

                if (oTable.Rows.Count > 0)
                {
                    // m_QualityWithoutSpace is derived only once. A value set earlier, for example
                    // by a resume or by a previous quality prompt, is kept. "hd 720" becomes
                    // "hd720".
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string strURL = string.Empty;
                    string strExtension = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // With only one stream there is no choice to make. The quality label is
                        // overwritten with that row's label, so the file name always reflects what
                        // is actually downloaded.
                        if (oTable.Rows.Count == 1)
                        {
                            strURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string sQuality = m_QualityWithoutSpace.ToLower();
                            // This site offers at most 720 and 480 rows. Higher requests map to
                            // "hd720", and "medium" and "small" map to "large".
                            if (sQuality == "8k" || sQuality == "4k" || sQuality == "highres" || sQuality == "hd1080" || sQuality == "hd720")
                            {
                                strURL = GetDownloadUrl(oTable, "hd720", ref strExtension);
                            }
                            else if (sQuality == "large" || sQuality == "medium" || sQuality == "small")
                            {
                                strURL = GetDownloadUrl(oTable, "large", ref strExtension);
                            }
                            else
                            {
                                strURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtension);
                            }
                        }
                    }
                    // When the requested label has no row, the user is asked through
                    // QualityNotAvailableHandler. Spaces are stripped from the answer before the
                    // lookup is repeated. If no handler is subscribed, strURL stays empty.
                    if (string.IsNullOrEmpty(strURL) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception structException1 = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, structException1);
                            return;
                        }
                    }

                    // The file name has the form title_quality.ext, for example "My
                    // clip_hd720.mp4". GetUniqueFileName is then applied to it.
                    strBulk = Path.Combine(m_Location, strBulk + "_" + m_QualityWithoutSpace + strExtension);

                    strBulk = GetUniqueFileName(strBulk);

                    m_DownloadUrl = strURL;
                    // When resuming with a saved file name, that file is reused so the download
                    // continues into it. Otherwise the new unique name is stored for later
                    // resumes. The "&" operator evaluates both sides, and both are plain booleans.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strBulk;
                    }

                    m_VideoTitle = strVideoTitle;

                    m_DownloadState = enumDownloadState.Downloading;
                    // The state is saved before Start so that a resume can find the URL and the
                    // file name.
                    SaveDetail();
                    DownloadStartedHandler(this, strVideoTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception structException1 = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, structException1);
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMetacafe", oException.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, oException);
                SaveDetail();
            }
        }

        /// <summary>
        /// Handles the playlist layout. The flashVars JSON lists "sources", each pointing to a
        /// master playlist. One variant is picked by quality, and the segment URLs of the first
        /// source that lists any are collected into oUrlList, keyed 0..n-1 in playlist order.
        /// StartDownloadMultipartVideo then downloads the segments and joins them.
        /// </summary>
        private void StartDownloadMetacafe2(Match oMatch, string strSource)
        {   
            string strVideoTitle = string.Empty;
            string strBulk = string.Empty;
            Dictionary<int, string> oUrlList = new Dictionary<int, string>();

            int nLastCounter = 0;
            try
            {
                if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                {
                    string sTemp = oMatch.Groups[1].Value;
                    string data = string.Empty;

                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        data = sTemp;
                    }

                    if (!string.IsNullOrEmpty(data))
                    {
                        Hashtable oHashtable = (Hashtable)cJson.JsonDecode(data);
                        if (oHashtable != null && oHashtable.ContainsKey("sources") && oHashtable["sources"] != null)
                        {
                            foreach (Hashtable o in (ArrayList)oHashtable["sources"])
                            {
                                if (o.ContainsKey("src") && o["src"] != null)
                                {
                                    string sSource = Convert.ToString(o["src"]);

                                    string sSource2 = GetStringFromUrl(sSource, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");
                                    if (!string.IsNullOrEmpty(sSource2))
                                    {
                                        Dictionary<string, string> oResolutionUrl = new Dictionary<string, string>();

                                        // These are string sentinels for the running maximum and
                                        // minimum heights. Every real height replaces "0", and any
                                        // height below 5000 replaces "5000".
                                        string sBestResolution = "0";
                                        string sSmallestResolution = "5000";

                                        string[] sSource2Array = sSource2.Split(new string[] { "\n" }, StringSplitOptions.None);
                                        for (int counter = 0; counter < sSource2Array.Length; counter++)
                                        {
                                            string line = sSource2Array[counter];
                                            if (!string.IsNullOrEmpty(line))
                                            {
                                                line = line.ToLower();
                                                // Lines are lower-cased first, so the
                                                // "#EXT-X-STREAM-INF" tag matches "resolution". The
                                                // URI of the variant is the line right after the
                                                // tag.
                                                if (line.StartsWith("#") && line.Contains("resolution"))
                                                {
                                                    string sPattern = "resolution=(.*?)x(.*?)(\\W|$)";
                                                    Match oResolutionMatch = Regex.Match(line, sPattern, RegexOptions.IgnoreCase);
                                                    if (oResolutionMatch != null && !string.IsNullOrEmpty(oResolutionMatch.Value) && oResolutionMatch.Groups.Count > 2)
                                                    {
                                                        // The key is the height (group 2). For example,
                                                        // "resolution=1280x720," gives "720". Two variants
                                                        // with the same height make Add throw, and the catch
                                                        // reports an error.
                                                        string sResolution = oResolutionMatch.Groups[2].Value;
                                                        // The index is advanced past the URI line. A tag on
                                                        // the last line makes the indexer throw.
                                                        counter++;
                                                        string sUrl = sSource2Array[counter];
                                                        oResolutionUrl.Add(sResolution, sUrl);
                                                        int nResolution = Convert.ToInt32(sResolution);
                                                        if (nResolution > Convert.ToInt32(sBestResolution))
                                                        {
                                                            sBestResolution = sResolution;
                                                        }
                                                        if (nResolution < Convert.ToInt32(sSmallestResolution))
                                                        {
                                                            sSmallestResolution = sResolution;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        string sM3u8FileUrl = sSource.Substring(0, sSource.LastIndexOf("/"));
                                        string sCurrentResolution = string.Empty;
                                        if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                                        {
                                            m_QualityWithoutSpace = m_Quality;
                                            m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                                        }
                                        string sQuality = m_QualityWithoutSpace.ToLower();
                                        // The best variant is used when it is the only one, or
                                        // when the best-available label is requested.
                                        if (oResolutionUrl.Count == 1 || sQuality == sBestAvailable)
                                        {
                                            sCurrentResolution = sBestResolution;
                                        }
                                        else if (sQuality == "8k" || sQuality == "4k" || sQuality == "highres" || sQuality == "hd1080" || sQuality == "hd720")
                                        {
                                            sCurrentResolution = sBestResolution;
                                        }
                                        else if (sQuality == "large")
                                        {
                                            if (oResolutionUrl.Count == 2)
                                            {
                                                sCurrentResolution = sBestResolution;
                                            }
                                            else
                                            {
                                                // With three or more variants, "large" asks for
                                                // height 360 exactly. If no variant has that height,
                                                // the dictionary lookup throws and the catch reports
                                                // an error.
                                                sCurrentResolution = "360";
                                            }
                                        }
                                        else
                                        {
                                            // Any other label, such as "medium" or "small", takes
                                            // the smallest height.
                                            sCurrentResolution = sSmallestResolution;
                                        }

                                        string sFileName2 = oResolutionUrl[sCurrentResolution];
                                        string sSource3 = sM3u8FileUrl + "/" + sFileName2;
                                        
                                        string sSource4 = GetStringFromUrl(sSource3, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");
                                        
                                        string[] sSource4Array = sSource4.Split(new string[] { "\n" }, StringSplitOptions.None);

                                        // The same "counter++" look-ahead is used: each #EXTINF
                                        // tag is followed by its segment URI. The segments are
                                        // numbered consecutively from 0, and DoWorkMultipartVideo
                                        // walks them in that order.
                                        nLastCounter = 0;
                                        for (int counter = 0; counter < sSource4Array.Length; counter++)
                                        {
                                            string line = sSource4Array[counter];
                                            if (!string.IsNullOrEmpty(line))
                                            {
                                                line = line.ToLower();
                                                if (line.StartsWith("#extinf"))
                                                {
                                                    counter++;
                                                    string line2 = sSource4Array[counter];
                                                    string fullUrl = sM3u8FileUrl + "/" + line2;
                                                    oUrlList.Add(nLastCounter, fullUrl);
                                                    nLastCounter++;
                                                }
                                            }
                                        }
                                        // After the loop, nLastCounter holds the index of the last
                                        // segment, or -1 if there were none.
                                        nLastCounter--;
                                        // The sources are the same video, so the first one that
                                        // lists segments is the one downloaded.
                                        if (oUrlList.Count > 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Title sources are tried in a fixed order: meta name title, meta property title,
                // the <title> element, then og:title as name and as property. The first non-empty
                // match wins.
                if (oUrlList.Count > 0)
                {
                    string strPattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    Match oMatch1 = Regex.Match(strSource, strPattern, RegexOptions.IgnoreCase);

                    if (oMatch1 == null || string.IsNullOrEmpty(oMatch1.Value))
                    {
                        oMatch1 = Regex.Match(strSource, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }

                    if (oMatch1 == null || string.IsNullOrEmpty(oMatch1.Value))
                    {
                        oMatch1 = Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }

                    if (oMatch1 == null || string.IsNullOrEmpty(oMatch1.Value))
                    {
                        oMatch1 = Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }

                    if (oMatch1 == null || string.IsNullOrEmpty(oMatch1.Value))
                    {
                        oMatch1 = Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }

                    if (oMatch1 != null && !string.IsNullOrEmpty(oMatch1.Value) && oMatch1.Groups.Count > 1)
                    {
                        strVideoTitle = oMatch1.Groups[1].Value;
                        Byte[] stringBytes = Encoding.Default.GetBytes(strVideoTitle);
                        strVideoTitle = Encoding.UTF8.GetString(stringBytes);

                        // Vertical bars are removed and the title is trimmed, after URL decoding
                        // and HTML decoding.
                        strVideoTitle = DecodedUrl(strVideoTitle);
                        strVideoTitle = System.Web.HttpUtility.HtmlDecode(strVideoTitle);
                        strVideoTitle = strVideoTitle.Replace("|", string.Empty);
                        strVideoTitle = strVideoTitle.Trim();
                    }

                    if (string.IsNullOrEmpty(strVideoTitle))
                    {
                        // With no usable title, the page URL becomes the title. The
                        // invalid-character strip below then turns it into a valid file name.
                        strVideoTitle = m_Videourl;
                    }

                    if (!string.IsNullOrEmpty(strVideoTitle))
                    {
                        strBulk = System.Web.HttpUtility.HtmlDecode(strVideoTitle);
                        m_VideoTitle = strVideoTitle = strBulk;
                        string unsafetitle = new string(Path.GetInvalidFileNameChars());
                        strBulk = System.Text.RegularExpressions.Regex.Replace(strBulk, "[" + System.Text.RegularExpressions.Regex.Escape(unsafetitle) + "]", "");
                    }

                    oMatch1 = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    if (oMatch1 != null && !string.IsNullOrEmpty(oMatch1.Value) && oMatch1.Groups.Count > 2)
                    {
                        m_ImagePath = oMatch1.Groups[2].ToString();
                    }

                    strBulk = Path.Combine(m_Location, strBulk + ".mp4");
                    strBulk = GetUniqueFileName(strBulk);
                    // There is no single URL to resume from. Resume here depends on m_CurrentPart
                    // and the partial file instead.
                    m_DownloadUrl = "";
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strBulk;
                    }

                    m_VideoTitle = strVideoTitle;

                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strVideoTitle, m_ImagePath);
                    StartDownloadMultipartVideo(oUrlList);
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception structException1 = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, structException1);
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMetacafe2", oException.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                Exception structException1 = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                DownloadErrorHandler(this, structException1);
                return;
            }
        }

        private void StartDownloadMultipartVideo(Dictionary<int, string> oUrlList)
        {
            try
            {
                // Pause and cancel both become a stop. The state becomes Paused or Stopped, the
                // listeners are told, and no worker thread starts. The same steps appear in the
                // three live variants below.
                if (m_Cancel | m_Pause)
                {
                    m_Stop = true;
                }
                if (m_Stop)
                {
                    if (m_Pause)
                    {
                        m_DownloadState = enumDownloadState.Paused;
                    }
                    else
                    {
                        m_DownloadState = enumDownloadState.Stopped;
                    }
                    CancelledHandler(this, new EventArgs());
                    SaveDetail();
                }
                if (m_Pause || m_Cancel || m_Stop)
                {
                    return;
                }

                System.Threading.ParameterizedThreadStart oParameterizedThreadStart = new
                    System.Threading.ParameterizedThreadStart(DoWorkMultipartVideo);
                System.Threading.Thread oThread = new System.Threading.Thread(oParameterizedThreadStart);
                // A background thread does not keep the process alive when the window closes.
                oThread.IsBackground = true;
                oThread.Start(oUrlList);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMultipartVideo", oException.Message);
            }
        }

        private void StartDownloadMultipartVideoLive(string sPlaylistUrl, Dictionary<int, string> oUrlList, int nLastCounter)
        {
            try
            {
                if (m_Cancel | m_Pause)
                {
                    m_Stop = true;
                }
                if (m_Stop)
                {
                    if (m_Pause)
                    {
                        m_DownloadState = enumDownloadState.Paused;
                    }
                    else
                    {
                        m_DownloadState = enumDownloadState.Stopped;
                    }
                    CancelledHandler(this, new EventArgs());
                    SaveDetail();
                }
                if (m_Pause || m_Cancel || m_Stop)
                {
                    return;
                }

                // The list is positional (URL, parts, last index) and is the only argument that
                // DoWorkMultipartVideoLive receives. Its order must match what that method reads.
                List<object> lstParams = new List<object>();                
                lstParams.Add(sPlaylistUrl);
                lstParams.Add(oUrlList);
                lstParams.Add(nLastCounter);

                System.Threading.ParameterizedThreadStart oParameterizedThreadStart = new
                    System.Threading.ParameterizedThreadStart(DoWorkMultipartVideoLive);
                System.Threading.Thread oThread = new System.Threading.Thread(oParameterizedThreadStart);
                oThread.IsBackground = true;
                oThread.Start(lstParams);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMultipartVideoLive", oException.Message);
            }
        }

        private void StartDownloadMultipartVideoLiveTwitch(string sPlaylistUrl, Dictionary<int, string> oUrlList, int nLastCounter)
        {
            try
            {
                if (m_Cancel | m_Pause)
                {
                    m_Stop = true;
                }
                if (m_Stop)
                {
                    if (m_Pause)
                    {
                        m_DownloadState = enumDownloadState.Paused;
                    }
                    else
                    {
                        m_DownloadState = enumDownloadState.Stopped;
                    }
                    CancelledHandler(this, new EventArgs());
                    SaveDetail();
                }
                if (m_Pause || m_Cancel || m_Stop)
                {
                    return;
                }

                List<object> lstParams = new List<object>();
                lstParams.Add(sPlaylistUrl);
                lstParams.Add(oUrlList);
                lstParams.Add(nLastCounter);

                System.Threading.ParameterizedThreadStart oParameterizedThreadStart = new
                    System.Threading.ParameterizedThreadStart(DoWorkMultipartVideoLiveTwitch);
                System.Threading.Thread oThread = new System.Threading.Thread(oParameterizedThreadStart);
                oThread.IsBackground = true;
                oThread.Start(lstParams);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMultipartVideoLiveTwitch", oException.Message);
            }
        }

        private void StartDownloadMultipartVideoLivePandora(string sPlaylistUrl, Dictionary<int, string> oUrlList, int nLastCounter, string sPartBaseUrl)
        {
            try
            {
                if (m_Cancel | m_Pause)
                {
                    m_Stop = true;
                }
                if (m_Stop)
                {
                    if (m_Pause)
                    {
                        m_DownloadState = enumDownloadState.Paused;
                    }
                    else
                    {
                        m_DownloadState = enumDownloadState.Stopped;
                    }
                    CancelledHandler(this, new EventArgs());
                    SaveDetail();
                }
                if (m_Pause || m_Cancel || m_Stop)
                {
                    return;
                }

                List<object> lstParams = new List<object>();
                lstParams.Add(sPlaylistUrl);
                lstParams.Add(oUrlList);
                lstParams.Add(nLastCounter);
                // The base URL for parts is a fourth element, after the three used by the other
                // live variant.
                lstParams.Add(sPartBaseUrl);

                System.Threading.ParameterizedThreadStart oParameterizedThreadStart = new
                    System.Threading.ParameterizedThreadStart(DoWorkMultipartVideoLivePandora);
                System.Threading.Thread oThread = new System.Threading.Thread(oParameterizedThreadStart);
                oThread.IsBackground = true;
                oThread.Start(lstParams);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownloadMultipartVideoLive", oException.Message);
            }
        }

        /// <summary>
        /// Downloads every segment into a temporary folder under m_Location, writes an ffmpeg
        /// concat list, and joins the segments into combined.mp4. When resuming, the earlier
        /// partial output is joined in front of the new parts. The result is then moved to
        /// m_FileName. RetryDownload always runs at the end.
        /// </summary>
        private void DoWorkMultipartVideo(object objArguments)
        {
            if (CheckNotAvailable())
            {
                CleanUp();
                return;
            }

            // -1 means not yet set. It is cleared to 0 so that the progress and resume arithmetic
            // start from the first part.
            if (m_CurrentPart == -1)
            {
                m_CurrentPart = 0;
            }

            if (m_TotalParts == -1)
            {
                m_TotalParts = 0;
            }

            // The folder name gets sIndexRandom appended, which keeps folders from different
            // downloads in the same location apart.
            string sRandomFolder = Program.GetRandomFolderName() + sIndexRandom;
            string sTempPath = Path.Combine(m_Location, sRandomFolder);
            if (!Directory.Exists(sTempPath))
            {
                Directory.CreateDirectory(sTempPath);
            }

            bool bHasError = false;
            bool bisNotSupported = false;
            bool bRetry = false;

            try
            {
                Dictionary<int, string> oUrlList = (Dictionary<int, string>)objArguments;

                string sFileNameString = string.Empty;
                string sPartFileNameString = string.Empty;
                int nCurrentPart = 0;
                string sCombinedFileName = Path.Combine(sTempPath, "combined.mp4");
                string sParams = string.Empty;

                m_TotalParts = oUrlList.Count;
                if (m_Resume)
                {
                    // The partial output from the earlier run is moved into the temporary folder
                    // and listed first. Parts before m_CurrentPart are not fetched again. The part
                    // at m_CurrentPart itself is fetched again, because it may have been
                    // interrupted.
                    if (File.Exists(m_FileName))
                    {
                        FileInfo sFileInfo = new FileInfo(m_FileName);
                        m_ReceiveSize = sFileInfo.Length;
                        sFileInfo = null;

                        string sTempFilename = Path.Combine(sTempPath, Path.GetFileName(m_FileName));
                        File.Move(m_FileName, sTempFilename);
                        // Inside a single-quoted concat entry, a quote is written as '\''. For
                        // example, O'Neil becomes 'O'\''Neil'.
                        sPartFileNameString += "file '" + sTempFilename.Replace("'", "'\\''") + "'" + Environment.NewLine;
                        nCurrentPart = m_CurrentPart;
                    }
                }
                else
                {
                    m_ReceiveSize = 0;
                    m_FileSize = 0;
                }
                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();

                long nTempFileSize = 0;
                bMergingCompleted = false;

                // Progress counts finished parts, not bytes. For example, part 3 of 12 gives 25.
                m_Progress = Convert.ToInt32((nCurrentPart * 1.0 / m_TotalParts) * 100.0);
                ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_ReceiveSize, m_ReceiveSize));
                // DoEvents is called on this worker thread.
                Application.DoEvents();
                SaveDetail();
                for (int nCounter = nCurrentPart; nCounter < oUrlList.Count; nCounter++)
                {
                    try
                    {
                        m_CurrentPart = nCounter;
                        nTempFileSize = m_ReceiveSize;
                        m_Progress = Convert.ToInt32(((nCounter) * 1.0 / m_TotalParts) * 100.0);
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, nTempFileSize, nTempFileSize));
                        Application.DoEvents();
                        if (m_Cancel | m_Pause)
                        {
                            m_Stop = true;
                        }
                        if (m_Stop)
                        {
                            break;
                        }

                        // Indexes missing from the list are skipped.
                        if (!oUrlList.ContainsKey(nCounter))
                        {
                            continue;
                        }

                        string sUrl = oUrlList[nCounter];
                        string sFilePath = Path.Combine(sTempPath, nCounter.ToString());
                        bool bFileDownloadSuccessful = DownloadVideoPart(sUrl, sFilePath, ref bisNotSupported);
                        // A part the site does not support still counts as downloaded. It is
                        // listed for merging and the loop stops. Any other failure is an error,
                        // unless it was caused by a stop request.
                        if (!bisNotSupported && !bFileDownloadSuccessful)
                        {
                            if (!m_Stop)
                            {
                                bHasError = true;
                            }
                            break;
                        }

                        sFileNameString += "file '" + sFilePath.Replace("'", "'\\''") + "'" + Environment.NewLine;
                        if (bisNotSupported)
                        {
                            break;
                        }

                        if (CheckNotAvailable())
                        {
                            bisNotSupported = true;
                            break;
                        }
                    }
                    catch (Exception oException)
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        bErrorFromDoWork = true;
                        DownloadErrorHandler(this, oException);
                        bRetry = true;
                        bHasError = true;
                        SaveDetail();
                        break;
                    }
                }

                // If there was no second merge, combined.mp4 is the file to move.
                string sFileNametoMove = sCombinedFileName;
                if (!string.IsNullOrEmpty(sFileNameString))
                {
                    string sFileNameTxt = Path.Combine(sTempPath, "filenames.txt");
                    File.WriteAllText(sFileNameTxt, sFileNameString);

                    string sName = m_FileName;
                    // A fresh download takes a new unique name here, in case the file appeared
                    // while the parts were downloading. A resume keeps its saved name.
                    if (!m_Resume)
                    {
                        sName = GetUniqueFileName(sName);
                    }
                    m_FileName = m_DownloadFileName = sName;
                    // Uses the concat demuxer. "-safe 0" allows absolute paths in the list.
                    // aac_adtstoasc rewrites the ADTS AAC from the segments into the form MP4
                    // needs. "-c copy" joins the segments without re-encoding.
                    sParams = string.Format("-f concat -safe 0 -i \"{0}\" -absf aac_adtstoasc -c copy \"{1}\"", sFileNameTxt, sCombinedFileName);
                    CombineFile(sParams, Program.sFFMPEGPath);
                    Application.DoEvents();
                }
                else
                {
                    // With no parts, there is nothing to merge. The flag is set so that the
                    // temporary folder is still removed. A resume's earlier output goes back to
                    // its place as it was.
                    bMergingCompleted = true;
                    if (!string.IsNullOrEmpty(sPartFileNameString))
                    {
                        sPartFileNameString = string.Empty;
                        sFileNametoMove = Path.Combine(sTempPath, Path.GetFileName(m_FileName));
                    }
                }
                // Second pass for a resume: the old partial output and the new combined.mp4 are
                // joined in that order. The flag is reset first, so the folder is kept unless this
                // merge also completes.
                if (bMergingCompleted && m_Resume && !string.IsNullOrEmpty(sPartFileNameString))
                {
                    bMergingCompleted = false;
                    sPartFileNameString += "file '" + sCombinedFileName.Replace("'", "'\\''") + "'" + Environment.NewLine;
                    string sFileNameTxt = Path.Combine(sTempPath, "partfilenames.txt");
                    File.WriteAllText(sFileNameTxt, sPartFileNameString);

                    string sNewName = sCombinedFileName; 
                    // The joined file gets a unique name, because combined.mp4 is itself one of
                    // the inputs.
                    sNewName = GetUniqueFileName(sNewName);
                    sFileNametoMove = sNewName;
                    sParams = string.Format("-f concat -safe 0 -i \"{0}\" -absf aac_adtstoasc -c copy \"{1}\"", sFileNameTxt, sNewName);
                    CombineFile(sParams, Program.sFFMPEGPath);
                    Application.DoEvents();
                }

                if (File.Exists(sFileNametoMove))
                {
                    File.Move(sFileNametoMove, m_FileName);
                }

                // The temporary folder, with its parts and lists, is deleted only after a merge
                // completes. Otherwise it is kept.
                if (bMergingCompleted && Directory.Exists(sTempPath))
                {
                    Directory.Delete(sTempPath, true);
                }

                if (bisNotSupported)
                {
                    SaveDetail();
                    CleanUp();
                    return;
                }
                else if (!bHasError)
                {
                    // With no error, the run ends as Paused, Stopped or Completed. CleanUp runs in
                    // all three cases.
                    if (m_Stop)
                    {
                        if (m_Pause)
                        {
                            m_DownloadState = enumDownloadState.Paused;
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.Stopped;
                        }
                        CancelledHandler(this, new EventArgs());
                        SaveDetail();
                    }
                    else
                    {
                        nTempFileSize = m_ReceiveSize;
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(100, nTempFileSize, nTempFileSize));
                        m_DownloadState = enumDownloadState.Completed;
                        CompleteHandler(this, new EventArgs());                        
                        SaveDetail();
                    }

                    CleanUp();
                }
                else
                {
                    SaveDetail();
                    Exception oE = new Exception(m_ErrorMessage);
                    bErrorFromDoWork = true;
                    DownloadErrorHandler(this, oE);
                    bRetry = true;
                    // CleanUp runs only when retries are used up or the item is not supported, and
                    // no retry is left. Otherwise the state is kept for RetryDownload.
                    if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                    {
                        if (!bRetryCountLeft)
                        {
                            CleanUp();
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("DoWorkMultipartVideo", oException.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                bErrorFromDoWork = true;
                DownloadErrorHandler(this, oException);
                bRetry = true;               
                if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                {
                    if (!bRetryCountLeft)
                    {
                        CleanUp();
                    }
                }
            }
            // This runs on every path that reaches the end of the method. bRetry tells
            // RetryDownload whether an error occurred.
            RetryDownload(bRetry);
        }

        /// <summary>
        /// Writes the concat list and joins the parts for the live downloads. Unlike the step in
        /// DoWorkMultipartVideo, it updates m_FileName but not m_DownloadFileName. The ref
        /// parameters are passed through: only sParams is assigned. Exceptions are only logged.
        /// </summary>
        private void CombinePartsLive(ref string sTempPath, ref string sFileNameString, ref string sCombinedFileName, ref string sParams)
        {
            try
            {
                string sFileNameTxt = Path.Combine(sTempPath, "filenames.txt");
                File.WriteAllText(sFileNameTxt, sFileNameString);

                string sName = m_FileName;
                if (!m_Resume)
                {
                    sName = GetUniqueFileName(sName);
                }
                m_FileName = sName;
                sParams = string.Format("-f concat -safe 0 -i \"{0}\" -absf aac_adtstoasc -c copy \"{1}\"", sFileNameTxt, sCombinedFileName);
                CombineFile(sParams, Program.sFFMPEGPath);
                Application.DoEvents();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("CombinePartsLive", oException.Message);
            }
        }

    }
}
