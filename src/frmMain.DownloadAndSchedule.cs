/*
 * Main-form logic for queuing video URLs for download, for scheduled downloads through the Windows
 * Task Scheduler, and for registration-dependent screen state. StartDownload splits the entered
 * text into lines and expands YouTube playlist and channel links through ParseUrls. It then
 * filters out invalid and duplicate URLs and hands each remaining one to DownloadFileFromUrl,
 * counting active downloads so the free limit of five or the registered maximum is respected. When
 * a new schedule is chosen, the task is registered, saved through SaveVideoScheduleInRegistry and
 * cached in oScheduleIdWiseSchedule, which LoadVideoScheduleFromRegistry rebuilds on load while
 * CleanVideoSchedule removes schedules that no longer have downloads in oScheduleWiseDownloads.
 * Failures are written to oErrorLog rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace VideoGrabber
{
    using global::Microsoft.Win32;
    using global::Microsoft.Win32.TaskScheduler;
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Drawing;
    using global::System.IO;
    using global::System.Net;
    using global::System.Net.Mime;
    using global::System.Text;
    using global::System.Threading;
    using global::System.Web;
    using global::System.Windows.Forms;
    using global::System.Xml;

    public partial class frmMain : Form
    {

        // Methods
        internal void SetRegistrationState()
        {
            try
            {
                // Builds the locked (unregistered) layout first and then overrides it in the
                // registered branch, so every control ends up set for the current
                // Program.bRegistered value whichever state it was in before. sTextToDisplay keeps
                // a {0} placeholder that is filled with the registration text only at the end.
                string sOnlyVersion = string.Format(VideoGrabber.Properties.Resources.Main_VersionString, Application.ProductVersion);
                string sTextToDisplay = Program.GetAssemblyTitle() + " ({0}) - " + sOnlyVersion;
                string sRegistrationState = VideoGrabber.Properties.Resources.Main_UnRegistered;
                string sRemaining = string.Empty;

                //Depending on the registration state, certain features are either enabled or disabled
                EnableDisableConversionControls(false);
                pbConvertFormat.Image = VideoGrabber.Properties.Resources._lock;
                pbConvertResolution.Image = VideoGrabber.Properties.Resources._lock;
                pbConvertSchedule.Image = VideoGrabber.Properties.Resources._lock;

                //Fill version details on the registration tabs
                flpLocked.Visible = true;
                // Centres the locked panel horizontally in the form, e.g. form width 800 and panel
                // width 400 give Left = 200.
                flpLocked.Left = (this.Width - flpLocked.Width) / 2;

                pnlMulidownloadTrial.Visible = true;
                // The video quality panel has one fixed position when the trial panel is shown and
                // another (set in the registered branch) when it is hidden.
                pnlVideoQuality.Location = new Point(38, 171);

                lblTopRegistered.Text = VideoGrabber.Properties.Resources.Main_Registered + " (" + sOnlyVersion + ")";
                lblTopUnregistered.Text = VideoGrabber.Properties.Resources.Main_UnRegistered + " (" + sOnlyVersion + ")";
                // Right-aligns both header labels so their right edge sits at x = 235. The checks
                // below keep the left edge at 55 or more, e.g. a 150-wide label gets Left 85,
                // while a 200-wide label would get 35 and is clamped to 55.
                lblTopRegistered.Left = 235 - lblTopRegistered.Width;
                lblTopUnregistered.Left = 235 - lblTopUnregistered.Width;
                if (lblTopUnregistered.Left < 55)
                    lblTopUnregistered.Left = 55;
                if (lblTopRegistered.Left < 55)
                    lblTopRegistered.Left = 55;

                // Registered branch: unlocks the conversion controls, swaps lock icons for ticks,
                // shows the multi-download settings and the remaining-days button, and removes the
                // register buttons.
                if (Program.bRegistered == true)
                {
                    //Registered content
                    lblVideoQualityUnreg.Visible = false;
                    sRegistrationState = VideoGrabber.Properties.Resources.Main_Registered;
                    EnableDisableConversionControls(true);
                    pbConvertFormat.Image = VideoGrabber.Properties.Resources.tick;
                    pbConvertResolution.Image = VideoGrabber.Properties.Resources.tick;
                    pbConvertSchedule.Image = VideoGrabber.Properties.Resources.tick;

                    flpLocked.Visible = false;
                    pnlMulidownloadTrial.Visible = false;
                    pnlMultidownloadRegistered.Visible = true;
                    // Shows the entry of Program.oMaxActiveValues at index
                    // Program.nMaxActiveDownload, so that setting must stay within the bounds of
                    // that collection.
                    lblMaxActiveDownloadLimit.Text = string.Format("{0} : {1}", VideoGrabber.Properties.Resources.Settings_MaxActiveDownload, Program.oMaxActiveValues[Program.nMaxActiveDownload]);

                    label14.Visible = false;
                    label15.Visible = false;
                    pnlVideoQuality.Location = new Point(39, 198);
                    btnTabRegister.Visible = false;
                    // sRemaining keeps the resource's "- " prefix for the window title, while the
                    // button text below has it removed.
                    sRemaining = string.Format(VideoGrabber.Properties.Resources.Main_RemainingDays, Program.nDaysRemaining);
                    lblTopRegistered.Visible = true;
                    lblTopUnregistered.Visible = false;
                    btnTopRegisterNow.Visible = false;
                    btnDaysRemaining.Visible = true;
                    string sRemainingDaysText = string.Format(VideoGrabber.Properties.Resources.Main_RemainingDays.Replace("- ", ""), Program.nDaysRemaining);
                    // Measures the button text with the button's font and widens the button if the
                    // text would not fit. For a measured width of 120.4 and a button width of 100,
                    // 120.4 > 99 gives Width = Convert.ToInt32(120.4) + 1 = 121.
                    SizeF oSF = btnDaysRemaining.CreateGraphics().MeasureString(sRemainingDaysText, btnDaysRemaining.Font);
                    if (oSF.Width > btnDaysRemaining.Width - 1)
                    {
                        btnDaysRemaining.Width = Convert.ToInt32(oSF.Width) + 1;
                        btnDaysRemaining.TextWidth = btnDaysRemaining.Width;
                    }
                    btnDaysRemaining.Text = string.Format(VideoGrabber.Properties.Resources.Main_RemainingDays.Replace("- ", ""), Program.nDaysRemaining);
                    // Forces a repaint so the resized button shows its new text at once.
                    btnDaysRemaining.Invalidate();

                    //Set the download error message
                    if (gvDownloadList.RowCount > 0)
                    {
                        // Rows whose status still holds the unregistered completion text get their
                        // Status cell replaced by a plain text box cell carrying the same text,
                        // through ReplaceCell.
                        foreach (DataGridViewRow row in gvDownloadList.Rows)
                        {
                            if (row.Cells["Status"].Value != null && Convert.ToString(row.Cells["Status"].Value) == VideoGrabber.Properties.Resources.Main_StatusCompleteDownloadRegister)
                            {
                                DataGridViewTextBoxCell txtCell = new DataGridViewTextBoxCell();
                                txtCell.Value = Convert.ToString(row.Cells["Status"].Value);
                                ReplaceCell(row, "Status", txtCell);
                            }
                        }
                    }
                }
                else
                {
                    // Unregistered branch: only visibility is changed here, because the locked
                    // layout was already applied above.
                    lblVideoQualityUnreg.Visible = true;

                    btnTabRegister.Visible = true;
                    lblTopRegistered.Visible = false;
                    lblTopUnregistered.Visible = true;
                    btnTopRegisterNow.Visible = true;
                    btnDaysRemaining.Visible = false;
                }
                // Fills the {0} left in sTextToDisplay with the registered or unregistered text;
                // sRemaining is empty when unregistered, leaving a trailing space in the title.
                sTextToDisplay = string.Format(sTextToDisplay, sRegistrationState);
                this.Text = sTextToDisplay + " " + sRemaining;
            }
            catch (Exception e1)
            {
                // Any exception while laying out the controls is logged, and the form keeps
                // whatever state was set before the failure.
                oErrorLog.Write("SetRegistrationState", e1.Message);
            }
        }
        private void btnDownload_Click(object sender, EventArgs e)
        {
            try
            {
            // Any exception escaping StartDownload is logged here, so a failed click never
            // surfaces to the user as an unhandled error.
            StartDownload(this.txtVideoUrl.Text);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnDownload_Click", ex.Message);
            }
        }

        public bool StartDownload(string sVideoUrl)
        {
            // Overload for the URL box; passing false lets a successful call switch to the
            // download list tab.
            return StartDownload(sVideoUrl, false);
        }

        public bool StartDownload(string sVideoUrl, bool bFromSearch)
        {
            // Returns true only when every entered URL passed validation with no message to show;
            // early exits and any collected message leave it false even if some URLs were queued.
            bool bResult = false;
            try
            {
                // A null or empty value and a whitespace-only value both get the same prompt, with
                // nothing else done.
                if (string.IsNullOrEmpty(sVideoUrl))
                {
                    //Entered blank url
                    MessageBox.Show(VideoGrabber.Properties.Resources.Main_EnterUrl, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return bResult;
                }
                else if (string.IsNullOrEmpty(sVideoUrl.Trim()))
                {
                    //Entered url with only blank spaces
                    MessageBox.Show(VideoGrabber.Properties.Resources.Main_EnterUrl, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return bResult;
                }

                //Check whether the download location set exists
                if (Directory.Exists(Program.sLocation) == false)
                {
                    // A missing download folder opens the settings form so the user can choose
                    // another, and nothing is queued.
                    MessageBox.Show(VideoGrabber.Properties.Resources.Main_VerifyLocation, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    ShowSettingsForm();
                    return bResult;
                }

                // Check whether the task scheduling service is running or not
                if (Program.bRegistered == true && cmbScheduleType.SelectedIndex != 0)
                {
                    try
                    {
                        // For registered users who picked a schedule, tries to start the Windows
                        // "Schedule" service if it is not running. A failure is only logged, and
                        // the check further down still warns the user.
                        ServiceState oCurrentState = cServiceController.GetServiceStatus("Schedule");
                        if (oCurrentState != ServiceState.Running)
                        {
                            oErrorLog.Write("StartDownload", "start task scheduler service");
                            cServiceController.StartService("Schedule");
                            oCurrentState = cServiceController.GetServiceStatus("Schedule");
                            oErrorLog.Write("StartDownload", "task scheduler service state:" + oCurrentState.ToString());
                        }
                    }
                    catch (Exception oError)
                    {
                        oErrorLog.Write("StartDownload - start task scheduler service error :", oError.Message);
                    }
                }

                //Split the text in textbox as multiple urls are also accepted
                string[] sUrls = sVideoUrl.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                //Check whether total files exceed free user limit
                int nActiveDownloads = 0;
                // Counts downloads that are using a slot: anything not Completed, Pending,
                // Scheduled or ErrorOccured, plus errored ones with RetryCountForError of 3 or
                // less. For example, 3 downloading, one error with 2 retries and one error with 5
                // retries give 4.
                foreach (VideoDownloader oDownloadCount in oDownloadDict.Values)
                {
                    if (oDownloadCount.DownloadState != VideoDownloader.enumDownloadState.Completed &&
                        oDownloadCount.DownloadState != VideoDownloader.enumDownloadState.Pending &&
                        oDownloadCount.DownloadState != VideoDownloader.enumDownloadState.Scheduled &&
                        oDownloadCount.DownloadState != VideoDownloader.enumDownloadState.ErrorOccured)
                    {
                        nActiveDownloads++;
                    }
                    else if (oDownloadCount.DownloadState == VideoDownloader.enumDownloadState.ErrorOccured && oDownloadCount.RetryCountForError <= 3)
                    {
                        nActiveDownloads++;
                    }
                }
                // Unregistered users already at 5 active downloads are shown the register prompt
                // and nothing is queued.
                if (nActiveDownloads >= 5 & Program.bRegistered == false)
                {
                    ShowRegisterNagOther(1);
                    return bResult;
                }

                List<string> uniqueUrlString = new List<string>();
                string strMessage = string.Empty;

                // ParseUrls may replace playlist or channel links with individual watch URLs, or
                // drop them, so the array can change length here.
                sUrls = ParseUrls(sUrls);

                string sScheduleId = string.Empty;
                // A task definition and a fresh GUID are prepared on every call. The GUID is
                // passed to each download below even when no schedule is chosen, and the task is
                // registered only when a new schedule is actually set up.
                TaskService oTaskService = new TaskService();
                TaskDefinition oTask = oTaskService.NewTask();
                int nScheduleType = 0;
                long nLongDate = 0, nStartTime = 0, nEndTime = 0;
                int nDaysOfWeek = 0;
                // Date and time pickers are stored as raw ticks; the registry record later takes
                // the date part from the first and the time of day from the second.
                nLongDate = dtStartDate.Value.Ticks;
                nStartTime = dtStartTime.Value.Ticks;
                sScheduleId = System.Guid.NewGuid().ToString();

                bool bScheduleDone = false;

                //First enter if user is registered user
                if (Program.bRegistered == true && cmbScheduleType.SelectedIndex != 0)
                {
                    // Looks for a cached schedule of the same kind (TimeTrigger for Once,
                    // DailyTrigger for Daily) whose first trigger starts at the chosen date plus
                    // time. A match reuses that schedule's id, so the new downloads join it and no
                    // new task is created.
                    bool bMatchingSchedule = false;
                    VideoDownloader.enumScheduletype eScheduleTypeToCheck = (VideoDownloader.enumScheduletype)(Convert.ToInt32(cmbScheduleType.SelectedValue));

                    foreach (string sKey in oScheduleIdWiseSchedule.Keys)
                    {
                        TaskDefinition oScheduleFromTaskDef = oScheduleIdWiseSchedule[sKey];
                        if (eScheduleTypeToCheck == VideoDownloader.enumScheduletype.Once)
                        {
                            if (oScheduleFromTaskDef.Triggers.Count > 0 &&
                                oScheduleFromTaskDef.Triggers[0].GetType() == typeof(TimeTrigger))
                            {
                                if (oScheduleFromTaskDef.Triggers[0].StartBoundary ==
                                    new DateTime(dtStartDate.Value.Year, dtStartDate.Value.Month, dtStartDate.Value.Day,
                                        dtStartTime.Value.Hour, dtStartTime.Value.Minute, dtStartTime.Value.Second, dtStartTime.Value.Millisecond))
                                {
                                    bMatchingSchedule = true;
                                    sScheduleId = sKey;
                                }
                            }
                        }
                        else if (eScheduleTypeToCheck == VideoDownloader.enumScheduletype.Daily)
                        {
                            if (oScheduleFromTaskDef.Triggers.Count > 0 &&
                                oScheduleFromTaskDef.Triggers[0].GetType() == typeof(DailyTrigger))
                            {
                                if (oScheduleFromTaskDef.Triggers[0].StartBoundary ==
                                    new DateTime(dtStartDate.Value.Year, dtStartDate.Value.Month, dtStartDate.Value.Day,
                                        dtStartTime.Value.Hour, dtStartTime.Value.Minute, dtStartTime.Value.Second, dtStartTime.Value.Millisecond))
                                {
                                    bMatchingSchedule = true;
                                    sScheduleId = sKey;
                                }
                            }
                        }
                    }

                    // No matching schedule: builds a new task whose action runs this executable
                    // with "Fastisch" and the schedule id as arguments, and whose trigger fires
                    // once or every day at the chosen moment.
                    if (bMatchingSchedule == false)
                    {
                        oTask.RegistrationInfo.Author = Program.sApplicationProduct;
                        oTask.RegistrationInfo.Description = Application.ProductName + "_" + sScheduleId;
                        // Lets the scheduled task start on battery power.
                        oTask.Settings.DisallowStartIfOnBatteries = false;

                        //Main code to schedule the video
                        ExecAction taskCode = new ExecAction(Application.ExecutablePath, "Fastisch " + sScheduleId, string.Empty);
                        oTask.Actions.Add(taskCode);

                        if (eScheduleTypeToCheck == VideoDownloader.enumScheduletype.Once)
                        {
                            nScheduleType = 1;
                            TimeTrigger dt1 = TimeTrigger.CreateTrigger(TaskTriggerType.Time) as TimeTrigger;
                            dt1.StartBoundary = new DateTime(dtStartDate.Value.Year, dtStartDate.Value.Month, dtStartDate.Value.Day,
                                                             dtStartTime.Value.Hour, dtStartTime.Value.Minute, dtStartTime.Value.Second, dtStartTime.Value.Millisecond);
                            oTask.Triggers.Add(dt1);
                        }
                        else if (eScheduleTypeToCheck == VideoDownloader.enumScheduletype.Daily)
                        {
                            nScheduleType = 2;
                            DailyTrigger dtD = TimeTrigger.CreateTrigger(TaskTriggerType.Daily) as DailyTrigger;
                            dtD.StartBoundary = new DateTime(dtStartDate.Value.Year, dtStartDate.Value.Month, dtStartDate.Value.Day,
                                                             dtStartTime.Value.Hour, dtStartTime.Value.Minute, dtStartTime.Value.Second, dtStartTime.Value.Millisecond);
                            dtD.DaysInterval = 1;
                            oTask.Triggers.Add(dtD);
                        }
                        // Marks that a new task is ready; it is registered only later, and only if
                        // at least one URL is queued.
                        bScheduleDone = true;
                    }
                }

                //Warn if the task scheduling service is not running
                if (IsServiceRunning("Schedule") == false)
                {
                    // Warning only; URLs are still validated and queued when the service is not
                    // running.
                    MessageBox.Show(VideoGrabber.Properties.Resources.Schedule_ServiceNotRunning, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                //Next, check each url entered
                foreach (string sUrl in sUrls)
                {
                    //Skip if url is duplicated
                    if (uniqueUrlString.Contains(sUrl))
                    {
                        // Repeats within the same batch are reported once each, and only the first
                        // copy is kept. All messages are joined with new lines into one dialog
                        // shown at the end.
                        strMessage += (string.IsNullOrEmpty(strMessage) ? "" : Environment.NewLine) + "'" + sUrl + "' " + VideoGrabber.Properties.Resources.Main_UrlAlreadyExists;
                        continue;
                    }

                    //Validate the entered string is a valid url
                    bool bHttpStart = sUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase);
                    bool bHttpsStart = sUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase);
                    bool bSkipUrl = false;

                    if (bHttpStart == false && bHttpsStart == false)
                    {
                        strMessage += (string.IsNullOrEmpty(strMessage) ? "" : Environment.NewLine) + "'" + sUrl + "' " + VideoGrabber.Properties.Resources.Main_InvalidUrl;
                        continue;
                    }

                    //Check whether the url is already in the download list
                    foreach (VideoDownloader oVideoDownloaderObject in this.oDownloadDict.Values)
                    {
                        // A URL already in the list that is not yet complete is reported and
                        // skipped. A completed one asks the user, and answering No skips it.
                        if (oVideoDownloaderObject.Videourl == sUrl)
                        {
                            if (oVideoDownloaderObject.DownloadState != VideoDownloader.enumDownloadState.Completed)
                            {
                                strMessage += (string.IsNullOrEmpty(strMessage) ? "" : Environment.NewLine) + string.Format(VideoGrabber.Properties.Resources.Main_DownloadAlreadyProgress, sUrl);
                                bSkipUrl = true;
                                break;
                            }
                            if (MessageBox.Show(string.Format(VideoGrabber.Properties.Resources.Main_AlreadyDownloaded, sUrl), Program.sApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                            {
                                bSkipUrl = true;
                            }
                        }
                        if (string.IsNullOrEmpty(sUrl))
                        {
                            bSkipUrl = true;
                        }
                    }

                    // Only URLs not flagged in the checks above reach the list that is actually
                    // downloaded.
                    if (bSkipUrl == false)
                    {
                        //If the url is valid, it is added to the unique list
                        uniqueUrlString.Add(sUrl);
                    }

                }

                //Now that all validations are done, download the urls
                bool blnLimitReached = false;
                bool bAtLeastOneUrlAdded = false;
                // nActiveDownloads grows by one per queued URL, so the limits apply across the
                // whole batch. For example, a registered user with a limit of 3 and 2 active
                // downloads who adds 3 URLs gets the first started and the next two queued as
                // scheduled.
                foreach (string sVideoUrlAgain in uniqueUrlString)
                {
                    if (!string.IsNullOrEmpty(sVideoUrlAgain))
                    {
                        //If validation success, begin download
                        bool bScheduleDownload = false;
                        // Unregistered users stop at the fifth active download; URLs already
                        // queued stay, and the register prompt is shown after the loop.
                        if (nActiveDownloads >= 5 & Program.bRegistered == false)
                        {
                            blnLimitReached = true;
                            break;
                        }
                        else
                        {
                            if (Program.bRegistered == true)
                            {
                                if (nActiveDownloads >= Program.nMaxActiveDownload)//Stop downloads after crossing defined limit.
                                {
                                    // A registered maximum of 0 means unlimited, but even then
                                    // nSafelimitForDownload caps how many run at once before
                                    // further URLs are held back.
                                    if (Program.nMaxActiveDownload != 0)//if MaxActiveDownload is not set to unlimited
                                    {
                                        bScheduleDownload = true;
                                    }
                                    else
                                    {
                                        if (nActiveDownloads >= nSafelimitForDownload)//Safe limit sockets
                                        {
                                            bScheduleDownload = true;
                                        }
                                    }
                                }
                            }
                        }
                        bAtLeastOneUrlAdded = true;
                        // bScheduleDownload asks DownloadFileFromUrl to hold the URL instead of
                        // starting it; sScheduleId links it to the chosen or generated schedule.
                        DownloadFileFromUrl(sVideoUrlAgain, false, bScheduleDownload, sScheduleId);
                        nActiveDownloads++;
                    }
                }

                // If proper schedule has been set, then only add that schedule
                if (bScheduleDone == true && bAtLeastOneUrlAdded == true)
                {
                    //For registered users if schedule is selected then only register with task scheduler
                    oTaskService.RootFolder.RegisterTaskDefinition(Program.sScheduleName + "_" + sScheduleId, oTask);
                    // The task is registered as "<sScheduleName>_<id>" and the same id names the
                    // registry value and the cache key, which is how CleanVideoSchedule later
                    // finds both.
                    SaveVideoScheduleInRegistry(nScheduleType, nLongDate, nStartTime, nEndTime, nDaysOfWeek, sScheduleId);
                    oScheduleIdWiseSchedule.Add(sScheduleId, oTask);
                }

                // Refreshes the download counter after the batch whatever the outcome.
                UpdateDownloadCount();

                // The limit prompt returns before any validation messages, so those messages are
                // not shown in this case.
                if (blnLimitReached == true)
                {
                    ShowRegisterNagOther(1);
                    return bResult;
                }
                if (string.IsNullOrEmpty(strMessage) == false)
                {
                    // Validation messages keep the text box and clipboard as they are so the user
                    // can correct the entries.
                    MessageBox.Show(strMessage, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // With no messages, the clipboard and URL box are cleared so the same links
                    // are not pasted in again.
                    Clipboard.Clear();
                    this.txtVideoUrl.Clear();

                    //Go to download tab and show the confirmation message
                    if (bFromSearch == false && uniqueUrlString.Count > 0)
                    {
                        this.tabDownloadList.Checked = true;
                        // Shows the scheduled-video notice whenever Program.sScheduleStatus
                        // differs from the default schedule status text.
                        if (Program.sScheduleStatus != VideoGrabber.Properties.Resources.Main_lblScheduleStatusText)
                        {
                            MessageBox.Show(VideoGrabber.Properties.Resources.Main_VideoScheduled, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }

                    bResult = true;
                }
                strMessage = string.Empty;
                sUrls = null;
            }
            catch (Exception e1)
            {
                // An exception anywhere above is logged and the method returns false.
                oErrorLog.Write("StartDownload", e1.Message);
            }
            return bResult;
        }

        private void SaveVideoScheduleInRegistry(int nScheduleType, long nLongDate, long nStartTime, long nEndTime, int nDaysOfWeek, string sScheduleId)
        {
            // Opens HKCU\Software writable; the finally block closes both keys whether or not the
            // write succeeds.
            RegistryKey regSoftware = Registry.CurrentUser.OpenSubKey("Software", true);
            RegistryKey regKey = null;
            try
            {
                // The five elements are written in a fixed order that
                // LoadVideoScheduleFromRegistry reads back by position (0 to 4), so their order
                // must not change. From StartDownload, EndTime and DaysOfWeek arrive as 0.
                string sToBeEncoded = "<root>";
                sToBeEncoded += string.Format("<ScheduleType>{0}</ScheduleType>", nScheduleType);
                sToBeEncoded += string.Format("<StartDate>{0}</StartDate>", nLongDate);
                sToBeEncoded += string.Format("<StartTime>{0}</StartTime>", nStartTime);
                sToBeEncoded += string.Format("<EndTime>{0}</EndTime>", nEndTime);
                sToBeEncoded += string.Format("<DaysOfWeek>{0}</DaysOfWeek>", nDaysOfWeek);
                sToBeEncoded += "</root>";

                // The XML is encoded with the system default code page and Base64-encoded, and
                // that Base64 text is stored as UTF-16 bytes. Three source bytes give 4 Base64
                // characters, which become 8 stored bytes.
                string sResult = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(sToBeEncoded));
                byte[] bStringToBeStored = Encoding.Unicode.GetBytes(sResult);

                //Create the schedule key under the sub location
                if (regSoftware != null)
                {
                    // Creates the VideoSchedule subkey if needed and stores one binary value per
                    // schedule, named by its id; writing the same id again replaces the earlier
                    // value.
                    regKey = regSoftware.CreateSubKey(string.Format("{0}\\VideoSchedule", Program.sRegistrySubLocation));
                    if (regKey != null)
                    {
                        regKey.SetValue(sScheduleId, bStringToBeStored, RegistryValueKind.Binary);
                        regKey.Close();
                        // Nulling after Close stops the finally block from closing the key a
                        // second time.
                        regKey = null;
                    }
                }
            }
            catch (Exception e1)
            {
                // Failures are only logged, so StartDownload still caches the schedule even if the
                // registry write fails.
                oErrorLog.Write("SaveVideoScheduleInRegistry", e1.Message);
            }
            finally
            {
                // Closes the subkey when an exception left it open, then the parent key.
                if(regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
                if (regSoftware != null)
                {
                    regSoftware.Close();
                    regSoftware = null;
                }
            }
        }

        private void LoadVideoScheduleFromRegistry()
        {
            // Rebuilds oScheduleIdWiseSchedule from the registry so StartDownload can match new
            // downloads against schedules saved earlier. oScheduleWiseDownloads must already be
            // filled, because ids absent from it are treated as unused.
            RegistryKey regSoftware = Registry.CurrentUser.OpenSubKey("Software", true);
            RegistryKey regKey = null;
            try
            {
                if (regSoftware != null)
                {
                    regKey = regSoftware.OpenSubKey(string.Format("{0}\\VideoSchedule", Program.sRegistrySubLocation));
                    if (regKey != null)
                    {
                        TaskService oTaskService = new TaskService();
                        List<string> lstScheduleToDelete = new List<string>();
                        // Each value name is a schedule id as written by
                        // SaveVideoScheduleInRegistry.
                        foreach (string sValueName in regKey.GetValueNames())
                        {
                            int nScheduleType = 0;
                            long nLongDate = 0, nStartTime = 0, nEndTime = 0;
                            int nDaysOfWeek = 0;
                            
                            string sScheduleId = sValueName;
                            // Schedules with no remaining downloads are collected for
                            // CleanVideoSchedule instead of being loaded.
                            if (oScheduleWiseDownloads.ContainsKey(sScheduleId) == false)
                            {
                                lstScheduleToDelete.Add(sScheduleId);
                                continue;
                            }

                            //Get the decoded value string into string
                            object objValue = regKey.GetValue(sValueName);
                            if (objValue == null)
                                continue;

                            byte[] bString = (byte[])objValue;

                            // Reverses the save encoding: UTF-16 bytes to Base64 text, Base64 to
                            // bytes, and bytes to XML text in the default code page.
                            byte[] b = System.Convert.FromBase64String(System.Text.Encoding.Unicode.GetString(bString));
                            string strFromBytes = System.Text.Encoding.Default.GetString(b);

                            XmlDocument xDoc = new XmlDocument();
                            xDoc.LoadXml(strFromBytes);

                            // FirstChild is the root element, and its children are read by
                            // position in the order they were saved. A value missing an element or
                            // holding malformed data throws, ending the whole loop in the catch
                            // before CleanVideoSchedule runs.
                            XmlNode xNodeRoot = xDoc.FirstChild;

                            nScheduleType = Convert.ToInt32(xNodeRoot.ChildNodes[0].FirstChild.Value);
                            nLongDate = Convert.ToInt64(xNodeRoot.ChildNodes[1].FirstChild.Value);
                            nStartTime = Convert.ToInt64(xNodeRoot.ChildNodes[2].FirstChild.Value);
                            nEndTime = Convert.ToInt64(xNodeRoot.ChildNodes[3].FirstChild.Value);
                            nDaysOfWeek = Convert.ToInt32(xNodeRoot.ChildNodes[4].FirstChild.Value);
                            // Ticks become DateTime values; the trigger takes the year, month and
                            // day from the start date and the hour through millisecond from the
                            // start time.
                            DateTime dtStart = new DateTime(nLongDate);
                            DateTime dtSt = new DateTime(nStartTime);
                            DateTime dtEnd = new DateTime(nEndTime);

                            //Rebuild the task definition from the stored schedule
                            TaskDefinition oTask = oTaskService.NewTask();

                            VideoDownloader.enumScheduletype eType = (VideoDownloader.enumScheduletype)nScheduleType;
                            if (eType == VideoDownloader.enumScheduletype.Once)
                            {
                                TimeTrigger dt1 = TimeTrigger.CreateTrigger(TaskTriggerType.Time) as TimeTrigger;
                                dt1.StartBoundary = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                                                                 dtSt.Hour, dtSt.Minute, dtSt.Second, dtSt.Millisecond);
                                oTask.Triggers.Add(dt1);
                            }
                            else if (eType == VideoDownloader.enumScheduletype.Daily)
                            {
                                DailyTrigger dtD = TimeTrigger.CreateTrigger(TaskTriggerType.Daily) as DailyTrigger;
                                dtD.StartBoundary = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                                                                 dtSt.Hour, dtSt.Minute, dtSt.Second, dtSt.Millisecond);
                                dtD.DaysInterval = 1;
                                oTask.Triggers.Add(dtD);
                            }
                            else if (eType == VideoDownloader.enumScheduletype.Weekly)
                            {
                                // Weekly schedules are rebuilt with the stored days-of-week value
                                // cast to DaysOfTheWeek and a one-week interval. Any other type
                                // gets a task with no trigger, which StartDownload's matching
                                // skips.
                                WeeklyTrigger dtW = TimeTrigger.CreateTrigger(TaskTriggerType.Weekly) as WeeklyTrigger;
                                dtW.StartBoundary = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                                                                 dtSt.Hour, dtSt.Minute, dtSt.Second, dtSt.Millisecond);
                                dtW.DaysOfWeek = (DaysOfTheWeek)(Int16)(nDaysOfWeek);
                                dtW.WeeksInterval = 1;
                                oTask.Triggers.Add(dtW);
                            }
                            // Cached under the same id used for the registry value and task name.
                            oScheduleIdWiseSchedule.Add(sScheduleId, oTask);
                        }

                        // Closed before cleanup, because CleanVideoSchedule opens the same subkey
                        // again with write access.
                        regKey.Close();
                        regKey = null;

                        //Look for videos to delete if any and delete unnecessary schedules
                        CleanVideoSchedule(lstScheduleToDelete);
                    }
                }
            }
            catch (Exception e1)
            {
                oErrorLog.Write("LoadVideoScheduleFromRegistry", e1.Message);
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
                if (regSoftware != null)
                {
                    regSoftware.Close();
                    regSoftware = null;
                }
            }
        }


        private void CleanVideoSchedule(List<string> lstScheduleToDelete)
        {
            // Reopens the keys itself, with the subkey opened writable, so it can be called
            // without an open key from the caller.
            RegistryKey regSoftware = Registry.CurrentUser.OpenSubKey("Software", true);
            RegistryKey regKey = null;
            try
            {
                //Delete unnecessary schedules
                if (lstScheduleToDelete.Count > 0 && regSoftware != null)
                {
                    regKey = regSoftware.OpenSubKey(string.Format("{0}\\VideoSchedule", Program.sRegistrySubLocation), true);
                    if (regKey != null)
                    {
                        TaskService oTaskService = new TaskService();
                        foreach (string sScheduleId in lstScheduleToDelete)
                        {
                            // Passing false means a value that is already gone does not throw.
                            regKey.DeleteValue(sScheduleId, false);
                            try
                            {
                                // The task name follows the "<sScheduleName>_<id>" pattern used
                                // when StartDownload registers it. A failure to delete one task is
                                // ignored so the remaining ids are still processed.
                                string sTaskName = Program.sScheduleName + "_" + sScheduleId;
                                oTaskService.RootFolder.DeleteTask(sTaskName);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                // A failure here is logged, and the finally block still closes both keys.
                oErrorLog.Write("LoadVideoScheduleFromRegistry", e1.Message);
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                    regKey = null;
                }
                if (regSoftware != null)
                {
                    regSoftware.Close();
                    regSoftware = null;
                }
            }
        }

        /// <summary>
        /// Starts the downloads saved under this schedule id. The scheduled task runs the program
        /// as "&lt;exe&gt; Fastisch &lt;scheduleId&gt;" and tmrIndividualDownload passes the id here.
        /// </summary>
        private void StartIndividualDownloadFromSchedule(string sScheduleId)
        {
            try
            {
                // An id without saved downloads is logged and ignored.
                if (oScheduleWiseDownloads.ContainsKey(sScheduleId) == false)
                {
                    oErrorLog.Write("StartIndividualDownloadFromSchedule", "No downloads for schedule " + sScheduleId);
                    return;
                }

                // The schedule's waiting downloads join the pending queue, which starts them within
                // the active download limit now and the rest as other downloads finish.
                int nCount = 0;
                foreach (VideoDownloader oVD in oScheduleWiseDownloads[sScheduleId])
                {
                    // Only downloads still in the Scheduled state are moved; ones already pending,
                    // running or finished under this schedule are left untouched.
                    if (oVD.DownloadState == VideoDownloader.enumDownloadState.Scheduled)
                    {
                        // Marked as scheduled before the state change so the status update and
                        // later handling see the flag.
                        oVD.IsScheduledDownload = true;
                        oVD.DownloadState = VideoDownloader.enumDownloadState.Pending;
                        // Pushes the Pending state to the download list through the same handler
                        // the downloaders raise.
                        oVideoDownloader_UpdateStatus(oVD);
                        nCount++;
                    }
                }
                // Calls the pending-queue check once for each download moved, which gives it a
                // chance to start up to that many.
                for (int i = 0; i < nCount; i++)
                {
                    CheckForPendingDownloadAndStart();
                }
            }
            catch (Exception ex)
            {
                // An exception while moving or starting downloads is logged; downloads already set
                // to Pending stay Pending.
                oErrorLog.Write("StartIndividualDownloadFromSchedule", ex.Message);
            }
        }

        private string[] ParseUrls(string[] sUrls)
        {

            // Direct video URLs go to returnUrls. Playlist, channel, search, feed and other
            // non-video YouTube pages go to playlistUrls for the selection dialog, and any
            // exception returns whatever returnUrls holds so far.
            List<string> returnUrls = new List<string>();
            try
            {

                List<string> playlistUrls = new List<string>();
                List<string> removedUrls = new List<string>();
                // alternateUrlDict maps each built playlist URL to the original URLs that pointed
                // to it, so several links to one playlist give one entry.
                Dictionary<string, List<string>> alternateUrlDict = new Dictionary<string, List<string>>();

                foreach (string sUrl in sUrls)
                {
                    string sURLOrigCase = sUrl;
                    //Replace youtube music domain with youtube
                    if (sURLOrigCase.Contains("music.youtube.com"))
                    {
                        // YouTube Music links are turned into ordinary YouTube links before any
                        // other checks.
                        sURLOrigCase = sURLOrigCase.Replace("music.youtube.com", "youtube.com");
                    }
                    // The lower-cased copy is used only for matching; the URLs passed on keep
                    // their original case.
                    string sURL = sURLOrigCase.ToLower();
                    if (sURL.Contains("youtube") || sURL.Contains("youtu.be"))
                    {
                        if (sURL.Contains("list="))
                        {

                            //Get playlist id from url
                            string sPattern = @"\blist=(.*?)(&|$)";
                            Match m = Regex.Match(sURLOrigCase, sPattern, RegexOptions.IgnoreCase);
                            if (m != null)
                            {

                                if (!string.IsNullOrEmpty(m.Value))
                                {
                                    if (m.Groups.Count > 1)
                                    {

                                        //Construct Playlist url
                                        string sPlaylistId = m.Groups[1].Value;
                                        string sPlaylistURL = "https://www.youtube.com/playlist?list=" + sPlaylistId;
                                        if (!alternateUrlDict.ContainsKey(sPlaylistURL))
                                        {
                                            playlistUrls.Add(sPlaylistURL);
                                            List<string> sAltUrlList = new List<string>();
                                            sAltUrlList.Add(sURLOrigCase);
                                            alternateUrlDict.Add(sPlaylistURL, sAltUrlList);
                                        }
                                        else
                                        {
                                            alternateUrlDict[sPlaylistURL].Add(sURLOrigCase);
                                        }
                                    }
                                }
                                m = null;
                                // Every list= URL leaves the direct list even when no id was
                                // captured. It is kept in removedUrls so it can be restored if the
                                // user declines the playlist import.
                                removedUrls.Add(sURLOrigCase);
                                continue;
                            }
                        }
                    }

                    if (sURL.Contains("youtube"))
                    {
                        // A channel, user or /c/ URL is sent to the dialog only when both the kind
                        // and the name were captured; otherwise it is dropped. These are not kept
                        // in removedUrls, so declining the dialog drops them too.
                        if (sURL.Contains("/user/") || sURL.Contains("/channel/") || sURL.Contains("/c/"))
                        {
                            string sChannelPattern = @"(channel|user|c)/(.*?)(/|$)";
                            Match mChannel = Regex.Match(sURLOrigCase, sChannelPattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                            if (mChannel != null)
                            {
                                if (!string.IsNullOrEmpty(mChannel.Value))
                                {
                                    if (mChannel.Groups.Count > 2)
                                    {
                                        if (!string.IsNullOrEmpty(mChannel.Groups[1].Value) && !string.IsNullOrEmpty(mChannel.Groups[2].Value))
                                        {
                                            //No processing
                                            playlistUrls.Add(sURLOrigCase);
                                            continue;
                                        }
                                    }
                                }
                                mChannel = null;
                            }
                            continue;
                        }
                    }

                    // YouTube search result pages are passed to the dialog unchanged.
                    if (sURL.Contains("youtube") && sURL.Contains("results?") && sURL.Contains("search_query="))
                    {
                        //No processing required
                        playlistUrls.Add(sURLOrigCase);
                        continue;
                    }

                    // YouTube feed pages are passed to the dialog unchanged.
                    if (sURL.Contains("youtube") && sURL.Contains("/feed/"))
                    {
                        //No processing required
                        playlistUrls.Add(sURLOrigCase);
                        continue;
                    }

                    bool isChannelPage = false;
                    if (sURL.Contains("youtube"))
                    {
                        // Any other YouTube URL whose path is not /watch, /embed or /shorts is
                        // treated as a channel-like page. A URL that cannot be parsed makes the
                        // Uri constructor throw, which ends parsing in the catch. youtu.be links
                        // never reach here, because they do not contain "youtube".
                        Uri u = new Uri(sURLOrigCase);
                        string path = u.LocalPath;
                        if (!string.IsNullOrEmpty(path))
                        {
                            path = path.ToLower();
                            if (!path.StartsWith("/watch") && !path.StartsWith("/embed") && !path.StartsWith("/shorts"))
                            {
                                playlistUrls.Add(sURLOrigCase);
                                isChannelPage = true;
                            }
                        }
                    }

                    if (!isChannelPage)
                    {
                        // Non-YouTube URLs and YouTube watch, embed and shorts URLs are returned
                        // as given.
                        returnUrls.Add(sURLOrigCase);
                    }
                }


                if (playlistUrls.Count > 0)
                {
                    //Import Video Links from YouTube Playlist
                    if (MessageBox.Show(VideoGrabber.Properties.Resources.Main_MsgPlaylist, Program.sApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                    {
                        // A background form is shown behind the selection dialog and removed after
                        // it closes.
                        frmModalBackground frmModal = new frmModalBackground();
                        frmModal.Show(this);
                        frmModal.BringToFront();

                        frmVideoList objform = new frmVideoList();
                        objform.oPlaylistUrls = playlistUrls;
                        objform.oAlternateUrlDict = alternateUrlDict;
                        objform.ShowDialog(this);
                        objform.Dispose();

                        frmModal.Hide();
                        frmModal.Dispose();

                        this.Activate();
                        this.BringToFront();

                        // Each selected video id becomes a standard watch URL, added after the
                        // direct URLs.
                        foreach (string sVideoId in objform.oSelectedVideoIdDict.Keys)
                        {
                            string sPlaylistVideoUrl = string.Format("https://www.youtube.com/watch?v={0}", sVideoId);
                            returnUrls.Add(sPlaylistVideoUrl);
                        }

                        objform.CleanUp();
                        objform.Dispose();
                        objform = null;

                        playlistUrls.Clear();
                        playlistUrls = null;

                        System.GC.Collect();
                        System.GC.Collect();
                        System.GC.Collect();
                    }
                    else
                    {
                        // Declining restores only the original list= URLs as direct downloads;
                        // channel, search, feed and other pages are dropped.
                        foreach (string sUrlToAdd in removedUrls)
                        {

                            returnUrls.Add(sUrlToAdd);
                        }
                    }
                }

            }
            catch (Exception e1)
            {
                oErrorLog.Write("ParseUrls", e1.Message);
            }
            return returnUrls.ToArray();
        }

        private string GetStringFromUrl(string sPath, string sUserAgent)
        {

            // Returns the response body, or an empty string when anything fails, so callers cannot
            // tell a failed request from an empty page.
            string sResult = string.Empty;
            try
            {
                HttpWebRequest oReq = null;

                oReq = (HttpWebRequest)(HttpWebRequest.Create(sPath));
                // A null or empty agent leaves the request's default User-Agent in place.
                if (string.IsNullOrEmpty(sUserAgent) == false)
                {
                    oReq.UserAgent = sUserAgent;
                }

                // Uses the proxy address and port from the settings when enabled. Otherwise Proxy
                // is set to null, so the request goes direct without any system default proxy.
                if (Program.bUseProxy == true)
                {
                    WebProxy oProxy = new WebProxy(Program.sAddress, Program.nPort);
                    oReq.Proxy = oProxy;
                }
                else
                {
                    oReq.Proxy = null;
                }
                //Do not unescape the url: Fix for ticket 1230550
                //Escaping for URL such as this https://www.youtube.com/watch?v=2cDjyAX4L%2Fc is making it invalid
                Program.DoNotUnEscape(oReq.Address);

                // The body is decoded with the system default code page whatever charset the
                // server reports.
                using(StreamReader sr = new StreamReader(((HttpWebResponse)(oReq.GetResponse())).GetResponseStream(), System.Text.Encoding.Default))
                {
                    sResult = sr.ReadToEnd();
                }
            }
            catch (Exception e1)
            {
                // Network, HTTP status and decoding errors all land here and are only logged.
                oErrorLog.Write("GetStringFromUrl", e1.Message);
            }
            return sResult;
        }

    }
}
