using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace VideoGrabber
{
    public partial class VideoDownloader
    {
        /// <summary>
        /// Appends the earlier run's combined file to the concat list and joins everything in list
        /// order with ffmpeg. The list must already hold the older file's entry, so the earlier
        /// recording comes first and the new segments follow it.
        /// </summary>
        private void CombinePartsWithOldLive(ref string sTempPath, ref string sPartFileNameString, ref string sCombinedFileName, ref string sFinalFileName, ref string sParams)
        {
            try
            {               
                // Each entry uses ffmpeg concat-list syntax. A quote inside the path is written as
                // '\'' to close the string, add an escaped quote and reopen it. For example,
                // C:\it's\a.mp4 becomes file 'C:\it'\''s\a.mp4'.
                sPartFileNameString = sPartFileNameString + "file '" + sCombinedFileName.Replace("'", "'\\''") + "'" + Environment.NewLine;
                string sPartNames = Path.Combine(sTempPath, "partfilenames.txt");
                File.WriteAllText(sPartNames, sPartFileNameString);                
                string sOutPutFileName = sCombinedFileName; 

                // The earlier combined file is still an input, so the output needs a different
                // name. Writing onto the input would destroy it while ffmpeg is still reading it.
                sOutPutFileName = GetUniqueFileName(sOutPutFileName);
                // Through the ref parameter, the caller learns the real output name and moves that
                // file into place.
                sFinalFileName = sOutPutFileName;
                // -safe 0 lets the list hold absolute paths. aac_adtstoasc converts the ADTS AAC
                // audio found in TS segments into the form an MP4 container needs. -c copy joins
                // the streams without re-encoding them.
                sParams = string.Format("-f concat -safe 0 -i \"{0}\" -absf aac_adtstoasc -c copy \"{1}\"", sPartNames, sOutPutFileName);
                CombineFile(sParams, Program.sFFMPEGPath);
                // Pumps the UI message loop so the form stays responsive after the external merge.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller then finds that the expected output file
                // does not exist and skips the move.
                oErrorLog.Write("CombinePartsWithOldLive", ex.Message);
            }
        }

        /// <summary>
        /// Downloads one URL into sFileName and returns true only if the body was read to the end
        /// without a pause or stop. bExit is set when CheckNotAvailable reports the item during
        /// progress updates, and the method then returns false.
        /// </summary>
        private bool DownloadVideoPart(string sDownloadUrl, string sFileName, ref bool bExit)    
        {
            bool bStatus = false;

            try
            {
                //Declarations
                HttpWebRequest hwRequest = null;
                WebResponse hwResponse = null;
                Stream hwStream = null;
                Stream hwStreamWriter = null;
                long lre = 0; //Resume Value
                long lReceived = 0; //Variable for Update Total Bytes Received for Individual Parts
                //End Declarations

                try
                {
                    // The first request is a probe. It reads ContentLength and any Set-Cookie
                    // value, then closes the response. The second request below does the actual
                    // transfer.
                    hwRequest = (HttpWebRequest)WebRequest.Create(sDownloadUrl);
                    hwRequest.UserAgent = "Mozilla/5.0";
                    hwRequest.UserAgent = "Mozilla/5.0 Gecko/20100101 Firefox/76.0";

                    if (m_UseProxy)
                    {
                        //Use Proxy
                        var hwProxy = new WebProxy(m_Address, m_Port);
                        hwRequest.Proxy = hwProxy;
                    }
                    else
                    {
                        //No Proxy
                        hwRequest.Proxy = null;
                    }

                    // The proxy, cookie and login settings are applied the same way on both
                    // requests, so the probe and the transfer look alike to the server.
                    hwRequest.Credentials = CredentialCache.DefaultCredentials;

                    // A raw Cookie header carries the cookie string captured from earlier
                    // responses. It is only sent when cookie mode is on and a value has been
                    // stored.
                    if (bUseCookie && !string.IsNullOrEmpty(sCurrentCookie))
                    {
                        //Source:
                        //https://stackoverflow.com/questions/17743436/create-webrequest-with-existing-cookies
                        hwRequest.Headers.Add(HttpRequestHeader.Cookie, sCurrentCookie);
                    }
                    if (m_UseSiteLogin)
                    {
                        // With site login enabled, the shared login cookie container is used, so
                        // the session cookies go with every part request.
                        hwRequest.CookieContainer = Program.oYoutube.Cookies;
                    }
                    // Called before GetResponse, which sends the request, so that the Address is
                    // in its final form when the request goes out.
                    Program.DoNotUnEscape(hwRequest.Address);
                    hwResponse = hwRequest.GetResponse();


                    // ContentLength is -1 when the server sends no length. It is used below both
                    // in the size check and as the divisor for progress.
                    var sz = hwResponse.ContentLength;
                    lre = lReceived;

                    if (bUseCookie)
                    {
                        // Only a non-empty Set-Cookie value replaces the stored cookie, so a
                        // response without cookies keeps the previous session.
                        string sTempCookie = hwResponse.Headers[HttpResponseHeader.SetCookie];
                        if (!string.IsNullOrEmpty(sTempCookie))
                            sCurrentCookie = sTempCookie;
                    }

                    // The probe response is closed before the second request. Otherwise it would
                    // keep using a pooled connection to the same host.
                    hwResponse.Close();
                    hwResponse = null;
                    hwRequest = null;



                    //Creation of New Web Request
                    hwRequest = (HttpWebRequest)WebRequest.Create(sDownloadUrl); ;
                    hwRequest.UserAgent = "Mozilla/5.0";

                    if (m_UseProxy)
                    {
                        //Use Proxy
                        var hwProxy = new WebProxy(m_Address, m_Port);
                        hwRequest.Proxy = hwProxy;
                    }
                    else
                    {
                        //No Proxy
                        hwRequest.Proxy = null;
                    }

                    hwRequest.Credentials = CredentialCache.DefaultCredentials;

                    if (bUseCookie && !string.IsNullOrEmpty(sCurrentCookie))
                    {
                        //Source:
                        //https://stackoverflow.com/questions/17743436/create-webrequest-with-existing-cookies
                        hwRequest.Headers.Add(HttpRequestHeader.Cookie, sCurrentCookie);
                    }
                    if (m_UseSiteLogin)
                    {
                        hwRequest.CookieContainer = Program.oYoutube.Cookies;
                    }
                    Program.DoNotUnEscape(hwRequest.Address);
                    hwResponse = hwRequest.GetResponse();
                    if (bUseCookie)
                    {
                        string sTempCookie = hwResponse.Headers[HttpResponseHeader.SetCookie];
                        if (!string.IsNullOrEmpty(sTempCookie))
                            sCurrentCookie = sTempCookie;
                    }
                    // A successful response resets the error retry counter, so a later failure
                    // starts counting from zero again.
                    m_RetryCountForError = 0;

                    //Compare File Sizes and Resume Only if its less than File Size
                    if (lre < sz || sz < 0 || m_IsLiveStream || bDownloadLikeLive)
                    {
                        // Download
                        hwStream = hwResponse.GetResponseStream();
                        //End Download


                        if (lReceived == 0)
                        {
                            //New Write
                            hwStreamWriter = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                        }
                        else
                        {
                            //Resume Existing Download
                            hwStreamWriter = new FileStream(sFileName, FileMode.Append, FileAccess.Write, FileShare.None);
                        }

                        int iByteSize;
                        // The response is copied in 10 KB chunks. After each chunk the loop checks
                        // for pause and cancel, so the stop delay is at most one chunk.
                        byte[] byteBuffer = new byte[10240];

                        double dPercentage = 0;

                        //iByteSize == 0 no bytes were received or end of data
                        while ((iByteSize = hwStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                        {
                            hwStreamWriter.Write(byteBuffer, 0, iByteSize);
                            lReceived = hwStreamWriter.Length;


                            //Calculate, Handler for Update Progress
                            var dProgressPer = ((hwStreamWriter.Length * 100d) / (sz) / (m_TotalParts * 1d));
                            var iPro = Convert.ToInt32(dProgressPer);

                            // Progress is only reported after it advances by more than 0.1
                            // percent, which limits how often the UI is updated.
                            if (dProgressPer - dPercentage > 0.1)
                            {
                                // Progress is not reported for live streams, because their total
                                // part count keeps growing.
                                if (!m_IsLiveStream)
                                {
                                    dPercentage = dProgressPer;
                                    //Calculate, Handler for Update Progress
                                    m_Progress = Convert.ToInt32((m_CurrentPart * 1d) / (m_TotalParts * 1d)* 100d) + iPro;
                                    // Adaptive formats need a later step after the downloads
                                    // finish, so progress stays at 99 until that step completes.
                                    if (m_AdaptiveFmt && m_Progress > 99)
                                        m_Progress = 99;
                                    this.ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_ReceiveSize, m_ReceiveSize));
                                    if (CheckNotAvailable())
                                    {
                                        bExit = true;
                                        break;
                                    }
                                }
                            }
                            //End Progress Update

                            //Pausing Handler
                            if (m_Cancel || m_Pause)
                                m_Stop = true;                        

                            if (m_Stop)
                                break;
                            //End Pausing Handler
                        }
                        //End Reading Loop

                        if (!m_Stop)
                            lre = lReceived;

                        if (hwStreamWriter != null)
                        {
                            hwStreamWriter.Close();
                            hwStreamWriter.Dispose();
                            hwStreamWriter = null;
                        }

                        if (hwStream != null)
                        {
                            hwStream.Close();
                            hwStream = null;
                        }
                        if (hwRequest != null)
                            hwRequest = null;
                        if (hwResponse != null)
                        {
                            hwResponse.Close();
                            hwResponse = null;
                        }
                    }
                    else
                    {
                        lReceived = lre;
                    }

                    //Update Total Received Bytes for Progress Changed
                    m_ReceiveSize += lReceived;
                    // The file size shown in the UI follows the running total of bytes received
                    // for all parts.
                    m_FileSize = m_ReceiveSize;

                    // Lets queued UI events, including pause and cancel clicks, run between parts.
                    Application.DoEvents();

                    if (bExit)
                    {
                        return false;
                    }
                    // Check for pausing/cancelling to make the status not as completed when cancel or pause was pressed
                    if (!m_Stop)
                        bStatus = true;
                }
                catch (Exception ex)
                {
                    // Errors are recorded on the download state and saved, so the caller and the
                    // saved record both show why the part failed.
                    oErrorLog.Write("DownloadVideoPart", ex.Message);
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    m_ErrorMessage = ex.Message;
                    SaveDetail();
                }
                finally
                {
                    // The finally block closes the output file on every path. Without it, an
                    // exception would leave the file locked through FileShare.None.
                    if (hwStreamWriter != null)
                    {
                        hwStreamWriter.Close();
                        hwStreamWriter.Dispose();
                        hwStreamWriter = null;
                    }

                    if (hwStream != null)
                        hwStream = null;
                    if (hwRequest != null)
                        hwRequest = null;
                    if (hwResponse != null)
                        hwResponse = null;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DownloadVideoPart", ex.Message);
            }
            return bStatus;
        }


        /// <summary>
        /// This works like DownloadVideoPart for the streaming site that needs a Client-ID header
        /// on every request. It has no bExit parameter and does not check CheckNotAvailable.
        /// </summary>
        private bool DownloadVideoPartTwitch(string sDownloadUrl, string sFileName)
        {
            bool bStatus = false;

            try
            {
                //Declarations
                HttpWebRequest hwRequest = null;
                WebResponse hwResponse = null;
                Stream hwStream = null;
                Stream hwStreamWriter = null;
                long lre = 0; //Resume Value
                long lReceived = 0; //Variable for Update Total Bytes Received for Individual Parts
                //End Declarations

                try
                {
                    hwRequest = (HttpWebRequest)WebRequest.Create(sDownloadUrl);
                    hwRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; rv:58.0) Gecko/20100101 Firefox/58.0";

                    if (m_UseProxy)
                    {
                        //Use Proxy
                        var hwProxy = new WebProxy(m_Address, m_Port);
                        hwRequest.Proxy = hwProxy;
                    }
                    else
                    {
                        //No Proxy
                        hwRequest.Proxy = null;
                    }

                    hwRequest.Credentials = CredentialCache.DefaultCredentials;

                    if (bUseCookie && !string.IsNullOrEmpty(sCurrentCookie))
                    {
                        //Source:
                        //https://stackoverflow.com/questions/17743436/create-webrequest-with-existing-cookies
                        hwRequest.Headers.Add(HttpRequestHeader.Cookie, sCurrentCookie);
                    }
                    if (m_UseSiteLogin)
                    {
                        hwRequest.CookieContainer = Program.oYoutube.Cookies;
                    }
                    Program.DoNotUnEscape(hwRequest.Address);
                    // The Client-ID header is needed on both the probe request and the transfer
                    // request.
                    hwRequest.Headers.Add("Client-ID", "YOUR_TWITCH_CLIENT_ID");
                    hwResponse = hwRequest.GetResponse();


                    var sz = hwResponse.ContentLength;
                    lre = lReceived;

                    if (bUseCookie)
                    {
                        string sTempCookie = hwResponse.Headers[HttpResponseHeader.SetCookie];
                        if (!string.IsNullOrEmpty(sTempCookie))
                            sCurrentCookie = sTempCookie;
                    }

                    hwResponse.Close();
                    hwResponse = null;
                    hwRequest = null;



                    //Creation of New Web Request
                    hwRequest = (HttpWebRequest)WebRequest.Create(sDownloadUrl); ;
                    hwRequest.UserAgent = "Mozilla/5.0";

                    if (m_UseProxy)
                    {
                        //Use Proxy
                        var hwProxy = new WebProxy(m_Address, m_Port);
                        hwRequest.Proxy = hwProxy;
                    }
                    else
                    {
                        //No Proxy
                        hwRequest.Proxy = null;
                    }

                    hwRequest.Credentials = CredentialCache.DefaultCredentials;

                    if (bUseCookie && !string.IsNullOrEmpty(sCurrentCookie))
                    {
                        //Source:
                        //https://stackoverflow.com/questions/17743436/create-webrequest-with-existing-cookies
                        hwRequest.Headers.Add(HttpRequestHeader.Cookie, sCurrentCookie);
                    }
                    if (m_UseSiteLogin)
                    {
                        hwRequest.CookieContainer = Program.oYoutube.Cookies;
                    }
                    Program.DoNotUnEscape(hwRequest.Address);
                    hwRequest.Headers.Add("Client-ID", "YOUR_TWITCH_CLIENT_ID");
                    hwResponse = hwRequest.GetResponse();
                    if (bUseCookie)
                    {
                        string sTempCookie = hwResponse.Headers[HttpResponseHeader.SetCookie];
                        if (!string.IsNullOrEmpty(sTempCookie))
                            sCurrentCookie = sTempCookie;
                    }
                    m_RetryCountForError = 0;

                    //Compare File Sizes and Resume Only if its less than File Size
                    if (lre < sz || m_IsLiveStream)
                    {
                        // Download
                        hwStream = hwResponse.GetResponseStream();
                        //End Download


                        if (lReceived == 0)
                        {
                            //New Write
                            hwStreamWriter = new FileStream(sFileName, FileMode.Create, FileAccess.Write, FileShare.None);
                        }
                        else
                        {
                            //Resume Existing Download
                            hwStreamWriter = new FileStream(sFileName, FileMode.Append, FileAccess.Write, FileShare.None);
                        }

                        int iByteSize;
                        byte[] byteBuffer = new byte[10240];

                        double dPercentage = 0;

                        //iByteSize == 0 no bytes were received or end of data
                        while ((iByteSize = hwStream.Read(byteBuffer, 0, byteBuffer.Length)) > 0)
                        {
                            hwStreamWriter.Write(byteBuffer, 0, iByteSize);
                            lReceived = hwStreamWriter.Length;


                            //Calculate, Handler for Update Progress
                            var dProgressPer = ((hwStreamWriter.Length * 100d) / (sz) / (m_TotalParts * 1d));
                            var iPro = Convert.ToInt32(dProgressPer);

                            if (dProgressPer - dPercentage > 0.1)
                            {
                                dPercentage = dProgressPer;
                                //Calculate, Handler for Update Progress
                                m_Progress = Convert.ToInt32((m_CurrentPart * 1d) / (m_TotalParts * 1d)* 100d) + iPro;
                                this.ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, m_ReceiveSize, m_ReceiveSize));
                            }
                            //End Progress Update

                            //Pausing Handler
                            if (m_Cancel || m_Pause)
                                m_Stop = true;                        

                            if (m_Stop)
                                break;
                            //End Pausing Handler
                        }
                        //End Reading Loop

                        if (!m_Stop)
                            lre = lReceived;

                        if (hwStreamWriter != null)
                        {
                            hwStreamWriter.Close();
                            hwStreamWriter.Dispose();
                            hwStreamWriter = null;
                        }

                        if (hwStream != null)
                        {
                            hwStream.Close();
                            hwStream = null;
                        }
                        if (hwRequest != null)
                            hwRequest = null;
                        if (hwResponse != null)
                        {
                            hwResponse.Close();
                            hwResponse = null;
                        }
                    }
                    else
                    {
                        lReceived = lre;
                    }

                    //Update Total Received Bytes for Progress Changed
                    m_ReceiveSize += lReceived;
                    m_FileSize = m_ReceiveSize;

                    Application.DoEvents();

                    // Check for pausing/cancelling to make the status not as completed when cancel or pause was pressed
                    if (!m_Stop)
                        bStatus = true;
                }
                catch (WebException webEx)
                {
                    // An HTTP error status is caught separately. The error body is stored in
                    // strSource, the download state is left unchanged, and the method returns
                    // false.
                    HttpWebResponse response = (HttpWebResponse)webEx.Response;
                    strSource = new StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
                }
                catch (Exception ex)
                {
                    oErrorLog.Write("DownloadVideoPartTwitch", ex.Message);
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    m_ErrorMessage = ex.Message;
                    SaveDetail();
                }
                finally
                {
                    if (hwStreamWriter != null)
                    {
                        hwStreamWriter.Close();
                        hwStreamWriter.Dispose();
                        hwStreamWriter = null;
                    }

                    if (hwStream != null)
                        hwStream = null;
                    if (hwRequest != null)
                        hwRequest = null;
                    if (hwResponse != null)
                        hwResponse = null;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DownloadVideoPartTwitch", ex.Message);
            }

            return bStatus;
        }


        /// <summary>
        /// Recovers segments left by an earlier live run in m_TempFolderForLive. It merges them in
        /// sequence order and moves the result to m_FileName. The folder is only deleted after a
        /// merge has completed.
        /// </summary>
        private void CheckFailedLiveDownloads()
        {
            string sFolderName = string.Empty;
            string sPath = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(m_TempFolderForLive))
                {
                    sFolderName = m_TempFolderForLive;
                    sPath = Path.Combine(m_Location, sFolderName);
                    if (Directory.Exists(sPath))
                    {
                        string sPartFilenames = string.Empty;
                        // A file in the folder with the final file's name is the earlier run's
                        // combined output. It is kept apart and appended after the new merge.
                        string sNewFile = Path.Combine(sPath, Path.GetFileName(m_FileName));
                        var lTsFiles = new List<long> { };
                        var sIgnorNames = new List<string> { };
                        // The list files, an earlier merge's output and the earlier recording are
                        // skipped. Every other file name must be a plain segment number, or
                        // Convert.ToInt64 throws and the outer catch ends the recovery.
                        sIgnorNames.Add("partfilenames.txt");
                        sIgnorNames.Add("filenames.txt");
                        sIgnorNames.Add("combined.mp4");
                        if (File.Exists(sNewFile))
                        {
                            sPartFilenames = sPartFilenames + "file '" + sNewFile.Replace("'", "'\\''") + "'" + Environment.NewLine;
                            string sExistingFileName = Path.GetFileName(m_FileName);
                            if(!string.IsNullOrEmpty(sExistingFileName))
                            {
                                sExistingFileName = sExistingFileName.ToLower();
                                sIgnorNames.Add(sExistingFileName);
                            }
                        }
                        foreach (string sFile in Directory.GetFiles(sPath))
                        {
                            string sTmpFile = Path.GetFileName(sFile);
                            // Names are compared in lower case, which matches the lower-cased
                            // ignore list on Windows' case-insensitive file system.
                            string sTmpLcFile = sTmpFile.ToLower();
                            if (!sIgnorNames.Contains(sTmpLcFile))
                            {
                                long lNum = Convert.ToInt64(sTmpFile);
                                lTsFiles.Add(lNum);
                            }
                        }
                        // Sorting the names as numbers keeps segment 10 after segment 9, which a
                        // text sort would not do.
                        lTsFiles.Sort();
                        if (lTsFiles.Count > 0)
                        {
                            string sTsFilesStr = string.Empty;
                            string sParams = string.Empty;
                            for (int x = 0; x < (lTsFiles.Count); x++)
                            {
                                sTsFilesStr = sTsFilesStr + "file '" + Path.Combine(sPath, Convert.ToString(lTsFiles[x])).Replace("'", "'\\''") + "'" + Environment.NewLine;
                            }
                            string sCombinedFileName = Path.Combine(sPath, "combined.mp4");
                            string sFinalFileName = sCombinedFileName;
                            if (!string.IsNullOrEmpty(sTsFilesStr))
                            {
                                // CombinePartsLive sets bMergingCompleted. That flag decides
                                // whether the older file is appended and whether the folder is
                                // removed.
                                this.CombinePartsLive(ref sPath, ref sTsFilesStr, ref sCombinedFileName, ref sParams);
                            }
                            else
                            {
                                bMergingCompleted = true;
                            }
                            if (bMergingCompleted && m_Resume && !string.IsNullOrEmpty(sPartFilenames))
                            {
                                bMergingCompleted = false;
                                this.CombinePartsWithOldLive(ref sPath, ref sPartFilenames, ref sCombinedFileName, ref sFinalFileName, ref sParams);
                            }
                            // The merged file is only moved into place if the merge produced it.
                            if (File.Exists(sFinalFileName))
                                File.Move(sFinalFileName, m_FileName);
                            // A fresh unique name is taken, so the new recording does not
                            // overwrite the recovered file just moved to m_FileName.
                            m_FileName = m_DownloadFileName = GetUniqueFileName(m_FileName);
                            if (bMergingCompleted)
                                if (Directory.Exists(sPath))
                                    Directory.Delete(sPath, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("CheckFailedLiveDownloads", ex.Message);
            }
        }        

        /// <summary>
        /// Downloads live stream segments in batches. After each batch it reloads the playlist at
        /// items[0] and queues segments numbered above the highest one seen. It loops until pause,
        /// stop or an error, then merges everything with ffmpeg. items[1] maps sequence numbers to
        /// URLs, and items[2] is the highest sequence number in that playlist.
        /// </summary>
        private void DoWorkMultipartVideoLive(Object objArguments)
        {
            // -1 means the value has not been set. The counters start at zero for a live run.
            if (m_CurrentPart == -1)
                m_CurrentPart = 0;
            if (m_TotalParts == -1)
                m_TotalParts = 0;

            List<Object> items = (List<Object>)objArguments;

            string sGetUrl = (string)items[0];
            string sTsFilesStr = string.Empty;
            string sParams = string.Empty;
            bool bIsError = false;
            bool bExit = false;
            string sNewName = string.Empty;
            string sPath = string.Empty;
            try
            {
                //CheckLiveFailedDownloads
                CheckFailedLiveDownloads();

                
                // A new random folder per run keeps this run's numbered segment files apart from
                // other downloads.
                sNewName = Program.GetRandomFolderName() + sIndexRandom;
                m_TempFolderForLive = sNewName;
                sPath = Path.Combine(m_Location, sNewName);
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                Dictionary<int, string> TsFileInfo = (Dictionary<int, string>)items[1];
                Dictionary<int, string> TsFileInfoToDownload = new Dictionary<int, string>();
                int iTotalCount = (int)items[2];                
                //Most of the time it can be downloaded
                int iMinCount = iTotalCount - 6;

                //if it is being resumed and was paused
                if (m_CurrentSequence != -1)
                {
                    // When resuming, download restarts at the saved sequence if the playlist still
                    // lists it. If it does not, the saved position has gone and a new output name
                    // is used, so the earlier file is kept.
                    if (TsFileInfo.ContainsKey(m_CurrentSequence))
                    {
                        iMinCount = m_CurrentSequence;
                    }
                    else
                    {
                        m_FileName = m_DownloadFileName = GetUniqueFileName(m_FileName);
                    }
                    
                }
                for (int i = iMinCount; i <= iTotalCount; i++)
                {
                    if (TsFileInfo.ContainsKey(i))
                    {
                        TsFileInfoToDownload.Add(i, TsFileInfo[i]);
                    }
                }
                sTsFilesStr = string.Empty;
                string sPartFilenames = string.Empty;
                string sCombinedFileName = Path.Combine(sPath, "combined.mp4");
                sParams = string.Empty;
                m_TotalParts = TsFileInfoToDownload.Count;
                //Start Download
                if (m_Resume)
                {
                    // The earlier output is moved into the temp folder and listed first, so the
                    // final merge places it ahead of the new segments. Its length seeds the
                    // received-bytes total.
                    if (File.Exists(m_FileName))
                    {
                        FileInfo oFileInfo = new FileInfo(m_FileName);
                        m_ReceiveSize = oFileInfo.Length;
                        oFileInfo = null;
                        string sNewFileName = Path.Combine(sPath, Path.GetFileName(m_FileName));
                        File.Move(m_FileName, sNewFileName);
                        sPartFilenames = sPartFilenames + "file '" + sNewFileName.Replace("'", "'\\''") + "'" + Environment.NewLine;
                    }
                }
                else
                {
                    m_ReceiveSize = 0;
                    m_FileSize = 0;
                }

                m_DownloadState = enumDownloadState.Downloading;
                SaveDetail();

                long lPrevSize = 0;
                bMergingCompleted = false;
                string sCompleteName = sCombinedFileName;
                // Unregistered copies stop after this many segments have been downloaded.
                int iLimit = 12;               
                int iCount = 0;
                ProgressChangedHandler(this, new ProgressChangedEventArgs(0, m_ReceiveSize, m_ReceiveSize));
                Application.DoEvents();
                SaveDetail();

                while (true)
                {
                    if (m_Cancel || m_Pause)
                        m_Stop = true;
                    if (m_Stop)
                        break;
                    // This loop downloads the current batch. The range can include numbers that
                    // are missing from the playlist, and those are skipped.
                    for (int i = iMinCount; i <= iTotalCount; i++)
                    {
                        try
                        {
                            m_CurrentPart = i;
                            m_CurrentSequence = i;
                            lPrevSize = m_ReceiveSize;
                            m_Progress = 0;                           
                            ProgressChangedHandler(this, new ProgressChangedEventArgs(m_Progress, lPrevSize, lPrevSize));
                            Application.DoEvents();
                            if (m_Cancel || m_Pause)
                                m_Stop = true;
                            if (m_Stop)
                                break;
                            if (TsFileInfoToDownload.ContainsKey(i))
                            {
                                string sCurrentTsFile = TsFileInfoToDownload[i];
                                // Each segment file is named after its sequence number.
                                // CheckFailedLiveDownloads relies on that to sort the files when
                                // recovering.
                                string sSavePath = Path.Combine(sPath, i.ToString());
                                bool bTempExit = false;
                                if (!this.DownloadVideoPart(sCurrentTsFile, sSavePath, ref bTempExit))
                                {
                                    // A failure caused by pause or stop is not counted as an
                                    // error, so the run ends as paused or stopped and not as
                                    // failed.
                                    if (!m_Stop)
                                        bIsError = true;
                                    break;
                                }
                                sTsFilesStr = sTsFilesStr + "file '" + sSavePath.Replace("'", "'\\''") + "'" + Environment.NewLine;
                                iCount++;                                
                                // Progress is saved every 20 sequence numbers, so a crash loses at
                                // most that much resume position.
                                if (m_CurrentSequence % 20 == 0)
                                {
                                    SaveDetail();
                                }
                            }                        
                            if (iCount >= iLimit)
                            {
                                if (!Program.bRegistered)
                                {
                                    // Setting the retry count to 10 marks this stop as final, so
                                    // it is not retried as a transient error.
                                    m_RetryCountForError = 10;
                                    m_ErrorMessage = GetCultureSpecificResourceString("Main_StatusCompleteDownloadRegister");
                                    m_DownloadState = enumDownloadState.ErrorOccured;
                                    bIsError = true;
                                    break;
                                }                                
                            }
                        }
                        catch (Exception ex)
                        {
                            m_DownloadState = enumDownloadState.ErrorOccured;
                            bErrorFromDoWork = true;
                            this.DownloadErrorHandler(this, ex);
                            bExit = true;
                            bIsError = true;
                            SaveDetail();
                            break;
                        }
                    }
                    if (m_Cancel || m_Pause)
                        m_Stop = true;
                    if (m_Stop || bIsError)
                        break;
                    //Clear TsFileInfoToDownload and add with Next TsFileInfoToDownload
                    TsFileInfoToDownload.Clear();
                    // The next batch starts just above the highest sequence already queued.
                    iMinCount = iTotalCount + 1;           
                    // An empty playlist response ends the live download with an error.
                    string sRespose = GetStringFromUrl(sGetUrl, "Mozilla/5.0 (Windows NT 5.1; rv:26.0) Gecko/20100101 Firefox/26.0");
                    if (string.IsNullOrEmpty(sRespose))
                    {
                        bIsError = true;
                        break;
                    }
                    // The base URL is the playlist URL without its last path part. It is used for
                    // segment URIs given relative to the playlist.
                    string sTempTsFilePath = sGetUrl.Substring(0, sGetUrl.LastIndexOf("/"));
                    string[] lines = sRespose.Split(new string[] { "\n" }, StringSplitOptions.None);
                    int iKey = 0;
                    for (int j = 0; j < lines.Length; j++)
                    {
                        if (m_Cancel || m_Pause)
                            m_Stop = true;
                        if (m_Stop)
                            break;
                        string sTmpStrData = lines[j];
                        if (!string.IsNullOrEmpty(sTmpStrData))
                        {
                            sTmpStrData = sTmpStrData.ToLower();
                            if (sTmpStrData.StartsWith("#extinf"))
                            {
                                // The line after #EXTINF is the segment URI. The URI is matched in
                                // its original case, because only the tag line was lower-cased.
                                j++;
                                string sTmpUrlData = lines[j];
                                string sTsFilePathForLive = sTmpUrlData;
                                if (bUseBaseUrl)
                                {
                                    sTsFilePathForLive = sTempTsFilePath + "/" + sTmpUrlData;
                                }
                                // Sequence numbers are taken from the first pattern that matches.
                                // The default or configured pattern is tried first, then segmentN,
                                // then a media-..._N.ts file name.
                                string sPattern = "sq/(.*?)/";
                                if (bUseSequencePattern)
                                {
                                    sPattern = sSequencePattern;
                                }
                                Match oMatch = Regex.Match(sTmpUrlData, sPattern, RegexOptions.IgnoreCase);
                                if (oMatch == null || string.IsNullOrEmpty(oMatch.Value))
                                {
                                    sPattern = "segment([0-9]{1,})";
                                    oMatch = Regex.Match(sTmpUrlData, sPattern, RegexOptions.IgnoreCase);
                                }
                                if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value))
                                {
                                    if(oMatch.Groups.Count > 1)
                                        iKey = Convert.ToInt32(oMatch.Groups[1].Value);
                                }                                
                                else
                                {
                                    bool bReturn = false;
                                    if (!string.IsNullOrEmpty(sTmpUrlData))
                                    {
                                        foreach(string sTempData in sTmpUrlData.Split(new string[] { "/" }, StringSplitOptions.None))
                                        {
                                            string sTempLData = sTempData;
                                            if (!string.IsNullOrEmpty(sTempLData))
                                            {
                                                sTempLData = sTempLData.ToLower();
                                                if (sTempLData.Contains(".ts"))
                                                {
                                                    sPattern = "media-.*?_(.*?)\\.ts";
                                                    oMatch = Regex.Match(sTempData, sPattern, RegexOptions.IgnoreCase);
                                                    if (oMatch != null && !string.IsNullOrEmpty(oMatch.Value) && oMatch.Groups.Count > 1)
                                                    {
                                                        iKey = Convert.ToInt32(oMatch.Groups[1].Value);
                                                        bReturn = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // When no number can be found, the previous key plus one is
                                    // used. This assumes the entries are listed in order.
                                    if (!bReturn)
                                        iKey++;
                                }
                                // Only keys above the current maximum are queued. Segments seen in
                                // earlier reloads of the playlist are therefore skipped.
                                if (iKey > iTotalCount)
                                {
                                    TsFileInfoToDownload.Add(iKey, sTsFilePathForLive);
                                    iTotalCount = iKey;
                                }
                            }
                        }
                    }
                }

                // Segments are merged even after a pause, stop or error, so the partial recording
                // is kept.
                if (!string.IsNullOrEmpty(sTsFilesStr))
                {
                    this.CombinePartsLive(ref sPath, ref sTsFilesStr, ref sCombinedFileName, ref sParams);
                }
                else
                {
                    // Without new segments, a resume's earlier output goes back to its place.
                    bMergingCompleted = true;
                    if (!string.IsNullOrEmpty(sPartFilenames))
                    {
                        sPartFilenames = string.Empty;
                        sCompleteName = Path.Combine(sPath, Path.GetFileName(m_FileName));
                    }
                }
                // On resume, the earlier output that was moved into the folder is appended once
                // the new segments have merged.
                if(bMergingCompleted && m_Resume && !string.IsNullOrEmpty(sPartFilenames))
                {
                    bMergingCompleted = false;
                    this.CombinePartsWithOldLive(ref sPath, ref sPartFilenames, ref sCombinedFileName, ref sCompleteName, ref sParams);
                }
                if (File.Exists(sCompleteName))
                    File.Move(sCompleteName, m_FileName);
                // The temp folder is only deleted after a completed merge. Otherwise it stays in
                // place for CheckFailedLiveDownloads on the next run.
                if (bMergingCompleted)
                    if(Directory.Exists(sPath))
                        Directory.Delete(sPath, true);
                //End Combining; Check If Aborted or not

                if (!bIsError)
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
                        this.CancelledHandler(this, new System.EventArgs());
                        SaveDetail();
                    }
                    else
                    {
                        lPrevSize = m_ReceiveSize;
                        ProgressChangedHandler(this, new ProgressChangedEventArgs(100, lPrevSize, lPrevSize));
                        m_DownloadState = enumDownloadState.Completed;
                        this.CompleteHandler(this, new System.EventArgs());
                        SaveDetail();
                    }
                    this.CleanUp();
                }
                else
                {
                    m_DownloadState = enumDownloadState.ErrorOccured;
                    Exception oExceptionObj = null;
                    // A stored exception takes priority, then the stored error message, then a
                    // generic message.
                    if (oErrorObj != null)
                    {
                        oExceptionObj = oErrorObj;                       
                    }
                    else if (!string.IsNullOrEmpty(m_ErrorMessage))
                    {
                        oExceptionObj = new Exception(m_ErrorMessage);
                    }
                    else
                    {
                        oExceptionObj = new Exception(GetCultureSpecificResourceString("Main_UnKnownError"));
                    }
                    bErrorFromDoWork = true;
                    this.DownloadErrorHandler(this, oExceptionObj);
                    bExit = true;

                    // Cleanup only happens when no retries are left or the source is not
                    // supported. Otherwise the files are kept for RetryDownload.
                    if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                    {
                        if(!bRetryCountLeft)
                            this.CleanUp();
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("DoWorkMultipartVideoLive", ex.Message);
                m_DownloadState = enumDownloadState.ErrorOccured;
                bErrorFromDoWork = true;
                this.DownloadErrorHandler(this, ex);
                bExit = true;

                if (RetryCountForError > MaxRetryCountForError || bNotSupported)
                {
                    if (!bRetryCountLeft)
                        this.CleanUp();
                }
            }
            // RetryDownload runs on every path, and bExit tells it whether this run ended with an
            // error.
            this.RetryDownload(bExit);
        }     
    }
}
