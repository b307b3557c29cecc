/*
 * Holds one download's settings and progress, and runs it from the page to the file on disk.
 * DownloadVideo starts a background thread for StartDownload, which picks a site method by the
 * host of Videourl. The DoWork and DoWorkDashMpd workers stream bytes into the file, raise
 * progress, and end through EndStoppedRun, EndCompletedRun or the error path; RetryDownload can
 * then start the run again. The m_Pause, m_Cancel and m_Stop flags are set from outside and
 * checked by the workers between blocks. SaveDetail writes the whole state to the registry under a
 * lock that all instances share, and LoadDetail reads that text back. The page helpers all go
 * through GetWebResponseText, which sets bDirectDownload and oErrorObj on every call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        #region Enums, delegates and events
        /// <summary>
        /// Handed to subscribers of AuthenticationRequired to name the site that asks for a login.
        /// </summary>
        public enum enumWebsite
        {
            Youtube
        }

        /// <summary>
        /// SaveDetail stores the state by its member name and LoadDetail parses the name with
        /// Enum.Parse. Renaming a member makes older saved entries throw, and loading of that entry
        /// stops at that line.
        /// </summary>
        public enum enumDownloadState
        {
            None,
            NotStarted,
            Downloading,
            Paused,
            Stopped,
            Completed,
            ErrorOccured,
            Pending,
            Scheduled,
            ConvertVideo,
            ConversionError,
            ConversionStopped
        }

        // The values are what the schedule combo box and the saved schedules hold: 0 none, 1
        // once, 2 daily, 3 weekly.
        public enum enumScheduletype
        {
            /// <summary>
            /// SaveDetail saves these by member name and LoadDetail parses the name back, so member
            /// names must stay stable for saved schedules to load.
            /// </summary>
            eNonSchedule = 0,
            Once = 1,
            Daily = 2,
            Weekly = 3
        }

        // The other spelling used by frmMain; it names the same enum.
        public static class enumScheduleType
        {
            /// <summary>
            /// A constant of the enum type, so code that compares with enumScheduleType.None is
            /// comparing with eNonSchedule, whose value is 0.
            /// </summary>
            public const enumScheduletype None = enumScheduletype.eNonSchedule;
        }

        public delegate void delDownloadStarted(object sender, string sTitle, string sImagePath);
        public delegate void delDownloadError(object sender, Exception oError);
        /// <summary>
        /// The handler may replace sSelectedQuality. Because it is passed by ref, the caller reads
        /// the handler's choice after the call.
        /// </summary>
        public delegate void delQualityNotAvailable(object sender, DataTable oTable, ref string sSelectedQuality);
        public delegate void delCheckForMoreFiles(object sender, DataTable oTable, string sMainFileName);
        /// <summary>
        /// Raised with the site whose login is needed; the form answers with AuthenticationFailed
        /// when that login does not succeed.
        /// </summary>
        public delegate void delAuthenticationRequired(object sender, enumWebsite oWebsite);
        public delegate void delUpdateStatus(object sender);

        /// <summary>
        /// Raised only through the private handler methods below, which skip the call when nobody
        /// subscribed. Most are raised from the download's background thread, so handlers that
        /// touch controls must move to the UI thread themselves.
        /// </summary>
        public event delDownloadStarted DownloadStarted;
        public event delDownloadError DownloadError;
        public event delQualityNotAvailable QualityNotAvailable;
        public event delCheckForMoreFiles CheckForMoreFiles;
        public event delAuthenticationRequired AuthenticationRequired;
        public event delUpdateStatus UpdateStatus;
        public event EventHandler Complete;
        public event EventHandler Cancelled;
        /// <summary>
        /// Uses the ProgressChangedEventArgs class declared at the end of this file, not the
        /// System.ComponentModel class of the same name.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        #endregion

        #region Variables
        /// <summary>
        /// Static, so it orders registry writes across all downloads, which can save at the same
        /// moment from their own worker threads.
        /// </summary>
        private static readonly object oRegistryLock = new object();

        private string m_Id = string.Empty;
        private string m_Status = string.Empty;
        /// <summary>
        /// Set by the workers when a pause or cancel is seen inside the transfer loop;
        /// ShouldContinue reads all three flags.
        /// </summary>
        private bool m_Stop;
        /// <summary>
        /// DownloadVideo and RetryDownload clear all three flags before a new run, so an old
        /// request cannot stop the next run at once.
        /// </summary>
        private bool m_Pause;
        private bool m_Cancel;
        /// <summary>
        /// Bytes in the output file so far. On a resume it starts at the resume offset or at the
        /// length of the existing file, not at 0.
        /// </summary>
        private long m_ReceiveSize;
        /// <summary>
        /// Total expected bytes, or 0 when the server gave no length; progress percentages are
        /// computed only when it is above 0.
        /// </summary>
        private long m_FileSize;
        /// <summary>
        /// A whole percent from 0 to 100. CheckNotAvailable compares it with 10.
        /// </summary>
        private int m_Progress;
        private long m_StartPoint;
        // -1 means not set; the multipart workers start them at 0.
        private int m_TotalParts = -1;
        /// <summary>
        /// The position in the sorted segment list that DoWorkDashMpd is fetching. It is saved, so
        /// a resume restarts at that segment.
        /// </summary>
        private int m_CurrentPart = -1;
        private int m_CurrentSequence = -1;
        /// <summary>
        /// When set, DoWork never reports more than 99 during the transfer; only EndCompletedRun
        /// reports 100.
        /// </summary>
        private bool m_AdaptiveFmt;
        private string m_AudioDownloadUrl = string.Empty;
        private string m_AlternateAudioDownloadUrl = string.Empty;
        private string sAudioFileType = string.Empty;
        private string sCombinedFileType = string.Empty;
        /// <summary>
        /// DoWorkDashMpd uses this message when no exception was kept in oErrorObj.
        /// </summary>
        private string m_ErrorMessage = string.Empty;
        /// <summary>
        /// The last exception caught by GetWebResponseText. DownloadVideo clears it, and
        /// DoWorkDashMpd reports it first when a segment fails.
        /// </summary>
        private Exception oErrorObj;
        private bool m_IsErrorReported;
        private bool m_IsLiveStream;
        private bool bDownloadLikeLive;
        private string m_TempFolderForLive = string.Empty;
        private bool m_History;
        private bool m_HelperDownloading;
        /// <summary>
        /// When set, CreateTransferRequest attaches Program.oYoutube.Cookies to transfer requests;
        /// the value is saved and restored with the entry.
        /// </summary>
        private bool m_UseSiteLogin;
        /// <summary>
        /// True only between StartDownload handing an unknown host to StartDownloadUnknown and the
        /// first start or error that follows. DownloadStartedHandler clears it, so later errors
        /// reach the form.
        /// </summary>
        private bool m_tryUnknown;
        private bool bMergingCompleted;
        /// <summary>
        /// CleanUpWhenNoRetryLeft treats this like used-up retries and drops the collected tables.
        /// </summary>
        private bool bNotSupported;
        /// <summary>
        /// DoWork resets it to 0 as soon as a server answers, and AuthenticationFailed raises it to
        /// the maximum.
        /// </summary>
        private int m_RetryCountForError;
        /// <summary>
        /// With 3, CleanUpWhenNoRetryLeft drops the tables once the count reaches 4 or more, unless
        /// the form granted another retry.
        /// </summary>
        private int m_MaxRetryCountForError = 3;
        private bool m_NotAvailableInUnregisteredVersion;
        /// <summary>
        /// Set to the local creation time in the constructor and replaced by the saved value in
        /// LoadDetail.
        /// </summary>
        private long m_DateTimeTicks;

        /// <summary>
        /// Raw Set-Cookie text of the last answer. It is sent back as a Cookie header when
        /// bUseCookie is set, and DoWork and the cookie-keeping GetStringFromUrl replace it.
        /// </summary>
        private string sCurrentCookie = string.Empty;
        private bool bUseCookie;
        private bool bUseBaseUrl;
        private bool bUseSequencePattern;
        private string sSequencePattern = string.Empty;
        // Quality names are compared in lower case without spaces, so "Best Available" matches.
        private readonly string sBestAvailable = "bestavailable";

        /// <summary>
        /// Reset by GetWebResponseText on every request, so it reflects only the most recent
        /// answer.
        /// </summary>
        private bool bDirectDownload;
        /// <summary>
        /// Passed into the container overload of GetStringFromUrl. While it is null, those requests
        /// carry no container and collect no cookies.
        /// </summary>
        private CookieContainer oCookieContainerClassLevel;
        private List<string> lstDirectDownloadContentTypes;

        private DataTable oAudioTable;
        private DataTable oAlternateAudioTable;
        private DataTable oDashmpdTable;
        private DataTable oDashmpdAudioTable;
        /// <summary>
        /// Each inner dictionary maps a segment number to its URL, the shape DoWorkDashMpd takes as
        /// items[1].
        /// </summary>
        private Dictionary<string, Dictionary<int, string>> oDashmpdSegments;
        // Quality name to the height it stands for; the number goes in VideoResolutionNumber.
        private Dictionary<string, int> oResolutionValue;
        // Format codes of the Bing player to quality names.
        private Dictionary<int, string> oResolutionValueBing;

        private bool m_ConvertVideo;
        private eConversonFormat m_SelectedConversionFormat = eConversonFormat.eSame;
        private string m_SelectedResolution = string.Empty;
        private bool m_DoNotChangeFormat;
        private bool m_DoNotChangeResolution;
        private string m_ScheduleId = string.Empty;
        private enumScheduletype m_ScheduleType = enumScheduletype.eNonSchedule;
        /// <summary>
        /// DateTime.MinValue stands for no date. It is saved as ticks, so it round-trips as 0
        /// ticks.
        /// </summary>
        private DateTime m_ScheduleDate = DateTime.MinValue;
        private DateTime m_ScheduleStarttime = DateTime.MinValue;
        private bool m_IsScheduledDownload;

        /// <summary>
        /// Added to the temporary folder name in DoWorkDashMpd, so downloads into the same Location
        /// use different folders; it is saved as IndexRandom.
        /// </summary>
        public string sIndexRandom = string.Empty;
        /// <summary>
        /// Set by the worker error paths before the error event goes out, so the form's handler can
        /// tell a worker failure apart and grant a retry; RetryDownload clears it.
        /// </summary>
        public bool bErrorFromDoWork;
        /// <summary>
        /// Set by the form to allow one more run; RetryDownload clears it as it starts that run.
        /// </summary>
        public bool bRetryCountLeft;
        public bool bRestricted;
        public bool bCanbedownloaded;
        /// <summary>
        /// SaveDetail writes one Thread line per item, and LoadDetail replaces the whole list with
        /// what it reads.
        /// </summary>
        public List<ThreadStateInfo> lstThreadStateInfo = new List<ThreadStateInfo>();
        #endregion

        /// <summary>
        /// Builds the empty tables and quality lookups each instance needs before any site method
        /// or worker runs.
        /// </summary>
        public VideoDownloader()
        {
            oErrorLog = new cErrorLog();
            oErrorLog.ClassName = "VideoDownloader";
            oErrorLog.DisableLogging = Program.DisableLogging;

            // Column order is what GetDownloadUrl reads by index: URL, type, quality name,
            // resolution number, split-format flag.
            oTable = new DataTable();
            oTable.Columns.Add("DownloadUrl", typeof(string));
            oTable.Columns.Add("VideoType", typeof(string));
            oTable.Columns.Add("VideoResolution", typeof(string));
            oTable.Columns.Add("VideoResolutionNumber", typeof(int));
            // AddToDownloadTable passes false itself, so the default applies only to rows added
            // another way.
            oTable.Columns.Add("AdaptiveFmt", typeof(bool)).DefaultValue = false;

            oAudioTable = new DataTable();
            oAudioTable.Columns.Add("DownloadUrl", typeof(string));
            oAudioTable.Columns.Add("AudioType", typeof(string));
            oAudioTable.Columns.Add("Bitrate", typeof(int));
            // Rows added without this column get 0.
            oAudioTable.Columns.Add("Default", typeof(int)).DefaultValue = 0;
            // Clone copies the columns and their defaults but no rows, so both audio tables have
            // the same shape.
            oAlternateAudioTable = oAudioTable.Clone();

            oDashmpdTable = new DataTable();
            oDashmpdTable.Columns.Add("DownloadUrl", typeof(string));
            oDashmpdTable.Columns.Add("VideoType", typeof(string));
            oDashmpdTable.Columns.Add("VideoResolution", typeof(string));
            oDashmpdTable.Columns.Add("VideoResolutionNumber", typeof(int));
            oDashmpdTable.Columns.Add("TagId", typeof(string));
            // Holds the last segment number of a representation, next to its TagId.
            oDashmpdTable.Columns.Add("LastCounter", typeof(int));

            oDashmpdAudioTable = new DataTable();
            oDashmpdAudioTable.Columns.Add("DownloadUrl", typeof(string));
            oDashmpdAudioTable.Columns.Add("AudioType", typeof(string));
            oDashmpdAudioTable.Columns.Add("Bitrate", typeof(int));

            oDashmpdSegments = new Dictionary<string, Dictionary<int, string>>();

            oResolutionValue = new Dictionary<string, int>();
            // Keys are matched by exact, case-sensitive lookup, so they are lower case without
            // spaces; adding a key twice would throw. For example "hd720" gives 720.
            oResolutionValue.Add("8k", 4320);
            oResolutionValue.Add("4k", 2160);
            oResolutionValue.Add("highres", 1440);
            oResolutionValue.Add("hd1080", 1080);
            oResolutionValue.Add("hd720", 720);
            oResolutionValue.Add("large", 480);
            oResolutionValue.Add("medium", 360);
            oResolutionValue.Add("small", 240);
            // A stream without a height gets the empty name and is never picked as best.
            oResolutionValue.Add("", 0);

            // A Bing code leads to a name that oResolutionValue turns into a height: 101 gives
            // "small", which gives 240.
            oResolutionValueBing = new Dictionary<int, string>();
            oResolutionValueBing.Add(101, "small");
            oResolutionValueBing.Add(102, "medium");
            oResolutionValueBing.Add(103, "large");
            oResolutionValueBing.Add(104, "hd720");
            oResolutionValueBing.Add(105, "hd1080");

            // Local time ticks of creation, saved with the entry as DateTimeTicks.
            m_DateTimeTicks = DateTime.Now.Ticks;
        }

        #region Properties
        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public string Videourl
        {
            get { return m_Videourl; }
            set { m_Videourl = value; }
        }

        public string VideoTitle
        {
            get { return m_VideoTitle; }
            set { m_VideoTitle = value; }
        }

        public string Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        public string Quality
        {
            get { return m_Quality; }
            set { m_Quality = value; }
        }

        public string Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public enumDownloadState DownloadState
        {
            // DownloadVideo goes on only when this is Downloading; any other value just saves the
            // entry.
            get { return m_DownloadState; }
            set { m_DownloadState = value; }
        }

        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public string DownloadFileName
        {
            get { return m_DownloadFileName; }
            set { m_DownloadFileName = value; }
        }

        public string DownloadUrl
        {
            get { return m_DownloadUrl; }
            set { m_DownloadUrl = value; }
        }

        public string ImagePath
        {
            get { return m_ImagePath; }
            set { m_ImagePath = value; }
        }

        public long FileSize
        {
            get { return m_FileSize; }
            set { m_FileSize = value; }
        }

        public int Progress
        {
            get { return m_Progress; }
            set { m_Progress = value; }
        }

        /// <summary>
        /// DoWorkDashMpd appends to an existing file only when this is set, the file exists and
        /// CurrentPart is above 0.
        /// </summary>
        public bool Resume
        {
            get { return m_Resume; }
            set { m_Resume = value; }
        }

        /// <summary>
        /// When set, the transfer and page requests go through m_Address and Port; when clear they
        /// use no proxy at all.
        /// </summary>
        public bool UseProxy
        {
            get { return m_UseProxy; }
            set { m_UseProxy = value; }
        }

        public int Port
        {
            get { return m_Port; }
            set { m_Port = value; }
        }

        // Setting it asks a running transfer to stop at its next block.
        public bool Cancel
        {
            // DoWork checks this after each 16 KB block; DoWorkDashMpd checks it before each
            // segment.
            get { return m_Cancel; }
            set { m_Cancel = value; }
        }

        // Setting it asks a running transfer to stop at its next block and end as Paused.
        public bool Pause
        {
            get { return m_Pause; }
            set { m_Pause = value; }
        }

        public bool History
        {
            get { return m_History; }
            set { m_History = value; }
        }

        public long DateTimeTicks
        {
            get { return m_DateTimeTicks; }
            set { m_DateTimeTicks = value; }
        }

        public bool HelperDownloading
        {
            get { return m_HelperDownloading; }
            set { m_HelperDownloading = value; }
        }

        /// <summary>
        /// Read-only here; it changes only through LoadDetail.
        /// </summary>
        public bool IsLiveStream
        {
            get { return m_IsLiveStream; }
        }

        /// <summary>
        /// -1 until a multipart worker sets it to 0 or more.
        /// </summary>
        public int CurrentPart
        {
            get { return m_CurrentPart; }
        }

        public int TotalParts
        {
            get { return m_TotalParts; }
        }

        public int RetryCountForError
        {
            get { return m_RetryCountForError; }
            set { m_RetryCountForError = value; }
        }

        /// <summary>
        /// Fixed at 3 in this class.
        /// </summary>
        public int MaxRetryCountForError
        {
            get { return m_MaxRetryCountForError; }
        }

        public bool NotAvailableInUnregisteredVersion
        {
            get { return m_NotAvailableInUnregisteredVersion; }
            set { m_NotAvailableInUnregisteredVersion = value; }
        }

        public bool ConvertVideo
        {
            get { return m_ConvertVideo; }
            set { m_ConvertVideo = value; }
        }

        public eConversonFormat SelectedConversionFormat
        {
            get { return m_SelectedConversionFormat; }
            set { m_SelectedConversionFormat = value; }
        }

        public string SelectedResolution
        {
            get { return m_SelectedResolution; }
            set { m_SelectedResolution = value; }
        }

        public bool DoNotChangeFormat
        {
            get { return m_DoNotChangeFormat; }
            set { m_DoNotChangeFormat = value; }
        }

        public bool DoNotChangeResolution
        {
            get { return m_DoNotChangeResolution; }
            set { m_DoNotChangeResolution = value; }
        }

        public string ScheduleId
        {
            get { return m_ScheduleId; }
            set { m_ScheduleId = value; }
        }

        public enumScheduletype ScheduleType
        {
            get { return m_ScheduleType; }
            set { m_ScheduleType = value; }
        }

        public DateTime ScheduleDate
        {
            get { return m_ScheduleDate; }
            set { m_ScheduleDate = value; }
        }

        public DateTime ScheduleStarttime
        {
            get { return m_ScheduleStarttime; }
            set { m_ScheduleStarttime = value; }
        }

        public bool IsScheduledDownload
        {
            get { return m_IsScheduledDownload; }
            set { m_IsScheduledDownload = value; }
        }
        #endregion

        #region Event raisers
        /// <summary>
        /// Clears m_tryUnknown first, so an error after a download has started goes to the form and
        /// not to the helper path.
        /// </summary>
        private void DownloadStartedHandler(object sender, string sTitle, string sImagePath)
        {
            m_tryUnknown = false;
            if (DownloadStarted != null)
            {
                DownloadStarted(sender, sTitle, sImagePath);
            }
        }

        private void DownloadErrorHandler(object sender, Exception oError)
        {
            // The scan of an unknown site's page found nothing to download: the helper program
            // tries the same address, and reports "not supported" itself if it fails too.
            if (m_tryUnknown)
            {
                m_tryUnknown = false;
                m_DownloadState = enumDownloadState.Downloading;
                // The flag was cleared just before, so a failure of this second attempt reaches
                // the form instead of starting the helper again. The state is set to Downloading
                // so the attempt is not treated as failed already.
                StartDownloadUnknown();
                return;
            }
            if (DownloadError != null)
            {
                DownloadError(sender, oError);
            }
        }

        /// <summary>
        /// With no subscriber the quality stays as the caller passed it.
        /// </summary>
        private void QualityNotAvailableHandler(object sender, DataTable oTable, ref string sSelectedQuality)
        {
            if (QualityNotAvailable != null)
            {
                QualityNotAvailable(sender, oTable, ref sSelectedQuality);
            }
        }

        private void CheckForMoreFilesHandler(object sender, DataTable oTable, string sMainFileName)
        {
            if (CheckForMoreFiles != null)
            {
                CheckForMoreFiles(sender, oTable, sMainFileName);
            }
        }

        private void UpdateStatusHandler(object sender)
        {
            if (UpdateStatus != null)
            {
                UpdateStatus(sender);
            }
        }

        /// <summary>
        /// Raised on the worker thread after the file is closed and the state is Completed.
        /// </summary>
        private void CompleteHandler(object sender, EventArgs e)
        {
            if (Complete != null)
            {
                Complete(sender, e);
            }
        }

        private void CancelledHandler(object sender, EventArgs e)
        {
            if (Cancelled != null)
            {
                Cancelled(sender, e);
            }
        }

        private void ProgressChangedHandler(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// Called by the form when the login it asked for failed or was cancelled: the download
        /// that waited for it ends with an error.
        /// </summary>
        public void AuthenticationFailed()
        {
            try
            {
                // The state is set before the error goes out, so the form's handler already sees
                // ErrorOccured.
                m_DownloadState = enumDownloadState.ErrorOccured;
                // A login cancelled or refused is final: no retry asks for it again.
                m_RetryCountForError = m_MaxRetryCountForError;
                // A null message is possible if the resource is missing, because
                // GetCultureSpecificResourceString passes null through.
                DownloadErrorHandler(this, new Exception(GetCultureSpecificResourceString("Main_UnKnownError")));
                // Saved last, so the stored entry holds both the error state and the used-up retry
                // count.
                SaveDetail();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("AuthenticationFailed", ex.Message);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// False once the download was stopped, paused or cancelled, so no site is asked again.
        /// </summary>
        private bool ShouldContinue()
        {
            // Any one of the three requests is enough to stop asking the site.
            if (m_Cancel || m_Pause || m_Stop)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A download the unregistered version does not serve in full ends after its first 10
        /// percent. The error is reported once per run.
        /// </summary>
        private bool CheckNotAvailable()
        {
            try
            {
                // Only an unregistered copy with the flag set is limited. Progress 10 goes on and
                // progress 11 ends the run.
                if (!Program.bRegistered && m_NotAvailableInUnregisteredVersion && m_Progress > 10)
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    if (!m_IsErrorReported)
                    {
                        m_IsErrorReported = true;
                        DownloadErrorHandler(this, new Exception(GetCultureSpecificResourceString("Main_NotAvailable")));
                    }
                    // Saved on every call that fails the check, even when the error was reported
                    // before.
                    SaveDetail();
                    return true;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("CheckNotAvailable", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Drops what the site parsers collected, so a later run starts from empty tables.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                // Clears rows only; the columns built in the constructor stay, so the tables can
                // be filled again.
                oTable.Rows.Clear();
                oAudioTable.Rows.Clear();
                oAlternateAudioTable.Rows.Clear();
                oDashmpdTable.Rows.Clear();
                oDashmpdAudioTable.Rows.Clear();
                oDashmpdSegments.Clear();
                // The page source kept in strSource is released as well.
                strSource = null;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("CleanUp", ex.Message);
            }
        }

        /// <summary>
        /// Runs at the end of a worker. When the run failed and the form granted a retry (it sets
        /// bRetryCountLeft for errors from a worker), the download starts again with resume.
        /// </summary>
        private void RetryDownload(bool bRetry)
        {
            try
            {
                // Both are needed: bRetry comes from the worker's error path, and bRetryCountLeft
                // comes from the form's answer to that error.
                if (bRetry && bRetryCountLeft)
                {
                    // Cleared first, so this grant allows exactly one new run.
                    bRetryCountLeft = false;
                    bErrorFromDoWork = false;
                    m_Pause = m_Cancel = m_Stop = false;
                    if (!string.IsNullOrEmpty(m_Videourl))
                    {
                        // A download with a page address scans the page again through
                        // DownloadVideo; one without it goes straight to StartFileDownload.
                        DownloadVideo();
                    }
                    else
                    {
                        StartFileDownload();
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("RetryDownload", ex.Message);
            }
        }

        /// <summary>
        /// Returns an empty string if the lookup throws. A name the resources lack gives null from
        /// ResourceManager.GetString, and that null is returned as it is.
        /// </summary>
        private string GetCultureSpecificResourceString(string sName)
        {
            string sValue = string.Empty;
            try
            {
                sValue = VideoGrabber.Properties.Resources.ResourceManager.GetString(sName, VideoGrabber.Properties.Resources.Culture);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("GetCultureSpecificResourceString", ex.Message);
            }
            return sValue;
        }

        private HttpWebRequest CreateTransferRequest(string sUrl)
        {
            // Builds the request for the file transfer itself, as opposed to the page requests
            // made through GetWebResponseText.
            HttpWebRequest hwRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            hwRequest.UserAgent = "Mozilla/5.0 Gecko/20100101 Firefox/76.0";
            if (m_UseProxy)
            {
                // The proxy is m_Address on m_Port.
                hwRequest.Proxy = new WebProxy(m_Address, m_Port);
            }
            else
            {
                // A null proxy sends the request directly, without the system's default proxy.
                hwRequest.Proxy = null;
            }
            hwRequest.Credentials = CredentialCache.DefaultCredentials;
            if (bUseCookie && !string.IsNullOrEmpty(sCurrentCookie))
            {
                // The raw text of the last Set-Cookie is replayed as a single Cookie header.
                hwRequest.Headers.Add(HttpRequestHeader.Cookie, sCurrentCookie);
            }
            if (m_UseSiteLogin)
            {
                // The container is shared with Program.oYoutube, so cookies set by this answer are
                // stored there as well.
                hwRequest.CookieContainer = Program.oYoutube.Cookies;
            }
            return hwRequest;
        }
        #endregion

        #region Transfer
        /// <summary>
        /// Ends a run that a pause, stop or cancel cut short: Paused when it was paused, else
        /// Stopped; the form is told and the state saved.
        /// </summary>
        private void EndStoppedRun(bool bPaused)
        {
            // Only a pause gives Paused; a cancel or stop gives Stopped. The state is set before
            // the event so handlers see it.
            m_DownloadState = bPaused ? enumDownloadState.Paused : enumDownloadState.Stopped;
            CancelledHandler(this, new EventArgs());
            SaveDetail();
        }

        /// <summary>
        /// Ends a run whose file is whole: full progress, Completed, then the form is told and
        /// the state saved.
        /// </summary>
        private void EndCompletedRun()
        {
            // Sets 100 even when m_AdaptiveFmt held progress at 99 during the transfer.
            m_Progress = 100;
            ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));
            m_DownloadState = enumDownloadState.Completed;
            CompleteHandler(this, new EventArgs());
            SaveDetail();
        }

        /// <summary>
        /// Ends a run that failed: the error goes to the form, which may grant a retry
        /// (bRetryCountLeft), and the state is saved.
        /// </summary>
        private void ReportRunError(Exception oError)
        {
            // The message is kept for DoWorkDashMpd's fallback text.
            m_DownloadState = enumDownloadState.ErrorOccured;
            m_ErrorMessage = oError.Message;
            // Set before the error event, because the form decides on a retry inside that handler.
            bErrorFromDoWork = true;
            DownloadErrorHandler(this, oError);
            SaveDetail();
        }

        /// <summary>
        /// After a failed run: once the retries are used up (or the site is not supported) and
        /// the form granted no further one, the collected tables are dropped.
        /// </summary>
        private void CleanUpWhenNoRetryLeft()
        {
            // Example: with the maximum at 3, a count of 4 and no grant from the form clears the
            // tables; a count of 2 keeps them for a retry.
            if ((RetryCountForError > MaxRetryCountForError || bNotSupported) && !bRetryCountLeft)
            {
                CleanUp();
            }
        }

        /// <summary>
        /// Worker that Start(url, path, startPoint) runs: items are URL, file path and start
        /// offset. A start offset above 0 asks the server for the rest with a Range request and
        /// appends to the file; a server that sends the whole file again overwrites it.
        /// </summary>
        private void DoWork(object objArguments)
        {
            // Set only in the catch, so RetryDownload can start a new run only after a failure.
            bool bRetry = false;
            HttpWebResponse hwResponse = null;
            Stream hwStream = null;
            FileStream oFileStream = null;
            try
            {
                // Arguments of the wrong shape throw here, and the catch reports them as a run
                // error.
                List<object> items = (List<object>)objArguments;
                string sUrl = (string)items[0];
                string sPath = (string)items[1];
                // Unboxing needs a boxed long; a boxed int would throw InvalidCastException.
                long nStartPoint = (long)items[2];
                bool bExit = false;

                HttpWebRequest hwRequest = CreateTransferRequest(sUrl);
                if (nStartPoint > 0)
                {
                    // Sends "Range: bytes=N-", which asks for everything from offset N to the end.
                    hwRequest.AddRange(nStartPoint);
                }
                Program.DoNotUnEscape(hwRequest.Address);
                hwResponse = (HttpWebResponse)hwRequest.GetResponse();
                if (bUseCookie)
                {
                    string sTempCookie = hwResponse.Headers[HttpResponseHeader.SetCookie];
                    if (!string.IsNullOrEmpty(sTempCookie))
                        sCurrentCookie = sTempCookie;
                }
                // Any answer counts as progress against errors, so the retry count starts over.
                m_RetryCountForError = 0;

                // A server that ignored the Range answers 200 with the whole file. Starting at 0
                // makes the file be created anew and filled from the start.
                if (nStartPoint > 0 && hwResponse.StatusCode != HttpStatusCode.PartialContent)
                {
                    nStartPoint = 0;
                }
                long nLength = hwResponse.ContentLength;
                // With a range, ContentLength is the remaining part. Start 1,000,000 with length
                // 4,000,000 gives FileSize 5,000,000. A length of -1 (unknown) gives 0.
                m_FileSize = nLength > 0 ? nStartPoint + nLength : 0;
                m_ReceiveSize = nStartPoint;

                if (nStartPoint > 0)
                {
                    // SetLength cuts off any bytes past the resume point, and Seek places the
                    // writes right after the kept part.
                    oFileStream = new FileStream(sPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
                    oFileStream.SetLength(nStartPoint);
                    oFileStream.Seek(nStartPoint, SeekOrigin.Begin);
                }
                else
                {
                    // Create empties an existing file, for a fresh start.
                    oFileStream = new FileStream(sPath, FileMode.Create, FileAccess.Write, FileShare.None);
                }

                m_DownloadState = enumDownloadState.Downloading;
                if (m_FileSize > 0)
                {
                    // Integer arithmetic: 1,000,000 * 100 / 5,000,000 gives 20, and 99.9 percent
                    // gives 99.
                    m_Progress = Convert.ToInt32(m_ReceiveSize * 100 / m_FileSize);
                }
                ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));
                // Saved before reading the body, so the stored entry shows Downloading with the
                // resume size.
                SaveDetail();

                hwStream = hwResponse.GetResponseStream();
                // A 16 KB buffer; each Read may return fewer bytes than that, and 0 means the
                // stream ended.
                byte[] byteBuffer = new byte[16384];
                int iByteSize;
                double dPercentage = 0;
                while ((iByteSize = hwStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                {
                    oFileStream.Write(byteBuffer, 0, iByteSize);
                    m_ReceiveSize += iByteSize;

                    // Progress goes out only when it moved by more than 0.1 percent.
                    if (m_FileSize > 0)
                    {
                        // dPercentage starts at 0, so on a resume the first block already reports,
                        // for example at 20.3 percent.
                        double dProgressPer = m_ReceiveSize * 100d / m_FileSize;
                        if (dProgressPer - dPercentage > 0.1)
                        {
                            dPercentage = dProgressPer;
                            m_Progress = Convert.ToInt32(m_ReceiveSize * 100 / m_FileSize);
                            // Capped because the full file is not finished yet; EndCompletedRun
                            // reports 100.
                            if (m_AdaptiveFmt && m_Progress > 99)
                                m_Progress = 99;
                            ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_FileSize, m_ReceiveSize));
                            // Checked only when progress is reported, so the 10 percent limit is
                            // noticed within about 0.1 percent.
                            if (CheckNotAvailable())
                            {
                                bExit = true;
                                break;
                            }
                        }
                    }

                    // Checked after the block is written, so the bytes just read are on disk and
                    // counted in m_ReceiveSize before the loop stops.
                    if (m_Cancel || m_Pause)
                        m_Stop = true;
                    if (m_Stop)
                        break;
                }

                // Closed before the end events, so handlers and a later resume find the whole
                // file; it was opened with FileShare.None.
                oFileStream.Close();
                oFileStream = null;

                // CheckNotAvailable already set the error state, reported it and saved the entry,
                // so only the tables are dropped.
                if (bExit)
                {
                    CleanUp();
                    return;
                }

                if (m_Stop)
                {
                    EndStoppedRun(m_Pause);
                }
                else
                {
                    // A connection that ended before the announced length is an error, so the
                    // retry resumes from what is on disk.
                    if (m_FileSize > 0 && m_ReceiveSize < m_FileSize)
                    {
                        // Thrown into the catch below, which reports the error and allows a retry
                        // that resumes from m_ReceiveSize.
                        throw new Exception(GetCultureSpecificResourceString("Main_UnKnownError"));
                    }
                    // When the length was unknown, the bytes received become the file size.
                    m_FileSize = m_ReceiveSize;
                    EndCompletedRun();
                }
                CleanUp();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DoWork", ex.Message);
                // Closed here, before the error event, so a retry started from that event can open
                // the file again.
                if (oFileStream != null)
                {
                    oFileStream.Close();
                    oFileStream = null;
                }
                // ReportRunError lets the form grant a retry, and CleanUpWhenNoRetryLeft then
                // reads that grant.
                ReportRunError(ex);
                bRetry = true;
                CleanUpWhenNoRetryLeft();
            }
            finally
            {
                if (oFileStream != null)
                {
                    oFileStream.Close();
                    oFileStream = null;
                }
                if (hwStream != null)
                {
                    hwStream.Close();
                    hwStream = null;
                }
                if (hwResponse != null)
                {
                    hwResponse.Close();
                    hwResponse = null;
                }
            }
            // Runs outside the try and after the finally, so the new run never meets this run's
            // open file or response.
            RetryDownload(bRetry);
        }

        /// <summary>
        /// Worker that StartDownloadDashMpd runs: items are the manifest URL, the segment URLs by
        /// number and the last number. Segments are fetched in number order and appended to
        /// m_FileName; a resume starts again at the segment that was not finished.
        /// </summary>
        private void DoWorkDashMpd(object objArguments)
        {
            bool bRetry = false;
            // -1 means no value yet; 0 gives the progress math and the saved entry a real starting
            // position.
            if (m_CurrentPart == -1)
                m_CurrentPart = 0;
            if (m_TotalParts == -1)
                m_TotalParts = 0;

            // A fresh folder under Location for each run, holding one segment file at a time.
            string sTempPath = Path.Combine(m_Location, Program.GetRandomFolderName() + sIndexRandom);
            FileStream oFileStream = null;
            try
            {
                List<object> items = (List<object>)objArguments;
                Dictionary<int, string> oUrlList = (Dictionary<int, string>)items[1];
                // Sorted so segments are appended in number order whatever order the dictionary
                // holds. Keys 3, 1, 2 become 1, 2, 3, and nCounter is a position in this list, not
                // a key.
                List<int> lstKeys = new List<int>(oUrlList.Keys);
                lstKeys.Sort();
                m_TotalParts = lstKeys.Count;

                int nCurrentPart = 0;
                // All three must hold for a resume. Otherwise the file is created anew and the run
                // starts at the first segment.
                if (m_Resume && File.Exists(m_FileName) && m_CurrentPart > 0)
                {
                    nCurrentPart = m_CurrentPart;
                    // The size so far is taken from the file itself, so it counts only segments
                    // that were fully appended.
                    m_ReceiveSize = new FileInfo(m_FileName).Length;
                    oFileStream = new FileStream(m_FileName, FileMode.Append, FileAccess.Write, FileShare.None);
                }
                else
                {
                    m_ReceiveSize = 0;
                    m_FileSize = 0;
                    oFileStream = new FileStream(m_FileName, FileMode.Create, FileAccess.Write, FileShare.None);
                }
                // Created after the output file is open; it is deleted with its contents once the
                // loop ends.
                Directory.CreateDirectory(sTempPath);

                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();

                bool bHasError = false;
                bool bExit = false;
                for (int nCounter = nCurrentPart; nCounter < lstKeys.Count; nCounter++)
                {
                    m_CurrentPart = nCounter;
                    // Example: position 50 of 200 gives 25 percent.
                    m_Progress = Convert.ToInt32((nCounter * 1.0 / m_TotalParts) * 100.0);
                    // The total size is unknown, so the bytes received are passed as both the size
                    // and the received count.
                    ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_ReceiveSize, m_ReceiveSize));
                    // Checked before each segment, so a pause ends between segments and the output
                    // never holds half a segment.
                    if (m_Cancel || m_Pause)
                        m_Stop = true;
                    if (m_Stop)
                        break;

                    // Each part file is named by its position, for example "0", "1".
                    string sPartFile = Path.Combine(sTempPath, nCounter.ToString());
                    long nReceivedBefore = m_ReceiveSize;
                    // A false result with bExit or a stop set is not counted as an error; only
                    // other failures set bHasError.
                    if (!DownloadVideoPart(oUrlList[lstKeys[nCounter]], sPartFile, ref bExit))
                    {
                        if (!m_Stop && !bExit)
                            bHasError = true;
                        // The part is fetched again on resume, so its bytes do not count yet.
                        m_ReceiveSize = nReceivedBefore;
                        break;
                    }
                    // The whole segment is read into memory, appended, and its file deleted before
                    // the next one is fetched.
                    byte[] oPart = File.ReadAllBytes(sPartFile);
                    oFileStream.Write(oPart, 0, oPart.Length);
                    File.Delete(sPartFile);
                    // Saves the entry at positions 0, 20, 40 and so on, limiting registry writes
                    // to one per 20 segments.
                    if (nCounter % 20 == 0)
                        SaveDetail();
                }
                oFileStream.Close();
                oFileStream = null;
                if (Directory.Exists(sTempPath))
                    Directory.Delete(sTempPath, true);

                // The unregistered limit ended the run; the state is saved and no completion or
                // error event follows here.
                if (bExit)
                {
                    SaveDetail();
                    CleanUp();
                    return;
                }
                else if (!bHasError)
                {
                    if (m_Stop)
                    {
                        EndStoppedRun(m_Pause);
                    }
                    else
                    {
                        // A CurrentPart equal to TotalParts marks every segment as done.
                        m_CurrentPart = m_TotalParts;
                        m_FileSize = m_ReceiveSize;
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(100, m_ReceiveSize, m_ReceiveSize));
                        m_DownloadState = enumDownloadState.Completed;
                        CompleteHandler(this, new EventArgs());
                        SaveDetail();
                    }
                    CleanUp();
                }
                else
                {
                    // Saved before the error goes out, so the entry holds ErrorOccured even if a
                    // handler starts something new.
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    SaveDetail();
                    Exception oErrorInfo = null;
                    // The kept exception comes first, then the saved message, then the generic
                    // text.
                    if (oErrorObj != null)
                        oErrorInfo = oErrorObj;
                    else if (!string.IsNullOrEmpty(m_ErrorMessage))
                        oErrorInfo = new Exception(m_ErrorMessage);
                    else
                        oErrorInfo = new Exception(GetCultureSpecificResourceString("Main_UnKnownError"));
                    // Set before the event so the form can grant a retry, which RetryDownload then
                    // runs.
                    bErrorFromDoWork = true;
                    DownloadErrorHandler(this, oErrorInfo);
                    bRetry = true;
                    CleanUpWhenNoRetryLeft();
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DoWorkDashMpd", ex.Message);
                if (oFileStream != null)
                {
                    oFileStream.Close();
                    oFileStream = null;
                }
                // The exception itself goes to the form; the state is not saved on this path.
                m_DownloadState = enumDownloadState.ErrorOccured;
                bErrorFromDoWork = true;
                DownloadErrorHandler(this, ex);
                bRetry = true;
                CleanUpWhenNoRetryLeft();
            }
            // Runs after the temporary folder and output are released, or after the catch has
            // closed the output.
            RetryDownload(bRetry);
        }
        #endregion

        #region Persistence
        /// <summary>
        /// Writes this download under DownloadList in the program's registry key: one binary
        /// value named by Id, holding UTF-16 text of "name=value" lines (values URL-escaped).
        /// </summary>
        public void SaveDetail()
        {
            RegistryKey oKey = null;
            try
            {
                // The registry value is named by Id, so an entry without one is never saved.
                if (string.IsNullOrEmpty(m_Id))
                {
                    return;
                }

                // Each line is name=value ending in '\n'. Escaping keeps '=' and line breaks out
                // of values, so "C:\Videos" becomes "C%3A%5CVideos".
                StringBuilder sbData = new StringBuilder();
                AddDetail(sbData, "Id", m_Id);
                AddDetail(sbData, "Videourl", m_Videourl);
                AddDetail(sbData, "VideoTitle", m_VideoTitle);
                AddDetail(sbData, "Location", m_Location);
                AddDetail(sbData, "Quality", m_Quality);
                AddDetail(sbData, "QualityWithoutSpace", m_QualityWithoutSpace);
                AddDetail(sbData, "Status", m_Status);
                // Stored by member name, which LoadDetail parses back.
                AddDetail(sbData, "DownloadState", m_DownloadState.ToString());
                AddDetail(sbData, "FileName", m_FileName);
                AddDetail(sbData, "DownloadFileName", m_DownloadFileName);
                AddDetail(sbData, "DownloadUrl", m_DownloadUrl);
                AddDetail(sbData, "ImagePath", m_ImagePath);
                AddDetail(sbData, "FileSize", m_FileSize.ToString());
                AddDetail(sbData, "ReceiveSize", m_ReceiveSize.ToString());
                AddDetail(sbData, "Progress", m_Progress.ToString());
                // Booleans are written as "True" or "False", which Convert.ToBoolean reads back.
                AddDetail(sbData, "History", m_History.ToString());
                AddDetail(sbData, "DateTimeTicks", m_DateTimeTicks.ToString());
                AddDetail(sbData, "HelperDownloading", m_HelperDownloading.ToString());
                AddDetail(sbData, "CurrentPart", m_CurrentPart.ToString());
                AddDetail(sbData, "TotalParts", m_TotalParts.ToString());
                AddDetail(sbData, "CurrentSequence", m_CurrentSequence.ToString());
                AddDetail(sbData, "IsLiveStream", m_IsLiveStream.ToString());
                AddDetail(sbData, "TempFolderForLive", m_TempFolderForLive);
                AddDetail(sbData, "AdaptiveFmt", m_AdaptiveFmt.ToString());
                AddDetail(sbData, "UseSiteLogin", m_UseSiteLogin.ToString());
                AddDetail(sbData, "NotAvailableInUnregisteredVersion", m_NotAvailableInUnregisteredVersion.ToString());
                AddDetail(sbData, "RetryCountForError", m_RetryCountForError.ToString());
                AddDetail(sbData, "IndexRandom", sIndexRandom);
                AddDetail(sbData, "ConvertVideo", m_ConvertVideo.ToString());
                AddDetail(sbData, "SelectedConversionFormat", m_SelectedConversionFormat.ToString());
                AddDetail(sbData, "SelectedResolution", m_SelectedResolution);
                AddDetail(sbData, "DoNotChangeFormat", m_DoNotChangeFormat.ToString());
                AddDetail(sbData, "DoNotChangeResolution", m_DoNotChangeResolution.ToString());
                AddDetail(sbData, "ScheduleId", m_ScheduleId);
                AddDetail(sbData, "ScheduleType", m_ScheduleType.ToString());
                // Dates are stored as ticks and rebuilt in LoadDetail with new DateTime(ticks).
                AddDetail(sbData, "ScheduleDate", m_ScheduleDate.Ticks.ToString());
                AddDetail(sbData, "ScheduleStarttime", m_ScheduleStarttime.Ticks.ToString());
                AddDetail(sbData, "IsScheduledDownload", m_IsScheduledDownload.ToString());
                if (lstThreadStateInfo != null)
                {
                    // Iterates a copy made by ToArray, so the loop is not enumerating the list
                    // field itself.
                    foreach (ThreadStateInfo oInfo in lstThreadStateInfo.ToArray())
                    {
                        // One line per part: download URL, part file, start, end, received,
                        // completed, user agent.
                        string sThread = string.Join("|", new string[] {
                            Uri.EscapeDataString(oInfo.sDownloadUrl ?? string.Empty),
                            Uri.EscapeDataString(oInfo.sPartFilePath ?? string.Empty),
                            oInfo.nStartpoint.ToString(),
                            oInfo.nEndpoint.ToString(),
                            oInfo.nReceivedSize.ToString(),
                            oInfo.bCompleted.ToString(),
                            Uri.EscapeDataString(oInfo.sUserAgent ?? string.Empty) });
                        // Each field is escaped before joining with '|', and AddDetail escapes the
                        // whole line again. A '|' in a URL becomes "%7C" and then "%257C", so it
                        // never splits the line when it is read back.
                        AddDetail(sbData, "Thread", sThread);
                    }
                }

                // UTF-16 little-endian bytes; the reader must decode them the same way before
                // calling LoadDetail.
                byte[] byteData = Encoding.Unicode.GetBytes(sbData.ToString());
                // Only the registry calls are locked; the text is built outside the lock.
                lock (oRegistryLock)
                {
                    // CreateSubKey opens the key if it exists, and SetValue replaces the value of
                    // the same name, so each save overwrites this download's entry.
                    oKey = Registry.CurrentUser.CreateSubKey(Program.sRegistryLocation + "\\DownloadList");
                    oKey.SetValue(m_Id, byteData, RegistryValueKind.Binary);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SaveDetail", ex.Message);
            }
            finally
            {
                // Closed in finally, so the key handle is released even when the write throws.
                if (oKey != null)
                {
                    oKey.Close();
                    oKey = null;
                }
            }
        }

        private static void AddDetail(StringBuilder sbData, string sName, string sValue)
        {
            // A null value is written as empty, so it loads back as "" and not null.
            sbData.Append(sName).Append('=').Append(Uri.EscapeDataString(sValue ?? string.Empty)).Append('\n');
        }

        /// <summary>
        /// Reads back the text SaveDetail wrote. Names it does not know are skipped.
        /// </summary>
        public void LoadDetail(string sData)
        {
            // Any exception ends the whole read; fields set by earlier lines keep their new
            // values, and later lines are not read.
            try
            {
                // Replaced first, so loading twice does not duplicate the Thread lines.
                lstThreadStateInfo = new List<ThreadStateInfo>();
                foreach (string sLine in sData.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Lines with no '=' or an empty name are skipped. The first '=' splits the
                    // line, since names never contain one.
                    int nIndex = sLine.IndexOf('=');
                    if (nIndex <= 0)
                    {
                        continue;
                    }
                    string sName = sLine.Substring(0, nIndex);
                    // UnescapeDataString does not turn '+' into a space, which matches
                    // EscapeDataString writing spaces as %20.
                    string sValue = Uri.UnescapeDataString(sLine.Substring(nIndex + 1));
                    switch (sName)
                    {
                        case "Id": m_Id = sValue; break;
                        case "Videourl": m_Videourl = sValue; break;
                        case "VideoTitle": m_VideoTitle = sValue; break;
                        case "Location": m_Location = sValue; break;
                        case "Quality": m_Quality = sValue; break;
                        case "QualityWithoutSpace": m_QualityWithoutSpace = sValue; break;
                        case "Status": m_Status = sValue; break;
                        // An unknown member name throws here and stops the loading.
                        case "DownloadState": m_DownloadState = (enumDownloadState)Enum.Parse(typeof(enumDownloadState), sValue); break;
                        case "FileName": m_FileName = sValue; break;
                        case "DownloadFileName": m_DownloadFileName = sValue; break;
                        case "DownloadUrl": m_DownloadUrl = sValue; break;
                        case "ImagePath": m_ImagePath = sValue; break;
                        case "FileSize": m_FileSize = Convert.ToInt64(sValue); break;
                        case "ReceiveSize": m_ReceiveSize = Convert.ToInt64(sValue); break;
                        case "Progress": m_Progress = Convert.ToInt32(sValue); break;
                        case "History": m_History = Convert.ToBoolean(sValue); break;
                        case "DateTimeTicks": m_DateTimeTicks = Convert.ToInt64(sValue); break;
                        case "HelperDownloading": m_HelperDownloading = Convert.ToBoolean(sValue); break;
                        case "CurrentPart": m_CurrentPart = Convert.ToInt32(sValue); break;
                        case "TotalParts": m_TotalParts = Convert.ToInt32(sValue); break;
                        case "CurrentSequence": m_CurrentSequence = Convert.ToInt32(sValue); break;
                        case "IsLiveStream": m_IsLiveStream = Convert.ToBoolean(sValue); break;
                        case "TempFolderForLive": m_TempFolderForLive = sValue; break;
                        case "AdaptiveFmt": m_AdaptiveFmt = Convert.ToBoolean(sValue); break;
                        case "UseSiteLogin": m_UseSiteLogin = Convert.ToBoolean(sValue); break;
                        case "NotAvailableInUnregisteredVersion": m_NotAvailableInUnregisteredVersion = Convert.ToBoolean(sValue); break;
                        case "RetryCountForError": m_RetryCountForError = Convert.ToInt32(sValue); break;
                        case "IndexRandom": sIndexRandom = sValue; break;
                        case "ConvertVideo": m_ConvertVideo = Convert.ToBoolean(sValue); break;
                        case "SelectedConversionFormat": m_SelectedConversionFormat = (eConversonFormat)Enum.Parse(typeof(eConversonFormat), sValue); break;
                        case "SelectedResolution": m_SelectedResolution = sValue; break;
                        case "DoNotChangeFormat": m_DoNotChangeFormat = Convert.ToBoolean(sValue); break;
                        case "DoNotChangeResolution": m_DoNotChangeResolution = Convert.ToBoolean(sValue); break;
                        case "ScheduleId": m_ScheduleId = sValue; break;
                        case "ScheduleType": m_ScheduleType = (enumScheduletype)Enum.Parse(typeof(enumScheduletype), sValue); break;
                        // The ticks give a DateTime of unspecified kind; saved MinValue comes back
                        // as 0 ticks.
                        case "ScheduleDate": m_ScheduleDate = new DateTime(Convert.ToInt64(sValue)); break;
                        case "ScheduleStarttime": m_ScheduleStarttime = new DateTime(Convert.ToInt64(sValue)); break;
                        case "IsScheduledDownload": m_IsScheduledDownload = Convert.ToBoolean(sValue); break;
                        case "Thread":
                            // A Thread line with fewer than seven fields throws, which stops
                            // loading the rest of the entry.
                            string[] sParts = sValue.Split('|');
                            ThreadStateInfo oInfo = new ThreadStateInfo();
                            oInfo.sDownloadUrl = Uri.UnescapeDataString(sParts[0]);
                            oInfo.sPartFilePath = Uri.UnescapeDataString(sParts[1]);
                            oInfo.nStartpoint = Convert.ToInt64(sParts[2]);
                            oInfo.nEndpoint = Convert.ToInt64(sParts[3]);
                            oInfo.nReceivedSize = Convert.ToInt64(sParts[4]);
                            oInfo.bCompleted = Convert.ToBoolean(sParts[5]);
                            oInfo.sUserAgent = Uri.UnescapeDataString(sParts[6]);
                            lstThreadStateInfo.Add(oInfo);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("LoadDetail", ex.Message);
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Created on first need by CreateWbInstance and reused after that.
        /// </summary>
        private WebBrowser oWebBrowser;
        #endregion

        #region Download by site

        /// <summary>
        /// Starts the download of Videourl. frmMain sets the state to Downloading before every
        /// start; a Pending or Scheduled entry is left waiting. The page is read on a background
        /// thread, so the call returns at once and the events come from that thread.
        /// </summary>
        public void DownloadVideo()
        {
            try
            {
                // A pending or scheduled download is only kept, to start later.
                if (m_DownloadState != enumDownloadState.Downloading)
                {
                    SaveDetail();
                    return;
                }
                // Cleared so a pause or cancel from an earlier run does not stop this one at its
                // first block.
                m_Pause = m_Cancel = m_Stop = false;
                m_tryUnknown = false;
                // Cleared so an exception from an earlier run is not reported for this one.
                oErrorObj = null;
                Thread oThread = new Thread(new ThreadStart(StartDownload));
                // A background thread does not keep the process running when the program exits.
                oThread.IsBackground = true;
                oThread.Start();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("DownloadVideo", oException.Message);
            }
        }

        /// <summary>
        /// Calls the site method that serves the host of m_Videourl; any other host goes to
        /// StartDownloadUnknown.
        /// </summary>
        private void StartDownload()
        {
            try
            {
                // Rows of an earlier try (a retry or a resume) are not offered again.
                oTable.Rows.Clear();

                Uri oUri;
                string sHost = string.Empty;
                if (Uri.TryCreate(m_Videourl, UriKind.Absolute, out oUri) || Uri.TryCreate("http://" + m_Videourl, UriKind.Absolute, out oUri))
                {
                    sHost = oUri.Host.ToLower();
                }
                // A domain matches itself and its subdomains: "vimeo.com" takes "player.vimeo.com".
                Func<string, bool> IsHost = sDomain => ("." + sHost).EndsWith("." + sDomain);

                // The first test that matches wins. IsHost needs a dot boundary, so "notvimeo.com"
                // does not match "vimeo.com"; the Contains tests below match the text anywhere in
                // the host.
                if (IsHost("youtube.com") || IsHost("youtu.be")) StartDownloadYoutube(m_Videourl);
                else if (IsHost("vimeo.com")) StartDownloadVimeo();
                else if (IsHost("dailymotion.com")) StartDownloadDailyMotion();
                else if (IsHost("metacafe.com")) StartDownloadMetacafe();
                else if (IsHost("facebook.com")) StartDownloadFacebook_old();
                else if (IsHost("twitch.tv")) StartDownloadTwitchTv();
                else if (IsHost("ustream.tv")) StartDownloadUstreamTv();
                else if (IsHost("bing.com")) StartDownloadBing();
                else if (IsHost("collegehumor.com")) StartDownloadCollegeHumor();
                else if (IsHost("academicearth.org")) StartDownloadAcademicearth();
                else if (IsHost("blip.tv")) StartDownloadBliptv();
                else if (IsHost("blinkx.com")) StartDownloadBlinkx();
                else if (IsHost("flickr.com")) StartDownloadFlickr();
                else if (IsHost("tv.adobe.com")) StartDownloadAdobeTv();
                else if (IsHost("56.com")) StartDownloadS56();
                else if (IsHost("bambuser.com")) StartDownloadBambuser();
                else if (IsHost("thevideo.me")) StartDownloadTheVideo();
                else if (IsHost("godtube.com")) StartDownloadGodTube();
                else if (IsHost("fc2.com")) StartDownloadVideofc2();
                else if (IsHost("lemonde.fr")) StartDownloadLemonde();
                else if (IsHost("photobucket.com")) StartDownloadPhotoBucket();
                else if (IsHost("sohu.com")) StartDownloadSohu();
                else if (IsHost("liveleak.com")) StartDownloadLiveleak();
                else if (IsHost("ign.com")) StartDownloadIGN();
                else if (IsHost("videa.hu")) StartDownloadVideahu();
                else if (IsHost("pandora.tv")) StartDownloadPandoraTv();
                else if (IsHost("rutube.ru")) StartDownloadRutube();
                else if (IsHost("bitchute.com")) StartDownloadBitchute();
                else if (IsHost("ok.ru")) StartDownloadOkru();
                else if (IsHost("rumble.com")) StartDownloadrumble();
                else if (IsHost("veoh.com")) StartDownloadVeoh();
                else if (IsHost("break.com")) StartDownloadBreak();
                else if (IsHost("ehow.com")) StartDownloadEHow();
                else if (IsHost("imdb.com")) StartDownloadImdb();
                // Hosts known only by the name their method carries.
                else if (sHost.Contains("anitube")) StartDownloadAnitube();
                else if (sHost.Contains("saymove") || sHost.Contains("say-move")) StartDownloadSayMove();
                else if (sHost.Contains("fmovies")) StartDownloadFmoviespe();
                else if (sHost.Contains("inspiretv")) StartDownloadInspiretv();
                else if (sHost.Contains("gardatec")) StartDownloadgardatec();
                else if (sHost.Contains("alvovik")) StartDownloadalvovik();
                else if (sHost.Contains("rutv")) StartDownloadRutv();
                else if (sHost.Contains("usawatchdog")) StartDownloadusawatchdog();
                else if (sHost.Contains("worldfloat")) StartDownloadWorldFloat();
                else if (sHost.Contains("zerodollar")) StartDownloadZeroDollar();
                else
                {
                    // The page is scanned first; DownloadErrorHandler hands it to the helper.
                    m_tryUnknown = true;
                    // The flag is set before the call, so an error raised during it takes the
                    // helper path in DownloadErrorHandler.
                    StartDownloadUnknown();
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("StartDownload", oException.Message);
                // The state is set before the error event so the form sees it.
                m_DownloadState = enumDownloadState.ErrorOccured;
                DownloadErrorHandler(this, oException);
            }
        }

        /// <summary>
        /// Adds one stream to a table shaped like oTable: URL, type (extension without the dot),
        /// quality name, and the quality's number from oResolutionValue (0 for a name it lacks).
        /// </summary>
        private void AddToDownloadTable(DataTable oDownloadTable, string sUrl, string sType, string sQuality)
        {
            try
            {
                // The lookup is case-sensitive: "hd720" gives 720, and "HD720" or a name not in
                // the table gives 0.
                int nResolution = 0;
                if (sQuality != null && oResolutionValue.ContainsKey(sQuality))
                {
                    nResolution = oResolutionValue[sQuality];
                }
                // Values go in column order, so the table needs these five columns in this order.
                // A type mismatch throws, is only logged, and the row is not added.
                oDownloadTable.Rows.Add(sUrl, sType, sQuality, nResolution, false);
            }
            catch (Exception oException)
            {
                oErrorLog.Write("AddToDownloadTable", oException.Message);
            }
        }

        #endregion

        #region Page fetching

        private string GetStringFromUrl(string sUrl, string sUserAgent)
        {
            // Keeps the session cookie exactly when bUseCookie is set.
            return GetStringFromUrl(sUrl, sUserAgent, bUseCookie);
        }

        /// <summary>
        /// With bKeepCookie the saved cookie (sCurrentCookie) goes with the request and a new
        /// Set-Cookie from the answer replaces it, so a page and the requests after it share a session.
        /// </summary>
        private string GetStringFromUrl(string sUrl, string sUserAgent, bool bKeepCookie)
        {
            // Passes a local copy of the field; the ref parameter can change only that copy, never
            // the field.
            CookieContainer oCookieContainer = oCookieContainerClassLevel;
            return GetStringFromUrl(sUrl, sUserAgent, bKeepCookie, ref oCookieContainer);
        }

        /// <summary>
        /// The container collects the cookies of every answer and sends them on the next request
        /// that gets the same container.
        /// </summary>
        private string GetStringFromUrl(string sUrl, string sUserAgent, bool bKeepCookie, ref CookieContainer oCookieContainer)
        {
            string sResponseUri = string.Empty, sContentType = string.Empty, sSetCookie = string.Empty;
            string sCookie = (bKeepCookie ? sCurrentCookie : string.Empty);
            // Always reads the body, unless the answer turns out to be a direct video or audio
            // file.
            string sResult = GetWebResponseText(sUrl, sUserAgent, string.Empty, sCookie, oCookieContainer, true, ref sResponseUri, ref sContentType, ref sSetCookie);
            if (bKeepCookie && !string.IsNullOrEmpty(sSetCookie))
            {
                sCurrentCookie = sSetCookie;
            }
            return sResult;
        }

        private string GetStringFromUrlUsingReferer(string sUrl, string sUserAgent, string sReferer)
        {
            string sResponseUri = string.Empty, sContentType = string.Empty, sSetCookie = string.Empty;
            // Sends no cookie and no container, so nothing from this answer is kept.
            return GetWebResponseText(sUrl, sUserAgent, sReferer, string.Empty, null, true, ref sResponseUri, ref sContentType, ref sSetCookie);
        }

        /// <summary>
        /// Requests a media link with a referer and returns the address it finally answers from
        /// (after redirects); its content type, without parameters, goes back through sContentType.
        /// The body is not read.
        /// </summary>
        private string GetStringFromUrlUsingRefererReturnResponseUri(string sUrl, string sUserAgent, string sReferer, ref string sContentType)
        {
            string sResponseUri = string.Empty, sSetCookie = string.Empty;
            // The body is not read, but sContentType and the final address are still filled in.
            GetWebResponseText(sUrl, sUserAgent, sReferer, string.Empty, null, false, ref sResponseUri, ref sContentType, ref sSetCookie);
            return sResponseUri;
        }

        /// <summary>
        /// Asks up to nCallCount times until an answer has text. Never returns null.
        /// </summary>
        private string GetStringFromUrlCallMultiple(string sUrl, string sUserAgent, int nCallCount)
        {
            string sResult = string.Empty;
            // A count of 0 or less makes no request and returns "". A direct file returns its
            // content type, which counts as text and ends the loop.
            for (int nCall = 0; nCall < nCallCount && string.IsNullOrEmpty(sResult); nCall++)
            {
                sResult = GetStringFromUrl(sUrl, sUserAgent);
            }
            return sResult;
        }

        /// <summary>
        /// Sends sCookie (when given) and returns the answer's Set-Cookie through sReturnedCookie.
        /// </summary>
        private string GetStringFromUrlAndReturnCookie(string sUrl, string sUserAgent, string sCookie, ref string sReturnedCookie)
        {
            string sResponseUri = string.Empty, sContentType = string.Empty;
            // sReturnedCookie is the raw Set-Cookie header, or null when the answer has none.
            return GetWebResponseText(sUrl, sUserAgent, string.Empty, sCookie, null, true, ref sResponseUri, ref sContentType, ref sReturnedCookie);
        }

        /// <summary>
        /// One request through the proxy when UseProxy is set, as GetStringFromUrlTwitch does. An
        /// answer of a video or audio type is a direct file: bDirectDownload is set and its content
        /// type is returned instead of the body. Any failure gives an empty string and is kept in
        /// oErrorObj.
        /// </summary>
        private string GetWebResponseText(string sUrl, string sUserAgent, string sReferer, string sCookie, CookieContainer oCookieContainer, bool bReadBody, ref string sResponseUri, ref string sContentType, ref string sSetCookie)
        {
            string sOutput = string.Empty;
            HttpWebResponse oResponse = null;
            try
            {
                // Reset first, so a failed request leaves it false.
                bDirectDownload = false;
                // A relative or malformed address throws UriFormatException here; it is caught and
                // gives "".
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(new Uri(sUrl));
                if (m_UseProxy)
                {
                    oRequest.Proxy = new WebProxy(m_Address, m_Port);
                }
                else
                {
                    oRequest.Proxy = null;
                }
                if (!string.IsNullOrEmpty(sUserAgent))
                {
                    oRequest.UserAgent = sUserAgent;
                }
                if (!string.IsNullOrEmpty(sReferer))
                {
                    oRequest.Referer = sReferer;
                }
                if (oCookieContainer != null)
                {
                    oRequest.CookieContainer = oCookieContainer;
                }
                if (!string.IsNullOrEmpty(sCookie))
                {
                    oRequest.Headers.Add(HttpRequestHeader.Cookie, sCookie);
                }
                Program.DoNotUnEscape(oRequest.Address);
                // HTTP error statuses throw WebException; those give "" and are kept in oErrorObj
                // without being logged.
                oResponse = (HttpWebResponse)oRequest.GetResponse();

                sResponseUri = oResponse.ResponseUri.ToString();
                // Parameters and case are dropped: "Video/MP4; codecs=x" becomes "video/mp4". A
                // missing header gives "".
                sContentType = Convert.ToString(oResponse.ContentType).Split(';')[0].Trim().ToLower();
                sSetCookie = oResponse.Headers[HttpResponseHeader.SetCookie];
                if (sContentType.StartsWith("video/") || sContentType.StartsWith("audio/"))
                {
                    bDirectDownload = true;
                    sOutput = sContentType;
                }
                else if (bReadBody)
                {
                    // Decoded with the system's default code page unless the body starts with a
                    // byte order mark; any charset the server names is ignored.
                    using (StreamReader oReader = new StreamReader(oResponse.GetResponseStream(), Encoding.Default))
                    {
                        sOutput = oReader.ReadToEnd();
                    }
                }
            }
            catch (Exception oException)
            {
                oErrorObj = oException;
                // Non-web failures are logged as well as kept.
                if (!(oException is WebException))
                {
                    oErrorLog.Write("GetStringFromUrl", oException.Message);
                }
            }
            finally
            {
                if (oResponse != null)
                {
                    // The response is always closed, even after an error or when the body was not
                    // read.
                    oResponse.Close();
                }
            }
            return sOutput;
        }

        /// <summary>
        /// Reads a Flickr video playlist and returns its stream address (the APP part followed by
        /// the FULLPATH part of the first STREAM element), or an empty string.
        /// </summary>
        private string GetFlickerDownloadUrl(string sPlaylistUrl)
        {
            string sDownloadUrl = string.Empty;
            try
            {
                // Uses the short agent "Mozilla/5.0"; an empty answer gives "".
                string sXml = GetStringFromUrl(sPlaylistUrl, "Mozilla/5.0");
                if (!string.IsNullOrEmpty(sXml))
                {
                    XmlDocument oXmlDoc = new XmlDocument();
                    // A null resolver keeps LoadXml from fetching any external DTD or entity.
                    oXmlDoc.XmlResolver = null;
                    oXmlDoc.LoadXml(sXml);
                    // Element names are case-sensitive, so only "STREAM" matches, and only the
                    // first such element is used.
                    XmlNodeList oStreams = oXmlDoc.GetElementsByTagName("STREAM");
                    if (oStreams.Count > 0)
                    {
                        XmlElement oStream = (XmlElement)oStreams[0];
                        // The two attributes are joined and then HTML-decoded, so "&amp;" becomes
                        // "&". A missing attribute adds "".
                        sDownloadUrl = HttpUtility.HtmlDecode(oStream.GetAttribute("APP") + oStream.GetAttribute("FULLPATH"));
                    }
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("GetFlickerDownloadUrl", oException.Message);
            }
            return sDownloadUrl;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Makes a link found on the current page absolute.
        /// </summary>
        private string MakeValidUrl(string sUrl)
        {
            return MakeValidUrl(sUrl, m_Videourl);
        }

        /// <summary>
        /// Makes a link absolute against sBaseUrl: "//host/x" takes the base's scheme, "/x" and
        /// "x" are resolved against the base; an absolute link is returned as it is.
        /// </summary>
        private string MakeValidUrl(string sUrl, string sBaseUrl)
        {
            try
            {
                if (string.IsNullOrEmpty(sUrl))
                {
                    return sUrl;
                }
                sUrl = sUrl.Trim().Replace(@"\/", "/");
                if (sUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || sUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    return sUrl;
                }
                // A relative or empty base throws, and the trimmed link is returned as it is.
                Uri oBaseUri = new Uri(sBaseUrl);
                if (sUrl.StartsWith("//"))
                {
                    return oBaseUri.Scheme + ":" + sUrl;
                }
                return new Uri(oBaseUri, sUrl).ToString();
            }
            catch (Exception oException)
            {
                oErrorLog.Write("MakeValidUrl", oException.Message);
            }
            return sUrl;
        }

        /// <summary>
        /// Decodes URL escapes (%xx and +).
        /// </summary>
        private string DecodedUrl(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return sText;
            }
            // "a%20b+c" becomes "a b c".
            return HttpUtility.UrlDecode(sText);
        }

        /// <summary>
        /// Group 1 of the first match of sPattern in sSource, or an empty string.
        /// </summary>
        private static string GetMatchedValue(string sSource, string sPattern)
        {
            if (string.IsNullOrEmpty(sSource))
            {
                return string.Empty;
            }
            // IgnoreCase, and Singleline lets '.' cross line breaks, so a pattern can span a whole
            // page.
            Match oMatch = Regex.Match(sSource, sPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // A pattern without a capture group returns "" even when it matches.
            if (oMatch.Success && oMatch.Groups.Count > 1)
            {
                return oMatch.Groups[1].Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns a \xNN escape (group 1 holds the two hex digits) into its character.
        /// </summary>
        private string MatchEvaluter(Match oMatch)
        {
            // The group "41" gives "A". Digits that are not hex make Convert.ToInt32 throw, which
            // reaches the regex replace call.
            return ((char)Convert.ToInt32(oMatch.Groups[1].Value, 16)).ToString();
        }

        /// <summary>
        /// Creates the downloader's WebBrowser once. Under Mono it constructs and shows nothing.
        /// </summary>
        private void CreateWbInstance()
        {
            try
            {
                // Created once and reused for later pages of the same download.
                if (oWebBrowser == null)
                {
                    oWebBrowser = new WebBrowser();
                    // Script errors on loaded pages are not shown as dialogs.
                    oWebBrowser.ScriptErrorsSuppressed = true;
                }
            }
            catch (Exception oException)
            {
                oErrorLog.Write("CreateWbInstance", oException.Message);
            }
        }

        #endregion
    }

    /// <summary>
    /// An immutable snapshot of progress. FileSize is 0 when the length is unknown, and
    /// DoWorkDashMpd passes the received count as both sizes.
    /// </summary>
    public class ProgressChangedEventArgs : System.EventArgs
    {
        private int m_Progress;
        private long m_FileSize;
        private long m_ReceivedSize;

        public ProgressChangedEventArgs(int nProgress, long nFileSize, long nReceivedSize)
        {
            m_Progress = nProgress;
            m_FileSize = nFileSize;
            m_ReceivedSize = nReceivedSize;
        }

        public int Progress
        {
            get { return m_Progress; }
        }

        public long FileSize
        {
            get { return m_FileSize; }
        }

        public long ReceivedSize
        {
            get { return m_ReceivedSize; }
        }
    }

    /// <summary>
    /// State of one part of a download split over several threads.
    /// </summary>
    public class ThreadStateInfo
    {
        public string sDownloadUrl = string.Empty;
        public string sPartFilePath = string.Empty;
        public string sUserAgent = string.Empty;
        /// <summary>
        /// With nEndpoint, the byte range this part covers; SaveDetail saves these with the entry.
        /// </summary>
        public long nStartpoint;
        public long nEndpoint;
        /// <summary>
        /// Bytes of this part received so far, saved with the entry.
        /// </summary>
        public long nReceivedSize;
        public bool bCompleted;
        /// <summary>
        /// These two flags are not written by SaveDetail, so they are false after LoadDetail.
        /// </summary>
        public bool bExit;
        public bool bErrorInner;
    }
}
