/*
 * Resolves a downloadable MP4 address, a title and a preview image for Bitchute, RUTV and OK.ru
 * pages, then starts the shared download. Each method fetches the page and pulls candidate streams
 * out of it into the shared oTable. In oTable, column 0 holds the URL, column 1 the format and
 * column 2 the quality label. The methods then pick one row, build a unique target path from the
 * cleaned title and quality, record the result in member fields and call SaveDetail. Finally they
 * raise the started event and call Start, which reads those fields. Failures set m_DownloadState
 * to ErrorOccured and raise the error event instead.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Downloads a Bitchute video. The page is fetched into the member strSource, one source
        /// URL is taken from the player markup, and the shared selection, naming and start sequence
        /// runs. The method returns early if ShouldContinue reports false.
        /// </summary>
        private void StartDownloadBitchute()
        {
            // The gate runs before any network work, so a stopped or cancelled download issues no
            // request at all.
            if (!ShouldContinue())
                return;
            string strTitle = string.Empty;            
            HttpWebRequest oWebRequest = null;
            HttpWebResponse oWebResponse = null;
            try
            {
                // m_Videourl is requested as given; the response body is the page HTML that all
                // later pattern matching reads.
                oWebRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                if (m_UseProxy)
                {
                    WebProxy oWebProxy = new WebProxy(m_Address, m_Port);
                    oWebRequest.Proxy = oWebProxy;                
                }
                else
                {
                    // Setting Proxy to null makes the request go out directly, without the
                    // machine's default proxy settings.
                    oWebRequest.Proxy = null;
                }
                oWebRequest.UserAgent = "Mozilla/5.0";
                //To restrict .NET from unescaping a specific URL
                Program.DoNotUnEscape(oWebRequest.Address);
                // The whole body is decoded with Encoding.Default and stored in the member
                // strSource, not a local, so later steps share the page text through that field.
                oWebResponse = (HttpWebResponse)oWebRequest.GetResponse();
                strSource = new StreamReader(oWebResponse.GetResponseStream(), Encoding.Default).ReadToEnd();              
            }
            catch (Exception ex)
            {
                // A failed fetch is logged under a "method|step" tag, marked ErrorOccured,
                // reported and persisted. The method then returns, so parsing never runs.
                oErrorLog.Write("StartDownloadBitchute|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;               
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }
            try
            {
                // If the state already reads ErrorOccured, the method stops here without parsing
                // or touching oTable.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;               
                string strVideoTitle = string.Empty;

                if (!string.IsNullOrEmpty(strSource))
                {
                    // Singleline lets ".*?" cross line breaks, so group 1 is everything from the
                    // first id="player" up to the nearest closing video tag.
                    string strVideoPattern = "id=\"player\"(.*?)</video>";
                    Match oVideoMatch = Regex.Match(strSource, strVideoPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oVideoMatch != null && !string.IsNullOrEmpty(oVideoMatch.Value) && oVideoMatch.Groups.Count > 1)
                    {
                        string strFileClip = oVideoMatch.Groups[1].Value;
                        // Inside that block only the first source tag's src value is used; any
                        // further sources are ignored.
                        strVideoPattern = "<source.*?src=\"(.*?)\"";
                        oVideoMatch = Regex.Match(strFileClip, strVideoPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (oVideoMatch != null && !string.IsNullOrEmpty(oVideoMatch.Value) && oVideoMatch.Groups.Count > 1)
                        {
                            string videoUrl = oVideoMatch.Groups[1].Value;
                            // Exactly one row is added, always labelled mp4 and "large", so this
                            // page type always reaches the single-row branch below.
                            AddToDownloadTable(oTable, videoUrl, "mp4", "large");
                        }
                    }
                }

                // The title is only looked up when at least one stream was found; otherwise
                // strVideoTitle stays empty.
                if (oTable.Rows.Count > 0)
                {
                    // Title sources are tried in order: a meta name="title" tag, then the title
                    // element, then a meta name="og:title" tag. A later pattern is used only when
                    // the earlier one matched nothing.
                    string strTitlePattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    Match oMatch = Regex.Match(strSource, strTitlePattern, RegexOptions.IgnoreCase);
                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                    {
                        oMatch = Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }
                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                    {
                        oMatch = Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        strVideoTitle = oMatch.Groups[1].Value;
                        //convert UTF-8 byte-data to UTF-8 chatacter string 
                        Byte[] bytes = Encoding.Default.GetBytes(strVideoTitle);
                        strVideoTitle = Encoding.UTF8.GetString(bytes);
                        // After the byte reinterpretation, the title is URL-decoded and
                        // HTML-decoded. Pipe characters are then removed and surrounding
                        // whitespace trimmed.
                        strVideoTitle = DecodedUrl(strVideoTitle);
                        strVideoTitle = HttpUtility.HtmlDecode(strVideoTitle);
                        strVideoTitle = strVideoTitle.Replace("|", string.Empty);
                        strVideoTitle = strVideoTitle.Trim();
                    }
                }

                if (!string.IsNullOrEmpty(strVideoTitle))
                {
                    // HtmlDecode is run a second time, so doubly escaped entities such as
                    // "&amp;amp;" end up as "&".
                    strTitle = HttpUtility.HtmlDecode(strVideoTitle);
                    // m_VideoTitle keeps the readable title for display. strTitle becomes the
                    // file-system form in the next step.
                    m_VideoTitle = strVideoTitle = strTitle;
                    string reInvStr = new string(Path.GetInvalidFileNameChars());
                    // Every character from Path.GetInvalidFileNameChars is removed. For example,
                    // on Windows "News: A/B" becomes "News AB". An empty result would leave the
                    // file name starting with the underscore added below.
                    strTitle = Regex.Replace(strTitle, "[" + Regex.Escape(reInvStr) + "]", string.Empty);
                }

                // The regex accepts either property= or name= with exactly one space before each
                // attribute; group 2 is the image address passed with the started event.
                Match match = match = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 2)
                {
                    // If no og:image tag matches, m_ImagePath keeps whatever value it already
                    // held.
                    m_ImagePath = match.Groups[2].ToString();
                }


                if (oTable.Rows.Count > 0)
                {
                    // Only when no quality has been chosen yet is it seeded from m_Quality with
                    // spaces stripped, e.g. "HD 720" becomes "HD720".
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string strURl = string.Empty;
                    string strFormat = string.Empty;
                    // With exactly one row, that row decides everything. Its URL is used, its
                    // quality label replaces the user's choice, and its format becomes the
                    // extension, e.g. "large" and ".mp4".
                    if (oTable.Rows.Count > 0 && oTable.Rows.Count == 1)
                    {
                        strURl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                        m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                        strFormat = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);                        
                    }

                    // With several rows, strURl is still empty here. If anyone subscribes to
                    // QualityNotAvailable, the handler may rewrite m_QualityWithoutSpace through
                    // the ref argument. GetDownloadUrl then looks up that label and fills
                    // strFormat.
                    if (string.IsNullOrEmpty(strURl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strURl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormat);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            return;
                        }
                    }
                    // Builds the target path. For example, location "C:\Videos", title "My Clip",
                    // quality "large" and format ".mp4" give "C:\Videos\My Clip_large.mp4", which
                    // then passes through GetUniqueFileName.
                    strTitle = Path.Combine(m_Location, strTitle + "_" + m_QualityWithoutSpace + strFormat);
                    strTitle = GetUniqueFileName(strTitle);
                    m_DownloadUrl = strURl;

                    // When resuming with a file name already recorded, that earlier name is kept
                    // so the download continues into the same file. Otherwise the new path is
                    // stored in both m_FileName and m_DownloadFileName.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strTitle;
                    }
                    m_VideoTitle = strVideoTitle;
                    // The state is set to Downloading and persisted by SaveDetail before the
                    // started event is raised and Start is called. Start works from m_DownloadUrl
                    // and m_FileName set just above.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strVideoTitle, m_ImagePath);
                    //Download file
                    Start();
                }
                else
                {
                    // No stream was found on the page, so a localized generic error is raised.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Parse errors here are logged, the state is set to ErrorOccured and the error
                // event is raised.
                oErrorLog.Write("StartDownloadBitchute", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        /// <summary>
        /// Downloads a RUTV video using the same fetch, title, naming and start steps as the
        /// Bitchute method. Here, stream URLs come from the JSON state object embedded in the page
        /// script.
        /// </summary>
        private void StartDownloadRutv()
        {
            if (!ShouldContinue())
                return;
            string strTitle = string.Empty;
            HttpWebRequest oWebRequest = null;
            HttpWebResponse oWebResponse = null;
            try
            {
                // The request setup, proxy choice and Encoding.Default read match the Bitchute
                // method; the body again lands in the member strSource.
                oWebRequest = (HttpWebRequest)WebRequest.Create(m_Videourl);
                if (m_UseProxy)
                {
                    WebProxy oWebProxy = new WebProxy(m_Address, m_Port);
                    oWebRequest.Proxy = oWebProxy;
                }
                else
                {
                    oWebRequest.Proxy = null;
                }
                oWebRequest.UserAgent = "Mozilla/5.0";
                //To restrict .NET from unescaping a specific URL
                Program.DoNotUnEscape(oWebRequest.Address);
                oWebResponse = (HttpWebResponse)oWebRequest.GetResponse();
                strSource = new StreamReader(oWebResponse.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // The log tag names this method, so fetch failures can be told apart from parse
                // failures logged below.
                oErrorLog.Write("StartDownloadRutv|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;                
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }
            try
            {
                // If the state already reads ErrorOccured, the method returns before any parsing.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;              
                
                string strVideoTitle = string.Empty;
                if (!string.IsNullOrEmpty(strSource))
                {
                    // Captures the body of the object assigned to window.__NUXT__. The lazy
                    // capture ends at the first "};" after the assignment, and Singleline lets it
                    // span lines.
                    string movieFile = "window.__NUXT__[ ]{0,}=[ ]{0,}{(.*?)};";
                    Match oMoveFileMatch = Regex.Match(strSource, movieFile, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMoveFileMatch != null && !string.IsNullOrEmpty(oMoveFileMatch.Value) && oMoveFileMatch.Groups.Count > 1)
                    {
                        string strFileClip = oMoveFileMatch.Groups[1].Value;
                        if (!string.IsNullOrEmpty(strFileClip))
                        {
                            // The outer braces were outside the capture group, so they are added
                            // back before decoding. The decoded root is treated as a Hashtable.
                            object o = cJson.JsonDecode("{" + strFileClip + "}");
                            if (o != null)
                            {
                                Hashtable ht = (Hashtable)o;
                                if (ht.ContainsKey("data") && ht["data"] != null)
                                {
                                    // The casts assume data is a JSON array of objects; any other
                                    // shape throws, and the outer catch reports it.
                                    ArrayList arrVideo = (ArrayList)ht["data"];
                                    for (int arr = 0; arr < arrVideo.Count; arr++)
                                    {
                                        Hashtable htChild = (Hashtable)arrVideo[arr];
                                        if (htChild.ContainsKey("video") && htChild["video"] != null)
                                        {
                                            Hashtable htvideo = (Hashtable)htChild["video"];
                                            if (htvideo.ContainsKey("url") && htvideo["url"] != null)
                                            {
                                                string videoUrl = Convert.ToString(htvideo["url"]);
                                                // Every row gets the same mp4 and "large" labels.
                                                // Several matching elements therefore produce
                                                // several identical-quality rows, which sends
                                                // selection to the QualityNotAvailable path.
                                                AddToDownloadTable(oTable, videoUrl, "mp4", "large");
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
                    string strTitlePattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    Match oMatch = Regex.Match(strSource, strTitlePattern, RegexOptions.IgnoreCase);
                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                    {
                        oMatch = Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }                    
                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                    {
                        // This fallback also accepts a title element that carries attributes,
                        // which the plain pattern above does not match.
                        oMatch = Regex.Match(strSource, "<title.*?>(.*?)</title>", RegexOptions.IgnoreCase);
                    }
                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                    {
                        oMatch = Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        strVideoTitle = oMatch.Groups[1].Value;
                        //convert UTF-8 byte-data to UTF-8 chatacter string 
                        Byte[] bytes = Encoding.Default.GetBytes(strVideoTitle);
                        strVideoTitle = Encoding.UTF8.GetString(bytes);
                        strVideoTitle = DecodedUrl(strVideoTitle);
                        strVideoTitle = HttpUtility.HtmlDecode(strVideoTitle);
                        strVideoTitle = strVideoTitle.Replace("|", string.Empty);
                        strVideoTitle = strVideoTitle.Trim();
                    }
                }

                if (!string.IsNullOrEmpty(strVideoTitle))
                {
                    strTitle = HttpUtility.HtmlDecode(strVideoTitle);
                    m_VideoTitle = strVideoTitle = strTitle;
                    string reInvStr = new string(Path.GetInvalidFileNameChars());
                    strTitle = Regex.Replace(strTitle, "[" + Regex.Escape(reInvStr) + "]", string.Empty);
                }

                Match match = match = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 2)
                {
                    m_ImagePath = match.Groups[2].ToString();
                }

                // Selection below matches the Bitchute method: one row is taken as is, and several
                // rows go through QualityNotAvailable and GetDownloadUrl.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string strURl = string.Empty;
                    string strFormat = string.Empty;
                    if (oTable.Rows.Count > 0 && oTable.Rows.Count == 1)
                    {
                        strURl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                        m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                        strFormat = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                    }

                    if (string.IsNullOrEmpty(strURl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strURl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormat);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            return;
                        }
                    }
                    // The target path combines the location, cleaned title, quality label and
                    // extension, then passes through GetUniqueFileName.
                    strTitle = Path.Combine(m_Location, strTitle + "_" + m_QualityWithoutSpace + strFormat);
                    strTitle = GetUniqueFileName(strTitle);
                    m_DownloadUrl = strURl;

                    // A resumed download keeps its recorded file name; otherwise the new path is
                    // stored in both name fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strTitle;
                    }
                    m_VideoTitle = strVideoTitle;
                    // The Downloading state is persisted before the started event and Start, in
                    // the same order as the other methods.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strVideoTitle, m_ImagePath);
                    //Download file
                    Start();
                }
                else
                {
                    // No stream URL was found in the page state, so the localized generic error is
                    // raised.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // As in the Bitchute path, a parse failure is logged and reported as an error.
                oErrorLog.Write("StartDownloadRutv", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        /// <summary>
        /// Downloads an OK.ru video. The method collects cookies from the site root, fetches the
        /// video page, and decodes stream entries from the player's data-options attribute. Each
        /// entry becomes a row labelled with a mapped quality. A multi-row result is then resolved
        /// against the user's chosen quality.
        /// </summary>
        private void StartDownloadOkru()
        {
            if (!ShouldContinue())
                return;
            string strVideoTitle = string.Empty;
            string strTitle = string.Empty;
            try
            {
                CookieContainer cookieContainer = new CookieContainer();
                // The homepage response is discarded; this call only serves to fill
                // cookieContainer, which is passed by ref into the video page request below.
                GetStringFromUrl("https://ok.ru/", "Mozilla/5.0 Gecko/20100101 Firefox/81.0",false, ref cookieContainer);              
                // This declares a local strSource, so the member used by the other two methods is
                // neither read nor updated here.
                string strSource = GetStringFromUrl(m_Videourl, "Mozilla/5.0 Gecko/20100101 Firefox/81.0", false, ref cookieContainer);

                if (!string.IsNullOrEmpty(strSource))
                {
                    // Only the first data-options attribute on the page is used.
                    string strVideoPattern = "data-options=\"(.*?)\"";
                    Match oMatch = Regex.Match(strSource, strVideoPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        string strdata_options = oMatch.Groups[1].Value;
                        if (!string.IsNullOrEmpty(strdata_options))
                        {
                            // The JSON sits inside an HTML attribute, so its quotes arrive as
                            // entities and must be HTML-decoded before parsing.
                            strdata_options = HttpUtility.HtmlDecode(strdata_options);
                            object o = cJson.JsonDecode(strdata_options);
                            if (o != null)
                            {                                
                                Hashtable ht = (Hashtable)o;
                                if (ht.ContainsKey("flashvars") && ht["flashvars"] != null)
                                {
                                    Hashtable htFlashVars = (Hashtable)ht["flashvars"];
                                    if (htFlashVars.ContainsKey("metadata") && htFlashVars["metadata"] != null)
                                    {
                                        // flashvars.metadata holds JSON as a string, so it is
                                        // decoded a second time to reach the videos list.
                                        string strMetaData = Convert.ToString(htFlashVars["metadata"]);
                                        if (!string.IsNullOrEmpty(strMetaData))
                                        {
                                            Hashtable htMetaData = (Hashtable)cJson.JsonDecode(strMetaData);
                                            if (htMetaData.ContainsKey("videos") && htMetaData["videos"] != null)
                                            {
                                                ArrayList arrVideo = (ArrayList)htMetaData["videos"];
                                                for (int arr = 0; arr < arrVideo.Count; arr++)
                                                {
                                                    // Each entry may supply a name, a url and a
                                                    // disallowed flag; a missing name or url leaves that
                                                    // value empty.
                                                    Hashtable htChild = (Hashtable)arrVideo[arr];
                                                    string strURl = string.Empty;
                                                    string strFormat = string.Empty;
                                                    bool disallowed = false;
                                                    if (htChild.ContainsKey("name") && htChild["name"] != null)
                                                    {
                                                        // strFormat here holds the site's quality name, not
                                                        // a file extension; rows are still labelled mp4.
                                                        strFormat = Convert.ToString(htChild["name"]);
                                                    }
                                                    if (htChild.ContainsKey("url") && htChild["url"] != null)
                                                    {
                                                        strURl = Convert.ToString(htChild["url"]);
                                                    }
                                                    if (htChild.ContainsKey("disallowed") && htChild["disallowed"] != null)
                                                    {
                                                        disallowed = Convert.ToBoolean(htChild["disallowed"]);
                                                    }
                                                    // Entries flagged disallowed are skipped, so they
                                                    // never appear as selectable qualities.
                                                    if (!disallowed)
                                                    {
                                                        string quality = string.Empty;
                                                        // Site names are mapped to the quality labels used
                                                        // elsewhere: mobile and lowest to small, low to
                                                        // medium, sd to large, hd to hd720 and full to
                                                        // hd1080. Any other name gets an empty quality but
                                                        // is still added.
                                                        if (strFormat == "mobile" || strFormat =="lowest")
                                                            quality = "small";
                                                        else if (strFormat=="low")
                                                            quality = "medium";
                                                        else if (strFormat=="sd")
                                                            quality = "large";
                                                        else if (strFormat == "hd")
                                                            quality = "hd720";
                                                        else if (strFormat == "full")
                                                            quality = "hd1080";
                                                        AddToDownloadTable(oTable, strURl, "mp4", quality);
                                                    }
                                                }


                                            }


                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Title, image and cleanup run whenever the page text is non-empty, even if no
                    // stream was found. The candidates add meta property= variants of title and
                    // og:title to the patterns used by the other methods.
                    string strTitlePattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    Match oMatchTitle = Regex.Match(strSource, strTitlePattern, RegexOptions.IgnoreCase);
                    if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                    {
                        oMatchTitle = Regex.Match(strSource, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                    {
                        oMatchTitle = Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }
                    if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                    {
                        oMatchTitle = Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (oMatchTitle == null || string.IsNullOrEmpty(oMatchTitle.Value))
                    {
                        oMatchTitle = Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (oMatchTitle != null && !string.IsNullOrEmpty(oMatchTitle.Value) && oMatchTitle.Groups.Count > 1)
                    {
                        strVideoTitle = oMatchTitle.Groups[1].Value;
                        //convert UTF-8 byte-data to UTF-8 chatacter string 
                        Byte[] bytes = Encoding.Default.GetBytes(strVideoTitle);
                        strVideoTitle = Encoding.UTF8.GetString(bytes);
                        strVideoTitle = DecodedUrl(strVideoTitle);
                        strVideoTitle = HttpUtility.HtmlDecode(strVideoTitle);
                        strVideoTitle = strVideoTitle.Replace("|", string.Empty);
                        strVideoTitle = strVideoTitle.Trim();
                    }

                    // HTML decoding is applied again here, and invalid file-name characters are
                    // removed the same way as in the other methods.
                    if (!string.IsNullOrEmpty(strVideoTitle))
                    {
                        strTitle = HttpUtility.HtmlDecode(strVideoTitle);
                        m_VideoTitle = strVideoTitle = strTitle;
                        string reInvStr = new string(Path.GetInvalidFileNameChars());
                        strTitle = Regex.Replace(strTitle, "[" + Regex.Escape(reInvStr) + "]", string.Empty);
                    }

                    // The og:image lookup matches the other methods; without a match, m_ImagePath
                    // is left unchanged.
                    Match match = match = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 2)
                    {
                        m_ImagePath = match.Groups[2].ToString();
                    }
                }


                if (oTable.Rows.Count > 0)
                {
                    // If no quality has been chosen yet, the default is m_Quality with spaces
                    // removed.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }

                    string strURl = string.Empty;
                    string strFormat = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // A single row is taken as is, and its own quality and format override the
                        // user's choice.
                        if (oTable.Rows.Count == 1)
                        {
                            strURl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strFormat = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // With several rows, the lowercase choice is mapped to an available
                            // label. For example, "4K" becomes "4k", which is served by the hd1080
                            // row, while "large" asks for the large row.
                            string SelectedQuality = m_QualityWithoutSpace.ToLower();
                            if (SelectedQuality == "8k" || SelectedQuality == "4k" || SelectedQuality == "highres" || SelectedQuality == "hd1080")
                            {
                                strURl = GetDownloadUrl(oTable, "hd1080", ref strFormat);
                            }
                            else if (SelectedQuality == "hd720")
                            {
                                strURl = GetDownloadUrl(oTable, "hd720", ref strFormat);
                            }
                            else if (SelectedQuality == "large")
                            {
                                strURl = GetDownloadUrl(oTable, "large", ref strFormat);
                            }
                            else if (SelectedQuality == "medium")
                            {
                                strURl = GetDownloadUrl(oTable, "medium", ref strFormat);
                            }
                            else if (SelectedQuality == "small")
                            {
                                strURl = GetDownloadUrl(oTable, "small", ref strFormat);
                            }
                            // If the mapped lookup yields an empty URL, the unmapped choice is
                            // tried with its original casing.
                            if (string.IsNullOrEmpty(strURl))
                                strURl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormat);                            
                        }
                    }

                    // If both lookups fail and someone subscribes to QualityNotAvailable, the
                    // handler may pick a label from the table, which is then looked up once more.
                    if (string.IsNullOrEmpty(strURl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strURl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormat);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            // Unlike the other two methods, this error branch also persists the
                            // state with SaveDetail before returning.
                            SaveDetail();
                            return;
                        }
                    }
                    // The file name uses m_QualityWithoutSpace as it stands, which after the
                    // mapping above may still be the user's label rather than the row's.
                    strTitle = Path.Combine(m_Location, strTitle + "_" + m_QualityWithoutSpace + strFormat);
                    strTitle = GetUniqueFileName(strTitle);
                    m_DownloadUrl = strURl;

                    // A resumed download keeps its recorded file name; otherwise the newly built
                    // path is stored in both name fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strTitle;
                    }
                    m_VideoTitle = strVideoTitle;
                    // The state is persisted as Downloading before the started event is raised and
                    // Start begins the transfer.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strVideoTitle, m_ImagePath);
                    //Download file
                    Start();
                }
                else
                {
                    // No allowed stream entry was found, so the localized generic error is raised.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Any failure in fetching, decoding or casting inside this method is logged,
                // marked ErrorOccured, reported and persisted.
                oErrorLog.Write("StartDownloadOkru", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
    }
}
