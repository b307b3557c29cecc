using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace VideoGrabber
{
    public static class Program
    {
        #region Application names and addresses
        public static string sApplicationName = "Video Grabber";
        public static string sApplicationProduct = "Video Grabber";
        public static string sApplicationProductWithoutSpace = "VideoGrabber";
        public static string sHelpUrl = "https://www.vendor-site.example/en/software/video-grabber/help/";
        public static string sAboutUrl = "https://www.vendor-site.example/en/software/video-grabber/";

        /// <summary>
        /// Settings and lists live under HKCU\Software\sRegistrySubLocation. Callers that open
        /// HKCU\Software themselves use sRegistrySubLocation, the others sRegistryLocation.
        /// </summary>
        public static string sRegistrySubLocation = "VideoGrabber";
        public static string sRegistryLocation
        {
            get { return "Software\\" + sRegistrySubLocation; }
        }

        /// <summary>
        /// Scheduled downloads are registered as tasks named sScheduleName + "_" + schedule id.
        /// </summary>
        public static string sScheduleName = "VideoGrabberSchedule";
        #endregion

        #region Settings
        public static string sLocation = Path.Combine(GetDefaultVideoFolder(), "VideoGrabber");
        public static bool bUseProxy = false;
        public static string sAddress = string.Empty;
        public static int nPort = 0;
        /// <summary>
        /// Index into oMaxActiveValues and the number of downloads allowed at once; 0 is unlimited.
        /// </summary>
        public static int nMaxActiveDownload = 5;
        public static string[] oMaxActiveValues = { "Unlimited", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        public static string sQuality = "Best Available";
        public static string sLanguageCode = "en";
        public static string sHelperPath = IsWindows() ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "yt-dlp.exe") : "/usr/bin/yt-dlp";
        public static string sFFMPEGPath = IsWindows() ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe") : "/usr/bin/ffmpeg";
        public static int nHistoryCount = 0;
        public static int nMaxHistoryCount = 100;
        public static bool ShowDownloadComplete = true;
        public static bool DisableLogging = false;
        public static string sCurrentLocation = string.Empty;
        public static string sSetupSource = string.Empty;
        public static string sSetupCampaign = string.Empty;
        #endregion

        #region Registration state
        /// <summary>
        /// Set only by RegisterVerify when the licence server accepts the key.
        /// </summary>
        public static bool bRegistered = false;
        public static bool bKeyChecked = false;
        public static bool bExpired = false;
        public static int nDaysRemaining = 0;
        public static string sRegistrationKey = string.Empty;
        public static string sUserEmail = string.Empty;

        /// <summary>
        /// Address of the licence server, from the LicenceServerUrl setting in App.config.
        /// </summary>
        public static string sLicenceServerUrl = ConfigurationManager.AppSettings["LicenceServerUrl"];
        #endregion

        #region Shared objects
        public static cErrorLog oErrorLog = new cErrorLog() { ClassName = "Program", DisableLogging = DisableLogging };
        public static frmMain oFrmMain;
        public static cYoutube oYoutube = new cYoutube();
        public static bool bYoutubeCredentialFormShow = false;
        public static List<string> lstVideosWaitingForAuthentication = new List<string>();
        public static Dictionary<int, string> oScheduleTypeDict = new Dictionary<int, string>();
        /// <summary>
        /// frmMain shows its "video scheduled" message only when this differs from the default
        /// schedule status text.
        /// </summary>
        public static string sScheduleStatus = Properties.Resources.Main_lblScheduleStatusText;
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            ReadSettings();

            try
            {
                CultureInfo oCulture = new CultureInfo(sLanguageCode);
                Thread.CurrentThread.CurrentUICulture = oCulture;
                Properties.Resources.Culture = oCulture;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("Main", ex.Message);
            }

            // A key saved by an earlier registration counts only once the licence server has
            // accepted it again.
            if (!string.IsNullOrEmpty(sRegistrationKey))
            {
                string sMessage;
                RegisterVerify(sRegistrationKey, out sMessage, true);
            }

            // Downloads, and the parts of one download, run side by side up to the program's own
            // limits, so the framework's two connections per host must not hold them back.
            ServicePointManager.DefaultConnectionLimit = int.MaxValue;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            oFrmMain = new frmMain();
            Application.Run(oFrmMain);
        }

        #region Settings in the registry
        /// <summary>
        /// Reads the settings and the stored registration details from HKCU\Software\
        /// sRegistrySubLocation; a value not stored keeps its default.
        /// </summary>
        public static void ReadSettings()
        {
            RegistryKey oKey = null;
            try
            {
                oKey = Registry.CurrentUser.CreateSubKey(sRegistryLocation);
                if (oKey != null)
                {
                    sLocation = Convert.ToString(oKey.GetValue("Location", sLocation));
                    bUseProxy = Convert.ToInt32(oKey.GetValue("UseProxy", bUseProxy ? 1 : 0)) == 1;
                    sAddress = Convert.ToString(oKey.GetValue("ProxyAddress", sAddress));
                    nPort = Convert.ToInt32(oKey.GetValue("ProxyPort", nPort));
                    nMaxActiveDownload = Convert.ToInt32(oKey.GetValue("MaxActiveDownload", nMaxActiveDownload));
                    if (nMaxActiveDownload < 0 || nMaxActiveDownload >= oMaxActiveValues.Length)
                    {
                        nMaxActiveDownload = 5;
                    }
                    sQuality = Convert.ToString(oKey.GetValue("Quality", sQuality));
                    sLanguageCode = Convert.ToString(oKey.GetValue("Language", sLanguageCode));
                    sHelperPath = Convert.ToString(oKey.GetValue("HelperPath", sHelperPath));
                    sFFMPEGPath = Convert.ToString(oKey.GetValue("FFMPEGPath", sFFMPEGPath));
                    nMaxHistoryCount = Convert.ToInt32(oKey.GetValue("MaxHistoryCount", nMaxHistoryCount));
                    ShowDownloadComplete = Convert.ToInt32(oKey.GetValue("ShowDownloadComplete", ShowDownloadComplete ? 1 : 0)) == 1;
                    sSetupSource = Convert.ToString(oKey.GetValue("SetupSource", sSetupSource));
                    sSetupCampaign = Convert.ToString(oKey.GetValue("SetupCampaign", sSetupCampaign));

                    sRegistrationKey = Convert.ToString(oKey.GetValue("RegistrationKey", string.Empty));
                    sUserEmail = Convert.ToString(oKey.GetValue("Email", string.Empty));

                    // Status 4 is what frmMain writes when the licence server reports the key
                    // expired.
                    bExpired = Convert.ToInt32(oKey.GetValue("Status", 0)) == 4;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ReadSettings", ex.Message);
            }
            finally
            {
                if (oKey != null)
                {
                    oKey.Close();
                }
            }

            try
            {
                if (!Directory.Exists(sLocation))
                {
                    Directory.CreateDirectory(sLocation);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ReadSettings", ex.Message);
            }
        }

        /// <summary>
        /// Writes the settings to HKCU\Software\sRegistrySubLocation. Returns false after a
        /// logged error.
        /// </summary>
        public static bool SaveSettings()
        {
            RegistryKey oKey = null;
            try
            {
                oKey = Registry.CurrentUser.CreateSubKey(sRegistryLocation);
                oKey.SetValue("Location", sLocation);
                oKey.SetValue("UseProxy", bUseProxy ? 1 : 0, RegistryValueKind.DWord);
                oKey.SetValue("ProxyAddress", sAddress ?? string.Empty);
                oKey.SetValue("ProxyPort", nPort, RegistryValueKind.DWord);
                oKey.SetValue("MaxActiveDownload", nMaxActiveDownload, RegistryValueKind.DWord);
                oKey.SetValue("Quality", sQuality);
                // The language is written only by the language menu (frmMain.SaveLanguagueSettings).
                oKey.SetValue("HelperPath", sHelperPath);
                oKey.SetValue("FFMPEGPath", sFFMPEGPath);
                oKey.SetValue("MaxHistoryCount", nMaxHistoryCount, RegistryValueKind.DWord);
                oKey.SetValue("ShowDownloadComplete", ShowDownloadComplete ? 1 : 0, RegistryValueKind.DWord);
                return true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SaveSettings", ex.Message);
                return false;
            }
            finally
            {
                if (oKey != null)
                {
                    oKey.Close();
                }
            }
        }
        #endregion

        #region Registration
        public static int RegisterVerify(string sKey, out string sMessage)
        {
            return RegisterVerify(sKey, out sMessage, false);
        }

        /// <summary>
        /// Sends the key to the licence server and maps its answer: 0 registered, -1 the stored
        /// key verified and the state unchanged, 4 expired, 5 the server could not be asked about
        /// the stored key (the key is kept), any other positive value refused. bStoredKey is true
        /// when the key is the one already saved, false for a key just entered. Only an accepted
        /// key sets bRegistered; a refused or unchecked stored key clears it.
        /// </summary>
        public static int RegisterVerify(string sKey, out string sMessage, bool bStoredKey)
        {
            int nResult = 1;
            sMessage = Properties.Resources.Register_EnterKeyProper;
            try
            {
                if (string.IsNullOrEmpty(sKey))
                {
                    if (bStoredKey)
                    {
                        bRegistered = false;
                    }
                    return nResult;
                }

                string sAnswer;
                try
                {
                    sAnswer = AskLicenceServer(sKey);
                }
                catch (Exception ex)
                {
                    // No answer is a refusal. For the stored key 5 keeps it, so it is asked
                    // about again on the next start.
                    oErrorLog.Write("RegisterVerify", ex.Message);
                    sMessage = Properties.Resources.Main_UnKnownError;
                    if (bStoredKey)
                    {
                        bRegistered = false;
                        return 5;
                    }
                    return 2;
                }

                Dictionary<string, string> oAnswer = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string sLine in sAnswer.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int nPos = sLine.IndexOf('=');
                    if (nPos > 0)
                    {
                        oAnswer[sLine.Substring(0, nPos).Trim()] = sLine.Substring(nPos + 1).Trim();
                    }
                }
                string sStatus;
                oAnswer.TryGetValue("status", out sStatus);
                bKeyChecked = true;

                if (sStatus == "registered")
                {
                    nResult = (bStoredKey && bRegistered) ? -1 : 0;
                    bRegistered = true;
                    bExpired = false;
                    sRegistrationKey = sKey;
                    string sValue;
                    int nDays;
                    if (oAnswer.TryGetValue("days", out sValue) && int.TryParse(sValue, out nDays))
                    {
                        nDaysRemaining = nDays;
                    }
                    if (oAnswer.TryGetValue("email", out sValue) && !string.IsNullOrEmpty(sValue))
                    {
                        sUserEmail = sValue;
                    }
                    sMessage = Properties.Resources.Main_Registered;
                }
                else if (sStatus == "expired")
                {
                    nResult = 4;
                    sMessage = Properties.Resources.Main_KeyExpired;
                    if (bStoredKey)
                    {
                        bRegistered = false;
                        bExpired = true;
                        nDaysRemaining = 0;
                    }
                }
                else
                {
                    nResult = 1;
                    sMessage = Properties.Resources.Register_EnterKeyProper;
                    if (bStoredKey)
                    {
                        bRegistered = false;
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("RegisterVerify", ex.Message);
                if (bStoredKey)
                {
                    bRegistered = false;
                }
                nResult = 1;
            }
            return nResult;
        }

        /// <summary>
        /// Posts the key to the licence server and returns its answer: lines of name=value,
        /// "status" being registered, expired or refused. Throws when the server cannot be
        /// reached or answers with an error.
        /// </summary>
        private static string AskLicenceServer(string sKey)
        {
            string sUrl = sLicenceServerUrl;
            if (string.IsNullOrEmpty(sUrl))
            {
                throw new ConfigurationErrorsException("LicenceServerUrl is not set in the configuration file.");
            }
            HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(sUrl), "verify"));
            oRequest.Method = "POST";
            oRequest.ContentType = "application/x-www-form-urlencoded";
            oRequest.Proxy = null;
            oRequest.Timeout = 15000;
            string sBody = string.Format("key={0}&email={1}&product={2}&version={3}",
                HttpUtility.UrlEncode(sKey), HttpUtility.UrlEncode(sUserEmail ?? string.Empty),
                HttpUtility.UrlEncode(sApplicationProductWithoutSpace), HttpUtility.UrlEncode(Application.ProductVersion));
            byte[] oBody = Encoding.UTF8.GetBytes(sBody);
            oRequest.ContentLength = oBody.Length;
            using (Stream oStream = oRequest.GetRequestStream())
            {
                oStream.Write(oBody, 0, oBody.Length);
            }
            using (HttpWebResponse oResponse = (HttpWebResponse)oRequest.GetResponse())
            using (StreamReader oReader = new StreamReader(oResponse.GetResponseStream(), Encoding.UTF8))
            {
                return oReader.ReadToEnd();
            }
        }

        /// <summary>
        /// Saves the accepted key, and the email when it is new or changed, with the registered
        /// status under the program's registry key.
        /// </summary>
        public static void SaveInRegistry(bool bIsEmailChange)
        {
            RegistryKey oKey = null;
            try
            {
                oKey = Registry.CurrentUser.CreateSubKey(sRegistryLocation);
                oKey.SetValue("RegistrationKey", sRegistrationKey);
                if (bIsEmailChange || oKey.GetValue("Email") == null)
                {
                    oKey.SetValue("Email", sUserEmail ?? string.Empty);
                }
                oKey.SetValue("RegistrationStatus", 1, RegistryValueKind.DWord);
                oKey.SetValue("Status", 0);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SaveInRegistry", ex.Message);
            }
            finally
            {
                if (oKey != null)
                {
                    oKey.Close();
                }
            }
        }

        /// <summary>
        /// Removes the stored key so that the copy is unregistered until a key is accepted again.
        /// </summary>
        public static void DeleteFromRegistry()
        {
            RegistryKey oKey = null;
            try
            {
                bRegistered = false;
                sRegistrationKey = string.Empty;
                oKey = Registry.CurrentUser.OpenSubKey(sRegistryLocation, true);
                if (oKey != null)
                {
                    oKey.DeleteValue("RegistrationKey", false);
                    oKey.SetValue("RegistrationStatus", 0, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DeleteFromRegistry", ex.Message);
            }
            finally
            {
                if (oKey != null)
                {
                    oKey.Close();
                }
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Keeps escaped characters such as %2F in a request address as they are. The framework
        /// this builds for (and Mono) already sends the path and query escaped, so the Uri needs no
        /// change; returns the escaped address.
        /// </summary>
        public static string DoNotUnEscape(Uri oUri)
        {
            if (oUri == null)
            {
                return string.Empty;
            }
            return oUri.AbsoluteUri;
        }

        /// <summary>
        /// Returns sFileName if nothing exists there, else the first free "name (n).ext" beside it.
        /// </summary>
        public static string GetUniqueFileName(string sFileName)
        {
            try
            {
                if (string.IsNullOrEmpty(sFileName) || (!File.Exists(sFileName) && !Directory.Exists(sFileName)))
                {
                    return sFileName;
                }
                string sFolder = Path.GetDirectoryName(sFileName);
                string sName = Path.GetFileNameWithoutExtension(sFileName);
                string sExtension = Path.GetExtension(sFileName);
                for (int nIndex = 1; ; nIndex++)
                {
                    string sCandidate = Path.Combine(sFolder, string.Format("{0} ({1}){2}", sName, nIndex, sExtension));
                    if (!File.Exists(sCandidate) && !Directory.Exists(sCandidate))
                    {
                        return sCandidate;
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("GetUniqueFileName", ex.Message);
            }
            return sFileName;
        }

        /// <summary>
        /// sOriginalFileName is the title the name was built from; the unique name depends only on
        /// the files already there.
        /// </summary>
        public static string GetUniqueFileName(string sFileName, string sOriginalFileName)
        {
            return GetUniqueFileName(sFileName);
        }

        /// <summary>
        /// A random name for a temporary folder of parts.
        /// </summary>
        public static string GetRandomFolderName()
        {
            return Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
        }

        /// <summary>
        /// Bytes as megabytes with two decimals, e.g. 1572864 gives "1.50".
        /// </summary>
        public static string GetMBFromBytes(long nBytes)
        {
            return (nBytes / 1048576.0).ToString("0.00");
        }

        /// <summary>
        /// The MD5 of the text's UTF-8 bytes as lower-case hex.
        /// </summary>
        public static string CalculateMd5(string sInput)
        {
            using (MD5 oMd5 = MD5.Create())
            {
                byte[] oHash = oMd5.ComputeHash(Encoding.UTF8.GetBytes(sInput));
                StringBuilder oBuilder = new StringBuilder();
                foreach (byte nByte in oHash)
                {
                    oBuilder.Append(nByte.ToString("x2"));
                }
                return oBuilder.ToString();
            }
        }

        public static string GetAssemblyTitle()
        {
            Assembly oAssembly = Assembly.GetExecutingAssembly();
            object[] oAttributes = oAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (oAttributes.Length > 0)
            {
                string sTitle = ((AssemblyTitleAttribute)oAttributes[0]).Title;
                if (!string.IsNullOrEmpty(sTitle))
                {
                    return sTitle;
                }
            }
            return Path.GetFileNameWithoutExtension(oAssembly.Location);
        }

        /// <summary>
        /// Downloads an image (a video thumbnail), through the proxy when one is set. Returns null
        /// when it cannot be had.
        /// </summary>
        public static Image GetImageFromUrl(string sUrl)
        {
            try
            {
                HttpWebRequest oRequest = (HttpWebRequest)WebRequest.Create(sUrl);
                if (bUseProxy)
                {
                    oRequest.Proxy = new WebProxy(sAddress, nPort);
                }
                else
                {
                    oRequest.Proxy = null;
                }
                using (WebResponse oResponse = oRequest.GetResponse())
                using (Stream oStream = oResponse.GetResponseStream())
                using (MemoryStream oMemory = new MemoryStream())
                {
                    oStream.CopyTo(oMemory);
                    oMemory.Position = 0;
                    using (Image oImage = Image.FromStream(oMemory))
                    {
                        // A copy, so the image does not depend on the stream closed here.
                        return new Bitmap(oImage);
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("GetImageFromUrl", ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Opens the file in the system's player. Callers pass the name in double quotes.
        /// </summary>
        public static void PlayVideo(string sFileName)
        {
            try
            {
                ProcessStartInfo oInfo = new ProcessStartInfo(sFileName.Trim('"'));
                oInfo.UseShellExecute = true;
                Process.Start(oInfo);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("PlayVideo", ex.Message);
            }
        }

        /// <summary>
        /// Moves a borderless form with the mouse while the left button, pressed on the control
        /// that called this, stays down.
        /// </summary>
        public static void DragForm(Form oForm, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            Point oMouseStart = Cursor.Position;
            Point oFormStart = oForm.Location;
            while (Control.MouseButtons == MouseButtons.Left)
            {
                Point oMouse = Cursor.Position;
                oForm.Location = new Point(oFormStart.X + oMouse.X - oMouseStart.X, oFormStart.Y + oMouse.Y - oMouseStart.Y);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Registers (or replaces) a daily task that runs the download helper's own update, as
        /// "Check for update" does.
        /// </summary>
        public static void CreateUpdateSchedule()
        {
            try
            {
                TaskService oTaskService = new TaskService();
                TaskDefinition oTask = oTaskService.NewTask();
                oTask.RegistrationInfo.Author = sApplicationProduct;
                oTask.RegistrationInfo.Description = sApplicationProductWithoutSpace + "_Update";
                oTask.Settings.DisallowStartIfOnBatteries = false;

                DailyTrigger oTrigger = TimeTrigger.CreateTrigger(TaskTriggerType.Daily) as DailyTrigger;
                oTrigger.StartBoundary = DateTime.Today.AddDays(1).AddHours(12);
                oTrigger.DaysInterval = 1;
                oTask.Triggers.Add(oTrigger);

                oTask.Actions.Add(new ExecAction(sHelperPath, "--update", Path.GetDirectoryName(sHelperPath)));
                oTaskService.RootFolder.RegisterTaskDefinition(sScheduleName + "_Update", oTask);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("CreateUpdateSchedule", ex.Message);
            }
        }

        private static bool IsWindows()
        {
            return Environment.OSVersion.Platform != PlatformID.Unix && Environment.OSVersion.Platform != PlatformID.MacOSX;
        }

        private static string GetDefaultVideoFolder()
        {
            string sFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            if (string.IsNullOrEmpty(sFolder))
            {
                sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Videos");
            }
            return sFolder;
        }
        #endregion
    }
}
