/*
 * Downloads a video in byte ranges on worker threads, runs an external merge tool, and finds a
 * download address either by scraping any page for media links or by walking one host's version
 * pages. Each worker thread appends successive, randomly sized ranges of its assigned part to a
 * part file. Every buffer it writes updates that thread's ThreadStateInfo, so the shared
 * m_ReceiveSize total and the progress events can be recomputed from lstThreadStateInfo. m_Cancel,
 * m_Pause and m_Stop are shared flags: any thread that sees cancel or pause sets m_Stop, and every
 * worker's loops check m_Stop. The two start methods collect candidate rows of URL, type and
 * quality label, then pick one row. That row goes to Start after the download fields are set and
 * saved, or to StartDownloadYoutube for a YouTube row; when nothing is found, they set the error
 * state and raise the error event.
 */
using System;
using System.IO;
using System.Net;
using System.Timers;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Data;
using System.Text;
using System.Web;
using System.Linq;
using System.Windows.Forms;


using Microsoft.Win32.TaskScheduler;

using System.Management;
using System.ServiceProcess;
using Control = System.Windows.Forms.Control;
using Task = System.Threading.Tasks.Task;
using TaskStatus = System.Threading.Tasks.TaskStatus;


namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Worker-thread entry point for one part. objArguments must be a ThreadStateInfo that
        /// gives the URL, the part file, the inclusive start and end byte offsets, and the bytes
        /// already received. The part is fetched as a series of ranged requests, each appended to
        /// the part file, until the next range would pass nEndpoint, a stop or error is seen, or
        /// the source is reported unavailable. Any exception is only logged, so the caller learns
        /// the outcome from the bExit, bErrorInner and nReceivedSize fields it left behind.
        /// </summary>
        private void DownloadWithThread(object objArguments)
        {
            try
            {
                // Worker threads do not inherit the UI culture, so it is set here so that resource
                // strings looked up on this thread use the program's chosen language.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Program.sLanguageCode);
                ThreadStateInfo process = (ThreadStateInfo)objArguments;
                HttpWebRequest req = null;
                WebResponse res = null;
                Stream resStream = null;
                Stream lstream = null;
                string sUrl = process.sDownloadUrl;
                string sFilePath = process.sPartFilePath;

                // Last byte offset of this part, inclusive, to match the HTTP Range form
                // bytes=start-end used for each request.
                long ncompletepointtemp = process.nEndpoint;

                long ncompletepointfordownload = 0;

                // nstartPointTemp keeps the part's base offset for good. The part file holds bytes
                // from this offset onward, so base plus file length is always the next byte still
                // to fetch.
                long nstartPointTemp = process.nStartpoint;
                long nstartPoint = process.nStartpoint;
                // Bytes this part already holds from an earlier run. Above zero means a resume.
                long nTotalFileDownloaded = process.nReceivedSize;
                bool bError = false;
                bool bNotAvailable = false;

                // The seed is the current millisecond, a value from 0 to 999, so threads started
                // in the same millisecond draw the same chunk sizes.
                Random random = new Random(DateTime.Now.Millisecond);
                // 1024 * 9840 is 10,076,160, and Next(1, 409600) adds 1 to 409,599, so each
                // request asks for between 10,076,161 and 10,485,759 bytes past its start.
                long chunckSize = 1024 * 9840 + random.Next(1, 1024 * 400);

                ncompletepointfordownload = nstartPoint + chunckSize;
                // On resume, the first range starts after the bytes already received. For example,
                // a part based at 5,000,000 with 1,200,000 received requests from 6,200,000
                // onward.
                if (nTotalFileDownloaded > 0)
                {
                    nstartPoint = nstartPointTemp + (Convert.ToInt64(process.nReceivedSize));
                    ncompletepointfordownload = nstartPoint + chunckSize;
                }

                // The last chunk of a part is clamped to the part's end offset. The check on
                // nstartPoint leaves the range unclamped when the start is already at or past the
                // end, and the while test then skips the loop.
                if (nstartPoint < ncompletepointtemp && ncompletepointfordownload > ncompletepointtemp)
                {
                    ncompletepointfordownload = ncompletepointtemp;
                }

                // Append mode positions the stream at the end of any existing part file, so
                // resumed bytes are kept, and lstream.Length counts both old and new bytes.
                // FileShare.None keeps any other opener out while this thread writes.
                lstream = new FileStream(sFilePath, FileMode.Append, FileAccess.Write, FileShare.None);
                // An initial progress report is sent before any new bytes arrive, so a resumed
                // download shows its saved percentage at once.
                m_Progress = Convert.ToInt32(m_ReceiveSize * 100 / m_FileSize);
                ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));
                Application.DoEvents();

                SaveDetail();
                // Worked trace for a part from 0 to 20,000,000 with a chunk of 10,100,000. The
                // first request is bytes 0-10,100,000, which is 10,100,001 bytes because the range
                // is inclusive. The next start is 10,100,001, and its end is clamped to
                // 20,000,000. After that the file length is 20,000,001, the next computed end lies
                // beyond 20,000,000 with no clamp, and the loop ends.
                while (ncompletepointfordownload <= ncompletepointtemp)
                {
                    // The buffer-size argument passed as 0 makes the callee set nReceivedSize to
                    // the part file's length alone. req, res and resStream are passed by value, so
                    // these locals stay null whatever the callee does.
                    DownloadFileWithRangeAndThread(sUrl, req, nTotalFileDownloaded, process.nEndpoint, nstartPoint, ncompletepointfordownload, res, resStream, lstream, 0, ref bError, ref process);
                    // The non-short-circuit | evaluates both flags. Setting the shared m_Stop also
                    // ends the read loops of the other worker threads.
                    if (m_Cancel | m_Pause)
                    {
                        m_Stop = true;
                    }
                    if (m_Stop || bError)
                    {
                        break;
                    }

                    // The next range start is derived from the bytes actually on disk, not from
                    // the planned chunk end. A response that returned fewer bytes than requested
                    // is therefore continued from where it really stopped.
                    nstartPoint = nstartPointTemp + (lstream.Length);
                    chunckSize = 1024 * 9840 + random.Next(1, 1024 * 400);
                    ncompletepointfordownload = nstartPoint + chunckSize;

                    if (nstartPoint < ncompletepointtemp && ncompletepointfordownload > ncompletepointtemp)
                    {
                        ncompletepointfordownload = ncompletepointtemp;
                    }
                    // Availability is checked only between chunks here. Inside a chunk, the callee
                    // checks it only when a progress report fires.
                    if (CheckNotAvailable())
                    {
                        bNotAvailable = true;
                        break;
                    }
                }
                // Recomputes the shared total from every thread's last nReceivedSize, so the
                // figure is current when this thread ends, whatever the other threads were doing.
                m_ReceiveSize = 0;
                for (int i1 = 0; i1 < lstThreadStateInfo.Count; i1++)
                {
                    m_ReceiveSize += lstThreadStateInfo[i1].nReceivedSize;
                }
                // Flags for the coordinating code: bExit marks that the source became unavailable,
                // and bErrorInner marks that a request failed. A clean finish or a user stop
                // leaves both unchanged.
                if (bNotAvailable)
                {
                    process.bExit = bNotAvailable;
                }

                if (bError)
                {
                    process.bErrorInner = bError;
                }
                if (lstream != null)
                {
                    lstream.Close();
                    lstream.Dispose();
                    lstream = null;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DownloadWithThread", ex.Message);
            }
        }

        /// <summary>
        /// Runs one ranged GET for nStartPoint to nEndPoint and copies the body into localStream in
        /// 16 KB reads. After each read it updates oThreadStateInfo.nReceivedSize and the shared
        /// total, and raises a throttled progress event. Any failure in building, sending or
        /// reading the request is logged and reported through bError, and the finally block always
        /// closes the response. nTotalFileDownloaded is added to the part file length to form
        /// nReceivedSize.
        /// </summary>
        private void DownloadFileWithRangeAndThread(string sTempUrl, HttpWebRequest req, long nFileDownloaded, long fileSize, long nStartPoint, long nEndPoint, WebResponse res, Stream resStream, Stream localStream, long nTotalFileDownloaded, ref bool bError, ref ThreadStateInfo oThreadStateInfo)
        {
            try
            {
                req = (HttpWebRequest)WebRequest.Create(sTempUrl);
                // Each request starts with an empty cookie container. This container is replaced
                // below when site login is in use.
                req.CookieContainer = new CookieContainer();
                req.UserAgent = oThreadStateInfo.sUserAgent;
                if (m_UseProxy)
                {
                    // The proxy comes from the shared m_Address and m_Port settings. A null Proxy
                    // turns off the system default proxy, so the request goes direct.
                    WebProxy oWebProxy = new WebProxy(m_Address, m_Port);
                    req.Proxy = oWebProxy;
                }
                else
                {
                    req.Proxy = null;
                }

                // nFileDownloaded is the received count taken when the thread started, and
                // fileSize here is the part's end offset. When the count is not below that offset,
                // no Range header is sent and the server returns the whole resource.
                if (nFileDownloaded < fileSize)
                {
                    //Adding range headers is done through reflection
                    MethodInfo m = typeof(WebHeaderCollection).GetMethod("AddWithoutValidate", BindingFlags.Instance | BindingFlags.NonPublic);
                    // HttpWebRequest treats Range as a restricted header, so Headers.Add would
                    // throw. The non-public AddWithoutValidate method writes the header while
                    // skipping that check. The range is inclusive at both ends.
                    m.Invoke(req.Headers, new object[] { "Range", string.Format("bytes={0}-{1}", nStartPoint, nEndPoint) });
                }
                req.Credentials = CredentialCache.DefaultCredentials;

                if (m_UseSiteLogin)
                {
                    // With site login on, the logged-in session's cookies replace the fresh
                    // container, so ranged requests carry the same session.
                    req.CookieContainer = Program.oYoutube.Cookies;
                }

                string shere = Program.DoNotUnEscape(req.Address);

                res = req.GetResponse();
                resStream = res.GetResponseStream();
                int size = 0;
                byte[] range = new byte[16384];
                double nTemp = 0;

                // Read returns 0 only at the end of the body, so the loop writes every byte the
                // server sends, whether or not that matches the requested range length.
                while ((size = resStream.Read(range, 0, range.Length)) > 0)
                {
                    localStream.Write(range, 0, size);
                    // Because localStream was opened for append, its Length is the whole part file
                    // size, old bytes included, not just the bytes from this request.
                    oThreadStateInfo.nReceivedSize = nTotalFileDownloaded + localStream.Length;
                    m_ReceiveSize = 0;
                    // lstThreadStateInfo is shared by all workers, so the total is re-summed after
                    // every buffer from each thread's latest count.
                    for (int i = 0; i < lstThreadStateInfo.Count; i++)
                    {
                        m_ReceiveSize += lstThreadStateInfo[i].nReceivedSize;
                    }
                    double nlocal = m_ReceiveSize * 100d / m_FileSize;
                    int nPercent = Convert.ToInt32(m_ReceiveSize * 100 / m_FileSize);

                    // Progress events fire only when the percentage has grown by more than 0.1
                    // since the last event. For a 100 MB file that is about every 100 KB, or
                    // roughly seven 16 KB reads.
                    if (nlocal - nTemp > 0.1)
                    {
                        nTemp = nlocal;
                        m_Progress = nPercent;

                        // For adaptive formats, the reported percentage is held at 99 even when
                        // all bytes have arrived.
                        if (m_AdaptiveFmt && m_Progress > 99)
                        {
                            m_Progress = 99;
                        }
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));

                        if (CheckNotAvailable())
                        {
                            break;
                        }
                    }
                    if (m_Cancel | m_Pause)
                    {
                        m_Stop = true;
                    }
                    // m_Stop may also have been set by another worker thread, so checking it here
                    // stops this request as soon as any thread saw cancel or pause.
                    if (m_Stop)
                    {
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DownloadFileWithRangeAndThread", ex.Message);
                bError = true;
            }
            finally
            {
                // The response and its stream are closed here so the connection is released. The
                // null assignments affect only local copies.
                if (resStream != null)
                {
                    resStream.Close();
                    resStream = null;
                }
                if (res != null)
                {
                    res.Close();
                    res = null;
                }
                if (req != null)
                {
                    req = null;
                }

            }

        }

        /// <summary>
        /// Starts the executable at sFFMPEGPath with sParams, with no window, no error dialog and
        /// no shell, then blocks the calling thread until it exits. The result is recorded by
        /// oProcess_Exited through bMergingCompleted or the error state, not returned. A failure to
        /// start is only logged.
        /// </summary>
        private void CombineFile(string sParams, string sFFMPEGPath)
        {
            try
            {
                Application.DoEvents();
                ProcessStartInfo oProcessStartInfo = new ProcessStartInfo(sFFMPEGPath);
                oProcessStartInfo.Arguments = sParams;
                oProcessStartInfo.CreateNoWindow = true;
                oProcessStartInfo.ErrorDialog = false;
                oProcessStartInfo.UseShellExecute = false;

                // EnableRaisingEvents must be true for the Exited event to be raised.
                Process oProcess = new Process() { StartInfo = oProcessStartInfo, EnableRaisingEvents = true };
                oProcess.Exited += new EventHandler(oProcess_Exited);
                oProcess.Start();
                oProcess.WaitForExit();
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("CombineFile", ex.Message);
            }

        }

        /// <summary>
        /// Exit code 0 marks the merge as completed. Any other code sets the download state to
        /// ErrorOccured. Reading ExitCode needs the process to have exited, which is true when
        /// Exited fires.
        /// </summary>
        void oProcess_Exited(object sender, EventArgs e)
        {
            try
            {
                if (((Process)sender).ExitCode == 0)
                {
                    bMergingCompleted = true;
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oProcess_Exited", ex.Message);
            }
        }

        /// <summary>
        /// Handles a page URL that no dedicated handler claimed. When m_tryUnknown is false, it
        /// passes the URL to StartHelperDownload. Otherwise it fetches the page and collects
        /// candidates in a schema-only copy of oTable. A direct download yields one row from the
        /// returned type text. A page yields media links found in quoted strings plus YouTube embed
        /// links rewritten as watch URLs. The first candidate then either starts the transfer or is
        /// handed to StartDownloadYoutube.
        /// </summary>
        private void StartDownloadUnknown()
        {
            if (!ShouldContinue())
            {
                return;
            }
            if (CheckNotAvailable())
            {
                return;
            }
            if (m_tryUnknown)
            {
                string sVideoTitle = string.Empty;
                string sNormalVideoTitle = string.Empty;
                // DataTable.Clone copies the columns but no rows. Candidates are therefore
                // gathered apart from oTable's contents, and rows are read by position: URL, type,
                // then quality.
                DataTable oTableNew = oTable.Clone();
                try
                {
                    CookieContainer oCookieContainer = null;
                    oCookieContainer = new CookieContainer();
                    // The fresh container is also stored at class level before the page is
                    // fetched, replacing any container from an earlier run.
                    oCookieContainerClassLevel = oCookieContainer;
                    string sHTML = GetStringFromUrl(m_Videourl, "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0");
                    if (bDirectDownload)
                    {
                        string sType = "mp4";
                        if (!string.IsNullOrEmpty(sHTML))
                        {
                            // The returned text is split on '/' as a type/subtype pair. A first
                            // part containing "audio" gives mp3. Exactly two parts give the
                            // subtype, so "video/webm" gives webm. Anything else keeps mp4.
                            string[] s = sHTML.Split(new string[] { "/" }, StringSplitOptions.None);
                            if (s.Length > 0 && s[0].Contains("audio"))
                            {
                                sType = "mp3";
                            }
                            else if (s.Length == 2)
                            {
                                sType = s[1];
                            }
                        }
                        AddToDownloadTable(oTableNew, m_Videourl, sType, "large");
                        // No page title exists in this case, so the URL itself becomes the title.
                        // The file name form has the characters invalid in file names removed.
                        sVideoTitle = m_Videourl;
                        if (!string.IsNullOrEmpty(sVideoTitle))
                        {
                            sNormalVideoTitle = HttpUtility.HtmlDecode(sVideoTitle);
                            m_VideoTitle = sVideoTitle = sNormalVideoTitle;
                            string sInvalid = new string(Path.GetInvalidFileNameChars());
                            sNormalVideoTitle = Regex.Replace(sNormalVideoTitle, "[" + Regex.Escape(sInvalid) + "]", "");
                        }
                    }
                    else if (!string.IsNullOrEmpty(sHTML))
                    {
                        string sManyhtml = null;
                        MatchCollection coll = null;
                        // The broad token scan below runs only when the page text contains at
                        // least one of the listed extensions.
                        if (sHTML.Contains(".mp4") | sHTML.Contains(".avi") | sHTML.Contains(".flv") | sHTML.Contains(".webm") | sHTML.Contains(".wmv") | sHTML.Contains(".mp3") | sHTML.Contains(".3gp"))
                        {
                            // Each match is a run of non-space characters containing an extension,
                            // together with whatever follows up to the next whitespace. Group 2
                            // holds that run without its leading whitespace.
                            sManyhtml = @"([\s]{0,})(\S*?(\.mp4|\.avi|\.flv|\.webm|\.wmv|\.mp3|\.3gp).*?\s)";
                            coll = Regex.Matches(sHTML, sManyhtml, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            for (int i = 0; i < coll.Count; i++)
                            {
                                Match match = coll[i];
                                if (match != null && !string.IsNullOrEmpty(match.Value))
                                {
                                    if (match.Groups.Count > 1)
                                    {
                                        string shtml = match.Groups[2].Value;
                                        // Each token is searched twice, once for double-quoted and
                                        // once for single-quoted strings, because attribute and
                                        // script values use either quote.
                                        sManyhtml = "\"(.*?)\"";
                                        GetUrlFromMatchedCollection(shtml, sManyhtml, oTableNew);
                                        sManyhtml = "'(.*?)'";
                                        GetUrlFromMatchedCollection(shtml, sManyhtml, oTableNew);
                                    }
                                }
                            }
                        }
                        // The three alternatives capture a youtube.com address in double quotes,
                        // in single quotes, or ended by a space. Only one of the groups 1 to 3 is
                        // filled per match, and the code below takes the first non-empty one.
                        sManyhtml = "\"([\\S]+youtube\\.com.*?)\"|'([\\S]+youtube\\.com.*?)'|([\\S]+youtube\\.com.*?)[ ]";
                        coll = Regex.Matches(sHTML, sManyhtml, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        foreach (Match matchz in coll)
                        {
                            if (matchz != null && !string.IsNullOrEmpty(matchz.Value))
                            {
                                if (matchz.Groups.Count > 1)
                                {
                                    string smatchz = matchz.Groups[1].Value;
                                    if (string.IsNullOrEmpty(smatchz) && matchz.Groups.Count > 2)
                                    {
                                        smatchz = matchz.Groups[2].Value;
                                        if (matchz.Groups.Count > 3 && string.IsNullOrEmpty(smatchz))
                                        {
                                            smatchz = matchz.Groups[3].Value;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(smatchz))
                                    {
                                        // The video id is taken from after "embed/" or "v/" up to
                                        // a '?' or the end of the string.
                                        string strEmbededInYoutubeURLRegPat = @"(embed/|v/)(.*?)(\?|$)";
                                        string sembededYoutubeValue = string.Empty;
                                        Match matchZed = Regex.Match(smatchz, strEmbededInYoutubeURLRegPat, RegexOptions.IgnoreCase);
                                        if (matchZed != null && !string.IsNullOrEmpty(matchZed.Value) && matchZed.Groups.Count > 2)
                                        {
                                            sembededYoutubeValue = matchZed.Groups[2].Value;
                                            // The id is accepted only if removing every character
                                            // in the class leaves nothing, so an id with other
                                            // characters, such as a '&' or '/', is skipped.
                                            if (string.IsNullOrEmpty(Regex.Replace(sembededYoutubeValue, "[a-zA-z0-9_-]", "")))
                                            {
                                                string sNewYoutubeURL = "https://www.youtube.com/watch?v=" + sembededYoutubeValue;
                                                // The type "youtube" marks the row so that it is
                                                // later routed to StartDownloadYoutube rather than
                                                // downloaded directly.
                                                AddToDownloadTable(oTableNew, sNewYoutubeURL, "youtube", "large");
                                            }

                                        }
                                    }
                                }
                            }
                        }
                        // The title is extracted only when at least one candidate was found, since
                        // without one the error path below needs no title.
                        if (oTableNew.Rows.Count > 0)
                        {
                            // The title is looked up in order: meta name="title", meta
                            // property="title", the title element, then og:title by name and by
                            // property. The first pattern that matches wins.
                            string pattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                            Match match = Regex.Match(sHTML, pattern, RegexOptions.IgnoreCase);
                            if (match == null || string.IsNullOrEmpty(match.Value))
                            {
                                match = Regex.Match(sHTML, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                            }
                            if (match == null || string.IsNullOrEmpty(match.Value))
                            {
                                match = Regex.Match(sHTML, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                            }
                            if (match == null || string.IsNullOrEmpty(match.Value))
                            {
                                match = Regex.Match(sHTML, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                            }
                            if (match == null || string.IsNullOrEmpty(match.Value))
                            {
                                match = Regex.Match(sHTML, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                            }
                            if (match != null && !string.IsNullOrEmpty(match.Value))
                            {
                                if (match.Groups.Count > 1)
                                {
                                    sVideoTitle = match.Groups[1].Value;
                                    // The matched text is turned into bytes in the system default
                                    // code page and read back as UTF-8. This re-reads UTF-8 bytes
                                    // that were decoded with the default code page, before URL and
                                    // HTML decoding.
                                    byte[] bytes = Encoding.Default.GetBytes(sVideoTitle);
                                    sVideoTitle = Encoding.UTF8.GetString(bytes);
                                    sVideoTitle = DecodedUrl(sVideoTitle);
                                    sVideoTitle = HttpUtility.HtmlDecode(sVideoTitle);
                                    // '|' is removed before the file name is built, as is any
                                    // whitespace left at the ends.
                                    sVideoTitle = sVideoTitle.Replace("|", string.Empty);
                                    sVideoTitle = sVideoTitle.Trim();
                                }
                            }
                            if (string.IsNullOrEmpty(sVideoTitle))
                            {
                                sVideoTitle = m_Videourl;
                            }
                            if (!string.IsNullOrEmpty(sVideoTitle))
                            {
                                sNormalVideoTitle = HttpUtility.HtmlDecode(sVideoTitle);
                                m_VideoTitle = sVideoTitle = sNormalVideoTitle;
                                string sInvalid = new string(Path.GetInvalidFileNameChars());
                                sNormalVideoTitle = Regex.Replace(sNormalVideoTitle, "[" + Regex.Escape(sInvalid) + "]", "");
                            }
                        }
                    }
                    // Only the first row is used for this download. A type column of "youtube"
                    // becomes ".youtube" here and selects the YouTube path.
                    if (oTableNew.Rows.Count > 0)
                    {
                        string smaburl = string.Empty;
                        string stype = string.Empty;
                        // The title is kept before it is turned into a full path, so the
                        // candidates listener receives the bare title.
                        string sNormalTitleSecondly = sNormalVideoTitle;
                        smaburl = Convert.ToString(oTableNew.Rows[0].ItemArray[0]);
                        stype = "." + Convert.ToString(oTableNew.Rows[0].ItemArray[1]);
                        if (stype == ".youtube")
                        {
                            StartDownloadYoutube(smaburl);
                        }
                        else
                        {
                            m_QualityWithoutSpace = Convert.ToString(oTableNew.Rows[0].ItemArray[2]);
                            // The file name is built as location/title_quality.ext, and
                            // GetUniqueFileName is applied to it.
                            sNormalVideoTitle = Path.Combine(m_Location, sNormalVideoTitle + "_" + m_QualityWithoutSpace + stype);
                            sNormalVideoTitle = GetUniqueFileName(sNormalVideoTitle);
                            m_DownloadUrl = smaburl;
                            // When resuming with a known file name, that name is reused so the
                            // existing partial data is continued. Otherwise the new unique name is
                            // stored in both m_FileName and m_DownloadFileName.
                            if ((!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume))
                            {
                                m_FileName = m_DownloadFileName;
                            }
                            else
                            {
                                m_FileName = m_DownloadFileName = sNormalVideoTitle;
                            }
                            m_VideoTitle = sVideoTitle;
                            m_DownloadState = enumDownloadState.Downloading;
                            // SaveDetail runs after the state becomes Downloading and before the
                            // started event and Start, so the saved record already names the file
                            // being written.
                            SaveDetail();
                            DownloadStartedHandler(this, sVideoTitle, m_ImagePath);
                            Start();
                        }
                        // Extra candidates are offered only for a fresh download with more than
                        // one row and a listener attached. A resumed download never raises this
                        // event.
                        if ((CheckForMoreFiles != null) && (oTableNew.Rows.Count > 1) && !m_Resume)
                        {
                            CheckForMoreFilesHandler(this, oTableNew, sNormalTitleSecondly);
                        }
                    }
                    else
                    {
                        m_DownloadState = enumDownloadState.ErrorOccured;
                        Exception oEr = null;
                        // An error already stored in oErrorObj is reported in preference to the
                        // generic not-supported message.
                        if (oErrorObj != null)
                        {
                            oEr = oErrorObj;
                        }
                        else
                        {
                            oEr = new Exception(GetCultureSpecificResourceString("VideoDownload_NotSupported"));
                        }
                        DownloadErrorHandler(this, oEr);
                        SaveDetail();
                    }
                }
                catch (Exception ex)
                {
                    oErrorLog.Write("StartDownloadUnknown", ex.Message);
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    DownloadErrorHandler(this, ex);
                    SaveDetail();
                }
            }
            else
            {
                StartHelperDownload(m_Videourl, false);
            }
        }

        /// <summary>
        /// Scans sPath with sPattern, a quoted-string pattern whose group 1 is the quoted text, and
        /// keeps values that contain a media extension. Each kept value is made absolute against
        /// m_Videourl and unescaped, then checked again for an extension followed by a quote,
        /// slash, '?' or end of line. It is added to oTable unless that URL is already present. Any
        /// exception, including a non-absolute m_Videourl, is logged and ends the scan.
        /// </summary>
        private void GetUrlFromMatchedCollection(string sPath, string sPattern, DataTable oTable)
        {
            try
            {
                // Regex.Matches is built once from the caller's pattern, so reassigning sPattern
                // inside the loop does not change which matches are enumerated.
                foreach (Match mainMatch in Regex.Matches(sPath, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline))
                {
                    if (mainMatch != null && !string.IsNullOrEmpty(mainMatch.Value))
                    {
                        if (mainMatch.Groups.Count > 1)
                        {
                            sPattern = @"((\.mp4)|(\.avi)|(\.flv)|(\.webm)|(\.wmv)|(\.mp3)|(\.3gp))";
                            string mainMatched = mainMatch.Groups[1].Value;
                            Match match = Regex.Match(mainMatched, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            if (match != null && !string.IsNullOrEmpty(match.Value))
                            {
                                if (match.Groups.Count > 1)
                                {
                                    string matched = mainMatched;
                                    // The lowercased copy is used only for the prefix tests, so
                                    // matched keeps its original letter case in the added URL.
                                    string trimMatched = matched;
                                    if (!string.IsNullOrEmpty(trimMatched))
                                    {
                                        trimMatched = trimMatched.ToLower();
                                        Uri uri = new Uri(m_Videourl);
                                        // A value starting with "http" already covers "https", so
                                        // only values with neither prefix are resolved against the
                                        // page URL.
                                        if (!trimMatched.StartsWith("http") && !trimMatched.StartsWith("https"))
                                        {
                                            // A protocol-relative value such as "//host/clip.mp4"
                                            // takes the page's scheme.
                                            if (trimMatched.StartsWith("//"))
                                            {
                                                matched = uri.Scheme + ":" + matched;
                                            }
                                            else if (trimMatched.StartsWith("/"))
                                            {
                                                // A root-relative value such as "/media/clip.mp4"
                                                // takes the page's scheme and authority, including
                                                // any port.
                                                matched = uri.Scheme + "://" + uri.Authority + matched;
                                            }
                                            else
                                            {
                                                // Any other value is treated as relative to the
                                                // page's directory. For example, a page ending in
                                                // /dir/page.html and the value v/clip.mp4 give
                                                // .../dir/v/clip.mp4.
                                                if (m_Videourl.EndsWith("/"))
                                                    matched = Path.Combine(m_Videourl, matched);
                                                else
                                                    matched = m_Videourl.Substring(0, m_Videourl.LastIndexOf("/") + 1) + matched;
                                            }
                                        }
                                        // Percent-escapes are decoded, and JSON-style "\/"
                                        // sequences become plain slashes, so links taken from
                                        // script text come out as normal URLs.
                                        string tempVal = System.Uri.UnescapeDataString(matched).Replace(@"\/", "/");
                                        matched = tempVal;
                                        string strRegPattern = @"((\.mp4)|(\.avi)|(\.flv)|(\.webm)|(\.wmv)|(\.mp3)|(\.3gp))(""|'|/|\?|$)";
                                        // The stricter recheck needs the extension to be followed
                                        // by a quote, apostrophe, slash, '?' or line end. Values
                                        // where the extension is only part of a longer word are
                                        // dropped.
                                        Match matchTempCheckAgain = Regex.Match(tempVal, strRegPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                        if (matchTempCheckAgain != null && !string.IsNullOrEmpty(matchTempCheckAgain.Value))
                                        {
                                            // The extension comes from the first extension found
                                            // in the raw quoted value, not from the recheck, and
                                            // is stored without its leading dot.
                                            string ext = match.Groups[1].Value;
                                            // The quotes are doubled because DataTable.Select
                                            // expressions use single-quoted string literals.
                                            // Matching a URL that is already in the table prevents
                                            // duplicate rows.
                                            if (oTable.Select("DownloadUrl='" + matched.Replace("'", "''") + "'").Length == 0)
                                            {
                                                if (ext.StartsWith("."))
                                                {
                                                    ext = ext.Substring(1);
                                                }
                                                AddToDownloadTable(oTable, matched, ext, "large");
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
                oErrorLog.Write("GetUrlFromMatchedCollection", ex.Message);
            }
        }

        /// <summary>
        /// Resolves a download for one host's page addresses. The id taken from the URL is used to
        /// fetch the host's list of versions. Each download_video(...) call in that list is
        /// followed to a download page, and its first media link is added to oTable with a quality
        /// label taken from the second argument. The title and thumbnail come from the original
        /// page. A row is then chosen by the requested quality, and the download is started or an
        /// error is raised.
        /// </summary>
        private void StartDownloadTheVideo()
        {
            if (!ShouldContinue())
            {
                return;
            }
            string sVideoTitle = string.Empty;
            string sNormalVideoTitle = string.Empty;
            try
            {

                string sHTML = GetStringFromUrl(m_Videourl, string.Empty);
                if (!string.IsNullOrEmpty(sHTML))
                {
                    // The id is the first word after the host name in the page URL, made of word
                    // characters and spaces.
                    string sPattern = @"thevideo\.me/\b([\w ]+)\b";

                    Match match = Regex.Match(m_Videourl, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                    if (match != null && !string.IsNullOrEmpty(match.Value))
                    {
                        if (match.Groups.Count > 1)
                        {
                            string sVideoID = match.Groups[1].Value;
                            string sOtherURL = string.Format("http://thevideo.me/download/getversions/{0}", sVideoID);
                            string sHTMLX = GetStringFromUrl(sOtherURL, "Mozilla/5.0 (Windows NT 5.1; rv:26.0) Gecko/20100101 Firefox/26.0");
                            sPattern = @"download_video\((.*?)\)";
                            foreach (Match mainMatch in Regex.Matches(sHTMLX, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline))
                            {
                                if (mainMatch != null && !string.IsNullOrEmpty(mainMatch.Value))
                                {
                                    if (mainMatch.Groups.Count > 1)
                                    {
                                        string matchValue = mainMatch.Groups[1].Value;
                                        if (!string.IsNullOrEmpty(matchValue))
                                        {
                                            // Only the first three comma-separated arguments are
                                            // used, each trimmed of spaces and quote characters.
                                            // Calls with fewer than three arguments are skipped.
                                            string[] spartValue = matchValue.Split(new string[] { ",", }, StringSplitOptions.None);
                                            if (spartValue.Length > 2)
                                            {
                                                string str1 = spartValue[0].Trim(new char[] { ' ', '\'', '"' });
                                                string str2 = spartValue[1].Trim(new char[] { ' ', '\'', '"' });
                                                string str3 = spartValue[2].Trim(new char[] { ' ', '\'', '"' });

                                                string sCheckUrl = string.Format("http://thevideo.me/download/{0}/{1}/{2}", str1, str2, str3);
                                                string sTheHTML = GetStringFromUrl(sCheckUrl, "Mozilla/5.0 (Windows NT 5.1; rv:26.0) Gecko/20100101 Firefox/26.0");
                                                string squalityWithoutSpace = "large";

                                                // The second argument selects the label: "h" gives
                                                // hd720, "l" gives medium, and any other value gives
                                                // large.
                                                if (str2 == "h")
                                                {
                                                    squalityWithoutSpace = "hd720";
                                                }
                                                else if (str2 == "l")
                                                {
                                                    squalityWithoutSpace = "medium";
                                                }
                                                // Only the first href ending in a listed video
                                                // extension is taken from each download page. The
                                                // row type is always mp4, whatever extension
                                                // matched.
                                                sPattern = @"href=""\b([^""]+?(\.mp4|\.avi|\.flv|\.webm|\.wmv)[^""]*)""";
                                                Match rmatch = Regex.Match(sTheHTML, sPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                                if (rmatch != null && !string.IsNullOrEmpty(rmatch.Value) && rmatch.Groups.Count > 1)
                                                {
                                                    string rstrValue = rmatch.Groups[1].Value;
                                                    AddToDownloadTable(oTable, rstrValue, "mp4", squalityWithoutSpace);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The title lookup order and clean-up steps match those in
                    // StartDownloadUnknown, so the same page yields the same file name on either
                    // path.
                    string pattern = "<meta name=\"title\" content=\"(.*?)\"[ ]{0,}>";
                    Match mat = Regex.Match(sHTML, pattern, RegexOptions.IgnoreCase);
                    if (mat == null || string.IsNullOrEmpty(mat.Value))
                    {
                        mat = Regex.Match(sHTML, "<meta property=\"title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (mat == null || string.IsNullOrEmpty(mat.Value))
                    {
                        mat = Regex.Match(sHTML, "<title>(.*?)</title>", RegexOptions.IgnoreCase);
                    }
                    if (mat == null || string.IsNullOrEmpty(mat.Value))
                    {
                        mat = Regex.Match(sHTML, "<meta name=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (mat == null || string.IsNullOrEmpty(mat.Value))
                    {
                        mat = Regex.Match(sHTML, "<meta property=\"og:title\" content=\"(.*?)\"[ ]{0,}>", RegexOptions.IgnoreCase);
                    }
                    if (mat != null && !string.IsNullOrEmpty(mat.Value))
                    {
                        if (mat.Groups.Count > 1)
                        {
                            sVideoTitle = mat.Groups[1].Value;
                            byte[] bytes = Encoding.Default.GetBytes(sVideoTitle);
                            sVideoTitle = Encoding.UTF8.GetString(bytes);
                            sVideoTitle = DecodedUrl(sVideoTitle);
                            sVideoTitle = HttpUtility.HtmlDecode(sVideoTitle);
                            sVideoTitle = sVideoTitle.Replace("|", string.Empty);
                            sVideoTitle = sVideoTitle.Trim();
                        }
                    }
                    if (!string.IsNullOrEmpty(sVideoTitle))
                    {
                        sNormalVideoTitle = HttpUtility.HtmlDecode(sVideoTitle);
                        m_VideoTitle = sVideoTitle = sNormalVideoTitle;
                        string sInvalid = new string(Path.GetInvalidFileNameChars());
                        sNormalVideoTitle = Regex.Replace(sNormalVideoTitle, "[" + Regex.Escape(sInvalid) + "]", "");
                    }
                    Match matchOld;
                    // og:image is matched with either a property or a name attribute. Group 1 is
                    // that attribute word, so the image URL is in group 2.
                    matchOld = mat = Regex.Match(sHTML, "<meta\\ (property|name)=\"og:image\"\\ content=\"(.*?)\"", RegexOptions.IgnoreCase);
                    if (mat != null && !string.IsNullOrEmpty(mat.Value))
                    {
                        if (mat.Groups.Count > 2)
                        {
                            m_ImagePath = mat.Groups[2].ToString();
                        }
                    }
                }
                if (oTable.Rows.Count > 0)
                {
                    // When no quality label is set yet, the requested m_Quality with its spaces
                    // removed is used, for example "hd 720" becomes "hd720".
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string sMabUrl = string.Empty;
                    string stype = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With a single row, that row's own quality and type are used whatever was
                        // requested.
                        if (oTable.Rows.Count == 1)
                        {
                            sMabUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            stype = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            // This path only produces hd720, large and medium labels, so higher
                            // requests fall back to hd720, and small falls back to medium. Any
                            // other label is passed to GetDownloadUrl unchanged, which also fills
                            // stype.
                            string sLQ = m_QualityWithoutSpace.ToLower();
                            if (sLQ == "8k" || sLQ == "4k" || sLQ == "highres" || sLQ == "hd1080" || sLQ == "hd720")
                            {
                                sMabUrl = GetDownloadUrl(oTable, "hd720", ref stype);
                            }
                            else if (sLQ == "large")
                            {
                                sMabUrl = GetDownloadUrl(oTable, "large", ref stype);
                            }
                            else if (sLQ == "medium" || sLQ == "small")
                            {
                                sMabUrl = GetDownloadUrl(oTable, "medium", ref stype);
                            }
                            else
                            {
                                sMabUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref stype);
                            }
                        }
                    }
                    // When the requested quality is missing, the listener may pick another label
                    // through the ref parameter. With no QualityNotAvailable listener, an error is
                    // reported instead.
                    if (string.IsNullOrEmpty(sMabUrl))
                    {
                        if (QualityNotAvailable != null && oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);
                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            sMabUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref stype);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception oAgain = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, oAgain);
                            SaveDetail();
                            return;
                        }
                    }
                    // The path, resume and start steps match those in StartDownloadUnknown: a
                    // unique title_quality.ext name, reuse of the saved name when resuming, then
                    // saving, the started event and Start.
                    sNormalVideoTitle = Path.Combine(m_Location, sNormalVideoTitle + "_" + m_QualityWithoutSpace + stype);
                    sNormalVideoTitle = GetUniqueFileName(sNormalVideoTitle);
                    m_DownloadUrl = sMabUrl;
                    if ((!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume))
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sNormalVideoTitle;
                    }
                    m_VideoTitle = sVideoTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sVideoTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    // An empty oTable after scraping, including when the first page came back
                    // empty, is reported as a general download error.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oEr = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oEr);
                }

            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadTheVideo", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
    }
}
