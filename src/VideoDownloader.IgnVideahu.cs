/*
 * Two download starters, one per site, each fetch the page at m_Videourl, find the embedded player
 * data and add each stream whose height maps to a quality listed in oResolutionValue as a row of
 * oTable (URL, format, quality label). Each then picks one row, builds a target file path and
 * starts the transfer. StartDownloadIGN tries several routes to a JSON settings blob, falls back
 * to ParseIgnSource for a props/apolloState JSON, and as a last step follows player iframes
 * gathered in a separate table. StartDownloadVideahu follows the player iframe to an XML
 * description of the sources. Both share class state (strSource, oTable, m_ImagePath and the m_
 * download fields) and end either by setting the Downloading state, calling SaveDetail, raising
 * the started event and calling Start, or by raising the error event.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Web;
using System.Data;
using System.Data.SqlTypes;
using System.Runtime.InteropServices;
using System.Xml;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Starts a download from the page at m_Videourl. The page is searched for a data-settings
        /// attribute, then a player iframe, then a data-videourl attribute, and finally a generated
        /// embed page is tried. Whichever page ends up holding data-settings is parsed as JSON;
        /// otherwise ParseIgnSource reads the current page. If oTable is still empty after that,
        /// iframes inside vplayer blocks of the first page are followed. Exceptions anywhere go to
        /// the catch at the end.
        /// </summary>
        private void StartDownloadIGN()
        {
            // When ShouldContinue returns false, nothing is fetched and no event is raised.
            if (!ShouldContinue())
            {
                return;
            }
            // AssemblyPath ends up as the full target file path, built from the cleaned title.
            string AssemblyPath = string.Empty;
            // strSource is a class field, not a local. It is overwritten below each time another
            // page is fetched, so later steps search the most recently fetched page.
            strSource = GetStringFromUrl(m_Videourl, @"Mozilla/4.0");
            // The first page is kept so the vplayer fallback further down can search it again
            // after strSource has been replaced by embed pages.
            string First_strSource = strSource;
            // Clone copies only the column layout of oTable, so otempTable starts empty. It
            // collects the iframe URLs found by the vplayer fallback and is later offered through
            // CheckForMoreFiles.
            DataTable otempTable = oTable.Clone();
            try
            {
                // If the state is already ErrorOccured at this point, the method stops without
                // raising another error event or calling SaveDetail.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }
                // VideoTitle may be set by the JSON branch or by ParseIgnSource through its ref
                // parameter. It stays empty if neither finds a title.
                string VideoTitle = string.Empty;
                // An empty or null page skips all parsing and goes straight to the vplayer
                // fallback and the row count checks.
                if (!string.IsNullOrEmpty(strSource))
                {
                    // The lazy group stops at the first double quote. This works because quotes
                    // inside an attribute value appear HTML-encoded, so group 1 is the whole
                    // encoded JSON. Singleline lets the match span line breaks.
                    string Pattern = "data-settings=\"(.*?)\"";
                    Match processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (processedURL == null || string.IsNullOrEmpty(processedURL.Value))
                    {
                        // Second try: text from an articlehero block up to the first closing
                        // iframe tag. Group 1 holds the iframe markup whose src is read below.
                        Pattern = "class=\"articlehero\"(.*?)</iframe>";
                        processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (processedURL == null || string.IsNullOrEmpty(processedURL.Value))
                        {
                            // Third try, only when the articlehero block is absent: the same
                            // capture after a video-player id.
                            Pattern = "id=\"video-player\"(.*?)</iframe>";
                            processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        }
                        // Here processedURL comes from whichever of the two container patterns
                        // matched.
                        if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value))
                        {
                            //iFrame
                            if (processedURL.Groups.Count > 1)
                            {
                                string iFrame = processedURL.Groups[1].Value;
                                if (!string.IsNullOrEmpty(iFrame))
                                {
                                    // The first src attribute inside the captured markup names the
                                    // embed page. It goes through MakeValidUrl before being
                                    // fetched.
                                    Pattern = "src=\"(.*?)\"";
                                    processedURL = Regex.Match(iFrame, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value) && processedURL.Groups.Count > 1)
                                    {
                                        string widgetsUrl = processedURL.Groups[1].Value;
                                        widgetsUrl = MakeValidUrl(widgetsUrl);
                                        // From here on strSource is the embed page, so the
                                        // data-videourl step below searches it instead of the
                                        // original page.
                                        strSource = GetStringFromUrl(widgetsUrl, @"Mozilla/4.0");
                                        Pattern = "data-settings=\"(.*?)\"";
                                        // If the embed page has no data-settings, processedURL is
                                        // a failed match and the next block takes over.
                                        processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    }
                                }
                            }
                        }
                    }
                    if (processedURL == null || string.IsNullOrEmpty(processedURL.Value))
                    {
                        // Fourth try: a data-videourl attribute holding a URL, fetched the same
                        // way and searched for data-settings.
                        Pattern = "data-videourl=\"(.*?)\"";
                        processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value))
                        {
                            //video-url
                            if (processedURL.Groups.Count > 1)
                            {
                                string widgetsUrl = processedURL.Groups[1].Value;
                                widgetsUrl = MakeValidUrl(widgetsUrl);
                                strSource = GetStringFromUrl(widgetsUrl, @"Mozilla/4.0");
                                Pattern = "data-settings=\"(.*?)\"";
                                processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            }
                        }
                    }
                    // Last try: request a player page from the widgets embed service built around
                    // the original URL, unless the original URL already points at that host.
                    if (processedURL == null || string.IsNullOrEmpty(processedURL.Value))
                    {
                        // This throws UriFormatException if m_Videourl is not an absolute URL. The
                        // catch below then reports the error.
                        Uri uri = new Uri(m_Videourl);
                        string strHost = uri.Host;
                        // bDic becomes true only when the host is recognised as the embed host,
                        // and then no further page is fetched.
                        bool bDic = false;
                        if (!string.IsNullOrEmpty(strHost))
                        {
                            strHost = strHost.ToLower();
                            // Contains works on the lowercased host, so any host name containing
                            // that text, such as a further subdomain of it, counts as the embed
                            // host.
                            if (strHost.Contains(@"widgets.ign.com"))
                            {
                                bDic = true;
                            }
                        };

                        if (!bDic)
                        {
                            // The original URL is placed into the query as it stands, and the
                            // response replaces strSource.
                            string newUrl = string.Format(@"http://widgets.ign.com/video/embed/content.html?autoplay=true&url={0}", m_Videourl);
                            strSource = GetStringFromUrl(newUrl, @"Mozilla/4.0");
                            Pattern = "data-settings=\"(.*?)\"";
                            processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        }
                    }
                    // When data-settings was found in any fetched page, its JSON is read here.
                    // Otherwise the current strSource, which may be an embed page rather than the
                    // first page, is handed to ParseIgnSource.
                    if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value))
                    {
                        if (processedURL.Groups.Count > 1)
                        {
                            // The settings JSON sits inside an HTML attribute, so entities such as
                            // &quot; must be decoded before the JSON parser can read it.
                            object objJson = cJson.JsonDecode(System.Web.HttpUtility.HtmlDecode(processedURL.Groups[1].Value));
                            // A null result from JsonDecode adds no rows here; with no other rows,
                            // this leads to the vplayer fallback below.
                            if (objJson != null)
                            {
                                // The top level is cast straight to Hashtable. A JSON array or
                                // other value throws, and the catch below reports it.
                                Hashtable htDic = (Hashtable)objJson;
                                // The exact type check on video means a missing or non-object
                                // video skips title, thumbnail and assets together.
                                if (htDic.ContainsKey("video") && htDic["video"] != null && htDic["video"].GetType() == typeof(Hashtable))
                                {
                                    Hashtable htVideo = (Hashtable)htDic["video"];
                                    if (htVideo.ContainsKey("metadata") && htVideo["metadata"] != null)
                                    {
                                        // metadata, thumbnails and assets are cast without type
                                        // checks. A value of another JSON type throws, and the
                                        // catch reports the whole download as failed.
                                        Hashtable htMetadata = (Hashtable)htVideo["metadata"];
                                        if (htMetadata.ContainsKey("title") && htMetadata["title"] != null)
                                        {
                                            VideoTitle = System.Convert.ToString(htMetadata["title"]);

                                            // The title is turned into bytes with Encoding.Default
                                            // and read back as UTF-8. Where Default is a
                                            // single-byte code page such as Windows-1252, UTF-8
                                            // text that was read one byte per character is
                                            // rejoined: the two characters Ã© (bytes C3 A9) become
                                            // é.
                                            byte[] bytes = System.Text.Encoding.Default.GetBytes(VideoTitle);
                                            VideoTitle = System.Text.Encoding.UTF8.GetString(bytes);

                                            // DecodedUrl and then HtmlDecode run on the rejoined
                                            // text. The pipe removal and trim come last, so they
                                            // also apply to characters produced by decoding.
                                            VideoTitle = DecodedUrl(VideoTitle);

                                            VideoTitle = System.Web.HttpUtility.HtmlDecode(VideoTitle);
                                            VideoTitle = VideoTitle.Replace("|", string.Empty);
                                            VideoTitle = VideoTitle.Trim();
                                        }
                                    }
                                    if (htVideo.ContainsKey("thumbnails") && htVideo["thumbnails"] != null)
                                    {
                                        // Each thumbnail with a url overwrites m_ImagePath, so the
                                        // last one in the array wins. Elements must be JSON
                                        // objects or the cast throws.
                                        foreach (Hashtable s in (ArrayList)htVideo["thumbnails"])
                                        {
                                            if (s.ContainsKey("url") && s["url"] != null)
                                            {
                                                string strThumbnail = System.Convert.ToString(s["url"]);
                                                m_ImagePath = strThumbnail;
                                            }
                                        }
                                    }
                                    // Every asset becomes a candidate row labelled by its height.
                                    // The format is always recorded as mp4 here.
                                    if (htVideo.ContainsKey("assets") && htVideo["assets"] != null)
                                    {
                                        foreach (Hashtable s in (ArrayList)htVideo["assets"])
                                        {
                                            string strHeight = string.Empty;
                                            string strFormat = @"mp4";
                                            string strUrl = string.Empty;

                                            if (s.ContainsKey("height") && s["height"] != null)
                                            {
                                                strHeight = System.Convert.ToString(s["height"]);
                                            }
                                            if (s.ContainsKey("url") && s["url"] != null)
                                            {
                                                strUrl = System.Convert.ToString(s["url"]);
                                            }
                                            // A missing height leaves nHeight at 0, and the check
                                            // below then skips the asset, as it does an asset
                                            // without a url.
                                            int nHeight = 0;
                                            if (!string.IsNullOrEmpty(strHeight))
                                            {
                                                // A non-numeric height makes Convert.ToInt32 throw.
                                                // The catch then reports it, so one bad asset stops
                                                // the whole method.
                                                nHeight = System.Convert.ToInt32(strHeight);
                                            }

                                            if (nHeight > 0 && !string.IsNullOrEmpty(strUrl))
                                            {
                                                string strQuality = string.Empty;
                                                // Heights map to labels by exclusive lower bounds.
                                                // 1080 is not above 1080 but is above 720, so it
                                                // becomes hd1080; 720 becomes hd720, 1440 highres,
                                                // 2160 4k and 360 small. Thus hd720 covers 541 to
                                                // 720.
                                                if (nHeight > 2160)
                                                {
                                                    strQuality = "8k"; // 7,680 x 4,320
                                                }
                                                else if (nHeight > 1440)
                                                {
                                                    strQuality = "4k"; // 3,840 x 2,160
                                                }
                                                else if (nHeight > 1080)
                                                {
                                                    strQuality = "highres"; // 2,560 x 1,440
                                                }
                                                else if (nHeight > 720)
                                                {
                                                    strQuality = "hd1080";
                                                }
                                                else if (nHeight > 540)
                                                {
                                                    strQuality = "hd720";
                                                }
                                                else if (nHeight > 480)
                                                {
                                                    strQuality = "large";
                                                }
                                                else if (nHeight > 360)
                                                {
                                                    strQuality = "medium";
                                                }
                                                else if (nHeight > 0)
                                                {
                                                    strQuality = "small";
                                                }
                                                else
                                                {
                                                    strQuality = string.Empty;
                                                }
                                                // Labels that are not keys of oResolutionValue are
                                                // dropped, so only qualities known to the class
                                                // reach oTable.
                                                if (oResolutionValue.ContainsKey(strQuality))
                                                {
                                                    AddToDownloadTable(oTable, strUrl, strFormat, strQuality);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        //Fallback to old method
                        ParseIgnSource(strSource, ref VideoTitle);
                    }
                }
                // Rows found by any route above skip this block. Otherwise every vplayer block of
                // the first page is scanned, not the last fetched embed page.
                if (oTable.Rows.Count == 0)
                {
                    strSource = First_strSource;
                    string Pattern = "class=\"vplayer\"(.*?)</iframe>";
                    // Matches collects all blocks, each ending at its first closing iframe tag.
                    MatchCollection processedURLMatches = Regex.Matches(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    for (int ucount = 0; ucount < processedURLMatches.Count; ucount++)
                    {
                        Match processedURL = processedURLMatches[ucount];
                        if (processedURL.Groups.Count > 1)
                        {
                            string iFrame = processedURL.Groups[1].Value;
                            if (!string.IsNullOrEmpty(iFrame))
                            {
                                Pattern = "src=\"(.*?)\"";
                                processedURL = Regex.Match(iFrame, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value) && processedURL.Groups.Count > 1)
                                {
                                    string widgetsUrl = processedURL.Groups[1].Value;
                                    widgetsUrl = MakeValidUrl(widgetsUrl);
                                    // Each iframe URL goes into otempTable with the fixed labels
                                    // youtube and large. These rows are not downloaded in this
                                    // method, only counted and passed on.
                                    string strFormat = @"youtube";
                                    AddToDownloadTable(otempTable, widgetsUrl, strFormat, @"large");
                                    // The iframe page is fetched and parsed only while otempTable
                                    // holds fewer than two rows. If each AddToDownloadTable call
                                    // adds one row, only the first iframe feeds oTable through
                                    // ParseIgnSource.
                                    if (otempTable.Rows.Count < 2)
                                    {
                                        strSource = GetStringFromUrl(widgetsUrl, @"Mozilla/4.0");
                                        // ParseIgnSource adds rows to oTable and may set
                                        // VideoTitle and m_ImagePath. Its failures are only
                                        // logged.
                                        ParseIgnSource(strSource, ref VideoTitle);
                                    }
                                }
                            }
                        }
                    }
                }
                // From here on, the steps have the same shape as in StartDownloadVideahu: choose
                // one row, name the file, start.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        // Spaces are stripped from the requested quality, so a setting such as "hd
                        // 720" is compared as "hd720". This happens only when no stripped value
                        // was stored before.
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, @"[ ]", "");
                    }
                    string strDownloadUrl = string.Empty;
                    string strExtVideo = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With a single row, the requested quality is ignored. That row's columns
                        // are read by position as URL (0), format (1) and quality (2), and its
                        // quality replaces m_QualityWithoutSpace for the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = System.Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = System.Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strExtVideo = @"." + System.Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string strQualityLower = m_QualityWithoutSpace.ToLower();
                            // Requests above hd1080 are looked up as hd1080. m_QualityWithoutSpace
                            // itself is left unchanged, so a 4k request still ends the file name
                            // with _4k.
                            if (strQualityLower == "8k" || strQualityLower == "4k" || strQualityLower == "highres" || strQualityLower == "hd1080")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "hd1080", ref strExtVideo);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtVideo);
                            }
                        }
                    }
                    // An empty URL means GetDownloadUrl found no row for the quality. When
                    // QualityNotAvailable has subscribers, QualityNotAvailableHandler passes them
                    // the rows and lets them change the quality by ref. The new quality is then
                    // stripped of spaces and looked up again.
                    if (string.IsNullOrEmpty(strDownloadUrl))
                    {
                        if (QualityNotAvailable != null)
                        {
                            if (oTable != null && oTable.Rows.Count > 0)
                            {
                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, @"[ ]", "");
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtVideo);
                            }
                            else
                            {
                                m_DownloadState = enumDownloadState.ErrorOccured;
                                Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                DownloadErrorHandler(this, ex);
                                return;
                            }

                        }
                    }
                    // Without a title from the page data, the page URL itself becomes the title
                    // and so the base of the file name.
                    if (string.IsNullOrEmpty(VideoTitle))
                    {
                        VideoTitle = m_Videourl;
                    }
                    if (!string.IsNullOrEmpty(VideoTitle))
                    {
                        // The title is HTML-decoded once more and stored as m_VideoTitle, while
                        // AssemblyPath keeps a file-name version of it.
                        AssemblyPath = HttpUtility.HtmlDecode(VideoTitle);
                        m_VideoTitle = VideoTitle = AssemblyPath;

                        // Every character from Path.GetInvalidFileNameChars is escaped into one
                        // character class and removed. On Windows, a title such as "Part 1: A/B"
                        // becomes "Part 1 AB".
                        string regexSearch = new string(Path.GetInvalidFileNameChars());
                        AssemblyPath = Regex.Replace(AssemblyPath, "[" + Regex.Escape(regexSearch) + "]", "");
                    }

                    // videoname is the cleaned title without quality or extension, passed to
                    // CheckForMoreFilesHandler below.
                    string videoname = AssemblyPath;
                    // The target is m_Location plus title, an underscore, the quality label and
                    // the extension. With title Trailer, quality hd720 and extension .mp4 this
                    // gives Trailer_hd720.mp4, which GetUniqueFileName may then adjust.
                    AssemblyPath = Path.Combine(m_Location, AssemblyPath + "_" + m_QualityWithoutSpace + strExtVideo);
                    AssemblyPath = GetUniqueFileName(AssemblyPath);
                    m_DownloadUrl = strDownloadUrl;
                    // When resuming with a stored m_DownloadFileName, that name is reused instead
                    // of the unique path just computed. Otherwise the new path becomes both
                    // m_FileName and m_DownloadFileName. The single & evaluates both sides.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = AssemblyPath;
                    }
                    m_VideoTitle = VideoTitle;
                    // The state and file name are set before SaveDetail and the started event run,
                    // and both run before Start is called.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, VideoTitle, m_ImagePath);
                    Start();
                    if (CheckForMoreFiles != null)
                    {
                        // Extra iframe URLs are offered only when at least two were collected, a
                        // handler is attached, and this is not a resumed download.
                        if (otempTable.Rows.Count > 1)
                        {
                            if (!m_Resume)
                            {
                                CheckForMoreFilesHandler(this, otempTable, videoname);
                            }
                        }
                    }
                }
                else
                {
                    // With no stream rows from any route, the state becomes ErrorOccured and a
                    // generic localized error is raised. Unlike the catch, this path does not call
                    // SaveDetail.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, the state is set to ErrorOccured and the error event
                // is raised.
                oErrorLog.Write(@"StartDownloadIGN", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        /// <summary>
        /// Reads a page whose script holds JSON starting with {"props": and containing an
        /// apolloState map. Each map entry is an object tagged by __typename. Asset entries add
        /// rows to oTable using the same height labels as StartDownloadIGN, thumbnail entries set
        /// m_ImagePath, and metadata entries set the title through sTitle. Any exception is logged
        /// and swallowed, so rows added before it remain, and the caller decides success by the row
        /// count of oTable.
        /// </summary>
        private void ParseIgnSource(string strSource, ref string sTitle)
        {
            try
            {
                // The match starts at the first {"props": and ends at the first closing script tag
                // after it. Group 1 omits the prefix, so the prefix is put back before decoding.
                string Pattern = @"{\""props\"":(.*?)</script>";
                Match processedURL = Regex.Match(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value))
                {
                    //props
                    if (processedURL.Groups.Count > 1)
                    {
                        string strProps = processedURL.Groups[1].Value;
                        if (!string.IsNullOrEmpty(strProps))
                        {
                            object objJson = cJson.JsonDecode(@"{""props"":" + strProps);
                            if (objJson != null)
                            {
                                Hashtable htDic = (Hashtable)objJson;
                                if (htDic.ContainsKey("props") && htDic["props"] != null)
                                {
                                    Hashtable htProps = (Hashtable)htDic["props"];
                                    if (htProps.ContainsKey("apolloState") && htProps["apolloState"] != null)
                                    {
                                        Hashtable htApolloState = (Hashtable)htProps["apolloState"];
                                        // Every apolloState value is cast to Hashtable. A value
                                        // that is not a JSON object throws, and the catch stops
                                        // the walk, keeping whatever was found so far.
                                        foreach (var key in htApolloState.Keys)
                                        {
                                            string strKey = System.Convert.ToString(key);
                                            if (htApolloState[strKey] != null)
                                            {
                                                Hashtable htVideo = (Hashtable)htApolloState[strKey];
                                                if (htVideo.ContainsKey("__typename") && htVideo["__typename"] != null)
                                                {
                                                    string Value = System.Convert.ToString(htVideo["__typename"]);
                                                    if (!string.IsNullOrEmpty(Value))
                                                    {
                                                        Value = Value.ToLower();
                                                        // __typename is compared in lower case, so the tags
                                                        // match regardless of case.
                                                        if (Value == "playerpropsasset")
                                                        {
                                                            string strHeight = string.Empty;
                                                            string strFormat = @"mp4";
                                                            string strUrl = string.Empty;

                                                            if (htVideo.ContainsKey("height") && htVideo["height"] != null)
                                                            {
                                                                strHeight = System.Convert.ToString(htVideo["height"]);
                                                            }
                                                            if (htVideo.ContainsKey("url") && htVideo["url"] != null)
                                                            {
                                                                strUrl = System.Convert.ToString(htVideo["url"]);
                                                            }
                                                            int nHeight = 0;
                                                            if (!string.IsNullOrEmpty(strHeight))
                                                            {
                                                                nHeight = System.Convert.ToInt32(strHeight);
                                                            }

                                                            // The same rules apply as in the asset loop of
                                                            // StartDownloadIGN: height must be a positive
                                                            // number, and the ladder below maps it to a label.
                                                            // Here a non-numeric height ends the whole parse
                                                            // through the catch.
                                                            if (nHeight > 0 && !string.IsNullOrEmpty(strUrl))
                                                            {
                                                                string strQuality = string.Empty;
                                                                if (nHeight > 2160)
                                                                {
                                                                    strQuality = "8k"; // 7,680 x 4,320
                                                                }
                                                                else if (nHeight > 1440)
                                                                {
                                                                    strQuality = "4k"; // 3,840 x 2,160
                                                                }
                                                                else if (nHeight > 1080)
                                                                {
                                                                    strQuality = "highres"; // 2,560 x 1,440
                                                                }
                                                                else if (nHeight > 720)
                                                                {
                                                                    strQuality = "hd1080";
                                                                }
                                                                else if (nHeight > 540)
                                                                {
                                                                    strQuality = "hd720";
                                                                }
                                                                else if (nHeight > 480)
                                                                {
                                                                    strQuality = "large";
                                                                }
                                                                else if (nHeight > 360)
                                                                {
                                                                    strQuality = "medium";
                                                                }
                                                                else if (nHeight > 0)
                                                                {
                                                                    strQuality = "small";
                                                                }
                                                                else
                                                                {
                                                                    strQuality = string.Empty;
                                                                }
                                                                if (oResolutionValue.ContainsKey(strQuality))
                                                                {
                                                                    AddToDownloadTable(oTable, strUrl, strFormat, strQuality);
                                                                }
                                                            }
                                                        }
                                                        else if (Value == "playerpropsthumbnail")
                                                        {
                                                            // Hashtable enumeration order is not defined, so
                                                            // when several thumbnail entries exist, which one
                                                            // ends up in m_ImagePath is not fixed.
                                                            if (htVideo.ContainsKey("url") && htVideo["url"] != null)
                                                            {
                                                                string strThumbnail = System.Convert.ToString(htVideo["url"]);
                                                                m_ImagePath = strThumbnail;
                                                            }
                                                        }
                                                        else if (Value == "playerpropsmetadata")
                                                        {
                                                            if (htVideo.ContainsKey("title") && htVideo["title"] != null)
                                                            {
                                                                // The title gets the same Default-to-UTF-8
                                                                // rejoining, decoding, pipe removal and trim as in
                                                                // StartDownloadIGN. A later metadata entry replaces
                                                                // an earlier one.
                                                                sTitle = System.Convert.ToString(htVideo["title"]);
                                                                byte[] bytes = System.Text.Encoding.Default.GetBytes(sTitle);
                                                                sTitle = System.Text.Encoding.UTF8.GetString(bytes);
                                                                sTitle = DecodedUrl(sTitle);
                                                                sTitle = System.Web.HttpUtility.HtmlDecode(sTitle);
                                                                sTitle = sTitle.Replace("|", string.Empty);
                                                                sTitle = sTitle.Trim();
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
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is only logged: the download state is not changed and no event is
                // raised here.
                oErrorLog.Write(@"ParseIgnSource", ex.Message);
            }
        }

        /// <summary>
        /// Starts a download from a page that embeds an iframe with id videa_player_iframe. An f
        /// parameter from its src is sent to the player XML endpoint, and the returned XML lists
        /// the title, the poster and the video sources, each source becoming a row in oTable. Row
        /// selection, file naming and start follow the same steps as StartDownloadIGN, without the
        /// extra-files offer.
        /// </summary>
        private void StartDownloadVideahu()
        {
            if (!ShouldContinue())
            {
                return;
            }
            string AssemblyPath = string.Empty;
            // The page goes into the shared strSource field. It is fetched only once in this
            // method.
            strSource = GetStringFromUrl(m_Videourl, @"Mozilla/4.0");
            try
            {
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                {
                    return;
                }
                string VideoTitle = string.Empty;
                string strUrl2 = string.Empty;
                if (!string.IsNullOrEmpty(strSource))
                {
                    // Every iframe element, from its opening tag to its first closing tag, is a
                    // candidate.
                    string Pattern = @"<iframe.*?</iframe>";
                    MatchCollection processedURLMatches = Regex.Matches(strSource, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    if (processedURLMatches != null && processedURLMatches.Count > 0)
                    {
                        foreach (Match processedURL in processedURLMatches)
                        {
                            if (processedURL != null && !string.IsNullOrEmpty(processedURL.Value))
                            {
                                string strInnerText = processedURL.Value;
                                string strInnerTextLower = strInnerText;
                                if (!string.IsNullOrEmpty(strInnerTextLower))
                                {
                                    strInnerTextLower = strInnerTextLower.ToLower();
                                }
                                // The id test runs on a lowercased copy, so attribute case does
                                // not matter, while src is read from the original text.
                                if (!string.IsNullOrEmpty(strInnerText) && strInnerTextLower.Contains("id=\"videa_player_iframe\""))
                                {
                                    //iFrame
                                    Pattern = @"src=""(.*?)""";
                                    Match processedURL2 = Regex.Match(strInnerText, Pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    if (processedURL2 == null || string.IsNullOrEmpty(processedURL2.Value) ||
                                        processedURL2.Groups.Count <= 1)
                                    {
                                        // A player iframe without a src ends the search, and later
                                        // iframes are not tried.
                                        break;
                                    }
                                    string iFrame = processedURL2.Groups[1].Value;
                                    // The src is HTML-escaped, so parameters are split on "&amp;"
                                    // as well as on "?". A plain "&" is not a separator here.
                                    string[] strArray = iFrame.Split(new string[] { "?", @"&amp;" }, StringSplitOptions.None);
                                    foreach (string s in strArray)
                                    {
                                        string strTemp = s; 
                                        strTemp = strTemp.ToLower();
                                        // Each part is lowercased first, so both the name and the
                                        // value of the f parameter are sent in lower case. For a
                                        // src ending in ?v=1&amp;f=AbC, the parts are the path,
                                        // v=1 and f=AbC, and the query sent is f=abc.
                                        if (strTemp.StartsWith("f="))
                                        {
                                            iFrame = @"https://videa.hu/videaplayer_get_xml.php?" + strTemp;
                                            break;
                                        }
                                    }

                                    // Without an f= part, iFrame is still the raw src, so that
                                    // page is fetched instead of the XML endpoint.
                                    iFrame = MakeValidUrl(iFrame);
                                    strUrl2 = GetStringFromUrl(iFrame, @"Mozilla/4.0");
                                    // Only the first player iframe is used.
                                    break;
                                }
                            }
                        }
                    }
                    // strUrl2 holds the fetched XML text, not a URL. It is empty when no player
                    // iframe was found or the fetch returned nothing.
                    if(!string.IsNullOrEmpty(strUrl2))
                    {
                        XmlDocument xmlVideoa = new XmlDocument();
                        // With no resolver, a DOCTYPE or external entity in the response is not
                        // fetched from elsewhere.
                        xmlVideoa.XmlResolver = null;
                        // Malformed XML throws XmlException. The catch then reports the error.
                        xmlVideoa.LoadXml(strUrl2);
                        // Expected shape: a videa_video root (name compared in lower case) that
                        // holds a video element with title and poster_src, and a video_sources
                        // element with one child per source. Each source's text is its URL, and
                        // its height and mimetype attributes describe it.
                        foreach (XmlNode xmlChild in xmlVideoa.ChildNodes)
                        {
                            string Value = xmlChild.Name;
                            if (!string.IsNullOrEmpty(Value))
                            {
                                Value = Value.ToLower();
                            }
                            if (Value == @"videa_video")
                            {
                                foreach (XmlNode subChild in xmlChild.ChildNodes)
                                {
                                    string subChildValue = subChild.Name;
                                    if (!string.IsNullOrEmpty(subChildValue))
                                    {
                                        subChildValue = subChildValue.ToLower();
                                    }
                                    if (subChildValue == @"video")
                                    {
                                        XmlNode video = subChild;
                                        foreach (XmlNode temp in video.ChildNodes)
                                        {
                                            string strVideo = temp.Name;
                                            if (!string.IsNullOrEmpty(strVideo))
                                            {
                                                strVideo = strVideo.ToLower();
                                            }
                                            if (strVideo == "title")
                                            {
                                                VideoTitle = temp.InnerText;
                                            }
                                            else if (strVideo == "poster_src")
                                            {
                                                m_ImagePath = temp.InnerText;
                                                if(!string.IsNullOrEmpty(m_ImagePath))
                                                {
                                                    // Poster and source URLs are passed to MakeValidUrl
                                                    // together with the page URL.
                                                    m_ImagePath = MakeValidUrl(m_ImagePath, m_Videourl);
                                                }
                                            }
                                        }
                                    }
                                    else if (subChildValue == @"video_sources")
                                    {
                                        XmlNode video_sources = subChild;
                                        foreach (XmlNode temp in video_sources.ChildNodes)
                                        {
                                            string videaHeight = string.Empty;
                                            string videaMimeType = string.Empty;
                                            string videaUrl = string.Empty;
                                            int videaAttribute = 0;

                                            videaUrl = temp.InnerText;
                                            // A source with no attributes at all is skipped, as is
                                            // one missing a URL or a height.
                                            if (temp.Attributes != null && temp.Attributes.Count > 0)
                                            {
                                                foreach (XmlAttribute tempAttr in temp.Attributes)
                                                {
                                                    string strAttribute = tempAttr.Name;
                                                    if (!string.IsNullOrEmpty(strAttribute))
                                                    {
                                                        strAttribute = strAttribute.ToLower();
                                                        if (strAttribute == "height")
                                                        {
                                                            videaHeight = tempAttr.Value;
                                                        }
                                                        else if (strAttribute == "mimetype")
                                                        {
                                                            videaMimeType = tempAttr.Value;
                                                        }
                                                    }
                                                }
                                                if ((!string.IsNullOrEmpty(videaUrl) && !string.IsNullOrEmpty(videaHeight)))
                                                {
                                                    // Any mimetype containing flv becomes flv; every
                                                    // other value, or none, becomes mp4. This label
                                                    // fills the format column and, in the single-row
                                                    // case, the file extension.
                                                    if (!string.IsNullOrEmpty(videaMimeType))
                                                    {
                                                        videaMimeType = videaMimeType.ToLower();
                                                        if (videaMimeType.Contains(@"flv"))
                                                        {
                                                            videaMimeType = "flv";
                                                        }
                                                        else
                                                        {
                                                            videaMimeType = "mp4";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        videaMimeType = "mp4";
                                                    }
                                                    if (!string.IsNullOrEmpty(videaHeight))
                                                    {
                                                        // A non-numeric height throws, and the catch fails
                                                        // the whole download.
                                                        videaAttribute = System.Convert.ToInt32(videaHeight);
                                                    }

                                                    if (videaAttribute > 0 && !string.IsNullOrEmpty(videaUrl))
                                                    {
                                                        videaUrl = MakeValidUrl(videaUrl, m_Videourl);
                                                        string strQuality = string.Empty;
                                                        // Unlike the ladder in StartDownloadIGN, this one
                                                        // has no label above hd1080: 1080 and 721 give
                                                        // hd1080, 720 gives hd720, 480 gives large, 360
                                                        // gives medium and 240 gives small.
                                                        if (videaAttribute > 720) // 720
                                                        {
                                                            strQuality = "hd1080";
                                                        }
                                                        else if (videaAttribute > 480) // 480
                                                        {
                                                            strQuality = "hd720";
                                                        }
                                                        else if (videaAttribute > 360) // 360
                                                        {
                                                            strQuality = "large";
                                                        }
                                                        else if (videaAttribute > 240) // 240
                                                        {
                                                            strQuality = "medium";
                                                        }
                                                        else if (videaAttribute > 0)
                                                        {
                                                            strQuality = "small";
                                                        }
                                                        else
                                                        {
                                                            strQuality = string.Empty;
                                                        }

                                                        // Labels missing from oResolutionValue are dropped
                                                        // here as well.
                                                        if (oResolutionValue.ContainsKey(strQuality))
                                                        {
                                                            AddToDownloadTable(oTable, videaUrl, videaMimeType, strQuality);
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
                }
                // Selection and naming below match StartDownloadIGN step for step, including the
                // single-row override and the hd1080 cap for higher requests.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, @"[ ]", "");
                    }
                    string strDownloadUrl = string.Empty;
                    string strExtVideo = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        if (oTable.Rows.Count == 1)
                        {
                            strDownloadUrl = System.Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = System.Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strExtVideo = @"." + System.Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string strQualityLower = m_QualityWithoutSpace.ToLower();
                            if (strQualityLower == "8k" || strQualityLower == "4k" || strQualityLower == "highres" || strQualityLower == "hd1080")
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, "hd1080", ref strExtVideo);
                            }
                            else
                            {
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtVideo);
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(strDownloadUrl))
                    {
                        if (QualityNotAvailable != null)
                        {
                            if (oTable != null && oTable.Rows.Count > 0)
                            {
                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, @"[ ]", "");
                                strDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strExtVideo);
                            }
                            else
                            {
                                m_DownloadState = enumDownloadState.ErrorOccured;
                                Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                DownloadErrorHandler(this, ex);
                                return;
                            }

                        }
                    }
                    if (string.IsNullOrEmpty(VideoTitle))
                    {
                        VideoTitle = m_Videourl;
                    }
                    if (!string.IsNullOrEmpty(VideoTitle))
                    {
                        AssemblyPath = System.Web.HttpUtility.HtmlDecode(VideoTitle);
                        m_VideoTitle = VideoTitle = AssemblyPath;

                        string regexSearch = new string(Path.GetInvalidFileNameChars());
                        AssemblyPath = Regex.Replace(AssemblyPath, "[" + Regex.Escape(regexSearch) + "]", "");
                    }

                    // With no CheckForMoreFiles step in this method, the cleaned title is not kept
                    // separately and goes straight into the path.
                    AssemblyPath = Path.Combine(m_Location, AssemblyPath + "_" + m_QualityWithoutSpace + strExtVideo);
                    AssemblyPath = GetUniqueFileName(AssemblyPath);
                    m_DownloadUrl = strDownloadUrl;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = AssemblyPath;
                    }
                    m_VideoTitle = VideoTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, VideoTitle, m_ImagePath);
                    // Only one player iframe is ever followed, so there is nothing further to
                    // offer after Start.
                    Start();
                }
                else
                {
                    // No source row survived: the state becomes ErrorOccured and the generic
                    // localized error is raised, without SaveDetail.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, the state is set to ErrorOccured and the error event
                // is raised.
                oErrorLog.Write(@"StartDownloadVideahu", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

    }

}
