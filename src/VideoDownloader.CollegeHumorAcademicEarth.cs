/*
 * Resolves CollegeHumor and Academic Earth page URLs into a direct media URL and starts the
 * download, as two entry points of the partial VideoDownloader class. Both methods fetch data
 * through HttpWebRequest with the shared proxy settings. They collect candidate streams into the
 * shared oTable as rows of url, extension and quality label via AddToDownloadTable, then pick one
 * row using the user's quality from m_Quality or m_QualityWithoutSpace. The chosen URL, title and
 * target file name go into shared fields, SaveDetail persists them, DownloadStartedHandler is
 * raised and Start begins the transfer. CollegeHumor items that turn out to be YouTube videos are
 * handed to StartDownloadYoutube instead, and any failure sets m_DownloadState to ErrorOccured and
 * raises DownloadErrorHandler.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region Addtional method for download implementation
        /// <summary>
        /// Downloads a CollegeHumor item in three stages. It derives a media id from m_Videourl and
        /// fetches its moogaloop JSON, fills oTable from that JSON or hands off to YouTube, and
        /// finally picks a row and starts the transfer. The fetched text lives in the shared
        /// strSource field, which later steps reuse and may overwrite.
        /// </summary>
        private void StartDownloadCollegeHumor()
        {
            // ShouldContinue gates the whole method; when it returns false nothing is fetched and
            // no state changes.
            if (!ShouldContinue())
                return;

            // Holds the decoded, file-safe title and later the full target path; if no title is
            // found it stays empty, so the file name starts with the underscore, e.g.
            // "_hd720.mp4".
            string strVideoTitle = string.Empty;

            try
            {
                string strMediaPattern = "(embed|video)/(.*?)/";
                string mediaId = string.Empty;

                Match matchObj = Regex.Match(m_Videourl, strMediaPattern, RegexOptions.IgnoreCase);
                if (matchObj != null && !string.IsNullOrEmpty(matchObj.Value))
                {
                    if (matchObj.Groups.Count > 2)
                    {
                        mediaId = matchObj.Groups[1].Value + "/" + matchObj.Groups[2].Value;
                    }
                }

                if (string.IsNullOrEmpty(mediaId))
                {
                    // Fallback for post URLs: the id is the text after "post/" up to the next
                    // slash, question mark, ampersand or end of string, so
                    // ".../post/7001234/cat-fail" and ".../post/7001234?ref=x" both yield
                    // "7001234".
                    strMediaPattern = "post/(.*?)(/|$|\\?|&)";
                    matchObj = Regex.Match(m_Videourl, strMediaPattern, RegexOptions.IgnoreCase);
                    if (matchObj != null && !string.IsNullOrEmpty(matchObj.Value))
                    {
                        if (matchObj.Groups.Count > 1)
                        {
                            mediaId = matchObj.Groups[1].Value;
                        }
                    }
                }

                // The id is placed into the JSON endpoint path, e.g. "video/6912345" gives
                // ".../moogaloop/video/6912345.json".
                string serviceUrl = string.Format("https://www.collegehumor.com/moogaloop/{0}.json", mediaId);

                HttpWebRequest webRequest = null;
                HttpWebResponse response = null;
                webRequest = (HttpWebRequest)WebRequest.Create(serviceUrl);
                webRequest.UserAgent = "Mozilla/5.0";
                // With m_UseProxy the request goes through m_Address and m_Port; otherwise Proxy
                // is set to null, which in .NET sends the request directly and bypasses any system
                // default proxy.
                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    webRequest.Proxy = myProxy;
                }
                else
                {
                    webRequest.Proxy = null;
                }
                // Program.DoNotUnEscape is applied to the request URI before GetResponse sends it.
                Program.DoNotUnEscape(webRequest.Address);
                response = (HttpWebResponse)webRequest.GetResponse();
                // The body is decoded with Encoding.Default, the system ANSI code page, not as
                // UTF-8; the title step further down converts the text back.
                strSource = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // A failed fetch is logged under its own tag, marks the download as failed, raises
                // the error event and persists the details, then returns so the parsing stage
                // below never runs.
                oErrorLog.Write("StartDownloadCollegeHumor|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {

                // Returns quietly, raising nothing, when the shared state already reads
                // ErrorOccured.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }

                string title = string.Empty;

                if (!string.IsNullOrEmpty(strSource))
                {
                    // cJson.JsonDecode yields a Hashtable for a JSON object; a non-null result of
                    // any other type makes the cast below throw, and the outer catch turns that
                    // into a failed download.
                    object jsonObject = cJson.JsonDecode(strSource);
                    if (jsonObject != null)
                    {
                        Hashtable listData = (Hashtable)jsonObject;

                        // Some responses carry only a "node" record that points at the item's URL.
                        // Then the id is extracted again from node.url with the same embed/video
                        // pattern, the JSON for that id is fetched, and listData is replaced so
                        // the "video" branch below can read it.
                        if (!listData.ContainsKey("video") && listData.ContainsKey("node") && listData["node"] != null)
                        {
                            Hashtable nodeInfo = (Hashtable)listData["node"];
                            if (nodeInfo.ContainsKey("url") && nodeInfo["url"] != null)
                            {
                                string responseUrl = Convert.ToString(nodeInfo["url"]);
                                string embedPattern = "(embed|video)/(.*?)/";
                                string videoId = string.Empty;


                                Match m = Regex.Match(responseUrl, embedPattern, RegexOptions.IgnoreCase);
                                if (m != null && !string.IsNullOrEmpty(m.Value))
                                {
                                    if (m.Groups.Count > 2)
                                    {
                                        videoId = m.Groups[1].Value + "/" + m.Groups[2].Value;
                                    }

                                    if (!string.IsNullOrEmpty(videoId))
                                    {
                                        string serviceURL = string.Format("https://www.collegehumor.com/moogaloop/{0}.json", videoId);
                                        // This second fetch goes through GetStringFromUrl with a
                                        // fuller browser user agent, not through the hand-built
                                        // HttpWebRequest used above.
                                        strSource = GetStringFromUrl(serviceURL, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");

                                        if (!string.IsNullOrEmpty(strSource))
                                        {
                                            jsonObject = cJson.JsonDecode(strSource);
                                            if (jsonObject != null)
                                            {
                                                // If the second fetch returns nothing or null JSON,
                                                // listData keeps the node-only data, no "video" key
                                                // is found and oTable stays empty, which leads to
                                                // the page-scraping fallback below.
                                                listData = (Hashtable)jsonObject;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (listData.ContainsKey("video") && listData["video"] != null)
                        {
                            Hashtable videoInfo = (Hashtable)listData["video"];

                            string videoTitle = string.Empty;
                            string provider = string.Empty;
                            string mediumType = string.Empty;
                            string medium = string.Empty;

                            if (videoInfo.ContainsKey("provider") && videoInfo["provider"] != null)
                            {
                                provider = Convert.ToString(videoInfo["provider"]);
                            }
                            string videoId = string.Empty;
                            // A non-empty youtubeId means the item is hosted on YouTube; the whole
                            // download is delegated to StartDownloadYoutube and this method ends
                            // without touching oTable or the title.
                            if (videoInfo.ContainsKey("youtubeId") && videoInfo["youtubeId"] != null)
                            {
                                videoId = Convert.ToString(videoInfo["youtubeId"]);
                            }

                            if (!string.IsNullOrEmpty(videoId))
                            {
                                String youtubeUrl = "https://www.youtube.com/watch?v=" + videoId;
                                StartDownloadYoutube(youtubeUrl);
                                return;
                            }

                            // webm
                            if (videoInfo.ContainsKey("webm") && videoInfo["webm"] != null)
                            {
                                // Each format adds up to two rows: high_quality is labelled
                                // "hd720" and low_quality "medium". A full response therefore
                                // gives four rows, with the webm rows added before the mp4 rows.
                                Hashtable webmInfo = (Hashtable)videoInfo["webm"];

                                if (webmInfo.ContainsKey("high_quality") && webmInfo["high_quality"] != null)
                                {
                                    AddToDownloadTable(oTable, Convert.ToString(webmInfo["high_quality"]), "webm", "hd720");
                                }
                                if (webmInfo.ContainsKey("low_quality") && webmInfo["low_quality"] != null)
                                {
                                    AddToDownloadTable(oTable, Convert.ToString(webmInfo["low_quality"]), "webm", "medium");
                                }
                            }
                            // mp4
                            if (videoInfo.ContainsKey("mp4") && videoInfo["mp4"] != null)
                            {
                                Hashtable mp4Info = (Hashtable)videoInfo["mp4"];

                                if (mp4Info.ContainsKey("high_quality") && mp4Info["high_quality"] != null)
                                {
                                    AddToDownloadTable(oTable, Convert.ToString(mp4Info["high_quality"]), "mp4", "hd720");
                                }
                                if (mp4Info.ContainsKey("low_quality") && mp4Info["low_quality"] != null)
                                {
                                    AddToDownloadTable(oTable, Convert.ToString(mp4Info["low_quality"]), "mp4", "medium");
                                }
                            }

                            // The title is read only inside the "video" branch; on the fallback
                            // paths below it stays empty.
                            if (videoInfo.ContainsKey("title") && videoInfo["title"] != null)
                            {
                                title = Convert.ToString(videoInfo["title"]);
                            }
                        }
                        // No stream was found in the JSON, so the item page itself is fetched and
                        // searched for an embedded YouTube video.
                        if (oTable.Rows.Count == 0)
                        {
                            string strUrl = m_Videourl;
                            strUrl = strUrl.ToLower();
                            if (!strUrl.StartsWith("https"))
                            {
                                if (strUrl.StartsWith("http"))
                                {
                                    strUrl = "https" + m_Videourl.Substring(4);
                                }
                                else if (strUrl.StartsWith("www"))
                                {
                                    strUrl = "https://" + m_Videourl;
                                }
                            }
                            else
                            {
                                strUrl = m_Videourl;
                            }

                            strSource = GetStringFromUrl(strUrl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");

                            if (!string.IsNullOrEmpty(strSource))
                            {
                                // Looks first for a single-quoted assignment such as videoid:
                                // 'abc123', then for the double-quoted form; [ ]{0,} allows any
                                // number of spaces after the colon.
                                string strPattern = "videoid:[ ]{0,}'(.*?)'";
                                Match matchObj = Regex.Match(strSource, strPattern, RegexOptions.IgnoreCase);
                                if (matchObj == null || string.IsNullOrEmpty(matchObj.Value))
                                {
                                    strPattern = "videoid:[ ]{0,}\"(.*?)\"";
                                    matchObj = Regex.Match(strSource, strPattern, RegexOptions.IgnoreCase);
                                }

                                // A videoid match is treated as a YouTube id and delegated; the
                                // iframe scan runs only when neither videoid form matched.
                                if (matchObj != null && !string.IsNullOrEmpty(matchObj.Value))
                                {
                                    if (matchObj.Groups.Count > 1)
                                    {
                                        string videoid = matchObj.Groups[1].Value;
                                        String youtubeUrl = "https://www.youtube.com/watch?v=" + videoid;
                                        StartDownloadYoutube(youtubeUrl);
                                        return;
                                    }
                                }
                                else
                                {
                                    // Scans every iframe src, with Singleline letting a tag span
                                    // lines, and delegates the first whose URL mentions youtube or
                                    // youtu.be, passing the src unchanged. If none does, execution
                                    // falls through with oTable still empty and ends in the error
                                    // branch below.
                                    strPattern = "<iframe+.*?src=\"(.*?)\"";
                                    MatchCollection mc = Regex.Matches(strSource, strPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    foreach (Match m in mc)
                                    {
                                        if (m != null && !string.IsNullOrEmpty(m.Value))
                                        {
                                            if (m.Groups.Count > 1)
                                            {
                                                string url = m.Groups[1].Value;
                                                if (!string.IsNullOrEmpty(url))
                                                {
                                                    string strLower = url.ToLower();
                                                    if (strLower.Contains("youtube") || strLower.Contains("youtu.be"))
                                                    {
                                                        StartDownloadYoutube(url);
                                                        return;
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
                // Re-encoding with Encoding.Default and decoding as UTF-8 undoes the ANSI decoding
                // of the response. On a Windows-1252 system the UTF-8 bytes of "é" (C3 A9) were
                // read as "Ã©", and this round trip turns them back into "é".
                if (!string.IsNullOrEmpty(title))
                {
                    Byte[] truncateCount = System.Text.Encoding.Default.GetBytes(title);
                    title = Encoding.UTF8.GetString(truncateCount);

                    // After HTML-decoding, m_VideoTitle and title keep the readable text, while
                    // strVideoTitle becomes the file-name copy.
                    strVideoTitle = HttpUtility.HtmlDecode(title);
                    m_VideoTitle = title = strVideoTitle;

                    // Handling of invalid path characters
                    StringBuilder sb = new StringBuilder();
                    foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                    {
                        sb.Append(c);
                    }
                    // Every character from Path.GetInvalidFileNameChars is escaped into one
                    // character class and removed, so "Cats: Part 1/2" becomes "Cats Part 12".
                    strVideoTitle = Regex.Replace(strVideoTitle, "[" + Regex.Escape(sb.ToString()) + "]", "");
                }
                Match imgMatch;
                // The og:image lookup runs on whatever strSource last held, the JSON body or,
                // after the fallback, the item page. It sets m_ImagePath only when the tag has
                // exactly one space before each attribute.
                imgMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (imgMatch != null && !string.IsNullOrEmpty(imgMatch.Value) && imgMatch.Groups.Count > 2)
                {
                    m_ImagePath = imgMatch.Groups[2].ToString();
                }

                if (oTable.Rows.Count > 0)
                {
                    // The user's quality is normalised once by stripping spaces, e.g. "hd 720"
                    // becomes "hd720"; a non-empty m_QualityWithoutSpace is kept as it is.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string downloadURL = string.Empty;
                    string downloadExtn = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // With a single row there is no choice. Its URL (column 0) is used, and
                        // its quality label (column 2) and extension (column 1) replace the user's
                        // quality.
                        if (oTable.Rows.Count == 1)
                        {
                            downloadURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            downloadExtn = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // With several rows the requested quality is folded onto the two
                            // labels this method creates. 8k, 4k, highres, hd1080 and hd720 ask
                            // for "hd720"; large, medium and small ask for "medium"; any other
                            // value is passed through. GetDownloadUrl receives downloadExtn by
                            // ref, and that value later forms the file extension.
                            string strLowerQuality = m_QualityWithoutSpace.ToLower();
                            if (strLowerQuality == "8k" || strLowerQuality == "4k" || strLowerQuality == "highres" || strLowerQuality == "hd1080" || strLowerQuality == "hd720")
                            {
                                downloadURL = GetDownloadUrl(oTable, "hd720", ref downloadExtn);
                            }
                            else if (strLowerQuality == "large" || strLowerQuality == "medium" || strLowerQuality == "small")
                            {
                                downloadURL = GetDownloadUrl(oTable, "medium", ref downloadExtn);
                            }
                            else
                            {
                                downloadURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref downloadExtn);
                            }
                        }
                    }

                    // If the selected quality is not available in the list then pop up the quality selection dialog to select another quality
                    if (String.IsNullOrEmpty(downloadURL) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // The prompt handler writes the chosen label back into
                            // m_QualityWithoutSpace by ref, and spaces are stripped again before
                            // the second lookup.
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            downloadURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref downloadExtn);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception newException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, newException);
                            return;
                        }
                    }

                    // The target path is m_Location plus title, quality label and extension.
                    // "C:\Videos", "Cat Fail", "hd720" and ".mp4" give "C:\Videos\Cat
                    // Fail_hd720.mp4", which is then passed through GetUniqueFileName.
                    strVideoTitle = Path.Combine(m_Location, (strVideoTitle + "_" + m_QualityWithoutSpace + downloadExtn));
                    strVideoTitle = GetUniqueFileName(strVideoTitle);
                    //Start actual download process
                    m_DownloadUrl = downloadURL;
                    // When resuming with a remembered m_DownloadFileName, that earlier name is
                    // kept instead of the new path. Otherwise the new unique path becomes both
                    // m_FileName and m_DownloadFileName.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strVideoTitle;
                    }
                    // m_VideoTitle gets the readable title, not the file-safe copy.
                    m_VideoTitle = title;
                    // State, URL and file name are all assigned before SaveDetail persists them
                    // and before DownloadStartedHandler and Start run.
                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    DownloadStartedHandler(this, title, m_ImagePath);
                    

                    Start();
                }
                else
                {
                    // No candidate row was found and no YouTube hand-off happened, so the download
                    // fails with the localised generic error message; SaveDetail is not called on
                    // this path.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception newException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, newException);
                }
            }
            catch (Exception ex)
            {
                // Failures after the fetch are logged, the download state is set to ErrorOccured
                // and the error handler is raised.
                oErrorLog.Write("StartDownloadCollegeHumor", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
            }
        }

        /// <summary>
        /// Downloads an Academic Earth lecture hosted by Wistia. The page is fetched, the Wistia
        /// media id is read from its embed call, the Wistia media JSON supplies the streams, and
        /// the page's meta tags supply the title. The page HTML stays in strSource for the title
        /// and thumbnail lookups.
        /// </summary>
        private void StartDownloadAcademicearth()
        {
            if (!ShouldContinue())
                return;

            // Holds the decoded, file-safe title and later the full target path.
            string match = string.Empty;

            HttpWebRequest webRequest = null;
            HttpWebResponse response = null;
            try
            {
                // Unlike the CollegeHumor flow, the user's URL itself is requested, with the same
                // proxy rule.
                webRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                webRequest.UserAgent = "Mozilla/5.0";
                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    webRequest.Proxy = myProxy;
                }
                else
                {
                    webRequest.Proxy = null;
                }
                Program.DoNotUnEscape(webRequest.Address);
                response = (HttpWebResponse)webRequest.GetResponse();
                strSource = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // Same failure handling as the CollegeHumor fetch: log, mark as failed, raise the
                // error, save details and stop.
                oErrorLog.Write("StartDownloadAcademicearth|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {

                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }

                string title = string.Empty;
                // Takes the id from the first Wistia.embed('...') call, with Singleline letting
                // the match cross line breaks, e.g. Wistia.embed('abc123xyz', {...}) gives
                // "abc123xyz".
                string strPattern = "Wistia.embed\\('(.*?)'";
                Match matchObj = Regex.Match(strSource, strPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                string wistiaVideoId = string.Empty;
                if (matchObj != null && !string.IsNullOrEmpty(matchObj.Value))
                {
                    if (matchObj.Groups.Count > 1)
                    {
                        wistiaVideoId = matchObj.Groups[1].Value;
                    }
                }

                // Without an id the Wistia request is skipped and oTable stays empty, which ends
                // in the error branch below, though the title and thumbnail are still read.
                if (!string.IsNullOrEmpty(wistiaVideoId))
                {
                    // The Wistia endpoint is queried as JSONP with callback json1, using the same
                    // user agent and proxy rule as the page fetch; its body stays in responseStr
                    // and never replaces strSource.
                    webRequest = (HttpWebRequest)WebRequest.Create(string.Format("http://fast.wistia.com/embed/medias/{0}.json?callback=json1", wistiaVideoId));
                    webRequest.UserAgent = "Mozilla/5.0";
                    if (m_UseProxy)
                    {
                        WebProxy myProxy = new WebProxy(m_Address, m_Port);
                        webRequest.Proxy = myProxy;
                    }
                    else
                    {
                        webRequest.Proxy = null;
                    }
                    Program.DoNotUnEscape(webRequest.Address);
                    response = (HttpWebResponse)webRequest.GetResponse();
                    string responseStr = new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();

                    if (!string.IsNullOrEmpty(responseStr))
                    {
                        // The callback wrapper is cut away by keeping the text from the first "{"
                        // to the last "}". For example, "json1({\"media\":…});" becomes
                        // "{\"media\":…}". A body without braces makes Substring throw, and the
                        // outer catch reports that as a failed download.
                        int startIndex = responseStr.IndexOf("{");
                        int endIndex = responseStr.LastIndexOf("}");
                        responseStr = responseStr.Substring(startIndex, (endIndex - startIndex + 1));
                    }

                    object jsonObject = cJson.JsonDecode(responseStr);
                    if (jsonObject != null)
                    {
                        Hashtable listData = (Hashtable)jsonObject;
                        if (listData.ContainsKey("media") && listData["media"] != null)
                        {
                            Hashtable mediaInfo = (Hashtable)listData["media"];

                            // media.name gives a first title, which the page meta tags below
                            // replace when they match.
                            if (mediaInfo.ContainsKey("name") && mediaInfo["name"] != null)
                            {
                                title = Convert.ToString(mediaInfo["name"]);
                            }

                            if (mediaInfo.ContainsKey("assets") && mediaInfo["assets"] != null)
                            {
                                // assets may arrive as an object keyed by asset type or as an
                                // array. Each shape is walked separately, and both add rows only
                                // for entries with a URL and a positive height.
                                if (mediaInfo["assets"].GetType() == typeof(Hashtable))
                                {
                                    foreach (DictionaryEntry type in (Hashtable)mediaInfo["assets"])
                                    {
                                        if (type.Value != null)
                                        {
                                            // Each asset value must itself be an object; a value
                                            // of another type makes the cast throw, and the outer
                                            // catch fails the download.
                                            Hashtable videoInfo = (Hashtable)type.Value;
                                            string url = string.Empty;
                                            string ext = string.Empty;
                                            int heightInt = 0;
                                            if (videoInfo.ContainsKey("url") && videoInfo["url"] != null)
                                            {
                                                url = Convert.ToString(videoInfo["url"]);
                                            }
                                            if (videoInfo.ContainsKey("ext") && videoInfo["ext"] != null)
                                            {
                                                ext = Convert.ToString(videoInfo["ext"]);
                                            }

                                            if (videoInfo.ContainsKey("height") && videoInfo["height"] != null)
                                            {
                                                heightInt = Convert.ToInt32(videoInfo["height"]);
                                            }

                                            if (!string.IsNullOrEmpty(url) && heightInt > 0)
                                            {
                                                string height = string.Empty;

                                                // Height is bucketed by lower bound: above 2160 is
                                                // 8k, above 1440 4k, above 1080 highres, above 720
                                                // hd1080, above 480 hd720, above 360 large, above
                                                // 240 medium, else small. So 1080 gives hd1080, 720
                                                // gives hd720 and 1440 gives highres.
                                                if (heightInt > 2160)
                                                {
                                                    height = "8k";
                                                }
                                                else if (heightInt > 1440)
                                                {
                                                    height = "4k";
                                                }
                                                else if (heightInt > 1080)
                                                {
                                                    height = "highres";
                                                }
                                                else if (heightInt > 720)
                                                {
                                                    height = "hd1080";
                                                }
                                                else if (heightInt > 480)
                                                {
                                                    height = "hd720";
                                                }
                                                else if (heightInt > 360)
                                                {
                                                    height = "large";
                                                }
                                                else if (heightInt > 240)
                                                {
                                                    height = "medium";
                                                }
                                                else if (heightInt > 0)
                                                {
                                                    height = "small";
                                                }
                                                else
                                                {
                                                    height = string.Empty;
                                                }


                                                // A row is added only when oResolutionValue contains
                                                // the label, so labels missing from that table are
                                                // dropped.
                                                if (oResolutionValue.ContainsKey(height))
                                                {
                                                    AddToDownloadTable(oTable, url, ext, height);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Array form: an assets value that is neither an object nor an
                                    // array makes this cast throw into the outer catch.
                                    ArrayList mediaList = (ArrayList)mediaInfo["assets"];

                                    for (int i = 0; i < mediaList.Count; i++)
                                    {
                                        Hashtable videoInfo = (Hashtable)mediaList[i];
                                        string url = string.Empty;
                                        string ext = string.Empty;
                                        int heightInt = 0;
                                        if (videoInfo.ContainsKey("url") && videoInfo["url"] != null)
                                        {
                                            url = Convert.ToString(videoInfo["url"]);
                                        }
                                        if (videoInfo.ContainsKey("ext") && videoInfo["ext"] != null)
                                        {
                                            ext = Convert.ToString(videoInfo["ext"]);
                                        }

                                        if (videoInfo.ContainsKey("height") && videoInfo["height"] != null)
                                        {
                                            heightInt = Convert.ToInt32(videoInfo["height"]);
                                        }

                                        if (!string.IsNullOrEmpty(url) && heightInt > 0)
                                        {
                                            string height = string.Empty;

                                            // This branch uses a shorter scale that tops out at
                                            // hd1080, so a 2160-high asset is labelled hd1080 here
                                            // but 8k in the object form above; the lower bounds
                                            // are the same.
                                            if (heightInt > 720)
                                            {
                                                height = "hd1080";
                                            }
                                            else if (heightInt > 480)
                                            {
                                                height = "hd720";
                                            }
                                            else if (heightInt > 360)
                                            {
                                                height = "large";
                                            }
                                            else if (heightInt > 240)
                                            {
                                                height = "medium";
                                            }
                                            else if (heightInt > 0)
                                            {
                                                height = "small";
                                            }
                                            else
                                            {
                                                height = string.Empty;
                                            }


                                            if (oResolutionValue.ContainsKey(height))
                                            {
                                                AddToDownloadTable(oTable, url, ext, height);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                }

                // The page's meta title tag wins over the Wistia name when it matches. The pattern
                // needs the name attribute before content and allows spaces only before the
                // closing bracket.
                strPattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                Match m = Regex.Match(strSource, strPattern, RegexOptions.IgnoreCase);
                if (m != null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count > 1)
                {
                    title = m.Groups[1].Value;

                    // The same ANSI-to-UTF-8 round trip as in the CollegeHumor flow, followed by
                    // DecodedUrl, removal of every "|" and trimming.
                    Byte[] truncateCount = System.Text.Encoding.Default.GetBytes(title);
                    title = Encoding.UTF8.GetString(truncateCount);

                    title = DecodedUrl(title);
                    title = title.Replace("|", string.Empty);
                    title = title.Trim();
                }

                // og:title is tried only when the title is still empty, that is, when neither the
                // Wistia name nor the title tag produced text; this path skips the encoding round
                // trip.
                if (string.IsNullOrEmpty(title))
                {
                    strPattern = "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>";
                    m = Regex.Match(strSource, strPattern, RegexOptions.IgnoreCase);
                    if (m != null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count > 1)
                    {
                        title = m.Groups[1].Value;
                        title = DecodedUrl(title);
                        title = title.Replace("|", string.Empty);
                        title = title.Trim();
                    }
                }

                Match imgMatch;
                // The thumbnail comes from the page HTML here, since the Wistia JSON never went
                // into strSource.
                imgMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (imgMatch != null && !string.IsNullOrEmpty(imgMatch.Value) && imgMatch.Groups.Count > 2)
                {
                    m_ImagePath = imgMatch.Groups[2].ToString();
                }

                if (!string.IsNullOrEmpty(title))
                {
                    // The readable HTML-decoded title goes to m_VideoTitle, while match loses
                    // every invalid file-name character for use in the path.
                    match = HttpUtility.HtmlDecode(title);
                    m_VideoTitle = title = match;
                    // Handling of invalid path characters
                    StringBuilder sb = new StringBuilder();
                    foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                    {
                        sb.Append(c);
                    }
                    match = Regex.Replace(match, "[" + Regex.Escape(sb.ToString()) + "]", "");
                }

                // The selection, prompt, naming and start steps follow the CollegeHumor flow; only
                // the quality folding differs.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string downloadURL = string.Empty;
                    string downloadExtn = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        if (oTable.Rows.Count == 1)
                        {
                            downloadURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            downloadExtn = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string strLowerQuality = m_QualityWithoutSpace.ToLower();
                            // Only highres and hd1080 are folded onto "hd1080". Every other
                            // quality, including 8k and 4k, is looked up literally, and if no URL
                            // comes back the choice is left to the prompt below.
                            if (strLowerQuality == "highres" || strLowerQuality == "hd1080")
                            {
                                downloadURL = GetDownloadUrl(oTable, "hd1080", ref downloadExtn);
                            }
                            else
                            {
                                downloadURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref downloadExtn);
                            }
                        }
                    }

                    // If the selected quality is not available in the list then pop up the quality selection dialog to select another quality
                    if (String.IsNullOrEmpty(downloadURL) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // Same prompt, space stripping and second lookup as in the
                            // CollegeHumor flow.
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            downloadURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref downloadExtn);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception newException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, newException);
                            return;
                        }
                    }

                    // The target path is m_Location with title_quality.extension, e.g.
                    // "C:\Videos\Intro to Logic_hd720.mp4", passed through GetUniqueFileName.
                    match = Path.Combine(m_Location, (match + "_" + m_QualityWithoutSpace + downloadExtn));
                    match = GetUniqueFileName(match);
                    //Start actual download process
                    m_DownloadUrl = downloadURL;
                    // A resumed download keeps its remembered file name; otherwise the new path is
                    // stored in both file-name fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = match;
                    }
                    m_VideoTitle = title;
                    // The state is set to Downloading before the details are saved and the
                    // transfer starts.
                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    DownloadStartedHandler(this, title, m_ImagePath);

                    Start();
                }
                else
                {
                    // Reached when no Wistia id, no assets or no asset with a label known to
                    // oResolutionValue was found.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception newException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, newException);
                }
            }
            catch (Exception ex)
            {
                // Errors after the page fetch, including a failed Wistia request or an unexpected
                // JSON shape, are logged under the method name and reported without calling
                // SaveDetail.
                oErrorLog.Write("StartDownloadAcademicearth", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
            }
        }
        #endregion
    }
}
