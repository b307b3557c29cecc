using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        // The helper program's run for this download; made anew for each run.
        public VideoDownloadHelper oVideoDownloadHelper = null;
        // Set once the current helper run has reported how it ended.
        private bool m_HelperRunEnded = false;

        /// <summary>
        /// Hands a video page (a YouTube address, or a page that embeds one) to the helper program.
        /// The outcome comes back through the helper's events.
        /// </summary>
        private void StartDownloadYoutube(string sUrl)
        {
            try
            {
                StartHelperDownload(sUrl, true);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("StartDownloadYoutube", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, ex);
                SaveDetail();
            }
        }

        /// <summary>
        /// Starts a helper run for sUrl into the download location; the helper expects that
        /// location to end in the path separator.
        /// </summary>
        private void StartHelperDownload(string sUrl, bool bIsYTVideo)
        {
            CreateVideoDownloadHelper(bIsYTVideo);
            m_HelperDownloading = true;
            string sDownloadLocation = m_Location;
            if (!sDownloadLocation.EndsWith(Path.DirectorySeparatorChar.ToString()))
                sDownloadLocation += Path.DirectorySeparatorChar;
            oVideoDownloadHelper.DownloadLocation = sDownloadLocation;
            oVideoDownloadHelper.DownloadVideo(sUrl, Program.sHelperPath);
        }

        /// <summary>
        /// Makes the helper for the next run and hooks its events. A login given to the previous
        /// run (the form sets it on that helper before starting the download again) is kept. A
        /// watcher passes a pause or stop of this download on to the helper's process.
        /// </summary>
        private void CreateVideoDownloadHelper(bool bIsYTVideo)
        {
            VideoDownloadHelper oOldHelper = oVideoDownloadHelper;
            VideoDownloadHelper oHelper = new VideoDownloadHelper();
            oHelper.IsYTVideo = bIsYTVideo;
            if (oOldHelper != null)
            {
                oOldHelper.DownloadStatus -= oVideoDownloadHelper_DownloadStatus;
                oOldHelper.VideoDownloadStarted -= oVideoDownloadHelper_VideoDownloadStarted;
                oOldHelper.VideoDownloadCompleted -= oVideoDownloadHelper_VideoDownloadCompleted;
                oOldHelper.AuthenticationRequired -= oVideoDownloadHelper_AuthenticationRequired;
                oOldHelper.AuthenticationFailed -= oVideoDownloadHelper_AuthenticationFailed;
                oOldHelper.UnableToDownload -= oVideoDownloadHelper_UnableToDownload;
                oHelper.UseAuthentication = oOldHelper.UseAuthentication;
                oHelper.UserId = oOldHelper.UserId;
                oHelper.UserPass = oOldHelper.UserPass;
            }
            oHelper.DownloadStatus += oVideoDownloadHelper_DownloadStatus;
            oHelper.VideoDownloadStarted += oVideoDownloadHelper_VideoDownloadStarted;
            oHelper.VideoDownloadCompleted += oVideoDownloadHelper_VideoDownloadCompleted;
            oHelper.AuthenticationRequired += oVideoDownloadHelper_AuthenticationRequired;
            oHelper.AuthenticationFailed += oVideoDownloadHelper_AuthenticationFailed;
            oHelper.UnableToDownload += oVideoDownloadHelper_UnableToDownload;
            m_HelperRunEnded = false;
            oVideoDownloadHelper = oHelper;

            Thread oThread = new Thread(new ParameterizedThreadStart(WatchVideoDownloadHelper));
            oThread.IsBackground = true;
            oThread.Start(oHelper);
        }

        /// <summary>
        /// Runs while the given helper is this download's current one and its run has not ended.
        /// Once the download is paused, stopped or cancelled, it marks the helper paused or
        /// stopped and ends whatever process the run has going, until the run ends.
        /// </summary>
        private void WatchVideoDownloadHelper(object obj)
        {
            VideoDownloadHelper oHelper = (VideoDownloadHelper)obj;
            try
            {
                while (oHelper == oVideoDownloadHelper && !m_HelperRunEnded)
                {
                    if (m_Cancel || m_Pause || m_Stop)
                    {
                        if (m_Pause)
                            oHelper.VideoPaused = true;
                        else
                            oHelper.VideoStopped = true;
                        oHelper.TerminateProcess();
                    }
                    Thread.Sleep(250);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("WatchVideoDownloadHelper", ex.Message);
            }
        }

        private void oVideoDownloadHelper_VideoDownloadStarted(object sender)
        {
            try
            {
                VideoDownloadHelper oHelper = (VideoDownloadHelper)sender;
                if (!string.IsNullOrEmpty(oHelper.VideoTitle))
                {
                    m_VideoTitle = oHelper.VideoTitle;
                }
                if (string.IsNullOrEmpty(m_VideoTitle))
                {
                    m_VideoTitle = m_Videourl;
                }
                m_ImagePath = oHelper.ImageFilePath;
                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();
                DownloadStartedHandler(this, m_VideoTitle, m_ImagePath);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloadHelper_VideoDownloadStarted", ex.Message);
            }
        }

        /// <summary>
        /// Progress lines while the helper runs; a report with the process no longer running is
        /// the end of a paused or stopped run.
        /// </summary>
        private void oVideoDownloadHelper_DownloadStatus(object sender, float nProgress, bool bProcessRunning)
        {
            try
            {
                VideoDownloadHelper oHelper = (VideoDownloadHelper)sender;
                if (!string.IsNullOrEmpty(oHelper.FileName))
                {
                    m_FileName = m_DownloadFileName = oHelper.FileName;
                }
                if (bProcessRunning)
                {
                    m_Progress = (int)nProgress;
                    m_FileSize = oHelper.FileSize;
                    m_ReceiveSize = Convert.ToInt64(m_FileSize * nProgress / 100);
                    ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));
                }
                else
                {
                    m_HelperRunEnded = true;
                    EndStoppedRun(oHelper.VideoPaused);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloadHelper_DownloadStatus", ex.Message);
            }
        }

        private void oVideoDownloadHelper_VideoDownloadCompleted(object sender)
        {
            try
            {
                VideoDownloadHelper oHelper = (VideoDownloadHelper)sender;
                m_HelperRunEnded = true;
                if (!string.IsNullOrEmpty(oHelper.FileName))
                {
                    m_FileName = m_DownloadFileName = oHelper.FileName;
                }
                m_FileSize = oHelper.FileSize;
                if (File.Exists(m_FileName))
                {
                    m_FileSize = new FileInfo(m_FileName).Length;
                }
                m_ReceiveSize = m_FileSize;
                EndCompletedRun();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloadHelper_VideoDownloadCompleted", ex.Message);
            }
        }

        /// <summary>
        /// The helper could not get the video without a login. The form shows its credentials
        /// dialog (or hands over the login it already has) before this returns, and the helper
        /// then tries again with it.
        /// </summary>
        private void oVideoDownloadHelper_AuthenticationRequired(object sender)
        {
            try
            {
                if (AuthenticationRequired != null)
                {
                    AuthenticationRequired(this, enumWebsite.Youtube);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloadHelper_AuthenticationRequired", ex.Message);
            }
        }

        /// <summary>
        /// No login was given. A download put on the form's waiting list while another download's
        /// dialog is open is left waiting: the form starts it again or fails it when that dialog
        /// closes.
        /// </summary>
        private void oVideoDownloadHelper_AuthenticationFailed(object sender)
        {
            try
            {
                VideoDownloadHelper oHelper = (VideoDownloadHelper)sender;
                m_HelperRunEnded = true;
                if (!oHelper.WaitingForAuthentication)
                {
                    AuthenticationFailed();
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloadHelper_AuthenticationFailed", ex.Message);
            }
        }

        private void oVideoDownloadHelper_UnableToDownload(object sender)
        {
            try
            {
                m_HelperRunEnded = true;
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, new Exception(GetCultureSpecificResourceString("VideoDownload_NotSupported")));
                SaveDetail();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloadHelper_UnableToDownload", ex.Message);
            }
        }

        /// <summary>
        /// Worker that StartYoutube runs: items are URL, file path and start offset. The file is
        /// fetched in parts on several threads (DownloadWithThread, one ThreadStateInfo each, the
        /// part files beside the file) and the parts are joined into the file at the end. On
        /// resume the saved parts go on from what their part files hold, so the start offset is
        /// not used.
        /// </summary>
        private void DoWorkYoutubeWithThread(object objArguments)
        {
            bool bRetry = false;
            try
            {
                List<object> items = (List<object>)objArguments;
                string sUrl = (string)items[0];
                string sPath = (string)items[1];

                HttpWebRequest hwRequest = CreateTransferRequest(sUrl);
                using (HttpWebResponse hwResponse = (HttpWebResponse)hwRequest.GetResponse())
                {
                    m_FileSize = hwResponse.ContentLength;
                }
                if (m_FileSize <= 0)
                {
                    throw new Exception(GetCultureSpecificResourceString("VideoDownload_ErrorOccured"));
                }

                if (!m_Resume || lstThreadStateInfo == null || lstThreadStateInfo.Count == 0)
                {
                    lstThreadStateInfo = new List<ThreadStateInfo>();
                    int nParts = m_FileSize < 4 ? 1 : 4;
                    long nPartSize = m_FileSize / nParts;
                    for (int i = 0; i < nParts; i++)
                    {
                        ThreadStateInfo oThreadStateInfo = new ThreadStateInfo();
                        oThreadStateInfo.sPartFilePath = sPath + ".part" + i;
                        oThreadStateInfo.nStartpoint = i * nPartSize;
                        oThreadStateInfo.nEndpoint = (i == nParts - 1) ? m_FileSize - 1 : (i + 1) * nPartSize - 1;
                        if (File.Exists(oThreadStateInfo.sPartFilePath))
                        {
                            File.Delete(oThreadStateInfo.sPartFilePath);
                        }
                        lstThreadStateInfo.Add(oThreadStateInfo);
                    }
                }

                m_ReceiveSize = 0;
                foreach (ThreadStateInfo oThreadStateInfo in lstThreadStateInfo)
                {
                    oThreadStateInfo.sDownloadUrl = sUrl;
                    oThreadStateInfo.sUserAgent = hwRequest.UserAgent;
                    oThreadStateInfo.bExit = oThreadStateInfo.bErrorInner = oThreadStateInfo.bCompleted = false;
                    oThreadStateInfo.nReceivedSize = File.Exists(oThreadStateInfo.sPartFilePath) ? new FileInfo(oThreadStateInfo.sPartFilePath).Length : 0;
                    m_ReceiveSize += oThreadStateInfo.nReceivedSize;
                }
                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();

                List<Thread> lstThreads = new List<Thread>();
                foreach (ThreadStateInfo oThreadStateInfo in lstThreadStateInfo)
                {
                    Thread oThread = new Thread(new ParameterizedThreadStart(DownloadWithThread));
                    oThread.IsBackground = true;
                    oThread.Start(oThreadStateInfo);
                    lstThreads.Add(oThread);
                }
                foreach (Thread oThread in lstThreads)
                {
                    oThread.Join();
                }

                bool bError = false;
                bool bExit = false;
                m_ReceiveSize = 0;
                foreach (ThreadStateInfo oThreadStateInfo in lstThreadStateInfo)
                {
                    bError |= oThreadStateInfo.bErrorInner;
                    bExit |= oThreadStateInfo.bExit;
                    oThreadStateInfo.nReceivedSize = File.Exists(oThreadStateInfo.sPartFilePath) ? new FileInfo(oThreadStateInfo.sPartFilePath).Length : 0;
                    oThreadStateInfo.bCompleted = oThreadStateInfo.nReceivedSize >= oThreadStateInfo.nEndpoint - oThreadStateInfo.nStartpoint + 1;
                    m_ReceiveSize += oThreadStateInfo.nReceivedSize;
                }

                // CheckNotAvailable has already reported the error.
                if (bExit)
                {
                    CleanUp();
                    return;
                }

                if (m_Cancel || m_Pause)
                    m_Stop = true;
                if (m_Stop)
                {
                    EndStoppedRun(m_Pause);
                }
                else
                {
                    if (bError || lstThreadStateInfo.Exists(o => !o.bCompleted))
                    {
                        throw new Exception(GetCultureSpecificResourceString("Main_UnKnownError"));
                    }
                    using (FileStream oFileStream = new FileStream(sPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        foreach (ThreadStateInfo oThreadStateInfo in lstThreadStateInfo)
                        {
                            using (FileStream oPartStream = new FileStream(oThreadStateInfo.sPartFilePath, FileMode.Open, FileAccess.Read))
                            {
                                oPartStream.CopyTo(oFileStream);
                            }
                        }
                    }
                    foreach (ThreadStateInfo oThreadStateInfo in lstThreadStateInfo)
                    {
                        File.Delete(oThreadStateInfo.sPartFilePath);
                    }
                    lstThreadStateInfo = new List<ThreadStateInfo>();
                    m_FileSize = m_ReceiveSize;
                    EndCompletedRun();
                }
                CleanUp();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DoWorkYoutubeWithThread", ex.Message);
                ReportRunError(ex);
                bRetry = true;
            }
            RetryDownload(bRetry);
        }
    }
}
