using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WindowsFormsApplication1;
using System.IO;
using System.Drawing;
using System.Diagnostics.Contracts;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms.Design;
using System.Web;
using System.Linq;
using System.Web.Configuration;

using System.Data;
using System.Security.Cryptography;
using System.Data.SqlClient;

namespace VideoGrabber
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Runs when a converter's process ends and brings its downloader, the grid row and the
        /// registry record in line with the converter's final ProgressState. If the converter
        /// finished, it moves from oDictConvertorList to oConversionCompleteList. A stopped or
        /// failed converter stays in the dictionary under its UniqueID, so
        /// oVideoDownloader_Complete can find it again by the same Id. Any exception is written to
        /// the error log and not rethrown.
        /// </summary>
        private void oVideoConvertor_ProcessExited(object sender)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // Invoke is synchronous: it calls this same method again on the UI thread with
                    // the same sender, and the else branch does the work there. The converter's
                    // thread waits until that call returns.
                    this.Invoke(new cVideoConvertor.delProcessExited(oVideoConvertor_ProcessExited), new object[] { sender });
                }
                else
                {
                    cVideoConvertor oConvertor = (cVideoConvertor)sender;

                    // Only a completed converter is taken off the active list. For example, a
                    // converter that ends in eError keeps its entry in oDictConvertorList.
                    if (oConvertor.ProgressState == eProgressState.eCompleted)
                    {
                        oDictConvertorList.Remove(oConvertor.UniqueID);
                        oConversionCompleteList.Add(oConvertor);
                    }

                    // Search the respective video downloader
                    if (oDownloadDict.ContainsKey(oConvertor.UniqueID))
                    {
                        // UniqueID is set to the downloader's Id when the converter is built in
                        // LoadCurrentList, so the same key finds the downloader here.
                        VideoDownloader oVD = oDownloadDict[oConvertor.UniqueID];

                        if (oConvertor.ProgressState == eProgressState.eCompleted)
                        {
                            oVD.Status = Properties.Resources.Conversion_completed;
                            oVD.DownloadState = VideoDownloader.enumDownloadState.Completed;
                        }
                        else if (oConvertor.ProgressState == eProgressState.eProgress)
                        {
                            // A progress state arriving after the downloader is already Completed
                            // leaves both Status and DownloadState untouched, so a late
                            // notification cannot turn a finished item back into "converting".
                            if (oVD.DownloadState != VideoDownloader.enumDownloadState.Completed)
                            {
                                oVD.Status = Properties.Resources.Conversion_progress;
                                oVD.DownloadState = VideoDownloader.enumDownloadState.ConvertVideo;
                            }
                        }
                        else if (oConvertor.ProgressState == eProgressState.eStopped)
                        {
                            oVD.Status = Properties.Resources.Conversion_Abort;
                            oVD.DownloadState = VideoDownloader.enumDownloadState.ConversionStopped;
                        }
                        else if (oConvertor.ProgressState == eProgressState.eError)
                        {
                            // For errors, the converter's own Status text becomes the downloader's
                            // status, so the grid shows the converter's message rather than a
                            // fixed resource string.
                            oVD.Status = oConvertor.Status;
                            oVD.DownloadState = VideoDownloader.enumDownloadState.ConversionError;
                        }

                        // The new state is persisted straight away, so the next LoadCurrentList
                        // sees ConversionStopped or Completed instead of an old in-progress state.
                        oVD.SaveDetail();

                        // Update list
                        foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                        {
                            // Rows are matched by the text of the Id cell. Only the first match is
                            // updated. A row whose Id cell is null throws here, and the exception
                            // ends up in the log.
                            if (oRow.Cells["Id"].Value.ToString() == oVD.Id)
                            {
                                oRow.Cells["Status"].Value = oVD.Status;
                                break;
                            }
                        }
                    }

                    // After the exit, the downloader has left ConvertVideo, which counted as an
                    // active slot. For example, Completed or ConversionStopped no longer counts,
                    // so this call may start the next Pending download.
                    CheckForPendingDownloadAndStart();

                    EnableActionButtons();
                }
            }
            catch (Exception ev)
            {
                Program.oErrorLog.Write("oVideoConvertor_ProcessExited", ev.Message);
            }
        }

        /// <summary>
        /// Handles converter progress notifications on the UI thread. It takes the state from the
        /// event arguments rather than from the converter, updates the matching downloader and
        /// persists it, then updates the Progress and Status cells of its grid row. On completion
        /// it can show the completion popup with the cached thumbnail. Errors are logged and
        /// swallowed.
        /// </summary>
        private void oVideoConvertor_ProgressChanged(object sender, ProgressEventArgs oProgressEventArgs)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // The same method is invoked again on the UI thread with both original
                    // arguments, so the else branch always runs where grid cells can be changed.
                    this.Invoke(new cVideoConvertor.delProgressChanged(oVideoConvertor_ProgressChanged), new object[] { sender, oProgressEventArgs });
                }
                else
                {
                    cVideoConvertor oConvertor = (cVideoConvertor)sender;
                    // Search the respective video downloader
                    if (oDownloadDict.ContainsKey(oConvertor.UniqueID))
                    {
                        VideoDownloader oVD = oDownloadDict[oConvertor.UniqueID];

                        // The popup image comes from the thumbnail cache keyed by Id, falling back
                        // to the built-in video_thumb resource when no thumbnail was fetched or
                        // loaded.
                        Image oImg = null;

                        if (oProgressEventArgs.ProgressState == eProgressState.eCompleted)
                        {
                            oVD.Status = Properties.Resources.Conversion_completed;
                            oVD.DownloadState = VideoDownloader.enumDownloadState.Completed;

                            if (oDictPathWiseImage.ContainsKey(oConvertor.UniqueID))
                            {
                                oImg = oDictPathWiseImage[oConvertor.UniqueID];
                            }
                            else
                            {
                                oImg = Properties.Resources.video_thumb;
                            }

                            // The popup appears only when the global ShowDownloadComplete setting
                            // is on. The state and status changes above happen either way.
                            if (Program.ShowDownloadComplete)
                            {
                                frmDownloadComplete obj = new frmDownloadComplete();
                                obj.VideoTitle = oVD.VideoTitle;
                                obj.VideoImage = oImg;
                                obj.VideoUrl = oVD.Videourl;
                                obj.FileName = oVD.FileName;
                                obj.ShowAnimated();
                            }
                        }
                        else if (oProgressEventArgs.ProgressState == eProgressState.eProgress)
                        {
                            if (oVD.DownloadState != VideoDownloader.enumDownloadState.Completed)
                            {
                                oVD.Status = Properties.Resources.Conversion_progress;
                                oVD.DownloadState = VideoDownloader.enumDownloadState.ConvertVideo;
                            }
                        }
                        else if (oProgressEventArgs.ProgressState == eProgressState.eStopped)
                        {
                            oVD.Status = Properties.Resources.Conversion_Abort;
                            oVD.DownloadState = VideoDownloader.enumDownloadState.ConversionStopped;
                        }
                        else if (oProgressEventArgs.ProgressState == eProgressState.eError)
                        {
                            // On error the downloader stores the ErrorText from the event, which
                            // is also the text put in the Status cell below.
                            oVD.Status = oProgressEventArgs.ErrorText;
                            oVD.DownloadState = VideoDownloader.enumDownloadState.ConversionError;
                        }


                        // Every notification except eNone changes the downloader before this save.
                        // An eNone event still saves, but with unchanged values.
                        oVD.SaveDetail();

                        // Update list
                        foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                        {
                            // The row is matched by the converter's UniqueID, which equals the
                            // downloader Id, so it is the same row oVideoConvertor_ProcessExited
                            // updates.
                            if (oRow.Cells["Id"].Value.ToString() == oConvertor.UniqueID)
                            {
                                // eNone leaves the row unchanged. eProgress writes the reported
                                // percentage. eCompleted forces 100. eError and eStopped change
                                // only the Status text, so the last percentage stays visible in
                                // the Progress cell.
                                switch (oProgressEventArgs.ProgressState)
                                {
                                    case eProgressState.eNone:
                                        break;

                                    case eProgressState.eProgress:
                                        oRow.Cells["Progress"].Value = oProgressEventArgs.Progress;
                                        oRow.Cells["Status"].Value = Properties.Resources.Conversion_progress;
                                        break;

                                    case eProgressState.eCompleted:
                                        oRow.Cells["Progress"].Value = 100;
                                        oRow.Cells["Status"].Value = Properties.Resources.Conversion_completed;
                                        break;

                                    case eProgressState.eError:
                                        oRow.Cells["Status"].Value = oProgressEventArgs.ErrorText;
                                        break;

                                    case eProgressState.eStopped:
                                        oRow.Cells["Status"].Value = Properties.Resources.Conversion_Abort;
                                        break;
                                }

                                break;

                            }
                        }
                    }
                    // DoEvents pumps queued window messages so the grid repaints between frequent
                    // progress events. Other handlers in this form can run inside this call before
                    // it returns.
                    Application.DoEvents();
                }
            }
            catch (Exception ev)
            {
                Program.oErrorLog.Write("oVideoConvertor_ProgressChanged", ev.Message);
            }
        }
        #region Downloading List

        /// <summary>
        /// Rebuilds the download grid from the registry at startup. Each value under the
        /// DownloadList subkey is a Unicode byte array that VideoDownloader.LoadDetail turns into a
        /// downloader. Entries not marked History get their event handlers and an optional
        /// converter, are added to oDownloadDict and to a new grid row, and have their progress
        /// rebuilt from files on disk. History entries are only counted and pruned to
        /// nMaxHistoryCount. Returns true only when the key opened and every value was read without
        /// an exception.
        /// </summary>
        private bool LoadCurrentList()
        {
            bool bSuccess = false;
            string sData = string.Empty;

            RegistryKey objKey = null;

            try
            {

                // Collects the unique sort keys of history entries. oRemoveList maps each key back
                // to its registry value name so the oldest entries can be deleted by name.
                List<long> oDateTimeTickList = new List<long>();

                Dictionary<long, string> oRemoveList = new Dictionary<long, string>();

                // The key is opened writable because history pruning below deletes values from it.
                // A missing key leaves bSuccess false and no rows are added.
                objKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList", true);

                if (objKey != null)
                {
                    string[] sRegKey = objKey.GetValueNames();

                    foreach (string sKey in sRegKey)
                    {
                        object oData = objKey.GetValue(sKey);

                        if (oData != null)
                        {
                            // Each value is cast to a byte array. A value of any other registry
                            // type throws, which ends the whole loop in the catch. Entries already
                            // added stay, and the method returns false.
                            byte[] byteData = (byte[])oData;
                            sData = System.Text.Encoding.Unicode.GetString(byteData);

                            VideoDownloader oVD = new VideoDownloader();
                            oVD.LoadDetail(sData);
                            if (!oVD.History)
                            {
                                oVD.Cancelled += new EventHandler(oVideoDownloader_Cancelled);
                                oVD.Complete += new EventHandler(oVideoDownloader_Complete);
                                oVD.DownloadStarted += new VideoDownloader.delDownloadStarted(oVideoDownloader_DownloadStarted);
                                oVD.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(oVideoDownloader_ProgressChanged);
                                // Proxy settings are copied from the Program globals once, at load
                                // time. Later changes to those globals do not reach this
                                // downloader through this code.
                                oVD.UseProxy = Program.bUseProxy;
                                oVD.Address = Program.sAddress;
                                oVD.Port = Program.nPort;

                                oVD.QualityNotAvailable += new VideoDownloader.delQualityNotAvailable(oVideoDownloader_QualityNotAvailable);
                                oVD.DownloadError += new VideoDownloader.delDownloadError(oVideoDownloader_DownloadError);
                                oVD.UpdateStatus += oVideoDownloader_UpdateStatus;
                                oVD.AuthenticationRequired += new VideoDownloader.delAuthenticationRequired(oVideoDownloader_AuthenticationRequired);
                                // A converter is created only for downloads flagged ConvertVideo.
                                // Its UniqueID matches the downloader Id so the converter events
                                // can find their row. Destination folder and FFmpeg path come from
                                // global settings, not from the stored entry.
                                if (oVD.ConvertVideo)
                                {
                                    cVideoConvertor oConvertor = new cVideoConvertor();
                                    oConvertor.UniqueID = oVD.Id;
                                    oConvertor.DestinationPath = Program.sLocation;
                                    oConvertor.SelectedConversionFormat = oVD.SelectedConversionFormat;
                                    oConvertor.SelectedResolution = oVD.SelectedResolution;
                                    oConvertor.FFMpegPath = Program.sFFMPEGPath;
                                    oConvertor.DoNotChangeFormat = oVD.DoNotChangeFormat;
                                    oConvertor.DoNotChangeResolution = oVD.DoNotChangeResolution;
                                    oConvertor.ProgressChanged += new cVideoConvertor.delProgressChanged(oVideoConvertor_ProgressChanged);
                                    oConvertor.ProcessExited += new cVideoConvertor.delProcessExited(oVideoConvertor_ProcessExited);

                                    // Dictionary.Add throws on a duplicate key. Two stored entries
                                    // with the same Id therefore stop loading at the second one.
                                    oDictConvertorList.Add(oVD.Id, oConvertor);
                                }
                                oDownloadDict.Add(oVD.Id, oVD);
                                // Increasing RowCount appends one empty row. Every later cell
                                // write in this iteration uses index RowCount - 1, the row just
                                // added.
                                gvDownloadList.RowCount++;
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoUrl"].Value = oVD.Videourl;
                                // The title cell starts as the URL and is replaced by VideoTitle
                                // further down only when the stored title is not empty.
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoTitle"].Value = gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoUrl"].Value;
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Quality"].Value = oVD.Quality;

                                // A stored "in progress" or "started" status is rewritten as
                                // paused, because nothing is downloading right after a load.
                                if (oVD.Status == Properties.Resources.Main_StatusDownloadProgress || oVD.Status == Properties.Resources.Main_StatusDownloadStarted)
                                {
                                    oVD.Status = Properties.Resources.Main_StatusDownloadPaused;
                                }

                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = oVD.Status;
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Id"].Value = oVD.Id;
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Quality"].Value = oVD.Quality;
                                if (!string.IsNullOrEmpty(oVD.VideoTitle))
                                {
                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoTitle"].Value = oVD.VideoTitle;
                                }
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["ImagePath"].Value = oVD.ImagePath;
                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["nSize"].Value = string.Format("{0} MB", Program.GetMBFromBytes(oVD.FileSize));

                                if (oVD.DownloadState != VideoDownloader.enumDownloadState.Stopped)
                                {
                                    int nProgress = 0;

                                    // A helper download keeps its saved Progress value, and the
                                    // file length is shown only as the downloaded size.
                                    if (oVD.HelperDownloading)
                                    {
                                        nProgress = oVD.Progress;

                                        if (!string.IsNullOrEmpty(oVD.FileName))
                                        {
                                            if (File.Exists(oVD.FileName))
                                            {
                                                FileInfo oFileInfo = new FileInfo(oVD.FileName);

                                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Downloaded"].Value = string.Format("{0} MB", Program.GetMBFromBytes(oFileInfo.Length));
                                                oFileInfo = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(oVD.FileName))
                                        {
                                            if (File.Exists(oVD.FileName))
                                            {
                                                FileInfo oFileInfo = new FileInfo(oVD.FileName);

                                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Downloaded"].Value = string.Format("{0} MB", Program.GetMBFromBytes(oFileInfo.Length));
                                                if (oVD.FileSize > 0)
                                                {
                                                    // Progress from file size uses long integer
                                                    // division, which truncates. For example, a
                                                    // 31457280-byte file with FileSize 125829120 gives
                                                    // 3145728000 / 125829120 = 25.
                                                    nProgress = Convert.ToInt32(((oFileInfo.Length * 100) / oVD.FileSize));
                                                }

                                                oFileInfo = null;
                                            }
                                        }

                                        // Whenever CurrentPart is 0 or more, the part count
                                        // replaces the size-based figure. For example, part 3 of
                                        // 12 gives 3 / 12 * 100 = 25. A live stream or a
                                        // TotalParts of 0 gives 0.
                                        if (oVD.CurrentPart >= 0)
                                        {
                                            if (!oVD.IsLiveStream)
                                            {
                                                if (oVD.TotalParts > 0)
                                                {
                                                    nProgress = Convert.ToInt32((oVD.CurrentPart * 1d) / oVD.TotalParts * 100);
                                                }
                                                else
                                                {
                                                    nProgress = 0;
                                                }
                                            }
                                            else
                                            {
                                                nProgress = 0;
                                            }
                                        }
                                    }

                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Progress"].Value = nProgress;
                                }
                                else
                                {
                                    // A stopped download has its stored Progress reset, and its
                                    // Progress cell is set only by the empty-Downloaded check that
                                    // follows.
                                    oVD.Progress = 0;
                                }

                                // If no file length was written, for example because the file is
                                // missing or the entry is Stopped, the row shows 0 MB and 0
                                // progress instead of empty cells.
                                if (gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Downloaded"].Value == null)
                                {
                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Downloaded"].Value = string.Format("{0} MB", Program.GetMBFromBytes(0));
                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Progress"].Value = 0;
                                }

                                // No transfer or conversion is started here. A saved Downloading
                                // state is therefore shown as Paused, and a saved conversion state
                                // is shown as stopped with progress 0.
                                if (oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading)
                                {
                                    oVD.DownloadState = VideoDownloader.enumDownloadState.Paused;
                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = Properties.Resources.Main_StatusDownloadPaused;
                                }
                                else if (oVD.DownloadState == VideoDownloader.enumDownloadState.ConvertVideo || oVD.DownloadState == VideoDownloader.enumDownloadState.ConversionStopped)
                                {
                                    oVD.DownloadState = VideoDownloader.enumDownloadState.ConversionStopped;
                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = Properties.Resources.Conversion_Abort;
                                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Progress"].Value = 0;
                                }

                                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Selected = false;


                                // Loads a thumbnail saved earlier by FetchImageFromUrl. The file
                                // is named by the download Id under LocalApplicationData, the
                                // product folder and "thumbnails". The image is cached so the
                                // popups and the grid can reuse it.
                                if (!oDictPathWiseImage.ContainsKey(oVD.Id))
                                {
                                    string sTemp = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.sApplicationProductWithoutSpace), "thumbnails");

                                    // CreateDirectory does nothing if the folder already exists,
                                    // so it is called on each entry without a check.
                                    Directory.CreateDirectory(sTemp);

                                    string ThumbFilePath = Path.Combine(sTemp, oVD.Id);
                                    if (File.Exists(ThumbFilePath))
                                    {
                                        Image oImage = Image.FromFile(ThumbFilePath);
                                        oDictPathWiseImage.Add(oVD.Id, oImage);
                                    }
                                }

                                SetLinkCell(oVD.Status, gvDownloadList.Rows[gvDownloadList.RowCount - 1]);

                                SetStatusCellColor(gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"], oVD);

                                // For pending only
                                if (oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading ||
                                    oVD.DownloadState == VideoDownloader.enumDownloadState.Paused ||
                                    oVD.DownloadState == VideoDownloader.enumDownloadState.Pending)
                                {
                                    if (oVideoDownloaderPendingFirst == null)
                                    {
                                        oVideoDownloaderPendingFirst = oVD;
                                    }
                                    else if (oVideoDownloaderPendingSecond == null)
                                    {
                                        oVideoDownloaderPendingSecond = oVD;
                                    }
                                    else if (oVideoDownloaderPendingThird == null)
                                    {
                                        oVideoDownloaderPendingThird = oVD;
                                    }
                                }

                                // Handle Schedule downloades
                                if (oVD.ScheduleType != VideoDownloader.enumScheduleType.None && !string.IsNullOrEmpty(oVD.ScheduleId))
                                {
                                    string sScheduId = oVD.ScheduleId;

                                    List<VideoDownloader> oList = new List<VideoDownloader>();
                                    if (oScheduleWiseDownloads.ContainsKey(sScheduId))
                                    {
                                        oList = oScheduleWiseDownloads[sScheduId];
                                        oList.Add(oVD);
                                        oScheduleWiseDownloads[sScheduId] = oList;
                                    }
                                    else
                                    {
                                        oList.Add(oVD);
                                        oScheduleWiseDownloads.Add(sScheduId, oList);
                                    }

                                }



                                // For non-helper downloads split across threads, the downloaded
                                // size is rebuilt from the part files on disk. This overwrites the
                                // Downloaded and Progress values set above when at least one
                                // thread entry exists.
                                int nProgressFromParts = 0;
                                if (!oVD.HelperDownloading)
                                {
                                    if (oVD.lstThreadStateInfo != null && oVD.lstThreadStateInfo.Count > 0)
                                    {
                                        long nTotalReceivedSizeFromThreads = 0;

                                        for (int nIndex = 0; nIndex < oVD.lstThreadStateInfo.Count; nIndex++)
                                        {
                                            ThreadStateInfo oThreadStateInfo = oVD.lstThreadStateInfo[nIndex];

                                            if (File.Exists(oThreadStateInfo.sPartFilePath))
                                            {
                                                FileInfo oPartFileInfo = new FileInfo(oThreadStateInfo.sPartFilePath);
                                                nTotalReceivedSizeFromThreads += oPartFileInfo.Length;

                                                oPartFileInfo = null;
                                            }
                                            else
                                            {
                                                // A thread with no part path counts its recorded
                                                // nReceivedSize only when it is marked completed. A
                                                // thread whose non-empty path no longer exists adds
                                                // nothing.
                                                if (string.IsNullOrEmpty(oThreadStateInfo.sPartFilePath))
                                                {
                                                    if (oThreadStateInfo.bCompleted)
                                                    {
                                                        nTotalReceivedSizeFromThreads += oThreadStateInfo.nReceivedSize;
                                                    }
                                                }
                                            }
                                        }

                                        gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Downloaded"].Value = string.Format("{0} MB", Program.GetMBFromBytes(nTotalReceivedSizeFromThreads));

                                        if (nTotalReceivedSizeFromThreads > 0 && oVD.FileSize > 0)
                                        {
                                            // For example, 52428800 bytes received of a
                                            // 209715200-byte file gives 5242880000 / 209715200 =
                                            // 25.
                                            nProgressFromParts = Convert.ToInt32((nTotalReceivedSizeFromThreads * 100) / oVD.FileSize);
                                            // In the error, downloading and conversion-error
                                            // states, progress is capped at 99. For example, parts
                                            // that add up to the full size show 99 instead of 100.
                                            if (nProgressFromParts > 99)
                                            {
                                                if (oVD.DownloadState == VideoDownloader.enumDownloadState.ErrorOccured
                                                    || oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading
                                                    || oVD.DownloadState == VideoDownloader.enumDownloadState.ConversionError)
                                                {
                                                    nProgressFromParts = 99;
                                                }
                                            }
                                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Progress"].Value = nProgressFromParts;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // History entries are ordered by their DateTimeTicks. If two share
                                // a tick value, a random 0 to 998 is added until the key is
                                // unused, so each entry keeps its own slot in oRemoveList.
                                long nTickCount = oVD.DateTimeTicks;
                                Random oRandom = new Random(DateTime.Now.Millisecond);

                                while (oRemoveList.ContainsKey(nTickCount))
                                {
                                    nTickCount += oRandom.Next(999);
                                }
                                oRemoveList.Add(nTickCount, sKey);
                                oDateTimeTickList.Add(nTickCount);

                                // History entries get no row and no event handlers. They are
                                // cleaned up and dropped, and only their key and value name are
                                // kept.
                                oVD.CleanUp();
                                oVD = null;
                            }
                        }
                    }


                    // Sorting ascending and then reversing puts the newest ticks first. For
                    // example, with nMaxHistoryCount 50 and 53 entries, indices 50 to 52, the
                    // three oldest, are deleted from the registry.
                    if (oRemoveList.Count > Program.nMaxHistoryCount)
                    {
                        oDateTimeTickList.Sort();
                        oDateTimeTickList.Reverse();

                        for (int i = Program.nMaxHistoryCount; i < oDateTimeTickList.Count; i++)
                        {
                            string sTemp = oRemoveList[oDateTimeTickList[i]];
                            // Passing false makes DeleteValue ignore a value that no longer exists
                            // instead of throwing.
                            objKey.DeleteValue(sTemp, false);
                            oRemoveList.Remove(oDateTimeTickList[i]);
                        }
                    }

                    // After pruning, nHistoryCount holds the number of history entries left in the
                    // registry.
                    Program.nHistoryCount = oRemoveList.Count;
                    oRemoveList.Clear();
                    oRemoveList = null;

                    oDateTimeTickList.Clear();
                    oDateTimeTickList = null;

                    bSuccess = true;
                }
            }
            catch (Exception ev)
            {
                oErrorLog.Write("LoadCurrentList", ev.Message);
            }
            finally
            {
                // The key is closed on both the success path and the exception path.
                if (objKey != null)
                {
                    objKey.Close();
                    objKey = null;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Writes sData as a binary value named "DownloadList" under the sRegistrySubLocation
        /// subkey of HKCU\Software and reports whether the write happened. Null or empty data
        /// returns false without writing.
        /// </summary>
        private bool SaveCurrentList(string sData)
        {
            bool bReturn = false;
            RegistryKey objKey = Registry.CurrentUser.OpenSubKey("Software", true);

            if (string.IsNullOrEmpty(sData))
            {
                return false;
            }

            // The text is encoded with Encoding.Default, the system's default code page.
            byte[] byteData = System.Text.Encoding.Default.GetBytes(sData);

            RegistryKey oNewBase = null;

            try
            {
                if (objKey != null)
                {
                    // CreateSubKey opens the subkey if it exists and creates it otherwise, so the
                    // first save needs no setup.
                    oNewBase = objKey.CreateSubKey(Program.sRegistrySubLocation);

                    if (oNewBase != null)
                    {
                        oNewBase.SetValue("DownloadList", byteData, RegistryValueKind.Binary);

                        oNewBase.Close();
                        // The field is set to null after closing so the finally block does not
                        // close the key a second time.
                        oNewBase = null;

                        bReturn = true;
                    }
                }
            }
            catch (Exception ev)
            {
                oErrorLog.Write("SaveCurrentList", ev.Message);
            }
            finally
            {
                if (oNewBase != null)
                {
                    oNewBase.Close();
                    oNewBase = null;
                }

                if (objKey != null)
                {
                    objKey.Close();
                    objKey = null;
                }
            }

            return bReturn;
        }

        #endregion

        /// <summary>
        /// Runs when a download begins. On the UI thread it fills the row's quality, title, image
        /// path and "started" status from the event. It then starts a background thread to fetch
        /// the thumbnail and refreshes the status colour and buttons.
        /// </summary>
        private void oVideoDownloader_DownloadStarted(object sender, string sTitle, string sImagePath)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new VideoDownloader.delDownloadStarted(oVideoDownloader_DownloadStarted), new object[] { sender, sTitle, sImagePath });
                }
                else
                {
                    VideoDownloader oVD = (VideoDownloader)sender;
                    string sUrl = oVD.Videourl;
                    string sId = oVD.Id;
                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        if (oRow.Cells["Id"].Value.ToString() == sId)
                        {
                            oRow.Cells["Quality"].Value = oVD.Quality;
                            oRow.Cells["VideoTitle"].Value = sTitle;
                            oRow.Cells["ImagePath"].Value = sImagePath;
                            // The chained assignment stores the same "started" text in both the
                            // downloader and the Status cell, so SetStatusCellColor below sees the
                            // new status.
                            oRow.Cells["Status"].Value = oVD.Status = Properties.Resources.Main_StatusDownloadStarted;
                            string[] sData = { sImagePath, sId };

                            // The thumbnail is fetched on its own thread so the network request
                            // does not block this UI-thread handler. The array order, image path
                            // first and Id second, is the order FetchImageFromUrl reads.
                            Thread newthread = new Thread(new ParameterizedThreadStart(FetchImageFromUrl));
                            newthread.Start(sData);

                            SetStatusCellColor(oRow.Cells["Status"], oVD);

                            break;
                        }
                    }

                    EnableActionButtons();
                    Application.DoEvents();
                }

            }
            catch (Exception ev)
            {
                oErrorLog.Write("oVideoDownloader_DownloadStarted", ev.Message);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It downloads the thumbnail for one download Id unless one is
        /// already cached. It replaces any old thumbnail file, saves and caches the new image, and
        /// then asks the UI thread to repaint the title cell. Every exception is silently
        /// swallowed, so a failed fetch leaves the default image in use.
        /// </summary>
        private void FetchImageFromUrl(object objData)
        {
            try
            {
                if (objData != null)
                {
                    string[] sData = (string[])objData;

                    string sPotrolPumpIPAddress = sData[0];
                    string sId = sData[1];

                    if (!string.IsNullOrEmpty(sPotrolPumpIPAddress))
                    {
                        sPotrolPumpIPAddress.ToLower();

                        // An Id that is already cached skips the download, but RefreshDownloadList
                        // still runs below.
                        if (!oDictPathWiseImage.ContainsKey(sId))
                        {
                            Image oImage = Program.GetImageFromUrl(sPotrolPumpIPAddress);

                            string sTemp = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Program.sApplicationProductWithoutSpace), "thumbnails");
                            Directory.CreateDirectory(sTemp);

                            string ThumbFilePath = Path.Combine(sTemp, sId);
                            if (File.Exists(ThumbFilePath))
                            {
                                // A failed delete of the old thumbnail file is ignored, and the
                                // code goes on to save over it.
                                try
                                {
                                    File.Delete(ThumbFilePath);
                                }
                                catch (Exception)
                                {
                                }                                
                            }

                            if (oImage != null)
                            {
                                // The cache is checked again right before Add, because
                                // Dictionary.Add throws if the Id was added after the first check.
                                if (!oDictPathWiseImage.ContainsKey(sId))
                                {
                                    oImage.Save(ThumbFilePath);
                                    oDictPathWiseImage.Add(sId, oImage);
                                }
                            }
                        }

                        // The repaint is requested even when no image came back, so the row is
                        // redrawn with whatever the cache then holds.
                        RefreshDownloadList(sId);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private delegate void delRefreshDownloadList(string sId);

        /// <summary>
        /// Marshals to the UI thread and invalidates the VideoTitle cell of each row whose Id
        /// matches, which makes the grid repaint that cell. Unlike the other row searches here, it
        /// does not stop at the first match.
        /// </summary>
        private void RefreshDownloadList(string sId)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new delRefreshDownloadList(RefreshDownloadList), new object[] { sId });
                }
                else
                {
                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        if (oRow.Cells["Id"].Value.ToString() == sId)
                        {
                            gvDownloadList.InvalidateCell(oRow.Cells["VideoTitle"]);
                        }
                    }
                }
            }
            catch (Exception ev)
            {
                Program.oErrorLog.Write("RefreshDownloadList", ev.Message);
            }
        }

        /// <summary>
        /// Runs when a download finishes. If a converter is registered for the Id, it gets the
        /// downloaded file and starts converting, and the row shows "converting". Otherwise the row
        /// shows 100 percent and a green "play" link cell, and the completion popup may appear. In
        /// both cases the buttons are refreshed, a pending download may start and the memory timer
        /// is switched on.
        /// </summary>
        private void oVideoDownloader_Complete(object sender, EventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler(oVideoDownloader_Complete), new object[] { sender, e });
                }
                else
                {
                    VideoDownloader oVD = (VideoDownloader)sender;

                    string sUrl = oVD.Videourl;
                    string sId = oVD.Id;

                    bool bIsConvertion = false;

                    if (oDictConvertorList.ContainsKey(sId))
                    {
                        cVideoConvertor oConvertor = oDictConvertorList[sId];
                        // The converter's source is the downloader's FileName, set here just
                        // before StartVideoConversion, so the converter reads the file that was
                        // just completed.
                        oConvertor.SelectedFileFullPath = oVD.FileName;
                        oConvertor.StartVideoConversion();
                        bIsConvertion = true;
                        // ConvertVideo still counts as an active slot in
                        // CheckForPendingDownloadAndStart, so starting a conversion does not free
                        // a slot for another download.
                        oVD.DownloadState = VideoDownloader.enumDownloadState.ConvertVideo;
                    }

                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        if (oRow.Cells["Id"].Value.ToString() == sId)
                        {
                            if (bIsConvertion)
                            {
                                // On the conversion path the Progress cell is not reset here. The
                                // converter's progress events fill it in later.
                                oRow.Cells["Status"].Value = oVD.Status = Properties.Resources.Main_ConvertingVideo;
                            }
                            else
                            {
                                oRow.Cells["Progress"].Value = 100;
                                oRow.Cells["Status"].Value = oVD.Status = Properties.Resources.Main_StatusDownloadCompleted;

                                Image oImg = null;

                                if (oDictPathWiseImage.ContainsKey(sId))
                                {
                                    oImg = oDictPathWiseImage[sId];
                                }
                                else
                                {
                                    oImg = Properties.Resources.video_thumb;
                                }

                                // The downloader keeps the "download completed" status, while the
                                // row shows the "play" text in a new link cell. The link uses RGB
                                // 0,123,24 for its normal, active and visited colours, and
                                // TrackVisitedState is off.
                                oRow.Cells["Status"].Value = Properties.Resources.Main_PlayVideo;
                                DataGridViewLinkCell oCell = new DataGridViewLinkCell();
                                oCell.TrackVisitedState = false;
                                oCell.Value = Properties.Resources.Main_PlayVideo;
                                oCell.ActiveLinkColor = Color.FromArgb(0, 123, 24);
                                oCell.LinkColor = Color.FromArgb(0, 123, 24);
                                oCell.VisitedLinkColor = Color.FromArgb(0, 123, 24);

                                ReplaceCell(oRow, "Status", oCell);
                                if (Program.ShowDownloadComplete)
                                {
                                    frmDownloadComplete obj = new frmDownloadComplete();
                                    obj.VideoTitle = oVD.VideoTitle;
                                    obj.VideoImage = oImg;
                                    obj.VideoUrl = oVD.Videourl;
                                    obj.FileName = oVD.FileName;
                                    obj.ShowAnimated();
                                }
                            }

                            SetStatusCellColor(oRow.Cells["Status"], oVD);

                            break;
                        }
                    }


                    EnableActionButtons();
                    // This runs after the row update. A converting item is in ConvertVideo, which
                    // still counts as active, so only a plain completion frees a slot for the next
                    // Pending item.
                    CheckForPendingDownloadAndStart();

                    if (!tmrFreeMemory.Enabled)
                    {
                        tmrFreeMemory.Enabled = true;
                    }
                }
            }
            catch (Exception ev)
            {
                oErrorLog.Write("oVideoDownloader_Complete", ev.Message);
            }
        }

        /// <summary>
        /// Counts the downloads that hold an active slot and, if the program is registered and
        /// below the limit, starts the first Pending downloader in dictionary order. Each call
        /// starts at most one download, and completion handlers call it again to fill later slots.
        /// </summary>
        private void CheckForPendingDownloadAndStart()
        {
            try
            {
                int nCountDownloading = 0;

                // First make sure any download not started immediately after complete or cancell
                foreach (VideoDownloader oVDPending in oDownloadDict.Values)
                {
                    // Any state other than these six counts toward the active limit, including
                    // Paused and ConvertVideo, so a running conversion keeps its slot.
                    if (oVDPending.DownloadState != VideoDownloader.enumDownloadState.Completed
                        && oVDPending.DownloadState != VideoDownloader.enumDownloadState.Pending
                        && oVDPending.DownloadState != VideoDownloader.enumDownloadState.Scheduled
                        && oVDPending.DownloadState != VideoDownloader.enumDownloadState.Stopped
                        && oVDPending.DownloadState != VideoDownloader.enumDownloadState.ConversionStopped
                        && oVDPending.DownloadState != VideoDownloader.enumDownloadState.ErrorOccured)
                    {
                        nCountDownloading++;
                    }
                    else if (oVDPending.DownloadState == VideoDownloader.enumDownloadState.ErrorOccured)
                    {
                        // A failed download keeps its slot while RetryCountForError is 3 or less.
                        // For example, a count of 4 no longer counts as active.
                        if (oVDPending.RetryCountForError <= 3)
                        {
                            nCountDownloading++;
                        }
                    }
                }

                // When Program.bRegistered is false, nothing is ever started here. The count above
                // is worked out but unused.
                if (Program.bRegistered)
                {
                    // Allow how many videos to download at once time
                    if ((Program.nMaxActiveDownload == 0 && nCountDownloading < nSafelimitForDownload)
                        || nCountDownloading < Program.nMaxActiveDownload)
                    {
                        foreach (VideoDownloader oVDPending in oDownloadDict.Values)
                        {
                            if (oVDPending.DownloadState == VideoDownloader.enumDownloadState.Pending)
                            {
                                // The state becomes Downloading before DownloadVideo is called, so
                                // any later count already sees this item as active.
                                oVDPending.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                                oVDPending.DownloadVideo();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ev)
            {
                oErrorLog.Write("CheckForPendingDownloadAndStart", ev.Message);
            }
        }

        /// <summary>
        /// Runs when a download stops. On the UI thread it shows "paused" if the downloader's state
        /// is Paused and "aborted" otherwise, then refreshes colours and buttons and enables the
        /// memory timer. Unlike the completion handler, it does not try to start a pending
        /// download.
        /// </summary>
        private void oVideoDownloader_Cancelled(object sender, EventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler(oVideoDownloader_Cancelled), new object[] { sender, e });
                }
                else
                {
                    VideoDownloader oVD = (VideoDownloader)sender;

                    string sUrl = oVD.Videourl;
                    string sId = oVD.Id;

                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        if (oRow.Cells["Id"].Value.ToString() == sId)
                        {
                            if (oVD.DownloadState == VideoDownloader.enumDownloadState.Paused)
                            {
                                oRow.Cells["Status"].Value = oVD.Status = Properties.Resources.Main_StatusDownloadPaused;
                            }
                            else
                            {
                                oRow.Cells["Status"].Value = oVD.Status = Properties.Resources.Main_StatusDownloadAborted;
                            }
                            SetStatusCellColor(oRow.Cells["Status"], oVD);

                            break;
                        }
                    }


                    EnableActionButtons();

                    if (!tmrFreeMemory.Enabled)
                    {
                        tmrFreeMemory.Enabled = true;
                    }
                }
            }
            catch (Exception ev)
            {
                oErrorLog.Write("oVideoDownloader_Cancelled", ev.Message);
            }
        }

        /// <summary>
        /// Stops every row whose first-column checkbox is ticked. A converting item has its
        /// converter told to cancel. A downloading, paused, pending or new item is set to Stopped,
        /// its status is saved and its progress is reset to 0. Items in other states are passed
        /// over silently.
        /// </summary>
        private void btnStop_Click(object sender, EventArgs e)
        {
            try
            {
                if (gvDownloadList.Rows.Count == 0)
                {
                    MessageBox.Show(Properties.Resources.Main_DownloadListEmpty, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                bool bIsAnyDataSelected = false;
                for (int i = 0; i < gvDownloadList.RowCount; i++)
                {
                    bool bChecked = false;

                    // EditedFormattedValue is read instead of Value, so a checkbox the user just
                    // clicked counts even if the edit has not been committed yet.
                    if (gvDownloadList.Rows[i].Cells[0].EditedFormattedValue != null)
                    {
                        bChecked = Convert.ToBoolean(gvDownloadList.Rows[i].Cells[0].EditedFormattedValue);
                    }

                    if (bChecked)
                    {
                        // bStopDisabled does not change inside the loop, so this returns at the
                        // first ticked row before any item is stopped.
                        if (bStopDisabled)
                        {
                            MessageBox.Show(Properties.Resources.Main_SelectedNoStop, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                        else
                        {
                            bIsAnyDataSelected = true;
                            string sId = gvDownloadList.Rows[i].Cells["Id"].Value.ToString();
                            string sUrl = gvDownloadList.Rows[i].Cells["VideoUrl"].Value.ToString();

                            if (oDownloadDict.ContainsKey(sId))
                            {
                                VideoDownloader oVD = oDownloadDict[sId];
                                // Stopping a conversion sets the converter's ProgressState to
                                // eStopped. When oVideoConvertor_ProcessExited later reads that
                                // state, it records ConversionStopped on the downloader. The
                                // downloader's state is not changed here.
                                if (oVD.DownloadState == VideoDownloader.enumDownloadState.ConvertVideo)
                                {
                                    if (oDictConvertorList.ContainsKey(oVD.Id))
                                    {
                                        cVideoConvertor oConvertor = oDictConvertorList[oVD.Id];
                                        oConvertor.Cancel = true;
                                        oConvertor.ProgressState = eProgressState.eStopped;
                                        oConvertor.Status = Properties.Resources.Conversion_Abort;
                                        gvDownloadList.Rows[i].Cells["Progress"].Value = 0;
                                        gvDownloadList.Rows[i].Cells["Status"].Value = Properties.Resources.Conversion_Abort;
                                        gvDownloadList.Refresh();
                                        oVD.SaveDetail();
                                    }
                                }
                                // Handle Normal Downloads
                                else if (oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading
                                    || oVD.DownloadState == VideoDownloader.enumDownloadState.Paused
                                    || oVD.DownloadState == VideoDownloader.enumDownloadState.Pending
                                    || oVD.DownloadState == VideoDownloader.enumDownloadState.None)
                                {
                                    // Cancel is set on the downloader, its schedule flag is
                                    // cleared, and its state becomes Stopped. Once saved,
                                    // LoadCurrentList restores it as Stopped with zero progress.
                                    oVD.Cancel = true;
                                    oVD.IsScheduledDownload = false;
                                    oVD.DownloadState = VideoDownloader.enumDownloadState.Stopped;
                                    oVD.Status = Properties.Resources.Main_StatusDownloadAborted;

                                    gvDownloadList.Rows[i].Cells["Status"].Value = oVD.Status;
                                    gvDownloadList.Rows[i].Cells["Progress"].Value = 0;

                                    gvDownloadList.Refresh();
                                    oVD.Progress = 0;
                                    oVD.SaveDetail();
                                }
                            }
                        }
                    }
                }

                // This message appears only when no row was ticked at all. Ticked rows in states
                // that cannot be stopped still count as a selection.
                if (!bIsAnyDataSelected)
                {
                    MessageBox.Show(Properties.Resources.Main_SelectVideo, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                EnableActionButtons();

                GC.Collect();
                GC.Collect();
                GC.Collect();
            }
            catch (Exception ev)
            {
                oErrorLog.Write("btnStop_Click", ev.Message);
            }
        }
    }
}
