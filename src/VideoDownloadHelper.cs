using System;
using System.Linq;
using System.Web;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using System.Windows.Forms;

namespace VideoGrabber
{
    public class VideoDownloadHelper
    {
        #region delegates ...
        public delegate void delVideoDownloadCompleted(Object sender);
        public delegate void delDownloadStatus(Object sender, float  nProgress, bool bProcessRunning);
        public delegate void delAuthenticationRequired(Object sender);
        public delegate void delUnableToDownload(Object sender);
        public delegate void delVideoDownloadStarted(Object sender);
        public delegate void delAuthenticationFailed(Object sender);
        #endregion

        #region Events ...
        public event delDownloadStatus DownloadStatus;
        public event delAuthenticationRequired AuthenticationRequired;
        public event delUnableToDownload UnableToDownload;
        public event delVideoDownloadCompleted VideoDownloadCompleted;
        public event delVideoDownloadStarted VideoDownloadStarted;
        public event delAuthenticationFailed AuthenticationFailed;
        #endregion

        #region private variables ...


        private string sVideoProgress = string.Empty;
        private string sVideoSize = string.Empty;
        private string sAudioSize = string.Empty;


        private long nVideoSize = 0;
        private long nAudioSize = 0;
        private bool bAudio = false;

        private long m_FileSize = 0;
      
        private Process  m_Process  = null;
        private bool m_Terminated = false;
        private bool m_TerminatedWithError = false;
        private bool m_DownloadComplete  = false;
        private float m_DownloadProgress = 0.0f;


        private String m_VideoStreamFileName = string.Empty;
        private String m_AudioStreamFileName = string.Empty;

        private String m_FileName = string.Empty;
        private String m_DownloadLocation = string.Empty;
        private string m_UserId = string.Empty;
        private string m_UserPass = string.Empty;

        private bool m_UseAuthentication = false;

        private string m_VideoTitle = string.Empty;


        private bool m_DownloadStarted = false;
        private bool m_AlreadyDownloaded = false;
        private bool m_LoginAuthenticationFailed = false;

        private string m_ImageFilePath = string.Empty;

        private bool m_VideoPaused = false;
        private bool m_VideoStopped = false;

        private bool m_WaitingForAuthentication = false;

        public bool bSuppressAuthenticationFailed = false;

        private string m_TitleByProcess = string.Empty;

        int nDestCount = 0;


        private bool m_IsYTVideo = false;


        private bool m_TitleFetchonly = false;



        private bool m_LoginSuccess = false;

        private string sCurrentVideoId = string.Empty;
        private string sCurrentDlPath = string.Empty;

   
        #endregion

        #region properties ...

        public string TitleByProcess
        {
            get { return m_TitleByProcess; }
            set { m_TitleByProcess = value; }
        }

        public bool WaitingForAuthentication
        {
            get { return m_WaitingForAuthentication; }
            set { m_WaitingForAuthentication = value; }
        }


        public bool VideoStopped
        {
            get { return m_VideoStopped; }
            set { m_VideoStopped = value; }
        }

        public bool VideoPaused
        {
            get { return m_VideoPaused; }
            set { m_VideoPaused = value; }
        }


        public bool LoginAuthenticationFailed
        {
            get { return m_LoginAuthenticationFailed; }
            set { m_LoginAuthenticationFailed = value; }
        }

        public bool LoginSuccess
        {
            get { return m_LoginSuccess; }
            set { m_LoginSuccess = value; }
        }


        public bool IsYTVideo
        {
            get { return m_IsYTVideo; }
            set { m_IsYTVideo = value; }
        }


        public bool DownloadStarted
        {
            get { return m_DownloadStarted; }
            set { m_DownloadStarted = value; }
        }

        public bool AlreadyDownloaded
        {
            get { return m_AlreadyDownloaded; }
            set { m_AlreadyDownloaded = value; }
        }

        public string VideoTitle
        {
            get { return m_VideoTitle; }
            set { m_VideoTitle = value; }
        }

        public string ImageFilePath
        {
            get { return m_ImageFilePath; }
            set { m_ImageFilePath = value; }
        }

        public string UserId
        {
            get { return m_UserId; }
            set { m_UserId = value; }
        }
        public string UserPass
        {
            get { return m_UserPass; }
            set { m_UserPass = value; }
        }

        public bool UseAuthentication
        {
            get { return m_UseAuthentication; }
            set { m_UseAuthentication = value; }
        }

        public string DownloadLocation
        {
            get { return m_DownloadLocation; }
            set { m_DownloadLocation = value; }
        }

        public float DownloadProgress
        {
            get { return m_DownloadProgress; }
            set { m_DownloadProgress = value; }
        }

        public bool DownloadComplete
        {
            get { return m_DownloadComplete; }
            set { m_DownloadComplete = value; }
        }

        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }
        public String VideoStreamFileName
        {
            get { return m_VideoStreamFileName; }
            set { m_VideoStreamFileName = value; }
        }
        public String AudioStreamFileName
        {
            get { return m_AudioStreamFileName; }
            set { m_AudioStreamFileName = value; }
        }

        public bool Terminated
        {
            get { return m_Terminated; }
            set { m_Terminated = value; }
        }

        public bool TerminatedWithError
        {
            get { return m_TerminatedWithError; }
            set { m_TerminatedWithError = value; }
        }

        public Process Process
        {
            get { return m_Process; }
            set { m_Process = value; }
        }

        public long FileSize
        {
            get { return m_FileSize; }
            set { m_FileSize = value; }
        }

        #endregion


        /// <summary>
        /// Kills the current tool run. It then kills every other process whose image name matches
        /// the tool and whose command line contains the current video id, without regard to case.
        /// If a stop was requested, it renames the partial files so a later run does not resume or
        /// skip them.
        /// </summary>
        public void TerminateProcess()
        {
            try
            {
                if (m_Process != null)
                {
                    m_Process.Kill();


                    m_Process = null;

                    try
                    {

                        String sUploaderProcessFileName = System.IO.Path.GetFileName(sCurrentDlPath);
                        String sYTVideoId = sCurrentVideoId;

                        if (!String.IsNullOrEmpty(sYTVideoId))
                        {
                            sYTVideoId = sYTVideoId.ToLower();
                        }

                        foreach (KeyValuePair<Int32, String> sfmTaskProcess in GetProcessIdAndArguments(sUploaderProcessFileName))
                        {
                            bool bbMatched = false;

                            Int32 nTaskProcessId = sfmTaskProcess.Key;
                            String sTaskArguments = sfmTaskProcess.Value;

                            if (!String.IsNullOrEmpty(sTaskArguments))
                            {
                                sTaskArguments = sTaskArguments.ToLower();

                                // The video id is matched as a lower-case substring of the command
                                // line. An empty id would match every process of the tool.
                                if (sTaskArguments.Contains(sYTVideoId))
                                {
                                    bbMatched = true;
                                }
                            }

                            if (bbMatched)
                            {
                                Process oTaskProcessInfo = System.Diagnostics.Process.GetProcessById(nTaskProcessId);

                                if (oTaskProcessInfo != null)
                                {
                                    oTaskProcessInfo.Kill();
                                    oTaskProcessInfo = null;
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                    }




                }
            }
            catch (Exception)
            {
            }



            #region rename tmp files
            try
            {
                // Partial files are renamed only on stop. A pause leaves them in place under their
                // download names.
                if (m_VideoStopped)
                {
                    if (m_VideoStopped == true)
                    {
                        if (!String.IsNullOrEmpty(m_FileName))
                        {
                            RenameFile(m_FileName);
                        }

                        if (!String.IsNullOrEmpty(m_VideoStreamFileName))
                        {
                            // The stream files are renamed only when they differ from m_FileName,
                            // because that file has already been moved.
                            if (m_VideoStreamFileName != m_FileName)
                            {
                                RenameFile(m_VideoStreamFileName);
                            }
                        }


                        if (!String.IsNullOrEmpty(m_AudioStreamFileName))
                        {
                            if (m_AudioStreamFileName != m_FileName)
                            {
                                RenameFile(m_AudioStreamFileName);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            #endregion

        }

        /// <summary>
        /// Runs the tool's self-update and blocks the caller until it exits. Output is read only to
        /// drain the pipes, and any exception is logged.
        /// </summary>
        public static void Update(String sdlpath)
        {
            try
            {
                if (File.Exists(sdlpath))
                {
                    ProcessStartInfo psi = new ProcessStartInfo(sdlpath);
                    psi.Arguments = " --update";
                    psi.CreateNoWindow = true;
                    psi.ErrorDialog = false;

                    psi.RedirectStandardOutput = true;
                    psi.RedirectStandardError = true;


                    psi.UseShellExecute = false;


                    Process process = new Process() { StartInfo = psi, EnableRaisingEvents = true };
                    process.Exited += oUpdateProcess_Exited;
                    process.EnableRaisingEvents = true;
                    process.OutputDataReceived += oUpdateProcess_OutputDataReceived;
                    process.ErrorDataReceived += oUpdateProcess_ErrorDataReceived;

                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    process.WaitForExit();
                    Program.oErrorLog.Write("Update", "exit code " + process.ExitCode, "VideoDownloadHelper");

                    process.Dispose();
                                     
                }
            }
            catch (Exception oEx)
            {

                Program.oErrorLog.Write("Update", oEx.Message, "VideoDownloadHelper");
            }
        }

        private static void oUpdateProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            return;
        }

        private static void oUpdateProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            return;
        }

        private static void oUpdateProcess_Exited(Object sender, EventArgs e)
        {
            try
            {
                
                Process proc = sender as Process;


            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Quotes one argument by the usual Windows command-line rules. Backslashes are doubled
        /// only before a quote or at the end of the text, so C:\a b\ becomes "C:\a b\\" and a"b
        /// becomes "a\"b". Null or empty text gives "".
        /// </summary>
        private static String QuoteArgument(String sValue)
        {
            if (String.IsNullOrEmpty(sValue))
            {
                return "\"\"";
            }

            StringBuilder sbQuoted = new StringBuilder("\"");
            int nBackslashes = 0;

            foreach (char c in sValue)
            {
                if (c == '\\')
                {
                    nBackslashes++;
                }
                else if (c == '"')
                {
                    sbQuoted.Append('\\', nBackslashes * 2 + 1);
                    sbQuoted.Append(c);
                    nBackslashes = 0;
                }
                else
                {
                    sbQuoted.Append('\\', nBackslashes);
                    sbQuoted.Append(c);
                    nBackslashes = 0;
                }
            }

            sbQuoted.Append('\\', nBackslashes * 2);
            sbQuoted.Append('"');

            return sbQuoted.ToString();
        }

        /// <summary>
        /// Runs the tool in simulate mode with the stored credentials and blocks until it exits. It
        /// returns true only if an output line showed a cookie check. m_TitleFetchonly is cleared
        /// afterwards, so a download run by this helper later is read as a download, and the
        /// title is what it was before, as the simulate run prints log lines and no title.
        /// </summary>
        public bool TryLogin(String sVideoId, String sdlpath)
        {

            m_LoginSuccess = false;
            try
            {

                String sparams = string.Empty;
                String sTitleBeforeLogin = m_VideoTitle;
                m_TitleFetchonly = true;

                String sVideoAppendText = "-Downloaded by Teldato";

                // The download location and marker are placed inside the quoted -o template
                // without QuoteArgument, so a location ending in a backslash or containing a quote
                // changes how the template is split.
                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --simulate -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                LaunchHelper(sdlpath, sparams);
                m_TitleFetchonly = false;
                m_VideoTitle = sTitleBeforeLogin;

            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("TryLogin", oEx.Message, "VideoDownloadHelper");
            }

            return m_LoginSuccess;
        }

        /// <summary>
        /// Starts the download on a background thread, so this returns at once and all events are
        /// raised from that thread. nDestCount is reset here so stream numbering starts again for
        /// each download.
        /// </summary>
        public void DownloadVideo(String sVideoId, String sdlpath)
        {
            try
            {

                nDestCount = 0;

                List<Object> bb = new List<Object>();
                bb.Add(sVideoId);
                bb.Add(sdlpath);

                ParameterizedThreadStart vdApiParameterizedThreadStart = new ParameterizedThreadStart(this.DownloadVideoProcess);
                Thread vdApiThread = new Thread(vdApiParameterizedThreadStart);
                vdApiThread.IsBackground = true;
                vdApiThread.Start(bb);
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("DownloadVideo", oEx.Message, "VideoDownloadHelper");
            }
        }


        private String GetValidFileName(String sFilename)
        {
            String sValidFileName = sFilename;

            try
            {

                String sInvalidChars = new string(Path.GetInvalidFileNameChars());

                // Removes every character invalid in a file name. A title made only of such
                // characters becomes empty, and null is returned unchanged.
                sValidFileName = System.Text.RegularExpressions.Regex.Replace(sValidFileName, "[" + System.Text.RegularExpressions.Regex.Escape(sInvalidChars) + "]", "");


            }
            catch (Exception oEx)
            {

                Program.oErrorLog.Write("GetValidFileName", oEx.Message, "VideoDownloadHelper");
            }

            return sValidFileName;
        }

        /// <summary>
        /// Usually runs a title and thumbnail fetch and then the real download. The title found is
        /// used as the output name so it is known before the tool reports it. Outcomes are reported
        /// once, by the first of: completed, paused/stopped status, or unable-to-download. State
        /// from an earlier call, such as m_VideoTitle, m_FileName or m_DownloadComplete, is not
        /// cleared here.
        /// </summary>
        private void DownloadVideoProcess(Object obj)
        {
            try
            {
                m_VideoPaused = false;
                m_VideoStopped = false;

                // The argument list holds the video id and the tool path, in that order, as built
                // by DownloadVideo.
                List<Object> bb = (List<Object>)obj;

                String sVideoId = Convert.ToString(bb[0]);
                String sdlpath = Convert.ToString(bb[1]);

                sCurrentVideoId = sVideoId;
                sCurrentDlPath = sdlpath;

                bb.Clear();

                String sparams = String.Empty;
                String sVideoAppendText = "-Downloaded by Teldato";

                if (m_IsYTVideo)
                {
                    if (m_UseAuthentication)
                    {

                        String sFilenameTitle = string.Empty;
                        // The title is fetched only when none was set by the caller. A preset
                        // title skips the fetch and is used directly as the file name.
                        if (String.IsNullOrEmpty(m_VideoTitle))
                        {
                            m_TitleFetchonly = true;
                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist --get-title --get-thumbnail -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                            LaunchHelper(sdlpath, sparams);
                            m_TitleFetchonly = false;

                            sFilenameTitle = m_VideoTitle;
                            if (String.IsNullOrEmpty(m_VideoTitle))
                            {
                                m_VideoTitle = m_TitleByProcess;
                                sFilenameTitle = m_TitleByProcess;
                            }

                            if (!String.IsNullOrEmpty(m_VideoTitle))
                            {
                                if(VideoDownloadStarted != null)
                                {
                                    VideoDownloadStarted(this);
                                }
                            }

                            String sValidFileName = GetValidFileName(sFilenameTitle);
                            if (!String.IsNullOrEmpty(sFilenameTitle))
                            {
                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sValidFileName + sVideoAppendText);

                            }
                            else
                            {
                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                            }
                        }
                        else
                        {
                            sFilenameTitle = m_VideoTitle;
                            String sValidFileName = GetValidFileName(sFilenameTitle);
                            if (!String.IsNullOrEmpty(sFilenameTitle))
                            {
                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sValidFileName + sVideoAppendText);
                            }
                            else
                            {
                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                            }
                        }
                    
                        LaunchHelper(sdlpath, sparams);

                        // Completed is raised after either an "already downloaded" line or a
                        // merge/100% result. When the file already existed, its size on disk and
                        // 100% are reported first.
                        if ((m_AlreadyDownloaded) || (m_DownloadComplete))
                        {

                            if (m_AlreadyDownloaded)
                            {
                                if ((!String.IsNullOrEmpty(m_FileName)) && (File.Exists(m_FileName)))
                                {
                                    FileInfo fi = new FileInfo(m_FileName);
                                    m_FileSize = fi.Length;
                                    fi = null;
                                }

                                m_DownloadProgress = 100;

                                if (!String.IsNullOrEmpty(m_VideoTitle))
                                {
                                    if (DownloadStatus != null)
                                    {
                                        DownloadStatus(this, m_DownloadProgress, true);
                                    }
                                }
                            }

                            // Return only happens inside the handler check, so with no Completed
                            // handler the code goes on to the pause and unable-to-download checks.
                            if (VideoDownloadCompleted != null)
                            {
                                VideoDownloadCompleted(this);
                                return;
                            }
                        }

                    }
                    else
                    {
                        m_TitleFetchonly = true;
                        sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist --get-title --get-thumbnail -o \"{1}%(title)s{2}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, sVideoAppendText);
                        LaunchHelper(sdlpath, sparams);
                        m_TitleFetchonly = false;

                        String sFilenameTitle = string.Empty;
                        sFilenameTitle = m_VideoTitle;

                        // A title of "_" is treated as missing, and the name taken from the
                        // process is used instead.
                        if (m_VideoTitle == "_")
                        {
                            m_VideoTitle = string.Empty;
                        }

                        if (String.IsNullOrEmpty(m_VideoTitle))
                        {
                            m_VideoTitle = m_TitleByProcess;
                            sFilenameTitle = m_TitleByProcess;
                        }

                        String sValidFileName1 = GetValidFileName(sFilenameTitle);

                        if (!String.IsNullOrEmpty(m_VideoTitle))
                        {
                            if (VideoDownloadStarted != null)
                            {
                                VideoDownloadStarted(this);
                            }
                        }
                        // With a known title the output name is fixed as the cleaned title plus
                        // marker. Otherwise the tool's own %(title)s template is used.
                        if (!String.IsNullOrEmpty(sFilenameTitle))
                        {
                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -o \"{1}{2}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, sValidFileName1 + sVideoAppendText);
                        }
                        else
                        {
                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -o \"{1}%(title)s{2}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, sVideoAppendText);
                        }

                        LaunchHelper(sdlpath, sparams);

                        if ((m_AlreadyDownloaded) || (m_DownloadComplete))
                        {

                            if (m_AlreadyDownloaded)
                            {
                                if ((!String.IsNullOrEmpty(m_FileName)) && (File.Exists(m_FileName)))
                                {
                                    FileInfo fi = new FileInfo(m_FileName);
                                    m_FileSize = fi.Length;
                                    fi = null;
                                }

                                m_DownloadProgress = 100;

                                if (!String.IsNullOrEmpty(m_VideoTitle))
                                {
                                    if (DownloadStatus != null)
                                    {
                                        DownloadStatus(this, m_DownloadProgress, true);
                                    }
                                }
                            }
                            if (VideoDownloadCompleted != null)
                            {
                                VideoDownloadCompleted(this);
                                return;
                            }
                        }

                        if (!m_VideoPaused && !m_VideoStopped)
                        {
                            // The listener may hand over a login while handling
                            // AuthenticationRequired; the run is then tried again with it.
                            if (m_IsYTVideo && !m_UseAuthentication && (!m_AlreadyDownloaded) && (!m_DownloadStarted) && (!m_DownloadComplete))
                            {
                                if (AuthenticationRequired != null)
                                {
                                    AuthenticationRequired(this);
                                    if (m_UseAuthentication)
                                    {



                                        sFilenameTitle = string.Empty;
                                        if (String.IsNullOrEmpty(m_VideoTitle))
                                        {
                                            m_TitleFetchonly = true;
                                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist --get-title --get-thumbnail -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);

                                            LaunchHelper(sdlpath, sparams);
                                            m_TitleFetchonly = false;

                                            sFilenameTitle = m_VideoTitle;
                                            if (String.IsNullOrEmpty(m_VideoTitle))
                                            {
                                                m_VideoTitle = m_TitleByProcess;
                                                sFilenameTitle = m_TitleByProcess;
                                            }

                                            if (!String.IsNullOrEmpty(m_VideoTitle))
                                            {
                                                if (VideoDownloadStarted != null)
                                                {
                                                    VideoDownloadStarted(this);
                                                }
                                            }
                                            String sValidFileName = GetValidFileName(sFilenameTitle);
                                            if (!String.IsNullOrEmpty(sFilenameTitle))
                                            {
                                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sValidFileName + sVideoAppendText);

                                            }
                                            else
                                            {
                                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                                            }
                                        }
                                        else
                                        {
                                            sFilenameTitle = m_VideoTitle;

                                            String sValidFileName = GetValidFileName(sFilenameTitle);
                                            if (!String.IsNullOrEmpty(sFilenameTitle))
                                            {
                                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sValidFileName + sVideoAppendText);

                                            }
                                            else
                                            {
                                                sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                                            }
                                        }

                                        LaunchHelper(sdlpath, sparams);


                                        if ((m_AlreadyDownloaded) || (m_DownloadComplete))
                                        {

                                            if (m_AlreadyDownloaded)
                                            {
                                                if ((!String.IsNullOrEmpty(m_FileName)) && (File.Exists(m_FileName)))
                                                {
                                                    FileInfo fi = new FileInfo(m_FileName);
                                                    m_FileSize = fi.Length;
                                                    fi = null;
                                                }

                                                m_DownloadProgress = 100;

                                                if (!String.IsNullOrEmpty(m_VideoTitle))
                                                {
                                                    if (DownloadStatus != null)
                                                    {
                                                        DownloadStatus(this, m_DownloadProgress, true);
                                                    }
                                                }

                                            }

                                            if (VideoDownloadCompleted != null)
                                            {
                                                VideoDownloadCompleted(this);
                                                return;
                                            }
                                        }
                                    
                                    }
                                    else
                                    {
                                        // When bSuppressAuthenticationFailed is set, the method
                                        // returns quietly and no event is raised.
                                        if (!bSuppressAuthenticationFailed)
                                        {
                                            if (AuthenticationFailed != null)
                                            {
                                                AuthenticationFailed(this);
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    m_TitleFetchonly = true;
                    sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist --get-title --get-thumbnail -o \"{1}%(title)s{2}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, sVideoAppendText);
                    LaunchHelper(sdlpath, sparams);
                    m_TitleFetchonly = false;

                    String sFilenameTitle = string.Empty;
                    sFilenameTitle = m_VideoTitle;

                    if (m_VideoTitle == "_")
                    {
                        m_VideoTitle = string.Empty;
                    }

                    if (String.IsNullOrEmpty(m_VideoTitle))
                    {
                        m_VideoTitle = m_TitleByProcess;
                        sFilenameTitle = m_TitleByProcess;
                    }

                    String sValidFileName1 = GetValidFileName(sFilenameTitle);
                    if(!String.IsNullOrEmpty(m_VideoTitle))
                    {
                        if (VideoDownloadStarted != null)
                        {
                            VideoDownloadStarted(this);
                        }
                    }
                    if (!String.IsNullOrEmpty(sFilenameTitle))
                    {
                        sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -o \"{1}{2}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, sValidFileName1 + sVideoAppendText);
                    }
                    else
                    {
                        sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -o \"{1}%(title)s{2}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, sVideoAppendText);
                    }

                    LaunchHelper(sdlpath, sparams);

                    if ((m_AlreadyDownloaded) || (m_DownloadComplete))
                    {

                        if (m_AlreadyDownloaded)
                        {
                            if ((!String.IsNullOrEmpty(m_FileName)) && (File.Exists(m_FileName)))
                            {
                                FileInfo fi = new FileInfo(m_FileName);
                                m_FileSize = fi.Length;
                                fi = null;
                            }

                            m_DownloadProgress = 100;

                            if (!String.IsNullOrEmpty(m_VideoTitle))
                            {
                                if (DownloadStatus != null)
                                {
                                    DownloadStatus(this, m_DownloadProgress, true);
                                }
                            }
                            
                        }
                        if (VideoDownloadCompleted != null)
                        {
                            VideoDownloadCompleted(this);
                            return;
                        }
                    }

                    if (!m_VideoPaused && !m_VideoStopped)
                    {

                        if (m_IsYTVideo && !m_UseAuthentication && (!m_AlreadyDownloaded) && (!m_DownloadStarted) && (!m_DownloadComplete))
                        {
                            if (AuthenticationRequired != null)
                            {
                                if (m_UseAuthentication)
                                {



                                    sFilenameTitle = string.Empty;
                                    if (String.IsNullOrEmpty(m_VideoTitle))
                                    {
                                        m_TitleFetchonly = true;
                                        sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist --get-title --get-thumbnail -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);

                                        LaunchHelper(sdlpath, sparams);
                                        m_TitleFetchonly = false;

                                        sFilenameTitle = m_VideoTitle;
                                        if (String.IsNullOrEmpty(m_VideoTitle))
                                        {
                                            m_VideoTitle = m_TitleByProcess;
                                            sFilenameTitle = m_TitleByProcess;
                                        }

                                        if (!String.IsNullOrEmpty(m_VideoTitle))
                                        {
                                            if (VideoDownloadStarted != null)
                                            {
                                                VideoDownloadStarted(this);
                                            }
                                        }
                                        String sValidFileName = GetValidFileName(sFilenameTitle);
                                        if (!String.IsNullOrEmpty(sFilenameTitle))
                                        {
                                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sValidFileName + sVideoAppendText);

                                        }
                                        else
                                        {
                                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                                        }
                                    }
                                    else
                                    {
                                        sFilenameTitle = m_VideoTitle;

                                        String sValidFileName = GetValidFileName(sFilenameTitle);
                                        if (!String.IsNullOrEmpty(sFilenameTitle))
                                        {
                                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sValidFileName + sVideoAppendText);
                                        }
                                        else
                                        {
                                            sparams = String.Format(" --no-part --no-mtime --restrict-filenames --no-playlist -u {2} -p {3} -o \"{1}%(title)s{4}.%(ext)s\" {0}", QuoteArgument(sVideoId), m_DownloadLocation, QuoteArgument(m_UserId), QuoteArgument(m_UserPass), sVideoAppendText);
                                        }
                                    }

                                    LaunchHelper(sdlpath, sparams);


                                    if ((m_AlreadyDownloaded) || (m_DownloadComplete))
                                    {

                                        if (m_AlreadyDownloaded)
                                        {
                                            if ((!String.IsNullOrEmpty(m_FileName)) && (File.Exists(m_FileName)))
                                            {
                                                FileInfo fi = new FileInfo(m_FileName);
                                                m_FileSize = fi.Length;
                                                fi = null;
                                            }

                                            m_DownloadProgress = 100;

                                            if (!String.IsNullOrEmpty(m_VideoTitle))
                                            {
                                                if (DownloadStatus != null)
                                                {
                                                    DownloadStatus(this, m_DownloadProgress, true);
                                                }
                                            }

                                        }

                                        if (VideoDownloadCompleted != null)
                                        {
                                            VideoDownloadCompleted(this);
                                            return;
                                        }
                                    }

                                }
                                else
                                {
                                    if (!bSuppressAuthenticationFailed)
                                    {
                                        if (AuthenticationFailed != null)
                                        {
                                            AuthenticationFailed(this);
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }

                }

                // A pause or stop overrides the unable-to-download report. DownloadStatus is sent
                // with bProcessRunning false.
                if ((m_VideoPaused) || (m_VideoStopped))
                {


                    #region rename tmp files
                    if (m_VideoStopped == true)
                    {
                        if (!String.IsNullOrEmpty(m_FileName))
                        {
                            RenameFile(m_FileName);
                        }

                        if (!String.IsNullOrEmpty(m_VideoStreamFileName))
                        {
                            if (m_VideoStreamFileName != m_FileName)
                            {
                                RenameFile(m_VideoStreamFileName);
                            }
                        }


                        if (!String.IsNullOrEmpty(m_AudioStreamFileName))
                        {
                            if (m_AudioStreamFileName != m_FileName)
                            {
                                RenameFile(m_AudioStreamFileName);
                            }
                        }
                    }
                    #endregion

                    if (DownloadStatus != null)
                    {
                        DownloadStatus(this, m_DownloadProgress, false);

                        return;
                    }
                }

                // UnableToDownload is raised only when no progress line, merge or existing file
                // was seen during the whole call.
                if (!m_AlreadyDownloaded && !m_DownloadStarted && !m_DownloadComplete)
                {
                    if (UnableToDownload != null)
                    {
                        UnableToDownload(this);
                        return;
                    }
                }
            }
            catch (Exception oEx)
            {

                Program.oErrorLog.Write("DownloadVideoProcess", oEx.Message, "VideoDownloadHelper");
            }


        }

        /// <summary>
        /// Moves the file to a free name built from the time, a counter and the milliseconds. For
        /// example, video.mp4 at 2024-03-05 07:08:09.123 becomes "video_2024 03 05_07 08
        /// 09_1_123.mp4". The counter rises until the name is unused. A missing file is skipped.
        /// </summary>
        private void RenameFile(String sFileName)
        {
            try
            {
                if (!String.IsNullOrEmpty(sFileName))
                {
                    if (File.Exists(sFileName))
                    {
                        String sFileDir = Path.GetDirectoryName(sFileName);
                        String sFileNameWithoutExt = Path.GetFileNameWithoutExtension(sFileName);
                        String sFileExt = Path.GetExtension(sFileName);

                        String sFileNameNew = sFileName;

                        Int32 nCnt = 1;

                        DateTime dtNow = DateTime.Now;

                        
                        sFileNameNew = Path.Combine(sFileDir, sFileNameWithoutExt + "_" + String.Format("{0} {1:d2} {2:d2}", dtNow.Year, dtNow.Month, dtNow.Day) + "_" + String.Format("{0:d2} {1:d2} {2:d2}", dtNow.Hour, dtNow.Minute, dtNow.Second) + "_" + nCnt.ToString() + "_" + dtNow.Millisecond.ToString() + sFileExt);

                        while (File.Exists(sFileNameNew))
                        {
                            nCnt++;
                            sFileNameNew = Path.Combine(sFileDir, sFileNameWithoutExt + "_" + String.Format("{0} {1:d2} {2:d2}", dtNow.Year, dtNow.Month, dtNow.Day) + "_" + String.Format("{0:d2} {1:d2} {2:d2}", dtNow.Hour, dtNow.Minute, dtNow.Second) + "_" + nCnt.ToString() + "_" + DateTime.Now.Millisecond.ToString() + sFileExt);
                        }


                        File.Move(sFileName, sFileNameNew);
                    }
                }
            }
            catch (Exception oEx)
            {

                Program.oErrorLog.Write("RenameFile", oEx.Message, "VideoDownloadHelper");
            }
        }

        /// <summary>
        /// Runs the tool and blocks until it exits. Output lines are handled on a background thread
        /// by oProcess_OutputDataReceived, and m_Process points to this run so TerminateProcess can
        /// kill it. Standard error is not redirected. Once the download is paused or stopped, only
        /// a title fetch or login still runs, so a stop during the title fetch starts no download.
        /// </summary>
        private void LaunchHelper(String sdlpath, String sParams)
        {
            try
            {
                if ((m_VideoPaused || m_VideoStopped) && !m_TitleFetchonly)
                {
                    return;
                }
                ProcessStartInfo psi = new ProcessStartInfo(sdlpath);
                psi.Arguments = sParams;
                psi.CreateNoWindow = true;
                psi.ErrorDialog = false;

                psi.RedirectStandardOutput = true;

                psi.UseShellExecute = false;

                psi.RedirectStandardInput = true;

                Process proc = new Process();
                proc.StartInfo = psi;
                proc.EnableRaisingEvents = true;
                proc.Exited += oProcess_Exited;
                proc.EnableRaisingEvents = true;
                proc.OutputDataReceived += oProcess_OutputDataReceived;
                proc.Start();

                m_Process = proc;


                proc.BeginOutputReadLine();
                proc.WaitForExit();

                // This is called from the download worker thread, not only the UI thread.
                Application.DoEvents();
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("LaunchHelper", oEx.Message, "VideoDownloadHelper");
            }
        }
        private void oProcess_OutputDataReceived(Object sender, DataReceivedEventArgs e)
        {
            try
            {
                Process proc = (Process)sender;

                String sDataReceived = e.Data;

                // Progress line pattern: group 1 is the percent (for example "45.3"), group 2 is
                // the size token up to the next space (for example "1890.99MiB"). The dot between
                // the digit runs matches any character, not only a decimal point.
                String sPattern = @"\[download\][ ]{0,}(\d{1,}.\d{1,})%[ ]{0,}of[ ]{0,}(.*?)[ ]";

                if (sDataReceived != null)
                {
                    // The tool puts "~" before estimated sizes. It is removed before any matching,
                    // so "~12.5MiB" is parsed as "12.5MiB".
                    if (sDataReceived.Contains("~"))
                    {
                        sDataReceived = sDataReceived.Replace("~", String.Empty);
                    }
                }

                if (!String.IsNullOrEmpty(sDataReceived))
                {
                    String sLowerData = sDataReceived.ToLower();

                    // During a title fetch every output line is either the thumbnail URL or the
                    // title. Only the first non-URL line becomes the title, because later lines
                    // are ignored once m_VideoTitle is set.
                    if (m_TitleFetchonly)
                    {
                        if ((sLowerData.StartsWith("http:")) || (sLowerData.StartsWith("https:")))
                        {
                            m_ImageFilePath = sDataReceived;
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(m_VideoTitle))
                            {
                                if (!String.IsNullOrEmpty(sDataReceived))
                                {
                                    sDataReceived = sDataReceived.Trim();
                                }
                                m_VideoTitle = sDataReceived;
                            }
                        }
                    }

                    // Any output line containing "checking cookie" counts as a successful login;
                    // TryLogin returns this flag.
                    if (sLowerData.Contains("checking cookie"))
                    {
                        m_LoginSuccess = true;
                    }

                    if (sLowerData.Contains("resuming"))
                    {

                    }
                    else if (sLowerData.Contains("merging"))
                    {
                        // The merged output file name is the last double-quoted text on the merge
                        // line. Merging marks the download complete even if no progress line
                        // reached 100.
                        String sMergePattern = @"\""(.*?)\""$";

                        System.Text.RegularExpressions.Match sMatch = System.Text.RegularExpressions.Regex.Match(sDataReceived, sMergePattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        if (sMatch != null)
                        {
                            if ((!String.IsNullOrEmpty(sMatch.Value)) && (sMatch.Groups.Count > 1))
                            {
                                m_FileName = sMatch.Groups[1].Value;
                            }
                        }

                        m_DownloadComplete = true;

                        if (DownloadStatus != null)
                        {
                            DownloadStatus(this, m_DownloadProgress, true);
                        }
                    }
                    else if (sLowerData.Contains("destination"))
                    {
                        string sFilenameTitle = m_VideoTitle;
                        if (string.IsNullOrEmpty(sFilenameTitle))
                        {
                            sFilenameTitle = m_TitleByProcess;
                        }

                        String sValidFileName = GetValidFileName(sFilenameTitle);

                        // Everything after "destination:" up to the end of the line is taken as
                        // the output path.
                        String sDestPattern = @"destination:[ ]{0,}(.*?)$";

                        String sNewFileName = string.Empty;

                        System.Text.RegularExpressions.Match sMatch = System.Text.RegularExpressions.Regex.Match(sDataReceived, sDestPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        if (sMatch != null)
                        {
                            if ((!String.IsNullOrEmpty(sMatch.Value)) && (sMatch.Groups.Count > 1))
                            {
                                nDestCount++;
                                sNewFileName = sMatch.Groups[1].Value;

                                String sFileNameWithoutExt = Path.GetDirectoryName(sNewFileName);
                                String sFileNameOnly = Path.GetFileNameWithoutExtension(sNewFileName);
                                String sFileExtOnly = Path.GetExtension(sNewFileName);

                                String sVideoAppendText = "-Downloaded by Teldato";

                                // The appended marker is removed to see if any real title is left.
                                // If nothing is left, the cleaned title is put back so the path is
                                // not just the marker text.
                                sFileNameOnly = sFileNameOnly.Replace(sVideoAppendText, "");
                                sFileNameOnly = sFileNameOnly.Trim(new Char[] { ' ', '\r', '\n', '\t', '\0' });

                                if (String.IsNullOrEmpty(sFileNameOnly))
                                {
                                    sFileNameOnly = sValidFileName;

                                    sNewFileName = Path.Combine(sFileNameWithoutExt, sFileNameOnly + sVideoAppendText + sFileExtOnly);
                                }
                            }
                        }

                        // The second Destination line of a run is treated as the audio stream.
                        // After that, size updates go to the audio size, and the file size becomes
                        // video size plus audio size.
                        if (nDestCount == 2)
                        {
                            bAudio = true;
                            m_AudioStreamFileName = sNewFileName;
                        }
                        else
                        {
                            m_VideoStreamFileName = sNewFileName;
                        }

                        // m_FileName is filled only when it is still empty, so a name already set
                        // by a merge or an "already downloaded" line is kept.
                        if (String.IsNullOrEmpty(m_FileName))
                        {
                            m_FileName = m_VideoStreamFileName;
                        }

                        if (String.IsNullOrEmpty(m_FileName))
                        {
                            m_FileName = m_AudioStreamFileName;
                        }



                    }
                    else
                    {


                        bool bbIsFragCalc = false;

                        if (sLowerData.Contains("frag"))
                        {
                            // With fragment output the pattern also takes the current and total
                            // fragment numbers in groups 3 and 4, so "[download] 100.0% of
                            // 10.00MiB at ... (frag 0/25)" gives 100.0, 10.00MiB, 0 and 25.
                            sPattern = @"\[download\][ ]{0,}(\d{1,}.\d{1,})%[ ]{0,}of[ ]{0,}(.*?)[ ].*?frag[ ]{0,}([\d]{1,})/([\d]{1,})";
                            bbIsFragCalc = true;
                        }



                        System.Text.RegularExpressions.Match sMatch = System.Text.RegularExpressions.Regex.Match(sDataReceived, sPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        if ((sMatch != null) && (!String.IsNullOrEmpty(sMatch.Value)))
                        {
                            if (sMatch.Groups.Count > 1)
                            {

                                if (!m_DownloadStarted)
                                {
                                    m_DownloadStarted = true;

                                    if (VideoDownloadStarted != null)
                                    {
                                        VideoDownloadStarted(this);
                                    }
                                }

                                sVideoProgress = sMatch.Groups[1].Value;

                                if (bbIsFragCalc)
                                {
                                    if (!String.IsNullOrEmpty(sVideoProgress))
                                    {
                                        if (Convert.ToSingle(sVideoProgress, CultureInfo.InvariantCulture) >= 100f)
                                        {
                                            Int32 nFragCurrentCount = 0;
                                            Int32 nFragTotalCount = 0;
                                            if (sMatch.Groups.Count > 3)
                                            {
                                                if (!String.IsNullOrEmpty(sMatch.Groups[3].Value))
                                                {
                                                    nFragCurrentCount = Convert.ToInt32(sMatch.Groups[3].Value);
                                                }
                                            }
                                            if (sMatch.Groups.Count > 4)
                                            {
                                                if (!String.IsNullOrEmpty(sMatch.Groups[4].Value))
                                                {
                                                    nFragTotalCount = Convert.ToInt32(sMatch.Groups[4].Value);
                                                }
                                            }

                                            // A 100% reading at fragment 0 of a known total is
                                            // dropped, so progress is not reported as finished
                                            // before the first fragment has arrived.
                                            if ((nFragCurrentCount == 0) && (nFragTotalCount > 0))
                                            {
                                                return;
                                            }
                                        }
                                    }
                                
                                }

                                if (!String.IsNullOrEmpty(sVideoProgress))
                                {
                                    m_DownloadProgress = Convert.ToSingle(sVideoProgress, CultureInfo.InvariantCulture);
                                }

                               

                                String sNewSize = sMatch.Groups[2].Value; ;
                                long nNewSize = getSizeInBytes(sNewSize);
                                String sTTx = "sVideoProgress:" + sVideoProgress;


                                if (!bAudio)
                                {
                                    // Size fields change only when the reported size text changes.
                                    // For example, 100.00MiB of video plus 3.00MiB of audio gives
                                    // FileSize 108003328.
                                    if (sNewSize != sVideoSize)
                                    {
                                        nVideoSize = nNewSize;
                                        sVideoSize = sNewSize;
                                        sTTx += " ,videosize:" + sVideoSize;
                                        m_FileSize = nVideoSize + nAudioSize;
                                    }
                                }
                                else
                                {
                                    if (sNewSize != sAudioSize)
                                    {
                                        sAudioSize = sNewSize;
                                        nAudioSize = nNewSize;
                                        sTTx += " ,audiosize:" + sAudioSize;
                                        m_FileSize = nVideoSize + nAudioSize;
                                    }
                                }

                                if (DownloadStatus != null)
                                {
                                    DownloadStatus(this, m_DownloadProgress, true);
                                }



                            }

                        }
                        else
                        {
                            if (sLowerData.Contains("has already been downloaded"))
                            {

                                // Finds the existing file path from the line. It must end in
                                // "Teldato" plus one of the listed extensions, or
                                // m_AlreadyDownloaded stays false.
                                sPattern = @"\[download\][ ]{0,}(.*?Teldato\.(mp4|flv|m4a|mp3|webm|mkv))";


                                sMatch = System.Text.RegularExpressions.Regex.Match(sDataReceived, sPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                                if (sMatch != null)
                                {
                                    if ((!String.IsNullOrEmpty(sMatch.Value)) && (sMatch.Groups.Count > 1))
                                    {
                                        string sFilenameTitle = m_VideoTitle;
                                        if (string.IsNullOrEmpty(sFilenameTitle))
                                        {
                                            sFilenameTitle = m_TitleByProcess;
                                        }

                                        String sValidFileName = GetValidFileName(sFilenameTitle);

                                        String sNewFileName = sMatch.Groups[1].Value;

                                        String sFileNameWithoutExt = Path.GetDirectoryName(sNewFileName);
                                        String sFileNameOnly = Path.GetFileNameWithoutExtension(sNewFileName);
                                        String sFileExtOnly = Path.GetExtension(sNewFileName);

                                        String sVideoAppendText = "-Downloaded by Teldato";

                                        sFileNameOnly = sFileNameOnly.Replace(sVideoAppendText, "");
                                        sFileNameOnly = sFileNameOnly.Trim(new Char[] { ' ', '\r', '\n', '\t', '\0' });

                                        if (String.IsNullOrEmpty(sFileNameOnly))
                                        {
                                            sFileNameOnly = sValidFileName;

                                            sNewFileName = Path.Combine(sFileNameWithoutExt, sFileNameOnly + sVideoAppendText + sFileExtOnly);
                                        }

                                        m_FileName = sNewFileName;
                                        m_AlreadyDownloaded = true;
                                    }

                                }


                            }
                        }
                    }
                }
            }
            catch (Exception oEx)
            {

                Program.oErrorLog.Write("oProcess_OutputDataReceived", oEx.Message, "VideoDownloadHelper");
            }


        }


        //1890.99MiB

        private long getSizeInBytes(String sSize)
        {
            long nRetVal = 0;

            try
            {
                if (!String.IsNullOrEmpty(sSize))
                {
                    sSize = sSize.ToLower();

                    // The last three characters are the unit. "1890.99MiB" splits into "1890.99"
                    // and "mib", giving 1890.99*1024*1024 = 1982847549 after rounding. Any other
                    // unit, or text of three characters or fewer, gives 0.
                    if (sSize.Length > 3)
                    {
                        String sDigits = sSize.Substring(0, sSize.Length - 3);
                        String sMetric = sSize.Substring(sSize.Length - 3);

                        if (sDigits.StartsWith("~"))
                        {
                            sDigits = sDigits.Substring(1);
                        }

                        if (sMetric == "kib")
                        {
                            // Digits are parsed with the invariant culture, so a "." decimal point
                            // works under any system locale. A parse failure is logged and 0 is
                            // returned.
                            nRetVal = Convert.ToInt64(Convert.ToDouble(sDigits, CultureInfo.InvariantCulture) * 1024);
                        }
                        else
                            if (sMetric == "mib")
                            {
                                nRetVal = Convert.ToInt64(Convert.ToDouble(sDigits, CultureInfo.InvariantCulture) * 1024 * 1024);
                            }
                            else
                                if (sMetric == "gib")
                                {
                                    nRetVal = Convert.ToInt64(Convert.ToDouble(sDigits, CultureInfo.InvariantCulture) * 1024 * 1024 * 1024);
                                }
                    }
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("getSizeInBytes", oEx.Message, "VideoDownloadHelper");
            }
           

            return nRetVal;
        }

        private void oProcess_Exited(Object sender, EventArgs e)
        {
            try
            {
                // Exits of title-fetch runs are ignored, so Terminated, TerminatedWithError and
                // the file name fallbacks reflect only the real download run.
                if (m_TitleFetchonly)
                    return;


                Process proc = sender as Process;

                // Exit code 0 sets Terminated, any other code sets TerminatedWithError. Neither
                // flag is reset between runs.
                if (proc.ExitCode == 0)
                {
                    m_Terminated = true;
                }
                else
                {
                    m_TerminatedWithError = true;
                }

                // A final progress of exactly 100 also counts as complete, covering downloads that
                // are never merged.
                if (m_DownloadProgress == 100)
                {
                    m_DownloadComplete = true;
                }

                if (String.IsNullOrEmpty(m_FileName))
                {
                    m_FileName = m_VideoStreamFileName;
                }

                if (String.IsNullOrEmpty(m_FileName))
                {
                    m_FileName = m_AudioStreamFileName;
                }

                if (DownloadStatus != null)
                {
                    DownloadStatus(this, m_DownloadProgress, true);
                }
            }
            catch (Exception oEx)
            {
                Program.oErrorLog.Write("oProcess_Exited", oEx.Message, "VideoDownloadHelper");
            }


        }

        public void Cleanup()
        {
        }

        /// <summary>
        /// Queries WMI Win32_Process for every running process whose image name matches, without
        /// regard to case, and maps its process id to its full command line, which can be empty
        /// when it cannot be read.
        /// </summary>
        private Dictionary<int, string> GetProcessIdAndArguments(String sProcessName)
        {
            Dictionary<int, string> arguments = new Dictionary<int, string>();

            ManagementClass mngmntClass = new ManagementClass("Win32_Process");

            String sProcNameLower = sProcessName;
            if (!String.IsNullOrEmpty(sProcNameLower))
            {
                sProcNameLower = sProcNameLower.ToLower();
            }

            foreach (ManagementObject mngmntObject in mngmntClass.GetInstances())
            {
                String sProcName = string.Empty;
                if (mngmntObject["Name"] != null)
                {
                    sProcName = Convert.ToString(mngmntObject["Name"]);

                    if (!String.IsNullOrEmpty(sProcName))
                    {
                        sProcName = sProcName.ToLower();
                    }
                }

                if (sProcName.Equals(sProcNameLower))
                {
                    int procId = Convert.ToInt32(Convert.ToString(mngmntObject["ProcessId"]));
                    string cmdLine = Convert.ToString(mngmntObject["CommandLine"]);

                    arguments.Add(procId, cmdLine);
                }
            }

            return arguments;
        }
    }
}
