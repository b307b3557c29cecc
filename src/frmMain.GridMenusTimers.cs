/*
 * Handles the main form's events for the download grid, its context menu, the window buttons, the
 * quality labels, the schedule selector and several timers. The grid's check column drives both
 * cell colours and which rows the action buttons work on. SelectRecords sets those checks by
 * looking up each row's Id in oDownloadDict and comparing the VideoDownloader state, then calls
 * EnableActionButtons. Most timers count ticks in form fields and switch themselves off at a set
 * count or on their first tick. Failures are mostly written to oErrorLog by handler name and
 * message; a few handlers drop them silently.
 */
#region References
using System;
using System.Web;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using VideoGrabber.Properties;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Management;
using Microsoft.Win32.TaskScheduler;
#endregion

namespace VideoGrabber
{
    /// <summary>
    /// Main Form UI
    /// </summary>
    public partial class frmMain : Form
    {
        #region Browser Events
        /// <summary>
        /// Handles the CellContentDoubleClick event of the gvDownloadList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DataGridViewCellEventArgs" /> instance containing the event data.</param>
        private void gvDownloadList_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Any exception is logged under the handler's name and not rethrown, so a failed
            // recolour leaves the grid as it was.
            try
            {
                // A row index of -1 is the column header, which has no row to recolour.
                if (e.RowIndex != (-1))
                {
                    bool bChecked = false;
                    // EditedFormattedValue gives the check box's displayed state, including an
                    // edit not yet committed. A double-click that has just toggled the box is
                    // therefore already seen here.
                    if (gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue != null)
                    {
                        bChecked = Convert.ToBoolean(gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
                    }
                    // Unchecked rows get the focus colours and checked rows get the selected
                    // colours.
                    Color oBackColor = oGridBackColorFocus;
                    System.Drawing.Color oForeColor = oGridForeColorFocus;
                    if (bChecked)
                    {
                        oBackColor = oGridBackColorSelected;
                        oForeColor = oGridForeColorSelected;
                    }
                    // The clicked cell carries its own style, so it is coloured directly as well
                    // as through the row default below.
                    gvDownloadList.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = oBackColor;
                    gvDownloadList.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionBackColor = oBackColor;
                    Color oCellForeColor = gvDownloadList.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor;
                    // Column 8 keeps any foreground colour other than the three grid colours. For
                    // example, a cell in column 8 whose ForeColor is none of selected, focus or
                    // normal keeps that colour, while any other column is always recoloured.
                    if (e.ColumnIndex != 8 || oCellForeColor == oGridForeColorSelected || oCellForeColor == oGridForeColorFocus || oCellForeColor == oGridForeColorNormal)
                    {
                        gvDownloadList.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = oForeColor;
                        gvDownloadList.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = oForeColor;
                    }
                    // The row's default style recolours the remaining cells, which have no colour
                    // of their own.
                    gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.BackColor = oBackColor;
                    gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.ForeColor = oForeColor;
                    gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor = oBackColor;
                    gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor = oForeColor;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("gvDownloadList_CellContentDoubleClick", ex.Message);
            }
        }
        /// <summary>
        /// Handles the Tick event of the tmrPendingDownload control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void tmrPendingDownload_Tick(object sender, EventArgs e)
        {
            try
            {
                // nTickCount is not reset here. The pending-download form opens only on the tick
                // that brings the count to exactly 5.
                nTickCount++;
                if (nTickCount == 5)
                {
                    // The timer is turned off before the form is built, so later ticks cannot open
                    // a second copy.
                    tmrPendingDownload.Enabled = false;
                    frmPendingDownload oFrmPendingDownload = new frmPendingDownload();
                    // The three pending downloaders are handed over before ShowAnimated so the
                    // form has them when it appears.
                    oFrmPendingDownload.oVideoDownloaderFirst = oVideoDownloaderPendingFirst;
                    oFrmPendingDownload.oVideoDownloaderSecond = oVideoDownloaderPendingSecond;
                    oFrmPendingDownload.oVideoDownloaderThird = oVideoDownloaderPendingThird;
                    oFrmPendingDownload.ShowAnimated();
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("tmrPendingDownload_Tick", ex.Message);
            }
        }
        /// <summary>
        /// Handles the Tick event of the tmrUpdated control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void tmrUpdated_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabling first matters because ShowDialog below runs a message loop in which
                // this timer could tick again and open another dialog.
                tmrUpdated.Enabled = false;
                // A minimized owner is restored so the dialog and its backdrop show over a visible
                // window.
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }
                // The backdrop is shown owned by this form and stays up while ShowDialog blocks.
                // It is hidden and disposed only after the dialog closes.
                frmModalBackground oFrmModalBackground = new frmModalBackground();
                oFrmModalBackground.Show(this);
                oFrmModalBackground.BringToFront();
                frmUpdated oFrmUpdated = new frmUpdated();
                oFrmUpdated.ShowDialog(this);
                oFrmUpdated.Dispose();
                oFrmModalBackground.Hide();
                oFrmModalBackground.Dispose();
                // After both forms are disposed, focus and z-order go back to the main form.
                // Errors in this handler are dropped without logging.
                Activate();
                BringToFront();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the Click event of the btnMinimize control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnMinimize_Click(object sender, EventArgs e)
        {
            try
            {
                // Any failure to minimize is logged, not shown.
                WindowState = FormWindowState.Minimized;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnMinimize_Click", ex.Message);
            }
        }
        /// <summary>
        /// Handles the Click event of the btnClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // Close raises the form's closing events. An exception from them reaches the catch
                // and is logged.
                Close();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnClose_Click", ex.Message);
            }
        }
        /// <summary>
        /// Handles the MouseDown event of the pnlSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void pnlSearch_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The search panel and the logo pass their mouse-down to the same Program.DragForm
                // call with this form.
                Program.DragForm(this, e);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("pnlSearch_MouseDown", ex.Message);
            }
        }
        /// <summary>
        /// Handles the MouseDown event of the picLogo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void picLogo_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                Program.DragForm(this, e);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("picLogo_MouseDown", ex.Message);
            }
        }
        /// <summary>
        /// Handles the Click event of the btnTopRegisterNow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void btnTopRegisterNow_Click(object sender, EventArgs e)
        {
            try
            {
                // The register dialog logic lives in ShowRegisterDialog. This handler only adds
                // logging around it.
                ShowRegisterDialog();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("btnTopRegisterNow_Click", ex.Message);
            }
        }
        /// <summary>
        /// Handles the SelectedIndexChanged event of the cmbScheduleType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void cmbScheduleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // A null selection or a value of 0 disables the start date and time fields, and
                // any other value enables them. A value that cannot be converted to an integer
                // throws, so the fields keep their current state and the error is logged. The
                // schedule status shows the chosen type, date and time, or its default text.
                if (cmbScheduleType.SelectedValue != null && Convert.ToInt32(cmbScheduleType.SelectedValue) != 0)
                {
                    lblStartDate.Enabled = true;
                    dtStartDate.Enabled = true;
                    lblStartTime.Enabled = true;
                    dtStartTime.Enabled = true;
                    // The label and Program.sScheduleStatus get the same string, shaped as "<type
                    // text>: <short date> <short time>" from the pickers' values at the moment the
                    // type changes.
                    lblScheduleStatus.Text = Program.sScheduleStatus = string.Format("{0}: {1} {2}", cmbScheduleType.Text,
                        dtStartDate.Value.ToShortDateString(), dtStartTime.Value.ToShortTimeString());
                }
                else
                {
                    lblStartDate.Enabled = false;
                    dtStartDate.Enabled = false;
                    lblStartTime.Enabled = false;
                    dtStartTime.Enabled = false;
                    // Choosing no schedule restores the default status text from resources in both
                    // places.
                    lblScheduleStatus.Text = Program.sScheduleStatus = VideoGrabber.Properties.Resources.Main_lblScheduleStatusText;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("cmbScheduleType_SelectedIndexChanged", ex.Message);
            }
        }
        /// <summary>
        /// A one-shot timer: it disables itself on its first tick, so the command line is read
        /// once.
        /// </summary>
        private void tmrIndividualDownload_Tick(object sender, EventArgs e)
        {
            try
            {
                tmrIndividualDownload.Enabled = false;
                // GetCommandLineArgs puts the program path at index 0. Index 2 is therefore the
                // second argument, and at least three entries are needed. Index 1 is not read
                // here.
                string[] sCommandLine = Environment.GetCommandLineArgs();
                if (sCommandLine.Length > 2)
                {
                    string sParameter = sCommandLine[2];
                    StartIndividualDownloadFromSchedule(sParameter);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("tmrIndividualDownload_Tick", ex.Message);
            }
        }
        private void mnuWebsite_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start with a URL opens it through the shell's default handler. Any
                // failure is dropped silently.
                Process.Start(Program.sAboutUrl);
            }
            catch (Exception)
            {
            }
        }
        private void tmrComboOffer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Counts to 5 ticks and then stops the timer; nothing else happens in this
                // handler.
                nComboTickCount++;
                if (nComboTickCount == 5)
                {
                    tmrComboOffer.Enabled = false;
                }
            }
            catch (Exception)
            {
            }
        }
        private void tmrFreeMemory_Tick(object sender, EventArgs e)
        {
            try
            {
                // On the fifth tick the timer stops and three full collections are forced. A later
                // pass can reclaim objects whose finalizers ran after an earlier pass.
                nFreememorytickcount++;
                if (nFreememorytickcount == 5)
                {
                    tmrFreeMemory.Enabled = false;
                    GC.Collect();
                    GC.Collect();
                    GC.Collect();
                }
            }
            catch (Exception)
            {
            }
        }
        private void gvDownloadList_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Only the right button opens the grid menu. e.Location is relative to the grid,
                // which is why the grid is passed as the menu's anchor control.
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    mnuContextGrid.Show(gvDownloadList, e.Location);
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("gvDownloadList_MouseClick", ex.Message);
            }
        }
        private void mnuGridSelectAll_Click(object sender, EventArgs e)
        {
            try
            {
                // NotStarted together with true checks every row that has a downloader in
                // oDownloadDict.
                SelectRecords(VideoDownloader.enumDownloadState.NotStarted, true);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectAll_Click", ex.Message);
            }
        }
        private void mnuGridClear_Click(object sender, EventArgs e)
        {
            try
            {
                // NotStarted together with false matches no row, because SelectRecords excludes
                // NotStarted from state matching. Every known row is therefore unchecked.
                SelectRecords(VideoDownloader.enumDownloadState.NotStarted, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridClear_Click", ex.Message);
            }
        }
        private void mnuGridSelectCompleted_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks rows whose downloader is Completed and unchecks every other known row.
                // The state filters below work the same way with their own state.
                SelectRecords(VideoDownloader.enumDownloadState.Completed, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectCompleted_Click", ex.Message);
            }
        }
        private void mnuGridSelectDownloading_Click(object sender, EventArgs e)
        {
            try
            {
                SelectRecords(VideoDownloader.enumDownloadState.Downloading, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectDownloading_Click", ex.Message);
            }
        }
        private void mnuGridSelectedPending_Click(object sender, EventArgs e)
        {
            try
            {
                SelectRecords(VideoDownloader.enumDownloadState.Pending, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectedPending_Click", ex.Message);
            }
        }
        private void mnuGridSelectPaused_Click(object sender, EventArgs e)
        {
            try
            {
                SelectRecords(VideoDownloader.enumDownloadState.Paused, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectPaused_Click", ex.Message);
            }
        }
        private void mnuGridSelectStopped_Click(object sender, EventArgs e)
        {
            try
            {
                SelectRecords(VideoDownloader.enumDownloadState.Stopped, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectStopped_Click", ex.Message);
            }
        }
        private void mnuGridSelectError_Click(object sender, EventArgs e)
        {
            try
            {
                SelectRecords(VideoDownloader.enumDownloadState.ErrorOccured, false);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridSelectError_Click", ex.Message);
            }
        }
        private void mnuGridPlayPause_Click(object sender, EventArgs e)
        {
            try
            {
                // The menu items call the toolbar handlers with the matching button as sender, so
                // they act exactly as a button click would.
                btnResume_Click(btnPauseResume, e);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridPlayPause_Click", ex.Message);
            }
        }
        private void mnuGridStop_Click(object sender, EventArgs e)
        {
            try
            {
                btnStop_Click(btnStop, e);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridStop_Click", ex.Message);
            }
        }
        private void mnuGridRemove_Click(object sender, EventArgs e)
        {
            try
            {
                btnRemove_Click(btnRemove, e);
            }
            catch (Exception ex)
            {
                oErrorLog.Write("mnuGridRemove_Click", ex.Message);
            }
        }
        /// <summary>
        /// Rows whose Id is not a key in oDownloadDict keep their check state. A null Id cell makes
        /// ToString throw: the catch logs it, the loop stops at that row and EnableActionButtons is
        /// not called.
        /// </summary>
        private void SelectRecords(VideoDownloader.enumDownloadState oStateToMatch, bool bSelectAll)
        {
            try
            {
                for (int nRowIndex = 0; nRowIndex < gvDownloadList.RowCount; nRowIndex++)
                {
                    string sID = gvDownloadList.Rows[nRowIndex].Cells["Id"].Value.ToString();
                    if (oDownloadDict.ContainsKey(sID))
                    {
                        VideoDownloader oVideoDownloader = oDownloadDict[sID];
                        DataGridViewCheckBoxCell oCheckCell = ((DataGridViewCheckBoxCell)gvDownloadList.Rows[nRowIndex].Cells["colCheck"]);
                        // Trace with oStateToMatch Stopped and bSelectAll false: a Stopped row is
                        // checked and a Paused row is unchecked. With NotStarted and false, every
                        // row is unchecked, including rows that are NotStarted.
                        if (bSelectAll || (oStateToMatch != VideoDownloader.enumDownloadState.NotStarted && oStateToMatch == oVideoDownloader.DownloadState))
                        {
                            oCheckCell.Value = true;
                            // Setting both Value and EditingCellFormattedValue makes a cell that
                            // is in edit mode show the new state too, not just the stored value.
                            oCheckCell.EditingCellFormattedValue = true;
                        }
                        else
                        {
                            oCheckCell.Value = false;
                            oCheckCell.EditingCellFormattedValue = false;
                        }
                    }
                }
                // Called once after the loop, so the action buttons see the final set of checks.
                EnableActionButtons();
            }
            catch (Exception ex)
            {
                oErrorLog.Write("SelectRecords", ex.Message);
            }
        }
        /// <summary>
        /// Handles the StateUpdated event of the tabDownloadList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="oCurrentButtonState">State of the o current button.</param>
        private void tabDownloadList_StateUpdated(object sender, eButtonState oCurrentButtonState)
        {
            try
            {
                // The count label's background image follows the tab: one image while the tab is
                // in the Down state, the other for every other state.
                if (oCurrentButtonState == eButtonState.Down)
                    lblDownloadCount.Image = Resources.vid_count_bg_1;
                else
                    lblDownloadCount.Image = Resources.vid_count_bg;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("tabDownloadList_StateUpdated", ex.Message);
            }
        }
        /// <summary>
        /// Handles the MouseDown event of the tabDownloadList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void tabDownloadList_MouseDown(object sender, MouseEventArgs e)
        {
        }
        private void lblBestAvailable_Click(object sender, EventArgs e)
        {
            try
            {
                // Each quality label checks its matching option button, so a click on the text
                // selects that quality like a click on the button.
                optQBestAvailable.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblBestAvailable_Click", ex.Message);
            }
        }
        private void lbl8K_Click(object sender, EventArgs e)
        {
            try
            {
                optQ8K.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lbl8K_Click", ex.Message);
            }
        }
        private void lbl4k_Click(object sender, EventArgs e)
        {
            try
            {
                optQ4K.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lbl4k_Click", ex.Message);
            }
        }
        private void lblHighRes_Click(object sender, EventArgs e)
        {
            try
            {
                optQHighRes.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblHighRes_Click", ex.Message);
            }
        }
        private void lblHd1080_Click(object sender, EventArgs e)
        {
            try
            {
                optQHd1080.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblHd1080_Click", ex.Message);
            }
        }
        private void lblHD720_Click(object sender, EventArgs e)
        {
            try
            {
                optQHD720.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblHD720_Click", ex.Message);
            }
        }
        private void lblLarge_Click(object sender, EventArgs e)
        {
            try
            {
                optQLarge.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblLarge_Click", ex.Message);
            }
        }
        private void lblMedium_Click(object sender, EventArgs e)
        {
            try
            {
                optQMedium.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblMedium_Click", ex.Message);
            }
        }
        private void lblSmall_Click(object sender, EventArgs e)
        {
            try
            {
                optQSmall.Checked = true;
            }
            catch (Exception ex)
            {
                oErrorLog.Write("lblSmall_Click", ex.Message);
            }
        }
        #endregion
        #region Common Functions
        /// <summary>
        /// Determines whether the specified s service name is running.
        /// </summary>
        /// <param name="sServiceName">Name of the s service.</param>
        /// <returns>
        ///   <c>true</c> if the specified s service name is running; otherwise, <c>false</c>.
        /// </returns>
        private bool IsServiceRunning(string sServiceName)
        {
            // False is also the result when the lookup throws, for example for a service that is
            // not installed; the error is logged.
            bool bIsRunning = false;
            try
            {
                ServiceController oSc = new ServiceController(sServiceName);
                // Only Running gives true. The listed states and every unlisted one, such as
                // StartPending, fall through to false.
                switch (oSc.Status)
                {
                    case ServiceControllerStatus.Running:
                        bIsRunning = true;
                        break;
                    case ServiceControllerStatus.Paused:
                    case ServiceControllerStatus.Stopped:
                    case ServiceControllerStatus.StopPending:
                    case ServiceControllerStatus.ContinuePending:
                    default:
                        bIsRunning = false;
                        break;
                }
            }
            catch (Exception ex)
            {
                oErrorLog.Write("IsServiceRunning", ex.Message);
            }
            return bIsRunning;
        }
        #endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the form's designer-created components. They are disposed only on
            // an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
