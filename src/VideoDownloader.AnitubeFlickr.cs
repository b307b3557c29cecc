/*
 * Turns a video page address into a direct media address and starts the download, with one method
 * for the StartDownloadAnitube route and one for Flickr. Each method fetches the page into the
 * shared strSource field, then tries several extraction routes in turn, adding each stream it
 * finds to the shared oTable as a row of address, extension and quality; a fallback route runs
 * only while that table has no rows. The title and thumbnail are then scraped from the same page
 * text, one row is chosen by the requested quality (QualityNotAvailable subscribers are asked when
 * none fits), and a file path is built. The state then becomes Downloading, is saved and reported,
 * and Start is called; failures set ErrorOccured and are reported through DownloadErrorHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Management;
using System.Net;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Web;
using Microsoft.Win32;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region "Private Methods"
        // ANITUBE
        private void StartDownloadAnitube()
        {
            // Nothing is fetched when ShouldContinue returns false, and sTitle keeps the file-name
            // form of the title, which stays empty when no title is found.
            if (!ShouldContinue()) return;
            string sTitle = string.Empty;
            HttpWebRequest req = null;
            HttpWebResponse res = null;
            try
            {
                // The first request fetches the video page itself; its text goes into the
                // strSource field, which every later regex in this method reads.
                req = (HttpWebRequest)WebRequest.Create(m_Videourl);
                req.UserAgent = "Mozilla/5.0";
                // With m_UseProxy set, traffic goes through m_Address and m_Port; otherwise Proxy
                // is set to null, which makes HttpWebRequest connect directly instead of using the
                // system default proxy.
                if (m_UseProxy)
                {
                    WebProxy oProxy = new WebProxy(m_Address, m_Port);
                    req.Proxy = oProxy;
                }
                else
                    req.Proxy = null;
                Program.DoNotUnEscape(req.Address);
                res = (HttpWebResponse)req.GetResponse();
                // The page is decoded with Encoding.Default, so the title steps further down
                // re-read these characters as UTF-8 bytes.
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.Default))
                    strSource = sr.ReadToEnd();
                res.Close();
            }
            catch (Exception exc)
            {
                // A fetch failure is tagged "|DownloadString" in the log so it can be told apart
                // from parse failures, and the return stops the parsing block from running on a
                // missing page.
                oErrorLog.Write("StartDownloadAnitube|DownloadString", exc.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                SaveDetail();
                return;
            }
            try
            {
                // The parse block is skipped when the state is already ErrorOccured.
                if (m_DownloadState == enumDownloadState.ErrorOccured) return;
                string sVideoTitle = string.Empty;
                string sXMLUrl = string.Empty;
                // The first route looks for a single-quoted cnf value in the page; the lazy group
                // stops at the first closing quote, so cnf='a.xml' gives "a.xml", and only the
                // first occurrence is used.
                string sPattern = "cnf='(.*?)'";
                Match match = Regex.Match(strSource, sPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    // The captured value is passed straight to WebRequest.Create, so it must be an
                    // absolute address; a relative one throws and ends up in the outer catch.
                    sXMLUrl = match.Groups[1].Value;
                    //Create WebRequest
                    req = (HttpWebRequest)WebRequest.Create(sXMLUrl);
                    if (m_UseProxy)
                    {
                        WebProxy oProxy = new WebProxy(m_Address, m_Port);
                        req.Proxy = oProxy;
                    }
                    else
                        req.Proxy = null;
                    Program.DoNotUnEscape(req.Address);
                    res = (HttpWebResponse)req.GetResponse();
                    string sXMLResponse;
                    using (StreamReader xmlReader = new StreamReader(res.GetResponseStream(), Encoding.Default))
                        sXMLResponse = xmlReader.ReadToEnd();
                    res.Close();
                    XmlDocument xmlDoc = new XmlDocument();
                    // With XmlResolver set to null, LoadXml does not fetch any external DTD or
                    // entity that the config text refers to.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(sXMLResponse);
                    string strVideoUrl = string.Empty;
                    // Only top-level nodes named "config" (in any letter case) are read; within
                    // one, a "file" or "html5" child gives the video address and a "title" child
                    // gives the title, and when several such children exist the last one wins.
                    foreach (XmlNode node in xmlDoc.ChildNodes)
                    {
                        string sName = node.Name;
                        if(!string.IsNullOrEmpty(sName))
                            sName = sName.ToLower();
                        if (sName == "config")
                        {
                            foreach (XmlNode childNode in node.ChildNodes)
                            {
                                string sChildName = childNode.Name;
                                if (!string.IsNullOrEmpty(sChildName))
                                    sChildName = sChildName.ToLower();
                                if (sChildName == "file" || sChildName == "html5")
                                    strVideoUrl = childNode.InnerText;
                                else if (sChildName == "title")
                                    sVideoTitle = childNode.InnerText;
                            }
                            // At most one row per config node is added, always marked as mp4 and
                            // "large", because this XML carries no quality information.
                            if(!string.IsNullOrEmpty(strVideoUrl))
                                AddToDownloadTable(oTable, strVideoUrl, "mp4", "large");
                        }
                    }
                }
                // The iframe route is tried only when the config route added no rows; a
                // double-quoted src is tried first and a single-quoted one second.
                if (oTable.Rows.Count == 0)
                {
                    sPattern = "<iframe.*?src=\"(.*?)\"";
                    match = Regex.Match(strSource, sPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    // The page with no iframe in either form goes to the else branch below, which
                    // scans video tags instead.
                    if (match == null || string.IsNullOrEmpty(match.Value))
                    {
                        sPattern = "<iframe.*?src='(.*?)'";
                        match = Regex.Match(strSource, sPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    }
                    if (match != null && !string.IsNullOrEmpty(match.Value))
                    {
                        if (match.Groups.Count > 1)
                        {
                            sXMLUrl = match.Groups[1].Value;
                            // The iframe's src is fetched as a separate embed page with the same
                            // plain browser user agent; an empty response adds no rows.
                            string strResponse = GetStringFromUrl(sXMLUrl, "Mozilla/5.0");
                            if (!string.IsNullOrEmpty(strResponse))
                            {
                                // With Multiline, $ matches at each line end, so the lazy group
                                // stops at the first "}" that ends a line or the first "};"; for
                                // "video_config = {"streams":[]};" group 1 is "{"streams":[]" and
                                // group 2 holds the brace.
                                sPattern = "video_config[ ]{0,}=[ ]{0,}(.*?)(}$|};)";
                                match = Regex.Match(strResponse, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                                {
                                    string sJson = match.Groups[1].Value;
                                    if (!string.IsNullOrEmpty(sJson))
                                        sJson += "}";
                                    Object objJson = cJson.JsonDecode(sJson);
                                    if (objJson != null)
                                    {
                                        // The decoded value is cast to Hashtable and "streams" to
                                        // ArrayList, so the JSON must be an object whose streams
                                        // value is an array; any other shape throws and is caught
                                        // by the outer catch.
                                        Hashtable oJsonConf = (Hashtable)objJson;
                                        if (oJsonConf.ContainsKey("streams") && oJsonConf["streams"] != null)
                                        {
                                            ArrayList oStreamList = (ArrayList)oJsonConf["streams"];
                                            for (int count = 0; count < oStreamList.Count; count++)
                                            {
                                                Hashtable oStream = (Hashtable)oStreamList[count];
                                                string playUrl = string.Empty;
                                                // A stream without format_id keeps -1 and so falls
                                                // to the default "large"; a format_id that is not a
                                                // whole number makes Convert.ToInt32 throw.
                                                int formatId = -1;
                                                if (oStream.ContainsKey("play_url") && oStream["play_url"] != null)
                                                    playUrl = Convert.ToString(oStream["play_url"]);
                                                if (oStream.ContainsKey("format_id") && oStream["format_id"] != null)
                                                {
                                                    string tempFormatId = Convert.ToString(oStream["format_id"]);
                                                    if (!string.IsNullOrEmpty(tempFormatId))
                                                        formatId = Convert.ToInt32(tempFormatId);
                                                }
                                                if (!string.IsNullOrEmpty(playUrl))
                                                {
                                                    string quality = "large";
                                                    // Only format_id 18 is marked "small"; 22 and every
                                                    // other id, including the -1 default, become
                                                    // "large", and streams with no play_url are skipped.
                                                    if (formatId == 18)
                                                        quality = "small";
                                                    else if (formatId == 22)
                                                        quality = "large";
                                                    AddToDownloadTable(oTable, playUrl, "mp4", quality);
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
                        // Every video tag with a double-quoted src is collected, and each one is
                        // checked separately, so several rows can be added.
                        sPattern = "<video.*?src=\"(.*?)\"";
                        MatchCollection collection = Regex.Matches(strSource, sPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (collection != null)
                        {
                            for (int matchCount = 0; matchCount < collection.Count; matchCount++)
                            {
                                Match singleMatch = collection[matchCount];
                                if (singleMatch != null && !string.IsNullOrEmpty(singleMatch.Value))
                                {
                                    string sVideoUrl = singleMatch.Groups[1].Value;
                                    string sContentType = string.Empty;
                                    // Each src is requested with the page address as referer and a
                                    // desktop browser user agent; the helper's return value
                                    // becomes the row address and its content type comes back
                                    // through the ref argument.
                                    string sResponse = GetStringFromUrlUsingRefererReturnResponseUri(sVideoUrl, "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0", m_Videourl, ref sContentType);
                                    // The list of accepted content types is built once and kept in
                                    // the field, so later calls reuse it.
                                    if (lstDirectDownloadContentTypes == null)
                                    {
                                        lstDirectDownloadContentTypes = new List<string>();
                                        lstDirectDownloadContentTypes.Add("video/mp4");
                                        lstDirectDownloadContentTypes.Add("video/mov");
                                        lstDirectDownloadContentTypes.Add("video/flv");
                                        lstDirectDownloadContentTypes.Add("video/avi");
                                        lstDirectDownloadContentTypes.Add("video/webm");
                                        lstDirectDownloadContentTypes.Add("video/wmv");
                                        lstDirectDownloadContentTypes.Add("video/3gp");
                                        lstDirectDownloadContentTypes.Add("audio/mp3");
                                        lstDirectDownloadContentTypes.Add("audio/wma");
                                        lstDirectDownloadContentTypes.Add("audio/m4a");
                                        lstDirectDownloadContentTypes.Add("audio/webm");
                                    }
                                    // A row is added only when both the returned address and the
                                    // content type are non-empty and the type is one of those
                                    // listed; a type with parameters, such as "video/mp4;
                                    // codecs=x", does not equal any entry and is skipped.
                                    if (!string.IsNullOrEmpty(sResponse) && !string.IsNullOrEmpty(sContentType) && lstDirectDownloadContentTypes.Contains(sContentType))
                                    {
                                        string sExtension = "mp4";
                                        // The extension is taken from the part after the slash, so
                                        // "video/webm" gives "webm" and "audio/m4a" gives "m4a";
                                        // mp4 is kept only when the slash pattern does not match.
                                        sPattern = "/(.*?)$";
                                        match = Regex.Match(sContentType, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.Multiline);
                                        if (match != null && !string.IsNullOrEmpty(match.Value))
                                            sExtension = match.Groups[1].Value;
                                        AddToDownloadTable(oTable, sResponse, sExtension, "large");
                                    }
                                }
                            }
                        }
                    }
                }
                #region "Title"
                // Page-level title scraping runs only when the XML config gave no title; the meta
                // title tag is tried first, then the title element, and og:title only if both of
                // those produced nothing.
                if (string.IsNullOrEmpty(sVideoTitle))
                {
                    sPattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                    if (match == null || string.IsNullOrEmpty(match.Value))
                    {
                        sPattern = "<title>(.*?)</title>";
                        match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                    }
                    if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                    {
                        sVideoTitle = match.Groups[1].Value;
                        // The page text was decoded with Encoding.Default; turning it back into
                        // bytes and reading them as UTF-8 makes a UTF-8 page read under a
                        // single-byte default code page show its multi-byte characters correctly.
                        Byte[] btemptitle = System.Text.Encoding.Default.GetBytes(sVideoTitle);
                        sVideoTitle = Encoding.UTF8.GetString(btemptitle);
                        sVideoTitle = DecodedUrl(sVideoTitle);
                        // The pipe character is removed before trimming, so "Name | Site " becomes
                        // "Name  Site" once the trailing space goes.
                        sVideoTitle = sVideoTitle.Replace("|", string.Empty);
                        sVideoTitle = sVideoTitle.Trim();
                    }
                    // og:title is tried when the earlier matches gave an empty title, including a
                    // match whose captured text was empty or became empty after cleaning.
                    if (string.IsNullOrEmpty(sVideoTitle))
                    {
                        sPattern = "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>";
                        match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                        if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                        {
                            sVideoTitle = match.Groups[1].Value;
                            Byte[] btemptitle = System.Text.Encoding.Default.GetBytes(sVideoTitle);
                            sVideoTitle = Encoding.UTF8.GetString(btemptitle);
                            sVideoTitle = DecodedUrl(sVideoTitle);
                            sVideoTitle = sVideoTitle.Replace("|", string.Empty);
                            sVideoTitle = sVideoTitle.Trim();
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sVideoTitle))
                {
                    // HtmlDecode turns entities into characters, so "Tom &amp; Jerry" becomes "Tom
                    // & Jerry". m_VideoTitle keeps this display form. sTitle then loses every
                    // invalid file-name character, so "A/B: C" becomes "AB C".
                    sTitle = HttpUtility.HtmlDecode(sVideoTitle);
                    m_VideoTitle = sVideoTitle = sTitle;
                    string illegal = new string(Path.GetInvalidFileNameChars());
                    sTitle = Regex.Replace(sTitle, "[" + Regex.Escape(illegal) + "]", "");
                }
                #endregion
                #region "Thumbnail"
                //Thumbnail
                Match thumbMatch = thumbMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Group 1 holds the "property" or "name" word and group 2 the image address, which
                // is why index 2 is read and more than two groups are required.
                if (thumbMatch != null && !string.IsNullOrEmpty(thumbMatch.Value) && thumbMatch.Groups.Count > 2)
                    m_ImagePath = thumbMatch.Groups[2].ToString();
                #endregion
                if (oTable.Rows.Count > 0)
                {
                    // The requested quality is stored without spaces only when no stripped form
                    // exists yet, so "hd 720" becomes "hd720" and a value set earlier is kept.
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string downloadurl = string.Empty;
                    string extension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With a single row there is nothing to choose, so that row is used
                        // whatever quality was requested, and its own quality replaces
                        // m_QualityWithoutSpace so the file name shows what is really downloaded.
                        if (oTable.Rows.Count == 1)
                        {
                            downloadurl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            // Row columns are read by position: 0 is the address, 1 the extension
                            // without a dot, and 2 the quality label, in the same order as the
                            // AddToDownloadTable arguments.
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            extension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // Requests for "8k", "4k", "highres" or "hd1080" all look for an
                            // "hd1080" row; any other value is looked up as given, and
                            // GetDownloadUrl fills the extension through its ref argument.
                            string sTemp = m_QualityWithoutSpace.ToLower();
                            if (sTemp == "8k" || sTemp == "4k" || sTemp == "highres" || sTemp == "hd1080")
                                downloadurl = GetDownloadUrl(oTable, "hd1080", ref extension);
                            else
                                downloadurl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extension);
                        }
                    }
                    // When nothing matched and QualityNotAvailable has subscribers, the handler
                    // may change m_QualityWithoutSpace through its ref argument; spaces are
                    // stripped again and the table is searched a second time.
                    if (string.IsNullOrEmpty(downloadurl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            downloadurl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception exc = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, exc);
                            return;
                        }
                    }
                    // An address that is still empty, because nobody handled the event or the
                    // chosen quality also had no row, ends the method with an error and does not
                    // start the download.
                    if (string.IsNullOrEmpty(downloadurl))
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        Exception exc = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                        DownloadErrorHandler(this, exc);
                        return;
                    }
                    // The file path joins the folder, cleaned title, quality and extension, so
                    // title "AB C", quality "large" and extension ".mp4" in folder "D:\v" give
                    // "D:\v\AB C_large.mp4" before GetUniqueFileName is applied.
                    sTitle = Path.Combine(m_Location, (sTitle + "_" + m_QualityWithoutSpace + extension)).ToString();
                    sTitle = GetUniqueFileName(sTitle);
                    m_DownloadUrl = downloadurl;
                    // When resuming with a file name already stored, that stored name is kept
                    // instead of the newly built path; otherwise the new path is stored in both
                    // fields.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                        m_FileName = m_DownloadFileName;
                    else
                        m_FileName = m_DownloadFileName = sTitle;
                    m_VideoTitle = sVideoTitle;
                    // The state becomes Downloading before SaveDetail, the started handler and
                    // Start run, so all three see the new state.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sVideoTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    // Reached when every route added no rows.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception exc = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, exc);
                }
            }
            catch (Exception exc)
            {
                // Any parse or network failure after the page fetch is logged, with the
                // method name as the source, and reported.
                oErrorLog.Write("StartDownloadAnitube", exc.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                SaveDetail();
            }
        }

        // FLICK(E)R
        private void StartDownloadFlickr()
        {
            // The Flickr method follows the same fetch-then-parse pattern; hdmp4 and mdmp4 hold
            // the high and normal bitrate addresses found through the playlist route.
            if (!ShouldContinue()) return;
            string sTitle = string.Empty;
            Match match = null;
            string hdmp4 = string.Empty;
            string mdmp4 = string.Empty;
            HttpWebRequest req = null;
            HttpWebResponse res = null;
            try
            {
                req = (HttpWebRequest)WebRequest.Create(m_Videourl);
                req.UserAgent = "Mozilla/5.0";
                if (m_UseProxy)
                {
                    WebProxy oProxy = new WebProxy(m_Address, m_Port);
                    req.Proxy = oProxy;
                }
                else
                    req.Proxy = null;
                Program.DoNotUnEscape(req.Address);
                res = (HttpWebResponse)req.GetResponse();
                using (StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.Default))
                    strSource = sr.ReadToEnd();
                res.Close();
            }
            catch (Exception exc)
            {
                oErrorLog.Write("StartDownloadFlickr|DownloadString", exc.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                SaveDetail();
                return;
            }
            try
            {
                // The parse block is skipped when the state is already ErrorOccured.
                if (m_DownloadState == enumDownloadState.ErrorOccured) return;
                string sVideoTitle = string.Empty;
                // The arguments of the first Y.photo.init call are captured lazily up to the first
                // ");", across lines because of Singleline; the Y.ClientApp.init call is tried
                // only if that call is not found.
                string pattern = "Y.photo.init\\((.*?)\\);";
                match = Regex.Match(strSource, pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (match == null || string.IsNullOrEmpty(match.Value))
                {
                    pattern = "Y.ClientApp.init\\((.*?)\\);";
                    match = Regex.Match(strSource, pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
                }
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    // The captured argument text must decode to a JSON object, since the result is
                    // cast to Hashtable; its id, secret and title keys are optional and stay empty
                    // when missing.
                    Object obj = cJson.JsonDecode(match.Groups[1].Value);
                    if (obj != null)
                    {
                        Hashtable hashTable = (Hashtable)obj;
                        string id = string.Empty;
                        string secret = string.Empty;
                        string nodeId = string.Empty;
                        bool isHDExists = false;
                        bool isVideo = false;
                        if (hashTable.ContainsKey("id") && hashTable["id"] != null)
                            id = Convert.ToString(hashTable["id"]);
                        if (hashTable.ContainsKey("secret") && hashTable["secret"] != null)
                            secret = Convert.ToString(hashTable["secret"]);
                        if (hashTable.ContainsKey("title") && hashTable["title"] != null)
                            sVideoTitle = Convert.ToString(hashTable["title"]);
                        //Create WebRequest
                        req = (HttpWebRequest)WebRequest.Create("http://www.flickr.com/apps/video/video_mtl_xml.gne?v=x&photo_id=" + id + "&secret=" + secret);
                        // The request built just above asks the video XML service for this photo's
                        // id and secret, and it goes through the same proxy rule as the page
                        // fetch.
                        req.UserAgent = "Mozilla/5.0";
                        if (m_UseProxy)
                        {
                            WebProxy oProxy = new WebProxy(m_Address, m_Port);
                            req.Proxy = oProxy;
                        }
                        else
                            req.Proxy = null;
                        Program.DoNotUnEscape(req.Address);
                        res = (HttpWebResponse)req.GetResponse();
                        string xmlText;
                        using (StreamReader xmlReader = new StreamReader(res.GetResponseStream(), Encoding.Default))
                            xmlText = xmlReader.ReadToEnd();
                        res.Close();
                        // An empty XML response skips the playlist route, leaving the table empty
                        // so the REST fallback below runs.
                        if (!string.IsNullOrEmpty(xmlText))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.XmlResolver = null;
                            xmlDoc.LoadXml(xmlText);
                            for (int count1 = 0; count1 < xmlDoc.ChildNodes.Count; count1++)
                            {
                                // Only element nodes at the top level are checked, so the XML
                                // declaration and comments are passed over while looking for an
                                // "mtl" element.
                                if (xmlDoc.ChildNodes[count1].GetType() == typeof(XmlElement))
                                {
                                    XmlElement element = (XmlElement)xmlDoc.ChildNodes[count1];
                                    string elementName = element.Name;
                                    if (!string.IsNullOrEmpty(elementName))
                                        elementName = elementName.ToLower();
                                    if (elementName == "mtl")
                                    {
                                        // The foreach casts every child to XmlElement, so any
                                        // non-element child such as whitespace or a comment throws
                                        // InvalidCastException and is caught by the outer catch.
                                        foreach (XmlElement oChildElement in element.ChildNodes)
                                        {
                                            string oChildElementName = oChildElement.Name;
                                            if (!string.IsNullOrEmpty(oChildElementName))
                                                oChildElementName = oChildElementName.ToLower();
                                            if (oChildElementName == "data")
                                            {
                                                XmlNodeList childNodeList = oChildElement.ChildNodes;
                                                foreach (XmlElement o in childNodeList)
                                                {
                                                    // Children of "data" are matched by their id
                                                    // attribute, in any letter case: "id" gives the node
                                                    // id, "hd_exists" and "is_video" are booleans, and
                                                    // children without an id attribute are ignored.
                                                    XmlAttribute atr = o.Attributes["id"];
                                                    if (atr != null)
                                                    {
                                                        string sVal = atr.Value;
                                                        if (!string.IsNullOrEmpty(sVal))
                                                            sVal = sVal.ToLower();
                                                        if (sVal == "id")
                                                            nodeId = o.InnerText;
                                                        if (sVal == "hd_exists")
                                                            isHDExists = Convert.ToBoolean(o.InnerText);
                                                        if (sVal == "is_video")
                                                            isVideo = Convert.ToBoolean(o.InnerText);
                                                    }
                                                }
                                                // The video check runs once per "data" element after
                                                // all its children are read, so a data block without
                                                // is_video=true ends the method with the not-a-video
                                                // error.
                                                if (isVideo)
                                                {
                                                    if (!string.IsNullOrEmpty(nodeId))
                                                    {
                                                        // The playlist address is filled with the node id
                                                        // and secret; no row is added when the node id is
                                                        // empty.
                                                        string tempurl = "http://www.flickr.com/video_playlist.gne?node_id={0}&secret={1}";
                                                        tempurl = String.Format(tempurl, nodeId, secret);
                                                        mdmp4 = GetFlickerDownloadUrl(tempurl);
                                                        // The normal-bitrate address is stored as "large";
                                                        // when hd_exists is true, the same playlist is
                                                        // requested again with "&bitrate=4000" appended and
                                                        // that result is stored as "hd720".
                                                        AddToDownloadTable(oTable, mdmp4, "mp4", "large");
                                                        if (isHDExists)
                                                        {
                                                            tempurl = tempurl + "&bitrate=4000";
                                                            hdmp4 = GetFlickerDownloadUrl(tempurl);
                                                            AddToDownloadTable(oTable, hdmp4, "mp4", "hd720");
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // A page whose data is not a video is reported with
                                                    // its own message and saved, and the return skips
                                                    // the fallback and title steps.
                                                    Exception exc = new Exception(GetCultureSpecificResourceString("Video_NotAVideoUrl"));
                                                    m_DownloadState = enumDownloadState.ErrorOccured;
                                                    DownloadErrorHandler(this, exc);
                                                    SaveDetail();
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
                // The REST fallback runs only when the playlist route added no rows; it scrapes
                // the site key, request id, secret and photo id from the page and builds a
                // getStreamInfo query from them.
                if (oTable.Rows.Count == 0)
                {
                    string vid = string.Empty;
                    string secret = string.Empty;
                    string apikey = string.Empty;
                    string reqid = string.Empty;
                    // The site key and request id are each tried first in double quotes, then in
                    // single quotes, so either assignment style in the page script is found.
                    pattern = "root.YUI_config.flickr.api.site_key[ ]{0,}=[ ]{0,}\"(.*?)\"";
                    apikey = GetMatchedValue(strSource, pattern);
                    if (string.IsNullOrEmpty(apikey))
                    {
                        pattern = "root.YUI_config.flickr.api.site_key[ ]{0,}=[ ]{0,}'(.*?)'";
                        apikey = GetMatchedValue(strSource, pattern);
                    }
                    pattern = "root.YUI_config.flickr.request.id[ ]{0,}=[ ]{0,}\"(.*?)\"";
                    reqid = GetMatchedValue(strSource, pattern);
                    if (string.IsNullOrEmpty(reqid))
                    {
                        pattern = "root.YUI_config.flickr.request.id[ ]{0,}=[ ]{0,}'(.*?)'";
                        reqid = GetMatchedValue(strSource, pattern);
                    }
                    // Secret and photo id come from the first matching "secret":"..." and
                    // "photoid":"..." pairs in the page text; missing values are sent as empty
                    // parameters.
                    pattern = "secret\":\"(.*?)\"";
                    secret = GetMatchedValue(strSource, pattern);
                    pattern = "photoid\":\"(.*?)\"";
                    vid = GetMatchedValue(strSource, pattern);
                    string apiUrl = "https://api.flickr.com/services/rest?photo_id=" + vid + "&secret=" + secret + "&viewerNSID=&method=flickr.video.getStreamInfo&csrf=&api_key=" + apikey + "&format=json&hermes=1&hermesClient=1&reqId=" + reqid + "&nojsoncallback=1";
                    // The response is expected as plain JSON without a callback wrapper, which is
                    // what the nojsoncallback=1 parameter asks for.
                    string Json = GetStringFromUrl(apiUrl, "Mozilla/5.0");
                    if (!string.IsNullOrEmpty(Json))
                    {
                        Object obj = cJson.JsonDecode(Json);
                        if (obj != null)
                        {
                            Hashtable hashTable = (Hashtable)obj;
                            // The reply must hold a "streams" object whose "stream" value is an
                            // array; other shapes either skip this block or throw on the casts and
                            // are caught below.
                            if (hashTable.ContainsKey("streams") && hashTable["streams"] != null)
                            {
                                Hashtable streams = (Hashtable)hashTable["streams"];
                                if (streams.ContainsKey("stream") && streams["stream"] != null)
                                {
                                    ArrayList streamList = (ArrayList)streams["stream"];
                                    //Loop through each stream
                                    for (int count = 0; count < streamList.Count; count++)
                                    {
                                        Hashtable stream = (Hashtable)streamList[count];
                                        string quality = string.Empty;
                                        string playUrl = string.Empty;
                                        if (stream.ContainsKey("type") && stream["type"] != null)
                                        {
                                            // A numeric type counts only when it equals 700, which
                                            // maps to "large"; any other number leaves the quality
                                            // empty and the stream is skipped.
                                            if (stream["type"].GetType() != typeof(string))
                                            {
                                                if (Convert.ToInt32(stream["type"]) == 700) quality = "large";
                                            }
                                            else
                                            {
                                                // (appletv|iphone_wifi|360p|480p|540p|720p|1080p)
                                                string sTemp = Convert.ToString(stream["type"]);
                                                if (!string.IsNullOrEmpty(sTemp))
                                                {
                                                    sTemp = sTemp.ToLower();
                                                    // String types map as follows: "appletv" and "720p"
                                                    // to hd720, "iphone_wifi" and "480p" to medium,
                                                    // "1080p" to hd1080, "360p" to small, and "540p" to
                                                    // large; any other name leaves the quality empty.
                                                    if (sTemp == "appletv") quality = "hd720";
                                                    else if (sTemp == "iphone_wifi") quality = "medium";
                                                    else if (sTemp == "1080p") quality = "hd1080";
                                                    else if (sTemp == "720p") quality = "hd720";
                                                    else if (sTemp == "360p") quality = "small";
                                                    else if (sTemp == "480p") quality = "medium";
                                                    else if (sTemp == "540p") quality = "large";
                                                }
                                            }
                                        }
                                        if (stream.ContainsKey("_content") && stream["_content"] != null)
                                            playUrl = Convert.ToString(stream["_content"]);
                                        // A row is added only when both a known quality and a
                                        // "_content" address are present, so a stream typed "270p"
                                        // with an address is still dropped.
                                        if (!string.IsNullOrEmpty(quality) && !string.IsNullOrEmpty(playUrl))
                                            AddToDownloadTable(oTable, playUrl, "mp4", quality);
                                    }
                                }
                            }
                        }
                    }
                }
                // The title is scraped from the meta title tag, then the title element, then
                // og:title; each later pattern is tried only when the earlier ones found nothing,
                // and any match replaces the title taken from the init JSON.
                pattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                match = Regex.Match(strSource, pattern, RegexOptions.IgnoreCase);
                if (match == null || string.IsNullOrEmpty(match.Value))
                {
                    match = Regex.Match(strSource, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                }
                if (match == null || string.IsNullOrEmpty(match.Value))
                {
                    match = Regex.Match(strSource, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                }
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    sVideoTitle = match.Groups[1].Value;
                    Byte[] btemptitle = System.Text.Encoding.Default.GetBytes(sVideoTitle);
                    sVideoTitle = Encoding.UTF8.GetString(btemptitle);
                    sVideoTitle = DecodedUrl(sVideoTitle);
                    // Entities are decoded here as well as below, so doubly
                    // escaped titles such as "&amp;amp;" end up as "&".
                    sVideoTitle = HttpUtility.HtmlDecode(sVideoTitle);
                    sVideoTitle = sVideoTitle.Replace("|", string.Empty);
                    sVideoTitle = sVideoTitle.Trim();
                }
                if (!string.IsNullOrEmpty(sVideoTitle))
                {
                    // When no pattern matched, the title still comes from the init JSON, which
                    // gets the same byte re-read from Encoding.Default into UTF-8 as scraped
                    // titles do.
                    if (match == null || string.IsNullOrEmpty(match.Value) || match.Groups.Count <= 1)
                    {
                        Byte[] btemptitle = System.Text.Encoding.Default.GetBytes(sVideoTitle);
                        sVideoTitle = Encoding.UTF8.GetString(btemptitle);
                    }
                    // The decoded title is kept as the display title, and sTitle then has every
                    // invalid file-name character removed for use in the path.
                    sTitle = HttpUtility.HtmlDecode(sVideoTitle);
                    m_VideoTitle = sVideoTitle = sTitle;
                    string illegal = new string(Path.GetInvalidFileNameChars());
                    sTitle = Regex.Replace(sTitle, "[" + Regex.Escape(illegal) + "]", "");
                }
                //Thumbnail
                Match thumbMatch = thumbMatch = Regex.Match(strSource, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // Group 2 holds the og:image address, as in the first method.
                if (thumbMatch != null && !string.IsNullOrEmpty(thumbMatch.Value) && thumbMatch.Groups.Count > 2)
                    m_ImagePath = thumbMatch.Groups[2].ToString();
                // The choice of row from here on matches the first method, apart from how
                // requested qualities are grouped.
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string downloadurl = string.Empty;
                    string extension = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        if (oTable.Rows.Count == 1)
                        {
                            downloadurl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            // With one row, its address, quality and extension are used whatever
                            // quality was asked for.
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            extension = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            string sTemp = m_QualityWithoutSpace.ToLower();
                            // Requests from "8k" down to "hd720" look for an "hd720" row, and
                            // "large", "medium" and "small" all look for a "large" row; so a
                            // request for "small" returns nothing when only a "small" row exists
                            // and goes on to the QualityNotAvailable step.
                            if (sTemp == "8k" || sTemp == "4k" || sTemp == "highres" || sTemp == "hd1080" || sTemp == "hd720")
                                downloadurl = GetDownloadUrl(oTable, "hd720", ref extension);
                            else if (sTemp == "large" || sTemp == "medium" || sTemp == "small")
                                downloadurl = GetDownloadUrl(oTable, "large", ref extension);
                            else
                                downloadurl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extension);
                        }
                    }
                    // When no row fits and QualityNotAvailable has subscribers, the handler may
                    // pick another quality through the ref argument, which is then stripped of
                    // spaces and searched again.
                    if (string.IsNullOrEmpty(downloadurl) && QualityNotAvailable != null)
                    {
                        if (oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            downloadurl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref extension);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception exc = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, exc);
                            return;
                        }
                    }
                    // Still no address means the download is not started and an error is reported.
                    if (string.IsNullOrEmpty(downloadurl))
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        Exception exc = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                        DownloadErrorHandler(this, exc);
                        return;
                    }
                    // The path is folder, cleaned title, "_", quality and extension, so title
                    // "Clip", quality "hd720" and ".mp4" give "Clip_hd720.mp4" inside m_Location
                    // before GetUniqueFileName.
                    sTitle = Path.Combine(m_Location, (sTitle + "_" + m_QualityWithoutSpace + extension)).ToString();
                    sTitle = GetUniqueFileName(sTitle);
                    m_DownloadUrl = downloadurl;
                    // A stored file name is kept only when resuming; otherwise the new path is
                    // stored as both the current and the download file name.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                        m_FileName = m_DownloadFileName;
                    else
                        m_FileName = m_DownloadFileName = sTitle;
                    m_VideoTitle = sVideoTitle;
                    // The state becomes Downloading before SaveDetail, the started handler and
                    // Start run.
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sVideoTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    // Reached when neither the playlist route nor the REST route added any row.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception exc = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, exc);
                }
            }
            catch (Exception exc)
            {
                // Any failure after the page fetch is logged, with the method name as the
                // source, and reported.
                oErrorLog.Write("StartDownloadFlickr", exc.Message);
                // The state is set before DownloadErrorHandler runs so the handler sees
                // ErrorOccured, and SaveDetail then runs with that state.
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, exc);
                SaveDetail();
            }
        }
        #endregion
    }
}
