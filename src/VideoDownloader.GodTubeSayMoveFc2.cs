/*
 * Turns a watch-page URL from three video sites into a direct download and starts it, working as
 * part of the larger VideoDownloader class. Each entry method checks ShouldContinue, fetches the
 * page and then does one of two things. It either hands off to another site's start method and
 * returns, or it fills the shared oTable with candidate rows (URL, extension, quality), pulls a
 * title and thumbnail, and picks one row by quality. It then builds a unique target path and sets
 * m_DownloadUrl, m_FileName, m_VideoTitle and m_DownloadState. Finally it calls SaveDetail, raises
 * DownloadStartedHandler and calls Start, in that order; any failure ends in DownloadErrorHandler
 * with the state set to ErrorOccured.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Data;
using System.Timers;
using System.Management;
using System.Web;
using Microsoft.Win32.TaskScheduler;
using System.ServiceProcess;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Handles a GodTube page. When the page embeds a YouTube id the whole job is delegated to
        /// StartDownloadYoutube. Otherwise each setup({file:'...'}) link becomes a row, and the
        /// first row in oTable is downloaded.
        /// </summary>
        private void StartDownloadGodTube()
        {
            // The gate comes before any network call, so when ShouldContinue returns false nothing
            // is fetched, logged or saved.
            if (!ShouldContinue())
                return;

            // sTitle and sFolderName are declared outside the try so that they keep the empty
            // string when no title is found. In that case the file name starts with "_", for
            // example "_large.mp4".
            string sTitle = string.Empty;
            string sFolderName = string.Empty;
            try
            {
                // One cookie container is passed by ref to both requests, so cookies set by the
                // home-page request are sent with the video-page request. The home-page HTML
                // itself is discarded.
                CookieContainer oCookieContainer = new CookieContainer();
                this.GetStringFromUrl("https://www.godtube.com", "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0", false, ref oCookieContainer);

                string sHTML = this.GetStringFromUrl(this.m_Videourl, "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0", false, ref oCookieContainer);
                if (!string.IsNullOrEmpty(sHTML))
                {
                    #region "GodTube"

                    // if not a direct link, youtube id was returned                                
                    string sPattern = "videoid:[ ]{0,}'(.*?)'";
                    // Matches text such as "videoid: 'abc123'", where group 1 is "abc123".
                    // Singleline lets .*? cross line breaks, and the lazy quantifier stops at the
                    // first closing quote.
                    Match oMatchYouTubeLink = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    // Once a videoid entry matches, the file-link search in the else branch is
                    // skipped, even when the captured id turns out to be empty. In that case no
                    // row is added and the method ends in the error branch.
                    if (oMatchYouTubeLink != null && !string.IsNullOrEmpty(oMatchYouTubeLink.Value))
                    {
                        if (oMatchYouTubeLink.Groups.Count > 1)
                        {
                            string sYoutubeLink = oMatchYouTubeLink.Groups[1].Value;
                            if (!string.IsNullOrEmpty(sYoutubeLink))
                            {
                                string sUrl = "https://www.youtube.com/watch?v=" + sYoutubeLink;
                                this.StartDownloadYoutube(sUrl);
                                return;                                
                            }
                        }
                    }
                    else
                    {
                        // if not a direct link, file link was returned
                        sPattern = "setup\\({file:[ ]{0,}'(.*?)'";
                        // Every occurrence is visited, so a page with several players can add
                        // several rows. Each row is tagged as mp4 with quality "large".
                        foreach (Match oMatchFileLink in Regex.Matches(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline))
                        {
                            if (oMatchFileLink != null && !string.IsNullOrEmpty(oMatchFileLink.Value) && oMatchFileLink.Groups.Count > 1)
                            {
                                string sLink = oMatchFileLink.Groups[1].Value;
                                // The DataTable filter expression doubles single quotes to escape
                                // them. For example, a link containing a'b becomes
                                // DownloadUrl='a''b'. The check keeps the same link from being
                                // added twice.
                                if (oTable.Select("DownloadUrl='" + sLink.Replace("'", "''") + "'").Length == 0)
                                {
                                    this.AddToDownloadTable(oTable, sLink, "mp4", "large");
                                }                                
                            }
                        }
                    }

                    // Get Video Title                    
                    string m_sPattern = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";
                    // The title patterns are tried in a fixed order: meta name=title, meta
                    // property=title, the <title> element, meta name=og:title, then meta
                    // property=og:title. The first non-empty match wins. The <title> pattern is
                    // used without Singleline, so a title that spans lines will not match it.
                    Match oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                    
                    if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                    {
                        m_sPattern = @"<meta property=""title"" content=""(.*?)""[ ]{0,}>";
                        oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                    }

                    if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                    {
                        m_sPattern = @"<title>(.*?)</title>";
                        oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                    }

                    if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                    {
                        m_sPattern = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                        oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                    }

                    if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                    {
                        m_sPattern = @"<meta property=""og:title"" content=""(.*?)""[ ]{0,}>";
                        oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                    }

                    if (oMatchOutput != null && !string.IsNullOrEmpty(oMatchOutput.Value) && oMatchOutput.Groups.Count > 1)
                    {
                        sTitle = oMatchOutput.Groups[1].Value;

                        // Reinterprets text that was decoded with the system code page as UTF-8.
                        // For example, with a Windows-1252 default, the two characters "Ã©" turn
                        // back into the bytes C3 A9, which UTF-8 reads as "é".
                        byte[] bytes = Encoding.Default.GetBytes(sTitle);
                        sTitle = Encoding.UTF8.GetString(bytes);

                        sTitle = this.DecodedUrl(sTitle);
                        // HtmlDecode turns entities such as "&amp;" into "&". Pipes are then
                        // dropped and the ends trimmed, so "Song | Site" becomes "Song  Site" with
                        // the inner double space kept.
                        sTitle = HttpUtility.HtmlDecode(sTitle);
                        sTitle = sTitle.Replace("|", string.Empty);
                        sTitle = sTitle.Trim();
                    }

                    if (!string.IsNullOrEmpty(sTitle))
                    {
                        // m_VideoTitle keeps the readable title. sFolderName is the same text with
                        // every character from Path.GetInvalidFileNameChars removed, so "A/B:C?"
                        // becomes "ABC".
                        sFolderName = HttpUtility.HtmlDecode(sTitle);
                        this.m_VideoTitle = sTitle = sFolderName;

                        string sRegexSearch = new string(Path.GetInvalidFileNameChars());
                        sFolderName = Regex.Replace(sFolderName, "[" + Regex.Escape(sRegexSearch) + "]", "");                        
                    }

                    // Get Video Thumb
                    Match oMatchThumbImage = null;
                    // Group 1 captures whether the tag uses "property" or "name", so the image URL
                    // is in group 2, which is why the check needs more than two groups.
                    sPattern = @"<meta\ (property|name)=""og:image""\ content=""(.*?)""";
                    oMatchThumbImage = oMatchThumbImage = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase);
                    if (oMatchThumbImage != null && !string.IsNullOrEmpty(oMatchThumbImage.Value) && oMatchThumbImage.Groups.Count > 2)
                    {
                        this.m_ImagePath = oMatchThumbImage.Groups[2].ToString();
                    }
                    #endregion
                }

                // Rows can also come from earlier work on the shared oTable. An empty table here
                // means no download source was found, and the else branch reports a generic
                // localized error.
                if (oTable.Rows.Count > 0)
                {
                    // When no quality was chosen yet, spaces are stripped from m_Quality, so "hd
                    // 720" becomes "hd720". This value is then overwritten by the first row's
                    // quality just below.
                    if (string.IsNullOrEmpty(this.m_QualityWithoutSpace))
                    {
                        this.m_QualityWithoutSpace = this.m_Quality;
                        this.m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(this.m_Quality, "[ ]", "");
                    }
                    
                    string sDownloadUrl = string.Empty;
                    string sExtension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // ItemArray positions 0, 1 and 2 hold the URL, the extension and the
                        // quality. Row 0 is always taken, whatever quality the user asked for.
                        sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                        this.m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                        sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                    }                    

                    // The fallback runs only when the URL came out empty and a QualityNotAvailable
                    // subscriber exists. QualityNotAvailableHandler can change the quality through
                    // ref, its spaces are stripped, and GetDownloadUrl looks the URL up again by
                    // that quality.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref this.m_QualityWithoutSpace);
                            this.m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(this.m_QualityWithoutSpace, "[ ]", "");
                            sDownloadUrl = this.GetDownloadUrl(oTable, this.m_QualityWithoutSpace, ref sExtension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            this.SaveDetail();
                            return;
                        }
                    }

                    // The path is Location + title + "_" + quality + extension. For example,
                    // "C:\Videos" with "My Clip", "large" and ".mp4" gives "C:\Videos\My
                    // Clip_large.mp4", which GetUniqueFileName then adjusts.
                    sFolderName = Path.Combine(this.m_Location, sFolderName + "_" + this.m_QualityWithoutSpace + sExtension);
                    sFolderName = this.GetUniqueFileName(sFolderName);

                    m_DownloadUrl = sDownloadUrl;
                    // A resumed job with a stored file name keeps writing to that earlier file.
                    // Otherwise the freshly built unique path becomes both m_FileName and
                    // m_DownloadFileName. Both sides of & are always evaluated.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFolderName;                        
                    }
                    this.m_VideoTitle = sTitle;
                    m_DownloadState = enumDownloadState.Downloading;

                    // The details are saved with the Downloading state before the start event and
                    // Start run, so the stored record already shows the chosen URL and path.
                    this.SaveDetail();

                    DownloadStartedHandler(this, sTitle, this.m_ImagePath);
                    this.Start();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);                    
                }
            }
            catch (Exception exc)
            {
                // Only the exception message is logged, tagged with the method name. The error
                // state is then saved so that the failure persists.
                oErrorLog.Write("StartDownloadGodTube", exc.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Handles a SayMove page. When the page text points to YouTube, Dailymotion, Veoh or FC2
        /// by its data-videoid, the matching host handles it. Otherwise a URL from a read-only
        /// input box is used. When more than one row exists, one is picked by quality.
        /// </summary>
        private void StartDownloadSayMove()
        {
            if (!ShouldContinue())
                return;

            string sTitle = string.Empty;
            string sFolderName = string.Empty;
            try
            {
                string sCookie = string.Empty;
                // No user agent is sent with this request. The returned cookie is stored in
                // sCookie but is not used later in this method.
                string sHTML = this.GetStringFromUrlAndReturnCookie(this.m_Videourl, string.Empty, string.Empty, ref sCookie);
                if (!string.IsNullOrEmpty(sHTML))
                {
                    #region "SayMove"

                    //--------------------------------------------------------------------------------------------------                                                                              
                    string sVideoSource = string.Empty;
                    string sOriginLinkId = string.Empty;
                    string sParamName = string.Empty;
                    string sFlashVars = string.Empty;
                    // Four snippets of the page are collected and lowercased: the text after
                    // "video source:" up to the line end, the whole origin_link paragraph, the
                    // FlashVars param tag line and the rest of any "flashvars=" line. The host
                    // checks below search all four. With Multiline, $ stops each capture at the
                    // end of its line.
                    string sPattern = @"video\ source:(.*?$)";
                    Match oMatch = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        sVideoSource = oMatch.Groups[1].Value;
                        if (!string.IsNullOrEmpty(sVideoSource))
                        {
                            sVideoSource = sVideoSource.ToLower();
                        }
                    }

                    sPattern = @"<p\ id=""origin_link"">.*?(</p>)";
                    oMatch = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value))
                    {
                        sOriginLinkId = oMatch.Value;
                        if (!string.IsNullOrEmpty(sOriginLinkId))
                        {
                            sOriginLinkId = sOriginLinkId.ToLower();
                        }
                    }

                    sPattern = @"<param\ name=""FlashVars"".*?$";
                    oMatch = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value))
                    {
                        sParamName = oMatch.Value;
                        if (!string.IsNullOrEmpty(sParamName))
                        {
                            sParamName = sParamName.ToLower();
                        }
                    }

                    sPattern = @"flashvars=.*?$";
                    oMatch = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value))
                    {
                        sFlashVars = oMatch.Value;
                        if (!string.IsNullOrEmpty(sFlashVars))
                        {
                            sFlashVars = sFlashVars.ToLower();
                        }
                    }                    
                    //--------------------------------------------------------------------------------------------------

                    sPattern = @"data-videoid='(.*?)'";
                    // The id comes from data-videoid='...'. Only a non-empty id leads to the host
                    // checks.
                    oMatch = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        string sVideoId = oMatch.Groups[1].Value;
                        if (!string.IsNullOrEmpty(sVideoId))
                        {
                            string sUrl = string.Empty;
                            // The hosts are tested in the order YouTube, Dailymotion, Veoh, FC2,
                            // and the first whose name appears in any snippet wins. The first
                            // three build that site's URL from the id, hand off and return without
                            // touching oTable.
                            if (sVideoSource.Contains("youtube") || sOriginLinkId.Contains("youtube") || sParamName.Contains("youtube") || sFlashVars.Contains("youtube"))
                            {
                                sUrl = "https://www.youtube.com/watch?v=" + sVideoId;
                                this.StartDownloadYoutube(sUrl);
                                return;
                            }
                            else if (sVideoSource.Contains("dailymotion") || sOriginLinkId.Contains("dailymotion") || sParamName.Contains("dailymotion") || sFlashVars.Contains("dailymotion"))
                            {
                                sUrl = "http://www.dailymotion.com/video/" + sVideoId;
                                this.StartDownloadDailyMotion(sUrl);
                                return;
                            }
                            else if (sVideoSource.Contains("veoh") || sOriginLinkId.Contains("veoh") || sParamName.Contains("veoh") || sFlashVars.Contains("veoh"))
                            {
                                sUrl = "http://www.veoh.com/watch/" + sVideoId;
                                this.StartDownloadVeoh(sUrl);
                                return;
                            }
                            else if (sVideoSource.Contains("video.fc2") || sOriginLinkId.Contains("video.fc2") || sParamName.Contains("video.fc2") || sFlashVars.Contains("video.fc2"))
                            {
                                // The "mimi" value is the MD5 of the id followed by a fixed
                                // suffix. In the format string, {1} is the key and {0} is the id,
                                // so the id goes in as upid.
                                string sMimiKeyValue = Program.CalculateMd5(sVideoId + "_gGddgPfeaf_gzyr");
                                string m_sUrl = string.Format("http://video.fc2.com/ginfo.php?mimi={1}&upid={0}", sVideoId, sMimiKeyValue);
                                string m_sHTML = this.GetStringFromUrl(m_sUrl, string.Empty, true);
                                if (!string.IsNullOrEmpty(m_sHTML))
                                {
                                    string sFullPath = string.Empty;
                                    string sMid = string.Empty;
                                    foreach (string sPair in m_sHTML.Split(new string[] { "&" }, StringSplitOptions.None))
                                    {
                                        string[] arrPair = sPair.Split(new string[] { "=" }, StringSplitOptions.None);
                                        if (arrPair.Length > 1)
                                        {
                                            if (!string.IsNullOrEmpty(arrPair[0]))
                                            {
                                                if (arrPair[0] == "filepath")
                                                {
                                                    sFullPath = arrPair[1];
                                                }
                                                else if (arrPair[0] == "mid")
                                                {
                                                    sMid = arrPair[1];
                                                }
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(sFullPath) && !string.IsNullOrEmpty(sMid))
                                    {
                                        string sDownloadUrl = string.Format("{0}?mid={1}", sFullPath, sMid);
                                        oTable.Rows.Add(sDownloadUrl, "mp4", "large", 480);
                                    }
                                }
                            }
                        }
                    }

                    // This check runs whatever the host checks found, so an FC2 row and an
                    // input-box row can both be present. That leads to the quality selection
                    // further down.
                    sPattern = @"<input\ readonly=""readonly""\ value=""(.*?)""";
                    oMatch = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value))
                    {
                        string sUrl = string.Empty;
                        if(oMatch.Groups.Count > 1)
                        {
                            sUrl = oMatch.Groups[1].Value;
                        }
                        if (!string.IsNullOrEmpty(sUrl))
                        {
                            oTable.Rows.Add(sUrl, "mp4", "large", 480);                                
                        }
                    }

                    // The title steps match the GodTube method, except that there is no HtmlDecode
                    // before the pipe removal. Entities are decoded once, at the folder-name step
                    // below.
                    if (string.IsNullOrEmpty(sTitle))
                    {
                        // Get Video Title                    
                        string m_sPattern = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";
                        Match oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<meta property=""title"" content=""(.*?)""[ ]{0,}>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<title>(.*?)</title>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<meta property=""og:title"" content=""(.*?)""[ ]{0,}>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput != null && !string.IsNullOrEmpty(oMatchOutput.Value) && oMatchOutput.Groups.Count > 1)
                        {
                            sTitle = oMatchOutput.Groups[1].Value;

                            byte[] bytes = Encoding.Default.GetBytes(sTitle);
                            sTitle = Encoding.UTF8.GetString(bytes);

                            sTitle = this.DecodedUrl(sTitle);                            
                            sTitle = sTitle.Replace("|", string.Empty);
                            sTitle = sTitle.Trim();
                        }
                    }

                    // Get Video Thumb
                    Match oMatchThumbImage = null;
                    sPattern = @"<meta\ (property|name)=""og:image""\ content=""(.*?)""";
                    oMatchThumbImage = oMatchThumbImage = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase);
                    if (oMatchThumbImage != null && !string.IsNullOrEmpty(oMatchThumbImage.Value) && oMatchThumbImage.Groups.Count > 2)
                    {
                        this.m_ImagePath = oMatchThumbImage.Groups[2].ToString();
                    }

                    if (!string.IsNullOrEmpty(sTitle))
                    {
                        sFolderName = HttpUtility.HtmlDecode(sTitle);
                        this.m_VideoTitle = sTitle = sFolderName;

                        string sRegexSearch = new string(Path.GetInvalidFileNameChars());
                        sFolderName = Regex.Replace(sFolderName, "[" + Regex.Escape(sRegexSearch) + "]", "");                        
                    }
                    #endregion
                }

                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(this.m_QualityWithoutSpace))
                    {
                        this.m_QualityWithoutSpace = this.m_Quality;
                        this.m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(this.m_Quality, "[ ]", "");
                    }
                    
                    string sDownloadUrl = string.Empty;
                    string sExtension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {

                        // With one row, that row is used as it is, and its quality replaces the
                        // user's so that it appears in the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            this.m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string sQualityWithoutSpace = this.m_QualityWithoutSpace.ToLower();
                            // The comparison is made on the lowercased quality with spaces
                            // removed. Any of these high settings asks GetDownloadUrl for "large",
                            // the only quality this method adds; any other value, such as
                            // "medium", is looked up as given.
                            if (sQualityWithoutSpace ==  "8k" || sQualityWithoutSpace == "4k" || sQualityWithoutSpace == "highres" || sQualityWithoutSpace == "hd1080" || sQualityWithoutSpace == "hd720" || sQualityWithoutSpace == "large")
                            {
                                sDownloadUrl = this.GetDownloadUrl(oTable, "large", ref sExtension);
                            }
                            else
                            {
                                sDownloadUrl = this.GetDownloadUrl(oTable, this.m_QualityWithoutSpace, ref sExtension);
                            }
                        }                        
                    }                    

                    // When the lookup found nothing and a QualityNotAvailable subscriber exists,
                    // the user picks again through QualityNotAvailableHandler. The choice is
                    // stripped of spaces and looked up once more.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref this.m_QualityWithoutSpace);
                            this.m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(this.m_QualityWithoutSpace, "[ ]", "");
                            sDownloadUrl = this.GetDownloadUrl(oTable, this.m_QualityWithoutSpace, ref sExtension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);
                            return;
                        }
                    }

                    // Builds the target path in the same way as the GodTube method, for example
                    // "C:\Videos\My Clip_large.mp4", made unique by GetUniqueFileName.
                    sFolderName = Path.Combine(this.m_Location, sFolderName + "_" + this.m_QualityWithoutSpace + sExtension);
                    sFolderName = this.GetUniqueFileName(sFolderName);

                    m_DownloadUrl = sDownloadUrl;
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFolderName;
                    }
                    this.m_VideoTitle = sTitle;
                    m_DownloadState = enumDownloadState.Downloading;

                    this.SaveDetail();

                    DownloadStartedHandler(this, sTitle, this.m_ImagePath);
                    this.Start();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception exc)
            {
                // Logs the exception message under this method's name, marks the job as failed,
                // reports the exception and saves the failed state.
                oErrorLog.Write("StartDownloadSayMove", exc.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                this.SaveDetail();
            }
        }

        /// <summary>
        /// Handles an FC2 page directly. The video id is taken from the page URL itself, an info
        /// request returns the file path and mid, and these form the single row that is usually
        /// downloaded. Title and thumbnail still come from the fetched page HTML.
        /// </summary>
        private void StartDownloadVideofc2()
        {
            if (!ShouldContinue())
                return;

            string sTitle = string.Empty;
            string sFolderName = string.Empty;
            try
            {
                string sCookie = string.Empty;
                // The page is still fetched because the title and thumbnail come from it. The
                // download row does not depend on this HTML.
                string sHTML = this.GetStringFromUrlAndReturnCookie(this.m_Videourl, string.Empty, string.Empty, ref sCookie);
                if (!string.IsNullOrEmpty(sHTML))
                {
                    #region "Video.fc2"

                    string sVideoId = string.Empty;
                    string sPattern = @"content/(.*?)(/|\?|$)";
                    Match oMatch = Regex.Match(this.m_Videourl, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                    {
                        sVideoId = oMatch.Groups[1].Value;                        
                    }

                    if(!string.IsNullOrEmpty(sVideoId))
                    {
                        // The id is trimmed before hashing, so stray spaces do not change the MD5
                        // key or the upid sent.
                        sVideoId = sVideoId.Trim();
                        // Same key scheme as the SayMove FC2 branch: the MD5 of the id plus a
                        // fixed suffix is sent as mimi, with the id as upid.
                        string sMimiKeyValue = Program.CalculateMd5(sVideoId + "_gGddgPfeaf_gzyr");
                        string m_sUrl = string.Format("http://video.fc2.com/ginfo.php?mimi={1}&upid={0}", sVideoId, sMimiKeyValue);
                        string m_sHTML = this.GetStringFromUrl(m_sUrl, string.Empty, true);
                        if (!string.IsNullOrEmpty(m_sHTML))
                        {
                            string sFullPath = string.Empty;
                            string sMid = string.Empty;
                            foreach (string sPair in m_sHTML.Split(new string[] { "&" }, StringSplitOptions.None))
                            {
                                string[] arrPair = sPair.Split(new string[] { "=" }, StringSplitOptions.None);
                                if (arrPair.Length > 1)
                                {
                                    if (!string.IsNullOrEmpty(arrPair[0]))
                                    {
                                        if (arrPair[0] == "filepath")
                                        {
                                            sFullPath = arrPair[1];
                                        }
                                        else if (arrPair[0] == "mid" || arrPair[0] == "amp;mid")
                                        {
                                            sMid = arrPair[1];
                                        }
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(sFullPath) && !string.IsNullOrEmpty(sMid))
                            {
                                string sDownloadUrl = string.Format("{0}?mid={1}", sFullPath, sMid);
                                // The row is always tagged mp4 and "large". Quality requests other
                                // than the high group mapped below therefore rely on the
                                // QualityNotAvailable fallback.
                                oTable.Rows.Add(sDownloadUrl, "mp4", "large", 480);                                
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(sTitle))
                    {
                        // Get Video Title                    
                        string m_sPattern = @"<meta name=""title"" content=""(.*?)""[ ]{0,}>";
                        Match oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<meta property=""title"" content=""(.*?)""[ ]{0,}>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<title>(.*?)</title>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<meta name=""og:title"" content=""(.*?)""[ ]{0,}>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput == null || string.IsNullOrEmpty(oMatchOutput.Value))
                        {
                            m_sPattern = @"<meta property=""og:title"" content=""(.*?)""[ ]{0,}>";
                            oMatchOutput = Regex.Match(sHTML, m_sPattern, RegexOptions.IgnoreCase);
                        }

                        if (oMatchOutput != null && !string.IsNullOrEmpty(oMatchOutput.Value) && oMatchOutput.Groups.Count > 1)
                        {
                            sTitle = oMatchOutput.Groups[1].Value;

                            byte[] bytes = Encoding.Default.GetBytes(sTitle);
                            sTitle = Encoding.UTF8.GetString(bytes);

                            sTitle = this.DecodedUrl(sTitle);                            
                            sTitle = sTitle.Replace("|", string.Empty);
                            sTitle = sTitle.Trim();
                        }
                    }

                    // Get Video Thumb
                    Match oMatchThumbImage = null;
                    sPattern = @"<meta\ (property|name)=""og:image""\ content=""(.*?)""";
                    oMatchThumbImage = oMatchThumbImage = Regex.Match(sHTML, sPattern, RegexOptions.IgnoreCase);
                    if (oMatchThumbImage != null && !string.IsNullOrEmpty(oMatchThumbImage.Value) && oMatchThumbImage.Groups.Count > 2)
                    {
                        this.m_ImagePath = oMatchThumbImage.Groups[2].ToString();
                    }
                    #endregion

                    // Title decoding and stripping of invalid file-name characters happen only
                    // after the region, and only when a title was found.
                    if (!string.IsNullOrEmpty(sTitle))
                    {
                        sFolderName = HttpUtility.HtmlDecode(sTitle);
                        this.m_VideoTitle = sTitle = sFolderName;

                        string sRegexSearch = new string(Path.GetInvalidFileNameChars());
                        sFolderName = Regex.Replace(sFolderName, "[" + Regex.Escape(sRegexSearch) + "]", "");                        
                    }
                }

                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(this.m_QualityWithoutSpace))
                    {
                        this.m_QualityWithoutSpace = this.m_Quality;
                        this.m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(this.m_Quality, "[ ]", "");
                    }

                    string sDownloadUrl = string.Empty;
                    string sExtension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {

                        // With a single row, that row is used directly and its quality label
                        // ("large") goes into the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            this.m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExtension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string sQuality = this.m_QualityWithoutSpace.ToLower();
                            // Every high setting, from 8k down to large, asks GetDownloadUrl for
                            // "large". Any other value is passed through unchanged.
                            if (sQuality == "8k" || sQuality == "4k" || sQuality == "highres" || sQuality == "hd1080" || sQuality == "hd720" || sQuality == "large")
                            {
                                sDownloadUrl = this.GetDownloadUrl(oTable, "large", ref sExtension);
                            }
                            else
                            {
                                sDownloadUrl = this.GetDownloadUrl(oTable, this.m_QualityWithoutSpace, ref sExtension);
                            }
                        }                                                
                    }

                    // When a subscriber exists, the user is asked for another quality and
                    // GetDownloadUrl is tried once more.
                    if (string.IsNullOrEmpty(sDownloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref this.m_QualityWithoutSpace);
                            this.m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(this.m_QualityWithoutSpace, "[ ]", "");
                            sDownloadUrl = this.GetDownloadUrl(oTable, this.m_QualityWithoutSpace, ref sExtension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, ex);                            
                            return;
                        }
                    }

                    sFolderName = Path.Combine(this.m_Location, sFolderName + "_" + this.m_QualityWithoutSpace + sExtension);
                    sFolderName = this.GetUniqueFileName(sFolderName);

                    m_DownloadUrl = sDownloadUrl;
                    // Resuming keeps the earlier file name so the transfer continues into the same
                    // file. Otherwise the new unique path is stored in both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFolderName;
                    }
                    this.m_VideoTitle = sTitle;
                    m_DownloadState = enumDownloadState.Downloading;

                    this.SaveDetail();

                    DownloadStartedHandler(this, sTitle, this.m_ImagePath);
                    this.Start();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception exc)
            {
                // Catch-all that logs the message under this method's name, sets ErrorOccured,
                // raises the error event and persists the state.
                oErrorLog.Write("StartDownloadVideofc2", exc.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                this.SaveDetail();
            }
        }
    }
}
