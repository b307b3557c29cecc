/*
 * Turns a video page URL from a few sites into a stream address and starts the download, using
 * fields that the rest of VideoDownloader shares. StartDownloadLemonde gets a video id from the
 * URL fragment or the page, may hand the work to StartDownloadDailyMotion or StartDownloadYoutube,
 * and otherwise reads a JSON description and adds candidate streams to oTable.
 * StartDownloadPhotoBucket takes a single mp4 link from a JSON blob in the page. Both then pick a
 * row by quality, build a unique file name under m_Location, call SaveDetail, raise the started
 * event and call Start. StartDownloadSohu and StartDownloadS56_2 only find a vid and pass the page
 * and id to DownloadFromSohu.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

using VideoGrabber.Properties;
using Microsoft.Win32.TaskScheduler;
using System.ServiceProcess;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region Variables
        /// <summary>
        /// Set to ErrorOccured on every failure path and to Downloading just before Start;
        /// StartDownloadLemonde checks it before its second stage and stops there if an error was
        /// already recorded.
        /// </summary>
        private enumDownloadState m_DownloadState;
        /// <summary>
        /// Candidate streams, one row each; the code reads column 0 as the URL, column 1 as the
        /// file extension without a dot and column 2 as the quality label, and PhotoBucket adds a
        /// fourth value of 480. Rows are only added here, never removed, so the table must exist
        /// before these methods run.
        /// </summary>
        private DataTable oTable;
        /// <summary>
        /// Together with a non-empty m_DownloadFileName, keeps the earlier target file instead of
        /// the newly built unique name.
        /// </summary>
        private bool m_Resume;
        /// <summary>
        /// Read only by the direct request in StartDownloadLemonde; the other fetches go through
        /// GetStringFromUrl.
        /// </summary>
        private bool m_UseProxy;
        private int m_Port;
        private string m_Videourl;
        /// <summary>
        /// The user's quality choice as entered, which may contain spaces such as "hd 720".
        /// </summary>
        private string m_Quality;
        /// <summary>
        /// Empty means "not chosen yet", and is then filled from m_Quality with spaces removed; a
        /// value already set is used as it stands, and a single-row table overwrites it with that
        /// row's label.
        /// </summary>
        public string m_QualityWithoutSpace="";
        /// <summary>
        /// Directory that receives the file; combined with the cleaned title, quality and
        /// extension.
        /// </summary>
        private string m_Location;
        private string m_Address;
        /// <summary>
        /// Written in each catch block with a tag naming the method and step, followed by the
        /// exception message.
        /// </summary>
        private cErrorLog oErrorLog;
        /// <summary>
        /// Target path kept across calls; when resuming, it wins over the freshly built name.
        /// </summary>
        private string m_DownloadFileName;
        /// <summary>
        /// Receives the chosen stream URL just before the state changes to Downloading.
        /// </summary>
        private string m_DownloadUrl;
        private string m_FileName;
        /// <summary>
        /// Keeps the HTML-decoded title with its original characters, while the file name uses a
        /// copy with invalid characters removed.
        /// </summary>
        private string m_VideoTitle;
        /// <summary>
        /// Content of the page's og:image meta tag, passed with the title to
        /// DownloadStartedHandler.
        /// </summary>
        private string m_ImagePath;
        /// <summary>
        /// Page text fetched by StartDownloadLemonde; stays as it was when the id comes from the
        /// URL fragment, because the page is then not fetched.
        /// </summary>
        private string strSource;
        #endregion

        #region properties
        /// <summary>
        /// Proxy host, used with m_Port only when m_UseProxy is set, and only for the request
        /// StartDownloadLemonde makes itself.
        /// </summary>
        public string Address
        {
            set { m_Address = value; }
            get { return m_Address; }
        }
        #endregion

        #region Function
        /// <summary>
        /// Works in two stages: first find an ultimedia video id, or pass the page on to the
        /// YouTube or Dailymotion downloader; then read the stream list for that id into oTable and
        /// start the download. The first stage has its own catch, which returns, so the second
        /// stage never runs after a failed fetch.
        /// </summary>
        private void StartDownloadLemonde()
        {
            // When ShouldContinue is false the method returns at once, with no state change and no
            // event.
            if (!ShouldContinue())
                return;
            string strVideo = string.Empty;
            string vID = string.Empty;
            // Takes the text after '#' up to the next '/' or end of line as the id; for example
            // "…/page#x9k2/more" gives "x9k2" and "…/page#abc" gives "abc". A non-empty id here
            // skips the page fetch entirely.
            string pattern1 = "\\#(.*?)(/|$)";
            Match m1 = Regex.Match(m_Videourl, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            if (m1!=null && !string.IsNullOrEmpty(m1.Value))
            {
                if (m1.Groups.Count > 1)
                {
                    vID = m1.Groups[1].Value;
                }
            }
            // Only a URL without a usable fragment id leads to fetching and parsing the page.
            if (string.IsNullOrEmpty(vID))
            {
                HttpWebRequest request = null;
                HttpWebResponse response = null;
    
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(m_Videourl);
                    // With the proxy flag off, Proxy is set to null, so the request goes out
                    // directly and does not use the system's default proxy.
                    if (m_UseProxy)
                    {
                        WebProxy proxy = new WebProxy(m_Address, m_Port);
                        request.Proxy = proxy;
                    }
                    else
                    {
                        request.Proxy = null;
                    }
                    Program.DoNotUnEscape(request.Address);
                    response = (HttpWebResponse)request.GetResponse();
                    // The body is decoded with Encoding.Default and stored in the field, so the
                    // og:image lookup in the second stage can reuse it.
                    strSource = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();

                    if (!string.IsNullOrEmpty(strSource))
                    {
                        // Captures the argument text of the player call up to the first ");". The
                        // dot in the pattern is unescaped, so it matches any character. For
                        // example "myPlayer.loadInPlayer({id: 'x9k', autoplay:true});" gives "id:
                        // 'x9k', autoplay:true", and the next pattern takes "x9k" from it.
                        pattern1 = "myPlayer.loadInPlayer\\({(.*?)(\\);)";
                        m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (m1 != null && !string.IsNullOrEmpty(m1.Value))
                        {
                            if (m1.Groups.Count > 1)
                            {
                                string strV = m1.Groups[1].Value;
                                // Allows any number of spaces after "id:" but needs single quotes
                                // around the value; with double quotes vID stays empty.
                                pattern1 = "id:[ ]{0,}'(.*?)'";
                                Match m2 = Regex.Match(strV, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if(m2 != null && !string.IsNullOrEmpty(m2.Value))
                                {
                                    if(m2.Groups.Count >1)
                                    {
                                        vID = m2.Groups[1].Value;
                                    }
                                }
                            }
                        }
                        // The embed fallbacks run only when the player call is missing. If the
                        // call is found but holds no id, vID stays empty and the second stage
                        // finds no rows to add.
                        if(m1 == null || string.IsNullOrEmpty(m1.Value))
                        {                      
                            pattern1 = "contentUrl\"[ ]{0,}:[ ]{0,}\"(.*?)\"";
                            m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            if (m1 == null || string.IsNullOrEmpty(m1.Value))
                            {
                                pattern1 = "contentUrl\"[ ]{0,}:[ ]{0,}'(.*?)'";
                                m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            }
                            if (m1 != null && !string.IsNullOrEmpty(m1.Value))
                            {
                                if (m1.Groups.Count > 1)
                                {
                                    string src = m1.Groups[1].Value;
                                    if (!string.IsNullOrEmpty(src))
                                    {
                                        // A relative or malformed address makes the Uri
                                        // constructor throw, and the catch below then reports the
                                        // error. A host that names neither service falls through
                                        // with no id.
                                        Uri uri = new Uri(src);
                                        string host = uri.Host;
                                        if (!string.IsNullOrEmpty(host))
                                        {
                                            host = host.ToLower();
                                            // The host is tested by substring, so any host
                                            // containing "dailymotion" or "youtube", with any
                                            // subdomain, is handed off; the return skips the
                                            // second stage, so this method reports nothing
                                            // further.
                                            if (host.Contains("dailymotion"))
                                            {
                                                StartDownloadDailyMotion(src);
                                                return;
                                            }
                                            else if (host.Contains("youtube"))
                                            {
                                                StartDownloadYoutube(src);
                                                return;
                                            }

                                        }

                                    }

                                }

                            }
                            else
                            {
                                // Without a contentUrl, a data-id attribute and a data-provider
                                // attribute, each in double or then single quotes, are used to
                                // rebuild the canonical watch address.
                                pattern1 = "data-id[ ]{0,}=[ ]{0,}\"(.*?)\"";
                                m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if (m1 == null || string.IsNullOrEmpty(m1.Value))
                                {
                                    { 
                                        pattern1 = "data-id[ ]{0,}=[ ]{0,}'(.*?)'";
                                        m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    }
                                }
                                if (m1 != null && !string.IsNullOrEmpty(m1.Value))
                                {
                                    if (m1.Groups.Count > 1)
                                    {
                                        string strDataId = m1.Groups[1].Value;
                                        string strDataProvider = string.Empty;
                                        pattern1 = "data-provider[ ]{0,}=[ ]{0,}\"(.*?)\"";
                                        m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                        if (m1 == null || string.IsNullOrEmpty(m1.Value))
                                        {
                                            pattern1 = "data-provider[ ]{0,}=[ ]{0,}'(.*?)'";
                                            m1 = Regex.Match(strSource, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                        }
                                        if (m1 != null && !string.IsNullOrEmpty(m1.Value))
                                        {
                                            if (m1.Groups.Count > 1)
                                            {
                                                strDataProvider = m1.Groups[1].Value;
                                                if (!string.IsNullOrEmpty(strDataProvider))
                                                {
                                                    strDataProvider = strDataProvider.ToLower();
                                                    if (strDataProvider == "youtube")
                                                    {
                                                        StartDownloadYoutube("https://www.youtube.com/watch?v=" + strDataId);
                                                        return;
                                                    }
                                                    else if (strDataProvider == "dailymotion")
                                                    {
                                                        StartDownloadDailyMotion("https://www.dailymotion.com/video/" + strDataId);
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
                catch (Exception ex)
                {
                    // Also catches exceptions thrown inside the hand-off calls above. It logs,
                    // records the error, raises the error event, calls SaveDetail and returns, so
                    // the second stage never runs.
                    oErrorLog.Write("StartDownloadLemonde|DownloadString", ex.Message);
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    DownloadErrorHandler(this, ex);
                    SaveDetail();
                    return;
                }
            }
            
            try
            {
                // Returns without raising another event when an error state is already recorded,
                // for example one left by an earlier step on this object.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;
                string strTitle = string.Empty;

                if (!string.IsNullOrEmpty(vID))
                {
                    // Asks the ultimedia delivery endpoint for the id's description, passing
                    // "Mozilla/5.0" where the other callers in this file pass an empty string.
                    string url = string.Format("http://www.ultimedia.com/deliver/video?video={0}", vID);
                    string strJson = GetStringFromUrl(url, "Mozilla/5.0");
                    if (!string.IsNullOrEmpty(strJson))
                    {
                        // Expects an object with "title" and "jwconf", where jwconf.playlist is a
                        // list of entries whose "sources" lists hold "label" and "file". Any other
                        // shape makes a cast throw, which the outer catch reports.
                        object objJson = cJson.JsonDecode(strJson);
                        if (objJson != null)
                        {
                            Hashtable ht = (Hashtable)objJson;
                            if (ht.ContainsKey("title") && ht["title"] != null)
                                strTitle = Convert.ToString(ht["title"]);
                            if (ht.ContainsKey("jwconf") && ht["jwconf"] != null)
                            {
                                Hashtable ht2 = (Hashtable)ht["jwconf"];
                                if (ht2.ContainsKey("playlist") && ht2["playlist"] != null)
                                {
                                    foreach (Hashtable ht3 in (ArrayList)ht2["playlist"])
                                    {
                                        if (ht3.ContainsKey("sources") && ht3["sources"] != null)
                                        {
                                            foreach (Hashtable ht4 in (ArrayList)ht3["sources"])
                                            {
                                                if (ht4.ContainsKey("label") && ht4["label"] != null && ht4.ContainsKey("file") && ht4["file"] != null)
                                                {
                                                    string strLabel = Convert.ToString(ht4["label"]);
                                                    string strFile = Convert.ToString(ht4["file"]);
                                                    string[] arrLabel = strLabel.Split(new string[] { "_" }, StringSplitOptions.None);
                                                    // A label with no "_" leaves arrLabel with one
                                                    // element, so indexing [1] throws; the outer catch
                                                    // logs it, marks the download as failed and reports
                                                    // the error. Expected form is
                                                    // "<type>_<height>", e.g. "mp4_720" gives type "mp4"
                                                    // and height "720".
                                                    string height = arrLabel[1];
                                                    string strQuality = string.Empty;
                                                    string strType = arrLabel[0];
                                                    // Only three heights are kept: 720 becomes "hd720",
                                                    // 480 becomes "medium" and 360 becomes "small". Any
                                                    // other height, such as "mp4_1080", leaves
                                                    // strQuality empty, and that source is skipped.
                                                    if (height == "720")
                                                    {
                                                        strQuality = "hd720";
                                                    }
                                                    else if (height == "480")
                                                    {
                                                        strQuality = "medium";
                                                    }
                                                    else if (height == "360")
                                                    {
                                                        strQuality = "small";
                                                    }
                                                    if (!string.IsNullOrEmpty(strFile) && !string.IsNullOrEmpty(strQuality))
                                                    {
                                                        // Adds the stream with its type as the extension and
                                                        // the mapped quality label; the selection below
                                                        // depends on these three labels.
                                                        AddToDownloadTable(oTable, strFile, strType, strQuality);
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

                if (!string.IsNullOrEmpty(strTitle))
                {
                    // Turns the title into bytes with the default code page and reads them back as
                    // UTF-8. This recovers the characters when UTF-8 bytes were earlier decoded
                    // one byte per character, and changes nothing when the default code page is
                    // UTF-8.
                    byte[] byteTitle = Encoding.Default.GetBytes(strTitle);
                    strTitle = Encoding.UTF8.GetString(byteTitle);
                    strVideo = HttpUtility.HtmlDecode(strTitle);

                    // The title shown and stored keeps every character; only the file-name copy
                    // loses characters such as '/', ':' or '?', so "A/B: C?" becomes "AB C".
                    m_VideoTitle = strTitle = strVideo;
                    string invalidChars = new string(Path.GetInvalidFileNameChars());
                    strVideo = Regex.Replace(strVideo, "[" + Regex.Escape(invalidChars) + "]", "");
                }
                Match m2 = null;
                // strSource is still null when the id came from the URL fragment, because no page
                // was fetched; an empty string keeps Regex.Match from throwing
                // ArgumentNullException.
                if (strSource == null)
                    strSource = "";

                // Matches only the exact form <meta property|name="og:image" content="…"> with
                // single spaces and double quotes; group 2 holds the image address.
                m2 = m2 = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                {
                    if (m2.Groups.Count > 2)
                    {
                        m_ImagePath = m2.Groups[2].ToString();
                    }
                }


                // An empty table, meaning no id or no source with a known height, goes to the
                // error branch at the end.
                if (oTable.Rows.Count > 0)
                {
                    // Derives the quality once, with spaces removed, so "hd 720" becomes "hd720";
                    // a value already set is left as it is.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", ""); // if user selected quality=large
                    }
                    string downloadURL = string.Empty;
                    string strExtention = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        // With one row the user's choice is ignored: that row is used, and its own
                        // label goes into the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            downloadURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]); // so that quality always download in selected
                            strExtention = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string strQwSpace = m_QualityWithoutSpace.ToLower();
                            // Maps the user's choice onto the three labels stored above: anything
                            // from 8k down to hd720 asks for the "hd720" row, "large" and "medium"
                            // ask for "medium", and anything else, such as "small", is looked up
                            // as it stands in lower case. GetDownloadUrl fills strExtention
                            // through the ref parameter.
                            if (strQwSpace == "8k" || strQwSpace == "4k" || strQwSpace == "highres" || strQwSpace == "hd1080" || strQwSpace == "hd720")
                            {
                                downloadURL = GetDownloadUrl(oTable, "hd720", ref strExtention);
                            }
                            else if (strQwSpace == "large" || strQwSpace == "medium")
                            {                              
                                downloadURL = GetDownloadUrl(oTable, "medium", ref strExtention);
                            }
                            else
                            {
                                downloadURL = GetDownloadUrl(oTable, strQwSpace, ref strExtention);
                            }
                        }
                    }

                    // Runs only when no row matched and a QualityNotAvailable subscriber is
                    // attached; the handler may replace m_QualityWithoutSpace through ref, and the
                    // new value has its spaces removed and is then looked up again.
                    if (string.IsNullOrEmpty(downloadURL) && QualityNotAvailable != null) // QualityNotAvailable if not event has been registered null will be returned in that case
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // download using another quality
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            //Quality is now changed in property grid, removing spaces
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            // get Download URL
                            downloadURL = GetDownloadUrl(oTable,m_QualityWithoutSpace, ref strExtention);
                        }
                        else
                        {
                            // cancel the download
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            return;
                        }
                    }
                  
                    // Builds "<location>\<title>_<quality><ext>"; for example title "My clip",
                    // quality "hd720" and ".mp4" give "My clip_hd720.mp4", and an empty title
                    // gives "_hd720.mp4". GetUniqueFileName then checks that path.
                    strVideo = Path.Combine(m_Location, (strVideo + "_" + m_QualityWithoutSpace + strExtention));
                    strVideo = GetUniqueFileName(strVideo);
                    m_DownloadUrl = downloadURL;
                    // The single '&' evaluates both operands; the earlier path is reused only when
                    // one exists and resuming is requested, and otherwise both fields take the new
                    // unique path.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strVideo;
                    }

                    m_VideoTitle = strTitle;
                    // State, title and file names are all set before SaveDetail and the started
                    // event, so both see the final values before Start begins the transfer.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strTitle, m_ImagePath);
                    //Start downloading video and calculate other parameters
                    Start();                   
                }
                else
                {
                    // Reached when no usable stream was found; unlike the catch blocks, this path
                    // does not call SaveDetail.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Like the fetch catch above, this catch sets the error state and raises the
                // error event.
                oErrorLog.Write("StartDownloadLemonde", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }

        }

        /// <summary>
        /// Fetches the page, takes one mp4 address from an embedded media object, finds a title and
        /// thumbnail, and then runs the same selection and start sequence as StartDownloadLemonde,
        /// with "large" as the label of the single stream.
        /// </summary>
        private void StartDownloadPhotoBucket()
        {
            if (!ShouldContinue())
                return;
            string strVideo = string.Empty;
            string strTitle = string.Empty;
            
            try
            {
                // The page is fetched through GetStringFromUrl with an empty second argument; an
                // empty result skips parsing, and then the error branch runs unless oTable already
                // holds rows.
                string result = GetStringFromUrl(m_Videourl, string.Empty);
                if (!string.IsNullOrEmpty(result))
                {
                    string strVideoId = string.Empty;
                    // Captures the object literal after "Pb.Data.Shared.MEDIA," up to the first
                    // "});" and puts the braces back. For example {"a":1,"b":{"c":2}}); gives
                    // "a":1,"b":{"c":2}, which is rewrapped as {"a":1,"b":{"c":2}}.
                    string pattern1 = "Pb\\.Data\\.Shared\\.MEDIA,[ ]{0,}\\{(.*?)(}\\);)";
                    Match m = Regex.Match(result, pattern1, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if(m!=null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count >1)
                    { 
                        string strJsony = m.Groups[1].Value;
                        strJsony = "{" + strJsony + "}";
                        HttpUtility.HtmlDecode(strJsony);
                        object objJson = cJson.JsonDecode(strJsony);
                        if (objJson != null)
                        {
                            Hashtable ht = (Hashtable)objJson;
                            if (ht.ContainsKey("linkcodes") && ht["linkcodes"] != null)
                            {
                                Hashtable ht2 = (Hashtable)ht["linkcodes"];
                                if (ht2.ContainsKey("html") && ht2["html"] != null)
                                {
                                    string strHtml = HttpUtility.UrlDecode(HttpUtility.HtmlDecode(Convert.ToString(ht2["html"])));
                                    string pattern = "file=(.*?)(&|$)";
                                    Match m2 = Regex.Match(strHtml, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                                    {
                                        if (m2.Groups.Count > 1)
                                        {
                                            string strMp4 = m2.Groups[1].Value;
                                            if (!string.IsNullOrEmpty(strMp4))
                                            {
                                                // Adds a fixed row: mp4 extension, "large" label and
                                                // 480; since this is the only source added, the
                                                // single-row branch below normally uses it and
                                                // writes "large" into the file name.
                                                object[] row = { strMp4, "mp4", "large", 480 };
                                                oTable.Rows.Add(row);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                    if (string.IsNullOrEmpty(strTitle))
                    {
                        // Tries five title sources in order and stops at the first non-empty
                        // match: meta name="title", meta property="title", the <title> element,
                        // and og:title as name and then as property. The <title> pattern lacks
                        // Singleline, so a title split over lines does not match.
                        string pattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                        Match m2 = Regex.Match(result, pattern, RegexOptions.IgnoreCase);
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = Regex.Match(result, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        }
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = Regex.Match(result, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                        }
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = Regex.Match(result, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        } 
                        if (m2 == null || string.IsNullOrEmpty(m2.Value))
                        {
                            m2 = Regex.Match(result, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        }

                        if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                        {
                            if (m2.Groups.Count > 1)
                            {
                                strTitle = m2.Groups[1].Value;
                                // Applies the same default-code-page to UTF-8 round trip as the
                                // Lemonde title, then DecodedUrl, then removes '|' and trims, so
                                // "Clip | Site" becomes "Clip  Site" with the inner double space
                                // kept.
                                byte[] byteTitle = Encoding.Default.GetBytes(strTitle);
                                strTitle = Encoding.UTF8.GetString(byteTitle);                            
                                strTitle = DecodedUrl(strTitle);
                                strTitle = strTitle.Replace("|", string.Empty);
                                strTitle = strTitle.Trim();
                            }
                        }
                    }

                    // Same og:image lookup as in StartDownloadLemonde, but on this page's text.
                    Match m3 = m3 = Regex.Match(result, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    if (m3 != null && !string.IsNullOrEmpty(m3.Value))
                    {
                        if (m3.Groups.Count > 2)
                        {
                            m_ImagePath = m3.Groups[2].ToString();
                        }
                    }

                    if (!string.IsNullOrEmpty(strTitle))
                    {

                        // Decodes HTML entities, so "Tom &amp; Jerry" becomes "Tom & Jerry",
                        // before invalid file-name characters are removed from the copy used as
                        // the file name.
                        strVideo = HttpUtility.HtmlDecode(strTitle);
                        m_VideoTitle = strTitle = strVideo;
                        string invalidChars = new string(Path.GetInvalidFileNameChars());
                        strVideo = Regex.Replace(strVideo, "[" + Regex.Escape(invalidChars) + "]", "");
                    }
                }
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", ""); // if user selected quality=large
                    }
                    string downloadURL = string.Empty;
                    string strExtention = string.Empty;

                    if (oTable.Rows.Count > 0)
                    {
                        if (oTable.Rows.Count == 1)
                        {
                            downloadURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]); // so that quality always download in selected
                            strExtention = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string strQwSpace = m_QualityWithoutSpace.ToLower();
                            // Unlike the Lemonde mapping, every choice from 8k down to "large"
                            // asks for the "large" row, and any other choice is passed with its
                            // original case rather than lower-cased.
                            if (strQwSpace == "8k" || strQwSpace == "4k" || strQwSpace == "highres" || strQwSpace == "hd1080" || strQwSpace == "hd720" || strQwSpace == "large")
                            {
                                downloadURL = GetDownloadUrl(oTable, "large", ref strExtention);
                            }
                            else
                            {
                                downloadURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtention);
                            }
                        }
                    }

                    // Same fallback as in StartDownloadLemonde: only with an empty URL and an
                    // attached subscriber is the user asked for another quality, which is then
                    // stripped of spaces and looked up.
                    if (string.IsNullOrEmpty(downloadURL) && QualityNotAvailable != null) // QualityNotAvailable if not event has been registered null will be returned in that case
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // download using another quality
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            //Quality is now changed in property grid, removing spaces
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            // get Download URL
                            downloadURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtention);
                        }
                        else
                        {
                            // cancel the download
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            return;
                        }
                    }

                
                    // Same naming as in StartDownloadLemonde: cleaned title, underscore, quality
                    // label and extension under m_Location, then made unique.
                    strVideo = Path.Combine(m_Location, (strVideo + "_" + m_QualityWithoutSpace + strExtention));
                    strVideo = GetUniqueFileName(strVideo);
                    m_DownloadUrl = downloadURL;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strVideo;
                    }

                    m_VideoTitle = strTitle;
                    // The same order as before: the state and names come first, then SaveDetail,
                    // then the started event, and Start last.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strTitle, m_ImagePath);
                    //Start downloading video and calculate other parameters
                    Start();
                }
                else
                {
                    // No stream was found on the page, so the error is reported without calling
                    // SaveDetail.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadPhotoBucket", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
            
        }
           
        /// <summary>
        /// Unlike the other entry points this does not check ShouldContinue first.
        /// </summary>
        private void StartDownloadS56_2()
        {
            try
            {
                // Set to true just before DownloadFromSohu is called, so whatever that call does,
                // this method's own error branch stays quiet; an exception thrown inside it still
                // reaches the catch below.
                bool bDownloaded = false;
                string result = GetStringFromUrl(m_Videourl, string.Empty);
                if (!string.IsNullOrEmpty(result))
                {
                    string id = string.Empty;
                    // Captures the sohuvideoinfo object literal up to its first '}', then looks
                    // for vid in single and then double quotes; for example "var sohuvideoinfo =
                    // {vid:'123', title:'x'}" gives "123". A nested object would cut the capture
                    // short.
                    string pattern = "sohuvideoinfo[ ]{0,}=[ ]{0,}(\\{.*?\\})";
                    Match m = Regex.Match(result, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (m != null && !string.IsNullOrEmpty(m.Value))
                    {
                        if (m.Groups.Count > 1)
                        {
                            string strJson = m.Groups[1].Value;
                            pattern = "vid:[ ]{0,}'(.*?)'";
                            Match m2 = Regex.Match(strJson, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            if (m2 == null || string.IsNullOrEmpty(m2.Value))
                            {
                                pattern = "vid:[ ]{0,}\"(.*?)\"";
                                m2 = Regex.Match(strJson, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            }
                            if (m2 != null && !string.IsNullOrEmpty(m2.Value))
                            {
                                if (m2.Groups.Count > 1)
                                {
                                    id = m2.Groups[1].Value;
                                    if (!string.IsNullOrEmpty(id))
                                    {
                                        bDownloaded = true;
                                        DownloadFromSohu(result, id);
                                    }
                                } 
                            }

                        }
                    }
                }

                // No sohuvideoinfo, no vid or an empty vid leads here; the error is raised without
                // calling SaveDetail.
                if (!bDownloaded)
                { 
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }

            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadS56_2", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                                    
            }
        }

        /// <summary>
        /// Checks ShouldContinue first, then takes a vid from the page and passes the whole page
        /// text and the id to DownloadFromSohu, which does the rest.
        /// </summary>
        private void StartDownloadSohu()
        {
            if (!ShouldContinue())
                return;

            try
            {
                bool bDownloaded = false;
                string result = GetStringFromUrl(m_Videourl, string.Empty);
                if (!string.IsNullOrEmpty(result))
                {
                    string id = string.Empty;
                    // Tries three forms in order: var vid="456" with exactly one space after "var"
                    // and none before '=', then ",vid" followed by ':' or '=' and a double-quoted
                    // value, then the same with single quotes, such as ",vid='12'".
                    string pattern = "var\\ vid=[ ]{0,}\"(.*?)\"";
                    Match m = Regex.Match(result, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (m == null || string.IsNullOrEmpty(m.Value))
                    {
                        pattern = ",vid[ ]{0,}[:=][ ]{0,}\"(.*?)\"";
                        m = Regex.Match(result, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (m == null || string.IsNullOrEmpty(m.Value))
                        {
                            pattern = ",vid[ ]{0,}[:=][ ]{0,}'(.*?)'";
                            m = Regex.Match(result, pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        }
                    }
                    if(m != null && !string.IsNullOrEmpty(m.Value))
                    {
                        if (m.Groups.Count > 1)
                        {
                            id = m.Groups[1].Value;
                            if (!string.IsNullOrEmpty(id))
                            {
                                // Marks success before the call, so the error block below only
                                // covers the case where no id was found; failures thrown from
                                // DownloadFromSohu reach the catch instead.
                                bDownloaded = true;
                                DownloadFromSohu(result, id);
                            }
                        }
                    }
                }

                if (!bDownloaded)
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }

            }
            catch (Exception ex)
            {
                // Logs with this method's tag, records the error, raises the error event and calls
                // SaveDetail, as the other entry points in this file do.
                oErrorLog.Write("StartDownloadSohu", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
        
        #endregion

    }
}
