/*
 * Resolves a video page URL into downloadable media for two video sites and starts the download.
 * Each method fetches the page into the shared strSource field and pulls values out of it with
 * regular expressions. The result is either rows in the shared oTable, one per resolution label,
 * or HLS segment URLs held in a dictionary keyed by sequence number. Each method then builds a
 * title and a file name under m_Location, sets the state to Downloading, calls SaveDetail and
 * DownloadStartedHandler, and hands off to Start or to a multipart segment downloader. Inside the
 * try blocks, a failure sets ErrorOccured and raises DownloadErrorHandler, and exceptions are also
 * logged to oErrorLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region PrivateMethods

        /// <summary>
        /// Handles a page in one of three ways, chosen from its script variables. A non-empty
        /// realEmbedUrl hands the whole job to the YouTube path. Otherwise the vodType value picks
        /// one of two paths: anything other than "live" POSTs once per listed resolution to a JSON
        /// API and fills oTable, while "live" walks a master playlist and then a media playlist to
        /// collect segment URLs.
        /// </summary>
        private void StartDownloadPandoraTv()
        {
            // When ShouldContinue returns false, the method returns without changing the state or
            // raising any event.
            if (!ShouldContinue())
                return;
            string videoTitle = string.Empty;

            // The page fetch sits outside the try block, so anything it throws is not handled by
            // the catch at the end of this method.
            strSource = GetStringFromUrl(m_Videourl, "Mozilla/4.0");
            try
            {
                // If the state is already ErrorOccured when this check runs, the method returns
                // quietly and raises no error event of its own.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;

                string strDecodedTitle = string.Empty;
                string strLiveStreamUrl = string.Empty;
                string strDownloadUrl = string.Empty;
                // nImageCount ends up holding the last segment number parsed on the live path, and
                // is passed on to the live segment downloader.
                int nImageCount = 0;
                // Maps each segment sequence number to its URL. A count above zero is what selects
                // the segment download branch at the end.
                Dictionary<int, string> dictSegments = new Dictionary<int, string>();
                if (!string.IsNullOrEmpty(strSource))
                {
                    // Matches an assignment such as name = "value" or name = 'value', with any
                    // number of spaces around the equals sign. The lazy group stops at the first
                    // closing quote. Each variable below is tried with double quotes first, then
                    // with single quotes.
                    string strPatternVar = "[ ]{0,}=[ ]{0,}\"(.*?)\"";
                    string strPatternVar2 = "[ ]{0,}=[ ]{0,}'(.*?)'";

                    // A vodType of "live" selects the live HLS branch. Any other value, including
                    // an empty one when the variable is absent, takes the API branch.
                    string strVodType = GetMatchedValue(strSource, "vodType" + strPatternVar);
                    if (string.IsNullOrEmpty(strVodType))
                        strVodType = GetMatchedValue(strSource, "vodType" + strPatternVar2);

                    string stChUserId = GetMatchedValue(strSource, "strChUserId" + strPatternVar);
                    if (string.IsNullOrEmpty(stChUserId))
                        stChUserId = GetMatchedValue(strSource, "strChUserId" + strPatternVar2);
                    string strFid = GetMatchedValue(strSource, "strFid" + strPatternVar);
                    if (string.IsNullOrEmpty(strFid))
                        strFid = GetMatchedValue(strSource, "strFid" + strPatternVar2);
                    string strResolType = GetMatchedValue(strSource, "strResolType" + strPatternVar);
                    if (string.IsNullOrEmpty(strResolType))
                        strResolType = GetMatchedValue(strSource, "strResolType" + strPatternVar2);
                    string strVodSvr = GetMatchedValue(strSource, "nVodSvr" + strPatternVar);
                    if (string.IsNullOrEmpty(strVodSvr))
                        strVodSvr = GetMatchedValue(strSource, "nVodSvr" + strPatternVar2);
                    string strPrgId = GetMatchedValue(strSource, "nPrgId" + strPatternVar);
                    if (string.IsNullOrEmpty(strPrgId))
                        strPrgId = GetMatchedValue(strSource, "nPrgId" + strPatternVar2);
                    string strRuntime = GetMatchedValue(strSource, "runtime" + strPatternVar);
                    if (string.IsNullOrEmpty(strRuntime))
                        strRuntime = GetMatchedValue(strSource, "runtime" + strPatternVar2);

                    string strImagePath = GetMatchedValue(strSource, "strThumbnail" + strPatternVar);
                    if (string.IsNullOrEmpty(strImagePath))
                        strImagePath = GetMatchedValue(strSource, "strThumbnail" + strPatternVar2);
                    // The thumbnail is stored before any branching, so it is set even when the job
                    // is handed to the YouTube path.
                    m_ImagePath = strImagePath;

                    string strRealEmbedUrl = GetMatchedValue(strSource, "realEmbedUrl" + strPatternVar);
                    if (string.IsNullOrEmpty(strRealEmbedUrl))
                        strRealEmbedUrl = GetMatchedValue(strSource, "realEmbedUrl" + strPatternVar2);
                    // A non-empty realEmbedUrl is appended to the watch URL as a video id. The
                    // return skips the title and table logic entirely, so that path must report
                    // its own progress and errors.
                    if (!string.IsNullOrEmpty(strRealEmbedUrl))
                    {
                        string strYouTubeUrl = "https://www.youtube.com/watch?v=" + strRealEmbedUrl;
                        StartDownloadYoutube(strYouTubeUrl);
                        return;
                    }

                    List<string> tempList = new List<string>();
                    // The dot before push is an unescaped regex dot, so it matches any character.
                    // The group captures the argument text of each ninfo.push(...) call, for
                    // example "720" from ninfo.push(720).
                    string pattern_var = "ninfo.push\\((.*?)\\)";
                    if (strVodType != "live")
                    {
                        // The first form looks for repeated push calls. If none are found, the
                        // else branch reads an array literal such as nInfo = [480,720] and splits
                        // it on commas.
                        MatchCollection nMatchArray = Regex.Matches(strSource, pattern_var, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        if (nMatchArray != null && nMatchArray.Count > 0)
                        {
                            foreach (Match obj in nMatchArray)
                            {
                                if (obj != null && !string.IsNullOrEmpty(obj.Value) && obj.Groups.Count > 1)
                                {
                                    string nInfo = obj.Groups[1].Value;
                                    tempList.Add(nInfo);
                                }
                            }
                        }
                        else
                        {
                            string ninfoBlock = GetMatchedValue(strSource, "nInfo[ ]{0,}=[ ]{0,}\\[(.*?)\\]");
                            if (!string.IsNullOrEmpty(ninfoBlock))
                            {
                                string[] arrNinfoBlock = ninfoBlock.Split(new string[] { "," }, StringSplitOptions.None);
                                if (arrNinfoBlock != null && arrNinfoBlock.Length > 0)
                                {
                                    for (int ctr = 0; ctr < arrNinfoBlock.Length; ctr++)
                                    {
                                        // Entries from the array literal are kept verbatim, with
                                        // no quote stripping, unlike the resolution list below.
                                        // Each entry is later parsed with Convert.ToInt32, so text
                                        // that is not a number throws and ends in the catch.
                                        tempList.Add(arrNinfoBlock[ctr]);
                                    }
                                }
                            }
                        }

                        // Resolution names are gathered in the same two ways. In the array-literal
                        // form, double quotes are removed from each entry.
                        pattern_var = "strResolArr.push\\((.*?)\\)";
                        MatchCollection nMatchArray_resol = Regex.Matches(strSource, pattern_var, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        List<string> lstResol = new List<string>();
                        string resolArr = string.Empty;
                        if (nMatchArray_resol != null && nMatchArray_resol.Count > 0)
                        {
                            foreach (Match obj in nMatchArray_resol)
                            {
                                if (obj != null && !string.IsNullOrEmpty(obj.Value) && obj.Groups.Count > 1)
                                {
                                    string nInfo = obj.Groups[1].Value;
                                    lstResol.Add(nInfo);
                                }
                            }
                        }
                        else
                        {
                            string strResolArrBlock = GetMatchedValue(strSource, "strResolArr[ ]{0,}=[ ]{0,}\\[(.*?)\\]");
                            if (!string.IsNullOrEmpty(strResolArrBlock))
                            {
                                string[] arrstrResolArrBlock = strResolArrBlock.Split(new string[] { "," }, StringSplitOptions.None);
                                if (arrstrResolArrBlock != null && arrstrResolArrBlock.Length > 0)
                                {
                                    for (int ctr = 0; ctr < arrstrResolArrBlock.Length; ctr++)
                                    {
                                        lstResol.Add(arrstrResolArrBlock[ctr].Replace("\"", ""));
                                    }
                                }
                            }
                        }
                        if (lstResol.Count > 0)
                        {
                            // Joins the list into one comma-separated value, so ["480","720"]
                            // becomes "480,720". resolArr stays empty when nothing was found.
                            resolArr = string.Join(",", lstResol.ToArray());
                        }
                        // This endpoint is POSTed to once for each entry in tempList, and that
                        // entry is sent as the resol parameter.
                        strLiveStreamUrl = "http://www.pandora.tv/external/getExternalApi/getVodUrl/";
                        foreach (string strId in tempList)
                        {
                            string parameters = string.Empty;
                            // Values go into the form body exactly as scraped, without URL
                            // encoding, so a scraped value containing & or = would change the form
                            // fields.
                            parameters = "userId=" + stChUserId + "&prgId=" + strPrgId + "&fid=" + strFid + "&resolType="
                                + strResolType + "&resolArr=" + resolArr + "&vodSvr=" + strVodSvr + "&resol=" +
                                strId + "&runtime=" + strRuntime + "&tvbox=false&defResol=true";
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strLiveStreamUrl);
                            request.Method = "POST";
                            request.ContentType = "application/x-www-form-urlencoded";
                            // The content length is the string's character count. It equals the
                            // bytes the StreamWriter writes only while every character encodes to
                            // a single UTF-8 byte.
                            request.ContentLength = parameters.Length;
                            request.UserAgent = "Mozilla/4.0";
                            // When no proxy is configured, Proxy is set to null, so no system
                            // default proxy is used either.
                            if (m_UseProxy)
                            {
                                WebProxy proxy = new WebProxy(m_Address,
                                    m_Port);
                                request.Proxy = proxy;
                            }
                            else
                            {
                                request.Proxy = null;
                            }
                            // Disposing the writer flushes and closes the request stream, which
                            // has to happen before GetResponse sends the request.
                            using (StreamWriter stOut = new StreamWriter(request.GetRequestStream()))
                            {
                                stOut.Write(parameters);
                            }
                            Program.DoNotUnEscape(request.Address);
                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            // The body is expected to be a JSON object whose "src" member holds
                            // the stream URL for this resolution.
                            string strValue = new StreamReader(response.GetResponseStream()).ReadToEnd();
                            response.Close();

                            if (!string.IsNullOrEmpty(strValue))
                            {
                                // The decoded value is cast straight to Hashtable. A top-level
                                // JSON array or scalar throws InvalidCastException, and the catch
                                // then abandons the whole download rather than just this
                                // resolution.
                                Object JsonValue = cJson.JsonDecode((string)strValue);
                                if (JsonValue != null)
                                {
                                    Hashtable retdata = (Hashtable)JsonValue;
                                    if (retdata.ContainsKey("src") && retdata["src"] != null)
                                    {
                                        string strVideoSource = Convert.ToString(retdata["src"]);
                                        // The resolution id sent to the API also serves as the
                                        // numeric size used to pick a quality label.
                                        string strResolution = strId;
                                        string strFormatExtension = "flv";
                                        int nWidth = 0;
                                        if (!string.IsNullOrEmpty(strResolution))
                                        {
                                            // An id that is not numeric throws FormatException
                                            // here. An empty id leaves nWidth at 0, and no row is
                                            // added.
                                            nWidth = Convert.ToInt32(strResolution);
                                        }
                                        if (nWidth > 0 && !string.IsNullOrEmpty(strVideoSource))
                                        {
                                            string outputResolution = string.Empty;
                                            // Each tier has an exclusive lower bound. For example,
                                            // 1080 is not above 1080 but is above 720, so it
                                            // becomes "hd1080". Likewise 480 becomes "large", 360
                                            // becomes "large", and 240 becomes "small".
                                            if (nWidth > 2160)
                                            {
                                                outputResolution = "8k";
                                            }
                                            else if (nWidth > 1440)
                                            {
                                                outputResolution = "4k";
                                            }
                                            else if (nWidth > 1080)
                                            {
                                                outputResolution = "highres";
                                            }
                                            else if (nWidth > 720)
                                            {
                                                outputResolution = "hd1080";
                                            }
                                            else if (nWidth > 480)
                                            {
                                                outputResolution = "hd720";
                                            }
                                            else if (nWidth > 336)
                                            {
                                                outputResolution = "large";
                                            }
                                            else if (nWidth > 240)
                                            {
                                                outputResolution = "medium";
                                            }
                                            else if (nWidth > 0)
                                            {
                                                outputResolution = "small";
                                            }
                                            else
                                            {
                                                outputResolution = string.Empty;
                                            }
                                            // A row is added only when the label is a key of
                                            // oResolutionValue; other labels are dropped. Every
                                            // row on this site gets the extension "flv".
                                            if (oResolutionValue.ContainsKey(outputResolution))
                                            {
                                                AddToDownloadTable(oTable, strVideoSource, strFormatExtension, outputResolution);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The live flag is set before any segment is found. If no segments turn
                        // up, the final check falls through to the oTable branch instead.
                        m_IsLiveStream = true;
                        string strLiveUrl = GetMatchedValue(strSource, "liveUrl" + strPatternVar);
                        if (string.IsNullOrEmpty(strLiveUrl))
                            strLiveUrl = GetMatchedValue(strSource, "liveUrl" + strPatternVar2);
                        if (!string.IsNullOrEmpty(strLiveUrl))
                        {
                            string strRefererUrl = m_Videourl;
                            // The liveUrl is fetched with the page URL as Referer and is read as
                            // an HLS master playlist.
                            string strUrl = GetStringFromUrlUsingReferer(strLiveUrl, "Mozilla/4.0", strRefererUrl);
                            if (!string.IsNullOrEmpty(strUrl))
                            {
                                // The text is split on "\n" only, and each line is lowercased just
                                // for the tag test. The line after each EXT-X-STREAM-INF tag is a
                                // variant URI. Later variants overwrite earlier ones, so the last
                                // one listed is used, taken raw as it appears.
                                string[] arrData = strUrl.Split(new string[] { "\n" }, StringSplitOptions.None);
                                string strTempUrl = string.Empty;
                                for (int nIndex = 0; nIndex < arrData.Length; nIndex++)
                                {
                                    string strValue = arrData[nIndex];
                                    if (!string.IsNullOrEmpty(strValue))
                                    {
                                        strValue = strValue.ToLower();
                                        if (strValue.StartsWith("#") && strValue.Contains("ext-x-stream-inf"))
                                        {
                                            nIndex++;
                                            if (nIndex < arrData.Length)
                                            {
                                                strTempUrl = arrData[nIndex];
                                            }
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(strTempUrl))
                                {
                                    // The variant URI is resolved against liveUrl's directory. For
                                    // example, ".../live/master.m3u8" plus "chunk.m3u8" gives
                                    // ".../live/chunk.m3u8". If liveUrl contains no "/", Substring
                                    // throws and the catch reports the error.
                                    string strSegmentBaseUrl = strLiveUrl.Substring(0, strLiveUrl.LastIndexOf("/")) + "/" + strTempUrl;
                                    strLiveStreamUrl = strSegmentBaseUrl;

                                    // The media playlist is fetched with a fixed player URL as
                                    // Referer.
                                    string strData = GetStringFromUrlUsingReferer(strSegmentBaseUrl, "Mozilla/4.0", "http://imgcdn.pandora.tv/nx_pandora/player/flash/pandoraLive_hls.swf");
                                    if (!string.IsNullOrEmpty(strData))
                                    {
                                        string[] arrDatas = strData.Split(new string[] { "\n" }, StringSplitOptions.None);
                                        nImageCount = 0;
                                        for (int nIndex = 0; nIndex < arrDatas.Length; nIndex++)
                                        {
                                            string strValue = arrDatas[nIndex];
                                            if (!string.IsNullOrEmpty(strValue))
                                            {
                                                strValue = strValue.ToLower();
                                                 // Each EXTINF tag is followed by a segment URI,
                                                 // which is taken as-is and stored without being
                                                 // resolved against the playlist URL.
                                                 if (strValue.StartsWith("#extinf"))
                                                {
                                                    nIndex++;
                                                    string strValue1 = arrDatas[nIndex];
                                                    string segmentUrl = strValue1;
                                                    string regex = "media_([0-9]{1,})";
                                                    // The same segment-number pattern is also stored in
                                                    // the shared sSequencePattern field.
                                                    sSequencePattern = "media_([0-9]{1,})";
                                                    Match oMatch = Regex.Match(strValue1, regex, RegexOptions.IgnoreCase);
                                                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                                                    {
                                                        // For example, "media_123.ts" gives the key 123. If
                                                        // the pattern does not match, the previous number is
                                                        // reused, and adding a key that already exists
                                                        // throws ArgumentException, which the catch handles.
                                                        nImageCount = Convert.ToInt32(oMatch.Groups[1].Value);
                                                    }
                                                    dictSegments.Add(nImageCount, segmentUrl);
                                                    if( string.IsNullOrEmpty(strDownloadUrl) && !string.IsNullOrEmpty(segmentUrl ))
                                                    {
                                                        // Builds a URL template from the first segment by
                                                        // replacing its number with a {0} placeholder. For
                                                        // example, "media_123.ts" becomes "media_{0}.ts". It
                                                        // is passed along with the last sequence number.
                                                        strDownloadUrl = segmentUrl.Replace("media_" + nImageCount.ToString(), "media_{0}");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Title sources are tried in order: meta name="title" closed with "/>", meta
                    // property="title", the title element, meta name="og:title", then meta
                    // property="og:title". Attributes must appear in exactly this order, with the
                    // spacing shown.
                    pattern_var = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}/>";
                    Match tempMatches = System.Text.RegularExpressions.Regex.Match(strSource, pattern_var, RegexOptions.IgnoreCase);
                    if (tempMatches == null || string.IsNullOrEmpty(tempMatches.Value))
                    {
                        tempMatches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (tempMatches == null || string.IsNullOrEmpty(tempMatches.Value))
                    {
                        tempMatches = System.Text.RegularExpressions.Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }
                    if (tempMatches == null || string.IsNullOrEmpty(tempMatches.Value))
                    {
                        tempMatches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (tempMatches == null || string.IsNullOrEmpty(tempMatches.Value))
                    {
                        tempMatches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (tempMatches != null && !string.IsNullOrEmpty(tempMatches.Value) && tempMatches.Groups.Count > 1)
                    {
                        strDecodedTitle = tempMatches.Groups[1].Value;
                        // Encoding the text with the system default code page and decoding the
                        // bytes as UTF-8 reinterprets text that was read with the wrong encoding.
                        // After that come DecodedUrl, HTML decoding, removal of "|" and trimming.
                        byte[] bTitle = Encoding.Default.GetBytes(strDecodedTitle);
                        strDecodedTitle = System.Text.Encoding.UTF8.GetString(bTitle);
                        strDecodedTitle = DecodedUrl(strDecodedTitle);
                        strDecodedTitle = System.Web.HttpUtility.HtmlDecode(strDecodedTitle);
                        strDecodedTitle = strDecodedTitle.Replace("|", string.Empty);
                        strDecodedTitle = strDecodedTitle.Trim();
                    }
                    // With no usable title, the page URL itself becomes the title.
                    if (string.IsNullOrEmpty(strDecodedTitle))
                        strDecodedTitle = m_Videourl;
                    if (!string.IsNullOrEmpty(strDecodedTitle))
                    {
                        videoTitle = System.Web.HttpUtility.HtmlDecode(strDecodedTitle);
                        // m_VideoTitle keeps the readable title. The local copy then has every
                        // invalid file-name character removed, so on Windows "a/b:c" becomes
                        // "abc".
                        m_VideoTitle = strDecodedTitle = videoTitle;
                        string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
                        videoTitle = Regex.Replace(videoTitle, "[" + Regex.Escape(invalidChars) + "]", "");
                    }
                }
                // The segment path needs both the live flag and at least one segment. Otherwise a
                // download table with rows is required.
                if (m_IsLiveStream && dictSegments.Count > 0)
                {
                    // Live output always uses the .mp4 extension, and m_DownloadUrl is cleared
                    // because the segment dictionary drives this download.
                    videoTitle = Path.Combine(m_Location, videoTitle + ".mp4");
                    videoTitle = GetUniqueFileName(videoTitle);
                    m_DownloadUrl = "";
                    // When resuming with a stored file name, that name is kept so the existing
                    // partial file is reused. Otherwise the new unique name is saved as both
                    // names.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = videoTitle;
                    }
                    m_VideoTitle = strDecodedTitle;
                    // The order is state, then SaveDetail, then the started event, then the
                    // downloader, so the Downloading state is in place before listeners are
                    // notified.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strDecodedTitle, m_ImagePath);
                    StartDownloadMultipartVideoLivePandora(strLiveStreamUrl, dictSegments, nImageCount, strDownloadUrl);
                }
                else if (oTable.Rows.Count > 0)
                {
                    // Derives the requested quality from m_Quality by removing spaces, so "HD 720"
                    // becomes "HD720". This happens only when no quality has been set yet.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string strURL = string.Empty;
                    string strFormatExtension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With exactly one row, that row is used whatever quality was requested.
                        // Its label (column 2) replaces m_QualityWithoutSpace, and its extension
                        // (column 1) gets a leading dot.
                        if (oTable.Rows.Count == 1)
                        {
                            strURL = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            strFormatExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            m_QualityWithoutSpace.ToLower();
                            // With several rows, GetDownloadUrl chooses the URL and fills
                            // strFormatExtension through the ref parameter.
                            strURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormatExtension);
                        }
                    }
                    // When the requested quality is missing, the handler may let the user pick a
                    // row from the table. If no handler is attached, strURL stays empty and the
                    // download is reported as an error.
                    if (string.IsNullOrEmpty(strURL) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // The handler can change the quality through ref. Spaces are removed
                            // again before the lookup is retried.
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            strURL = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormatExtension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            return;
                        }
                    }
                    if (string.IsNullOrEmpty(strDecodedTitle))
                        strDecodedTitle = m_Videourl;
                    if (!string.IsNullOrEmpty(strDecodedTitle))
                    {
                        videoTitle = System.Web.HttpUtility.HtmlDecode(strDecodedTitle);
                        m_VideoTitle = strDecodedTitle = videoTitle;
                        string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
                        videoTitle = Regex.Replace(videoTitle, "[" + Regex.Escape(invalidChars) + "]", "");
                    }
                    // If there is still no URL after the fallback, for example because no handler
                    // is attached, an error is reported.
                    if (string.IsNullOrEmpty(strURL))
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                        DownloadErrorHandler(this, ex);
                        return;
                    }
                    // The file name is title, underscore, quality and extension. For example, "My
                    // Clip", "hd720" and ".flv" give "My Clip_hd720.flv" inside m_Location.
                    videoTitle = Path.Combine(m_Location, videoTitle + "_" + m_QualityWithoutSpace + strFormatExtension);
                    videoTitle = GetUniqueFileName(videoTitle);
                    m_DownloadUrl = strURL;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = videoTitle;
                    }
                    m_VideoTitle = strDecodedTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strDecodedTitle, m_ImagePath);
                    // Start begins the single-file download from m_DownloadUrl into m_FileName.
                    Start();
                }
                else
                {
                    // Reached when neither segments nor table rows were produced, including when
                    // the page fetch returned nothing.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here, the state is set to ErrorOccured and the error
                // event is raised.
                oErrorLog.Write("StartDownloadPandoraTv", ex.Message);
                // The error state is set before the event is raised, so handlers see ErrorOccured.
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
            }
        }

        /// <summary>
        /// Takes the video id from the page's og:video URL and queries the play-options JSON API
        /// for a thumbnail and a master playlist. It adds one oTable row per resolution, chooses a
        /// variant by quality, and collects that variant's .ts segments into a dictionary. The
        /// download always goes through the segment path.
        /// </summary>
        private void StartDownloadRutube()
        {
            if (!ShouldContinue())
                return;
            string videoTitle = string.Empty;
            if (m_Videourl.Contains("rutube.ru/shorts/"))
            {
                m_Videourl = m_Videourl.Replace("rutube.ru/shorts/", "rutube.ru/video/");
            }
            strSource = GetStringFromUrl(m_Videourl, "Mozilla/4.0");
            try
            {
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;

                string strDecodedTitle = string.Empty;
                string strVideoId = string.Empty;
                int nImageCount = 0;
                Dictionary<int, string> dictSegments = new Dictionary<int, string>();
                if (!string.IsNullOrEmpty(strSource))
                {
                    // The strict pattern allows only spaces between the tag and its attributes.
                    // The fallback allows any other attributes in between, as long as property
                    // comes before content.
                    string strPatternVar = "<meta[ ]{1,}property=\"og:video\"[ ]{1,}content=\"(.*?)\"";
                    string strVideoUrl = GetMatchedValue(strSource, strPatternVar);
                    if (string.IsNullOrEmpty(strVideoUrl))
                    {
                        strPatternVar = "<meta[^<>]{1,}property=\"og:video\"[^<>]{1,}content=\"(.*?)\"";
                        strVideoUrl = GetMatchedValue(strSource, strPatternVar);
                    }
                    if (!string.IsNullOrEmpty(strVideoUrl))
                    {
                        // A trailing slash is dropped and the last path segment is taken as the
                        // id, so ".../embed/abc123/" gives "abc123". Without og:video the id stays
                        // empty and the API URL contains "//".
                        if (strVideoUrl.EndsWith("/"))
                        {
                            strVideoUrl = strVideoUrl.Substring(0, strVideoUrl.Length - 1);
                        }
                        string[] arrVideoUrl = strVideoUrl.Split(new string[] { "/" }, StringSplitOptions.None);
                        strVideoId = arrVideoUrl[arrVideoUrl.Length - 1];
                    }
                    string strVideoDataUrl = string.Format("https://rutube.ru/api/play/options/{0}/?format=json", strVideoId);
                    string strVideoData = GetStringFromUrl(strVideoDataUrl, "Mozilla/4.0");
                    if (!string.IsNullOrEmpty(strVideoData))
                    {
                        strVideoData = strVideoData.Replace("\\ud83e", "");
                        strVideoData = strVideoData.Replace("\\u2019", "");
                        strVideoData = strVideoData.Replace("\\ud83d", "");
                        strVideoData = strVideoData.Replace("\\ude02", "");
                        strVideoData = strVideoData.Replace("\\udd7a", "");
                        strVideoData = strVideoData.Replace("\\u0633", "");
                        strVideoData = strVideoData.Replace("\\u06cc", "");
                        strVideoData = strVideoData.Replace("\\u0630", "");
                        strVideoData = strVideoData.Replace("\\u06af", "");
                        strVideoData = strVideoData.Replace("\\u0648", "");
                        strVideoData = strVideoData.Replace("\\u062c", "");
                        strVideoData = strVideoData.Replace("\\u0631", "");
                        strVideoData = strVideoData.Replace("\\u062e", "");
                        strVideoData = strVideoData.Replace("\\u0646", "");
                        strVideoData = strVideoData.Replace("\\u062f", "");
                        strVideoData = strVideoData.Replace("\\u0627", "");
                        strVideoData = strVideoData.Replace("\\ud", "");
                        // The decoded value is cast to Hashtable, so a response that is not a JSON
                        // object throws and is reported through the catch.
                        Object JsonValue = cJson.JsonDecode((string)strVideoData);
                        if (JsonValue != null)
                        {
                            Hashtable retdata = (Hashtable)JsonValue;
                            if (retdata.ContainsKey("thumbnail_url") && retdata["thumbnail_url"] != null)
                            {
                                m_ImagePath = Convert.ToString(retdata["thumbnail_url"]);
                            }
                            if (retdata.ContainsKey("video_balancer") && retdata["video_balancer"] != null)
                            {
                                // The m3u8 member of video_balancer holds the master playlist URL,
                                // which is fetched as plain text.
                                Hashtable videoBalancer = (Hashtable)retdata["video_balancer"];
                                if (videoBalancer.ContainsKey("m3u8") && videoBalancer["m3u8"] != null)
                                {
                                    string strUrlList = Convert.ToString(videoBalancer["m3u8"]);
                                    string strListUrl = GetStringFromUrl(strUrlList, "Mozilla/4.0");
                                    if (!string.IsNullOrEmpty(strListUrl))
                                    {
                                        // The text is split on Environment.NewLine first. If that
                                        // gives a single line, it is split on "\n" instead, so
                                        // playlists with bare line feeds still break into lines.
                                        string[] arrUrlList = strListUrl.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                                        if (arrUrlList.Length == 1)
                                        {
                                            arrUrlList = strListUrl.Split(new string[] { "\n" }, StringSplitOptions.None);
                                        }
                                        for (int nIndex = 0; nIndex < arrUrlList.Length; nIndex++)
                                        {
                                            // Only absolute lines starting with "http" count as
                                            // variant URLs; tags and relative lines are skipped.
                                            if (arrUrlList[nIndex].StartsWith("http"))
                                            {
                                                string strStreamUrl = arrUrlList[nIndex];
                                                // Group 2 is the text between "i=" and the next
                                                // underscore, so a URL containing "?i=1280x720_..."
                                                // gives "1280x720".
                                                string regexResolution = "(\\?|&)i=(.*?)_";
                                                string resolution = string.Empty;
                                                Match resolRegex = Regex.Match(strStreamUrl, regexResolution, RegexOptions.IgnoreCase);
                                                if (resolRegex != null && !string.IsNullOrEmpty(resolRegex.Value))
                                                {
                                                    if (resolRegex.Groups.Count > 2)
                                                    {
                                                        resolution = resolRegex.Groups[2].Value;
                                                    }
                                                }
                                                if (!string.IsNullOrEmpty(resolution))
                                                {
                                                    // The value after "x" is used, so "1280x720" gives
                                                    // 720. Without an "x" the value stays empty and no
                                                    // row is added; a non-numeric part throws in
                                                    // Convert.ToInt32.
                                                    string[] arrResolution = resolution.Split(new string[] { "x" }, StringSplitOptions.None);
                                                    string strResolution = string.Empty;
                                                    if (arrResolution.Length > 1)
                                                    {
                                                        strResolution = arrResolution[1];
                                                    }
                                                    string strStreamExtension = "mp4";
                                                    int nWidth = 0;
                                                    if (!string.IsNullOrEmpty(strResolution))
                                                    {
                                                        nWidth = Convert.ToInt32(strResolution);
                                                    }
                                                    if (nWidth > 0 && !string.IsNullOrEmpty(strStreamUrl))
                                                    {
                                                        string outputResolution = string.Empty;
                                                        // These tiers differ from the other site's. For
                                                        // example, 720 becomes "hd720", 480 becomes "large",
                                                        // 360 becomes "medium", and 1080 becomes "hd1080".
                                                        if (nWidth > 2160)
                                                        {
                                                            outputResolution = "8k";
                                                        }
                                                        else if (nWidth > 1440)
                                                        {
                                                            outputResolution = "4k";
                                                        }
                                                        else if (nWidth > 1080)
                                                        {
                                                            outputResolution = "highres";
                                                        }
                                                        else if (nWidth > 720)
                                                        {
                                                            outputResolution = "hd1080";
                                                        }
                                                        else if (nWidth > 540)
                                                        {
                                                            outputResolution = "hd720";
                                                        }
                                                        else if (nWidth > 400)
                                                        {
                                                            outputResolution = "large";
                                                        }
                                                        else if (nWidth > 300)
                                                        {
                                                            outputResolution = "medium";
                                                        }
                                                        else if (nWidth > 0)
                                                        {
                                                            outputResolution = "small";
                                                        }
                                                        else
                                                        {
                                                            outputResolution = string.Empty;
                                                        }
                                                        if (oResolutionValue.ContainsKey(outputResolution))
                                                        {
                                                            // Each row stores the variant playlist URL with the
                                                            // extension "mp4" and a label, and only labels known
                                                            // to oResolutionValue are added.
                                                            AddToDownloadTable(oTable, strStreamUrl, strStreamExtension, outputResolution);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                                        {
                                            m_QualityWithoutSpace = m_Quality;
                                            m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                                        }
                                        // Single quotes in the quality are doubled, because
                                        // DataTable expressions delimit string literals with
                                        // single quotes.
                                        DataRow[] arrDownloadRows = oTable.Select("VideoResolution='" + (m_QualityWithoutSpace ?? string.Empty).Replace("'", "''") + "'");
                                        string strFormatExtension = string.Empty;
                                        string strUrl = string.Empty;
                                        if (arrDownloadRows != null)
                                        {
                                            // A lone row is used whatever quality was requested.
                                            if (oTable != null && oTable.Rows.Count == 1)
                                            {
                                                strUrl = oTable.Rows[0].ItemArray[0].ToString();
                                            }
                                            else
                                            {
                                                strUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormatExtension);
                                            }
                                        }
                                        if (string.IsNullOrEmpty(strUrl) && QualityNotAvailable != null)
                                        {
                                            if (oTable != null && oTable.Rows.Count > 0)
                                            {
                                                // The user-facing handler can change the quality
                                                // through ref before the lookup is retried.
                                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                                m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                                                strUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref strFormatExtension);
                                            }
                                            else
                                            {
                                                m_DownloadState = enumDownloadState.ErrorOccured;
                                                Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                                DownloadErrorHandler(this, ex);
                                                return;
                                            }
                                        }

                                        // The chosen variant playlist's directory is the base for
                                        // its segment names. If strUrl is still empty here,
                                        // Substring throws and the catch reports the error.
                                        string baseDownloadUrl = strUrl.Substring(0, strUrl.LastIndexOf("/"));
                                        // The variant playlist is fetched with a browser-style
                                        // user agent rather than the short one used above.
                                        string strData = GetStringFromUrl(strUrl, "Mozilla/5.0 (Windows NT 5.1; rv:26.0) Gecko/20100101 Firefox/26.0");
                                        // Same two-step line splitting as for the master playlist.
                                        string[] arrDatas = strData.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                                        if (arrDatas.Length == 1)
                                        {
                                            arrDatas = strData.Split(new string[] { "\n" }, StringSplitOptions.None);
                                        }
                                        nImageCount = 0;
                                        for (int nIndex = 0; nIndex < arrDatas.Length; nIndex++)
                                        {
                                            string strValue = arrDatas[nIndex];
                                            if (!string.IsNullOrEmpty(strValue))
                                            {
                                                strValue = strValue.ToLower();
                                                // Any line containing ".ts" once lowercased is
                                                // treated as a segment, and the raw line is appended
                                                // to the base directory. For example, base ".../hls"
                                                // and "segment-0005.ts" give
                                                // ".../hls/segment-0005.ts".
                                                if (strValue.Contains(".ts"))
                                                {
                                                    string strSegment = arrDatas[nIndex];
                                                    string strSegmentUrl = baseDownloadUrl + "/" + strSegment;
                                                    // Two numbering styles are tried. "num(.*?)\."
                                                    // captures everything up to the first dot, so
                                                    // "num12.ts" gives "12". The segment-digits pattern
                                                    // then covers names like "segment-0005.ts", which
                                                    // gives 5.
                                                    string regex = "num(.*?)\\.";
                                                    Match oMatch = Regex.Match(strSegment, regex, RegexOptions.IgnoreCase);
                                                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                                                    {
                                                        //segment-0005.ts
                                                        regex = "segment-([\\d]{1,})";
                                                        oMatch = Regex.Match(strSegment, regex, RegexOptions.IgnoreCase);
                                                    }
                                                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                                                    {
                                                        nImageCount = Convert.ToInt32(oMatch.Groups[1].Value);
                                                    }
                                                    // Segments are keyed by number. If neither pattern
                                                    // matches, the previous number is reused, so the Add
                                                    // throws on the existing key and the catch handles
                                                    // it.
                                                    dictSegments.Add(nImageCount, strSegmentUrl);
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    // Title sources are tried in order: meta name="title", property="title",
                    // name="og:title", property="og:title", the title element, then
                    // name="shorttitle". Other attributes may appear between the tag and its name
                    // or property.
                    string strTitlePattern = "<meta[^<>]{1,}name=\"title\"[^<>]{1,}content=\"(.*?)\"";
                    Match oTitleMatch = System.Text.RegularExpressions.Regex.Match(strSource, strTitlePattern, RegexOptions.IgnoreCase);
                    if (oTitleMatch == null || string.IsNullOrEmpty(oTitleMatch.Value))
                    {
                        oTitleMatch = System.Text.RegularExpressions.Regex.Match(strSource, "<meta[^<>]{1,}property=\"title\"[^<>]{1,}content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    }
                    if (oTitleMatch == null || string.IsNullOrEmpty(oTitleMatch.Value))
                    {
                        oTitleMatch = System.Text.RegularExpressions.Regex.Match(strSource, "<meta[^<>]{1,}name=\"og:title\"[^<>]{1,}content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    }
                    if (oTitleMatch == null || string.IsNullOrEmpty(oTitleMatch.Value))
                    {
                        oTitleMatch = System.Text.RegularExpressions.Regex.Match(strSource, "<meta[^<>]{1,}property=\"og:title\"[^<>]{1,}content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    }
                    if (oTitleMatch == null || string.IsNullOrEmpty(oTitleMatch.Value))
                    {
                        oTitleMatch = System.Text.RegularExpressions.Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }
                    if (oTitleMatch == null || string.IsNullOrEmpty(oTitleMatch.Value))
                    {
                        oTitleMatch = System.Text.RegularExpressions.Regex.Match(strSource, "<meta[^<>]{1,}name=\"shorttitle\"[^<>]{1,}content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    }
                    if (oTitleMatch != null && !string.IsNullOrEmpty(oTitleMatch.Value) && oTitleMatch.Groups.Count > 1)
                    {
                        strDecodedTitle = oTitleMatch.Groups[1].Value;
                        // The same code-page round trip, URL decoding, HTML decoding and "|"
                        // removal as on the other site.
                        byte[] bTitle = Encoding.Default.GetBytes(strDecodedTitle);
                        strDecodedTitle = System.Text.Encoding.UTF8.GetString(bTitle);
                        strDecodedTitle = DecodedUrl(strDecodedTitle);
                        strDecodedTitle = System.Web.HttpUtility.HtmlDecode(strDecodedTitle);
                        strDecodedTitle = strDecodedTitle.Replace("|", string.Empty);
                        strDecodedTitle = strDecodedTitle.Trim();
                    }
                    // Falls back to the possibly rewritten page URL, then strips invalid file-name
                    // characters for the saved file's name.
                    if (string.IsNullOrEmpty(strDecodedTitle))
                        strDecodedTitle = m_Videourl;
                    if (!string.IsNullOrEmpty(strDecodedTitle))
                    {
                        videoTitle = System.Web.HttpUtility.HtmlDecode(strDecodedTitle);
                        m_VideoTitle = strDecodedTitle = videoTitle;
                        string invalidChars = new string(System.IO.Path.GetInvalidFileNameChars());
                        videoTitle = Regex.Replace(videoTitle, "[" + Regex.Escape(invalidChars) + "]", "");
                    }
                }
                // Only the segment path can start a download here. Rows in oTable without
                // collected segments still end in an error.
                if (dictSegments.Count > 0)
                {
                    videoTitle = Path.Combine(m_Location, videoTitle + ".mp4");
                    videoTitle = GetUniqueFileName(videoTitle);
                    // The segment dictionary drives this download, so m_DownloadUrl is cleared and
                    // the output always gets the .mp4 extension.
                    m_DownloadUrl = "";
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = videoTitle;
                    }
                    m_VideoTitle = strDecodedTitle;
                    // State, then persisted details, then the started event, then the multipart
                    // download, in the same order as the other site.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, strDecodedTitle, m_ImagePath);
                    StartDownloadMultipartVideo(dictSegments);
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // As with the other site, an exception is logged and reported as an error.
                oErrorLog.Write("StartDownloadRutube", ex.Message);
                // The error state is set before the event is raised, so handlers see ErrorOccured.
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
            }
        }
        #endregion
    }
}
