/*
 * Resolves a Blip.tv or Blinkx page URL into a direct media URL and starts the transfer. Each
 * method fetches a JSON document into the shared strSource field, optionally through a proxy. It
 * then adds one candidate row per stream to oTable, labelled by a height bucket, and takes the
 * title from the JSON or from title meta tags. Next it chooses a row by m_QualityWithoutSpace,
 * letting QualityNotAvailable subscribers pick another label when none matches. Finally it builds
 * a unique file path under m_Location, sets the state to Downloading, saves, raises the started
 * event and calls Start. Blinkx entries hosted on YouTube are handed to StartDownloadYoutube, and
 * failures set ErrorOccured and raise the error event.
 */
using Microsoft.Win32.TaskScheduler;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;
using System.ServiceProcess;
using System.Runtime.InteropServices;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region Private Function

        #region StartDownloadBliptv

        /// <summary>
        /// Starts the download bliptv.
        /// </summary>
        private void StartDownloadBliptv()
        {
            // When ShouldContinue reports false, the method returns before any request is made,
            // with no state changed and no event raised.
            if(!ShouldContinue())
            {
                return;
            }   

            // fileName stays empty if no title is found, so the final name then starts with the
            // separator, for example "_hd720.mp4".
            var fileName = string.Empty;
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            try
            {
                // The JSON form of the page is requested by appending a query to the page URL; a
                // URL ending in "/show-123" becomes "/show-123?skin=json&no_wrap=1".
                request = (HttpWebRequest)(WebRequest.Create(string.Format("{0}?skin=json&no_wrap=1", this.m_Videourl)));
                request.UserAgent = "Mozilla/5.0";

                // With m_UseProxy set, every request from this method goes through the proxy at
                // m_Address and m_Port.
                if (this.m_UseProxy)
                {
                    WebProxy proxyObject = new WebProxy(m_Address, m_Port);
                    request.Proxy = proxyObject;
                }
                else
                {
                    // A null Proxy makes HttpWebRequest connect directly, bypassing any system
                    // default proxy.
                    request.Proxy = null;
                }

                // This runs on the request's Uri after the request is created and before
                // GetResponse sends it, so anything it changes applies to this request.
                Program.DoNotUnEscape(request.Address);

                // HttpWebRequest throws a WebException for error status codes, so any HTTP failure
                // also ends in the catch below.
                response = (HttpWebResponse)(request.GetResponse());

                // The body is decoded with the platform default encoding and kept in strSource,
                // which the JSON parsing and both title regexes below read.
                this.strSource = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // The "|DownloadString" tag separates fetch failures from parse failures in the
                // log. SaveDetail persists the error state, and the return keeps the parsing step
                // from running on whatever strSource held before.
                this.oErrorLog.Write("StartDownloadBliptv|DownloadString", ex.Message);
                m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {
                // Returns without raising anything when the state is already ErrorOccured.
                if (m_DownloadState == VideoDownloader.enumDownloadState.ErrorOccured)
                {
                    return;
                }

                // The title comes from the JSON "title" first; the meta-tag regexes below run only
                // if that leaves it empty.
                var videoTitel = string.Empty;

                if (!string.IsNullOrEmpty(strSource))
                {
                    // Each cast below assumes the JSON shape: objects as Hashtable and arrays as
                    // ArrayList. A different shape throws InvalidCastException, which the outer
                    // catch reports.
                    var result = cJson.JsonDecode(strSource);

                    // A null decode result skips all row collection, so the method ends in the
                    // no-rows error branch.
                    if (result != null)
                    {
                        var results = (Hashtable)result;
                        if (results.ContainsKey("Post") && results["Post"] != null)
                        {
                            var episodeResult = (Hashtable)results["Post"];

                            if (episodeResult.ContainsKey("title") && episodeResult["title"] != null)
                            {
                                videoTitel = Convert.ToString(episodeResult["title"]);
                            }

                            // Each entry in additionalMedia becomes a candidate only if it has a
                            // non-empty "url" and a positive "media_height"; a missing height
                            // stays 0 and the entry is skipped.
                            if (episodeResult.ContainsKey("additionalMedia") && episodeResult["additionalMedia"] != null)
                            {
                                var additionalMedias = (ArrayList)episodeResult["additionalMedia"];

                                for (int i = 0; i < additionalMedias.Count; i++)
                                {
                                    var item = (Hashtable)additionalMedias[i];

                                    var _mediaUrl = string.Empty;
                                    var _type = string.Empty;
                                    int _resolutionNumber = 0;

                                    if (item.ContainsKey("url") && item["url"] != null)
                                    {
                                        _mediaUrl = Convert.ToString(item["url"]);
                                    }

                                    if (item.ContainsKey("extension") && item["extension"] != null)
                                    {
                                        _type = Convert.ToString(item["extension"]);
                                    }
                                    if (item.ContainsKey("media_height") && item["media_height"] != null)
                                    {
                                        // Convert.ToInt32 accepts a number or a numeric string.
                                        // Any other value throws a FormatException, which aborts
                                        // the whole method through the outer catch even if other
                                        // entries were valid.
                                        _resolutionNumber = Convert.ToInt32(item["media_height"]);
                                    }

                                    if (!string.IsNullOrEmpty(_mediaUrl) && _resolutionNumber > 0)
                                    {
                                        // A showplayer parameter carrying the current year is
                                        // appended, joined with "&" when the URL already has a
                                        // query and with "?" otherwise; "clip.mp4" becomes
                                        // "clip.mp4?showplayer=" plus the year.
                                        if (_mediaUrl.Contains("?"))
                                        {
                                            _mediaUrl += "&showplayer=" + DateTime.Now.Year.ToString();
                                        }
                                        else
                                        {
                                            _mediaUrl += "?showplayer=" + DateTime.Now.Year.ToString();
                                        }

                                        string _resolutionString = string.Empty;

                                        // Each bucket covers the heights above the next lower
                                        // threshold. For example, 720 gives hd720, 721 to 1080
                                        // give hd1080, 1081 to 1440 give highres, 1441 to 2160
                                        // give 4k, anything above gives 8k, and 1 to 240 give
                                        // small.
                                        if (_resolutionNumber > 2160)
                                        {
                                            _resolutionString = "8k";
                                        }
                                        else if (_resolutionNumber > 1440)
                                        {
                                            _resolutionString = "4k";
                                        }
                                        else if (_resolutionNumber > 1080)
                                        {
                                            _resolutionString = "highres";
                                        }
                                        else if (_resolutionNumber > 720)
                                        {
                                            _resolutionString = "hd1080";
                                        }
                                        else if (_resolutionNumber > 480)
                                        {
                                            _resolutionString = "hd720";
                                        }
                                        else if (_resolutionNumber > 360)
                                        {
                                            _resolutionString = "large";
                                        }
                                        else if (_resolutionNumber > 240)
                                        {
                                            _resolutionString = "medium";
                                        }
                                        else if (_resolutionNumber > 0)
                                        {
                                            _resolutionString = "small";
                                        }
                                        else
                                        {
                                            _resolutionString = string.Empty;
                                        }

                                        // Only labels known to oResolutionValue are added; a
                                        // stream whose label is absent from it is dropped without
                                        // notice.
                                        if (oResolutionValue.ContainsKey(_resolutionString))
                                        {
                                            AddToDownloadTable(oTable, _mediaUrl, _type, _resolutionString);
                                        }
                                    }
                                }
                            }

                            // The main "media" object follows the same rules, except that it reads
                            // "height" and derives the extension from "mimeType".
                            if (episodeResult.ContainsKey("media") && episodeResult["media"] != null)
                            {
                                var media = (Hashtable)episodeResult["media"];
                                
                                var _mediaUrl = string.Empty;
                                var _mimeType = string.Empty;
                                var _type = string.Empty;
                                int _resolutionNumber = 0;

                                if (media.ContainsKey("url") && media["url"] != null)
                                {
                                    _mediaUrl = Convert.ToString(media["url"]);
                                }

                                if (media.ContainsKey("mimeType") && media["mimeType"] != null)
                                {
                                    _mimeType = Convert.ToString(media["mimeType"]);
                                }
                                if (media.ContainsKey("height") && media["height"] != null)
                                {
                                    _resolutionNumber = Convert.ToInt32(media["height"]);
                                }

                                if (!string.IsNullOrEmpty(_mediaUrl) && _resolutionNumber > 0)
                                {
                                    if (_mediaUrl.Contains("?"))
                                    {
                                        _mediaUrl += "&showplayer=" + DateTime.Now.Year.ToString();
                                    }
                                    else
                                    {
                                        _mediaUrl += "?showplayer=" + DateTime.Now.Year.ToString();
                                    }

                                    // The pattern's group captures what follows "video/" to the
                                    // end of the MIME type, for example "mp4" in "video/mp4"; a
                                    // MIME type without "video/" does not match it.
                                    _type = GetMatchedValue(_mimeType, "video/(.*?)$");

                                    string _resolutionString = string.Empty;

                                    if (_resolutionNumber > 2160)
                                    {
                                        _resolutionString = "8k";
                                    }
                                    else if (_resolutionNumber > 1440)
                                    {
                                        _resolutionString = "4k";
                                    }
                                    else if (_resolutionNumber > 1080)
                                    {
                                        _resolutionString = "highres";
                                    }
                                    else if (_resolutionNumber > 720)
                                    {
                                        _resolutionString = "hd1080";
                                    }
                                    else if (_resolutionNumber > 480)
                                    {
                                        _resolutionString = "hd720";
                                    }
                                    else if (_resolutionNumber > 360)
                                    {
                                        _resolutionString = "large";
                                    }
                                    else if (_resolutionNumber > 240)
                                    {
                                        _resolutionString = "medium";
                                    }
                                    else if (_resolutionNumber > 0)
                                    {
                                        _resolutionString = "small";
                                    }
                                    else
                                    {
                                        _resolutionString = string.Empty;
                                    }

                                    // Rows from additionalMedia and from media accumulate in the
                                    // same oTable, so one label can appear in more than one row.
                                    if (oResolutionValue.ContainsKey(_resolutionString))
                                    {
                                        AddToDownloadTable(oTable, _mediaUrl, _type, _resolutionString);
                                    }
                                }
                            }
                        }
                    }
                }
                // The fallback regexes search strSource, which here holds the JSON response text,
                // so they find a title only if that text contains such a meta tag.
                if (string.IsNullOrEmpty(videoTitel))
                {
                    // The lazy group stops at the first double quote, so a quote inside the
                    // content cuts the title short.
                    string titleStr = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";
                    Match titlematch = Regex.Match(strSource, titleStr, RegexOptions.IgnoreCase);

                    if (titlematch != null && !string.IsNullOrEmpty(titlematch.Value))
                    {
                        if (titlematch.Groups.Count > 1)
                        {
                            videoTitel = titlematch.Groups[1].Value;
                            // The text was read with the default encoding, so turning it back into
                            // bytes and decoding them as UTF-8 repairs multibyte characters when
                            // the page was UTF-8 and the default is a single-byte code page; "Ã©"
                            // becomes "é".
                            Byte[] bytes = Encoding.Default.GetBytes(videoTitel);
                            videoTitel = Encoding.UTF8.GetString(bytes);
                            videoTitel = DecodedUrl(videoTitel);
                            // Vertical bars are removed, then surrounding spaces.
                            videoTitel = videoTitel.Replace("|", string.Empty);
                            videoTitel = videoTitel.Trim();
                        }
                    }

                    if (string.IsNullOrEmpty(videoTitel))
                    {
                        // The og:title fallback applies the same cleanup without the byte
                        // round-trip.
                        titleStr = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                        titlematch = Regex.Match(strSource, titleStr, RegexOptions.IgnoreCase);
                        if (titlematch != null && !string.IsNullOrEmpty(titlematch.Value))
                        {
                            if (titlematch.Groups.Count > 1)
                            {
                                videoTitel = titlematch.Groups[1].Value;
                                videoTitel = DecodedUrl(videoTitel);
                                videoTitel = videoTitel.Replace("|", string.Empty);
                                videoTitel = videoTitel.Trim();
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(videoTitel))
                {
                    // HTML entities are decoded before the title is stored, so "&amp;" is shown as
                    // "&". Only the file-name copy then loses characters that are invalid in
                    // Windows file names; for example, "A: B?" becomes "A B".
                    fileName = HttpUtility.HtmlDecode(videoTitel);
                    // The field and the local variable both take the entity-decoded title, so the
                    // started event and the saved detail show the readable form.
                    m_VideoTitle = videoTitel = fileName;
                    //changes for special character
                    String invalidChars = new string(Path.GetInvalidFileNameChars());
                    fileName = Regex.Replace(fileName, "[" + Regex.Escape(invalidChars) + "]", "");
                }

                // With no usable rows, this method sets the error state and raises the error
                // event.
                if (oTable.Rows.Count > 0)
                {
                    // The requested quality is normalised only when no value is set yet, so one
                    // set earlier, for example by a resumed download, is kept; "hd 720" becomes
                    // "hd720".
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, @"[ ]", "");
                    }

                    string strDownloadUrl = string.Empty;
                    string strExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // A single row is taken whatever quality was requested, and the label is
                        // replaced by the row's own label. The code reads column 0 as the URL,
                        // column 1 as the extension and column 2 as the label, so a row (url,
                        // "mp4", "hd720") gives ".mp4" and "hd720".
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);

                            strExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // With several rows, a request for 8k, 4k, highres or hd1080 is looked
                            // up as "hd1080". The comparison is lowercase, but other labels are
                            // passed in their original case.
                            var m_QualityToCheck = m_QualityWithoutSpace.ToLower();
                            if (m_QualityToCheck == "8k" || m_QualityToCheck == "4k" || m_QualityToCheck == "highres" ||
                                m_QualityToCheck == "hd1080")
                            {
                                // GetDownloadUrl returns the URL and fills strExt through its ref
                                // parameter.
                                strDownloadUrl = GetDownloadUrl(oTable, "hd1080", ref strExt);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                            }
                        }
                    }

                    // When no row matched and QualityNotAvailable has subscribers, the handler
                    // receives the table and may rewrite m_QualityWithoutSpace through ref. Its
                    // spaces are stripped before the lookup is retried, and only highres or hd1080
                    // are remapped to hd1080 here.
                    if (string.IsNullOrEmpty(strDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_QualityWithoutSpace, @"[ ]", "");
                            var m_QualityToCheck = m_QualityWithoutSpace.ToLower();
                            if (m_QualityToCheck == "highres" || m_QualityToCheck == "hd1080")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "hd1080", ref strExt);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                            }
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception exception = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, exception);
                            return;
                        }
                    }

                    // The path is location, title, "_", label and extension; for a location of
                    // "Videos", the title "My Clip", "hd720" and ".mp4", it is "Videos\My
                    // Clip_hd720.mp4" before GetUniqueFileName runs.
                    fileName = Path.Combine(this.m_Location, fileName + "_" + m_QualityWithoutSpace + strExt);
                    fileName = GetUniqueFileName(fileName);

                    m_DownloadUrl = strDownloadUrl;
                    // When resuming with a stored m_DownloadFileName, that earlier file name is
                    // reused and the newly built unique name is discarded. The single "&"
                    // evaluates both operands.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = fileName;
                    }
                    m_VideoTitle = videoTitel;
                    // The state is set before SaveDetail so the saved record shows Downloading.
                    // Start runs last, after the URL, file name and title fields are all set.
                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    // This method never sets m_ImagePath, so the event receives whatever value the
                    // field already holds.
                    DownloadStartedHandler(this, videoTitel, m_ImagePath);

                    Start();

                }
                else
                {
                    // With no candidate rows, the error event is raised with a localised generic
                    // message, and nothing is written to the error log.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception exception = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, exception);
                }
            }
            catch (Exception ex)
            {
                // Parsing failures are logged, the state is set to ErrorOccured and the error
                // event is raised.
                oErrorLog.Write("StartDownloadBliptv", ex.Message);
                // SaveDetail persists the error state so the stored record matches the failure.
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
        #endregion

        #region StartDownloadBlinkx

        /// <summary>
        /// Starts the download blinkx.
        /// </summary>
        private void StartDownloadBlinkx()
        {
            // When ShouldContinue reports false, the method returns before the ID is parsed or any
            // request is made.
            if (!ShouldContinue())
            {
                return;
            }

            var fileName = string.Empty;
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            // _videoID stays empty when the URL does not match the pattern, and the API request is
            // still sent with an empty video parameter.
            var _videoID = string.Empty;

            try
            {
                // The lazy ".*?/" consumes the first path segment after the host, and the group
                // takes the rest of the URL. "blinkx.com/watch-video/abc123" gives "abc123", while
                // "blinkx.com/a/b/c" gives "b/c".
                var _pattern = @"blinkx.com/.*?/(.*?)$";
                var _match = Regex.Match(this.m_Videourl, _pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (_match != null && !string.IsNullOrEmpty(_match.Value))
                {
                    if (_match.Groups.Count > 1)
                    {
                        _videoID = _match.Groups[1].Value;
                    }
                }

                // The video ID is inserted unescaped into the API query string.
                request = (HttpWebRequest)(WebRequest.Create(string.Format("https://apib4.blinkx.com/api.php?action=play_video&video={0}&num_results=0", _videoID)));
                request.UserAgent = "Mozilla/5.0";

                // The proxy handling is the same as for Blip.tv: either the configured proxy or a
                // direct connection with no proxy.
                if (this.m_UseProxy)
                {
                    WebProxy proxyObject = new WebProxy(m_Address, m_Port);
                    request.Proxy = proxyObject;
                }
                else
                {
                    request.Proxy = null;
                }

                Program.DoNotUnEscape(request.Address);

                // Error status codes throw here and are handled by the catch below.
                response = (HttpWebResponse)(request.GetResponse());

                this.strSource = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
            catch (Exception ex)
            {
                // The fetch failure is logged under its own tag, the error state is persisted, and
                // the method returns before any parsing.
                this.oErrorLog.Write("StartDownloadBlinkx|DownloadString", ex.Message);
                m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }

            try
            {
                // Returns without raising anything when the state is already ErrorOccured.
                if (m_DownloadState == VideoDownloader.enumDownloadState.ErrorOccured)
                {
                    return;
                }

                var videoTitel = string.Empty;

                if (!string.IsNullOrEmpty(strSource))
                {
                    // The casts below expect "api" to be an object holding a "results" array of
                    // objects, each with an optional "media" array. Any other shape throws
                    // InvalidCastException into the outer catch.
                    var result = cJson.JsonDecode(strSource);

                    if (result != null)
                    {
                        var results = (Hashtable)result;
                        if (results.ContainsKey("api") && results["api"] != null)
                        {
                            var episodeApi = (Hashtable)results["api"];

                            if (episodeApi.ContainsKey("results") && episodeApi["results"] != null)
                            {
                                var episodeResults = (ArrayList)episodeApi["results"];

                                // The foreach casts each element to Hashtable, so a results array
                                // holding a non-object value throws.
                                foreach (Hashtable episodeResult in episodeResults)
                                {
                                    // Only results whose "_id" string equals the ID taken from the
                                    // URL are used. The comparison is case-sensitive, and an empty
                                    // ID matches only an empty "_id".
                                    if (!episodeResult.ContainsKey("_id") || episodeResult["_id"] == null ||
                                        Convert.ToString(episodeResult["_id"]) != _videoID)
                                    {
                                        continue;
                                    }

                                    string _host = string.Empty;

                                    if (episodeResult.ContainsKey("host") && episodeResult["host"] != null)
                                    {
                                        _host = Convert.ToString(episodeResult["host"]);
                                    }

                                    if (!string.IsNullOrEmpty(_host))
                                    {
                                        _host = _host.ToLower();
                                    }

                                    // A YouTube-hosted entry with a non-blank "host_uid" is passed
                                    // to StartDownloadYoutube as a watch URL, and this method
                                    // returns at once, leaving the table, title and state here
                                    // untouched. A missing or blank "host_uid" falls through to
                                    // the media handling.
                                    if (_host == "youtube")
                                    {
                                        string _host_uid = string.Empty;
                                        if (episodeResult.ContainsKey("host_uid") && episodeResult["host_uid"] != null)
                                        {
                                            _host_uid = Convert.ToString(episodeResult["host_uid"]);
                                            if (!string.IsNullOrEmpty(_host_uid))
                                            {
                                                _host_uid = _host_uid.Trim();
                                            }
                                            if (!string.IsNullOrEmpty(_host_uid))
                                            {
                                                var _ytUrl = "https://www.youtube.com/watch?v=" + _host_uid;
                                                this.StartDownloadYoutube(_ytUrl);
                                                return;
                                            }
                                        }
                                    }

                                    // If several results share the ID, a later title replaces an
                                    // earlier one while their media rows accumulate.
                                    if (episodeResult.ContainsKey("title") && episodeResult["title"] != null)
                                    {
                                        videoTitel = Convert.ToString(episodeResult["title"]);
                                    }
                                    if (episodeResult.ContainsKey("media") && episodeResult["media"] != null)
                                    {
                                        var episodeMedias = (ArrayList)episodeResult["media"];

                                        //loop for video resolutions
                                        foreach(Hashtable episodeMedia in episodeMedias)
                                        {
                                            string _type = string.Empty;
                                            if (episodeMedia.ContainsKey("type") && episodeMedia["type"] != null)
                                            {
                                                _type = Convert.ToString(episodeMedia["type"]);
                                            }

                                            if (!string.IsNullOrEmpty(_type))
                                            {
                                                _type = _type.ToLower();
                                            }

                                            // Only "flv" and "mp4" entries are kept. The check is
                                            // case-insensitive because of ToLower, and the
                                            // lowercased type becomes the file extension.
                                            if (_type == "flv" || _type == "mp4")
                                            {
                                                var _mediaUrl = string.Empty;
                                                int _height = 0;

                                                if (episodeMedia.ContainsKey("link") && episodeMedia["link"] != null)
                                                {
                                                    _mediaUrl = Convert.ToString(episodeMedia["link"]);
                                                }
                                                if (episodeMedia.ContainsKey("h") && episodeMedia["h"] != null)
                                                {
                                                    // A non-numeric "h" throws a FormatException, which
                                                    // aborts the method through the outer catch.
                                                    _height = Convert.ToInt32(episodeMedia["h"]);
                                                }

                                                if (!string.IsNullOrEmpty(_mediaUrl) && _height > 0)
                                                {
                                                    string _resolutionString = string.Empty;
                                                    // These buckets stop at hd1080, so any height above
                                                    // 720 is labelled hd1080; 2160 also gives hd1080.
                                                    if (_height > 720)
                                                    {
                                                        _resolutionString = "hd1080";
                                                    }
                                                    else if (_height > 480)
                                                    {
                                                        _resolutionString = "hd720";
                                                    }
                                                    else if (_height > 360)
                                                    {
                                                        _resolutionString = "large";
                                                    }
                                                    else if (_height > 240)
                                                    {
                                                        _resolutionString = "medium";
                                                    }
                                                    else if (_height > 0)
                                                    {
                                                        _resolutionString = "small";
                                                    }
                                                    else
                                                    {
                                                        _resolutionString = string.Empty;
                                                    }

                                                    // Heights whose label is not in oResolutionValue are
                                                    // skipped.
                                                    if (oResolutionValue.ContainsKey(_resolutionString))
                                                    {
                                                        AddToDownloadTable(oTable, _mediaUrl, _type, _resolutionString);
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
                // The fallback regexes run on the API response text and find a title only if it
                // contains these meta tags.
                if (string.IsNullOrEmpty(videoTitel))
                {
                    string titleStr = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";
                    Match titlematch = Regex.Match(strSource, titleStr, RegexOptions.IgnoreCase);

                    if (titlematch != null && !string.IsNullOrEmpty(titlematch.Value))
                    {
                        if (titlematch.Groups.Count > 1)
                        {
                            videoTitel = titlematch.Groups[1].Value;
                            // The byte round-trip re-reads default-encoded text as UTF-8, turning
                            // "Ã©" back into "é".
                            Byte[] bytes = Encoding.Default.GetBytes(videoTitel);
                            videoTitel = Encoding.UTF8.GetString(bytes);
                            videoTitel = DecodedUrl(videoTitel);
                            videoTitel = videoTitel.Replace("|", string.Empty);
                            videoTitel = videoTitel.Trim();
                        }
                    }

                    if (string.IsNullOrEmpty(videoTitel))
                    {
                        // The og:title fallback applies the same cleanup but skips the byte
                        // round-trip.
                        titleStr = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                        titlematch = Regex.Match(strSource, titleStr, RegexOptions.IgnoreCase);
                        if (titlematch != null && !string.IsNullOrEmpty(titlematch.Value))
                        {
                            if (titlematch.Groups.Count > 1)
                            {
                                videoTitel = titlematch.Groups[1].Value;
                                videoTitel = DecodedUrl(videoTitel);
                                videoTitel = videoTitel.Replace("|", string.Empty);
                                videoTitel = videoTitel.Trim();
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(videoTitel))
                {
                    fileName = HttpUtility.HtmlDecode(videoTitel);
                    // The entity-decoded title is what gets stored and sent with the started
                    // event; only the file-name copy loses invalid characters.
                    m_VideoTitle = videoTitel = fileName;
                    //changes for special character
                    String invalidChars = new string(Path.GetInvalidFileNameChars());
                    fileName = Regex.Replace(fileName, "[" + Regex.Escape(invalidChars) + "]", "");
                }


                // Group 1 captures "property" or "name", so the image URL is in group 2. Without a
                // match, m_ImagePath keeps its previous value.
                Match _matchPattern = _matchPattern = Regex.Match(strSource, @"<meta\ (property|name)=""og:image""\ content=""(.*?)""", RegexOptions.IgnoreCase);
                if (_matchPattern != null && !string.IsNullOrEmpty(_matchPattern.Value))
                {
                    if (_matchPattern.Groups.Count > 2)
                    {
                        m_ImagePath = _matchPattern.Groups[2].ToString();
                    }
                }

                if (oTable.Rows.Count > 0)
                {
                    // The requested quality is normalised only when nothing is set yet, with
                    // spaces removed, so "hd 720" becomes "hd720".
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, @"[ ]", "");
                    }

                    string strDownloadUrl = string.Empty;
                    string strExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // A single row is used regardless of the request, and its label and
                        // extension replace the requested ones.
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);

                            strExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            var m_QualityToCheck = m_QualityWithoutSpace.ToLower();
                            // Only highres and hd1080 are remapped to hd1080 here. Other labels,
                            // including 8k and 4k, are looked up as given, and no row in this
                            // method carries those two labels.
                            if (m_QualityToCheck == "highres" || m_QualityToCheck == "hd1080")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "hd1080", ref strExt);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(strDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // The subscriber's choice is used after its spaces are stripped, with
                            // no remapping to hd1080.
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_QualityWithoutSpace, @"[ ]", "");
                            strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception exception = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, exception);
                            return;
                        }
                    }

                    // The path is location, title, "_", label and extension, made unique by
                    // GetUniqueFileName.
                    fileName = Path.Combine(this.m_Location, fileName + "_" + m_QualityWithoutSpace + strExt);
                    fileName = GetUniqueFileName(fileName);

                    m_DownloadUrl = strDownloadUrl;
                    // A resumed download keeps its stored file name, and the newly built name is
                    // discarded.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = fileName;
                    }
                    m_VideoTitle = videoTitel;
                    // The state is set before SaveDetail so the saved record shows Downloading.
                    // The started event carries the og:image value if one was found, and Start
                    // runs last.
                    m_DownloadState = enumDownloadState.Downloading;

                    SaveDetail();

                    DownloadStartedHandler(this, videoTitel, m_ImagePath);

                    Start();
                }
                else
                {
                    // With no candidate rows, the error event is raised with a localised generic
                    // message and nothing is logged.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception exception = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, exception);
                }
            }
            catch (Exception ex)
            {
                // Parsing failures are logged, the state is set to ErrorOccured and the error
                // event is raised.
                oErrorLog.Write("StartDownloadBlinkx", ex.Message);
                // SaveDetail persists the error state after the parse failure.
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
        #endregion
        #endregion
    }
}
