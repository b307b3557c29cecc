using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Fetches the page, takes one stream from the first "big-player" block's player page,
        /// names the file from the page title and starts the download. Resolved links are added to
        /// oTable, and each row is read as URL, extension, quality.
        /// </summary>
        private void StartDownloadFmoviespe()
        {
            if (!this.ShouldContinue())
                return;
            string empty1 = string.Empty;
            this.strSource = this.GetStringFromUrl(this.m_Videourl, "Mozilla/5.0");
            try
            {
                // Stops here if the state is already ErrorOccured once the page has been fetched.
                if (this.m_DownloadState == VideoDownloader.enumDownloadState.ErrorOccured)
                    return;
                string str = string.Empty;
                if (!string.IsNullOrEmpty(this.strSource))
                {
                    string pattern1 = "<div[\\W]*?class=\"big-player\".*?>";
                    MatchCollection matchCollection1 = Regex.Matches(this.strSource, pattern1, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (matchCollection1 != null && matchCollection1.Count > 0)
                    {
                        // Only the first non-empty "big-player" match is used; the break at the
                        // end of this body leaves the loop even when that block gives no link.
                        foreach (Match match1 in matchCollection1)
                        {
                            if (match1 != null && !string.IsNullOrEmpty(match1.Value))
                            {
                                string input1 = match1.Value;
                                pattern1 = "data-video=\"(.*?)\"";
                                Match match2 = Regex.Match(input1, pattern1, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                                if (match2 != null && !string.IsNullOrEmpty(match2.Value) && match2.Groups.Count > 1)
                                {
                                    string input2 = match2.Groups[1].Value;
                                    string sUrl = this.MakeValidUrl(input2);
                                    string stringFromUrl = this.GetStringFromUrl(sUrl, "Mozilla/5.0");
                                    // The player page carries its settings inside
                                    // playerInstance.setup({...}); the captured group is the
                                    // object body, without the braces.
                                    string pattern2 = "playerInstance.setup\\(\\{(.*?)}\\);";
                                    foreach (Match match3 in Regex.Matches(stringFromUrl, pattern2, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline))
                                    {
                                        bool flag = false;
                                        if (match3 != null && !string.IsNullOrEmpty(match3.Value) && match3.Groups.Count > 1)
                                        {
                                            string input3 = match3.Groups[1].Value;
                                            if (!string.IsNullOrEmpty(input3))
                                            {
                                                // The setup body is split on every comma, so a value
                                                // that holds a comma is cut apart. The first piece
                                                // that contains "sources" is taken as the stream.
                                                foreach (string str1 in input3.Split(new string[1]
                                                {
                                                    ","
                                                }, StringSplitOptions.None))
                                                {
                                                    string input4 = str1;
                                                    if (!string.IsNullOrEmpty(input4))
                                                    {
                                                        string lower = input4.ToLower();
                                                        if (lower.Contains("sources"))
                                                        {
                                                            string input5 = Regex.Replace(str1, "sources:\\[\\{", "", RegexOptions.IgnoreCase);
                                                            // Each Trim removes only its own character from both
                                                            // ends, so the order counts. Newlines and spaces go
                                                            // first, then the quote, then any spaces that were
                                                            // inside the quotes.
                                                            string input6 = Regex.Replace(input5, "file:", "", RegexOptions.IgnoreCase).Trim('\r').Trim('\n').Trim(' ').Trim('\'').Trim(' ');
                                                            string url = this.MakeValidUrl(input6);
                                                            // Every link from this site is recorded as mp4 at
                                                            // hd1080, whatever the real resolution is.
                                                            this.AddToDownloadTable(this.oTable, url, "mp4", "hd1080");
                                                            flag = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Stops after the first setup block that gave a link, so
                                        // at most one row is added from here.
                                        if (flag)
                                            break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                if (this.oTable.Rows.Count > 0)
                {
                    // The requested quality is normalized once, with spaces removed, e.g. "hd 720"
                    // becomes "hd720". A value already set is kept.
                    if (string.IsNullOrEmpty(this.m_QualityWithoutSpace))
                    {
                        this.m_QualityWithoutSpace = this.m_Quality;
                        this.m_QualityWithoutSpace = Regex.Replace(this.m_Quality, "[ ]", "");
                    }
                    string downloadUrl1 = string.Empty;
                    string empty3 = string.Empty;
                    if (this.oTable.Rows.Count > 0)
                    {
                        // With a single row, that row wins whatever quality was asked for. The
                        // file name then uses the row's quality and extension.
                        if (this.oTable.Rows.Count == 1)
                        {
                            downloadUrl1 = Convert.ToString(this.oTable.Rows[0].ItemArray[0]);
                            this.m_QualityWithoutSpace = Convert.ToString(this.oTable.Rows[0].ItemArray[2]);
                            empty3 = "." + Convert.ToString(this.oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string lower = this.m_QualityWithoutSpace.ToLower();
                            // 8k, 4k and highres fall back to hd1080, the only quality label this
                            // method adds.
                            if (lower == "8k" || lower == "4k" || (lower == "highres" || lower == "hd1080"))
                                downloadUrl1 = this.GetDownloadUrl(this.oTable, "hd1080", ref empty3);
                            else
                                downloadUrl1 = this.GetDownloadUrl(this.oTable, this.m_QualityWithoutSpace, ref empty3);
                        }
                    }
                    // When no row matches, the user is asked through QualityNotAvailable to pick
                    // from oTable. The choice comes back by ref and is stripped of spaces again
                    // before the lookup.
                    if (string.IsNullOrEmpty(downloadUrl1) && this.QualityNotAvailable != null)
                    {
                        if (this.oTable != null && this.oTable.Rows.Count > 0)
                        {
                            this.QualityNotAvailableHandler(this, this.oTable, ref this.m_QualityWithoutSpace);
                            this.m_QualityWithoutSpace = Regex.Replace(this.m_QualityWithoutSpace, "[ ]", "");
                            downloadUrl1 = this.GetDownloadUrl(this.oTable, this.m_QualityWithoutSpace, ref empty3);
                        }
                        else
                        {
                            this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                            this.DownloadErrorHandler(this, new Exception(this.GetCultureSpecificResourceString("VideoDownload_ErrorOccured")));
                            return;
                        }
                    }
                    // Title sources are tried in order: meta name title, meta property title,
                    // <title>, then the two og:title forms. The first non-empty match wins.
                    string pattern1 = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    Match match1 = Regex.Match(this.strSource, pattern1, RegexOptions.IgnoreCase);
                    if (match1 == null || string.IsNullOrEmpty(match1.Value))
                        match1 = Regex.Match(this.strSource, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    if (match1 == null || string.IsNullOrEmpty(match1.Value))
                        match1 = Regex.Match(this.strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    if (match1 == null || string.IsNullOrEmpty(match1.Value))
                        match1 = Regex.Match(this.strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    if (match1 == null || string.IsNullOrEmpty(match1.Value))
                        match1 = Regex.Match(this.strSource, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    if (match1 != null && !string.IsNullOrEmpty(match1.Value) && match1.Groups.Count > 1)
                    {
                        str = match1.Groups[1].Value;
                        // Reinterprets the title's system code page bytes as UTF-8, so UTF-8 text
                        // that was decoded with the wrong encoding comes out right. Skipping this
                        // leaves accented titles garbled.
                        byte[] bytes = Encoding.Default.GetBytes(str);
                        str = Encoding.UTF8.GetString(bytes);
                        str = this.DecodedUrl(str);
                        str = HttpUtility.HtmlDecode(str);
                        // Pipes are removed because page titles often separate the site name with
                        // "|".
                        str = str.Replace("|", string.Empty);
                        str = str.Trim();
                    }
                    // With no usable title, the video URL stands in as the title. Invalid file
                    // name characters are removed just below.
                    if (string.IsNullOrEmpty(str))
                        str = this.m_Videourl;
                    if (!string.IsNullOrEmpty(str))
                    {
                        empty1 = HttpUtility.HtmlDecode(str);
                        // The display title keeps every character. Only the copy used for the file
                        // name is stripped of Path.GetInvalidFileNameChars.
                        this.m_VideoTitle = str = empty1;
                        string s = new string(Path.GetInvalidFileNameChars());
                        empty1 = Regex.Replace(empty1, "[" + Regex.Escape(s) + "]", "");
                    }
                    // Group 2 holds the image URL because group 1 captures the property/name
                    // alternative.
                    Match match2 = Regex.Match(this.strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    if (match2 != null && !string.IsNullOrEmpty(match2.Value) && match2.Groups.Count > 2)
                    {
                        this.m_ImagePath = match2.Groups[2].ToString();
                        this.m_ImagePath = this.MakeValidUrl(this.m_ImagePath);
                    }
                    // The name is title_quality.extension, e.g. "My Clip" at hd1080 as mp4 gives
                    // "My Clip_hd1080.mp4". GetUniqueFileName then picks the final path.
                    string path2 = Path.Combine(this.m_Location, empty1 + "_" + this.m_QualityWithoutSpace + empty3);
                    string uniqueFileName = this.GetUniqueFileName(path2);
                    this.m_DownloadUrl = downloadUrl1;
                    // A resumed download keeps its earlier file name so the partial file
                    // continues. Otherwise the new unique name is stored for a later resume.
                    if (!string.IsNullOrEmpty(this.m_DownloadFileName) && this.m_Resume)
                        this.m_FileName = this.m_DownloadFileName;
                    else
                        this.m_FileName = this.m_DownloadFileName = uniqueFileName;
                    this.m_VideoTitle = str;
                    // State is set to Downloading and saved before listeners are told and the
                    // transfer starts, so the saved detail already matches the running download.
                    this.m_DownloadState = VideoDownloader.enumDownloadState.Downloading;
                    this.SaveDetail();
                    this.DownloadStartedHandler(this, str, this.m_ImagePath);
                    this.Start();
                }
                else
                {
                    this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                    this.DownloadErrorHandler(this, new Exception(this.GetCultureSpecificResourceString("VideoDownload_ErrorOccured")));
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged, the state moves to ErrorOccured, listeners are told and
                // the detail is saved.
                this.oErrorLog.Write(nameof(StartDownloadFmoviespe), ex.Message);
                this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Looks for an embedded YouTube video, first as a "videos:'id'" value and then as the
        /// first iframe, and hands it to the YouTube path. Otherwise it falls back to rows already
        /// in oTable.
        /// </summary>
        private void StartDownloadInspiretv()
        {
            if (!this.ShouldContinue())
                return;
            string empty1 = string.Empty;
            string path2 = string.Empty;
            try
            {
                string stringFromUrl = this.GetStringFromUrl(this.m_Videourl, string.Empty);
                if (!string.IsNullOrEmpty(stringFromUrl))
                {
                    // The quoted value is taken as a YouTube video id and appended to a watch URL.
                    string pattern1 = "videos:[ ]{0,}'(.*?)'";
                    Match match1 = Regex.Match(stringFromUrl, pattern1, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (match1 != null && !string.IsNullOrEmpty(match1.Value))
                    {
                        if (match1.Groups.Count > 1)
                        {
                            string str = match1.Groups[1].Value;
                            if (!string.IsNullOrEmpty(str))
                            {
                                string videoUrl = "https://www.youtube.com/watch?v=" + str;
                                this.StartDownloadYoutube(videoUrl);
                                // Returns right after the handoff, so none of the table handling
                                // below runs for this page.
                                return;
                            }
                        }
                    }
                    else
                    {
                        // This branch runs only when no "videos:" value is present at all. A match
                        // with an empty id ends up at the oTable check below instead.
                        string pattern2 = "<iframe.*?</iframe>";
                        MatchCollection matchCollection1 = Regex.Matches(stringFromUrl, pattern2, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                        if (matchCollection1 != null && matchCollection1.Count > 0)
                        {
                            foreach (Match match2 in matchCollection1)
                            {
                                if (match2 != null && !string.IsNullOrEmpty(match2.Value))
                                {
                                    string input = match2.Value;
                                    // Only the first non-empty iframe is looked at. Its src goes
                                    // to the YouTube path unchanged, and an iframe without src
                                    // ends the search.
                                    pattern2 = "src=\"(.*?)\"";
                                    Match match3 = Regex.Match(input, pattern2, RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                                    if (match3 != null && !string.IsNullOrEmpty(match3.Value) && match3.Groups.Count > 1)
                                    {
                                        string str = match3.Groups[1].Value;
                                        this.StartDownloadYoutube(str);
                                        return;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                // This method adds no rows itself, so only rows already in oTable lead to a
                // download.
                if (this.oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(this.m_QualityWithoutSpace))
                    {
                        this.m_QualityWithoutSpace = this.m_Quality;
                        this.m_QualityWithoutSpace = Regex.Replace(this.m_Quality, "[ ]", "");
                    }
                    string downloadUrl = string.Empty;
                    string empty2 = string.Empty;
                    if (this.oTable.Rows.Count > 0)
                    {
                        // The first row is always taken here, and its quality and extension
                        // replace the requested quality.
                        downloadUrl = Convert.ToString(this.oTable.Rows[0].ItemArray[0]);
                        this.m_QualityWithoutSpace = Convert.ToString(this.oTable.Rows[0].ItemArray[2]);
                        empty2 = "." + Convert.ToString(this.oTable.Rows[0].ItemArray[1]);
                    }
                    if (string.IsNullOrEmpty(downloadUrl) && this.QualityNotAvailable != null)
                    {
                        if (this.oTable != null && this.oTable.Rows.Count > 0)
                        {
                            this.QualityNotAvailableHandler(this, this.oTable, ref this.m_QualityWithoutSpace);
                            this.m_QualityWithoutSpace = Regex.Replace(this.m_QualityWithoutSpace, "[ ]", "");
                            downloadUrl = this.GetDownloadUrl(this.oTable, this.m_QualityWithoutSpace, ref empty2);
                        }
                        else
                        {
                            this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                            this.DownloadErrorHandler(this, new Exception(this.GetCultureSpecificResourceString("VideoDownload_ErrorOccured")));
                            this.SaveDetail();
                            return;
                        }
                    }
                    // path2 and the title are still empty at this point, so the name is just "_" +
                    // quality + extension, e.g. "_hd720.mp4", before GetUniqueFileName.
                    path2 = Path.Combine(this.m_Location, path2 + "_" + this.m_QualityWithoutSpace + empty2);
                    string uniqueFileName = this.GetUniqueFileName(path2);
                    this.m_DownloadUrl = downloadUrl;
                    if (!string.IsNullOrEmpty(this.m_DownloadFileName) && this.m_Resume)
                        this.m_FileName = this.m_DownloadFileName;
                    else
                        this.m_FileName = this.m_DownloadFileName = uniqueFileName;
                    this.m_VideoTitle = empty1;
                    this.m_DownloadState = VideoDownloader.enumDownloadState.Downloading;
                    this.SaveDetail();
                    this.DownloadStartedHandler(this, empty1, this.m_ImagePath);
                    this.Start();
                }
                else
                {
                    this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                    this.DownloadErrorHandler(this, new Exception(this.GetCultureSpecificResourceString("VideoDownload_ErrorOccured")));
                }
            }
            catch (Exception ex)
            {
                this.oErrorLog.Write(nameof(StartDownloadInspiretv), ex.Message);
                // Like the method above, a failure here moves to ErrorOccured, tells listeners
                // and saves the detail.
                this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Takes the video id from the dataid query value and hands it to the YouTube path.
        /// </summary>
        private void StartDownloadgardatec()
        {
            this.strSource = string.Empty;
            try
            {
                string path2 = string.Empty;
                // The lazy group stops at the first "&" or at the end, e.g. "?dataid=abc&x=1"
                // gives "abc".
                Match match = Regex.Match(this.m_Videourl, "dataid=(.*?)(&|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                    path2 = match.Groups[1].Value;
                // No dataid means a silent return: no error event and no state change.
                if (string.IsNullOrEmpty(path2))
                    return;
                string str = "https://www.youtube.com/watch?v=" + path2;
                this.StartDownloadYoutube(str);
            }
            catch (Exception ex)
            {
                this.oErrorLog.Write(nameof(StartDownloadgardatec), ex.Message);
                this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Same dataid-to-YouTube handoff as StartDownloadgardatec.
        /// </summary>
        private void StartDownloadalvovik()
        {
            this.strSource = string.Empty;
            try
            {
                string path2 = string.Empty;
                Match match = Regex.Match(this.m_Videourl, "dataid=(.*?)(&|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Multiline);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                    path2 = match.Groups[1].Value;
                if (string.IsNullOrEmpty(path2))
                    return;
                string str = "https://www.youtube.com/watch?v=" + path2;
                this.StartDownloadYoutube(str);
            }
            catch (Exception ex)
            {
                this.oErrorLog.Write(nameof(StartDownloadalvovik), ex.Message);
                this.m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Parses a DASH MPD manifest into oDashmpdTable (video rows), oDashmpdAudioTable (audio
        /// rows) and oDashmpdSegments (segment URLs per representation id). All three are cleared
        /// first, so nothing from an earlier manifest remains.
        /// </summary>
        private void DownloadFromDashMpdManifest(string sManifestUrl)
        {
            try
            {
                this.oDashmpdTable.Rows.Clear();
                this.oDashmpdAudioTable.Rows.Clear();
                this.oDashmpdSegments.Clear();
                string str1 = this.GetStringFromUrl(sManifestUrl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, the parser does not fetch DTDs or external entities that the
                // manifest refers to.
                xmlDocument.XmlResolver = null;
                // An empty response leaves all three collections empty, with no error raised.
                if (string.IsNullOrEmpty(str1))
                    return;
                xmlDocument.LoadXml(str1);
                // Element names are compared in lower case, so "Period" and "period" both match. A
                // namespace prefix would still prevent a match, since Name includes it.
                foreach (XmlNode childNode1 in xmlDocument.ChildNodes)
                {
                    string name1 = childNode1.Name;
                    if (!string.IsNullOrEmpty(name1))
                        name1 = name1.ToLower();
                    if (name1 == "mpd")
                    {
                        foreach (XmlNode childNode2 in childNode1.ChildNodes)
                        {
                            string name2 = childNode2.Name;
                            if (!string.IsNullOrEmpty(name2))
                                name2 = name2.ToLower();
                            if (name2 == "period")
                            {
                                foreach (XmlNode childNode3 in childNode2.ChildNodes)
                                {
                                    string name3 = childNode3.Name;
                                    if (!string.IsNullOrEmpty(name3))
                                        name3 = name3.ToLower();
                                    if (name3 == "adaptationset")
                                    {
                                        // Here mimeType is read from the AdaptationSet. Sets
                                        // without one are skipped entirely, along with all their
                                        // representations.
                                        XmlAttribute attribute1 = childNode3.Attributes["mimeType"];
                                        string lower = string.Empty;
                                        if (attribute1 != null)
                                        {
                                            lower = attribute1.Value;
                                            lower = lower.ToLower();
                                        }
                                        if (!string.IsNullOrEmpty(lower))
                                        {
                                            foreach (XmlNode childNode4 in childNode3.ChildNodes)
                                            {
                                                string name4 = childNode4.Name;
                                                if (!string.IsNullOrEmpty(name4))
                                                    name4 = name4.ToLower();
                                                if (name4 == "representation")
                                                {
                                                    XmlAttribute attribute3 = childNode4.Attributes["id"];
                                                    // The representation id keys oDashmpdSegments and is
                                                    // stored in each video row, which links a row to its
                                                    // segments.
                                                    string key = string.Empty;
                                                    if (attribute3 != null)
                                                        key = attribute3.Value;
                                                    // Any mimeType without "video" goes to the audio
                                                    // branch.
                                                    if (lower.Contains("video"))
                                                    {
                                                        string matchedValue = VideoDownloader.GetMatchedValue(lower, "video/(.*?)$");
                                                        XmlAttribute attribute4 = childNode4.Attributes["height"];
                                                        string str3 = string.Empty;
                                                        if (attribute4 != null)
                                                            str3 = attribute4.Value;
                                                        // A missing height leaves an empty string, which
                                                        // Convert.ToInt32 rejects with an exception. That
                                                        // ends the parse in the catch below and keeps only
                                                        // the rows already added.
                                                        int int32_1 = Convert.ToInt32(str3);
                                                        string str5;
                                                        // Height maps to a quality label by lower bound:
                                                        // 1081 and up highres, 721–1080 hd1080, 481–720
                                                        // hd720, 361–480 large, 241–360 medium, 1–240 small.
                                                        // 0 gives an empty label.
                                                        if (int32_1 > 1080)
                                                            str5 = "highres";
                                                        else if (int32_1 > 720)
                                                            str5 = "hd1080";
                                                        else if (int32_1 > 480)
                                                            str5 = "hd720";
                                                        else if (int32_1 > 360)
                                                            str5 = "large";
                                                        else if (int32_1 > 240)
                                                            str5 = "medium";
                                                        else if (int32_1 > 0)
                                                            str5 = "small";
                                                        else
                                                            str5 = string.Empty;
                                                        string Url = string.Empty;
                                                        // Holds the sequence number of the last segment
                                                        // read. It is stored in the row as the last counter
                                                        // and carries over between segments that lack an
                                                        // "sq/" number.
                                                        int int32_2 = 0;
                                                        foreach (XmlNode childNode5 in childNode4.ChildNodes)
                                                        {
                                                            string name5 = childNode5.Name;
                                                            if (!string.IsNullOrEmpty(name5))
                                                                name5 = name5.ToLower();
                                                            if (name5 == "baseurl")
                                                            {
                                                                // Only the first child of BaseURL is read, which is
                                                                // its text node.
                                                                if (childNode5.ChildNodes.Count > 0)
                                                                    Url = childNode5.ChildNodes[0].Value;
                                                            }
                                                            else if (name5 == "segmentlist")
                                                            {
                                                                Dictionary<int, string> dictionary = new Dictionary<int, string>();
                                                                foreach (XmlNode childNode6 in childNode5.ChildNodes)
                                                                {
                                                                    string name6 = childNode6.Name;
                                                                    if (!string.IsNullOrEmpty(name6))
                                                                        name6 = name6.ToLower();
                                                                    if (name6 == "segmenturl" || name6 == "initialization")
                                                                    {
                                                                        string input = string.Empty;
                                                                        string name7 = "media";
                                                                        // Initialization keeps its URL in sourceURL, while
                                                                        // SegmentURL uses media.
                                                                        if (name6 == "initialization")
                                                                            name7 = "sourceURL";
                                                                        XmlAttribute attribute5 = childNode6.Attributes[name7];
                                                                        if (attribute5 != null)
                                                                            input = attribute5.Value;
                                                                        if (!string.IsNullOrEmpty(input))
                                                                        {
                                                                            // The segment number comes from an "sq/N/" path
                                                                            // part, e.g. ".../sq/12/..." gives 12. Without that
                                                                            // part, the previous number is reused.
                                                                            string pattern = "sq/(.*?)/";
                                                                            Match match = Regex.Match(input, pattern, RegexOptions.IgnoreCase);
                                                                            if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                                                                                int32_2 = Convert.ToInt32(match.Groups[1].Value);
                                                                            // A repeated number is moved up by one, once only.
                                                                            // If that number is also taken, Add throws and the
                                                                            // parse ends in the catch.
                                                                            if (dictionary.ContainsKey(int32_2))
                                                                                ++int32_2;
                                                                            dictionary.Add(int32_2, input);
                                                                        }
                                                                    }
                                                                }
                                                                // Representations without segments get no entry in
                                                                // oDashmpdSegments. Their row still records the
                                                                // BaseURL.
                                                                if (dictionary.Count > 0)
                                                                    this.oDashmpdSegments.Add(key, dictionary);
                                                            }
                                                        }
                                                        // The row holds URL, container from the mimeType,
                                                        // quality label, the resolution value for that
                                                        // label, the representation id and the last segment
                                                        // number.
                                                        this.oDashmpdTable.Rows.Add(Url, matchedValue, str5, this.oResolutionValue[str5], key, int32_2);
                                                    }
                                                    else
                                                    {
                                                        string matchedValue = VideoDownloader.GetMatchedValue(lower, "audio/(.*?)$");
                                                        XmlAttribute attribute4 = childNode4.Attributes["audioSamplingRate"];
                                                        string str3 = string.Empty;
                                                        string str4 = string.Empty;
                                                        if (attribute4 != null)
                                                            str3 = attribute4.Value;
                                                        foreach (XmlNode childNode5 in childNode4.ChildNodes)
                                                        {
                                                            string name5 = childNode5.Name;
                                                            if (!string.IsNullOrEmpty(name5))
                                                                name5 = name5.ToLower();
                                                            if (name5 == "baseurl")
                                                            {
                                                                if (childNode5.ChildNodes.Count > 0)
                                                                {
                                                                    // Only the first BaseURL counts. The loop also stops
                                                                    // at an empty BaseURL, leaving the URL empty.
                                                                    str4 = childNode5.ChildNodes[0].Value;
                                                                    break;
                                                                }
                                                                break;
                                                            }
                                                        }
                                                        // A missing audioSamplingRate makes Convert.ToInt32
                                                        // throw on the empty string, which ends the parse.
                                                        this.oDashmpdAudioTable.Rows.Add(str4, matchedValue, Convert.ToInt32(str3));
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
                this.oErrorLog.Write("DownloadFromDashMpdManifest:", ex.Message);
            }
        }

        /// <summary>
        /// Variant of DownloadFromDashMpdManifest that reads mimeType from each Representation and
        /// collects segments from SegmentTemplate. The output goes to the same three collections.
        /// </summary>
        private void DownloadFromDashMpdManifestfb(string sManifestUrl)
        {
            try
            {
                this.oDashmpdTable.Rows.Clear();
                this.oDashmpdAudioTable.Rows.Clear();
                this.oDashmpdSegments.Clear();
                string str1 = this.GetStringFromUrl(sManifestUrl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0");
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                if (string.IsNullOrEmpty(str1))
                    return;
                xmlDocument.LoadXml(str1);
                foreach (XmlNode childNode1 in xmlDocument.ChildNodes)
                {
                    string name1 = childNode1.Name;
                    if (!string.IsNullOrEmpty(name1))
                        name1 = name1.ToLower();
                    if (name1 == "mpd")
                    {
                        foreach (XmlNode childNode2 in childNode1.ChildNodes)
                        {
                            string name2 = childNode2.Name;
                            if (!string.IsNullOrEmpty(name2))
                                name2 = name2.ToLower();
                            if (name2 == "period")
                            {
                                foreach (XmlNode childNode3 in childNode2.ChildNodes)
                                {
                                    string name3 = childNode3.Name;
                                    if (!string.IsNullOrEmpty(name3))
                                        name3 = name3.ToLower();
                                    if (name3 == "adaptationset")
                                    {
                                        foreach (XmlNode childNode4 in childNode3.ChildNodes)
                                        {
                                            string name4 = childNode4.Name;
                                            if (!string.IsNullOrEmpty(name4))
                                                name4 = name4.ToLower();
                                            if (name4 == "representation")
                                            {
                                                XmlAttribute attribute2 = childNode4.Attributes["id"];
                                                // mimeType is read per representation here, so one
                                                // AdaptationSet can hold both video and audio. A
                                                // representation without mimeType goes to the audio
                                                // branch.
                                                XmlAttribute attribute3 = childNode4.Attributes["mimeType"];
                                                string lower = string.Empty;
                                                if (attribute3 != null)
                                                {
                                                    lower = attribute3.Value;
                                                    lower = lower.ToLower();
                                                }
                                                string key = string.Empty;
                                                if (attribute2 != null)
                                                    key = attribute2.Value;
                                                if (lower.Contains("video"))
                                                {
                                                    string matchedValue = VideoDownloader.GetMatchedValue(lower, "video/(.*?)$");
                                                    XmlAttribute attribute4 = childNode4.Attributes["height"];
                                                    string str3 = string.Empty;
                                                    if (attribute4 != null)
                                                        str3 = attribute4.Value;
                                                    int int32_1 = Convert.ToInt32(str3);
                                                    string str5;
                                                    if (int32_1 > 1080)
                                                        str5 = "highres";
                                                    else if (int32_1 > 720)
                                                        str5 = "hd1080";
                                                    else if (int32_1 > 480)
                                                        str5 = "hd720";
                                                    else if (int32_1 > 360)
                                                        str5 = "large";
                                                    else if (int32_1 > 240)
                                                        str5 = "medium";
                                                    else if (int32_1 > 0)
                                                        str5 = "small";
                                                    else
                                                        str5 = string.Empty;
                                                    string Url = string.Empty;
                                                    int int32_2 = 0;
                                                    foreach (XmlNode childNode5 in childNode4.ChildNodes)
                                                    {
                                                        string name5 = childNode5.Name;
                                                        if (!string.IsNullOrEmpty(name5))
                                                            name5 = name5.ToLower();
                                                        // BaseURL gives the URL, as in the other manifest
                                                        // parser, and SegmentTemplate children the segments.
                                                        if (name5 == "baseurl")
                                                        {
                                                            if (childNode5.ChildNodes.Count > 0)
                                                                Url = childNode5.ChildNodes[0].Value;
                                                        }
                                                        else if (name5 == "segmenttemplate")
                                                        {
                                                            Dictionary<int, string> dictionary = new Dictionary<int, string>();
                                                            foreach (XmlNode childNode6 in childNode5.ChildNodes)
                                                            {
                                                                string name6 = childNode6.Name;
                                                                if (!string.IsNullOrEmpty(name6))
                                                                    name6 = name6.ToLower();
                                                                if (name6 == "segmenturl" || name6 == "initialization")
                                                                {
                                                                    string input = string.Empty;
                                                                    string name7 = "media";
                                                                    if (name6 == "initialization")
                                                                        name7 = "sourceURL";
                                                                    XmlAttribute attribute5 = childNode6.Attributes[name7];
                                                                    if (attribute5 != null)
                                                                        input = attribute5.Value;
                                                                    if (!string.IsNullOrEmpty(input))
                                                                    {
                                                                        string pattern = "sq/(.*?)/";
                                                                        Match match = Regex.Match(input, pattern, RegexOptions.IgnoreCase);
                                                                        if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                                                                            int32_2 = Convert.ToInt32(match.Groups[1].Value);
                                                                        if (dictionary.ContainsKey(int32_2))
                                                                            ++int32_2;
                                                                        dictionary.Add(int32_2, input);
                                                                    }
                                                                }
                                                            }
                                                            // Segments are keyed by representation id. A
                                                            // repeated id makes Add throw and ends the parse.
                                                            if (dictionary.Count > 0)
                                                                this.oDashmpdSegments.Add(key, dictionary);
                                                        }
                                                    }
                                                    // Same row layout as the other manifest parser.
                                                    this.oDashmpdTable.Rows.Add(Url, matchedValue, str5, this.oResolutionValue[str5], key, int32_2);
                                                }
                                                else
                                                {
                                                    string matchedValue = VideoDownloader.GetMatchedValue(lower, "audio/(.*?)$");
                                                    XmlAttribute attribute4 = childNode4.Attributes["audioSamplingRate"];
                                                    string str3 = string.Empty;
                                                    string str4 = string.Empty;
                                                    if (attribute4 != null)
                                                        str3 = attribute4.Value;
                                                    foreach (XmlNode childNode5 in childNode4.ChildNodes)
                                                    {
                                                        string name5 = childNode5.Name;
                                                        if (!string.IsNullOrEmpty(name5))
                                                            name5 = name5.ToLower();
                                                        if (name5 == "baseurl")
                                                        {
                                                            if (childNode5.ChildNodes.Count > 0)
                                                            {
                                                                str4 = childNode5.ChildNodes[0].Value;
                                                                break;
                                                            }
                                                            break;
                                                        }
                                                    }
                                                    this.oDashmpdAudioTable.Rows.Add(str4, matchedValue, Convert.ToInt32(str3));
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
                this.oErrorLog.Write("DownloadFromDashMpdManifestfb:", ex.Message);
            }
        }

        /// <summary>
        /// Starts the worker thread for a segmented download unless a pause or cancel is pending. A
        /// pending one is recorded in the state instead.
        /// </summary>
        private void StartDownloadDashMpd(
          string sPlaylistUrl,
          Dictionary<int, string> oUrlList,
          int nLastCounter)
        {
            try
            {
                // Pause or cancel turns into a stop, so one check below covers all three.
                if (this.m_Cancel | this.m_Pause)
                    this.m_Stop = true;
                if (this.m_Stop)
                {
                    // Pause takes priority over cancel when choosing the saved state, so a paused
                    // job can be told apart from a stopped one.
                    if (this.m_Pause)
                        this.m_DownloadState = VideoDownloader.enumDownloadState.Paused;
                    else
                        this.m_DownloadState = VideoDownloader.enumDownloadState.Stopped;
                    // Listeners are told and the detail is saved before the return below, so no
                    // worker starts after a stop.
                    this.CancelledHandler(this, new EventArgs());
                    this.SaveDetail();
                }
                if (this.m_Pause || this.m_Cancel || this.m_Stop)
                    return;
                // A background thread does not keep the process alive on exit. The arguments go in
                // a list in this order: playlist URL, segment map, last counter.
                new Thread(new ParameterizedThreadStart(this.DoWorkDashMpd))
                {
                    IsBackground = true
                }.Start(new List<object>()
                {
                    sPlaylistUrl,
                    oUrlList,
                    nLastCounter
                });
            }
            catch (Exception ex)
            {
                this.oErrorLog.Write(nameof(StartDownloadDashMpd), ex.Message);
            }
        }
    }
}
