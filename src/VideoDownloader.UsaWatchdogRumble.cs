/*
 * Turns a video page URL into a direct media URL and starts the download using shared
 * VideoDownloader state. Each of the two methods follows the same path. It fetches the page at
 * m_Videourl and pulls an embed id from it. It then fetches JSON for that id from the embedJS
 * endpoint and adds one oTable row per distinct mp4 or webm URL, labelled by the height the JSON
 * reports. The title and thumbnail come from that JSON first, with page meta tags as the fallback.
 * A row is then chosen by m_QualityWithoutSpace, or through the QualityNotAvailable handler, and a
 * unique file name is built under m_Location. Finally the state is saved, DownloadStartedHandler
 * is raised and Start is called; errors end in the ErrorOccured state and DownloadErrorHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32.TaskScheduler;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Handles pages that give the id either in a JSON "video" field or in an iframe whose src
        /// points at rumble.com/embed/. Finding the id comes first, then the metadata request fills
        /// oTable, then a row is picked and the download starts. Nothing is done when
        /// ShouldContinue returns false.
        /// </summary>
        private void StartDownloadusawatchdog()
        {
            // Checked before any network work, so a stopped download makes no request and this
            // method changes no field.
            if (!ShouldContinue())
                return;
            string videoTitle = string.Empty;
            string fileName = string.Empty;
            // Stays empty when neither the JSON field nor an iframe yields an id. The metadata
            // request is then skipped, oTable gets no rows from this call, and only page meta tags
            // can supply the title and image.
            string videoid = string.Empty;
            try
            {
                // The page is fetched with a fixed desktop browser user agent. An empty or null
                // result skips all parsing and goes straight to the oTable row check.
                string urlContent = GetStringFromUrl(m_Videourl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0", true);
                if (!string.IsNullOrEmpty(urlContent))
                {
                    // The lazy group takes everything up to the next double quote, so
                    // "video":"v2xyz" gives v2xyz. Singleline lets the dot cross line breaks, so a
                    // value split over lines is still captured whole.
                    string pattern = "\"video\":\"(.*?)\"";
                    Match mach = Regex.Match(urlContent, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
                    // Regex.Match returns a Match object even when nothing matches, so the Value
                    // test is what decides. A failed match has an empty Value and sends control to
                    // the iframe search instead.
                    if (mach != null && !string.IsNullOrEmpty(mach.Value))
                    {
                        if (mach.Groups.Count > 1)
                        {
                            videoid = mach.Groups[1].Value;
                        }
                    }
                    else
                    {
                        // Singleline makes the lazy pattern run across line breaks, so each iframe
                        // element from its opening tag to the nearest closing tag becomes one
                        // match.
                        pattern = "<iframe.*?</iframe>";
                        MatchCollection matches = Regex.Matches(urlContent, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
                        if (matches != null && matches.Count > 0)
                        {
                            // Only the first iframe match with text is examined. The breaks below
                            // leave the loop after it whether or not its src attribute points to
                            // an embed, so a second iframe is never tried.
                            foreach (Match match in matches)
                            {
                                if (match != null && !string.IsNullOrEmpty(match.Value))
                                {
                                    string iframeVideo = match.Value;
                                    // Takes the first double-quoted src value inside the iframe
                                    // text. A single-quoted or unquoted src does not match, and
                                    // the loop still ends.
                                    pattern = "src=\"(.*?)\"";
                                    Match mach2 = Regex.Match(iframeVideo, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
                                    if (mach2 != null && !string.IsNullOrEmpty(mach2.Value) && mach2.Groups.Count > 1)
                                    {
                                        string ifrsrc = mach2.Groups[1].Value;
                                        // The lower-cased containment test also accepts mixed-case
                                        // hosts such as "Rumble.com/Embed/". Any other address
                                        // leaves videoid empty.
                                        if (!string.IsNullOrEmpty(ifrsrc) && ifrsrc.ToLower().Contains("rumble.com/embed/"))
                                        {
                                            pattern = "embed/(.*?)[$|/|?]";
                                            Match mach1 = Regex.Match(ifrsrc, pattern, RegexOptions.IgnoreCase);
                                            if (mach1 != null && !string.IsNullOrEmpty(mach1.Value) && mach1.Groups.Count > 1)
                                            {
                                                videoid = mach1.Groups[1].Value;
                                            }
                                            break;
                                        }
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(videoid))
                    {
                        // The id is appended to the query string as captured, without escaping.
                        // The response is expected to be a JSON object whose title, i, ua and u
                        // members are read below.
                        string metaurl = "https://rumble.com/embedJS/u3/?request=video&ver=2&v=" + videoid;
                        string metaurlContent = GetStringFromUrl(metaurl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0", true);
                        if (!string.IsNullOrEmpty(metaurlContent))
                        {
                            // The decoded value is cast to Hashtable. Any other top-level JSON
                            // shape makes the cast throw, and the catch block then logs the
                            // exception and reports the error.
                            object decoded = cJson.JsonDecode(metaurlContent);
                            if (decoded != null)
                            {
                                Hashtable rootHashtable = (Hashtable)decoded;
                                if (rootHashtable.ContainsKey("title") && rootHashtable["title"] != null)
                                {
                                    videoTitle = Convert.ToString(rootHashtable["title"]);
                                    // Re-reading the title's bytes in the system default encoding
                                    // as UTF-8 restores characters whose UTF-8 bytes had been
                                    // decoded with that encoding. Plain ASCII titles pass through
                                    // unchanged.
                                    byte[] bytes = Encoding.Default.GetBytes(videoTitle);
                                    videoTitle = Encoding.UTF8.GetString(bytes);
                                    // After the byte round trip, the title is URL-decoded by
                                    // DecodedUrl and then HTML-decoded, so "&amp;" becomes "&".
                                    // Pipe characters are removed before the trim, so spaces left
                                    // at either end by a removed pipe are trimmed too; for example
                                    // "Clip | " becomes "Clip".
                                    videoTitle = DecodedUrl(videoTitle);
                                    videoTitle = HttpUtility.HtmlDecode(videoTitle);
                                    videoTitle = videoTitle.Replace("|", string.Empty);
                                    videoTitle = videoTitle.Trim();
                                }
                                // The "i" value becomes m_ImagePath, which is later handed to
                                // DownloadStartedHandler. When it is missing, the og:image meta
                                // tag is tried further down.
                                if (rootHashtable.ContainsKey("i") && rootHashtable["i"] != null)
                                {
                                    m_ImagePath = Convert.ToString(rootHashtable["i"]);
                                }
                                // Collects each URL added from the ua group so the same URL
                                // produces only one row. Entries from the u group are checked
                                // against this list but never added to it.
                                List<string> list = new List<string>();
                                if (rootHashtable.ContainsKey("ua") && rootHashtable["ua"] != null)
                                {
                                    // The ua value maps a container name to a Hashtable of
                                    // formats, each holding a url and a meta table with h. Only
                                    // the mp4 and webm containers are read; other keys are
                                    // ignored.
                                    Hashtable formatGroups = (Hashtable)rootHashtable["ua"];
                                    if (formatGroups.ContainsKey("mp4") && formatGroups["mp4"] != null)
                                    {
                                        Hashtable formats = (Hashtable)formatGroups["mp4"];
                                        // The keys are copied to an array and walked in that
                                        // array's order. Hashtable order is not defined, so rows
                                        // enter oTable in no fixed order, and choosing among them
                                        // is left to GetDownloadUrl.
                                        object[] keys = new object[formats.Keys.Count];
                                        formats.Keys.CopyTo(keys, 0);
                                        foreach (object key in keys)
                                        {
                                            // Each format value is cast to Hashtable. A format
                                            // that is not a JSON object throws, which ends the
                                            // whole method in the catch block.
                                            Hashtable format = (Hashtable)formats[key];
                                            if (format.ContainsKey("url") && format["url"] != null)
                                            {
                                                string formatUrl = Convert.ToString(format["url"]);
                                                // A format with a URL but no meta or no h is skipped
                                                // without recording its URL. A later entry with the
                                                // same URL and a height can therefore still be
                                                // added.
                                                if (!list.Contains(formatUrl))
                                                {
                                                    if (format.ContainsKey("meta") && format["meta"] != null)
                                                    {
                                                        Hashtable meta = (Hashtable)format["meta"];
                                                        if (meta.ContainsKey("h") && meta["h"] != null)
                                                        {
                                                            // Convert.ToInt32 takes the decoded number or a
                                                            // numeric string. A non-numeric h throws into the
                                                            // catch block.
                                                            int heightofimg = Convert.ToInt32(meta["h"]);
                                                            string resolution = string.Empty;
                                                            // Each label covers heights above the next lower
                                                            // bound up to its own bound. A height of 720 is not
                                                            // above 720 but is above 480, so it maps to "hd720".
                                                            // 1080 gives "hd1080", 1081 to 1440 give "highres",
                                                            // 1441 to 2160 give "4k", and anything above 2160
                                                            // gives "8k". Zero or a negative height gives an
                                                            // empty label.
                                                            if (heightofimg > 2160)
                                                                resolution = "8k";
                                                            else if (heightofimg > 1440)
                                                                resolution = "4k";
                                                            else if (heightofimg > 1080)
                                                                resolution = "highres";
                                                            else if (heightofimg > 720)
                                                                resolution = "hd1080";
                                                            else if (heightofimg > 480)
                                                                resolution = "hd720";
                                                            else if (heightofimg > 360)
                                                                resolution = "large";
                                                            else if (heightofimg > 240)
                                                                resolution = "medium";
                                                            else if (heightofimg > 0)
                                                                resolution = "small";
                                                            else
                                                                resolution = string.Empty;
                                                            // Adds a row from the URL, the container name and
                                                            // the label. The single-row branch below reads
                                                            // column 0 as the URL, column 1 as the extension and
                                                            // column 2 as the quality, which matches this
                                                            // argument order.
                                                            AddToDownloadTable(oTable, formatUrl, "mp4", resolution);
                                                            // The URL is recorded only after its row was added,
                                                            // so formats skipped above do not block duplicates
                                                            // that carry a height.
                                                            list.Add(formatUrl);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // webm formats are read the same way as mp4 and share the same
                                    // list, so a URL already added as mp4 does not produce a
                                    // second row as webm.
                                    if (formatGroups.ContainsKey("webm") && formatGroups["webm"] != null)
                                    {
                                        Hashtable formats = (Hashtable)formatGroups["webm"];
                                        object[] keys = new object[formats.Keys.Count];
                                        formats.Keys.CopyTo(keys, 0);
                                        foreach (object key in keys)
                                        {
                                            Hashtable format = (Hashtable)formats[key];
                                            if (format.ContainsKey("url") && format["url"] != null)
                                            {
                                                string formatUrl = Convert.ToString(format["url"]);
                                                if (!list.Contains(formatUrl))
                                                {
                                                    if (format.ContainsKey("meta") && format["meta"] != null)
                                                    {
                                                        Hashtable meta = (Hashtable)format["meta"];
                                                        if (meta.ContainsKey("h") && meta["h"] != null)
                                                        {
                                                            int heightofimg = Convert.ToInt32(meta["h"]);
                                                            string resolution = string.Empty;
                                                            // Same mapping as for mp4. For example, a height of
                                                            // 240 is not above 240 but is above 0, so it gives
                                                            // "small".
                                                            if (heightofimg > 2160)
                                                                resolution = "8k";
                                                            else if (heightofimg > 1440)
                                                                resolution = "4k";
                                                            else if (heightofimg > 1080)
                                                                resolution = "highres";
                                                            else if (heightofimg > 720)
                                                                resolution = "hd1080";
                                                            else if (heightofimg > 480)
                                                                resolution = "hd720";
                                                            else if (heightofimg > 360)
                                                                resolution = "large";
                                                            else if (heightofimg > 240)
                                                                resolution = "medium";
                                                            else if (heightofimg > 0)
                                                                resolution = "small";
                                                            else
                                                                resolution = string.Empty;
                                                            AddToDownloadTable(oTable, formatUrl, "webm", resolution);
                                                            list.Add(formatUrl);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The u value holds one format per container directly, not a table
                                // of formats, so there is no inner loop here.
                                if (rootHashtable.ContainsKey("u") && rootHashtable["u"] != null)
                                {
                                    Hashtable formatGroups = (Hashtable)rootHashtable["u"];
                                    if (formatGroups.ContainsKey("mp4") && formatGroups["mp4"] != null)
                                    {
                                        Hashtable format = (Hashtable)formatGroups["mp4"];
                                        if (format.ContainsKey("url") && format["url"] != null)
                                        {
                                            string formatUrl = Convert.ToString(format["url"]);
                                            // A u URL already taken from ua is skipped. Because
                                            // nothing is added to the list in this block, the u
                                            // mp4 and u webm entries are not checked against each
                                            // other.
                                            if (!list.Contains(formatUrl))
                                            {
                                                if (format.ContainsKey("meta") && format["meta"] != null)
                                                {
                                                    Hashtable meta = (Hashtable)format["meta"];
                                                    if (meta.ContainsKey("h") && meta["h"] != null)
                                                    {
                                                        int heightofimg = Convert.ToInt32(meta["h"]);
                                                        string resolution = string.Empty;
                                                        // Same height mapping. For instance, a height of 480
                                                        // is not above 480 but is above 360, giving "large".
                                                        if (heightofimg > 2160)
                                                            resolution = "8k";
                                                        else if (heightofimg > 1440)
                                                            resolution = "4k";
                                                        else if (heightofimg > 1080)
                                                            resolution = "highres";
                                                        else if (heightofimg > 720)
                                                            resolution = "hd1080";
                                                        else if (heightofimg > 480)
                                                            resolution = "hd720";
                                                        else if (heightofimg > 360)
                                                            resolution = "large";
                                                        else if (heightofimg > 240)
                                                            resolution = "medium";
                                                        else if (heightofimg > 0)
                                                            resolution = "small";
                                                        else
                                                            resolution = string.Empty;
                                                        AddToDownloadTable(oTable, formatUrl, "mp4", resolution);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (formatGroups.ContainsKey("webm") && formatGroups["webm"] != null)
                                    {
                                        Hashtable format = (Hashtable)formatGroups["webm"];
                                        if (format.ContainsKey("url") && format["url"] != null)
                                        {
                                            string formatUrl = Convert.ToString(format["url"]);
                                            if (!list.Contains(formatUrl))
                                            {
                                                if (format.ContainsKey("meta") && format["meta"] != null)
                                                {
                                                    Hashtable meta = (Hashtable)format["meta"];
                                                    if (meta.ContainsKey("h") && meta["h"] != null)
                                                    {
                                                        // Same mapping again. A height of 1440 is above 1080
                                                        // but not above 1440, so it maps to "highres".
                                                        int heightofimg = Convert.ToInt32(meta["h"]);
                                                        string resolution = string.Empty;
                                                        if (heightofimg > 2160)
                                                            resolution = "8k";
                                                        else if (heightofimg > 1440)
                                                            resolution = "4k";
                                                        else if (heightofimg > 1080)
                                                            resolution = "highres";
                                                        else if (heightofimg > 720)
                                                            resolution = "hd1080";
                                                        else if (heightofimg > 480)
                                                            resolution = "hd720";
                                                        else if (heightofimg > 360)
                                                            resolution = "large";
                                                        else if (heightofimg > 240)
                                                            resolution = "medium";
                                                        else if (heightofimg > 0)
                                                            resolution = "small";
                                                        else
                                                            resolution = string.Empty;
                                                        AddToDownloadTable(oTable, formatUrl, "webm", resolution);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The meta-tag fallback runs only when the JSON gave no title. That covers the
                    // cases where no id was found, the metadata fetch returned nothing, or the
                    // JSON lacked a title.
                    if (string.IsNullOrEmpty(videoTitle))
                    {
                        // Three tags are tried in order: name="title", then name="og:title", then
                        // property="og:title". Each needs the attributes in this order with double
                        // quotes. The capture is the content value up to a quote followed by
                        // optional spaces and '>'.
                        string titlePattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                        Match titleMatch = Regex.Match(urlContent, titlePattern, RegexOptions.IgnoreCase);
                        if (titleMatch == null || string.IsNullOrEmpty(titleMatch.Value))
                            titleMatch = Regex.Match(urlContent, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        if (titleMatch == null || string.IsNullOrEmpty(titleMatch.Value))
                            titleMatch = Regex.Match(urlContent, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        // A matched title gets the same byte round trip, URL decode, HTML decode,
                        // pipe removal and trim as the JSON title.
                        if (titleMatch != null && !string.IsNullOrEmpty(titleMatch.Value) && titleMatch.Groups.Count > 1)
                        {
                            videoTitle = titleMatch.Groups[1].Value;
                            byte[] bytes = Encoding.Default.GetBytes(videoTitle);
                            videoTitle = Encoding.UTF8.GetString(bytes);
                            videoTitle = DecodedUrl(videoTitle);
                            videoTitle = HttpUtility.HtmlDecode(videoTitle);
                            videoTitle = videoTitle.Replace("|", string.Empty);
                            videoTitle = videoTitle.Trim();
                        }
                    }
                    // When no title was found at all, fileName stays empty, and the saved file is
                    // named from the quality and extension alone, for example "_hd720.mp4".
                    if (!string.IsNullOrEmpty(videoTitle))
                    {
                        // A second HTML decode runs here, so a JSON title holding "&amp;amp;" ends
                        // up as "&". m_VideoTitle gets the decoded title before invalid file name
                        // characters are removed, so the displayed title keeps them.
                        fileName = HttpUtility.HtmlDecode(videoTitle);
                        m_VideoTitle = videoTitle = fileName;
                        string invalidFileNameChars = new string(Path.GetInvalidFileNameChars());
                        // Regex.Escape marks pattern characters in the invalid-character list as
                        // literals, and each matching character is deleted rather than replaced.
                        // On Windows, "Part 1: A/B?" becomes "Part 1 AB".
                        fileName = Regex.Replace(fileName, "[" + Regex.Escape(invalidFileNameChars) + "]", "");
                    }
                    if (string.IsNullOrEmpty(m_ImagePath))
                    {
                        // Group 1 captures either "property" or "name" and group 2 the content
                        // value, which is why Groups[2] is read. Exactly one space must separate
                        // the two attributes, because the spaces are escaped literals.
                        string imagePattern = "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"";
                        Match imageMatch = Regex.Match(urlContent, imagePattern, RegexOptions.IgnoreCase);
                        if (imageMatch != null && !string.IsNullOrEmpty(imageMatch.Value) && imageMatch.Groups.Count > 2)
                        {
                            m_ImagePath = imageMatch.Groups[2].ToString();
                        }
                    }
                }
                // The row count alone decides whether a download starts, even when the page fetch
                // returned nothing. With no rows, the else branch at the end reports the error
                // without calling SaveDetail.
                if (oTable.Rows.Count > 0)
                {
                    // When no quality was chosen yet, the configured m_Quality is used with its
                    // spaces removed, so "hd 720" becomes "hd720". The row labels added above
                    // contain no spaces either.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string downloadUrl = string.Empty;
                    string extensionFromUrl = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With a single row, the stated preference is overridden. That row's URL,
                        // extension and label are used whatever quality was asked for, and the
                        // label also goes into the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            downloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            extensionFromUrl = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            m_QualityWithoutSpace.ToLower();
                            // GetDownloadUrl receives the preferred label and fills
                            // extensionFromUrl through ref. An empty return is treated below as no
                            // matching row.
                            downloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extensionFromUrl);
                        }
                    }
                    // The user is asked to pick only when a handler is attached. With no handler,
                    // an empty downloadUrl is reported as an error below.
                    if (string.IsNullOrEmpty(downloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // The handler receives the whole table and can replace
                            // m_QualityWithoutSpace through ref. Spaces are stripped from its
                            // answer before GetDownloadUrl is called again with the same table.
                            this.QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            downloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extensionFromUrl);
                        }
                        else
                        {
                            m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            this.DownloadErrorHandler(this, ex);
                            return;
                        }
                    }
                    if (string.IsNullOrEmpty(downloadUrl))
                    {
                        // Reached when the URL is still empty after the handler, or when no
                        // handler was attached. The method stops in ErrorOccured without calling
                        // SaveDetail or Start.
                        m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                        Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                        this.DownloadErrorHandler(this, ex);
                        return;
                    }
                    // The file name joins the cleaned title, an underscore, the quality label and
                    // the extension. For example "My Clip" with "hd720" and ".mp4" gives "My
                    // Clip_hd720.mp4" under m_Location, which then goes through GetUniqueFileName.
                    fileName = Path.Combine(m_Location, fileName + "_" + m_QualityWithoutSpace + extensionFromUrl);
                    fileName = GetUniqueFileName(fileName);
                    // The chosen URL is passed through MakeValidUrl before it is stored in
                    // m_DownloadUrl.
                    m_DownloadUrl = MakeValidUrl(downloadUrl);
                    // When resuming with a stored m_DownloadFileName, that earlier path is kept
                    // and the newly built unique name is discarded. Otherwise both fields take the
                    // new name.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                        m_FileName = m_DownloadFileName;
                    else
                        m_FileName = m_DownloadFileName = fileName;
                    m_VideoTitle = videoTitle;
                    // The state is set to Downloading before SaveDetail runs. Both happen before
                    // DownloadStartedHandler is raised with the title and image path, and before
                    // Start is called.
                    m_DownloadState = VideoDownloader.enumDownloadState.Downloading;
                    SaveDetail();
                    this.DownloadStartedHandler(this, videoTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    // An empty table, whether the page or metadata gave nothing or no format had a
                    // height, ends here with the generic localized error message.
                    m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    this.DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Any exception from fetching, casting or converting lands here and is logged
                // under this method's name. Unlike the error branches above, this path also calls
                // SaveDetail after the ErrorOccured state is set.
                oErrorLog.Write("StartDownloadusawatchdog", ex.Message);
                m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        /// <summary>
        /// Handles pages that expose the embed address in a JSON "embedurl" field. The id is cut
        /// from that address, and the rest repeats the steps of StartDownloadusawatchdog in its own
        /// copy of the parsing, fallback and start code, so a change to one method needs the
        /// matching change in the other to keep them alike.
        /// </summary>
        private void StartDownloadrumble()
        {
            // Checked before any request, so a stopped download returns at once without touching
            // any field.
            if (!ShouldContinue())
                return;
            string videoTitle = string.Empty;
            string fileName = string.Empty;
            try
            {
                // Fetched with the same fixed user agent. An empty result skips the id, title and
                // image parsing and goes straight to the row check.
                string urlContent = GetStringFromUrl(m_Videourl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0", true);
                if (!string.IsNullOrEmpty(urlContent))
                {
                    string pattern = "\"embedurl\":\"(.*?)\"";
                    Match mach = Regex.Match(urlContent, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
                    // If this match fails, no metadata request is made and oTable gets no rows
                    // from this call. Only the meta-tag fallbacks below can still fill in the
                    // title and image.
                    if (mach != null && !string.IsNullOrEmpty(mach.Value) && mach.Groups.Count > 1)
                    {
                        string id = mach.Groups[1].Value;
                        if (!string.IsNullOrEmpty(id))
                        {
                            // Same character-class pattern as the iframe path: the id ends at the
                            // first '/', '?', '|' or '$'. An address that ends right after the id,
                            // such as ".../embed/v1abc", yields no id and no rows.
                            pattern = "embed/(.*?)[$|/|?]";
                            string videoid = string.Empty;
                            Match match1 = Regex.Match(id, pattern, RegexOptions.IgnoreCase);
                            if (match1 != null && !string.IsNullOrEmpty(match1.Value) && match1.Groups.Count > 1)
                            {
                                videoid = match1.Groups[1].Value;
                                // The same metadata endpoint and parameters as the other method,
                                // with the captured id appended unescaped.
                                string metaurl = "https://rumble.com/embedJS/u3/?request=video&ver=2&v=" + videoid;
                                string metaurlContent = GetStringFromUrl(metaurl, "Mozilla/5.0 (Windows NT 6.1; rv:59.0) Gecko/20100101 Firefox/59.0", true);
                                if (!string.IsNullOrEmpty(metaurlContent))
                                {
                                    object decoded = cJson.JsonDecode(metaurlContent);
                                    if (decoded != null)
                                    {
                                        // A top-level JSON value that is not an object makes this
                                        // cast throw into the catch block.
                                        Hashtable rootHashtable = (Hashtable)decoded;
                                        if (rootHashtable.ContainsKey("title") && rootHashtable["title"] != null)
                                        {
                                            videoTitle = Convert.ToString(rootHashtable["title"]);
                                            // The title gets the same cleanup: the
                                            // default-encoding to UTF-8 round trip, URL decode,
                                            // HTML decode, pipe removal and trim.
                                            byte[] bytes = Encoding.Default.GetBytes(videoTitle);
                                            videoTitle = Encoding.UTF8.GetString(bytes);
                                            videoTitle = DecodedUrl(videoTitle);
                                            videoTitle = HttpUtility.HtmlDecode(videoTitle);
                                            videoTitle = videoTitle.Replace("|", string.Empty);
                                            videoTitle = videoTitle.Trim();
                                        }
                                        // Sets m_ImagePath from "i". If "i" is missing, the
                                        // og:image tag is tried after parsing.
                                        if (rootHashtable.ContainsKey("i") && rootHashtable["i"] != null)
                                        {
                                            m_ImagePath = Convert.ToString(rootHashtable["i"]);
                                        }
                                        // Deduplicates URLs from the ua group. The u group below
                                        // only checks against it.
                                        List<string> list = new List<string>();
                                        if (rootHashtable.ContainsKey("ua") && rootHashtable["ua"] != null)
                                        {
                                            Hashtable formatGroups = (Hashtable)rootHashtable["ua"];
                                            if (formatGroups.ContainsKey("mp4") && formatGroups["mp4"] != null)
                                            {
                                                Hashtable formats = (Hashtable)formatGroups["mp4"];
                                                // Keys are walked from a copied array in Hashtable
                                                // order, which is not defined, so row order in
                                                // oTable is arbitrary.
                                                object[] keys = new object[formats.Keys.Count];
                                                formats.Keys.CopyTo(keys, 0);
                                                foreach (object key in keys)
                                                {
                                                    Hashtable format = (Hashtable)formats[key];
                                                    if (format.ContainsKey("url") && format["url"] != null)
                                                    {
                                                        string formatUrl = Convert.ToString(format["url"]);
                                                        // A format without meta or h is skipped and not
                                                        // recorded, so the same URL can still be added later
                                                        // from an entry that has a height.
                                                        if (!list.Contains(formatUrl))
                                                        {
                                                            if (format.ContainsKey("meta") && format["meta"] != null)
                                                            {
                                                                Hashtable meta = (Hashtable)format["meta"];
                                                                if (meta.ContainsKey("h") && meta["h"] != null)
                                                                {
                                                                    int heightofimg = Convert.ToInt32(meta["h"]);
                                                                    string resolution = string.Empty;
                                                                    // A height of 360 maps to "medium" because it is not
                                                                    // above 360; 361 would give "large". Anything above
                                                                    // 2160 gives "8k".
                                                                    if (heightofimg > 2160)
                                                                        resolution = "8k";
                                                                    else if (heightofimg > 1440)
                                                                        resolution = "4k";
                                                                    else if (heightofimg > 1080)
                                                                        resolution = "highres";
                                                                    else if (heightofimg > 720)
                                                                        resolution = "hd1080";
                                                                    else if (heightofimg > 480)
                                                                        resolution = "hd720";
                                                                    else if (heightofimg > 360)
                                                                        resolution = "large";
                                                                    else if (heightofimg > 240)
                                                                        resolution = "medium";
                                                                    else if (heightofimg > 0)
                                                                        resolution = "small";
                                                                    else
                                                                        resolution = string.Empty;
                                                                    AddToDownloadTable(oTable, formatUrl, "mp4", resolution);
                                                                    list.Add(formatUrl);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // webm formats share the list with mp4, so a URL
                                            // already added as mp4 yields no second row.
                                            if (formatGroups.ContainsKey("webm") && formatGroups["webm"] != null)
                                            {
                                                Hashtable formats = (Hashtable)formatGroups["webm"];
                                                object[] keys = new object[formats.Keys.Count];
                                                formats.Keys.CopyTo(keys, 0);
                                                foreach (object key in keys)
                                                {
                                                    Hashtable format = (Hashtable)formats[key];
                                                    if (format.ContainsKey("url") && format["url"] != null)
                                                    {
                                                        string formatUrl = Convert.ToString(format["url"]);
                                                        if (!list.Contains(formatUrl))
                                                        {
                                                            if (format.ContainsKey("meta") && format["meta"] != null)
                                                            {
                                                                Hashtable meta = (Hashtable)format["meta"];
                                                                if (meta.ContainsKey("h") && meta["h"] != null)
                                                                {
                                                                    int heightofimg = Convert.ToInt32(meta["h"]);
                                                                    string resolution = string.Empty;
                                                                    if (heightofimg > 2160)
                                                                        resolution = "8k";
                                                                    else if (heightofimg > 1440)
                                                                        resolution = "4k";
                                                                    else if (heightofimg > 1080)
                                                                        resolution = "highres";
                                                                    else if (heightofimg > 720)
                                                                        resolution = "hd1080";
                                                                    else if (heightofimg > 480)
                                                                        resolution = "hd720";
                                                                    else if (heightofimg > 360)
                                                                        resolution = "large";
                                                                    else if (heightofimg > 240)
                                                                        resolution = "medium";
                                                                    else if (heightofimg > 0)
                                                                        resolution = "small";
                                                                    else
                                                                        resolution = string.Empty;
                                                                    AddToDownloadTable(oTable, formatUrl, "webm", resolution);
                                                                    list.Add(formatUrl);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Each u entry is a single format per container, checked
                                        // against ua URLs but not recorded.
                                        if (rootHashtable.ContainsKey("u") && rootHashtable["u"] != null)
                                        {
                                            Hashtable formatGroups = (Hashtable)rootHashtable["u"];
                                            if (formatGroups.ContainsKey("mp4") && formatGroups["mp4"] != null)
                                            {
                                                Hashtable format = (Hashtable)formatGroups["mp4"];
                                                if (format.ContainsKey("url") && format["url"] != null)
                                                {
                                                    string formatUrl = Convert.ToString(format["url"]);
                                                    if (!list.Contains(formatUrl))
                                                    {
                                                        if (format.ContainsKey("meta") && format["meta"] != null)
                                                        {
                                                            Hashtable meta = (Hashtable)format["meta"];
                                                            if (meta.ContainsKey("h") && meta["h"] != null)
                                                            {
                                                                int heightofimg = Convert.ToInt32(meta["h"]);
                                                                string resolution = string.Empty;
                                                                // Same thresholds. For example, 2160 is above 1440
                                                                // but not above 2160, so it gives "4k".
                                                                if (heightofimg > 2160)
                                                                    resolution = "8k";
                                                                else if (heightofimg > 1440)
                                                                    resolution = "4k";
                                                                else if (heightofimg > 1080)
                                                                    resolution = "highres";
                                                                else if (heightofimg > 720)
                                                                    resolution = "hd1080";
                                                                else if (heightofimg > 480)
                                                                    resolution = "hd720";
                                                                else if (heightofimg > 360)
                                                                    resolution = "large";
                                                                else if (heightofimg > 240)
                                                                    resolution = "medium";
                                                                else if (heightofimg > 0)
                                                                    resolution = "small";
                                                                else
                                                                    resolution = string.Empty;
                                                                AddToDownloadTable(oTable, formatUrl, "mp4", resolution);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (formatGroups.ContainsKey("webm") && formatGroups["webm"] != null)
                                            {
                                                Hashtable format = (Hashtable)formatGroups["webm"];
                                                if (format.ContainsKey("url") && format["url"] != null)
                                                {
                                                    string formatUrl = Convert.ToString(format["url"]);
                                                    if (!list.Contains(formatUrl))
                                                    {
                                                        if (format.ContainsKey("meta") && format["meta"] != null)
                                                        {
                                                            Hashtable meta = (Hashtable)format["meta"];
                                                            if (meta.ContainsKey("h") && meta["h"] != null)
                                                            {
                                                                int heightofimg = Convert.ToInt32(meta["h"]);
                                                                string resolution = string.Empty;
                                                                // Same thresholds again. A height of 0 or a missing
                                                                // positive value gives an empty label, and a row is
                                                                // still added with it.
                                                                if (heightofimg > 2160)
                                                                    resolution = "8k";
                                                                else if (heightofimg > 1440)
                                                                    resolution = "4k";
                                                                else if (heightofimg > 1080)
                                                                    resolution = "highres";
                                                                else if (heightofimg > 720)
                                                                    resolution = "hd1080";
                                                                else if (heightofimg > 480)
                                                                    resolution = "hd720";
                                                                else if (heightofimg > 360)
                                                                    resolution = "large";
                                                                else if (heightofimg > 240)
                                                                    resolution = "medium";
                                                                else if (heightofimg > 0)
                                                                    resolution = "small";
                                                                else
                                                                    resolution = string.Empty;
                                                                AddToDownloadTable(oTable, formatUrl, "webm", resolution);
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
                    // The page meta tags supply the title only when the metadata gave none.
                    if (string.IsNullOrEmpty(videoTitle))
                    {
                        // name="title", name="og:title" and property="og:title" are tried in that
                        // order, each with exact attribute order and double quotes.
                        string titlePattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                        Match titleMatch = Regex.Match(urlContent, titlePattern, RegexOptions.IgnoreCase);
                        if (titleMatch == null || string.IsNullOrEmpty(titleMatch.Value))
                            titleMatch = Regex.Match(urlContent, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        if (titleMatch == null || string.IsNullOrEmpty(titleMatch.Value))
                            titleMatch = Regex.Match(urlContent, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                        if (titleMatch != null && !string.IsNullOrEmpty(titleMatch.Value) && titleMatch.Groups.Count > 1)
                        {
                            videoTitle = titleMatch.Groups[1].Value;
                            byte[] bytes = Encoding.Default.GetBytes(videoTitle);
                            videoTitle = Encoding.UTF8.GetString(bytes);
                            videoTitle = DecodedUrl(videoTitle);
                            videoTitle = HttpUtility.HtmlDecode(videoTitle);
                            videoTitle = videoTitle.Replace("|", string.Empty);
                            videoTitle = videoTitle.Trim();
                        }
                    }
                    if (!string.IsNullOrEmpty(videoTitle))
                    {
                        // The second HTML decode turns leftover entities such as "&amp;amp;" into
                        // "&". m_VideoTitle keeps the characters that are removed from the file
                        // name next.
                        fileName = HttpUtility.HtmlDecode(videoTitle);
                        m_VideoTitle = videoTitle = fileName;
                        string invalidFileNameChars = new string(Path.GetInvalidFileNameChars());
                        // Every character from Path.GetInvalidFileNameChars is deleted, so on
                        // Windows "A: B" becomes "A B".
                        fileName = Regex.Replace(fileName, "[" + Regex.Escape(invalidFileNameChars) + "]", "");
                    }
                    if (string.IsNullOrEmpty(m_ImagePath))
                    {
                        // Group 2 holds the content value; group 1 only records whether "property"
                        // or "name" was used.
                        string imagePattern = "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"";
                        Match imageMatch = Regex.Match(urlContent, imagePattern, RegexOptions.IgnoreCase);
                        if (imageMatch != null && !string.IsNullOrEmpty(imageMatch.Value) && imageMatch.Groups.Count > 2)
                        {
                            m_ImagePath = imageMatch.Groups[2].ToString();
                        }
                    }
                }
                // Whether to start depends only on oTable having rows; with none, the closing else
                // reports the error without SaveDetail.
                if (oTable.Rows.Count > 0)
                {
                    // Falls back to m_Quality with spaces removed when no quality is set, matching
                    // the space-free row labels.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string downloadUrl = string.Empty;
                    string extensionFromUrl = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // A single row is used regardless of the requested quality, and its label
                        // replaces m_QualityWithoutSpace for the file name.
                        if (oTable.Rows.Count == 1)
                        {
                            downloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            extensionFromUrl = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            m_QualityWithoutSpace.ToLower();
                            // An empty return from GetDownloadUrl sends control to the handler
                            // step or the error below.
                            downloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extensionFromUrl);
                        }
                    }
                    // Without a QualityNotAvailable handler, an empty downloadUrl is reported as
                    // an error below.
                    if (string.IsNullOrEmpty(downloadUrl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            // The handler may change the quality through ref. Its answer is
                            // stripped of spaces and used for a second GetDownloadUrl call.
                            this.QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            downloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extensionFromUrl);
                        }
                        else
                        {
                            m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                            Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            this.DownloadErrorHandler(this, ex);
                            return;
                        }
                    }
                    if (string.IsNullOrEmpty(downloadUrl))
                    {
                        // No URL after the handler, or no handler at all, stops here in
                        // ErrorOccured without starting or saving.
                        m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                        Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                        this.DownloadErrorHandler(this, ex);
                        return;
                    }
                    // The file name is built as title, underscore, quality label and extension,
                    // for example "Clip_hd1080.webm" under m_Location, and is then passed through
                    // GetUniqueFileName.
                    fileName = Path.Combine(m_Location, fileName + "_" + m_QualityWithoutSpace + extensionFromUrl);
                    fileName = GetUniqueFileName(fileName);
                    m_DownloadUrl = MakeValidUrl(downloadUrl);
                    // A resumed download keeps its earlier m_DownloadFileName; otherwise the new
                    // unique name is stored in both fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                        m_FileName = m_DownloadFileName;
                    else
                        m_FileName = m_DownloadFileName = fileName;
                    m_VideoTitle = videoTitle;
                    // The Downloading state and SaveDetail come before DownloadStartedHandler and
                    // Start, in the same order as in the other method.
                    m_DownloadState = VideoDownloader.enumDownloadState.Downloading;
                    SaveDetail();
                    this.DownloadStartedHandler(this, videoTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                    Exception ex = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    this.DownloadErrorHandler(this, ex);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged under this method's name, then the error state is set, the
                // error handler is raised and SaveDetail runs last.
                oErrorLog.Write("StartDownloadrumble", ex.Message);
                m_DownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                this.DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
    }
}
