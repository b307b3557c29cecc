using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

using System.Web;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// This records a live stream by numbered segments. oArguments holds the page URL, a
        /// dictionary from sequence to segment URL, the highest known sequence, and a format string
        /// for later segment URLs. Parts are saved as temp files named by sequence and then merged
        /// into m_FileName.
        /// </summary>
        private void DoWorkMultipartVideoLivePandora(object objArguments)
        {
            // A value of -1 means not yet started. The counters are set to 0 so progress reporting
            // starts from zero.
            if (m_CurrentPart == -1)
            {
                m_CurrentPart = 0;
            }
            if (m_TotalParts == -1)
            {
                m_TotalParts = 0;
            }

            List<object> oArguments = (List<object>)objArguments;
            string URL = (string)oArguments[0];

            // sIndexRandom is appended to the random name so the temp folder gets its own name.
            string sRandom = Program.GetRandomFolderName() + sIndexRandom;

            string sTempFolder = Path.Combine(m_Location, sRandom);
            string sParts = (string)oArguments[3];
            if (!Directory.Exists(sTempFolder))
                Directory.CreateDirectory(sTempFolder);

            bool bError = false;
            bool bErrorFromCatch = false;
            try
            {
                Dictionary<int, string> oVideoUrls = (Dictionary<int, string>)oArguments[1];
                Dictionary<int, string> oVideoUrlsTemp = new Dictionary<int, string>();

                int iMaxSequence = (int)oArguments[2];
                int iCurrentSequence = iMaxSequence;
                // On resume, downloading continues at the saved sequence if this URL list still
                // holds it. If not, the saved position is stale, so a new unique output name is
                // chosen to avoid overwriting the earlier file.
                if (m_CurrentSequence != -1)
                {
                    if (oVideoUrls.ContainsKey(m_CurrentSequence))
                    {
                        iCurrentSequence = m_CurrentSequence;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = GetUniqueFileName(m_FileName);
                    }
                }
                // Only the known URLs from the start sequence to iMaxSequence are queued, and gaps
                // are skipped. m_TotalParts then counts just this first batch.
                for (int iSequence = iCurrentSequence; iSequence <= iMaxSequence; iSequence++)
                {
                    if (oVideoUrls.ContainsKey(iSequence))
                        oVideoUrlsTemp.Add(iSequence, oVideoUrls[iSequence]);
                }
                string sTextForCombine = string.Empty;
                string sTextForCombineWithOld = string.Empty;
                string sCombinedFile = Path.Combine(sTempFolder, "combined.mp4");
                string sOldFile = string.Empty;

                m_TotalParts = oVideoUrlsTemp.Count;
                List<int> oSequences = new List<int>(oVideoUrlsTemp.Keys);
                if (m_Resume)
                {
                    // The partly merged output from a previous run is moved into the temp folder.
                    // Its size seeds the received-byte counter, and it is listed first in the
                    // second concat list so new parts get appended after it.
                    if (File.Exists(m_FileName))
                    {
                        FileInfo fileInfo = new FileInfo(m_FileName);
                        m_ReceiveSize = fileInfo.Length;
                        fileInfo = null;
                        string sFile = Path.Combine(sTempFolder, Path.GetFileName(m_FileName));
                        File.Move(m_FileName, sFile);
                        sTextForCombineWithOld += "file '" + sFile.Replace("'", "'\\''") + "'" + Environment.NewLine;

                        int iSequenceCompleted = m_CurrentPart;
                    }
                }
                else
                {
                    m_ReceiveSize = 0;
                    m_FileSize = 0;
                }
                // The Downloading state is saved before any part is fetched. An interrupted run
                // then still shows up as resumable.
                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();

                long iProgressReceiveSize = 0;
                bMergingCompleted = false;
                string sDownloadFileName = sCombinedFile;

                int iTotalErrorCount = 12;
                int iErrorCount = 0;

                ProgressChangedHandler(this, new ProgressChangedEventArgs(0, m_ReceiveSize, m_ReceiveSize));
                // DoEvents pumps the Windows Forms message queue so progress and the pause and
                // cancel buttons respond during this long loop.
                System.Windows.Forms.Application.DoEvents();
                SaveDetail();
                while (true)
                {
                    // Pause and cancel are checked before each batch, before each part, and after
                    // each batch. A request therefore takes effect within one part download.
                    if (m_Cancel | m_Pause)
                    {
                        m_Stop = true;
                    }

                    if (m_Stop)
                        break;

                    for (int iSequence = iCurrentSequence; iSequence <= iMaxSequence; iSequence++)
                    {
                        try
                        {
                            // The current part and sequence are saved before the download. If the
                            // run is paused or fails, resume starts again at this part rather than
                            // after it.
                            m_CurrentPart = iSequence;
                            m_CurrentSequence = iSequence;
                            iProgressReceiveSize = m_ReceiveSize;
                            m_Progress = 0;
                            ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, iProgressReceiveSize, iProgressReceiveSize));
                            System.Windows.Forms.Application.DoEvents();
                            if (m_Cancel | m_Pause)
                            {
                                m_Stop = true;
                            }

                            if (m_Stop)
                                break;

                            if (oVideoUrlsTemp.ContainsKey(iSequence))
                            {
                                string sUrl = oVideoUrlsTemp[iSequence];
                                string sPartFileName = Path.Combine(sTempFolder, iSequence.ToString());
                                bool bFileAlreadyDownloaded = false;
                                if (!DownloadVideoPart(sUrl, sPartFileName, ref bFileAlreadyDownloaded))
                                {
                                    // A download that fails because of a stop request is not
                                    // counted as an error. The run then ends as Paused or Stopped
                                    // instead.
                                    if (!m_Stop)
                                    {
                                        bError = true;
                                    }
                                    break;
                                }
                                // Each part is listed in ffmpeg concat syntax, one "file '<path>'"
                                // line per part, so the merge joins parts in download order. A
                                // single quote inside the path is rewritten as '\'' so it cannot
                                // end the quoted name early; a folder like "Bob's" becomes
                                // 'Bob'\''s'.
                                sTextForCombine += "file '" + sPartFileName.Replace("'", "'\\''") + "'" + Environment.NewLine;
                                // This counter goes up once per part that downloads successfully,
                                // not per failure. It is what the 12-part limit below measures.
                                iErrorCount++;
                            }
                            // Unregistered users get 12 parts per run. After that the run ends as
                            // an error carrying the "use registered" message. Registered users
                            // pass through and keep going.
                            if (iErrorCount >= iTotalErrorCount)
                            {
                                if (!Program.bRegistered)
                                {
                                    // Setting the retry count to 10 here feeds the retry check
                                    // near the end of the method, which decides whether CleanUp
                                    // runs after this error.
                                    m_RetryCountForError = 10;
                                    m_ErrorMessage = GetCultureSpecificResourceString("Download_UseRegisteredForUninterrupted");
                                    m_DownloadState = enumDownloadState.ErrorOccured;
                                    bError = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            bErrorFromDoWork = true;
                            DownloadErrorHandler(this, ex);
                            bErrorFromCatch = true;
                            bError = true;
                            SaveDetail();
                            break;
                        }
                    }

                    if (m_Cancel | m_Pause)
                    {
                        m_Stop = true;
                    }

                    if (m_Stop | bError)
                        break;


                    // Once a batch is done, the next one starts just past the highest sequence
                    // tried. Ten URLs are then built by putting the sequence number into the
                    // sParts format. With iMaxSequence 40, the next batch is 41 to 50. The outer
                    // loop only ends on stop, pause, cancel or a failed part, so a live recording
                    // keeps asking for new numbers until a part download fails.
                    iCurrentSequence = iMaxSequence + 1;
                    //get next set of URL
                    oVideoUrlsTemp.Clear();
                    for (int i = 0; i < 10; i++)
                    {
                        iMaxSequence += 1;
                        // sParts must be a composite format string with a {0} slot for the
                        // sequence number. Without it, every generated URL in the batch is the
                        // same.
                        oVideoUrlsTemp.Add(iMaxSequence, string.Format(sParts, iMaxSequence));
                    }
                }

                // The new parts are merged first. If there are none, merging counts as done so the
                // old file alone can still be handled.
                if (!string.IsNullOrEmpty(sTextForCombine))
                {
                    CombinePartsLive(ref sTempFolder, ref sTextForCombine, ref sCombinedFile, ref sOldFile);
                }
                else
                {
                    // Without new parts, a resume's earlier output goes back to its place.
                    bMergingCompleted = true;
                    if (!string.IsNullOrEmpty(sTextForCombineWithOld))
                    {
                        sTextForCombineWithOld = string.Empty;
                        sDownloadFileName = Path.Combine(sTempFolder, Path.GetFileName(m_FileName));
                    }
                }
                // The earlier output is joined with the fresh merge only after the first merge
                // succeeds. bMergingCompleted is cleared so the second merge must set it again
                // before the temp folder is removed.
                if (bMergingCompleted && m_Resume && !string.IsNullOrEmpty(sTextForCombineWithOld))
                {
                    bMergingCompleted = false;
                    CombinePartsWithOldLive(ref sTempFolder, ref sTextForCombineWithOld, ref sCombinedFile, ref sDownloadFileName, ref sOldFile);
                }
                // sDownloadFileName starts as the combined file and can be redirected by the
                // old-file merge. Whatever exists there becomes the final output name.
                if (File.Exists(sDownloadFileName))
                {
                    File.Move(sDownloadFileName, m_FileName);
                }
                // The temp folder is deleted only after a completed merge, so parts survive a
                // failed merge for a later retry.
                if (bMergingCompleted & Directory.Exists(sTempFolder))
                {
                    Directory.Delete(sTempFolder, true);
                }
                // With no error, a stop means Paused when pause was requested and Stopped
                // otherwise. Only an uninterrupted run reports 100 percent and Completed.
                if (!bError)
                {
                    if (m_Stop)
                    {
                        if (m_Pause)
                        {
                            m_DownloadState = enumDownloadState.Paused;
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.Stopped;
                        }
                        CancelledHandler(this, new EventArgs());
                        SaveDetail();
                    }
                    else
                    {
                        iProgressReceiveSize = m_ReceiveSize;
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(100, iProgressReceiveSize, iProgressReceiveSize));
                        m_DownloadState = enumDownloadState.Completed;
                        CompleteHandler(this, new EventArgs());
                        SaveDetail();
                    }
                    CleanUp();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oErrorInfo = null;
                    // The error reported is, in order of preference: a stored exception, then the
                    // stored message, then a generic localized one.
                    if (oErrorObj != null)
                    {
                        oErrorInfo = oErrorObj;
                    }
                    else if (!string.IsNullOrEmpty(m_ErrorMessage))
                    {
                        oErrorInfo = new Exception(m_ErrorMessage);
                    }
                    else
                    {
                        oErrorInfo = new Exception(GetCultureSpecificResourceString("Main_UnKnownError"));
                    }
                    bErrorFromDoWork = true;
                    DownloadErrorHandler(this, oErrorInfo);
                    bErrorFromCatch = true;
                    // CleanUp runs after an error only when retries are used up or the source is
                    // not supported, and no retry count is left. Otherwise the temp state is kept
                    // for RetryDownload.
                    if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                    {
                        if (!bRetryCountLeft)
                        {
                            CleanUp();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DoWorkMultipartVideoLivePandora", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                bErrorFromDoWork = true;
                DownloadErrorHandler(this, ex);
                bErrorFromCatch = true;
                if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                {
                    if (!bRetryCountLeft)
                    {
                        CleanUp();
                    }
                }
            }
            // RetryDownload runs on every exit path, including success and pause. The flag tells
            // it whether an error was reported.
            RetryDownload(bErrorFromCatch);
        }

        /// <summary>
        /// This works like the method above, except later segments come from reading the playlist
        /// at URL again after each batch, instead of from a format string. Without a saved position
        /// it starts at sequence 0.
        /// </summary>
        private void DoWorkMultipartVideoLiveTwitch(object objArguments)
        {
            if (m_CurrentPart == -1)
            {
                m_CurrentPart = 0;
            }
            if (m_TotalParts == -1)
            {
                m_TotalParts = 0;
            }

            List<object> oArguments = (List<object>)objArguments;
            string URL = (string)oArguments[0];

            string sRandom = Program.GetRandomFolderName() + sIndexRandom;

            string sTempFolder = Path.Combine(m_Location, sRandom);
            if (!Directory.Exists(sTempFolder))
                Directory.CreateDirectory(sTempFolder);

            bool bError = false;
            bool bErrorFromCatch = false;
            try
            {
                Dictionary<int, string> oVideoUrls = (Dictionary<int, string>)oArguments[1];
                Dictionary<int, string> oVideoUrlsTemp = new Dictionary<int, string>();

                int iMaxSequence = (int)oArguments[2];
                // Unlike the format-string variant, the start here is sequence 0, so every listed
                // segment from the first one on is fetched.
                int iCurrentSequence = 0;
                if (m_CurrentSequence != -1)
                {
                    if (oVideoUrls.ContainsKey(m_CurrentSequence))
                    {
                        iCurrentSequence = m_CurrentSequence;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = GetUniqueFileName(m_FileName);
                    }
                }
                for (int iSequence = iCurrentSequence; iSequence <= iMaxSequence; iSequence++)
                {
                    if (oVideoUrls.ContainsKey(iSequence))
                        oVideoUrlsTemp.Add(iSequence, oVideoUrls[iSequence]);
                }
                string sTextForCombine = string.Empty;
                string sTextForCombineWithOld = string.Empty;
                string sCombinedFile = Path.Combine(sTempFolder, "combined.mp4");
                string sOldFile = string.Empty;

                m_TotalParts = oVideoUrlsTemp.Count;

                List<int> oSequences = new List<int>(oVideoUrlsTemp.Keys);
                if (m_Resume)
                {
                    if (File.Exists(m_FileName))
                    {
                        FileInfo fileInfo = new FileInfo(m_FileName);
                        m_ReceiveSize = fileInfo.Length;
                        fileInfo = null;
                        string sFile = Path.Combine(sTempFolder, Path.GetFileName(m_FileName));
                        File.Move(m_FileName, sFile);
                        sTextForCombineWithOld += "file '" + sFile.Replace("'", "'\\''") + "'" + Environment.NewLine;

                        int iSequenceCompleted = m_CurrentPart;
                    }
                }
                else
                {
                    m_ReceiveSize = 0;
                    m_FileSize = 0;
                }
                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();

                long iProgressReceiveSize = 0;
                bMergingCompleted = false;
                string sDownloadFileName = sCombinedFile;

                int iTotalErrorCount = 12;
                int iErrorCount = 0;

                ProgressChangedHandler(this, new ProgressChangedEventArgs(0, m_ReceiveSize, m_ReceiveSize));
                System.Windows.Forms.Application.DoEvents();
                SaveDetail();
                while (true)
                {
                    if (m_Cancel | m_Pause)
                    {
                        m_Stop = true;
                    }

                    if (m_Stop)
                        break;

                    for (int iSequence = iCurrentSequence; iSequence <= iMaxSequence; iSequence++)
                    {
                        try
                        {
                            m_CurrentPart = iSequence;
                            m_CurrentSequence = iSequence;
                            iProgressReceiveSize = m_ReceiveSize;
                            m_Progress = 0;
                            ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, iProgressReceiveSize, iProgressReceiveSize));
                            System.Windows.Forms.Application.DoEvents();
                            if (m_Cancel | m_Pause)
                            {
                                m_Stop = true;
                            }

                            if (m_Stop)
                                break;

                            if (oVideoUrlsTemp.ContainsKey(iSequence))
                            {
                                string sUrl = oVideoUrlsTemp[iSequence];
                                string sPartFileName = Path.Combine(sTempFolder, iSequence.ToString());
                                if (!DownloadVideoPartTwitch(sUrl, sPartFileName))
                                {
                                    if (!m_Stop)
                                    {
                                        bError = true;
                                    }
                                    break;
                                }
                                sTextForCombine += "file '" + sPartFileName.Replace("'", "'\\''") + "'" + Environment.NewLine;
                                iErrorCount++;
                            }
                            if (iErrorCount >= iTotalErrorCount)
                            {
                                if (!Program.bRegistered)
                                {
                                    m_RetryCountForError = 10;
                                    m_ErrorMessage = GetCultureSpecificResourceString("Download_UseRegisteredForUninterrupted");
                                    m_DownloadState = enumDownloadState.ErrorOccured;
                                    bError = true;
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            bErrorFromDoWork = true;
                            DownloadErrorHandler(this, ex);
                            bErrorFromCatch = true;
                            bError = true;
                            SaveDetail();
                            break;
                        }
                    }

                    if (m_Cancel | m_Pause)
                    {
                        m_Stop = true;
                    }

                    if (m_Stop | bError)
                        break;

                    try
                    {
                        oVideoUrlsTemp.Clear();
                        iCurrentSequence = iMaxSequence + 1;
                        // A live playlist is fetched again for each new batch. An empty response is
                        // treated as an error rather than as the end of the stream.
                        string sContentFullUrl = GetStringFromUrlTwitch(URL);

                        if (string.IsNullOrEmpty(sContentFullUrl))
                        {
                            bError = true;
                            break;
                        }

                        string sBaseAddress = URL.Substring(0, URL.LastIndexOf("/"));
                        string[] sLines = sContentFullUrl.Split(new string[] { "\n" }, StringSplitOptions.None);

                        int iSequenceFromContent = iMaxSequence + 1;
                        for (int i = 0; i < sLines.Length; i++)
                        {
                            if (m_Cancel | m_Pause)
                            {
                                m_Stop = true;
                            }

                            if (m_Stop)
                                break;

                            string s = sLines[i];
                            if (!string.IsNullOrEmpty(s))
                            {
                                s = s.ToLower();
                                if (s.StartsWith("#extinf"))
                                {
                                    // In the playlist, the line after an #EXTINF tag holds the
                                    // segment URI. Skipping ahead here stops the loop from reading
                                    // that URI again as a tag. If the tag is the last line, reading
                                    // sLines[i] throws, and the catch below ends the run as an
                                    // error.
                                    i += 1;
                                    string sLineUrl = sLines[i];
                                    string sLineUrlTemp = sLineUrl;
                                    string sLineUrlFinal = sLineUrl;
                                    // When bUseBaseUrl is set, relative URIs are resolved against the
                                    // playlist URL up to its last slash. Absolute ones, found by a
                                    // case-insensitive "http" prefix, are kept as they are.
                                    if (bUseBaseUrl)
                                    {
                                        if (!string.IsNullOrEmpty(sLineUrlTemp))
                                        {
                                            sLineUrlTemp = sLineUrlTemp.ToLower();
                                            if (sLineUrlTemp.StartsWith("http"))
                                            {
                                                sLineUrlFinal = sLineUrl;
                                            }
                                            else
                                            {
                                                sLineUrlFinal = sBaseAddress + "/" + sLineUrl;
                                            }
                                        }
                                    }
                                    string sPatternForSequence = "sq/(.*?)/";
                                    if (bUseSequencePattern)
                                    {
                                        sPatternForSequence = sSequencePattern;
                                    }
                                    // The sequence number is taken from the raw URI, not the resolved
                                    // one. It is tried first with the "sq/<n>/" or configured pattern,
                                    // then with "segment<n>". If neither matches, the counter simply
                                    // continues from the previous entry.
                                    Match oMatch = Regex.Match(sLineUrl, sPatternForSequence, RegexOptions.IgnoreCase);

                                    if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                                    {
                                        sPatternForSequence = @"segment([0-9]{1,})";
                                        oMatch = Regex.Match(sLineUrl, sPatternForSequence, RegexOptions.IgnoreCase);
                                    }
                                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                                    {
                                        // Convert.ToInt32 throws on a non-numeric capture, and the
                                        // catch below ends the run as an error.
                                        iSequenceFromContent = Convert.ToInt32(oMatch.Groups[1].Value);
                                    }
                                    // Dictionary.Add throws if the same sequence number shows up
                                    // twice in one refresh, and the catch below ends the run as an
                                    // error.
                                    oVideoUrlsTemp.Add(iSequenceFromContent, sLineUrlFinal);
                                    iSequenceFromContent = iSequenceFromContent + 1;
                                    // iMaxSequence ends at the last segment listed. The next refresh
                                    // therefore starts one past that number, so segments already
                                    // fetched in earlier batches are skipped unless the playlist
                                    // numbers them higher.
                                    iMaxSequence = iSequenceFromContent - 1;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A refresh that cannot be read ends the run as an error. The parts
                        // fetched so far are still merged below.
                        oErrorLog.Write("DoWorkMultipartVideoLiveTwitch|Refresh", ex.Message);
                        oErrorObj = ex;
                        bError = true;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(sTextForCombine))
                {
                    CombinePartsLive(ref sTempFolder, ref sTextForCombine, ref sCombinedFile, ref sOldFile);
                }
                else
                {
                    // Without new parts, a resume's earlier output goes back to its place.
                    bMergingCompleted = true;
                    if (!string.IsNullOrEmpty(sTextForCombineWithOld))
                    {
                        sTextForCombineWithOld = string.Empty;
                        sDownloadFileName = Path.Combine(sTempFolder, Path.GetFileName(m_FileName));
                    }
                }
                if (bMergingCompleted && m_Resume && !string.IsNullOrEmpty(sTextForCombineWithOld))
                {
                    bMergingCompleted = false;
                    CombinePartsWithOldLive(ref sTempFolder, ref sTextForCombineWithOld, ref sCombinedFile, ref sDownloadFileName, ref sOldFile);
                }
                if (File.Exists(sDownloadFileName))
                {
                    File.Move(sDownloadFileName, m_FileName);
                }
                if (bMergingCompleted & Directory.Exists(sTempFolder))
                {
                    Directory.Delete(sTempFolder, true);
                }
                if (!bError)
                {
                    if (m_Stop)
                    {
                        if (m_Pause)
                        {
                            m_DownloadState = enumDownloadState.Paused;
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.Stopped;
                        }

                        CancelledHandler(this, new EventArgs());
                        SaveDetail();
                    }
                    else
                    {
                        iProgressReceiveSize = m_ReceiveSize;
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(100, iProgressReceiveSize, iProgressReceiveSize));
                        m_DownloadState = enumDownloadState.Completed;
                        CompleteHandler(this, new EventArgs());
                        SaveDetail();
                    }
                    CleanUp();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oErrorInfo = null;
                    if (oErrorObj != null)
                    {
                        oErrorInfo = oErrorObj;
                    }
                    else if (!string.IsNullOrEmpty(m_ErrorMessage))
                    {
                        oErrorInfo = new Exception(m_ErrorMessage);
                    }
                    else
                    {
                        oErrorInfo = new Exception(GetCultureSpecificResourceString("Main_UnKnownError"));
                    }
                    bErrorFromDoWork = true;
                    DownloadErrorHandler(this, oErrorInfo);
                    bErrorFromCatch = true;
                    if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                    {
                        if (!bRetryCountLeft)
                        {
                            CleanUp();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DoWorkMultipartVideoLiveTwitch", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                bErrorFromDoWork = true;
                DownloadErrorHandler(this, ex);
                bErrorFromCatch = true;
                if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                {
                    if (!bRetryCountLeft)
                    {
                        CleanUp();
                    }
                }
            }
            RetryDownload(bErrorFromCatch);
        }
        /// <summary>
        /// This reads the video page, collects the high, standard and low quality source URLs into
        /// oTable, picks one for m_QualityWithoutSpace, builds a file name from the title, and
        /// starts the download.
        /// </summary>
        private void StartDownloadFacebook_old()
        {

            string sHQ = string.Empty;
            string sLQ = string.Empty;
            string sSD = string.Empty;
            string sFileSuffix = string.Empty;
            string sTitle = string.Empty;
            try
            {
                HttpWebRequest request = null;
                HttpWebResponse Response = null;
                request = (HttpWebRequest)WebRequest.Create(m_Videourl);
                // Request errors are logged and reported as ErrorOccured, and nothing else runs.
                request.UserAgent = "Mozilla/5.0";
                if (m_UseProxy)
                {
                    WebProxy myProxy = new WebProxy(m_Address, m_Port);
                    request.Proxy = myProxy;
                }
                else
                {
                    request.Proxy = null;
                }
                string sReferer = Program.DoNotUnEscape(request.Address);
                Response = (HttpWebResponse)request.GetResponse();
                // The page is decoded with the system default code page.
                strSource = new StreamReader(Response.GetResponseStream(), System.Text.Encoding.Default).ReadToEnd();

            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadFacebook|DownloadString", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
                return;
            }
            try
            {
                // This exits early if an earlier step already marked the download as failed.
                if (m_DownloadState == enumDownloadState.ErrorOccured)
                    return;
                string sPattern = string.Empty;
                sPattern = @"\[""highqual_src"",""(.*?)""\]";
                Match match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    sHQ = match.Groups[1].Value;
                    sHQ = DecodedUrl(sHQ);
                }
                sPattern = @"\[""lowqual_src"",""(.*?)""\]";
                match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    sLQ = match.Groups[1].Value;
                    sLQ = DecodedUrl(sLQ);
                }
                sPattern = @"\[""video_src"",""(.*?)""\]";
                match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    sSD = match.Groups[1].Value;
                    sSD = DecodedUrl(sSD);
                }
                sPattern = @"\[""video_title"",""(.*?)""\]";
                match = Regex.Match(strSource, sPattern, RegexOptions.IgnoreCase);
                if (match != null && !string.IsNullOrEmpty(match.Value) && match.Groups.Count > 1)
                {
                    sTitle = match.Groups[1].Value;
                    sTitle = DecodedUrl(sTitle);
                }
                if (!string.IsNullOrEmpty(sTitle))
                {
                    sFileSuffix = HttpUtility.HtmlDecode(sTitle);
                    m_VideoTitle = sTitle = sFileSuffix;
                    // Characters that Windows does not allow in file names are stripped from the
                    // decoded title. The unstripped title is kept for display.
                    string strRegex = new string(Path.GetInvalidFileNameChars());
                    sFileSuffix = System.Text.RegularExpressions.Regex.Replace(sFileSuffix, "[" + System.Text.RegularExpressions.Regex.Escape(strRegex) + "]", "");
                }
                if (!string.IsNullOrEmpty(sHQ))
                {
                    // Rows are added from best to worst: large 480, medium 360, small 240. Only
                    // sources found on the page get a row.
                    oTable.Rows.Add(sHQ, "mp4", "large", 480);
                }
                if (!string.IsNullOrEmpty(sSD))
                {
                    oTable.Rows.Add(sSD, "mp4", "medium", 360);
                }
                if (!string.IsNullOrEmpty(sLQ))
                {
                    oTable.Rows.Add(sLQ, "mp4", "small", 240);
                }
                if (oTable.Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(m_QualityWithoutSpace))
                    {
                        m_QualityWithoutSpace = m_Quality;
                        m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_Quality, "[ ]", "");
                    }
                    string sDownloadUrl = string.Empty;
                    string sExt = string.Empty;
                    if (oTable.Rows.Count > 0)
                    {
                        // With a single source, it is used no matter which quality was asked for,
                        // and the file name takes that quality.
                        if (oTable.Rows.Count == 1)
                        {
                            sDownloadUrl = Convert.ToString(oTable.Rows[0].ItemArray[0]);
                            m_QualityWithoutSpace = Convert.ToString(oTable.Rows[0].ItemArray[2]);
                            sExt = "." + Convert.ToString(oTable.Rows[0].ItemArray[1]);
                        }
                        else
                        {
                            m_QualityWithoutSpace.ToLower();
                            sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExt);
                        }
                    }
                    // If the requested quality is missing, a listener may choose another. Without
                    // a listener, an error is reported and the download does not start.
                    if (string.IsNullOrEmpty(sDownloadUrl))
                    {
                        if (QualityNotAvailable != null && oTable != null && oTable.Rows.Count > 0)
                        {
                            QualityNotAvailableHandler(this, oTable, ref m_QualityWithoutSpace);

                            m_QualityWithoutSpace = System.Text.RegularExpressions.Regex.Replace(m_QualityWithoutSpace, "[ ]", "");
                            sDownloadUrl = GetDownloadUrl(oTable, m_QualityWithoutSpace, ref sExt);
                        }
                        else
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                            DownloadErrorHandler(this, oException);
                            return;
                        }
                    }
                    sFileSuffix = Path.Combine(m_Location, sFileSuffix + "_" + m_QualityWithoutSpace + sExt);
                    sFileSuffix = GetUniqueFileName(sFileSuffix);
                    m_DownloadUrl = sDownloadUrl;
                    // On resume, the earlier file name is reused so new data goes to the same
                    // file. Otherwise a unique name of the form "<title>_<quality>.<ext>" is used
                    // in m_Location.
                    if (!string.IsNullOrEmpty(m_DownloadFileName) & m_Resume)
                    {
                        m_FileName = m_DownloadFileName;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = sFileSuffix;
                    }
                    m_VideoTitle = sTitle;
                    m_DownloadState = enumDownloadState.Downloading;
                    SaveDetail();
                    DownloadStartedHandler(this, sTitle, m_ImagePath);
                    Start();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oException = new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                    DownloadErrorHandler(this, oException);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadFacebook", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }
    }
}
