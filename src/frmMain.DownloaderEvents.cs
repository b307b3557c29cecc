/*
 * Creates download jobs from URLs and keeps the download grid in step with them by handling the
 * events the downloader objects raise. A new job is checked against registration and configured
 * from the form's quality, conversion and schedule controls. It is then stored in oDownloadDict
 * under a generated Id, given a grid row carrying that Id, and started. Each handler moves itself
 * onto the UI thread with Invoke, then finds the job's row by comparing the grid's Id cell with
 * the downloader's Id. Error, extra-file and authentication events can start further downloads,
 * retry the same one, or remove a job from the dictionaries, the schedule map and the grid
 * together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System.Web;
using System.Security.Principal;

namespace VideoGrabber
{
    public partial class frmMain : Form
    {

        /// <summary>
        /// Re-checks the stored registration key only when the program is marked registered and the
        /// key has not been checked yet; if bKeyChecked is already set or bRegistered is false,
        /// nothing happens. The returned code decides whether the main form's registration state is
        /// refreshed, whether the stored registration is deleted, and whether a message or the nag
        /// window is shown.
        /// </summary>
        private void VerifyRegistrationBeforeProceeding()
        {
            // Both keys start as null so the finally block can tell which ones were actually
            // opened and close only those, even if creating the second key throws.
            RegistryKey oRegistryKey = null;
            RegistryKey oRegistryKey2 = null;

            try
            {
                //no need to check ok for registered or if not register but key already checked
                if (!Program.bKeyChecked && Program.bRegistered)//only if registered but not verified yet or opened first time)
                { 
                    string sMessage = string.Empty;
                    //verify correct key pesent or not
                    int nResult = Program.RegisterVerify(Program.sRegistrationKey, out sMessage, true);
                    if (nResult != -1)//-1 mean we dont want to chnage registration status actually key is verified
                    {
                        Program.oFrmMain.SetRegistrationState();
                    }

                    // A zero result needs nothing more. Any other value, including -1, reaches the
                    // branches below. For example, a result of 3 is positive and not 5, so it
                    // deletes the stored registration and shows sMessage. A result of 4 also
                    // deletes it, but then takes the nag path instead of the message box. A result
                    // of 5 only shows the message.
                    if (nResult != 0)
                    {
                        if (nResult > 0 && nResult != 5)//mean some code else than OK and not trial expired then only delete registration key becz it is not correct
                        {
                            //delete registration key so it is again checked aftre some time u.e might be time changed or key manupulated
                            Program.DeleteFromRegistry();
                        }
                        if (nResult != 4)//not expired
                        {
                            MessageBox.Show(sMessage, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else//expired mean from reg key checking so show nag
                        {
                            // Opens HKCU\Software for writing and creates or opens the
                            // application's subkey under it, so the expired status can be recorded
                            // even when the subkey did not exist yet.
                            oRegistryKey = Registry.CurrentUser.OpenSubKey("Software", true);
                            oRegistryKey2 = (RegistryKey)oRegistryKey.CreateSubKey(Program.sRegistrySubLocation);
                            if (oRegistryKey2 != null)//check we must have permission at lest toset vbalue so exception would not occured
                            {
                                // Writes Status as 4 and RegistrationStatus as a DWORD 0. The key
                                // is closed and nulled right here so that the finally block does
                                // not close it a second time.
                                oRegistryKey2.SetValue("Status", 4);
                                oRegistryKey2.SetValue("RegistrationStatus", 0, RegistryValueKind.DWord);
                                oRegistryKey2.Close();
                                oRegistryKey2 = null;
                            }
                            Program.bExpired = true;
                            ShowRegisterNagOther(2);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry or verification failures are only logged; the caller carries on, so a
                // download still starts after a failed check.
                oErrorLog.Write("VerifyRegistrationBeforeProceeding",ex.Message);
            }
            finally
            {
                // Runs on every exit path; either key may still be open here if an exception was
                // thrown between opening it and the explicit close above.
                if (oRegistryKey2 != null)
                {
                    oRegistryKey2.Close();
                    oRegistryKey2 = null;
                }
                if (oRegistryKey != null)
                {
                    oRegistryKey.Close();
                    oRegistryKey = null;
                }
            }
        }

        /// <summary>
        /// The shorter overloads fill in defaults, namely not pending and an empty schedule id, so
        /// every path ends in the four-argument version.
        /// </summary>
        private void DownloadFileFromUrl(string sUrl, bool bResume)
        {
            DownloadFileFromUrl(sUrl, bResume, false);
        }

        private void DownloadFileFromUrl(string sUrl, bool bResume, bool bPending)
        {
            DownloadFileFromUrl(sUrl, bResume, bPending, string.Empty);
        }

        /// <summary>
        /// Builds one download job for sUrl and starts it, in a fixed order: registration check,
        /// downloader setup and event wiring, an entry in oDownloadDict, a new grid row, then state
        /// changes for pending, conversion and scheduling, and finally DownloadVideo. The
        /// dictionary key and the row's Id cell hold the same value, which is how every handler
        /// below finds the row again.
        /// </summary>
        private void DownloadFileFromUrl(string sUrl, bool bResume, bool bPending, string sScheduleId)
        {
            try
            {
                // Runs before the job is built; its own failures are logged inside it and do not
                // stop this download.
                VerifyRegistrationBeforeProceeding();

                VideoDownloader oVideoDownloader = new VideoDownloader();

                // The Id joins a new GUID, the current time formatted as yyyy-MM-dd_HH-mm-ss and,
                // after a dash, the current millisecond. The same string keys oDownloadDict,
                // oDictConvertorList, oScheduleWiseDownloads lookups and the grid's Id cell.
                oVideoDownloader.Id =Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-" + DateTime.Now.Millisecond;
                // The URL is stored as both Videourl and VideoTitle, so the grid shows the URL in
                // the title column as well.
                oVideoDownloader.Videourl = oVideoDownloader.VideoTitle = sUrl;
                oVideoDownloader.Location = Program.sLocation;

                // The radio buttons are tested from highest to lowest quality, so the first
                // checked one wins; with none of them checked, the job asks for Best Available.
                string sQuality = "Best Available";

                if (optQ8K.Checked)
                {
                    sQuality = "8k";
                }
                else if (optQ4K.Checked)
                {
                    sQuality = "4k";
                }
                else if (optQHighRes.Checked)
                {
                    sQuality = "Highres";
                }
                else if (optQHd1080.Checked)
                {
                    sQuality = "HD 1080";
                }
                else if (optQHD720.Checked)
                {
                    sQuality = "HD 720";
                }
                else if (optQLarge.Checked)
                {
                    sQuality = "Large";
                }
                else if (optQMedium.Checked)
                {
                    sQuality = "Medium";
                }
                else if (optQSmall.Checked)
                {
                    sQuality = "Small";
                }

                oVideoDownloader.Quality = sQuality;
                // All handlers are attached before DownloadVideo is called at the end of this
                // method, so events raised right after the start still reach this form.
                // UpdateStatus is wired here but not for the extra file jobs made in
                // oVideoDownloader_CheckForMoreFiles.
                oVideoDownloader.Cancelled += new EventHandler(oVideoDownloader_Cancelled);
                oVideoDownloader.Complete += new EventHandler(oVideoDownloader_Complete);
                oVideoDownloader.CheckForMoreFiles += new VideoDownloader.delCheckForMoreFiles(oVideoDownloader_CheckForMoreFiles);
                oVideoDownloader.DownloadStarted += new VideoDownloader.delDownloadStarted(oVideoDownloader_DownloadStarted);
                oVideoDownloader.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(oVideoDownloader_ProgressChanged);
                oVideoDownloader.AuthenticationRequired += new VideoDownloader.delAuthenticationRequired(oVideoDownloader_AuthenticationRequired);
                oVideoDownloader.Resume = bResume;
                oVideoDownloader.UseProxy = Program.bUseProxy;
                oVideoDownloader.Address = Program.sAddress;
                oVideoDownloader.Port = Program.nPort;
                oVideoDownloader.QualityNotAvailable += new VideoDownloader.delQualityNotAvailable(oVideoDownloader_QualityNotAvailable);
                oVideoDownloader.DownloadError += new VideoDownloader.delDownloadError(oVideoDownloader_DownloadError);
                oVideoDownloader.UpdateStatus += new VideoDownloader.delUpdateStatus(oVideoDownloader_UpdateStatus);
                // Add throws on a duplicate key; the GUID part keeps keys distinct. Any exception
                // here is logged by the catch below, and then no grid row is added.
                oDownloadDict.Add(oVideoDownloader.Id, oVideoDownloader);

                // Raising RowCount appends one empty row. The new row is always the last one, at
                // index RowCount - 1, which every following line writes to.
                gvDownloadList.RowCount++;
                // sIndexRandom is the row index as text followed by a random number below 9999;
                // with RowCount 3 and a draw of 417 it becomes "2417".
                oVideoDownloader.sIndexRandom =Convert.ToString(gvDownloadList.RowCount - 1) +Program.oFrmMain.oRandomNumber.Next(9999);

                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoUrl"].Value = oVideoDownloader.Videourl;
                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoTitle"].Value = gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoUrl"].Value;
                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Quality"].Value = oVideoDownloader.Quality;
                // The assignment inside the parentheses sets the downloader's Status and the cell
                // to the same resource text in one step.
                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = (oVideoDownloader.Status = Properties.Resources.Main_StatusDownloadNotStarted);
                gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Id"].Value = oVideoDownloader.Id;

                // State is set in layers: Downloading by default, Pending if requested, and
                // Scheduled further down if a schedule applies, so the last matching rule wins.
                oVideoDownloader.DownloadState = VideoDownloader.enumDownloadState.Downloading;

                if (bPending)
                {
                    oVideoDownloader.DownloadState = VideoDownloader.enumDownloadState.Pending;
                    //chnage style if needed
                    gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = (oVideoDownloader.Status = Properties.Resources.Main_Pending);

                }
                // Conversion and scheduling are applied only when Program.bRegistered is true;
                // otherwise the job gets no converter and no schedule.
                if (Program.bRegistered)
                {
                    //add conversion
                    if (!(optSameAsOriginal.Checked == true && cmbConvFormatRes.SelectedIndex == 0))
                    {
                        string sConvertionResolution = string.Empty;
                        bool bConvertVideo = false;
                        // eIphone stays the format when none of the format radio buttons is
                        // checked.
                        eConversonFormat oConversionEnum = eConversonFormat.eIphone;
                        bool bDoNotChangeFormat = false;

                        string sAudioBiteRate = string.Empty;
                        string sVideoBiteRate = string.Empty;

                        if (opt3gp.Checked)
                        {
                            oConversionEnum = eConversonFormat.e3gp;
                        }
                        else if (optAndroid.Checked)
                        {
                            oConversionEnum = eConversonFormat.eAndroid;
                        }
                        else if (optAvi.Checked)
                        {
                            oConversionEnum = eConversonFormat.eAVI;
                        }
                        else if (optIphone.Checked)
                        {
                            oConversionEnum = eConversonFormat.eIphone;
                        }
                        else if (optPsp.Checked)
                        {
                            oConversionEnum = eConversonFormat.ePSP;
                        }
                        else if (optSameAsOriginal.Checked)
                        {
                            oConversionEnum = eConversonFormat.eSame;
                            bDoNotChangeFormat = true;
                        }
                        else if (optMp3.Checked)
                        {
                            oConversionEnum = eConversonFormat.eMP3;
                        }

                        sConvertionResolution = Convert.ToString(cmbConvFormatRes.Text);

                        bool bDoNotChangeResolution = false;

                        // Index 0 of the resolution list means keep the resolution when the format
                        // changes. For eSame the flag stays false, because the outer check already
                        // excluded eSame together with index 0.
                        if (Convert.ToInt32(cmbConvFormatRes.SelectedIndex) == 0 && oConversionEnum != eConversonFormat.eSame)
                        {
                            bDoNotChangeResolution = true;
                        }

                            // The converter is registered under the download's Id, and the
                            // downloader receives the same format and resolution settings with
                            // ConvertVideo set, so both objects describe the same conversion.
                            cVideoConvertor oVideoConvertor = new cVideoConvertor();
                            oVideoConvertor.UniqueID = oVideoDownloader.Id;
                            oVideoConvertor.DestinationPath = Program.sLocation;
                            oVideoConvertor.SelectedConversionFormat = oConversionEnum;
                            oVideoConvertor.SelectedResolution = sConvertionResolution;
                            oVideoConvertor.FFMpegPath = Program.sFFMPEGPath;
                            oVideoConvertor.DoNotChangeFormat = bDoNotChangeFormat;
                            oVideoConvertor.DoNotChangeResolution = bDoNotChangeResolution;

                            oVideoConvertor.ProgressChanged += new cVideoConvertor.delProgressChanged(oVideoConvertor_ProgressChanged);
                            oVideoConvertor.ProcessExited += new cVideoConvertor.delProcessExited(oVideoConvertor_ProcessExited);
                            oDictConvertorList.Add(oVideoDownloader.Id, oVideoConvertor);

                            oVideoDownloader.ConvertVideo = true;
                            oVideoDownloader.SelectedConversionFormat = oConversionEnum;
                            oVideoDownloader.SelectedResolution = sConvertionResolution;
                            oVideoDownloader.DoNotChangeFormat = bDoNotChangeFormat;
                            oVideoDownloader.DoNotChangeResolution = bDoNotChangeResolution;
                    }

                    // A SelectedValue of 0 means no schedule. Any other value is cast straight to
                    // enumScheduletype, so the combo's values must match that enum's numbers.
                    if (cmbScheduleType.SelectedValue != null)
                    {
                        if (Convert.ToInt32(cmbScheduleType.SelectedValue) != 0)
                        {
                            oVideoDownloader.ScheduleId = sScheduleId;
                            oVideoDownloader.ScheduleType = (VideoDownloader.enumScheduletype)Convert.ToInt32(cmbScheduleType.SelectedValue);
                            //if we use disposable user timer so we should store date and time as they can be cleared afterwards
                            oVideoDownloader.ScheduleStarttime = dtStartTime.Value;
                            oVideoDownloader.ScheduleDate = dtStartDate.Value;
                            oVideoDownloader.DownloadState = VideoDownloader.enumDownloadState.Scheduled;
                            //chnage style if needed
                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = (oVideoDownloader.Status = Properties.Resources.Main_Scheduled);
                            // Jobs are grouped by schedule id. The list looked up from the map is
                            // the same object that receives the new downloader, so writing it back
                            // under the same key leaves the map pointing at that list.
                            List<VideoDownloader> oTempList = new List<VideoDownloader>();
                            if (this.oScheduleWiseDownloads.ContainsKey(sScheduleId))
                            {
                                oTempList = this.oScheduleWiseDownloads[sScheduleId];
                                oTempList.Add(oVideoDownloader);
                                this.oScheduleWiseDownloads[sScheduleId] = oTempList;
                            }
                            else
                            {
                                
                                oTempList.Add(oVideoDownloader);
                                this.oScheduleWiseDownloads.Add(sScheduleId, oTempList);
                            }
                        }
                    }
                }

                // Lets the grid paint the new row before DownloadVideo runs on this thread.
                Application.DoEvents();

                // Called whatever DownloadState was chosen above; pending and scheduled jobs are
                // started through this same call.
                oVideoDownloader.DownloadVideo();
            }
            catch (Exception ex)
            {
                // Only the message is logged. A failure after oDownloadDict.Add leaves that entry,
                // and possibly its grid row, in place.
                oErrorLog.Write("DownloadFileFromUrl",ex.Message);
            }
        }

        /// <summary>
        /// Copies the downloader's Status text into its grid row and recolours the cell. Before
        /// that, the Status is normalised: empty text becomes the not-started text, and a Pending
        /// state always shows the pending text, whatever Status held.
        /// </summary>
        private void oVideoDownloader_UpdateStatus(object sender)
        {
            try
            {
                // Downloaders can raise this from other threads. Invoke re-enters the same method
                // on the UI thread and blocks the caller until it has run, and the return stops
                // the original call from touching the grid.
                if (this.InvokeRequired)
                {
                    this.Invoke(new VideoDownloader.delUpdateStatus(oVideoDownloader_UpdateStatus),
                                                                           new object[] { sender });
                    return;
                }

                VideoDownloader oVideoDownloader = (VideoDownloader)sender;
                //user want to cancel 
                if (oVideoDownloader.Cancel)
                {
                    // A cancelled job is left as it is, so a late event cannot overwrite the
                    // status its row was given when it was cancelled.
                    return;
                }

                string sVideoUrl = oVideoDownloader.Videourl;
                string sIndex = oVideoDownloader.Id;

                // Rows are matched by their Id cell rather than by position, because rows removed
                // in oVideoDownloader_CheckForMoreFiles shift the positions of later rows.
                foreach (DataGridViewRow oDr in gvDownloadList.Rows)
                {
                    if (oDr.Cells["Id"].Value.ToString() == sIndex)
                    {
                        //chnage style for some
                        string sStatusTemp = oVideoDownloader.Status;

                        if (string.IsNullOrEmpty(sStatusTemp))
                        {
                            sStatusTemp = Properties.Resources.Main_StatusDownloadNotStarted;
                        }

                        if (oVideoDownloader.DownloadState == VideoDownloader.enumDownloadState.Pending)
                        {
                            sStatusTemp = Properties.Resources.Main_Pending;
                        }

                        oDr.Cells["Status"].Value = (oVideoDownloader.Status = sStatusTemp);
                        SetStatusCellColor(oDr.Cells["Status"], oVideoDownloader);

                        break;
                    }
                }

                // Pumps pending window messages so the changed cell is painted at once.
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_UpdateStatus", ex.Message);
            }
        }

        /// <summary>
        /// Handles a table of further files found for a download. Row 0 is skipped, and each later
        /// row gives a URL in column 0, an extension in column 1 and a quality in column 2. A URL
        /// already held as Videourl by a downloader in oDownloadDict is ignored. Extension youtube
        /// starts a full new job, and any other extension becomes a direct file download named
        /// after sMainFileName. Afterwards, an empty sMainFileName aborts and removes the source
        /// job itself.
        /// </summary>
        private void oVideoDownloader_CheckForMoreFiles(object sender, DataTable oTable, string sMainFileName)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new VideoDownloader.delCheckForMoreFiles(oVideoDownloader_CheckForMoreFiles),
                                                                           new object[] { sender, oTable, sMainFileName });
                    return;
                }

                VideoDownloader oVideoDownloader = (VideoDownloader)sender;

                for (int i = 1; i < oTable.Rows.Count; i++)
                {
                    string sUrl = Convert.ToString(oTable.Rows[i].ItemArray[0]);

                    // Only Videourl is compared; the direct file jobs created below carry their
                    // URL in DownloadUrl instead.
                    bool bCantAdd = false;
                    //but dont add existing ones
                    foreach (VideoDownloader oVideoDownloaderFromList in oDownloadDict.Values)
                    {
                        if (oVideoDownloaderFromList.Videourl == sUrl)
                        {
                            bCantAdd = true;
                            break;
                        }
                    }

                    if (!bCantAdd)
                    {
                        string sExtension = string.Empty;
                        sExtension = "." + Convert.ToString(oTable.Rows[i].ItemArray[1]);

                        // A youtube row goes through DownloadFileFromUrl with resume off, so it
                        // gets its own registration check and its quality, conversion and schedule
                        // settings from the form.
                        if (sExtension == ".youtube")
                        {
                            //let this start it self
                            DownloadFileFromUrl(sUrl, false);
                        }
                        else
                        {

                            // A direct file job copies the source job's title, takes
                            // Program.sQuality, and is wired to the same handlers as the main jobs
                            // except UpdateStatus.
                            VideoDownloader oVideoDownloaderNew = new VideoDownloader();

                            oVideoDownloaderNew.Id = Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-" + DateTime.Now.Millisecond;
                            oVideoDownloaderNew.VideoTitle = oVideoDownloader.VideoTitle;
                            oVideoDownloaderNew.Location = Program.sLocation;
                            oVideoDownloaderNew.Quality = Program.sQuality;
                            oVideoDownloaderNew.Cancelled += new EventHandler(oVideoDownloader_Cancelled);
                            oVideoDownloaderNew.Complete += new EventHandler(oVideoDownloader_Complete);
                            oVideoDownloaderNew.CheckForMoreFiles += new VideoDownloader.delCheckForMoreFiles(oVideoDownloader_CheckForMoreFiles);
                            oVideoDownloaderNew.DownloadStarted += new VideoDownloader.delDownloadStarted(oVideoDownloader_DownloadStarted);
                            oVideoDownloaderNew.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(oVideoDownloader_ProgressChanged);
                            oVideoDownloaderNew.AuthenticationRequired += new VideoDownloader.delAuthenticationRequired(oVideoDownloader_AuthenticationRequired);
                            oVideoDownloaderNew.Resume = false;
                            oVideoDownloaderNew.UseProxy = Program.bUseProxy;
                            oVideoDownloaderNew.Address = Program.sAddress;
                            oVideoDownloaderNew.Port = Program.nPort;
                            oVideoDownloaderNew.QualityNotAvailable += new VideoDownloader.delQualityNotAvailable(oVideoDownloader_QualityNotAvailable);
                            oVideoDownloaderNew.DownloadError += new VideoDownloader.delDownloadError(oVideoDownloader_DownloadError);
                            // Stored and given a grid row before its file name is set, in the same
                            // way as the main jobs, so handlers can find it by Id.
                            oDownloadDict.Add(oVideoDownloaderNew.Id, oVideoDownloaderNew);

                            gvDownloadList.RowCount++;
                            oVideoDownloader.sIndexRandom =Convert.ToString(gvDownloadList.RowCount - 1) +Program.oFrmMain.oRandomNumber.Next(9999);

                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoUrl"].Value = oVideoDownloaderNew.Videourl;
                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["VideoTitle"].Value = oVideoDownloaderNew.VideoTitle;
                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Quality"].Value = oVideoDownloaderNew.Quality;
                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Status"].Value = (oVideoDownloaderNew.Status =Properties.Resources.Main_StatusDownloadNotStarted);
                            gvDownloadList.Rows[gvDownloadList.RowCount - 1].Cells["Id"].Value = oVideoDownloaderNew.Id;

                            // Marked Downloading straight away; these jobs do not pass through the
                            // pending or scheduled states.
                            oVideoDownloaderNew.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                            oVideoDownloaderNew.DownloadUrl = sUrl;

                            // The name is built from the main name, the quality, the table row
                            // number and the extension. With sMainFileName "clip", quality "720",
                            // row 2 and extension "mp4", it becomes clip_720_2.mp4 in the source
                            // job's folder, and the path then goes through
                            // Program.GetUniqueFileName.
                            string sQuality = Convert.ToString(oTable.Rows[i].ItemArray[2]);

                            string sPrefixForFileName = "." + Convert.ToString(oTable.Rows[i].ItemArray[1]);
                            string sFileNameToCreate = Path.Combine(oVideoDownloader.Location, sMainFileName + "_" + sQuality + "_" + i + sPrefixForFileName);
                            //if not already there
                            sFileNameToCreate = Program.GetUniqueFileName(sFileNameToCreate);

                            oVideoDownloaderNew.FileName = oVideoDownloaderNew.DownloadFileName = sFileNameToCreate;

                            Application.DoEvents();

                            // Started with StartFileDownload, the same call the error and
                            // authentication handlers use for jobs that have no Videourl.
                            oVideoDownloaderNew.StartFileDownload();
                        }
                    }
                }

                // An empty main file name ends the source job. It is cancelled, unscheduled and
                // stopped first, so its later status, progress and error events return early on
                // the Cancel check. It is then removed from every collection that holds it.
                if (string.IsNullOrEmpty(sMainFileName))
                {
                    oVideoDownloader.Cancel = true;
                    oVideoDownloader.IsScheduledDownload = false;
                    oVideoDownloader.DownloadState = VideoDownloader.enumDownloadState.Stopped;
                    //remove
                    oVideoDownloader.Status =Properties.Resources.Main_StatusDownloadAborted;

                    // Schedule ids left without any downloads are collected here and handed to
                    // CleanVideoSchedule after the loop.
                    List<string> oCleanScheduleList = new List<string>();

                    // Matching rows are collected first and removed after the loop, because
                    // removing them while indexing Rows would shift the rows that follow.
                    List<DataGridViewRow> lstRemoveGridItem = new List<DataGridViewRow>();
                    for (int i = 0; i < gvDownloadList.Rows.Count; i++)
                    {
                        
                        string sIndex = gvDownloadList.Rows[i].Cells["Id"].Value.ToString();
                        if (oVideoDownloader.Id == sIndex)
                        {
                            lstRemoveGridItem.Add(gvDownloadList.Rows[i]);

                            if (oDownloadDict.ContainsKey(sIndex))
                            {
                                VideoDownloader oVideoDownloaderFound = oDownloadDict[sIndex];
                                // The converter entry, the downloader's own Remove and the
                                // dictionary entry are dropped together, so no collection keeps a
                                // job whose row is going away.
                                if (oDictConvertorList.ContainsKey(sIndex))
                                {
                                    oDictConvertorList.Remove(sIndex);
                                }
                                oVideoDownloaderFound.Remove();
                                oDownloadDict.Remove(sIndex);

                                string sScheduleId = oVideoDownloaderFound.ScheduleId;

                                // Only scheduled jobs live in oScheduleWiseDownloads. When the
                                // last job of a schedule is removed, the whole entry is dropped
                                // and its id is queued for cleanup.
                                if (!string.IsNullOrEmpty(sScheduleId) && oVideoDownloaderFound.ScheduleType !=VideoDownloader.enumScheduletype.eNonSchedule)
                                {
                                    if(this.oScheduleWiseDownloads.ContainsKey(sScheduleId ))
                                    {
                                        List<VideoDownloader> oTempDownloadList = this.oScheduleWiseDownloads[sScheduleId];
                                        oTempDownloadList.Remove(oVideoDownloaderFound);

                                        if (oTempDownloadList.Count == 0)
                                        {
                                            oScheduleWiseDownloads.Remove(sScheduleId);
                                            oCleanScheduleList.Add(sScheduleId);
                                        }
                                        else
                                        {
                                            this.oScheduleWiseDownloads[sScheduleId] = oTempDownloadList;
                                        }
                                    }
                                }

                                oVideoDownloaderFound = null;
                            }
                        }
                    }

                    //for remove from datagridview
                    foreach (DataGridViewRow oDrTemp in lstRemoveGridItem)
                    {
                        gvDownloadList.Rows.Remove(oDrTemp);
                    }
                    lstRemoveGridItem.Clear();
                    lstRemoveGridItem = null;

                    // After the removal, the download count, the schedule cleanup, the empty-list
                    // frame and the action buttons are refreshed in that order.
                    UpdateDownloadCount();

                    CleanVideoSchedule(oCleanScheduleList);
                    oCleanScheduleList.Clear();
                    oCleanScheduleList = null;

                    ShowHideEmptyVideoFrame();

                    //no running downloads
                    EnableActionButtons();

                    GC.Collect();
                    GC.Collect();
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_CheckForMoreFiles",ex.Message);
            }
        }

        /// <summary>
        /// Handles a failed download. A job may be retried if it is not limited by the unregistered
        /// version, or is limited but at most 10 percent done. It also needs retries left and must
        /// not have failed with the not-supported message. A retry shows the not-started text and
        /// restarts the job after the grid is updated; otherwise the error text is shown and
        /// pending jobs may start.
        /// </summary>
        private void oVideoDownloader_DownloadError(object sender, Exception oError)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new VideoDownloader.delDownloadError(oVideoDownloader_DownloadError),
                                                                           new object[] { sender, oError });
                    return;
                }

                VideoDownloader oVideoDownloader = (VideoDownloader)sender;
                //user want to cancel 
                if (oVideoDownloader.Cancel)
                {
                    return;
                }
                string sVideoUrl = oVideoDownloader.Videourl;
                string sIndex = oVideoDownloader.Id;

                //start again
                bool bTryAgain = false;


                foreach (DataGridViewRow oDr in gvDownloadList.Rows)
                {
                    if (oDr.Cells["Id"].Value.ToString() == sIndex)
                    {
                        string sMessage = oError.Message;


                        // Example: with MaxRetryCountForError 3 and RetryCountForError 2, the
                        // count becomes 3 and the job retries. On the next error the test 3 < 3
                        // fails, so the error is shown.
                        if (!oVideoDownloader.NotAvailableInUnregisteredVersion || (oVideoDownloader.NotAvailableInUnregisteredVersion && oVideoDownloader.Progress <= 10))
                        {
                            if (oVideoDownloader.RetryCountForError < oVideoDownloader.MaxRetryCountForError && sMessage !=Properties.Resources.VideoDownload_NotSupported)
                            {
                                oVideoDownloader.RetryCountForError++;
                                sMessage = Properties.Resources.Main_StatusDownloadNotStarted;
                                oVideoDownloader.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                                Application.DoEvents();
                                oVideoDownloader.Resume = true;//this will delete existing and start download again
                                bTryAgain = true;
                            }
                        }

                        // Error text gets the error prefix, except for the not-available and
                        // register-to-complete messages, which are shown unchanged and get their
                        // own colour in SetStatusCellColor.
                        if (!bTryAgain && sMessage != Properties.Resources.Main_NotAvailable && sMessage != Properties.Resources.Main_StatusCompleteDownloadRegister)
                        {
                            sMessage =Properties.Resources.Main_StatusError + sMessage;
                        }

                        oDr.Cells["Status"].Value = (oVideoDownloader.Status = sMessage);
                        // SetLinkCell replaces the Status cell. The next line looks the cell up
                        // again through oDr.Cells, so the colour is applied to the new cell.
                        SetLinkCell(sMessage, oDr);
                        SetStatusCellColor(oDr.Cells["Status"], oVideoDownloader);

                        break;
                    }
                }

                //let all items updating and start other pending items
                EnableActionButtons();

                Application.DoEvents();

                // Pending jobs are examined only when this job is not being retried.
                if (!bTryAgain)
                {
                    CheckForPendingDownloadAndStart();
                }

                // The free-memory timer is switched on after every error that reaches this point,
                // that is, every error whose job was not cancelled.
                if (!tmrFreeMemory.Enabled)
                {
                    tmrFreeMemory.Enabled = true;
                }

                // The restart comes last, after the grid and buttons are updated. An error raised
                // from the downloader's worker only sets bRetryCountLeft here instead of
                // restarting. Otherwise, a job with a Videourl restarts through DownloadVideo and
                // a direct file job through StartFileDownload.
                if (bTryAgain)
                {
                    if (oVideoDownloader.bErrorFromDoWork)
                    {
                        oVideoDownloader.bRetryCountLeft = true;
                    }
                    else if (!string.IsNullOrEmpty(oVideoDownloader.Videourl))
                    {
                        oVideoDownloader.DownloadVideo();
                    }
                    else
                    {
                        oVideoDownloader.StartFileDownload();
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_DownloadError",ex.Message);
            }
        }

        //sets link cell proper as regsitration required
        private void SetLinkCell(string sMessage, DataGridViewRow oDr)
        {
            try
            {
                // For an unregistered copy whose message is the register-to-complete text, the
                // Status cell becomes a link in the shade SetStatusCellColor uses for that status,
                // with visited tracking off so the colour does not change. Every other message
                // gets a plain text cell, which also turns an earlier link cell back into text.
                if (!Program.bRegistered && sMessage == Properties.Resources.Main_StatusCompleteDownloadRegister)
                {
                    DataGridViewLinkCell oCellLink = new DataGridViewLinkCell();
                    oCellLink.TrackVisitedState = false;
                    oCellLink.Value = sMessage;
                    oCellLink.ActiveLinkColor = Color.FromArgb(191, 84, 0);
                    oCellLink.LinkColor = Color.FromArgb(191, 84, 0);
                    oCellLink.VisitedLinkColor = Color.FromArgb(191, 84, 0);
                    ReplaceCell(oDr, "Status", oCellLink);
                }
                else
                {
                    DataGridViewTextBoxCell oCell = new DataGridViewTextBoxCell();
                    oCell.Value = sMessage;
                    ReplaceCell(oDr, "Status", oCell);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_DownloadError",ex.Message);
            }
        }

        //change the color of status to make it like that
        private void SetStatusCellColor(DataGridViewCell oCell, VideoDownloader oVideoDownloader)
        {
            try
            {
                // Starts from the grid's default colour and picks by precedence: the not-available
                // and register texts first, then Paused, Stopped, ErrorOccured, and finally the
                // started text or the Downloading state.
                Color oForeColorForCell = gvDownloadList.DefaultCellStyle.ForeColor;
                if (oVideoDownloader.Status == Properties.Resources.Main_NotAvailable || oVideoDownloader.Status ==Properties.Resources.Main_StatusCompleteDownloadRegister)
                {
                    oForeColorForCell = Color.FromArgb(191, 84, 0);
                }
                else if (oVideoDownloader.DownloadState == VideoDownloader.enumDownloadState.Paused)
                {
                    oForeColorForCell = Color.FromArgb(160, 85, 0);
                }
                else if (oVideoDownloader.DownloadState == VideoDownloader.enumDownloadState.Stopped)
                {
                    oForeColorForCell = Color.FromArgb(221, 1, 1);
                }
                else if (oVideoDownloader.DownloadState == VideoDownloader.enumDownloadState.ErrorOccured)
                {
                    oForeColorForCell = Color.Red;
                }
                else if (oVideoDownloader.Status == Properties.Resources.Main_StatusDownloadStarted || oVideoDownloader.DownloadState == VideoDownloader.enumDownloadState.Downloading)
                {
                    oForeColorForCell = Color.FromArgb(0, 123, 24);
                }

                // The not-started text overrides the earlier choice unless the job is paused or
                // stopped. For example, a Downloading job whose Status is still not-started is
                // shown in the not-started colour rather than the downloading one.
                if (oVideoDownloader.DownloadState != VideoDownloader.enumDownloadState.Paused && oVideoDownloader.DownloadState != VideoDownloader.enumDownloadState.Stopped)
                {
                    if (oVideoDownloader.Status == Properties.Resources.Main_StatusDownloadNotStarted)
                    {
                        oForeColorForCell = Color.FromArgb(200, 146, 0);
                    }
                }

                // The style is written only when the colour actually differs, so repeated progress
                // events for an unchanged state do not restyle the cell.
                if (oForeColorForCell != oCell.Style.ForeColor)
                {
                    oCell.Style.ForeColor = oForeColorForCell;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SetStatusCellColor",ex.Message);
            }
        }

        /// <summary>
        /// Asks the user to choose a quality when the requested one is missing and hands the choice
        /// back through the ref parameter. The offered list holds only rows with
        /// VideoResolutionNumber above zero, highest first. Each label is translated from column 2
        /// through oResolutionValue and added once.
        /// </summary>
        private void oVideoDownloader_QualityNotAvailable(object sender, DataTable oTable, ref string sSelectedQuality)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // A ref argument cannot pass through Invoke directly, so it travels in the
                    // args array. After the UI-thread call returns, args[2] holds the value that
                    // the call assigned, and it is copied back to the caller.
                    object[] args = new object[] { sender, oTable, sSelectedQuality };

                    this.Invoke(new VideoDownloader.delQualityNotAvailable(oVideoDownloader_QualityNotAvailable), args);
                    sSelectedQuality = Convert.ToString(args[2]);
                    return;
                }

                frmQuality oFrmQuality = new frmQuality();
                oFrmQuality.oAvailableQuality = new List<string>();

                foreach (DataRow oDr in oTable.Select("VideoResolutionNumber>0", "VideoResolutionNumber desc"))
                {
                    string sQuality = oResolutionValue[Convert .ToString(oDr.ItemArray[2])];
                    // Two rows whose column 2 values translate to the same label show up only once
                    // in the list.
                    if (!oFrmQuality.oAvailableQuality.Contains(sQuality))
                    {
                        oFrmQuality.oAvailableQuality.Add(sQuality);
                    }
                }

                oFrmQuality.StartPosition = FormStartPosition.CenterParent;
                // ShowDialog blocks until the user closes the form. The form's sSelectedQuality
                // becomes the answer, then the form is disposed and the main form is reactivated.
                oFrmQuality.ShowDialog(this);

                sSelectedQuality = oFrmQuality.sSelectedQuality;

                oFrmQuality.Dispose();
                oFrmQuality = null;

                Activate(); 
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_QualityNotAvailable",ex.Message);
            }
        }

        /// <summary>
        /// Writes the size, the received size and the percentage into the job's row and marks its
        /// status as in progress.
        /// </summary>
        private void oVideoDownloader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new EventHandler<ProgressChangedEventArgs>(oVideoDownloader_ProgressChanged),new object[]{sender,e});

                    return;
                }

                VideoDownloader oVideoDownloader = (VideoDownloader)sender;

                //user want to cancel 
                if (oVideoDownloader.Cancel)
                {
                    return;
                }

                string sVideoUrl = oVideoDownloader.Videourl;
                string sIndex = oVideoDownloader.Id;

                foreach (DataGridViewRow oDr in gvDownloadList.Rows)
                {
                    if (oDr.Cells["Id"].Value.ToString() == sIndex)
                    {
                        //dont update again waiting for current to procedd
                        if (bUpdatingGridRows)
                        {
                            break;
                        }

                        bUpdatingGridRows = true;

                        // Byte counts are turned into megabytes by GetMBFromBytes and shown
                        // through the resource format string.
                        oDr.Cells["nSize"].Value = string.Format(Properties.Resources.Main_FormatMB,Program.GetMBFromBytes(e.FileSize));
                        oDr.Cells["Downloaded"].Value = string.Format(Properties.Resources.Main_FormatMB,Program.GetMBFromBytes(e.ReceivedSize));
                        oDr.Cells["Progress"].Value = e.Progress;

                            oDr.Cells["Status"].Value = (oVideoDownloader.Status = Properties.Resources.Main_StatusDownloadProgress);
                            SetStatusCellColor(oDr.Cells["Status"], oVideoDownloader);

                        bUpdatingGridRows = false;
                        break;
                    }
                }

                Application.DoEvents();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_ProgressChanged",ex.Message);
            }
        }



        /// <summary>
        /// Responds when a download needs a login. The form is restored from minimised first, so
        /// any dialog shown next is visible. When the job is not restricted, or cannot be
        /// downloaded, there are two paths. If no login has succeeded yet, the credential form
        /// opens. Otherwise the stored username and password are put on the job's helper.
        /// </summary>
        private void oVideoDownloader_AuthenticationRequired(object sender, VideoDownloader.enumWebsite oWebsite)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new VideoDownloader.delAuthenticationRequired(oVideoDownloader_AuthenticationRequired), new object[] { sender, oWebsite });

                    return;
                }

                VideoDownloader oVideoDownloader = (VideoDownloader)sender;

                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }

                //show credential now
                if (!oVideoDownloader.bRestricted || !oVideoDownloader.bCanbedownloaded)
                {
                    //if restricted and cannot be downloaoded then ask to login
                    if (!Program.oYoutube.HelperAuthenticated)
                    {
                        ShowCredentialForm(oVideoDownloader);
                    }
                    else
                    {
                        //else use previous login details
                        if (oVideoDownloader.oVideoDownloadHelper != null)
                        {
                            oVideoDownloader.oVideoDownloadHelper.UseAuthentication = true;
                            oVideoDownloader.oVideoDownloadHelper.UserId = Program.oYoutube.Username;
                            oVideoDownloader.oVideoDownloadHelper.UserPass = Program.oYoutube.Password;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("oVideoDownloader_AuthenticationRequired",ex.Message);
            }
        }

        /// <summary>
        /// Shows at most one credential dialog at a time. The first caller sets
        /// bYoutubeCredentialFormShow and opens the dialog; jobs that need a login while it is open
        /// reach the else branch, which queues their Id and marks their helper as waiting. After
        /// the dialog closes, a successful login restarts every queued job with the new
        /// credentials, a failed one calls AuthenticationFailed on each, and the queue is replaced
        /// with an empty list.
        /// </summary>
        private void ShowCredentialForm(VideoDownloader oVideoDownloader)
        {
            try
            {
                if (!Program.bYoutubeCredentialFormShow)
                {
                    Program.bYoutubeCredentialFormShow = true;
                    // The queue is started fresh before the dialog opens. The job passed in is not
                    // queued; it is handed to the dialog itself.
                    Program.lstVideosWaitingForAuthentication = new List<string>();

                    // The background form is shown with this form as owner and brought to the
                    // front before the credential dialog opens, then hidden and disposed once the
                    // dialog returns.
                    frmModalBackground oFrmModalBackground = new frmModalBackground();
                    oFrmModalBackground.Show(this);

                    oFrmModalBackground.BringToFront();

                    frmCredentials oFrmCredentials = new frmCredentials();
                    oFrmCredentials.VideoDownloaderobj = oVideoDownloader;
                    // While ShowDialog runs, its message loop still executes Invoke calls from
                    // download threads on this thread, which is how other jobs reach the queuing
                    // branch during the dialog.
                    oFrmCredentials.ShowDialog(this);
                    oFrmCredentials.Dispose();

                    oFrmModalBackground.Hide();
                    oFrmModalBackground.Dispose();

                    oFrmModalBackground = null;

                    Activate();
                    this.BringToFront();

                    if (Program.oYoutube.HelperAuthenticated)//update last downloads
                    {
                        if (Program.lstVideosWaitingForAuthentication.Count > 0)
                        {
                            foreach (string sIndex in Program.lstVideosWaitingForAuthentication)
                            {
                                if (oDownloadDict.ContainsKey(sIndex))
                                {
                                    if (oDownloadDict[sIndex] != null)
                                    {
                                        VideoDownloader oVideoDownloaderObject = oDownloadDict[sIndex];

                                        // Each queued job is reset to Downloading with a retry
                                        // count of 0 and given the stored credentials before it
                                        // restarts, through DownloadVideo when it has a Videourl
                                        // and through StartFileDownload otherwise.
                                        oVideoDownloaderObject.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                                        oVideoDownloaderObject.Status =Properties.Resources.Main_StatusDownloadNotStarted;

                                        oVideoDownloaderObject.RetryCountForError = 0;//show first progress

                                        if (oVideoDownloaderObject.oVideoDownloadHelper != null)
                                        {
                                            oVideoDownloaderObject.oVideoDownloadHelper.UserId = Program.oYoutube.Username;
                                            oVideoDownloaderObject.oVideoDownloadHelper.UserPass = Program.oYoutube.Password;
                                            oVideoDownloaderObject.oVideoDownloadHelper.UseAuthentication = true;
                                        }
                                        
                                        //let know if cannot be downloaded
                                        if (!string.IsNullOrEmpty(oVideoDownloaderObject.Videourl))
                                        {
                                            oVideoDownloaderObject.DownloadVideo();
                                        }
                                        else
                                        {
                                            oVideoDownloaderObject.StartFileDownload();
                                        }
                                    }
                                }
                            }

                            // The list is replaced only after the loop has finished going through
                            // it.
                            Program.lstVideosWaitingForAuthentication = new List<string>();
                        }
                    }
                    else
                    {
                        if (Program.lstVideosWaitingForAuthentication.Count > 0)
                        {
                            for (int i = 0; i < Program.lstVideosWaitingForAuthentication.Count; i++)
                            {
                                string sIndex = Program.lstVideosWaitingForAuthentication[i];

                                if (oDownloadDict.ContainsKey(sIndex))
                                {
                                    if (oDownloadDict[sIndex] != null)
                                    {
                                        VideoDownloader oVideoDownloaderObject = oDownloadDict[sIndex];

                                        // Clears the waiting flag that the queuing branch set,
                                        // then reports the failed login to the job.
                                        if (oVideoDownloaderObject.oVideoDownloadHelper != null)
                                        {
                                            oVideoDownloaderObject.oVideoDownloadHelper.WaitingForAuthentication = false;
                                        }
                                        
                                        oVideoDownloaderObject.AuthenticationFailed();
                                    }
                                }
                            }

                            Program.lstVideosWaitingForAuthentication = new List<string>();
                        }
                    }

                    Program.bYoutubeCredentialFormShow = false;
                }
                else
                {
                    //wait for user input now
                    Program.lstVideosWaitingForAuthentication.Add(oVideoDownloader.Id);
                    if (oVideoDownloader.oVideoDownloadHelper != null)
                    {
                        oVideoDownloader.oVideoDownloadHelper.WaitingForAuthentication = true;
                    }
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowCredentialForm",ex.Message);
            }

        }
    }
}
