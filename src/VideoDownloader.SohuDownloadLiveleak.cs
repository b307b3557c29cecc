using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        private void DownloadFromSohu(string sSource, string sVideoId)
        {
            try
            {
                string sTitle = string.Empty;
                string sFileName = string.Empty;
                Dictionary<int, string> urlsOrder = new Dictionary<int, string>();

                string vrsUrl = string.Format("https://my.tv.sohu.com/play/videonew.do?vid={0}", sVideoId);
                string strResult = GetStringFromUrlCallMultiple(vrsUrl, @"Mozilla/5.0 (Windows NT 6.1; rv:47.0) Gecko/20100101 Firefox/47.0", 2);

                int iCountSu = 0;
                // When the first endpoint's reply does not contain "status":1, the second endpoint
                // is asked instead. Its reply replaces the first one, so only the second reply is
                // parsed below.
                if (!strResult.Contains("\"status\":1"))
                {
                    vrsUrl = string.Format("https://hot.vrs.sohu.com/vrs_flash.action?vid={0}", sVideoId);
                    strResult = GetStringFromUrlCallMultiple(vrsUrl, @"Mozilla/5.0 (Windows NT 6.1; rv:47.0) Gecko/20100101 Firefox/47.0", 2);
                }
                if (!string.IsNullOrEmpty(strResult))
                {
                    object deserializedJSONObject = cJson.JsonDecode(strResult);
                    if (deserializedJSONObject != null)
                    {
                        Hashtable jsonInfo = (Hashtable)deserializedJSONObject;
                        string allot = string.Empty;
                        string clipFile = string.Empty;
                        if (jsonInfo.ContainsKey("allot") && jsonInfo["allot"] != null)
                        {
                            allot = Convert.ToString(jsonInfo["allot"]);
                            // The cover image from the JSON is only a first choice. An og:image
                            // tag on the page replaces it further down.
                            if (jsonInfo.ContainsKey("coverImg") && jsonInfo["coverImg"] != null)
                            {
                                m_ImagePath = Convert.ToString(jsonInfo["coverImg"]);
                            }
                            if (jsonInfo.ContainsKey("data") && jsonInfo["data"] != null)
                            {
                                Hashtable data = (Hashtable)jsonInfo["data"];
                                if (data.ContainsKey("su") && data["su"] != null)
                                {
                                    // Each element of "su" is one part of the video. The number of
                                    // elements is the number of addresses that must be collected.
                                    var jsonsu = (ArrayList)data["su"];
                                    iCountSu = jsonsu.Count;
                                    for (int i = 0; i < jsonsu.Count; i++)
                                    {
                                        var surl = jsonsu[i];
                                        if (surl != null)
                                        {
                                            string v = Convert.ToString(surl);
                                            // The part's "file" is its entry in "clipsURL", which
                                            // lists the parts in the same order as "su".
                                            if (data.ContainsKey("clipsURL") && data["clipsURL"] != null)
                                            {
                                                clipFile = Uri.EscapeDataString(Convert.ToString(((ArrayList)data["clipsURL"])[i]));
                                            }
                                            string urljson = string.Format("https://{0}?prot=9&prod=flash&file={1}&new={2}&rb=1", allot, clipFile, v);
                                            // An entry that is already an absolute http(s) address
                                            // is used as is. Any other entry is resolved by asking
                                            // the allot host, whose JSON reply carries the real
                                            // part address in "url".
                                            if (!string.IsNullOrEmpty(v) && v.ToLower().StartsWith("http"))
                                            {
                                                // The key is the part's position in "su", so parts
                                                // keep their playback order even when some are
                                                // resolved by a separate request.
                                                urlsOrder.Add(i, v);
                                            }
                                            else
                                            {
                                                string result = GetStringFromUrlCallMultiple(urljson, @"Mozilla/5.0 (Windows NT 6.1; rv:47.0) Gecko/20100101 Firefox/47.0", 2);
                                                if (string.IsNullOrEmpty(result))
                                                {
                                                    // An empty reply for one part stops resolving the
                                                    // remaining parts. The count check below then
                                                    // rejects the whole video.
                                                    break;
                                                }
                                                object deserializedJSONObject2 = cJson.JsonDecode(result);
                                                if (deserializedJSONObject2 != null)
                                                {
                                                    Hashtable jsonInfo2 = (Hashtable)deserializedJSONObject2;
                                                    if (jsonInfo2.ContainsKey("url") && jsonInfo2["url"] != null)
                                                    {
                                                        string vurl = Convert.ToString(jsonInfo2["url"]);
                                                        urlsOrder.Add(i, vurl);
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
                // Every entry in "su" must resolve to an address before anything starts. A failed
                // part lookup (the break above) or a null entry leaves urlsOrder shorter than
                // iCountSu, and the download is reported as an error instead of saving an
                // incomplete video.
                if (urlsOrder.Count > 0 && iCountSu == urlsOrder.Count)
                {
                    if (string.IsNullOrEmpty(sTitle))
                    {
                        // Title sources are tried in a fixed order: meta name="title", meta
                        // property="title", the <title> element, then og:title as a name and as a
                        // property. The first non-empty match wins.
                        string meta_pattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                        Match match = Regex.Match(sSource, meta_pattern, RegexOptions.IgnoreCase);
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<meta property=""title"" content=""(.*?)""[ ]{0,}>", RegexOptions.IgnoreCase);
                        }
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<title>(.*?)</title>", RegexOptions.IgnoreCase);
                        }
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>", RegexOptions.IgnoreCase);
                        }
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<meta property=""og:title"" content=""(.*?)""[ ]{0,}>", RegexOptions.IgnoreCase);
                        }

                        if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                        {
                            sTitle = match.Groups[1].Value;
                            // The title text is turned back into bytes with the system's default
                            // code page and read again as UTF-8. A page decoded with the wrong
                            // encoding then shows its intended characters.
                            byte[] bytestring = Encoding.Default.GetBytes(sTitle);
                            sTitle = Encoding.UTF8.GetString(bytestring);
                            sTitle = DecodedUrl(sTitle);
                            // Pipe characters are removed, along with the surrounding whitespace
                            // left after decoding.
                            sTitle = sTitle.Replace("|", string.Empty);
                            sTitle = sTitle.Trim();
                        }
                    }
                    Match og_image = og_image = Regex.Match(sSource, @"<meta\ (property|name)=""og:image""\ content=""(.*?)""", RegexOptions.IgnoreCase);
                    if (og_image != null && !string.IsNullOrEmpty(og_image.Value) && og_image.Groups.Count > 2)
                    {
                        m_ImagePath = og_image.Groups[2].ToString();
                    }
                    if (!string.IsNullOrEmpty(sTitle))
                    {
                        sFileName = System.Web.HttpUtility.HtmlDecode(sTitle);
                        m_VideoTitle = sTitle = sFileName;
                        string invalid = new string(Path.GetInvalidFileNameChars());
                        // Characters Windows rejects in file names are stripped, so a title such
                        // as "A/B: C" becomes "AB C". An empty or missing title leaves the name as
                        // just ".mp4" in the target folder.
                        sFileName = Regex.Replace(sFileName, "[" + Regex.Escape(invalid) + "]", "");
                    }

                    sFileName = Path.Combine(m_Location, sFileName + ".mp4");
                    // An existing file with the same name is not overwritten. GetUniqueFileName
                    // supplies a free name.
                    sFileName = GetUniqueFileName(sFileName);
                    m_DownloadUrl = "";
                    // When resuming with a known file name, that earlier file is reused so the new
                    // data continues it. Otherwise the newly built unique name is stored for later
                    // resumes.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFileName;
                    }
                    m_VideoTitle = sTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    // Only a single-part video gets a direct download address. For multi-part
                    // videos m_DownloadUrl stays empty and the ordered part list is passed on
                    // instead.
                    if (urlsOrder.Count == 1)
                    {
                        m_DownloadUrl = urlsOrder[0];
                    }
                    // The details are saved and listeners are told the title and image before any
                    // data is transferred, so a resume can find this entry even if the transfer
                    // fails at once.
                    SaveDetail();
                    DownloadStartedHandler(this, sTitle, m_ImagePath);

                    if (urlsOrder.Count > 1)
                    {
                        StartDownloadMultipartVideo(urlsOrder);
                    }
                    else
                    {
                        Start();
                    }
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception err = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, err);
                }
            }
            catch (System.Exception ex)
            {
                oErrorLog.Write("DownloadFromSohu", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
            
        }        

        /// <summary>
        /// Looks for an embedded YouTube player first and hands such pages over to the YouTube
        /// path. Otherwise it collects one playable file address from the page, picks a quality,
        /// and starts the download or reports an error.
        /// </summary>
        private void StartDownloadLiveleak()
        {
            if (!ShouldContinue())
            {
                return;
            }
            string sTitle = string.Empty;
            string sFileName = string.Empty;
            try
            {
                string sSource = GetStringFromUrl(m_Videourl, string.Empty);
                if (!string.IsNullOrEmpty(sSource))
                {
                    string videoUrl = string.Empty;
                    string videoFormat = string.Empty;
                    string mobileUrl = string.Empty;
                    string mobileFormat = string.Empty;
                    RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline;
                    string pattern = "\"([\\S]+youtube\\.com.*?)\"";
                    Match youtubeMatch = Regex.Match(sSource, pattern, options);
                    if (youtubeMatch != null && !string.IsNullOrEmpty(youtubeMatch.Value) && youtubeMatch.Groups.Count > 1)
                    {
                        string youtubeUrl = youtubeMatch.Groups[1].Value;
                        if (!string.IsNullOrEmpty(youtubeUrl))
                        {
                            // The video id is the text after "embed/" up to a query string or the
                            // end of the address. A YouTube link without an embed id, such as a
                            // share link, is not a player, and the page's own sources are read.
                            Match embedMatch = Regex.Match(youtubeUrl, "embed/(.*?)(\\?|$)", RegexOptions.IgnoreCase);
                            if (embedMatch != null && !string.IsNullOrEmpty(embedMatch.Value) && embedMatch.Groups.Count > 1)
                            {
                                string youtubeId = embedMatch.Groups[1].Value;
                                StartDownloadYoutube("https://www.youtube.com/watch?v=" + youtubeId);
                                return;
                            }
                        }
                    }
                    pattern = "sources:[ ]{0,}(\\[.*?\\])";
                    Match sourcesMatch = Regex.Match(sSource, pattern, options);
                    if (sourcesMatch != null && !string.IsNullOrEmpty(sourcesMatch.Value) && sourcesMatch.Groups.Count > 1)
                    {
                        string sources = sourcesMatch.Groups[1].Value;
                        if (!string.IsNullOrEmpty(sources))
                        {
                            pattern = "\\{(.*?)\\}";
                            foreach (Match item in Regex.Matches(sources, pattern, options))
                            {
                                if (item != null && !string.IsNullOrEmpty(item.Value) && item.Groups.Count > 1)
                                {
                                    string itemText = item.Groups[1].Value;
                                    string label = string.Empty;
                                    pattern = "label:[ ]{0,}\"(.*?)\"";
                                    Match fieldMatch = Regex.Match(itemText, pattern, options);
                                    if (fieldMatch != null && !string.IsNullOrEmpty(fieldMatch.Value) && fieldMatch.Groups.Count > 1)
                                    {
                                        label = fieldMatch.Groups[1].Value;
                                        if (!string.IsNullOrEmpty(label))
                                        {
                                            label = label.ToLower();
                                        }
                                    }
                                    // Sources labelled "stream" are skipped, and so are rtmp
                                    // addresses further down. Only plain file downloads are kept.
                                    if (string.IsNullOrEmpty(label) || label != "stream")
                                    {
                                        pattern = "file:[ ]{0,}\"(.*?)\"";
                                        fieldMatch = Regex.Match(itemText, pattern, options);
                                        if (fieldMatch != null && !string.IsNullOrEmpty(fieldMatch.Value) && fieldMatch.Groups.Count > 1)
                                        {
                                            string file = fieldMatch.Groups[1].Value;
                                            if (!string.IsNullOrEmpty(file))
                                            {
                                                string fileLower = file.ToLower();
                                                if (!fileLower.StartsWith("rtmp"))
                                                {
                                                    string format = "mp4";
                                                    // The container is guessed from the address:
                                                    // anything containing ".flv" is saved as flv,
                                                    // everything else as mp4.
                                                    if (fileLower.Contains(".flv"))
                                                    {
                                                        format = "flv";
                                                    }
                                                    // A later source overwrites an earlier one of the
                                                    // same kind, so the last mobile and the last
                                                    // non-mobile source win. The non-mobile one is
                                                    // preferred below.
                                                    if (label.Contains("mobile"))
                                                    {
                                                        mobileUrl = file;
                                                        mobileFormat = format;
                                                    }
                                                    else
                                                    {
                                                        videoUrl = file;
                                                        videoFormat = format;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The fallbacks run in order: the mobile source, then the first file: "..."
                    // anywhere on the page, then the first <source> inside a <video> element. Each
                    // runs only while no address is known.
                    if (string.IsNullOrEmpty(videoUrl))
                    {
                        videoUrl = mobileUrl;
                        videoFormat = mobileFormat;
                    }
                    if (string.IsNullOrEmpty(videoUrl))
                    {
                        pattern = "file:[ ]{0,}\"(.*?)\"";
                        Match fileMatch = Regex.Match(sSource, pattern, options);
                        if (fileMatch != null && !string.IsNullOrEmpty(fileMatch.Value) && fileMatch.Groups.Count > 1)
                        {
                            videoUrl = fileMatch.Groups[1].Value;
                            if (!string.IsNullOrEmpty(videoUrl))
                            {
                                string format = "mp4";
                                if (videoUrl.ToLower().Contains(".flv"))
                                {
                                    format = "flv";
                                }
                                videoFormat = format;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(videoUrl))
                    {
                        pattern = "<video.*?<source.*?src=['|\"](.*?)['|\"]";
                        Match sourceMatch = Regex.Match(sSource, pattern, options);
                        if (sourceMatch != null && !string.IsNullOrEmpty(sourceMatch.Value) && sourceMatch.Groups.Count > 1)
                        {
                            videoUrl = sourceMatch.Groups[1].Value;
                            if (!string.IsNullOrEmpty(videoUrl))
                            {
                                string format = "mp4";
                                if (videoUrl.ToLower().Contains(".flv"))
                                {
                                    format = "flv";
                                }
                                videoFormat = format;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(videoUrl))
                    {
                        // Row layout expected by the quality lookup: address, format, quality
                        // name, height. The page gives no quality, so the single row is always
                        // labelled "large" at 480.
                        object[] row = new object[4];
                        row[0] = videoUrl;
                        row[1] = videoFormat;
                        row[2] = "large";
                        row[3] = 480;
                        oTable.Rows.Add(row);
                    }

                    if (string.IsNullOrEmpty(sTitle))
                    {
                        string meta_pattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                        Match match = Regex.Match(sSource, meta_pattern, RegexOptions.IgnoreCase);
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<meta property=""title"" content=""(.*?)""[ ]{0,}>", RegexOptions.IgnoreCase);
                        }
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<title>(.*?)</title>", RegexOptions.IgnoreCase);
                        }
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>", RegexOptions.IgnoreCase);
                        }
                        if (match == null || string.IsNullOrEmpty(match.Value))
                        {
                            match = Regex.Match(sSource, @"<meta property=""og:title"" content=""(.*?)""[ ]{0,}>", RegexOptions.IgnoreCase);
                        }

                        if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                        {
                            sTitle = match.Groups[1].Value;
                            byte[] bytestring = Encoding.Default.GetBytes(sTitle);
                            sTitle = Encoding.UTF8.GetString(bytestring);
                            sTitle = DecodedUrl(sTitle);
                            sTitle = sTitle.Replace("|", string.Empty);
                            sTitle = sTitle.Trim();
                        }
                    }
                    System.Text.RegularExpressions.Match og_image = og_image = Regex.Match(sSource, @"<meta\ (property|name)=""og:image""\ content=""(.*?)""", RegexOptions.IgnoreCase);
                    if (og_image != null && !string.IsNullOrEmpty(og_image.Value) && og_image.Groups.Count > 2)
                    {
                        m_ImagePath = og_image.Groups[2].ToString();
                    }
                    if (!string.IsNullOrEmpty(sTitle))
                    {
                        sFileName = System.Web.HttpUtility.HtmlDecode(sTitle);
                        m_VideoTitle = sTitle = sFileName;
                        string invalid = new string(Path.GetInvalidFileNameChars());
                        sFileName = Regex.Replace(sFileName, "[" + Regex.Escape(invalid) + "]", "");
                    }
                    if (oTable.Rows.Count > 0)
                    {
                        if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                        {
                            m_QualityWithoutSpace = m_Quality;
                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, "[ ]", "");
                        }
                        string downloadurl = string.Empty;
                        string ext_name = string.Empty;
                        if (oTable.Rows.Count > 0)
                        {
                            // With one row its own quality name is used, so the file name ends in
                            // "_large" whatever quality was asked for.
                            if (oTable.Rows.Count == 1)
                            {
                                downloadurl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                                m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                                ext_name = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                            }
                            else
                            {
                                string videoQuality = m_QualityWithoutSpace.ToLower();
                                // All requests for high resolutions are mapped to "large", the
                                // highest label rows get here.
                                if (videoQuality == "8k" || videoQuality == "4k" || videoQuality == "highres" ||  videoQuality == "hd1080" || videoQuality == "hd720" || videoQuality == "large")
                                {
                                    downloadurl = GetDownloadUrl(oTable, "large", ref ext_name);
                                }
                                else
                                {
                                    downloadurl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref ext_name);
                                }
                            }
                        }
                        // The user is asked to pick another quality only when someone listens to
                        // QualityNotAvailable. Without a listener an empty address goes on to
                        // Start unchanged.
                        if (string.IsNullOrEmpty(downloadurl) && QualityNotAvailable != null)
                        {
                            if (oTable != null && oTable.Rows.Count > 0)
                            {
                                QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                                // The chosen quality may contain spaces. They are removed to match
                                // the row labels and the file name format.
                                m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                                downloadurl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref ext_name);
                            }
                            else
                            {
                                m_DownloadState = enumDownloadState.ErrorOccured;
                                Exception err = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                                DownloadErrorHandler(this, err);
                                return;
                            }
                        }
                        // File name pattern: title, underscore, quality, extension, e.g. "My
                        // clip_large.mp4".
                        sFileName = Path.Combine(m_Location, sFileName + "_" + m_QualityWithoutSpace + ext_name);
                        sFileName = GetUniqueFileName(sFileName);
                        m_DownloadUrl = downloadurl;
                        if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                        {
                            m_FileName = m_DownloadFileName;
                        }
                        else
                        {
                            m_FileName = m_DownloadFileName = sFileName;
                        }
                        m_VideoTitle = sTitle;
                        m_DownloadState = enumDownloadState.Downloading;
                        SaveDetail();
                        DownloadStartedHandler(this, sTitle, m_ImagePath);
                        Start();
                    }
                }
                // This also runs after a successful start. It raises an error only when the page
                // could not be fetched or no file address was found at all.
                if (string.IsNullOrEmpty(sSource) || oTable.Rows.Count == 0)
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception err = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, err);
                }
            }
            catch (System.Exception ex)
            {
                oErrorLog.Write("StartDownloadLiveleak", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

    }
}
