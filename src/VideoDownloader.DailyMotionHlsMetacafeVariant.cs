/*
 * Turns a video page address into a running download. Each method fetches the page HTML, through a
 * proxy when one is configured, into strSource. It then pulls a title and stream links out of
 * embedded JSON with regular expressions and MiniJSON, and adds candidate rows of URL, extension,
 * quality label and height to oTable. When oTable has rows, GetDownloadUrl picks one by the
 * requested quality, with QualityNotAvailableHandler as a second try. A unique file name is then
 * built under m_Location, the state is saved, DownloadStartedHandler fires and Start begins the
 * transfer. In the Dailymotion method, when there are no rows but an HLS playlist yielded
 * segments, the ordered segment URLs go to StartDownloadMultipartVideo instead, and the results
 * are left in the m_ fields for the rest of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using VideoGrabber;
namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Handles a Dailymotion address, either a short dai.ly link or a full video page. It tries
        /// three sources in turn: the legacy "info" object with fixed per-quality keys, a
        /// "context"/"config" object whose metadata holds a "qualities" map, and, failing inline
        /// metadata, a metadata document fetched by video id. Direct MP4 rows win over HLS. The HLS
        /// segments are used only when no row was added, and any failure ends in
        /// DownloadErrorHandler.
        /// </summary>
        private void StartDownloadDailyMotion(string sVideoUrl)
        {
            // Captures the object assigned to "info" lazily up to its first "}}". For example,
            // `info = {"a":{"b":1}}` gives group 1 `{"a":{"b":1}}`. The pattern is reassigned
            // below for the later fallbacks and for HLS resolution lines.
            string regexVideoUrl = "info[ ]{0,1}=[ ]{0,1}(\\{.*?\\}\\})";
            string sStatus = string.Empty;
            string sNewURemoteFile480 = string.Empty;
            string sNewURemoteFile360 = string.Empty;
            string sNewURemoteFile240 = string.Empty;
            string sNewURemoteFile720 = string.Empty;
            string sNewURemoteFile1080 = string.Empty;
            string sTitle = string.Empty;
            string sVideoId = string.Empty;
            // Segment index to absolute segment URL, filled in playlist order from 0. It is handed
            // as a whole to StartDownloadMultipartVideo.
            Dictionary<int, string> dicHlsUrl = new Dictionary<int, string>();
            // After the segment loop it holds the index of the last segment, one less than the
            // count, or -1 when the playlist had no segments.
            int iHlsCount = 0;
            #region Get HTML Source
            try
            {
                HttpWebRequest request = null;
                HttpWebResponse response = null;
                // The lower-cased copy is used only for host tests. sVideoUrl keeps its original
                // case, so the extracted id and the requested path keep theirs.
                string sVideoCode2 = sVideoUrl.ToLower();
                if (sVideoCode2.Contains("dai.ly"))
                {
                    Match m2 = Regex.Match(sVideoUrl, @"dai\.ly/(.*?)($|/|\?)", RegexOptions.IgnoreCase);
                    if (m2 != null && !string.IsNullOrEmpty(m2.Value) && m2.Groups.Count > 1)
                    {
                        sVideoId = m2.Groups[1].ToString();
                        // Both variables are rewritten so the embed test below sees the expanded
                        // page address and not the short link.
                        sVideoUrl = sVideoCode2 = "https://www.dailymotion.com/video/" + sVideoId;
                    }
                }
                else
                {
                    // For ".../video/x7abc?playlist=1", group 1 is "x7abc". Only "?" or the end
                    // stops the group, so any path after the id stays in it.
                    Match m2 = Regex.Match(sVideoUrl, @"video/(.*?)(\?|$)", RegexOptions.IgnoreCase);
                    if (m2 != null && !string.IsNullOrEmpty(m2.Value) && m2.Groups.Count > 1)
                    {
                        sVideoId = m2.Groups[1].ToString();
                    }
                }

                // The embed form of the page is what gets requested, and it is built from the URL
                // as the caller passed it, with a short link already expanded.
                if (!sVideoCode2.Contains("dailymotion.com/embed"))
                {
                    sVideoUrl = sVideoUrl.Replace("dailymotion.com", "dailymotion.com/embed");
                }
                request = (HttpWebRequest)WebRequest.Create(sVideoUrl);
                // m_Address and m_Port configure the proxy.
                if (m_UseProxy)
                {
                    System.Net.WebProxy proxy = new System.Net.WebProxy(m_Address, m_Port);
                    request.Proxy = proxy;
                }
                else
                {
                    // A null proxy makes HttpWebRequest connect directly, bypassing even the
                    // system default proxy.
                    request.Proxy = null;
                }

                Program.DoNotUnEscape(request.Address);
                request.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0";
                response = (HttpWebResponse)request.GetResponse();

                // The page is read with the system default encoding. The title steps below
                // re-decode text as UTF-8 to undo that.
                strSource = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception exp)
            {
                // Any request failure is logged, marks the download as failed, notifies listeners
                // and persists the state. The method then returns before parsing, so a previous
                // strSource is never parsed.
                oErrorLog.Write("StartDownloadDailyMotion|DownloadString", exp.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exp);
                SaveDetail();
                return;
            }
            #endregion

            #region Work with Data
            try
            {

                // The state may already be ErrorOccured before this point, and in that case
                // parsing is skipped without raising another error.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;
                // sContent keeps the readable title for display and events, while sTitle is
                // stripped into a file-safe name.
                string sContent = string.Empty;


                // Prefers the Open Graph title, allowing optional spaces and a self-closing slash
                // before ">".
                Match m = Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}[/]{0,1}>",
                           RegexOptions.IgnoreCase);

                sTitle = string.Empty;
                if (m == null || string.IsNullOrEmpty(m.Value))
                {
                    // Falls back to the HTML title element when no og:title meta tag matched.
                    m = Regex.Match(strSource, "<title>(.*?)</title>",
                      RegexOptions.IgnoreCase);

                }
                // Regex.Match returns a Match object even when nothing matched, so this block
                // always runs. With no match, Groups[1] is empty and the title stays empty.
                if (m != null)
                {
                    sTitle = HttpUtility.HtmlDecode(m.Groups[1].ToString());
                    // Turns the default-encoded text back into its bytes and decodes them as
                    // UTF-8, which restores multi-byte characters when the page was really UTF-8.
                    byte[] bytes = Encoding.Default.GetBytes(sTitle);
                    sTitle = Encoding.UTF8.GetString(bytes);
                    m_VideoTitle = sContent = sTitle;

                    // Builds a character class from every character not allowed in file names,
                    // escaped for regex use. On Windows, "A/B: C?" becomes "AB C".
                    string invalidChars =
                             new string(System.IO.Path.GetInvalidFileNameChars());
                    sTitle = Regex.Replace(sTitle,
                         "[" + Regex.Escape(invalidChars) + "]", "");
                }


                // First strategy: the legacy embedded info object with one key per stream quality.
                m = Regex.Match(strSource, regexVideoUrl, RegexOptions.IgnoreCase);
                if (m != null && !string.IsNullOrEmpty(m.Value))
                {
                    string sVideoJSon = m.Groups[1].Value;
                    // JsonDecode yields null here when the captured text is not valid JSON, which
                    // is what triggers the newline-bounded retry.
                    object sVideoLists = MiniJSON.cJson.JsonDecode(sVideoJSon);
                    if (sVideoLists == null)
                    {
                        // The retry captures from "{" up to and including the first newline. It is
                        // trimmed and a trailing comma is dropped, so `info = {"a":1},` followed
                        // by a newline decodes `{"a":1}`.
                        regexVideoUrl = "info[ ]{0,1}=[ ]{0,1}({.*?(\\n))";
                        m = Regex.Match(strSource, regexVideoUrl, RegexOptions.IgnoreCase);
                        if (m != null && !string.IsNullOrEmpty(m.Value))
                        {
                            sVideoJSon = m.Groups[1].Value;
                            sVideoJSon = sVideoJSon.Trim();
                            if (sVideoJSon.EndsWith(","))
                            {
                                sVideoJSon = sVideoJSon.Substring(0, sVideoJSon.Length - 1);
                            }
                            sVideoLists = MiniJSON.cJson.JsonDecode(sVideoJSon);
                        }
                    }
                    // When neither attempt decoded an object, the key lookups below throw and the
                    // outer catch reports the error.
                    Hashtable Lists = ((Hashtable)sVideoLists);

                    // The JSON title is used only when the page gave no title, and it goes through
                    // the same file-name stripping.
                    if (Lists.ContainsKey("title") && string.IsNullOrEmpty(sContent))
                    {
                        sTitle = HttpUtility.HtmlDecode(Convert.ToString(Lists["title"]));
                        m_VideoTitle = sContent = sTitle;
                        string invalidChars =
                                 new string(System.IO.Path.GetInvalidFileNameChars());
                        sTitle = Regex.Replace(sTitle,
                             "[" + Regex.Escape(invalidChars) + "]", "");
                    }

                    // Fixed key-to-height mapping: ld is 240, sd is 360, hq is 480, hd is 720 and
                    // hd1080 is 1080. Missing keys leave the string empty, so no row is added for
                    // them.
                    if (Lists.ContainsKey("stream_h264_ld_url"))
                    {
                        sNewURemoteFile240 = Convert.ToString(Lists["stream_h264_ld_url"]);
                    }

                    if (Lists.ContainsKey("stream_h264_sd_url"))
                    {
                        sNewURemoteFile360 = Convert.ToString(Lists["stream_h264_sd_url"]);
                    }

                    if (Lists.ContainsKey("stream_h264_hq_url"))
                    {
                        sNewURemoteFile480 = Convert.ToString(Lists["stream_h264_hq_url"]);
                    }
                    if (Lists.ContainsKey("stream_h264_hd1080_url"))
                    {
                        sNewURemoteFile1080 = Convert.ToString(Lists["stream_h264_hd1080_url"]);
                    }
                    if (Lists.ContainsKey("stream_h264_hd_url"))
                    {
                        sNewURemoteFile720 = Convert.ToString(Lists["stream_h264_hd_url"]);
                    }


                    // Rows go in from highest to lowest height. Each row holds URL, extension,
                    // quality label and height, the same column order the other strategies use for
                    // GetDownloadUrl.
                    if (!string.IsNullOrEmpty(sNewURemoteFile1080))
                    {
                        oTable.Rows.Add(
                                    new object[]
                {
                    sNewURemoteFile1080, "mp4", "hd1080", 1080
                });
                    }

                    if (!string.IsNullOrEmpty(sNewURemoteFile720))
                    {
                        oTable.Rows.Add(
                                    new object[]
                {
                    sNewURemoteFile720, "mp4", "hd720", 720

                });
                    }

                    if (!string.IsNullOrEmpty(sNewURemoteFile480))
                    {
                        oTable.Rows.Add(
                                    new object[]
                {
                   sNewURemoteFile480, "mp4", "large", 480

                });
                    }

                    if (!string.IsNullOrEmpty(sNewURemoteFile360))
                    {
                        oTable.Rows.Add(
                                    new object[]
                {
                    sNewURemoteFile360, "mp4", "medium", 360

                });
                    }

                    if (!string.IsNullOrEmpty(sNewURemoteFile240))
                    {
                        oTable.Rows.Add(
                                    new object[]
                {
                    sNewURemoteFile240, "mp4", "small", 240

                });
                    }
                }
                else {

                    // Second strategy, used only when no info object matched: a JSON object
                    // starting with {"context, taken lazily up to the first "});".
                    regexVideoUrl = "(\\{\"context.*?(\\}\\);))";
                    m = Regex.Match(strSource, regexVideoUrl, RegexOptions.IgnoreCase);
                    string sAppend = "";
                    if (m == null || string.IsNullOrEmpty(m.Value))
                    {
                        // Same object, but ending at the first "};" for pages where it is not
                        // wrapped in a call.
                        regexVideoUrl = "(\\{\"context.*?};)";
                        m = Regex.Match(strSource, regexVideoUrl, RegexOptions.IgnoreCase);
                    }
                    if (m == null || string.IsNullOrEmpty(m.Value))
                    {
                        // Last resort: the object assigned to "config", captured up to but not
                        // including the final "}" of "};". sAppend puts that brace back. For
                        // `config = {"metadata":{"x":1}};`, group 1 is `{"metadata":{"x":1}`, and
                        // appending "}" makes it valid JSON.
                        regexVideoUrl = "config[ ]{0,}=[ ]{0,}(.*?)};";
                        m = Regex.Match(strSource, regexVideoUrl, RegexOptions.IgnoreCase);
                        sAppend = "}";
                    }


                    if (m != null && !string.IsNullOrEmpty(m.Value))
                    {
                        object oVideoLists = MiniJSON.cJson.JsonDecode(m.Groups[1].Value + sAppend);
                        if (oVideoLists != null)
                        {
                            Hashtable Lists = ((Hashtable)oVideoLists);
                            Hashtable htVideoData = null;
                            // Inline metadata is preferred. Otherwise the context may carry a
                            // template URL for fetching it.
                            if (Lists.ContainsKey("metadata"))
                            {
                                htVideoData = (Hashtable)Lists["metadata"];
                            }
                            else if (Lists.ContainsKey("context") && Lists["context"] != null)
                            {
                                string sMetaDataUrl = string.Empty;
                                Hashtable htContext = (Hashtable)Lists["context"];
                                // Fills the template's query placeholders from same-named context
                                // values. For "base/:videoId?embedder=:embedder&locale=:locale",
                                // splitting on "?" and "&" gives the path and two pairs, and the
                                // loop starts at 1 to skip the path. The placeholder ":embedder"
                                // is replaced with the URL-encoded context value, or removed when
                                // that value is null. Placeholders whose names are absent from the
                                // context stay as they are.
                                if (htContext.ContainsKey("metadata_template_url") && htContext["metadata_template_url"] != null)
                                {
                                    sMetaDataUrl = Convert.ToString(htContext["metadata_template_url"]);
                                    if (!string.IsNullOrEmpty(sMetaDataUrl))
                                    {
                                        string[] parameters = sMetaDataUrl.Split(new[] { "?", "&" }, StringSplitOptions.None);
                                        if (parameters != null && parameters.Length > 0)
                                        {
                                            for (int i = 1; i < parameters.Length; i++)
                                            {
                                                string[] _parameters = parameters[i].Split(new[] { "=" }, StringSplitOptions.None);
                                                if (_parameters != null && _parameters.Length > 1 && _parameters[1].StartsWith(":"))
                                                {
                                                    string parmName = _parameters[1].Substring(1);
                                                    if (htContext.ContainsKey(parmName))
                                                    {
                                                        if (htContext[parmName] != null)
                                                        {
                                                            string value = System.Web.HttpUtility.UrlEncode(Convert.ToString(htContext[parmName]));
                                                            // String.Replace swaps every occurrence of the
                                                            // placeholder, not just the one in this parameter.
                                                            sMetaDataUrl = sMetaDataUrl.Replace(_parameters[1], value);
                                                        }
                                                        else
                                                        {
                                                            sMetaDataUrl = sMetaDataUrl.Replace(_parameters[1], string.Empty);
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }

                                }
                                if (!string.IsNullOrEmpty(sMetaDataUrl))
                                {
                                    // The path placeholder is not a query parameter, so it is
                                    // filled separately with the id parsed from the page address.
                                    sMetaDataUrl = sMetaDataUrl.Replace(":videoId", sVideoId);
                                    // Fetches the metadata JSON with a desktop browser user agent,
                                    // and a non-empty reply is decoded into the metadata table.
                                    string jsonMetaString = GetStringFromUrl(sMetaDataUrl, "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0");
                                    if (!string.IsNullOrEmpty(jsonMetaString))
                                    {
                                        object oVideoMetaData = MiniJSON.cJson.JsonDecode(jsonMetaString);
                                        if (oVideoMetaData != null)
                                        {
                                            htVideoData = (Hashtable)oVideoMetaData;
                                        }
                                    }
                                }
                            }
                            // When neither inline nor template metadata produced a table, the
                            // fixed metadata address built from the video id is tried.
                            if (htVideoData == null)
                            {
                                string sMetaDataUrl = "https://www.dailymotion.com/player/metadata/video/" + sVideoId;
                                string jsonMetaString = GetStringFromUrl(sMetaDataUrl, "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0");
                                if (!string.IsNullOrEmpty(jsonMetaString))
                                {
                                    object oVideoMetaData = MiniJSON.cJson.JsonDecode(jsonMetaString);
                                    if (oVideoMetaData != null)
                                    {
                                        htVideoData = (Hashtable)oVideoMetaData;
                                    }
                                }
                            }
                            if (htVideoData != null)
                            {
                                // Clearing sContent makes the metadata title always replace the
                                // page title, since the emptiness check just below then always
                                // passes.
                                sContent = string.Empty;
                                if (htVideoData.ContainsKey("title") && string.IsNullOrEmpty(sContent))
                                {
                                    // The direct cast expects a string title, and a different JSON
                                    // type would throw into the outer catch.
                                    string tempTitle = (string)htVideoData["title"];
                                    // The same default-encoding to UTF-8 reinterpretation as the
                                    // page title, applied before HTML decoding.
                                    byte[] bytes = Encoding.Default.GetBytes(tempTitle);
                                    tempTitle = Encoding.UTF8.GetString(bytes);
                                    sTitle = HttpUtility.HtmlDecode(tempTitle);
                                    m_VideoTitle = sContent = sTitle;
                                    string invalidChars =
                                             new string(System.IO.Path.GetInvalidFileNameChars());
                                    sTitle = Regex.Replace(sTitle,
                                         "[" + Regex.Escape(invalidChars) + "]", "");
                                }
                                // A single poster URL takes precedence over the sized poster map.
                                if (htVideoData.ContainsKey("poster_url") && htVideoData["poster_url"] != null)
                                {

                                    m_ImagePath = Convert.ToString(htVideoData["poster_url"]);
                                }
                                // Runs only while m_ImagePath is still empty, which includes a
                                // value set before this method. It then takes the smallest
                                // available size, checking keys from "60" up to "1080" and
                                // stopping at the first non-null one.
                                if (string.IsNullOrEmpty(m_ImagePath) && htVideoData.ContainsKey("posters") && htVideoData["posters"] != null)
                                {
                                    Hashtable htPosters = (Hashtable)htVideoData["posters"];
                                    if (htPosters.ContainsKey("60") && htPosters["60"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["60"]);
                                    }
                                    else if (htPosters.ContainsKey("120") && htPosters["120"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["120"]);
                                    }
                                    else if (htPosters.ContainsKey("180") && htPosters["180"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["180"]);
                                    }
                                    else if (htPosters.ContainsKey("240") && htPosters["240"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["240"]);
                                    }
                                    else if (htPosters.ContainsKey("360") && htPosters["360"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["360"]);
                                    }
                                    else if (htPosters.ContainsKey("480") && htPosters["480"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["480"]);
                                    }
                                    else if (htPosters.ContainsKey("720") && htPosters["720"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["720"]);
                                    }
                                    else if (htPosters.ContainsKey("1080") && htPosters["1080"] != null)
                                    {
                                        m_ImagePath = Convert.ToString(htPosters["1080"]);
                                    }
                                }
                                // "qualities" maps a label to a list of source objects with a
                                // "url". Numeric labels become direct MP4 rows, and "auto"
                                // supplies the HLS master playlist.
                                if (htVideoData.ContainsKey("qualities"))
                                {
                                    string sHlsUrl = string.Empty;
                                    foreach (DictionaryEntry item in (Hashtable)htVideoData["qualities"])
                                    {
                                        string key = (string)item.Key;
                                        int iInt = 0;
                                        string sKeyString = string.Empty;
                                        bool bIsHls = false;
                                        // Only these labels are recognised, and "380" is stored as
                                        // medium with height 380. Any other key leaves iInt at 0
                                        // and bIsHls false, so it is skipped.
                                        switch (key)
                                        {
                                            case "240":
                                                {
                                                    iInt = 240; ;
                                                    sKeyString = "small";
                                                    break;
                                                }
                                            case "380":
                                                {
                                                    iInt = 380;
                                                    sKeyString = "medium";
                                                    break;
                                                }
                                            case "480":
                                                {
                                                    iInt = 480;
                                                    sKeyString = "large";
                                                    break;
                                                }
                                            case "720":
                                                {
                                                    iInt = 720;
                                                    sKeyString = "hd720";
                                                    break;
                                                }
                                            case "1080":
                                                {
                                                    iInt = 1080;
                                                    sKeyString = "hd1080";
                                                    break;
                                                }
                                            case "auto":
                                                {
                                                    bIsHls = true;
                                                    break;
                                                }
                                        }
                                        if (iInt > 0 || bIsHls)
                                        {
                                            string sUrl = string.Empty;
                                            // When a label lists several sources, the last one
                                            // with a url wins. Hashtable enumeration order is
                                            // unspecified, so row order across labels can vary.
                                            foreach (Hashtable htItem in (ArrayList)item.Value)
                                            {
                                                if (htItem.ContainsKey("url") && htItem["url"] != null)
                                                {
                                                    if (bIsHls)
                                                    {
                                                        sHlsUrl = Convert.ToString(htItem["url"]);

                                                    }
                                                    else
                                                    {
                                                        sUrl = Convert.ToString(htItem["url"]);
                                                    }
                                                }
                                            }
                                            if (!string.IsNullOrEmpty(sUrl))
                                            {
                                                oTable.Rows.Add(
                                                            new object[]
                                        {
                                    sUrl, "mp4", sKeyString, iInt

                                        });
                                            }
                                        }
                                    }
                                    // HLS path: the master playlist is fetched and its variants
                                    // are indexed by quality label.
                                    if (!string.IsNullOrEmpty(sHlsUrl))
                                    {
                                        string sResult = GetStringFromUrl(sHlsUrl, string.Empty);
                                        if (!string.IsNullOrEmpty(sResult))
                                        {
                                            // Quality label to variant playlist URL. For duplicate
                                            // labels, the first variant listed is kept.
                                            Dictionary<string, string> dicVideoQualityList = new Dictionary<string, string>();
                                            // The extremes are kept as strings and converted for
                                            // each comparison. The maximum starts at "0", so any
                                            // positive height replaces it.
                                            string sMaxResolution = "0", sMinResolution = Convert.ToString(5000);
                                            string sBestAvl = "";
                                            // Lines are lower-cased for matching, but variant URIs
                                            // are read from sResultLines itself, so their case is
                                            // kept.
                                            string[] sResultLines = sResult.Split(new[] { "\n" }, StringSplitOptions.None);
                                            for (int i = 0; i < sResultLines.Length; i++)
                                            {
                                                string lineItem = sResultLines[i];
                                                if (!string.IsNullOrEmpty(lineItem))
                                                {
                                                    lineItem = lineItem.ToLower();
                                                    if (lineItem.StartsWith("#") && lineItem.Contains("resolution"))
                                                    {
                                                        // On
                                                        // "#ext-x-stream-inf:bandwidth=800000,resolution=640x360,codecs=..."
                                                        // group 1 is "640", group 2 is "360", and group 3 is
                                                        // the "," that ends the height.
                                                        regexVideoUrl = @"resolution=(.*?)x(.*?)(\W|$)";
                                                        Match mHlsResolution = Regex.Match(lineItem, regexVideoUrl, RegexOptions.IgnoreCase);
                                                        if (mHlsResolution != null && !string.IsNullOrEmpty(mHlsResolution.Value) && mHlsResolution.Groups.Count > 2)
                                                        {
                                                            string iResolution = mHlsResolution.Groups[2].Value;
                                                            // The URI line that follows a stream-info tag is
                                                            // consumed here, and the loop's own increment then
                                                            // moves past it.
                                                            i++;
                                                            string sUrlForResolution = sResultLines[i];
                                                            // Height to label thresholds: 360 is medium, since
                                                            // it is over 240 but not over 360; 480 is large; 720
                                                            // is hd720; 1080 is hd1080; 1440 is highres and 2160
                                                            // is 4k. A height of 0 or less gets the empty label.
                                                            int nHeight = Convert.ToInt32(iResolution);
                                                            string sMp4Res = string.Empty;
                                                            if (nHeight > 2160)
                                                            {
                                                                sMp4Res = "8k";
                                                            }
                                                            else if (nHeight > 1440)
                                                            {
                                                                sMp4Res = "4k";
                                                            }
                                                            else if (nHeight > 1080)
                                                            {
                                                                sMp4Res = "highres";
                                                            }
                                                            else if (nHeight > 720)
                                                            {
                                                                sMp4Res = "hd1080";
                                                            }
                                                            else if (nHeight > 540)
                                                            {
                                                                sMp4Res = "hd720";
                                                            }
                                                            else if (nHeight > 360)
                                                            {
                                                                sMp4Res = "large";
                                                            }
                                                            else if (nHeight > 240)
                                                            {
                                                                sMp4Res = "medium";
                                                            }
                                                            else if (nHeight > 0)
                                                            {
                                                                sMp4Res = "small";
                                                            }
                                                            else
                                                            {
                                                                sMp4Res = string.Empty;
                                                            }
                                                            if (!dicVideoQualityList.ContainsKey(sMp4Res))
                                                            {
                                                                dicVideoQualityList.Add(sMp4Res, sUrlForResolution);
                                                            }

                                                            // Tracks the tallest variant and its label, which
                                                            // become the fallback choice as sBestAvl.
                                                            if (Convert.ToInt32(iResolution) > Convert.ToInt32(sMaxResolution))
                                                            {
                                                                sMaxResolution = iResolution;
                                                                sBestAvl = sMp4Res;
                                                            }
                                                            if (Convert.ToInt32(iResolution) < Convert.ToInt32(sMinResolution))
                                                            {
                                                                sMinResolution = iResolution;
                                                            }
                                                        }
                                                    }


                                                }
                                            }
                                            string sMainDataUrl = sHlsUrl.Substring(0, sHlsUrl.LastIndexOf("/"));
                                            string sHlsQualityAvailable = string.Empty;
                                            // The requested quality with spaces removed, and
                                            // lower-cased below, so "HD 720" is compared as
                                            // "hd720".
                                            if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                                            {
                                                m_QualityWithoutSpace = m_Quality;
                                                m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                                            }
                                            string sSelectedQuality = m_QualityWithoutSpace.ToLower();
                                            // With only one variant, or when the request equals
                                            // sBestAvailable, the tallest label is used. Otherwise
                                            // the requested label is looked up as is.
                                            if (dicVideoQualityList.Count == 1 || sSelectedQuality == sBestAvailable)
                                            {
                                                sHlsQualityAvailable = sBestAvl;
                                            }
                                            else
                                            {
                                                sHlsQualityAvailable = sSelectedQuality;
                                            }

                                            string sSelectedHlsUrl = string.Empty;
                                            if (dicVideoQualityList.ContainsKey(sHlsQualityAvailable))
                                            {
                                                sSelectedHlsUrl = dicVideoQualityList[sHlsQualityAvailable];
                                            }
                                            if (string.IsNullOrEmpty(sSelectedHlsUrl))
                                            {
                                                // The labels above hd1080 only fall back to hd1080.
                                                // Any other missing label falls back to the best
                                                // variant in the playlist.
                                                if (sHlsQualityAvailable == "8k" || sHlsQualityAvailable == "4k" || sHlsQualityAvailable == "highres")
                                                {
                                                    if (dicVideoQualityList.ContainsKey("hd1080"))
                                                    {
                                                        sSelectedHlsUrl = dicVideoQualityList["hd1080"];
                                                    }
                                                }
                                                else if (dicVideoQualityList.ContainsKey(sBestAvl))
                                                {
                                                    sSelectedHlsUrl = dicVideoQualityList[sBestAvl];
                                                }
                                            }
                                            // The chosen variant playlist URL is fetched, and its
                                            // directory is the base for relative segment names.
                                            string sVideoData = sSelectedHlsUrl;
                                            // When no variant was selected, LastIndexOf returns
                                            // -1, Substring throws, and the outer catch reports
                                            // the error.
                                            sMainDataUrl = sSelectedHlsUrl.Substring(0, sSelectedHlsUrl.LastIndexOf("/"));
                                            string[] sResults = GetStringFromUrl(sVideoData, string.Empty).Split(new[] { "\n" }, StringSplitOptions.None);
                                            iHlsCount = 0;
                                            for (int i = 0; i < sResults.Length; i++)
                                            {
                                                string lineItem = sResults[i];
                                                if (!string.IsNullOrEmpty(lineItem))
                                                {
                                                    lineItem = lineItem.ToLower();
                                                    // Each #EXTINF tag is followed by the segment URI,
                                                    // which is taken from the original-case lines.
                                                    if (lineItem.StartsWith("#extinf"))
                                                    {
                                                        i++;
                                                        string iUrl = sResults[i];
                                                        string bUrl = sMainDataUrl;
                                                        string iNewUrl = string.Empty;
                                                        if (iUrl.StartsWith("/"))
                                                        {
                                                            Uri myUri = new Uri(bUrl);
                                                            bUrl = "https://" + myUri.Host;
                                                            iNewUrl = bUrl + iUrl;
                                                        }
                                                        else
                                                        {
                                                            iNewUrl = bUrl + "/" + iUrl;
                                                        }
                                                        // Keys follow playlist order from 0, so the
                                                        // multipart downloader can rely on them for
                                                        // sequence.
                                                        dicHlsUrl.Add(iHlsCount, iNewUrl);
                                                        ++iHlsCount;
                                                    }
                                                }
                                            }
                                            --iHlsCount;

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Direct rows take priority, and HLS segments are used only when no row was added
                // by any strategy.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string sDownloadUrl = string.Empty, sExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        m_QualityWithoutSpace.ToLower();
                        // GetDownloadUrl picks the row for the requested quality and sets sExt
                        // through the ref argument. An empty result means that quality is missing.
                        sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExt);
                    }
                    // Retries only when something subscribes to QualityNotAvailable. The handler
                    // may change m_QualityWithoutSpace through ref, and the new value is stripped
                    // of spaces and looked up once more.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception exp =
                                new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, exp);
                            return;
                        }
                    }

                    // The file name is the stripped title, an underscore, the quality label and
                    // sExt, under m_Location. For example, title "My clip" and quality "hd720"
                    // give "My clip_hd720" followed by the extension. GetUniqueFileName then
                    // avoids clashing with existing files.
                    sTitle = Path.Combine(m_Location, sTitle + "_" + m_QualityWithoutSpace + sExt);
                    sTitle = GetUniqueFileName(sTitle);
                    m_DownloadUrl = sDownloadUrl;
                    // When resuming with a stored file name, that name is kept so the partial file
                    // is continued. Otherwise the new unique name is stored in both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sTitle;
                    }
                    m_VideoTitle = sContent;
                    // The state is set and saved before listeners hear of the start and before
                    // Start runs, so the persisted details already describe this download.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this,
                                           sContent, m_ImagePath);
                    Start();
                }
                else if (dicHlsUrl.Count > 0)
                {
                    // An HLS download is always named title plus ".mp4", with no quality suffix.
                    string sTitArr = string.Empty;
                    sTitArr = Path.Combine(m_Location, sTitle + ".mp4");
                    sTitArr = GetUniqueFileName(sTitArr);
                    // No single download URL exists for segmented video, because the segment map
                    // is passed straight to StartDownloadMultipartVideo.
                    m_DownloadUrl = string.Empty;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sTitArr;
                    }
                    m_VideoTitle = sContent;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this,
                                           sContent, m_ImagePath);
                    StartDownloadMultipartVideo(dicHlsUrl);
                }
                else
                {
                    // Reached when no strategy produced a row or a segment.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception exp =
                        new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, exp);
                }
            }
            catch (Exception exp)
            {
                // Parsing or network errors from metadata and playlist fetches end here, and are
                // logged, marked as failed, reported and saved.
                oErrorLog.Write("StartDownloadDailyMotion", exp.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exp);
                SaveDetail();
            }
            #endregion
        }
        /// <summary>
        /// Reads the page at m_Videourl and takes URL-encoded JSON from a "mediadata=" parameter
        /// inside an "if !IE" conditional comment. Its "MP4" entry becomes a large 480 row and
        /// "highDefinitionMP4" an hd720 row, each URL carrying an access key as a query parameter.
        /// The download-start steps are the same as in the Dailymotion method.
        /// </summary>
        private void StartDownloadMetacafe_old()
        {
            // Group 1 runs from "mediadata=" to the next "&". Because Singleline is used, the part
            // before it may span lines.
            string regEx = "<!--\\[if !IE\\]>.*?mediadata=(.*?)&";
            string sTitle = string.Empty;
            #region Get HTML Source
            try
            {
                HttpWebRequest request = null;
                HttpWebResponse response = null;


                request = (HttpWebRequest)WebRequest.Create(m_Videourl);
                request.UserAgent = "Mozilla/5.0";
                if (m_UseProxy)
                {
                    System.Net.WebProxy proxy = new System.Net.WebProxy(m_Address, m_Port);
                    request.Proxy = proxy;
                }
                else
                {
                    request.Proxy = null;
                }

                // This call is made on the request address in the same position as in the
                // Dailymotion fetch.
                Program.DoNotUnEscape(request.Address);


                response = (HttpWebResponse)request.GetResponse();

                strSource = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception exp)
            {
                // Fetch failures are logged, marked as failed, reported and saved before
                // returning, so stale strSource is never parsed.
                oErrorLog.Write("StartDownloadMetacafe|DownloadString", exp.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exp);
                SaveDetail();
                return;
            }
            #endregion

            #region Work with Data
            try
            {

                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;
                string sContent = string.Empty;



                Match m = Regex.Match(strSource, regEx,
                           RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (m != null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count > 1)
                {
                    string sDataType = m.Groups[1].Value;
                    string sDecodedText = string.Empty;
                    if (!string.IsNullOrEmpty(sDataType))
                    {
                        // The captured parameter is URL-encoded and is decoded before being parsed
                        // as JSON.
                        sDecodedText = HttpUtility.UrlDecode(sDataType);
                    }
                    if (!string.IsNullOrEmpty(sDecodedText))
                    {
                        // The cast expects a JSON object. Another top-level type throws into the
                        // catch below.
                        Hashtable htVideoData = (Hashtable)MiniJSON.cJson.JsonDecode(sDecodedText);
                        if (htVideoData != null)
                        {
                            // The title comes from the name="title" meta tag, and a missing tag
                            // leaves it empty because a Match is always returned.
                            m = Regex.Match(strSource, "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}(>|/>)",
                                RegexOptions.IgnoreCase);
                            if (m != null)
                            {
                                sTitle = HttpUtility.HtmlDecode(m.Groups[1].ToString());
                                m_VideoTitle = sContent = sTitle;
                                string invalidChars =
                                         new string(System.IO.Path.GetInvalidFileNameChars());
                                sTitle = Regex.Replace(sTitle,
                                     "[" + Regex.Escape(invalidChars) + "]", "");
                            }
                            string sUrl480 = string.Empty;
                            string sUrl720 = string.Empty;
                            if (htVideoData.ContainsKey("MP4"))
                            {
                                Hashtable oMp4Data = (Hashtable)htVideoData["MP4"];
                                string sMedaiUrl1 = string.Empty;
                                string sKey1 = string.Empty;
                                string sKeyName1 = string.Empty;
                                if (oMp4Data.ContainsKey("mediaURL"))
                                {
                                    sMedaiUrl1 = Convert.ToString(oMp4Data["mediaURL"]);
                                }
                                // A direct "key" value is used with an empty parameter name.
                                // Otherwise the "access" list is scanned, and the last entry
                                // having both "key" and "value" supplies the name and value.
                                if (oMp4Data.ContainsKey("key"))
                                {
                                    sKey1 = Convert.ToString(oMp4Data["key"]);
                                }
                                else if (oMp4Data.ContainsKey("access"))
                                {
                                    ArrayList tmp_1 = (ArrayList)oMp4Data["access"];
                                    if (tmp_1.Count > 0)
                                    {
                                        foreach (var dataItem in tmp_1)
                                        {
                                            if (dataItem != null)
                                            {
                                                Hashtable htkeyVal = (Hashtable)dataItem;
                                                if (htkeyVal.ContainsKey("key") && htkeyVal.ContainsKey("value"))
                                                {
                                                    sKey1 = Convert.ToString(htkeyVal["value"]);
                                                    sKeyName1 = Convert.ToString(htkeyVal["key"]);
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(sMedaiUrl1) && !string.IsNullOrEmpty(sKey1))
                                {
                                    // Placeholder order is URL, then name, then value. URL
                                    // "a/b.mp4" with name "k" and value "v" gives "a/b.mp4?k=v",
                                    // while a direct key gives "a/b.mp4?=v".
                                    sUrl480 = string.Format("{0}?{2}={1}", sMedaiUrl1, sKey1, sKeyName1);
                                    oTable.Rows.Add(
                                    new object[]
                                    {
                                    sUrl480, "mp4", "large", 480

                                    });
                                }
                            }

                            // The high-definition entry is handled the same way and produces the
                            // hd720 row.
                            if (htVideoData.ContainsKey("highDefinitionMP4"))
                            {
                                Hashtable oMp4Data = (Hashtable)htVideoData["highDefinitionMP4"];
                                string sMedaiUrl1 = string.Empty;
                                string sKey1 = string.Empty;
                                string sKeyName1 = string.Empty;
                                if (oMp4Data.ContainsKey("mediaURL"))
                                {
                                    sMedaiUrl1 = Convert.ToString(oMp4Data["mediaURL"]);
                                }
                                if (oMp4Data.ContainsKey("key"))
                                {
                                    sKey1 = Convert.ToString(oMp4Data["key"]);
                                }
                                else if (oMp4Data.ContainsKey("access"))
                                {
                                    ArrayList tmp_1 = (ArrayList)oMp4Data["access"];
                                    if (tmp_1.Count > 0)
                                    {
                                        foreach (var dataItem in tmp_1)
                                        {
                                            if (dataItem != null)
                                            {
                                                Hashtable htkeyVal = (Hashtable)dataItem;
                                                if (htkeyVal.ContainsKey("key") && htkeyVal.ContainsKey("value"))
                                                {
                                                    sKey1 = Convert.ToString(htkeyVal["value"]);
                                                    sKeyName1 = Convert.ToString(htkeyVal["key"]);
                                                }
                                            }
                                        }
                                    }
                                }

                                if (!string.IsNullOrEmpty(sMedaiUrl1) && !string.IsNullOrEmpty(sKey1))
                                {
                                    sUrl720 = string.Format("{0}?{2}={1}", sMedaiUrl1, sKey1, sKeyName1);
                                    oTable.Rows.Add(
                                      new object[]
                                    {
                                    sUrl720, "mp4", "hd720", 720

                                    });
                                }
                            }
                            htVideoData.Clear();
                            htVideoData = null;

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

                    string sDownloadUrl = string.Empty, sExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With a single row, that row is used whatever quality was requested. Its
                        // label replaces m_QualityWithoutSpace, so the file name shows what is
                        // actually downloaded, and sExt is built as "." plus the row's extension.
                        if (oTable.Rows.Count == 1)
                        {
                            sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string sQuality = m_QualityWithoutSpace.ToLower();
                            // With both rows present, high requests map to hd720 and low ones to
                            // large, since only those two labels can exist. Any other request is
                            // looked up as given.
                            if (sQuality == "highres" || sQuality == "hd1080" || sQuality == "hd720")
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, "hd720", ref sExt);
                            }
                            else if (sQuality == "large" || sQuality == "medium" || sQuality == "small")
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, "large", ref sExt);
                            }
                            else
                            {
                                sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExt);
                            }
                        }
                    }
                    // Same retry as the Dailymotion method: subscribers may change the quality
                    // through ref, and the stripped value is looked up once more.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception exp =
                                new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, exp);
                            return;
                        }
                    }
                    // Builds the title_quality plus extension path under m_Location and makes it
                    // unique.
                    sTitle = Path.Combine(m_Location, sTitle + "_" + m_QualityWithoutSpace + sExt);
                    sTitle = GetUniqueFileName(sTitle);
                    m_DownloadUrl = sDownloadUrl;
                    // A resumed download keeps its stored file name, and a new one records the
                    // fresh unique name.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sTitle;
                    }
                    m_VideoTitle = sContent;
                    // The state is saved before DownloadStartedHandler fires and before Start
                    // runs.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this,
                                           sContent, m_ImagePath
                        );
                    Start();
                }


            }
            catch (Exception exp)
            {
                // A parsing failure here is only logged, with state and handlers left unchanged.
                // The same holds when no row was found, since the method then ends without raising
                // anything.
                oErrorLog.Write("StartDownloadMetacafe", exp.Message);
            }
            #endregion
        }
    }
}
