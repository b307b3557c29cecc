using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WindowsFormsApplication1;

namespace VideoGrabber
{
    public enum eConversonFormat
    {
        eSame,
        eIphone,
        eAndroid,
        e3gp,
        eAVI,
        ePSP,
        eMP3
    }

    /// <summary>
    /// Converts a downloaded file with ffmpeg into the chosen format and resolution. The output
    /// goes to DestinationPath under the input's name with the new extension; the input is kept.
    /// Progress is read from ffmpeg's stderr (time= against the input's Duration) and reported
    /// through ProgressChanged; ProcessExited follows when ffmpeg has ended. Both events are
    /// raised on a worker thread.
    /// </summary>
    public class cVideoConvertor
    {
        public delegate void delProgressChanged(object sender, ProgressEventArgs e);
        public delegate void delProcessExited(object sender);

        public event delProgressChanged ProgressChanged;
        public event delProcessExited ProcessExited;

        private Process oProcess = null;
        private bool m_Cancel = false;
        private string sOutputFile = string.Empty;

        public string UniqueID { get; set; }
        public string DestinationPath { get; set; }
        public eConversonFormat SelectedConversionFormat { get; set; }
        public string SelectedResolution { get; set; }
        public string FFMpegPath { get; set; }
        public bool DoNotChangeFormat { get; set; }
        public bool DoNotChangeResolution { get; set; }
        public string SelectedFileFullPath { get; set; }
        public string Status { get; set; }
        public eProgressState ProgressState { get; set; }

        /// <summary>
        /// Setting it to true stops a running conversion: ffmpeg is killed and the conversion
        /// ends as eStopped.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return m_Cancel;
            }
            set
            {
                m_Cancel = value;
                if (value)
                {
                    try
                    {
                        if (oProcess != null && !oProcess.HasExited)
                        {
                            oProcess.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        Program.oErrorLog.Write("cVideoConvertor.Cancel", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Starts ffmpeg on SelectedFileFullPath and returns at once; the conversion runs on a
        /// worker thread.
        /// </summary>
        public void StartVideoConversion()
        {
            m_Cancel = false;
            ProgressState = eProgressState.eProgress;
            Status = Properties.Resources.Conversion_progress;

            Thread oThread = new Thread(new ThreadStart(RunConversion));
            oThread.IsBackground = true;
            oThread.Start();
        }

        private void RunConversion()
        {
            string sLastError = string.Empty;
            int nExitCode = -1;
            try
            {
                ProcessStartInfo oProcessStartInfo = new ProcessStartInfo(FFMpegPath);
                oProcessStartInfo.Arguments = GetArguments();
                oProcessStartInfo.CreateNoWindow = true;
                oProcessStartInfo.ErrorDialog = false;
                oProcessStartInfo.UseShellExecute = false;
                oProcessStartInfo.RedirectStandardError = true;
                oProcessStartInfo.RedirectStandardOutput = true;

                oProcess = new Process() { StartInfo = oProcessStartInfo };
                oProcess.Start();
                if (m_Cancel)
                {
                    oProcess.Kill();
                }
                oProcess.StandardOutput.ReadToEndAsync();

                sLastError = ReadProgress(oProcess.StandardError);

                oProcess.WaitForExit();
                nExitCode = oProcess.ExitCode;
            }
            catch (Exception ex)
            {
                sLastError = ex.Message;
                Program.oErrorLog.Write("cVideoConvertor.RunConversion", ex.Message);
            }

            try
            {
                ProgressEventArgs oArgs = new ProgressEventArgs();
                if (m_Cancel)
                {
                    ProgressState = eProgressState.eStopped;
                    Status = Properties.Resources.Conversion_Abort;
                    // A stopped conversion leaves no half-written file behind.
                    if (sOutputFile.Length > 0 && File.Exists(sOutputFile))
                    {
                        File.Delete(sOutputFile);
                    }
                }
                else if (nExitCode == 0)
                {
                    ProgressState = eProgressState.eCompleted;
                    Status = Properties.Resources.Conversion_completed;
                    oArgs.Progress = 100;
                }
                else
                {
                    ProgressState = eProgressState.eError;
                    Status = sLastError;
                    oArgs.ErrorText = sLastError;
                }
                oArgs.ProgressState = ProgressState;

                if (ProgressChanged != null)
                {
                    ProgressChanged(this, oArgs);
                }
                if (ProcessExited != null)
                {
                    ProcessExited(this);
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("cVideoConvertor.RunConversion", ex.Message);
            }
        }

        /// <summary>
        /// Reads ffmpeg's stderr up to its end. Lines end in \n, the running stats line in \r.
        /// The input's "Duration:" and each "time=" give the percentage, raised when it changes.
        /// Returns the last other line, which is ffmpeg's error text when it fails.
        /// </summary>
        private string ReadProgress(StreamReader oReader)
        {
            string sLastLine = string.Empty;
            double nDuration = 0;
            int nLastProgress = -1;
            StringBuilder sbLine = new StringBuilder();
            Regex oDurationRegex = new Regex(@"Duration:\s*(\d+):(\d+):(\d+(?:\.\d+)?)");
            Regex oTimeRegex = new Regex(@"time=\s*(\d+):(\d+):(\d+(?:\.\d+)?)");

            int nChar;
            while ((nChar = oReader.Read()) != -1)
            {
                if (nChar != '\r' && nChar != '\n')
                {
                    sbLine.Append((char)nChar);
                    continue;
                }
                string sLine = sbLine.ToString().Trim();
                sbLine.Length = 0;
                if (sLine.Length == 0)
                {
                    continue;
                }

                Match oMatch = oTimeRegex.Match(sLine);
                if (oMatch.Success)
                {
                    if (nDuration > 0)
                    {
                        int nProgress = (int)Math.Min(100, GetSeconds(oMatch) * 100 / nDuration);
                        if (nProgress != nLastProgress && !m_Cancel)
                        {
                            nLastProgress = nProgress;
                            ProgressEventArgs oArgs = new ProgressEventArgs();
                            oArgs.ProgressState = eProgressState.eProgress;
                            oArgs.Progress = nProgress;
                            if (ProgressChanged != null)
                            {
                                ProgressChanged(this, oArgs);
                            }
                        }
                    }
                    continue;
                }

                oMatch = oDurationRegex.Match(sLine);
                if (oMatch.Success && nDuration == 0)
                {
                    nDuration = GetSeconds(oMatch);
                }
                sLastLine = sLine;
            }
            return sLastLine;
        }

        private double GetSeconds(Match oMatch)
        {
            return int.Parse(oMatch.Groups[1].Value) * 3600
                + int.Parse(oMatch.Groups[2].Value) * 60
                + double.Parse(oMatch.Groups[3].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds ffmpeg's command line: the codecs and extension of the format, the size unless
        /// it is kept, and an output name from the input's name that does not overwrite a file.
        /// </summary>
        private string GetArguments()
        {
            string sExtension = Path.GetExtension(SelectedFileFullPath);
            string sCodecs = string.Empty;
            bool bVideo = true;

            if (!DoNotChangeFormat)
            {
                switch (SelectedConversionFormat)
                {
                    case eConversonFormat.eIphone:
                    case eConversonFormat.eAndroid:
                    case eConversonFormat.ePSP:
                        sExtension = ".mp4";
                        sCodecs = "-c:v libx264 -pix_fmt yuv420p -c:a aac -b:a 128k";
                        break;
                    case eConversonFormat.e3gp:
                        // H.263 takes only a few fixed sizes, so H.264 is used in the 3GP file.
                        sExtension = ".3gp";
                        sCodecs = "-c:v libx264 -pix_fmt yuv420p -c:a aac -ac 1 -b:a 64k";
                        break;
                    case eConversonFormat.eAVI:
                        sExtension = ".avi";
                        sCodecs = "-c:v mpeg4 -q:v 4 -c:a libmp3lame -b:a 128k";
                        break;
                    case eConversonFormat.eMP3:
                        sExtension = ".mp3";
                        sCodecs = "-vn -c:a libmp3lame -b:a 192k";
                        bVideo = false;
                        break;
                }
            }

            string sSize = string.Empty;
            if (bVideo && !DoNotChangeResolution && !string.IsNullOrEmpty(SelectedResolution))
            {
                // Some resolution entries are written with the '×' sign instead of 'x'.
                Match oMatch = Regex.Match(SelectedResolution.Replace('×', 'x'), @"^\s*(\d+)\s*x\s*(\d+)\s*$");
                if (oMatch.Success)
                {
                    sSize = "-s " + oMatch.Groups[1].Value + "x" + oMatch.Groups[2].Value;
                }
            }

            string sName = Path.GetFileNameWithoutExtension(SelectedFileFullPath);
            sOutputFile = Path.Combine(DestinationPath, sName + sExtension);
            int nCount = 1;
            while (File.Exists(sOutputFile))
            {
                sOutputFile = Path.Combine(DestinationPath, sName + " (" + nCount + ")" + sExtension);
                nCount++;
            }

            return "-nostdin -y -i \"" + SelectedFileFullPath + "\" " + sCodecs + " " + sSize + " \"" + sOutputFile + "\"";
        }
    }
}

namespace WindowsFormsApplication1
{
    public enum eProgressState
    {
        eNone,
        eProgress,
        eCompleted,
        eStopped,
        eError
    }

    public class ProgressEventArgs : System.EventArgs
    {
        public eProgressState ProgressState { get; set; }
        public int Progress { get; set; }
        public string ErrorText { get; set; }
    }
}
