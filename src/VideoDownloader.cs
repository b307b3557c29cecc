/*
 * Resolves a live channel or recorded video page into an ordered map of media segment URLs and
 * starts downloading them. Each entry method takes the same path: read the page for a title, fetch
 * an HLS master playlist, pick one variant by the m_Quality setting, read that variant's media
 * playlist, and key each segment URL by an integer. The results are written to shared instance
 * fields (m_FileName, m_DownloadFileName, m_VideoTitle, m_DownloadState, sSequencePattern,
 * bUseBaseUrl, bUseSequencePattern, m_ImagePath). Then SaveDetail and DownloadStartedHandler are
 * called, and the work is handed to a multipart downloader. GetStringFromUrlTwitch is the HTTP
 * helper for the Twitch path. It records the last Set-Cookie header in sCurrentCookie, and every
 * failure is turned into an empty string.
 */
using System;
using System.Collections.Generic;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Downloads sTempVideoUrl as text and returns it, or returns string.Empty if the request
        /// fails. Callers only check for an empty result, so a failure at any step makes the caller
        /// skip the parsing that depends on it.
        /// </summary>
        private string GetStringFromUrlTwitch(string sTempVideoUrl)
        {
            // Stays empty unless the whole request and read finish, so every failure path returns
            // "".
            string output = string.Empty;
            try
            {
                System.Net.HttpWebRequest httpWebRequest = null;
                System.Net.HttpWebResponse httpWebResponse = null;
                // new Uri throws UriFormatException on a malformed address; the general catch
                // below logs it and the method returns "".
                httpWebRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(sTempVideoUrl));
                // When m_UseProxy is set, the request goes through m_Address:m_Port. Otherwise
                // Proxy is set to null, which in System.Net bypasses any default or system proxy
                // rather than falling back to it.
                if (this.m_UseProxy)
                {
                    System.Net.WebProxy myProxy = new System.Net.WebProxy(this.m_Address, this.m_Port);
                    httpWebRequest.Proxy = myProxy;
                }
                else
                {
                    httpWebRequest.Proxy = null;
                }
                httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0";
                // Sent on every call, including the page, token, master playlist and media
                // playlist fetches made by StartDownloadTwitchTv.
                httpWebRequest.Headers.Add("Client-ID", "YOUR_TWITCH_CLIENT_ID");
                // GetResponse throws WebException for non-success HTTP status codes, so an error
                // page never reaches output.
                httpWebResponse = (System.Net.HttpWebResponse)httpWebRequest.GetResponse();
                // The body is decoded with Encoding.Default. StartDownloadTwitchTv later
                // re-encodes the title with the same encoding and reads the bytes as UTF-8 to undo
                // this when the page was really UTF-8.
                output = new System.IO.StreamReader(httpWebResponse.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();
                // Overwritten after every successful request, so sCurrentCookie holds only the
                // cookie from the most recent call.
                this.sCurrentCookie = httpWebResponse.GetResponseHeader("set-cookie");

            }
            catch (System.Net.WebException exweb)
            {
                // A WebException without a response, such as a DNS failure or timeout, is neither
                // logged nor stored; the method just returns "".
                if (exweb.Response != null)
                {
                    // For an HTTP error status, the error body is read into the strSource field,
                    // not into output, so the caller still gets "".
                    System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)exweb.Response;
                    this.strSource = new System.IO.StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Only non-web exceptions reach the error log here.
                this.oErrorLog.Write("GetStringFromUrlTwitch", ex.Message);
            }
            return output;
        }
        /// <summary>
        /// Builds the segment map for a channel URL (live) or a videos/ URL (recorded) and starts
        /// the matching downloader. m_IsLiveStream starts true and is cleared only when a non-empty
        /// video id is found. Every exception, including a missing quality key, a non-numeric
        /// resolution or a duplicate segment key, ends in the outer catch, which sets ErrorOccured
        /// and raises DownloadErrorHandler.
        /// </summary>
        private void StartDownloadTwitchTv()
        {
            try
            {
                // Clears the cookie from any earlier download before the first request in this
                // method.
                this.sCurrentCookie = string.Empty;
                this.bUseCookie = true;
                this.m_IsLiveStream = true;
                string pageTitle = string.Empty;
                string sFileName = string.Empty;
                string sAfterDecoded = string.Empty;
                string sChannelOrVideoId = string.Empty;
                // Example: ".../videos/123456?t=30" gives group 1 "123456", because the lazy
                // capture stops at the first "?", "/" or the end of the string. A non-empty id
                // marks the URL as a recorded video.
                string pattern = "videos/(.*?)($|\\?|/)";
                System.Text.RegularExpressions.Match matcheslive = System.Text.RegularExpressions.Regex.Match(this.m_Videourl, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (matcheslive != null && !string.IsNullOrEmpty(matcheslive.Value))
                {
                    if (matcheslive.Groups.Count > 1)
                    {
                        sChannelOrVideoId = matcheslive.Groups[1].Value;
                        if (!string.IsNullOrEmpty(sChannelOrVideoId))
                        {
                            this.m_IsLiveStream = false;
                        }
                    }
                }
                else
                {
                    pattern = "twitch\\.tv/(.*?)($|\\?|/)";
                    matcheslive = System.Text.RegularExpressions.Regex.Match(this.m_Videourl, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (matcheslive != null && !string.IsNullOrEmpty(matcheslive.Value))
                    {
                        if (matcheslive.Groups.Count > 1)
                        {
                            sChannelOrVideoId = matcheslive.Groups[1].Value;
                        }
                    }
                }
                // Keys are segment sequence numbers, and the multipart downloaders receive them
                // with their URLs. Dictionary.Add throws on a repeated key, which aborts the whole
                // download through the outer catch.
                Dictionary<Int32, string> dicSegments = new Dictionary<int, string>();
                Int32 nSegmentCount = 0;
                // This local strSource hides the field of the same name that
                // GetStringFromUrlTwitch fills on HTTP errors; only the returned page text is
                // searched below.
                string strSource = GetStringFromUrlTwitch(this.m_Videourl);

                // For live channels the og:description meta tag supplies the name; recorded videos
                // use og:title instead. The pattern matches the whole tag so its content attribute
                // can be extracted next.
                var searchString = "<meta.*?property[ ]{0,1}=[ ]{0,1}('og:description'|\"og:description\").*?>";
                if (!m_IsLiveStream)
                {
                    searchString = "<meta.*?property[ ]{0,1}=[ ]{0,1}('og:title'|\"og:title\").*?>";
                }

                System.Text.RegularExpressions.Match matches = System.Text.RegularExpressions.Regex.Match(strSource, searchString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Each fallback runs only if every earlier pattern found nothing, so the first tag
                // form present in the page wins.
                if (matches == null || string.IsNullOrEmpty(matches.Value))
                {
                    matches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}/>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (matches == null || string.IsNullOrEmpty(matches.Value))
                {
                    matches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (matches == null || string.IsNullOrEmpty(matches.Value))
                {
                    // A match on the bare <title> element has no content attribute. The content
                    // regex below then finds nothing, sFileName stays empty, and the video URL is
                    // used as the name later.
                    matches = System.Text.RegularExpressions.Regex.Match(strSource, "<title>(.*?)</title>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (matches == null || string.IsNullOrEmpty(matches.Value))
                {
                    matches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }
                if (matches == null || string.IsNullOrEmpty(matches.Value))
                {
                    matches = System.Text.RegularExpressions.Regex.Match(strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                }

                if (matches != null && !string.IsNullOrEmpty(matches.Value))
                {
                    string sOverallMatch = matches.Value;
                    // Example: content="My Stream" gives Groups[1] = "\"My Stream\"", including
                    // the quotes, because group 1 wraps both alternatives. The Trim below removes
                    // them.
                    string replaceString = "content[ ]{0,1}=[ ]{0,1}('(.*?)'|\"(.*?)\")";
                    matches = System.Text.RegularExpressions.Regex.Match(sOverallMatch, replaceString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                    if (matches != null && !string.IsNullOrEmpty(matches.Value))
                    {
                        if (matches.Groups.Count > 1)
                        {
                            sFileName = matches.Groups[1].Value;
                            sFileName = sFileName.Trim(new char[] { '\'', '"' });
                            // Turns the text back into the bytes it was read from with
                            // Encoding.Default, then decodes them as UTF-8. Where Default is a
                            // single-byte code page, this restores multi-byte characters in
                            // titles.
                            System.Byte[] bytes = System.Text.Encoding.Default.GetBytes(sFileName);
                            sFileName = System.Text.Encoding.UTF8.GetString(bytes);
                            sFileName = this.DecodedUrl(sFileName);
                            // "|" is removed before the title is used for the file name; other
                            // invalid characters are stripped after HTML decoding near the end.
                            sFileName = sFileName.Replace("|", string.Empty);
                            sFileName = sFileName.Trim();
                        }
                    }
                }

                if (m_IsLiveStream)
                {
                    // The live branch requests an access token for the channel name. The token and
                    // signature from the JSON reply are required to request the channel's HLS
                    // master playlist.
                    string sAccessTokenUrl = string.Format("https://api.twitch.tv/api/channels/{0}/access_token?adblock=false&need_https=true&platform=web&player_type=site", sChannelOrVideoId);
                    string sRawText = GetStringFromUrlTwitch(sAccessTokenUrl);
                    if (!string.IsNullOrEmpty(sRawText))
                    {
                        // Declare an object variable.
                        Object jsonObject;

                        // Use the JsonDecode to convert the string to an object.
                        jsonObject = cJson.JsonDecode(sRawText);
                        if (jsonObject != null)
                        {
                            // The cast assumes cJson returned a JSON object; an array or scalar
                            // reply throws InvalidCastException and is handled by the outer catch.
                            System.Collections.Hashtable token = (System.Collections.Hashtable)jsonObject;
                            if (token.ContainsKey("token") && token["token"] != null)
                            {
                                string sToken = Convert.ToString(token["token"]);
                                if (token.ContainsKey("sig") && token["sig"] != null)
                                {
                                    string sSig = Convert.ToString(token["sig"]);
                                    // The token is URL-encoded so that reserved characters in it
                                    // cannot split or end the query string of the playlist
                                    // request.
                                    string sEncodedToken = System.Web.HttpUtility.UrlEncode(sToken);
                                    string sPlayerParams = "allow_source=true&allow_spectre=true&player_backend=html5&p=1865833&expgroup=&baking_bread=false";
                                    string sQuery = string.Format("sig={0}&{1}", sSig, sPlayerParams);
                                    string sM3u8Url = string.Format("https://usher.ttvnw.net/api/channel/hls/{0}.m3u8?token={1}&{2}", sChannelOrVideoId, sEncodedToken, sQuery);

                                    string result = GetStringFromUrlTwitch(sM3u8Url);
                                    if (!string.IsNullOrEmpty(result))
                                    {
                                        // Maps a variant's height (as text) to the URI line that
                                        // follows its #EXT-X-STREAM-INF tag. The sentinels "0" and
                                        // "5000" are replaced by the first variant seen, so after
                                        // the loop they hold the largest and smallest heights
                                        // found.
                                        Dictionary<string, string> m_dicQualityM3u8Url = new Dictionary<string, string>();
                                        string sMaximumResolution = "0";
                                        string sLowestResolution = "5000";

                                        // Splitting on "\n" only means a CRLF playlist leaves "\r"
                                        // at the end of each line, including the stored URI lines.
                                        var lines = result.Split(new string[] { "\n" }, StringSplitOptions.None);
                                        for (int i = 0; i < lines.Length; i++)
                                        {
                                            string curLine = lines[i];
                                            if (!string.IsNullOrEmpty(curLine))
                                            {
                                                // Only this copy is lowercased for matching; the URI
                                                // read from lines[i] below keeps its original case.
                                                curLine = curLine.ToLower();
                                                if (curLine.StartsWith("#") && curLine.Contains("resolution"))
                                                {
                                                    // Example:
                                                    // "#ext-x-stream-inf:...,resolution=1280x720,codecs=..."
                                                    // gives group 1 "1280" and group 2 "720". The lazy
                                                    // capture stops at the first non-word character, so
                                                    // the height is the key.
                                                    pattern = "resolution=(.*?)x(.*?)(\\W|$)";
                                                    System.Text.RegularExpressions.Match mResolution = System.Text.RegularExpressions.Regex.Match(curLine, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                                    if (mResolution != null && !string.IsNullOrEmpty(mResolution.Value))
                                                    {
                                                        if (mResolution.Groups.Count > 2)
                                                        {
                                                            var sQuality = mResolution.Groups[2].Value;
                                                            // Skips past the URI line so it is not scanned as a
                                                            // tag. If the tag is the last line, lines[i] throws
                                                            // IndexOutOfRangeException and the outer catch
                                                            // reports the error.
                                                            i++;
                                                            var s7 = lines[i];
                                                            if (!m_dicQualityM3u8Url.ContainsKey(sQuality))
                                                            {
                                                                m_dicQualityM3u8Url.Add(sQuality, s7);
                                                            }
                                                            else
                                                            {
                                                                // When two variants share a height, the later one in
                                                                // the playlist replaces the earlier one.
                                                                m_dicQualityM3u8Url[sQuality] = s7;
                                                            }

                                                            // A height that is not a plain integer makes
                                                            // Convert.ToInt32 throw FormatException, which
                                                            // aborts the download.
                                                            var nFrom = Convert.ToInt32(sQuality);
                                                            if (nFrom > Convert.ToInt32(sMaximumResolution))
                                                            {
                                                                sMaximumResolution = sQuality;
                                                            }
                                                            if (nFrom < Convert.ToInt32(sLowestResolution))
                                                            {
                                                                sLowestResolution = sQuality;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        var sContent = sM3u8Url.Substring(0, sM3u8Url.LastIndexOf("/"));
                                        string sSelectedQualityUrl = string.Empty;
                                        // The space-free quality name is computed once and cached
                                        // in m_QualityWithoutSpace; later calls reuse it even if
                                        // m_Quality changes. Example: "HD 720" becomes "HD720",
                                        // then "hd720" below.
                                        if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                                        {
                                            m_QualityWithoutSpace = m_Quality;
                                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, "[ ]", "");
                                        }
                                        var sActualQuality = m_QualityWithoutSpace.ToLower();
                                        // A single variant, or the sBestAvailable setting, always
                                        // takes the tallest stream. The listed high-definition
                                        // names also map to the tallest, not to a matching height.
                                        if (m_dicQualityM3u8Url.Count == 1 || sActualQuality == this.sBestAvailable)
                                        {
                                            sSelectedQualityUrl = sMaximumResolution;
                                        }
                                        else if (sActualQuality == "8k" || sActualQuality == "4k" || sActualQuality == "highres" || sActualQuality == "hd1080" || sActualQuality == "hd720")
                                        {
                                            sSelectedQualityUrl = sMaximumResolution;
                                        }
                                        else if (sActualQuality == "large")
                                        {
                                            // "large" takes the tallest of exactly two variants;
                                            // otherwise it asks for height "360" specifically. Any
                                            // other quality name takes the shortest variant.
                                            if (m_dicQualityM3u8Url.Count == 2)
                                            {
                                                sSelectedQualityUrl = sMaximumResolution;
                                            }
                                            else
                                            {
                                                sSelectedQualityUrl = "360";
                                            }
                                        }
                                        else
                                        {
                                            sSelectedQualityUrl = sLowestResolution;
                                        }

                                        // The chosen height must be a key in the map. If no
                                        // variant was parsed (so the maximum is still "0"), or
                                        // there is no "360" variant, the indexer throws
                                        // KeyNotFoundException and the outer catch reports the
                                        // error.
                                        var sSelectedQualityM3u8Url = m_dicQualityM3u8Url[sSelectedQualityUrl];
                                        // pageTitle is reused to hold the selected media playlist
                                        // URL, which is later passed to the live downloader.
                                        pageTitle = sSelectedQualityM3u8Url;
                                        // The directory part of the media playlist URL, without
                                        // its trailing slash, is the base for relative segment
                                        // URIs.
                                        sContent = sSelectedQualityM3u8Url.Substring(0, sSelectedQualityM3u8Url.LastIndexOf("/"));
                                        // A failed fetch returns "", which splits into one empty
                                        // line. No segments are added, and the method ends in the
                                        // "no segments" error branch.
                                        var arrContent = GetStringFromUrlTwitch(pageTitle).Split(new string[] { "\n" }, StringSplitOptions.None);
                                        nSegmentCount = 0;
                                        for (int i = 0; i < arrContent.Length; i++)
                                        {
                                            string curLine = arrContent[i];
                                            if (!string.IsNullOrEmpty(curLine))
                                            {
                                                curLine = curLine.ToLower();
                                                // In a media playlist, each #EXTINF tag is followed
                                                // by the URI of its segment, so the next line is
                                                // consumed as that URI.
                                                if (curLine.StartsWith("#extinf"))
                                                {
                                                    i++;
                                                    string sNextLine = arrContent[i];
                                                    string sNext = sNextLine;

                                                    string finalUri = string.Empty;
                                                    if (!string.IsNullOrEmpty(sNext))
                                                    {
                                                        sNext = sNext.ToLower();
                                                        // Absolute URIs are kept as they are; relative ones
                                                        // are joined to the playlist directory. Example:
                                                        // "index-42.ts" becomes sContent + "/index-42.ts".
                                                        // An empty next line leaves finalUri empty.
                                                        if (sNext.StartsWith("http"))
                                                        {
                                                            finalUri = sNextLine;
                                                        }
                                                        else
                                                        {
                                                            finalUri = sContent + "/" + sNextLine;
                                                        }
                                                    }

                                                    pattern = "index-([0-9]{1,})";
                                                    // The same pattern is stored in the sSequencePattern
                                                    // instance field so it is still available after this
                                                    // method returns.
                                                    sSequencePattern = "index-([0-9]{1,})";
                                                    System.Text.RegularExpressions.Match mSegmentCounts = System.Text.RegularExpressions.Regex.Match(sNextLine, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                                    if (mSegmentCounts != null && !string.IsNullOrEmpty(mSegmentCounts.Value))
                                                    {
                                                        if (mSegmentCounts.Groups.Count > 1)
                                                        {
                                                            // The key is the number in "index-N" when present,
                                                            // so keys follow the stream's own sequence numbers.
                                                            // Without it, the key continues from the previous
                                                            // key plus one, starting at 0.
                                                            nSegmentCount = Convert.ToInt32(mSegmentCounts.Groups[1].Value);
                                                        }
                                                    }
                                                    dicSegments.Add(nSegmentCount, finalUri);
                                                    nSegmentCount = nSegmentCount + 1;
                                                }
                                            }
                                        }
                                        // Removes the final increment so nSegmentCount equals the
                                        // last key added. Example: keys 40, 41, 42 leave the
                                        // counter at 43, which this sets back to 42.
                                        nSegmentCount = nSegmentCount - 1;
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    // The recorded-video branch follows the same token, master playlist and
                    // variant selection steps as the live branch, with the video id and VOD
                    // endpoints. The differences are the signature parameter names and how
                    // segments are keyed.
                    string sAccessTokenUrl = string.Format("https://api.twitch.tv/api/vods/{0}/access_token?adblock=false&need_https=true&platform=web&player_type=site", sChannelOrVideoId);
                    string sRawText = GetStringFromUrlTwitch(sAccessTokenUrl);
                    if (!string.IsNullOrEmpty(sRawText))
                    {
                        // Declare an object variable.
                        Object jsonObject;

                        // Use the JsonDecode to convert the string to an object.
                        jsonObject = cJson.JsonDecode(sRawText);

                        if (jsonObject != null)
                        {
                            System.Collections.Hashtable token = (System.Collections.Hashtable)jsonObject;
                            if (token.ContainsKey("token") && token["token"] != null)
                            {
                                string sToken = Convert.ToString(token["token"]);
                                if (token.ContainsKey("sig") && token["sig"] != null)
                                {
                                    string sSig = Convert.ToString(token["sig"]);
                                    string sEncodedToken = System.Web.HttpUtility.UrlEncode(sToken);
                                    string sPlayerParams = "allow_source=true&allow_spectre=true&player_backend=html5&p=7392231&baking_bread=false";
                                    // For videos, the signature and token go in the nauthsig and
                                    // nauth parameters instead of sig and token.
                                    string sQuery = string.Format("nauthsig={0}&{1}", sSig, sPlayerParams);
                                    string sM3u8Url = string.Format("https://usher.ttvnw.net/vod/{0}.m3u8?nauth={1}&{2}", sChannelOrVideoId, sEncodedToken, sQuery);

                                    string result = GetStringFromUrlTwitch(sM3u8Url);
                                    if (!string.IsNullOrEmpty(result))
                                    {
                                        Dictionary<string, string> m_dicQualityM3u8Url = new Dictionary<string, string>();
                                        string sMaximumResolution = "0";
                                        string sLowestResolution = "5000";

                                        var lines = result.Split(new string[] { "\n" }, StringSplitOptions.None);
                                        for (int i = 0; i < lines.Length; i++)
                                        {
                                            string curLine = lines[i];
                                            if (!string.IsNullOrEmpty(curLine))
                                            {
                                                curLine = curLine.ToLower();
                                                if (curLine.StartsWith("#") && curLine.Contains("resolution"))
                                                {
                                                    pattern = "resolution=(.*?)x(.*?)(\\W|$)";
                                                    System.Text.RegularExpressions.Match mResolution = System.Text.RegularExpressions.Regex.Match(curLine, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                                    if (mResolution != null && !string.IsNullOrEmpty(mResolution.Value))
                                                    {
                                                        if (mResolution.Groups.Count > 2)
                                                        {
                                                            var sQuality = mResolution.Groups[2].Value;
                                                            i++;
                                                            var s7 = lines[i];
                                                            if (!m_dicQualityM3u8Url.ContainsKey(sQuality))
                                                            {
                                                                m_dicQualityM3u8Url.Add(sQuality, s7);
                                                            }
                                                            else
                                                            {
                                                                m_dicQualityM3u8Url[sQuality] = s7;
                                                            }

                                                            var nFrom = Convert.ToInt32(sQuality);
                                                            if (nFrom > Convert.ToInt32(sMaximumResolution))
                                                            {
                                                                sMaximumResolution = sQuality;
                                                            }
                                                            if (nFrom < Convert.ToInt32(sLowestResolution))
                                                            {
                                                                sLowestResolution = sQuality;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        var sContent = sM3u8Url.Substring(0, sM3u8Url.LastIndexOf("/"));
                                        string sSelectedQualityUrl = string.Empty;
                                        if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                                        {
                                            m_QualityWithoutSpace = m_Quality;
                                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, "[ ]", "");
                                        }
                                        var sActualQuality = m_QualityWithoutSpace.ToLower();
                                        if (m_dicQualityM3u8Url.Count == 1 || sActualQuality == this.sBestAvailable)
                                        {
                                            sSelectedQualityUrl = sMaximumResolution;
                                        }
                                        else if (sActualQuality == "8k" || sActualQuality == "4k" || sActualQuality == "highres" || sActualQuality == "hd1080" || sActualQuality == "hd720")
                                        {
                                            sSelectedQualityUrl = sMaximumResolution;
                                        }
                                        else if (sActualQuality == "large")
                                        {
                                            if (m_dicQualityM3u8Url.Count == 2)
                                            {
                                                sSelectedQualityUrl = sMaximumResolution;
                                            }
                                            else
                                            {
                                                sSelectedQualityUrl = "360";
                                            }
                                        }
                                        else
                                        {
                                            sSelectedQualityUrl = sLowestResolution;
                                        }

                                        var sSelectedQualityM3u8Url = m_dicQualityM3u8Url[sSelectedQualityUrl];
                                        pageTitle = sSelectedQualityM3u8Url;
                                        sContent = sSelectedQualityM3u8Url.Substring(0, sSelectedQualityM3u8Url.LastIndexOf("/"));
                                        var arrContent = GetStringFromUrlTwitch(pageTitle).Split(new string[] { "\n" }, StringSplitOptions.None);
                                        nSegmentCount = 0;
                                        for (int i = 0; i < arrContent.Length; i++)
                                        {
                                            string curLine = arrContent[i];
                                            if (!string.IsNullOrEmpty(curLine))
                                            {
                                                curLine = curLine.ToLower();
                                                // Video segments are keyed 0, 1, 2… in playlist
                                                // order, and every URI is joined to the playlist
                                                // directory without an absolute-URL check.
                                                if (curLine.StartsWith("#extinf"))
                                                {
                                                    i++;
                                                    string sNextLine = arrContent[i];
                                                    string sNext = sContent + "/" + sNextLine;
                                                    dicSegments.Add(nSegmentCount, sNext);
                                                    nSegmentCount = nSegmentCount + 1;
                                                }
                                            }
                                        }
                                        // Leaves nSegmentCount at the last key added, matching the
                                        // live branch, though only the live branch passes it on.
                                        nSegmentCount = nSegmentCount - 1;
                                    }
                                }

                            }
                        }
                    }
                }
                // Continues only if at least one segment was collected; any earlier parse step
                // that found nothing leads to the error branch.
                if (dicSegments.Count > 0)
                {
                    if (string.IsNullOrEmpty(sFileName))
                    {
                        // With no title found, the video URL becomes the name; its "/" and ":" are
                        // then removed as invalid file-name characters.
                        sFileName = this.m_Videourl;
                    }
                    if (!string.IsNullOrEmpty(sFileName))
                    {
                        sAfterDecoded = System.Web.HttpUtility.HtmlDecode(sFileName);
                        // m_VideoTitle keeps the decoded title with its characters intact; only
                        // sAfterDecoded is made safe for use as a file name.
                        this.m_VideoTitle = sFileName = sAfterDecoded;
                        // Characters that cannot appear in a file name are removed after HTML
                        // decoding, so that decoded entities such as "&quot;" are stripped as
                        // well.
                        string invalidChars = new String(System.IO.Path.GetInvalidFileNameChars());
                        // Escaping the invalid-character set keeps characters such as "\" and "]"
                        // from being read as regex syntax inside the character class.
                        sAfterDecoded = System.Text.RegularExpressions.Regex.Replace(sAfterDecoded, "[" + System.Text.RegularExpressions.Regex.Escape(invalidChars) + "]", "");
                    }
                    sAfterDecoded = System.IO.Path.Combine(this.m_Location, sAfterDecoded + ".mp4");
                    // GetUniqueFileName receives the full .mp4 path under m_Location.
                    sAfterDecoded = GetUniqueFileName(sAfterDecoded);

                    this.m_DownloadUrl = "";
                    // When resuming a download that already has a stored file name, that name is
                    // reused so the existing file is continued. Both operands of the
                    // non-short-circuit & are evaluated, which is harmless here.
                    if (!string.IsNullOrEmpty(this.m_DownloadFileName) & this.m_Resume == true)
                    {
                        this.m_FileName = this.m_DownloadFileName;
                    }
                    else
                    {
                        this.m_FileName = this.m_DownloadFileName = sAfterDecoded;
                    }
                    this.m_VideoTitle = sFileName;
                    this.m_DownloadState = enumDownloadState.Downloading;
                    // SaveDetail runs only after the file names, the title and the Downloading
                    // state are set.
                    SaveDetail();
                    DownloadStartedHandler(this, sFileName, this.m_ImagePath);
                    if (m_IsLiveStream)
                    {
                        // The live path sets bUseBaseUrl and bUseSequencePattern before the call.
                        // It also passes the media playlist URL (held in pageTitle) and the last
                        // sequence number along with the segments.
                        bUseBaseUrl = true;
                        bUseSequencePattern = true;
                        StartDownloadMultipartVideoLiveTwitch(pageTitle, dicSegments, nSegmentCount);
                    }
                    else
                    {
                        // Recorded videos are downloaded from the segment map alone.
                        StartDownloadMultipartVideo(dicSegments);
                    }

                }
                else
                {
                    // Reports a generic localized error; the reason no segments were found is not
                    // passed on.
                    this.m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    this.DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Errors from this method are logged under the label "StartDownloadLiveStream".
                this.oErrorLog.Write("StartDownloadLiveStream", ex.Message);
                this.m_DownloadState = enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
            }
        }
        /// <summary>
        /// Builds a live segment map from a channel page whose script assigns
        /// ustream.vars.channelData. It takes the title, the live thumbnail and the HLS master URL
        /// from that JSON, then follows the same variant selection rules as the Twitch path.
        /// Failures, including bad casts, missing keys and duplicate segment keys, end in the outer
        /// catch with ErrorOccured.
        /// </summary>
        private void StartDownloadUstreamTv()
        {
            try
            {
                this.sCurrentCookie = string.Empty;
                this.bUseCookie = true;
                this.m_IsLiveStream = true;
                string pageTitle = string.Empty;
                string sFileName = string.Empty;
                string sAfterDecoded = string.Empty;
                string pattern = string.Empty;
                Dictionary<Int32, string> dicSegments = new Dictionary<int, string>();
                Int32 nSegmentCount = 0;
                // Pages here are read with GetStringFromUrl instead of GetStringFromUrlTwitch, so
                // the Client-ID header from that helper is not sent.
                string strSource = GetStringFromUrl(this.m_Videourl, "Mozilla/5.0");

                if (!string.IsNullOrEmpty(strSource))
                {
                    // The lazy capture stops before the first "};", so the object's closing brace
                    // is cut off. It is added back before decoding. Example:
                    // channelData={"title":"x"}; captures {"title":"x" and decodes {"title":"x"}.
                    pattern = "ustream.vars.channelData=({.*?)};";
                    System.Text.RegularExpressions.Match matches = System.Text.RegularExpressions.Regex.Match(strSource, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (matches != null && !string.IsNullOrEmpty(matches.Value))
                    {
                        if (matches.Groups.Count > 1)
                        {
                            Object jsonObject;

                            // Use the JsonDecode to convert the string to an object.
                            jsonObject = cJson.JsonDecode(matches.Groups[1].Value + "}");
                            if (jsonObject != null)
                            {
                                System.Collections.Hashtable channelData = (System.Collections.Hashtable)jsonObject;
                                if (channelData.ContainsKey("title") && channelData["title"] != null)
                                {
                                    // The title gets the same re-decoding and cleanup as the
                                    // Twitch page title.
                                    sFileName = Convert.ToString(channelData["title"]);
                                    System.Byte[] bytes = System.Text.Encoding.Default.GetBytes(sFileName);
                                    sFileName = System.Text.Encoding.UTF8.GetString(bytes);
                                    sFileName = this.DecodedUrl(sFileName);
                                    sFileName = sFileName.Replace("|", string.Empty);
                                    sFileName = sFileName.Trim();
                                }
                                if (channelData.ContainsKey("thumbnail") && channelData["thumbnail"] != null)
                                {
                                    // The nested values are cast to Hashtable, so each must be a
                                    // JSON object; anything else throws InvalidCastException and
                                    // aborts the download.
                                    System.Collections.Hashtable thumbnail = (System.Collections.Hashtable)channelData["thumbnail"];
                                    if (thumbnail.ContainsKey("live") && thumbnail["live"] != null)
                                    {
                                        // Sets m_ImagePath, which DownloadStartedHandler receives
                                        // later.
                                        this.m_ImagePath = Convert.ToString(thumbnail["live"]);
                                    }
                                }
                                if (channelData.ContainsKey("stream") && channelData["stream"] != null)
                                {
                                    System.Collections.Hashtable stream = (System.Collections.Hashtable)channelData["stream"];
                                    if (stream.ContainsKey("hls") && stream["hls"] != null)
                                    {
                                        string sMasterUrl = Convert.ToString(stream["hls"]);
                                        string result = GetStringFromUrl(sMasterUrl, string.Empty);
                                        if (!string.IsNullOrEmpty(result))
                                        {
                                            // Variant parsing and quality selection match
                                            // StartDownloadTwitchTv: heights are keys, the URI is
                                            // on the next line, and the quality name decides
                                            // between the tallest, "360" and the shortest.
                                            Dictionary<string, string> m_dicQualityM3u8Url = new Dictionary<string, string>();
                                            string sMaximumResolution = "0";
                                            string sLowestResolution = "5000";

                                            var lines = result.Split(new string[] { "\n" }, StringSplitOptions.None);
                                            for (int i = 0; i < lines.Length; i++)
                                            {
                                                string curLine = lines[i];
                                                if (!string.IsNullOrEmpty(curLine))
                                                {
                                                    curLine = curLine.ToLower();
                                                    if (curLine.StartsWith("#") && curLine.Contains("resolution"))
                                                    {
                                                        pattern = "resolution=(.*?)x(.*?)(\\W|$)";
                                                        System.Text.RegularExpressions.Match mResolution = System.Text.RegularExpressions.Regex.Match(curLine, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                                        if (mResolution != null && !string.IsNullOrEmpty(mResolution.Value))
                                                        {
                                                            if (mResolution.Groups.Count > 2)
                                                            {
                                                                var sQuality = mResolution.Groups[2].Value;
                                                                i++;
                                                                var s7 = lines[i];
                                                                if (!m_dicQualityM3u8Url.ContainsKey(sQuality))
                                                                {
                                                                    m_dicQualityM3u8Url.Add(sQuality, s7);
                                                                }
                                                                else
                                                                {
                                                                    m_dicQualityM3u8Url[sQuality] = s7;
                                                                }

                                                                var nFrom = Convert.ToInt32(sQuality);
                                                                if (nFrom > Convert.ToInt32(sMaximumResolution))
                                                                {
                                                                    sMaximumResolution = sQuality;
                                                                }
                                                                if (nFrom < Convert.ToInt32(sLowestResolution))
                                                                {
                                                                    sLowestResolution = sQuality;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // sContent is taken from the master URL and then
                                            // replaced by the chosen media playlist's directory.
                                            var sContent = sMasterUrl.Substring(0, sMasterUrl.LastIndexOf("/"));
                                            string sSelectedQualityUrl = string.Empty;

                                            if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                                            {
                                                m_QualityWithoutSpace = m_Quality;
                                                m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, "[ ]", "");
                                            }
                                            var sActualQuality = m_QualityWithoutSpace.ToLower();
                                            if (m_dicQualityM3u8Url.Count == 1 || sActualQuality == this.sBestAvailable)
                                            {
                                                sSelectedQualityUrl = sMaximumResolution;
                                            }
                                            else if (sActualQuality == "8k" || sActualQuality == "4k" || sActualQuality == "highres" || sActualQuality == "hd1080" || sActualQuality == "hd720")
                                            {
                                                sSelectedQualityUrl = sMaximumResolution;
                                            }
                                            else if (sActualQuality == "large")
                                            {
                                                if (m_dicQualityM3u8Url.Count == 2)
                                                {
                                                    sSelectedQualityUrl = sMaximumResolution;
                                                }
                                                else
                                                {
                                                    sSelectedQualityUrl = "360";
                                                }
                                            }
                                            else
                                            {
                                                sSelectedQualityUrl = sLowestResolution;
                                            }

                                            var sSelectedQualityM3u8Url = m_dicQualityM3u8Url[sSelectedQualityUrl];
                                            pageTitle = sSelectedQualityM3u8Url;
                                            sContent = sSelectedQualityM3u8Url.Substring(0, sSelectedQualityM3u8Url.LastIndexOf("/"));
                                            // As in the Twitch path, a failed fetch yields "", so
                                            // no segments are added and the error branch runs.
                                            var arrContent = GetStringFromUrl(pageTitle, string.Empty).Split(new string[] { "\n" }, StringSplitOptions.None);
                                            nSegmentCount = 0;
                                            for (int i = 0; i < arrContent.Length; i++)
                                            {
                                                string curLine = arrContent[i];
                                                if (!string.IsNullOrEmpty(curLine))
                                                {
                                                    curLine = curLine.ToLower();
                                                    if (curLine.StartsWith("#extinf"))
                                                    {
                                                        i++;
                                                        string sNextLine = arrContent[i];
                                                        // Segment entries are stored exactly as written in
                                                        // the playlist, without joining them to sContent.
                                                        string sNext = sNextLine;
                                                        pattern = "chunk_([0-9]{1,})";
                                                        // Stores the chunk pattern in the shared
                                                        // sSequencePattern field instead of the "index-N"
                                                        // pattern used for Twitch.
                                                        this.sSequencePattern = "chunk_([0-9]{1,})";
                                                        System.Text.RegularExpressions.Match mSegmentCounts = System.Text.RegularExpressions.Regex.Match(sNextLine, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                                        if (mSegmentCounts != null && !string.IsNullOrEmpty(mSegmentCounts.Value))
                                                        {
                                                            if (mSegmentCounts.Groups.Count > 1)
                                                            {
                                                                // The key is the number in "chunk_N". A URI without
                                                                // one reuses the last number found (0 at first), and
                                                                // Dictionary.Add then throws if that key is already
                                                                // present.
                                                                nSegmentCount = Convert.ToInt32(mSegmentCounts.Groups[1].Value);
                                                            }
                                                        }
                                                        dicSegments.Add(nSegmentCount, sNext);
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
                if (dicSegments.Count > 0)
                {
                    // The naming, resume and state steps below repeat those in
                    // StartDownloadTwitchTv.
                    if (string.IsNullOrEmpty(sFileName))
                    {
                        sFileName = this.m_Videourl;
                    }
                    if (!string.IsNullOrEmpty(sFileName))
                    {
                        sAfterDecoded = System.Web.HttpUtility.HtmlDecode(sFileName);
                        this.m_VideoTitle = sFileName = sAfterDecoded;
                        string invalidChars = new String(System.IO.Path.GetInvalidFileNameChars());
                        sAfterDecoded = System.Text.RegularExpressions.Regex.Replace(sAfterDecoded, "[" + System.Text.RegularExpressions.Regex.Escape(invalidChars) + "]", "");
                    }
                    sAfterDecoded = System.IO.Path.Combine(this.m_Location, sAfterDecoded + ".mp4");
                    sAfterDecoded = GetUniqueFileName(sAfterDecoded);

                    this.m_DownloadUrl = "";
                    if (!string.IsNullOrEmpty(this.m_DownloadFileName) & this.m_Resume == true)
                    {
                        this.m_FileName = this.m_DownloadFileName;
                    }
                    else
                    {
                        this.m_FileName = this.m_DownloadFileName = sAfterDecoded;
                    }
                    this.m_VideoTitle = sFileName;
                    this.m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sFileName, this.m_ImagePath);
                    // m_IsLiveStream was set to true at the top of this method and is not changed
                    // here, so the live downloader is the path taken.
                    if (m_IsLiveStream)
                    {
                        // bUseBaseUrl is false here while the Twitch live path sets it to true.
                        // nSegmentCount is passed as the last chunk number parsed, with no final
                        // adjustment.
                        bUseBaseUrl = false;
                        bUseSequencePattern = true;
                        StartDownloadMultipartVideoLive(pageTitle, dicSegments, nSegmentCount);
                    }

                }
                else
                {
                    this.m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    this.DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Errors from this method are logged under its own name.
                this.oErrorLog.Write("StartDownloadUstreamTv", ex.Message);
                this.m_DownloadState = enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
            }
        }
    }
}
