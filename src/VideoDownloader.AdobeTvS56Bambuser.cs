/*
 * Turns a video page URL from one of three sites into a single stream and then starts the shared
 * download. StartDownloadAdobeTv, StartDownloadS56 and StartDownloadBambuser each fetch text over
 * HTTP, using a proxy when m_UseProxy is set. Each parses the text (embedded JSON or JSON from an
 * API) into rows of oTable through AddToDownloadTable, with the URL, extension and quality label
 * in columns 0, 1 and 2. Each then picks one row for the requested quality with GetDownloadUrl,
 * asking QualityNotAvailableHandler when nothing matches, and builds a unique file name from the
 * page title. Each sets m_DownloadState to Downloading, calls SaveDetail, raises
 * DownloadStartedHandler and finally calls Start. Page text is kept in the shared field strSource,
 * and each new request overwrites it. Errors set ErrorOccured and raise DownloadErrorHandler.
 * StartDownloadAdobeTvHelper only lists iframe sources for CheckForMoreFilesHandler.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.Data;
using System.Collections;
using System.Web;
using System.Windows.Forms;
using System.Resources;


namespace VideoGrabber
{
public partial class VideoDownloader
{
/// <summary>
/// Reads the page at m_Videourl and looks for streams in two embedded shapes. The first is a
/// "videos" JSON array whose entries carry named quality levels. Only when that yields no rows does
/// it try a "bridge" object whose sources carry pixel heights. It then reads the title and
/// thumbnail, selects one row and starts the download.
/// </summary>
private void StartDownloadAdobeTv()
        {
            // When ShouldContinue returns false, the method leaves before any request and does not
            // change m_DownloadState.
            if (!ShouldContinue())
            {
                return;
            }
            string strFileName = string.Empty;
            HttpWebRequest HttpWReq = null;
            HttpWebResponse HttpWResp = null;

            try
            {
                // The request goes to m_Videourl exactly as stored. The later title and thumbnail
                // lookups reuse this same response in strSource.
                HttpWReq = (HttpWebRequest)WebRequest.Create(m_Videourl);

                // With m_UseProxy set, traffic goes through m_Address:m_Port. Otherwise Proxy is
                // set to null, which makes HttpWebRequest connect directly instead of using the
                // system default proxy.
                if (m_UseProxy)
                {
                    WebProxy proxy = new WebProxy(m_Address, m_Port);
                    HttpWReq.Proxy = proxy;
                }
                else
                {
                    HttpWReq.Proxy = null;
                }


                // This runs on the request URI before GetResponse, so anything it changes on that
                // URI applies to the request that follows.
                Program.DoNotUnEscape(HttpWReq.Address);
                // GetResponse throws a WebException for failed connections and non-success status
                // codes, so those cases end in the catch below rather than in the parser.
                HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();

                // The body is decoded with Encoding.Default, the system ANSI code page. Title text
                // read this way is reinterpreted as UTF-8 further down.
                strSource = new StreamReader(HttpWResp.GetResponseStream(),
                Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // The "|DownloadString" suffix marks failures in the fetch step, so the log can
                // tell them apart from parse failures, which are logged under the bare method
                // name.
                oErrorLog.Write("StartDownloadAdobeTv|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                // Persists the ErrorOccured state before returning, so the stored record matches
                // what listeners were told.
                SaveDetail();
                return;
            }

            try
            {
                // The fetch step above already returns on its own errors. This check stops the
                // method when the state was ErrorOccured by some other path before parsing began.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }
                string strTitle = string.Empty;
                Match m;

                if (!string.IsNullOrEmpty(strSource))
                {
                    // The lazy capture takes the text between "videos":[ and the first following
                    // ']'. For example, "videos":[{"url":"u","quality_level":"HD"}] captures
                    // {"url":"u","quality_level":"HD"}. The brackets are added back on the next
                    // lines so the decoder gets a JSON array.
                    string patternSwfUrl = @"""videos"":\[(.*?)]";

                    Match m1 = Regex.Match(strSource, patternSwfUrl,
                    RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    if (m1 != null && !string.IsNullOrEmpty(m1.Value) && m1.Groups.Count > 1)
                    {
                        string VideosUrl = m1.Groups[1].Value;

                        VideosUrl = "[" + VideosUrl + "]";
                        if (!string.IsNullOrEmpty(VideosUrl))
                        {
                            // The result is cast to ArrayList and each element to Hashtable. Text
                            // that decodes to anything else throws InvalidCastException, which is
                            // handled by the outer catch as an error.
                            object jObj = cJson.JsonDecode(VideosUrl);

                            if (jObj != null)
                            {
                                foreach (Hashtable item in (ArrayList)jObj)
                                {
                                    if (item.ContainsKey("quality_level") && item["quality_level"] != null)
                                    {
                                        // The level is lowercased before the comparisons below, so
                                        // "HD", "Hd" and "hd" all map to the same label.
                                        string quality_level = Convert.ToString(item["quality_level"]);

                                        if (!string.IsNullOrEmpty(quality_level))
                                        {
                                            quality_level = quality_level.ToLower();
                                        }
                                        string strUrl = string.Empty;
                                        string dl_Quality = string.Empty;
                                        if (item.ContainsKey("url") && item["url"] != null)
                                        {
                                            strUrl = Convert.ToString(item["url"]);
                                        }
                                        // Maps the site's levels to the program's quality labels:
                                        // hd to hd720, high to large, med to medium and low to
                                        // small. Any other level leaves dl_Quality empty, and that
                                        // entry is then skipped.
                                        if(quality_level == "hd")
                                        {
                                          dl_Quality="hd720";
                                        }
                                        else if(quality_level == "high")
                                        {
                                          dl_Quality="large";
                                        }
                                        else if(quality_level == "med")
                                        {
                                          dl_Quality="medium";
                                        }
                                        else if(quality_level == "low")
                                        {
                                          dl_Quality="small";
                                        }
                                        // An entry becomes a row only when it has both a URL and a
                                        // known level. Every row from this path gets the extension
                                        // mp4.
                                        if (!string.IsNullOrEmpty(strUrl) && !string.IsNullOrEmpty(dl_Quality))
                                        {
                                            AddToDownloadTable(oTable, strUrl, "mp4", dl_Quality);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The bridge fallback runs only while oTable has no rows. If the videos array
                // added even one entry, this block is skipped.
                if (oTable.Rows.Count == 0)
                {
                    // Captures lazily from "bridge =" (spaces optional) up to the first "};". The
                    // braces are restored before decoding so the text is a JSON object again.
                    string strPatternBridge = @"bridge[ ]{0,}=[ ]{0,}{(.*?)};";

                    Match m1 = Regex.Match(strSource, strPatternBridge,
                    RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    if (m1 != null && !string.IsNullOrEmpty(m1.Value) && m1.Groups.Count > 1)
                    {
                        string BridgeUrl = m1.Groups[1].Value;

                        if (!string.IsNullOrEmpty(BridgeUrl))
                        {
                            BridgeUrl = "{" + BridgeUrl + "}";
                            object jObj = cJson.JsonDecode(BridgeUrl);

                            if (jObj != null)
                            {
                                // The decoded object must be a Hashtable, and its "sources" value
                                // an ArrayList of Hashtables. Any other shape throws into the
                                // outer catch.
                                Hashtable ht = (Hashtable)jObj;

                                if (ht.ContainsKey("sources") && ht["sources"] != null)
                                {
                                    ArrayList al = (ArrayList)ht["sources"];

                                    for (int i = 0; i < al.Count; i++)
                                    {
                                        Hashtable htTemp = (Hashtable)al[i];
                                        string height = string.Empty;
                                        int intHeight = 0;
                                        string format = string.Empty;
                                        string strUrl = string.Empty;
                                        string dl_Quality = string.Empty;

                                        // The format string becomes the file extension. Only
                                        // "mpeg4" is renamed, to mp4, at the end of the loop;
                                        // other values are used as they are.
                                        if (htTemp.ContainsKey("format") && htTemp["format"] != null)
                                        {
                                            format = Convert.ToString(htTemp["format"]);
                                        }
                                        if (htTemp.ContainsKey("height") && htTemp["height"] != null)
                                        {

                                            height = Convert.ToString(htTemp["height"]);
                                            if (!string.IsNullOrEmpty(height))
                                            {
                                                // A non-numeric height throws here. The outer catch
                                                // sets the error state and raises the error event.
                                                intHeight = Convert.ToInt32(height);
                                            }
                                        }
                                        if (htTemp.ContainsKey("src") && htTemp["src"] != null)
                                        {
                                            strUrl = Convert.ToString(htTemp["src"]);
                                        }
                                        if (!string.IsNullOrEmpty(strUrl))
                                        {
                                            // Picks a label from the height, with each threshold
                                            // exclusive. For example, 2160 gives 4k, 1080 gives
                                            // hd1080, 720 gives hd720 and 360 gives medium. A
                                            // height of 0, or a missing height, falls through to
                                            // an empty label.
                                            if (intHeight > 2160)
                                            {
                                                dl_Quality = "8k";
                                            }
                                            else if (intHeight > 1440)
                                            {
                                                dl_Quality = "4k";
                                            }
                                            else if (intHeight > 1080)
                                            {
                                                dl_Quality = "highres";
                                            }
                                            else if (intHeight > 720)
                                            {
                                                dl_Quality = "hd1080";
                                            }
                                            else if (intHeight > 480)
                                            {
                                                dl_Quality = "hd720";
                                            }
                                            else if (intHeight > 360)
                                            {
                                                dl_Quality = "large";
                                            }
                                            else if (intHeight > 240)
                                            {
                                                dl_Quality = "medium";
                                            }
                                            else if (intHeight > 0)
                                            {
                                                dl_Quality = "small";
                                            }
                                            else
                                            {
                                                // Unlike the videos array path, a source with a URL
                                                // but no usable height is still added, with an empty
                                                // quality label.
                                                dl_Quality = string.Empty;
                                            }

                                            if (format == "mpeg4")
                                            {
                                                format = "mp4";
                                            }
                                            AddToDownloadTable(oTable, strUrl, format, dl_Quality);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The title is looked up only when at least one stream was found. With no rows the
                // method ends in the error branch, and the title is never read.
                if (oTable.Rows.Count > 0)
                {
                    // Three title sources are tried in order: a meta name="title" tag, then the
                    // <title> element, then a meta name="og:title" tag. A failed Regex.Match
                    // returns a match with an empty Value, which triggers the next attempt.
                    string StrTitlePattern = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";
                    Match mtit = Regex.Match(strSource, StrTitlePattern, RegexOptions.IgnoreCase);

                    if (mtit == null || string.IsNullOrEmpty(mtit.Value))
                    {
                        string StrTitlePattern1 = @"<title>(.*?)</title>";
                        mtit = Regex.Match(strSource, StrTitlePattern1, RegexOptions.IgnoreCase);
                    }
                    if (mtit == null || string.IsNullOrEmpty(mtit.Value))
                    {
                        string StrTitlePattern1 = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                        mtit = Regex.Match(strSource, StrTitlePattern1, RegexOptions.IgnoreCase);
                    }
                    if (mtit != null && !string.IsNullOrEmpty(mtit.Value) && mtit.Groups.Count > 1)
                    {
                        strTitle = mtit.Groups[1].Value;
                        Byte[] bytes;

                        // Reverses the ANSI decoding of the response for text sent as UTF-8. On a
                        // Windows-1252 system, "é" arrives as "Ã©". GetBytes turns that back into
                        // C3 A9, and UTF8.GetString restores "é".
                        bytes = Encoding.Default.GetBytes(strTitle);
                        strTitle = Encoding.UTF8.GetString(bytes);
                        // After URL decoding, HTML entities are decoded, every '|' is removed and
                        // the ends are trimmed. A title such as "Clip | Site" becomes "Clip
                        // Site".
                        strTitle = DecodedUrl(strTitle);
                        strTitle = HttpUtility.HtmlDecode(strTitle);
                        strTitle = strTitle.Replace("|", string.Empty);
                        strTitle = strTitle.Trim();
                    }
                }
                if (!string.IsNullOrEmpty(strTitle))
                {
                    // A second HTML decode resolves entities that were escaped twice. For example,
                    // "&amp;amp;" became "&amp;" in the first pass and becomes "&" here.
                    strFileName = HttpUtility.HtmlDecode(strTitle);

                    // The title, m_VideoTitle and the file name all take the decoded text at this
                    // point. Only strFileName then has invalid characters stripped, so the
                    // displayed title keeps them.
                    strFileName = m_VideoTitle=strTitle = strFileName;

                    // Builds an escaped character class from every invalid file-name character and
                    // removes each match. On Windows, "a/b:c" becomes "abc".
                    string invalid = new string(Path.GetInvalidFileNameChars());

                    strFileName = Regex.Replace(strFileName, "[" + Regex.Escape(invalid) + "]", "");
                }
                // Reads the thumbnail URL from an og:image meta tag that uses either a property or
                // a name attribute. The URL is in group 2, because group 1 holds the attribute
                // name.
                m = m = Regex.Match(strSource, @"<meta\ (property|name)=""og:image""\ content=""(.*?)""", RegexOptions.IgnoreCase);

                if (m != null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count > 2)
                {
                    m_ImagePath = m.Groups[2].ToString();
                    if (m_ImagePath.StartsWith("//"))
                    {
                        m_ImagePath = "https:" + m_ImagePath;
                    }
                }
                if (oTable.Rows.Count > 0)
                {
                    // The requested quality is derived from m_Quality with spaces removed, but
                    // only when no value is set yet. A value already present, for example from a
                    // resume, is kept.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string strDownloadUrl = string.Empty;
                    string strExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With one row, that row is used whatever quality was requested. Its label
                        // replaces m_QualityWithoutSpace, so the file name shows the quality
                        // actually downloaded.
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // With several rows, a request for highres, hd1080 or hd720 is looked
                            // up as hd720. Any other request is looked up by its lowercased label.
                            // GetDownloadUrl returns the URL, or an empty string that the next
                            // block tests, and fills strExt by reference.
                            string strQualityTemp = m_QualityWithoutSpace.ToLower();

                            if (strQualityTemp == "highres" || strQualityTemp == "hd1080" || strQualityTemp == "hd720")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "hd720", ref strExt);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, strQualityTemp, ref strExt);
                            }
                        }
                    }

                    // When no row matched and a QualityNotAvailable subscriber exists, the handler
                    // receives the table and may replace m_QualityWithoutSpace by reference.
                    // Spaces are then stripped and the lookup runs once more. With no subscriber,
                    // the URL stays empty and the check below reports the error.
                    if ((string.IsNullOrEmpty(strDownloadUrl) && QualityNotAvailable != null))
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, oException);
                            return;
                        }
                    }
                    if (string.IsNullOrEmpty(strDownloadUrl))
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        DownloadErrorHandler(this, new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured")));
                        return;
                    }
                    // The path is m_Location plus title, underscore, quality and extension. For
                    // example, title "My Clip", quality hd720 and extension .mp4 give "My
                    // Clip_hd720.mp4". An empty title yields a name that starts with "_".
                    strFileName = Path.Combine(m_Location, strFileName + "_" + m_QualityWithoutSpace + strExt);

                    // Passes the name to Program.GetUniqueFileName together with m_VideoTitle,
                    // which the title step above has already set.
                    strFileName = GetUniqueFileName(strFileName);

                    m_DownloadUrl = strDownloadUrl;

                    // When resuming with a stored m_DownloadFileName, that earlier name is reused
                    // so the existing file is continued. Otherwise the new unique name is stored
                    // in both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume == true)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strFileName;
                    }
                    m_VideoTitle = strTitle;

                    // The state is set and saved before DownloadStartedHandler and Start run, so
                    // the stored record already reads Downloading when listeners react and the
                    // transfer begins.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();

                    DownloadStartedHandler(this, strTitle, m_ImagePath);

                    Start();
                }
                else
                {
                    // Reached when neither the videos array nor the bridge sources produced a row.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oException);
                }
            }
            catch (Exception ex)
            {
                // Errors while parsing or choosing a stream are logged, the state is set to
                // ErrorOccured and listeners are told.
                oErrorLog.Write("StartDownloadAdobeTv", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
		
		/// <summary>
		/// Fetches the same page as StartDownloadAdobeTv but does not download anything. It
		/// collects the src of each iframe as a row labelled youtube and large, then hands the
		/// table to CheckForMoreFilesHandler. Parse errors are only logged: the state stays
		/// unchanged and no error event is raised.
		/// </summary>
		private void StartDownloadAdobeTvHelper()
        {
            if (!ShouldContinue())
            {
                return;
            }
            HttpWebRequest HttpWReq = null;
            HttpWebResponse HttpWResp = null;

            try
            {
                HttpWReq = (HttpWebRequest)WebRequest.Create(m_Videourl);

                if (m_UseProxy)
                {
                    WebProxy proxy = new WebProxy(m_Address, m_Port);
                    HttpWReq.Proxy = proxy;
                }
                else
                {
                    HttpWReq.Proxy = null;
                }


                Program.DoNotUnEscape(HttpWReq.Address);
                HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();

                strSource = new StreamReader(HttpWResp.GetResponseStream(),
                Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // Only the fetch step reports failures to listeners and saves the error state.
                // Failures after that are logged silently in the catch at the end of the method.
                oErrorLog.Write("StartDownloadAdobeTvHelper|DownloadString", ex.Message);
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

                if (!string.IsNullOrEmpty(strSource))
                {
                    // Matches only iframes whose src attribute comes right after "<iframe", with
                    // spaces allowed in between. An iframe that lists another attribute first is
                    // not collected.
                    string patternIframe = @"<iframe[ ]{0,}src=""(.*?)""";

                    foreach (Match m1 in Regex.Matches(strSource, patternIframe,
                    RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline))
                    {
                        if (m1 != null && !string.IsNullOrEmpty(m1.Value) && m1.Groups.Count > 1)
                        {
                            string VideoUrl = m1.Groups[1].Value;
                            if (!string.IsNullOrEmpty(VideoUrl))
                            {
                                string strXmlUrl = VideoUrl;

                                // A protocol-relative iframe source such as //host/embed/x gets an
                                // https scheme.
                                if (VideoUrl.StartsWith("//"))
                                {
                                    strXmlUrl = "https:" + VideoUrl;
                                }
                                // Before the first iframe is added, a row with the URL "dummy" is
                                // inserted, so one iframe already yields two rows and passes the
                                // count check after the loop.
                                if (oTable.Rows.Count == 0)
                                {
                                    AddToDownloadTable(oTable, "dummy", "youtube", "large");
                                }
                                AddToDownloadTable(oTable, strXmlUrl, "youtube", "large");
                            }
                        }
                    }
                }
                // The handler is called only when something subscribes to CheckForMoreFiles and
                // the table holds more than one row. It receives an empty string as its third
                // argument.
                if (oTable.Rows.Count > 0 && CheckForMoreFiles != null  &&  oTable.Rows.Count > 1)
				{
					CheckForMoreFilesHandler(this,oTable,string.Empty);
				}
            }
            catch (Exception ex)
            {
                // Only logs the error; m_DownloadState and listeners are left as they are.
                oErrorLog.Write("StartDownloadAdobeTvHelper", ex.Message);
            }
        }
        /// <summary>
        /// Extracts a video id from m_Videourl and requests the site's JSON description for that
        /// id. Each entry under info.rfiles becomes a flv row labelled by its type. When the JSON
        /// has no "info" object, the whole job passes to StartDownloadS56_2. Otherwise the page
        /// itself is fetched for the title before a row is chosen and the download starts.
        /// </summary>
        private void StartDownloadS56()
        {
            if (!ShouldContinue())
            {
                return;
            }
            string strFileName = string.Empty;
            HttpWebRequest HttpWReq = null;
            HttpWebResponse HttpWResp = null;
            try
            {
                // Captures the text after "v_" or "vid-" up to the first '.', so
                // ".../v_ABC123.html" yields ABC123. Without a match the id stays empty, and the
                // request below still goes out with an empty path segment.
                string patternVideopattern = @"(v_|vid-)(.*?)\.";
                string strVideoId = string.Empty;
                Match m1 = Regex.Match(m_Videourl, patternVideopattern, RegexOptions.IgnoreCase);

                if (m1 != null && !string.IsNullOrEmpty(m1.Value) && m1.Groups.Count > 2)
                {
                    strVideoId = m1.Groups[2].Value;
                }
                HttpWReq = (HttpWebRequest)WebRequest.Create(string.Format("http://vxml.56.com/json/{0}/?src=site", strVideoId));

                if (m_UseProxy)
                {
                    WebProxy proxy = new WebProxy(m_Address, m_Port);
                    HttpWReq.Proxy = proxy;
                }
                else
                {
                    HttpWReq.Proxy = null;
                }


                Program.DoNotUnEscape(HttpWReq.Address);
                HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();

                strSource = new StreamReader(HttpWResp.GetResponseStream(),
                Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadS56|DownloadString", ex.Message);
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

                string strTitle = string.Empty;
                if (!string.IsNullOrEmpty(strSource))
                {
                    // The whole response body is decoded as JSON and cast to Hashtable. A body
                    // that is not an object throws into the outer catch.
                    object jObj = cJson.JsonDecode(strSource);

                    if (jObj != null)
                    {
                        Hashtable jsonTable = (Hashtable)jObj;

                        // Only a missing or null "info" leads to the fallback. An info object
                        // without rfiles simply adds no rows and ends in the error branch.
                        if (jsonTable.ContainsKey("info") && jsonTable["info"] != null)
                        {
                            Hashtable jsonInfoTable = (Hashtable)jsonTable["info"];

                            if (jsonInfoTable.ContainsKey("rfiles") && jsonInfoTable["rfiles"] != null)
                            {
                                // Each rfiles entry is read for url and type, and the type is
                                // lowercased. super maps to hd720, clear to large and normal to
                                // medium. Any other type leaves the label empty, and the entry is
                                // skipped.
                                foreach (Hashtable item in (ArrayList)jsonInfoTable["rfiles"])
                                {
                                    string strUrl = string.Empty;
                                    string qualityType = string.Empty;
                                    if (item.ContainsKey("url") && item["url"] != null)
                                    {
                                        strUrl = Convert.ToString(item["url"]);
                                    }
                                    if (item.ContainsKey("type") && item["type"] != null)
                                    {
                                        qualityType = Convert.ToString(item["type"]);
                                    }
                                    string dlQuality = string.Empty;
									
									if(!string.IsNullOrEmpty(qualityType))
									{
										qualityType = qualityType.ToLower();
									}
									if(qualityType == "super")
                                    {
                                        dlQuality = "hd720";
                                    }
                                    else if(qualityType == "clear")
                                    {
                                        dlQuality = "large";
                                    }
                                    else if(qualityType == "normal")
                                    {
                                        dlQuality = "medium";
                                    }
                                    if (!string.IsNullOrEmpty(strUrl) && !string.IsNullOrEmpty(dlQuality))
                                    {
                                        AddToDownloadTable(oTable, strUrl, "flv", dlQuality);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // StartDownloadS56_2 takes over from here. This method returns
                            // immediately and changes no state itself.
                            StartDownloadS56_2();
                            return;
                        }
                    }
                }
                if (oTable.Rows.Count > 0)
                {
                    // A second request fetches the page itself, because the title is not read from
                    // the JSON. Failures here throw into the outer catch and are reported as
                    // download errors.
                    HttpWReq = (HttpWebRequest)WebRequest.Create(m_Videourl);
                    if (m_UseProxy)
                    {
                        WebProxy proxy = new WebProxy(m_Address, m_Port);
                        HttpWReq.Proxy = proxy;
                    }
                    else
                    {
                        HttpWReq.Proxy = null;
                    }


                    Program.DoNotUnEscape(HttpWReq.Address);
                    HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();

                    strSource = new StreamReader(HttpWResp.GetResponseStream(),
                    Encoding.Default).ReadToEnd();

                    string StrTitlePattern = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";

                    Match mtit = Regex.Match(strSource, StrTitlePattern, RegexOptions.IgnoreCase);

                    if (mtit == null || string.IsNullOrEmpty(mtit.Value))
                    {
                        string StrTitlePattern1 = @"<title>(.*?)</title>";
                        mtit = Regex.Match(strSource, StrTitlePattern1, RegexOptions.IgnoreCase);
                    }
                    if (mtit == null || string.IsNullOrEmpty(mtit.Value))
                    {
                        string StrTitlePattern1 = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                        mtit = Regex.Match(strSource, StrTitlePattern1, RegexOptions.IgnoreCase);
                    }
                    if (mtit != null && !string.IsNullOrEmpty(mtit.Value) && mtit.Groups.Count > 1)
                    {
                        strTitle = mtit.Groups[1].Value;
                        // Here URL decoding, HTML decoding, pipe removal and trimming happen
                        // before the ANSI-to-UTF-8 reinterpretation below, which is the reverse of
                        // the order used for the other two sites.
                        strTitle = DecodedUrl(strTitle);
                        strTitle = HttpUtility.HtmlDecode(strTitle);
                        strTitle = strTitle.Replace("|", string.Empty);
                        strTitle = strTitle.Trim();
                    }
                }
                // Runs only when a title was found. The re-decoded text then sets m_VideoTitle,
                // and the file name is the same text with invalid file-name characters removed.
                if (!string.IsNullOrEmpty(strTitle))
                {
                    Byte[] bytes;

                    bytes = Encoding.Default.GetBytes(strTitle);
                    strTitle = Encoding.UTF8.GetString(bytes);

                    strFileName = HttpUtility.HtmlDecode(strTitle);
                    strFileName = m_VideoTitle =strTitle = strFileName;

                    string invalid = new string(Path.GetInvalidFileNameChars());

                    strFileName = Regex.Replace(strFileName, "[" + Regex.Escape(invalid) + "]", "");
                }
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string strDownloadUrl = string.Empty;
                    string strExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string strQualityTemp = m_QualityWithoutSpace.ToLower();

                            // Rows from this site carry only hd720, large or medium. So 8k, 4k,
                            // highres, hd1080 and hd720 requests map to hd720, and small maps to
                            // medium. For example, a request for small picks the medium row. Any
                            // other request is passed through unchanged and without lowercasing.
                            if (strQualityTemp == "8k" || strQualityTemp == "4k" || strQualityTemp == "highres" || strQualityTemp == "hd1080" || strQualityTemp == "hd720")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "hd720", ref strExt);
                            }
                            else if (strQualityTemp == "large")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "large", ref strExt);
                            }
                            else if (strQualityTemp == "medium" ||  strQualityTemp == "small")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "medium", ref strExt);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                            }
                        }
                    }
                    
                    // Same fallback as the Adobe path: the QualityNotAvailable handler may set a
                    // new quality by reference, spaces are stripped and the lookup is repeated.
                    if ((string.IsNullOrEmpty(strDownloadUrl) && QualityNotAvailable != null))
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, oException);
                            return;
                        }
                    }
                    if (string.IsNullOrEmpty(strDownloadUrl))
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        DownloadErrorHandler(this, new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured")));
                        return;
                    }
                    // The file name is built as in StartDownloadAdobeTv: location, title,
                    // underscore, the chosen quality and the extension returned by the lookup.
                    strFileName = Path.Combine(m_Location, strFileName + "_" + m_QualityWithoutSpace + strExt);

                    strFileName = GetUniqueFileName(strFileName);
                    m_DownloadUrl = strDownloadUrl;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume == true)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strFileName;
                    }
                    m_VideoTitle = strTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    // This method never reads a thumbnail, so the event receives whatever
                    // m_ImagePath already holds.
                    DownloadStartedHandler(this, strTitle, m_ImagePath);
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
                oErrorLog.Write("StartDownloadS56", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
        /// <summary>
        /// Calls a JSON API for the id taken from the last URL segment and turns its single
        /// "result" entry into at most one flv row. The quality label comes from the height part of
        /// the "size" field. The page is then fetched for the title and thumbnail before the
        /// download starts.
        /// </summary>
        private void StartDownloadBambuser()
        {
            if (!ShouldContinue())
            {
                return;
            }
            string strFileName = string.Empty;
            HttpWebRequest HttpWReq = null;
            HttpWebResponse HttpWResp = null;
            try
            {
                string strVideoId = string.Empty;
                // The id is the text after the last '/'. For ".../v/12345" that gives 12345; a URL
                // ending in '/' gives an empty id.
                string[] vid1 = m_Videourl.Split(new string[] { "/" }, StringSplitOptions.None);
                strVideoId = vid1[vid1.Length - 1];

                HttpWReq = (HttpWebRequest)WebRequest.Create(string.Format("http://player-c.api.bambuser.com/getVideo.json?&api%5Fkey=YOUR_API_KEY&vid={0}", strVideoId));

                // A browser-style user agent is sent on this API request and again on the page
                // request further down.
                HttpWReq.UserAgent = "Mozilla/5.0";
                if (m_UseProxy)
                {
                    WebProxy proxy = new WebProxy(m_Address, m_Port);
                    HttpWReq.Proxy = proxy;
                }
                else
                {
                    HttpWReq.Proxy = null;
                }


                Program.DoNotUnEscape(HttpWReq.Address);
                HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();

                strSource = new StreamReader(HttpWResp.GetResponseStream(),
                Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadBambuser|DownloadString", ex.Message);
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


                string strTitle = string.Empty;
                if (!string.IsNullOrEmpty(strSource))
                {
                    // The body is URL-decoded before JSON decoding, so escaped characters in the
                    // response are resolved first.
                    object jObj = cJson.JsonDecode(DecodedUrl(strSource));

                    if (jObj != null)
                    {
                        Hashtable jsonTable = (Hashtable)jObj;

                        // Only one result object is read, so this site adds at most one row per
                        // call.
                        if (jsonTable.ContainsKey("result") && jsonTable["result"] != null)
                        {
                            Hashtable jsonVersionTable = (Hashtable)jsonTable["result"];

                            string strUrl = string.Empty;
                            string dlSize = string.Empty;
                            string dlQuality = string.Empty;
                            if (jsonVersionTable.ContainsKey("url") && jsonVersionTable["url"] != null)
                            {
                                strUrl = Convert.ToString(jsonVersionTable["url"]);
                            }
                            if (jsonVersionTable.ContainsKey("size") && jsonVersionTable["size"] != null)
                            {
                                dlSize = Convert.ToString(jsonVersionTable["size"]);
                            }
                            if (!string.IsNullOrEmpty(dlSize))
                            {
                                // The size must look like WIDTHxHEIGHT and split into exactly two
                                // parts. Any other form leaves the label empty, and no row is
                                // added. "1280x720" gives height 720, which maps to hd720;
                                // "640x360" gives 360, which maps to medium.
                                string[] res2 = dlSize.Split(new string[] { "x" }, StringSplitOptions.None);

                                if (res2.Length == 2)
                                {
									int intHeight =  0;
                                    // A non-numeric height throws and ends in the outer catch,
                                    // which reports it as an error.
                                    intHeight = Convert.ToInt32(res2[1]);
									// Uses the same exclusive height thresholds as the Adobe
									// bridge path, from 8k above 2160 down to small above 0.
									if (intHeight > 2160)
									{
										dlQuality= "8k";
									}
									else if (intHeight > 1440)
									{
										dlQuality= "4k";
									}
									else if (intHeight > 1080)
									{
										dlQuality= "highres";
									}
									else if (intHeight > 720)
									{
										dlQuality= "hd1080";
									}
									else if (intHeight > 480)
									{
										dlQuality= "hd720";
									}
									else if (intHeight > 360)
									{
										dlQuality= "large";
									}
									else if (intHeight > 240)
									{
										dlQuality= "medium";
									}
									else if (intHeight > 0)
									{
										dlQuality= "small";
									}
									else
									{
										dlQuality = string.Empty;
									}
                                }
                            }
                            // A row is added only with both a URL and a label. Without them oTable
                            // stays empty, and the method ends in the error branch.
                            if (!string.IsNullOrEmpty(strUrl) && !string.IsNullOrEmpty(dlQuality))
                            {
                                AddToDownloadTable(oTable, strUrl, "flv", dlQuality);
                            }
                        }
                    }
                }
                if (oTable.Rows.Count > 0)
                {
                    // The page itself is fetched for the title and thumbnail, replacing the API
                    // response held in strSource.
                    HttpWReq = (HttpWebRequest)WebRequest.Create(m_Videourl);
                    HttpWReq.UserAgent = "Mozilla/5.0";
                    if (m_UseProxy)
                    {
                        WebProxy proxy = new WebProxy(m_Address, m_Port);
                        HttpWReq.Proxy = proxy;
                    }
                    else
                    {
                        HttpWReq.Proxy = null;
                    }


                    Program.DoNotUnEscape(HttpWReq.Address);
                    HttpWResp = (HttpWebResponse)HttpWReq.GetResponse();

                    strSource = new StreamReader(HttpWResp.GetResponseStream(),
                    Encoding.Default).ReadToEnd();

                    string StrTitlePattern = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";

                    Match mtit = Regex.Match(strSource, StrTitlePattern, RegexOptions.IgnoreCase);

                    if (mtit == null || string.IsNullOrEmpty(mtit.Value))
                    {
                        string StrTitlePattern1 = @"<title>(.*?)</title>";
                        mtit = Regex.Match(strSource, StrTitlePattern1, RegexOptions.IgnoreCase);
                    }
                    if (mtit == null || string.IsNullOrEmpty(mtit.Value))
                    {
                        string StrTitlePattern1 = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                        mtit = Regex.Match(strSource, StrTitlePattern1, RegexOptions.IgnoreCase);
                    }
                    if (mtit != null && !string.IsNullOrEmpty(mtit.Value) && mtit.Groups.Count > 1)
                    {
                        strTitle = mtit.Groups[1].Value;
                        Byte[] bytes;

                        bytes = Encoding.Default.GetBytes(strTitle);
                        strTitle = Encoding.UTF8.GetString(bytes);
                        strTitle = DecodedUrl(strTitle);
                        strTitle = HttpUtility.HtmlDecode(strTitle);
                        strTitle = strTitle.Replace("|", string.Empty);
                        strTitle = strTitle.Trim();
                    }
                }
                if (!string.IsNullOrEmpty(strTitle))
                {
                    strFileName = HttpUtility.HtmlDecode(strTitle);
                    m_VideoTitle = strTitle = strFileName;
                    string invalid = new string(Path.GetInvalidFileNameChars());
                    strFileName = Regex.Replace(strFileName, "[" + Regex.Escape(invalid) + "]", "");
                }
                // Reads og:image from a property or name attribute. Unlike the Adobe path, a
                // protocol-relative address is stored without adding a scheme.
                var m = Regex.Match(strSource, @"<meta\ (property|name)=""og:image""\ content=""(.*?)""", RegexOptions.IgnoreCase);

                if (m != null && !string.IsNullOrEmpty(m.Value) && m.Groups.Count > 2)
                {
                    m_ImagePath = m.Groups[2].ToString();
                }
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string strDownloadUrl = string.Empty;
                    string strExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // Because this method adds at most one row, this branch is taken whenever
                        // oTable held no rows beforehand. The row's own label then becomes the
                        // quality in the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // With several rows, the requested label is passed to GetDownloadUrl
                            // unchanged, with no mapping as on the other two sites.
                            strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                        }
                    }

                    // When the lookup finds nothing and QualityNotAvailable has a subscriber, the
                    // handler can choose another quality by reference before a second lookup.
                    if ((string.IsNullOrEmpty(strDownloadUrl) && QualityNotAvailable != null))
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, oException);
                            return;
                        }
                    }
                    // The name is built from the location, the stripped title, the quality and the
                    // extension in the same way as on the other two sites.
                    strFileName = Path.Combine(m_Location, strFileName + "_" + m_QualityWithoutSpace + strExt);

                    strFileName = GetUniqueFileName(strFileName);

                    m_DownloadUrl = strDownloadUrl;

                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume == true)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = strFileName;
                    }
                    m_VideoTitle = strTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strTitle, m_ImagePath);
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
                oErrorLog.Write("StartDownloadBambuser", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
        /// <summary>
        /// Marks this download as history and persists that flag through SaveDetail. No file is
        /// deleted and no transfer is stopped in this method.
        /// </summary>
        public void Remove()
        {
            m_History = true;
            SaveDetail();
        }
        /// <summary>
        /// Passes m_VideoTitle as the second argument, so the title has to be assigned before this
        /// call. The start methods do so whenever they find a title.
        /// </summary>
        private string GetUniqueFileName(string sFileName)
        {
            return Program.GetUniqueFileName(sFileName, m_VideoTitle);
        }

        /// <summary>
        /// Forwards to Program.GetUniqueFileName with the caller's own second name in place of
        /// m_VideoTitle.
        /// </summary>
        private string GetUniqueFileName(string sFileName, string sOriginalFileName)
        {
            return Program.GetUniqueFileName(sFileName, sOriginalFileName);
        }
    }
}
