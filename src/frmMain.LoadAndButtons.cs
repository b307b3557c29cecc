/*
 * Runs the main window's life cycle, the tray behaviour, the actions on the download grid, the
 * menu handlers and a set of one-shot timers. frmMain_Load sets the starting state and enables
 * timers that switch themselves off on their first tick to do a deferred job once. Closing the
 * window only hides it. Exit sets bCloseFromContextMenu, which lets FormClosing save every
 * download and cancel the running ones. The grid actions read the ticked rows through
 * GetCheckedRowsOrTell and find each VideoDownloader in oDownloadDict by the row's hidden Id cell.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VideoGrabber
{
    /// <summary>
    /// Main Form UI: form life, the download buttons, menus and timers.
    /// </summary>
    public partial class frmMain : Form
    {
        #region Form Events
        private void StartGetLocation()
        {
            // tmrOffer_Tick reads the time zone into Program.sCurrentLocation.
            tmrOffer.Enabled = true;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Shows the empty-list frame and the row count for whatever the grid holds at
                // load.
                ShowHideEmptyVideoFrame();
                UpdateDownloadCount();

                // "Original" at its first resolution is the choice that converts nothing; its
                // CheckedChanged handler fills the resolution list.
                optSameAsOriginal.Checked = true;
                // The schedule status follows the start date and time as well as the type.
                dtStartDate.ValueChanged += cmbScheduleType_SelectedIndexChanged;
                dtStartTime.ValueChanged += cmbScheduleType_SelectedIndexChanged;

                // A scheduled task starts the program as "<exe> Fastisch <scheduleId>": it runs
                // in the tray and tmrIndividualDownload starts that schedule's downloads.
                string[] sCommandLine = Environment.GetCommandLineArgs();
                // Element 0 of GetCommandLineArgs is the program itself, so a length above 2 means
                // a keyword and at least one more argument, as in ["app.exe", "Fastisch", "7"].
                if (sCommandLine.Length > 2 && sCommandLine[1] == "Fastisch")
                {
                    bAutostartminimized = true;
                    tmrIndividualDownload.Enabled = true;
                }

                // The update notice is shown once when the stored version differs from this one.
                RegistryKey oRegistryKey = Registry.CurrentUser.CreateSubKey(Program.sRegistryLocation);
                if (oRegistryKey != null)
                {
                    string sStoredVersion = Convert.ToString(oRegistryKey.GetValue("Version", string.Empty));
                    // For example, no stored value (a first run) gives false, "1.0" against "1.1"
                    // gives true, and an equal value gives false; the value is overwritten next,
                    // so the notice appears only on the first run after a change.
                    bShowDialogUpdated = sStoredVersion != string.Empty && sStoredVersion != Application.ProductVersion;
                    oRegistryKey.SetValue("Version", Application.ProductVersion);
                    oRegistryKey.Close();
                }
                tmrUpdated.Enabled = bShowDialogUpdated;

                // The pending-download timer runs only when a first pending download was set
                // before load.
                tmrPendingDownload.Enabled = oVideoDownloaderPendingFirst != null;
                tmrRegister.Enabled = true;
                tmrStartDownload.Enabled = true;
                tmrUpdate.Enabled = true;
                tmrFfmpeg.Enabled = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("frmMain_Load", ex.Message);
            }
        }

        private void frmMain_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // Records that the form has been visible at least once.
                    bFormShown = true;
                    // The form cannot hide itself while it is being shown, so a timer does it.
                    tmrHide.Enabled = bAutostartminimized;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("frmMain_VisibleChanged", ex.Message);
            }
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Closing the window keeps the program in the tray; only Exit ends it.
                if (!bCloseFromContextMenu && e.CloseReason == CloseReason.UserClosing)
                {
                    // Other close reasons, such as Windows shutting down, skip this and go on to
                    // save the downloads.
                    e.Cancel = true;
                    Hide();
                    return;
                }

                // Each download's details are saved before a running one is told to cancel, so the
                // state stored is the one it had at closing.
                foreach (VideoDownloader oVD in oDownloadDict.Values)
                {
                    oVD.SaveDetail();
                    if (oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading)
                    {
                        oVD.Cancel = true;
                    }
                }
                CloseNotifyIcon();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("frmMain_FormClosing", ex.Message);
            }
        }

        public void ShowMe()
        {
            try
            {
                // Show then restores a minimized window, and Activate and BringToFront bring it
                // forward, for example from the tray.
                Show();
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }
                Activate();
                BringToFront();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("ShowMe", ex.Message);
            }
        }

        private void showMeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowMe();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowMe();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This flag lets frmMain_FormClosing get past its hide-to-tray check.
                bCloseFromContextMenu = true;
                Close();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("exitToolStripMenuItem_Click", ex.Message);
            }
        }
        #endregion

        #region Download Buttons
        private void btnPasteUrl_Click(object sender, EventArgs e)
        {
            try
            {
                if (Clipboard.ContainsText())
                {
                    // Replaces the box's content only when the clipboard holds text.
                    txtVideoUrl.Text = Clipboard.GetText();
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnPasteUrl_Click", ex.Message);
            }
        }

        private void txtVideoUrl_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // With auto paste on, a copied link is offered in the empty URL box.
                if (chkAutoPasteUrl.Checked && txtVideoUrl.Text.Trim().Length == 0 && Clipboard.ContainsText()
                    && Clipboard.GetText().Trim().StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    txtVideoUrl.Text = Clipboard.GetText().Trim();
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("txtVideoUrl_MouseEnter", ex.Message);
            }
        }

        /// <summary>
        /// The indexes of the checked rows, in grid order. With an empty list, or no row
        /// checked, the user is told so and null comes back.
        /// </summary>
        private List<int> GetCheckedRowsOrTell()
        {
            // An empty grid and a grid with no ticked row get different messages.
            if (gvDownloadList.Rows.Count == 0)
            {
                MessageBox.Show(Properties.Resources.Main_DownloadListEmpty, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            List<int> lstRows = new List<int>();
            for (int i = 0; i < gvDownloadList.RowCount; i++)
            {
                // EditedFormattedValue includes a tick still in edit mode.
                if (Convert.ToBoolean(gvDownloadList.Rows[i].Cells[0].EditedFormattedValue))
                {
                    lstRows.Add(i);
                }
            }
            if (lstRows.Count == 0)
            {
                MessageBox.Show(Properties.Resources.Main_SelectVideo, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            return lstRows;
        }

        /// <summary>
        /// Pauses the checked downloads that are running and starts or resumes the others.
        /// </summary>
        private void btnResume_Click(object sender, EventArgs e)
        {
            try
            {
                List<int> lstRows = GetCheckedRowsOrTell();
                if (lstRows == null)
                {
                    return;
                }
                foreach (int i in lstRows)
                {
                    // Rows whose Id is no longer in oDownloadDict are passed over; while
                    // bPauseResumeDisabled is set, every row is.
                    string sId = gvDownloadList.Rows[i].Cells["Id"].Value.ToString();
                    if (bPauseResumeDisabled || !oDownloadDict.ContainsKey(sId))
                    {
                        continue;
                    }

                    VideoDownloader oVD = oDownloadDict[sId];
                    // A running download becomes Paused with its Pause flag set, and its details
                    // are saved. Any other state except Completed and ConvertVideo is started
                    // again.
                    if (oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading)
                    {
                        // Cancelled reports a paused download as paused, not aborted.
                        oVD.DownloadState = VideoDownloader.enumDownloadState.Paused;
                        oVD.Pause = true;
                        oVD.SaveDetail();
                    }
                    else if (oVD.DownloadState != VideoDownloader.enumDownloadState.Completed
                        && oVD.DownloadState != VideoDownloader.enumDownloadState.ConvertVideo)
                    {
                        // Only a paused download goes on from its bytes; the others start over.
                        oVD.Resume = oVD.DownloadState == VideoDownloader.enumDownloadState.Paused;
                        // For example, a Paused download gets Resume true and a Pending one gets
                        // Resume false, and both become Downloading.
                        oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                        gvDownloadList.Rows[i].Cells["Status"].Value = (oVD.Status = Properties.Resources.Main_StatusDownloadStarted);
                        // A download with a video URL goes through DownloadVideo; one without goes
                        // through StartFileDownload.
                        if (!string.IsNullOrEmpty(oVD.Videourl))
                        {
                            oVD.DownloadVideo();
                        }
                        else
                        {
                            oVD.StartFileDownload();
                        }
                    }
                }
                // Refreshes the buttons now that the states have changed.
                EnableActionButtons();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnResume_Click", ex.Message);
            }
        }

        /// <summary>
        /// Removes the checked rows; their downloads are stopped and kept as history.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            try
            {
                List<int> lstRows = GetCheckedRowsOrTell();
                if (lstRows == null)
                {
                    return;
                }
                // Collects the schedule ids emptied in the loop so they are cleaned together
                // afterwards.
                List<string> lstCleanSchedule = new List<string>();
                // From the last row, so removing a row leaves the indexes still to come unchanged.
                lstRows.Reverse();
                foreach (int i in lstRows)
                {
                    string sId = gvDownloadList.Rows[i].Cells["Id"].Value.ToString();
                    if (oDownloadDict.ContainsKey(sId))
                    {
                        VideoDownloader oVD = oDownloadDict[sId];
                        if (oVD.DownloadState == VideoDownloader.enumDownloadState.Downloading)
                        {
                            // A running download is told to cancel before it is removed.
                            oVD.Cancel = true;
                        }
                        if (oDictConvertorList.ContainsKey(sId))
                        {
                            // Any queued conversion under the same Id is dropped along with it.
                            oDictConvertorList.Remove(sId);
                        }
                        oVD.Remove();
                        oDownloadDict.Remove(sId);
                        // Only rows backed by a tracked download are counted; the label at the end
                        // shows the new total.
                        Program.nHistoryCount++;
                        // A schedule left without downloads is removed with its task.
                        if (!string.IsNullOrEmpty(oVD.ScheduleId) && oScheduleWiseDownloads.ContainsKey(oVD.ScheduleId))
                        {
                            oScheduleWiseDownloads[oVD.ScheduleId].Remove(oVD);
                            if (oScheduleWiseDownloads[oVD.ScheduleId].Count == 0)
                            {
                                oScheduleWiseDownloads.Remove(oVD.ScheduleId);
                                lstCleanSchedule.Add(oVD.ScheduleId);
                            }
                        }
                    }
                    // Every ticked row leaves the grid, including rows with no entry in
                    // oDownloadDict.
                    gvDownloadList.Rows.RemoveAt(i);
                }
                CleanVideoSchedule(lstCleanSchedule);
                lblVideoHistoryCount.Text = String.Format(VideoGrabber.Properties.Resources.Main_VideoHistory, Program.nHistoryCount);
                UpdateDownloadCount();
                EnableActionButtons();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnRemove_Click", ex.Message);
            }
        }

        private void btnOpenFolder_Click(object sender, EventArgs e)
        {
            try
            {
                // Defaults to Program.sLocation. The first ticked row with a known file name wins;
                // if ticked rows 2 and 5 both have files, row 2's folder opens.
                string sFolder = Program.sLocation;
                for (int i = 0; i < gvDownloadList.RowCount; i++)
                {
                    string sId = Convert.ToString(gvDownloadList.Rows[i].Cells["Id"].Value);
                    if (Convert.ToBoolean(gvDownloadList.Rows[i].Cells[0].EditedFormattedValue) && oDownloadDict.ContainsKey(sId)
                        && !string.IsNullOrEmpty(oDownloadDict[sId].FileName))
                    {
                        sFolder = Path.GetDirectoryName(oDownloadDict[sId].FileName);
                        break;
                    }
                }
                // Process.Start with a folder path opens it through the shell.
                Process.Start(sFolder);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnOpenFolder_Click", ex.Message);
            }
        }

        private void btnConvertVideo_Click(object sender, EventArgs e)
        {
            ShowConvertDialog();
        }

        /// <summary>
        /// Sets which actions the checked rows allow, from their common download state.
        /// </summary>
        private void SetButtonState(VideoDownloader.enumDownloadState eDownloadState)
        {
            try
            {
                // Remove and Open Folder are enabled whatever the state.
                bRemoveDisabled = false;
                bOpenFolderDisabled = false;
                // Stop is enabled only for Downloading, Paused, Pending and ConvertVideo.
                bStopDisabled = !(eDownloadState == VideoDownloader.enumDownloadState.Downloading || eDownloadState == VideoDownloader.enumDownloadState.Paused
                    || eDownloadState == VideoDownloader.enumDownloadState.Pending || eDownloadState == VideoDownloader.enumDownloadState.ConvertVideo);
                bPauseResumeDisabled = eDownloadState == VideoDownloader.enumDownloadState.Completed || eDownloadState == VideoDownloader.enumDownloadState.ConvertVideo;
                // nResumeButtonState is 0 for Downloading and 1 for any other state.
                nResumeButtonState = eDownloadState == VideoDownloader.enumDownloadState.Downloading ? 0 : 1;

                btnPauseResume.Enabled = !bPauseResumeDisabled;
                btnStop.Enabled = !bStopDisabled;
                btnRemove.Enabled = !bRemoveDisabled;
                btnOpenFolder.Enabled = !bOpenFolderDisabled;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SetButtonState", ex.Message);
            }
        }

        private void UpdateDownloadCount()
        {
            try
            {
                // The count shown is the grid's row count.
                lblDownloadCount.Text = Convert.ToString(gvDownloadList.RowCount);
                ShowHideEmptyVideoFrame();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("UpdateDownloadCount", ex.Message);
            }
        }

        private void SetResolutions(Dictionary<int, string> oConvResList, eConversonFormat eConvFormat)
        {
            try
            {
                // The map is kept in oConversionFormatResolution and its values are listed in the
                // dictionary's enumeration order.
                oConversionFormatResolution = oConvResList;
                cmbConvFormatRes.Items.Clear();
                foreach (string sResolution in oConvResList.Values)
                {
                    cmbConvFormatRes.Items.Add(sResolution);
                }
                // Selects the first entry; with an empty map this throws, and the exception is
                // logged.
                cmbConvFormatRes.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SetResolutions", ex.Message);
            }
        }

        /// <summary>
        /// Draws the Progress column as a bar with the percentage on it.
        /// </summary>
        private void gvDownloadList_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                // The header row (index -1) and all other columns keep the default painting.
                if (e.RowIndex < 0 || e.ColumnIndex != gvDownloadList.Columns["Progress"].Index)
                {
                    return;
                }
                // Clamps to 0..100, so 130 shows as 100 and -5 as 0; Convert.ToInt32 turns a null
                // value into 0.
                int nProgress = Math.Max(0, Math.Min(100, Convert.ToInt32(e.Value)));
                e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border);
                // For example, a 100x30 cell gives a 91x17 bar placed 4 pixels in and 6 pixels
                // down.
                Rectangle oBar = new Rectangle(e.CellBounds.X + 4, e.CellBounds.Y + 6, e.CellBounds.Width - 9, e.CellBounds.Height - 13);
                e.Graphics.FillRectangle(Brushes.White, oBar);
                // The fill width uses integer division: 45% of a 91-pixel bar is 91*45/100 = 40
                // pixels.
                e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(69, 131, 234)), oBar.X, oBar.Y, oBar.Width * nProgress / 100, oBar.Height);
                e.Graphics.DrawRectangle(Pens.Gray, oBar);
                TextRenderer.DrawText(e.Graphics, nProgress + "%", e.CellStyle.Font, oBar, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                // Handled stops the grid from painting its default content over the bar.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("gvDownloadList_CellPainting", ex.Message);
            }
        }

        /// <summary>
        /// Puts oCell in place of the row's cell in sColumn. Mono's cell collection inserts a cell
        /// set through its indexer instead of replacing the old one, so the old one is taken out.
        /// </summary>
        private void ReplaceCell(DataGridViewRow oRow, string sColumn, DataGridViewCell oCell)
        {
            DataGridViewCell oOldCell = oRow.Cells[sColumn];
            oRow.Cells[sColumn] = oCell;
            // Where the indexer already replaced the old cell, it is gone and nothing more is
            // removed.
            if (oRow.Cells.Contains(oOldCell))
            {
                oRow.Cells.Remove(oOldCell);
            }
        }
        #endregion

        #region Menus and Links
        private void mnuSettings_Click(object sender, EventArgs e)
        {
            ShowSettingsForm();
        }

        private void mnuHistory_Click(object sender, EventArgs e)
        {
            ShowHistoryForm();
        }

        private void mnuScheduler_Click(object sender, EventArgs e)
        {
            try
            {
                // The schedule of new downloads is set on the add-URL page.
                tabAddUrl.Checked = true;
                cmbScheduleType.Focus();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuScheduler_Click", ex.Message);
            }
        }

        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowRegisterDialog();
        }

        private void checkForUpdateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The helper's self-update blocks until it ends, so it runs off the UI thread.
                new Thread(() => VideoDownloadHelper.Update(Program.sHelperPath)) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("checkForUpdateToolStripMenuItem_Click", ex.Message);
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            mnuWebsite_Click(sender, e);
        }

        private void mnuSettingsSeperator1_Paint(object sender, PaintEventArgs e)
        {
            // The separators share one menu, so they are as wide as mnusettingseperator3.
            mnusettingseperator3_Paint(sender, e);
        }
        #endregion

        #region Timers
        private void tmrStartDownload_Tick(object sender, EventArgs e)
        {
            // Starts the downloads left pending by the last session, once.
            tmrStartDownload.Enabled = false;
            // Turning the timer off first makes this run once.
            CheckForPendingDownloadAndStart();
        }

        private void tmrHide_Tick(object sender, EventArgs e)
        {
            // Clearing bAutostartminimized keeps later showings of the window from being hidden
            // again.
            tmrHide.Enabled = false;
            bAutostartminimized = false;
            Hide();
        }

        private void tmrRegister_Tick(object sender, EventArgs e)
        {
            tmrRegister.Enabled = false;
            // A one-shot tick, so the registration state is applied once after load.
            SetRegistrationState();
        }

        private void tmrFfmpeg_Tick(object sender, EventArgs e)
        {
            tmrFfmpeg.Enabled = false;
            // A missing ffmpeg is only logged; nothing else is stopped here.
            if (!File.Exists(Program.sFFMPEGPath))
            {
                oErrorLog.Write("tmrFfmpeg_Tick", "ffmpeg not found: " + Program.sFFMPEGPath);
            }
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            // The helper is updated once a run, a second after start.
            tmrUpdate.Enabled = false;
            // bUpdateChecked makes the helper update run at most once, even if this timer is
            // enabled again.
            if (!bUpdateChecked)
            {
                bUpdateChecked = true;
                checkForUpdateToolStripMenuItem_Click(sender, e);
            }
        }
        #endregion
    }
}
