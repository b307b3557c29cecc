/*
 * Drives the main window's conversion options, tab switching, help and dialog links, language
 * choice, resumption of unfinished downloads and the download grid's check-box selection. A
 * checked format option picks a resolution list from GetAppRes, which goes on to SetResolutions.
 * The tabs show or hide the list panels through their CheckedChanged handlers, so other code
 * switches views just by setting Checked. In the grid, each row's "Id" cell is the key into
 * oDownloadDict. A check-box click may fill a Shift range from nLastSelectedRowIndex, then
 * EnableActionButtons recolors every row and turns the states of the checked rows into one state
 * for SetButtonState.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System.Diagnostics;
using VideoGrabber.Properties;
using System.Linq;

namespace VideoGrabber
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Builds the resolution choices for a conversion format, keyed by number. Keys above 0 are
        /// per format. For iPhone they count down from 4 to 1 as the size grows, while the other
        /// video formats count up. A format value with no case here, like MP3, keeps only key 0. If
        /// an Add throws, for example on a repeated key, the error is logged and the entries added
        /// so far are still returned.
        /// </summary>
        Dictionary<int, string> GetAppRes(eConversonFormat oConvFormat)
        {
            //initialization
            Dictionary<int, string> oConvResList = new Dictionary<int, string>();
            // Key 0 is added before the switch, so every format has this choice and no case below
            // may use key 0 again without Add throwing.
            oConvResList.Add(0, Resources.Main_SameAsoriginal);


            try
            {
                switch (oConvFormat)
                {
                    case eConversonFormat.eIphone:
                        {
                            oConvResList.Add(4, "176x144");
                            oConvResList.Add(3, "320x240");
                            oConvResList.Add(2, "480x320");
                            oConvResList.Add(1, "640x480");
                        }
                        break;
                    // These three formats share one list of 20 sizes, keys 1 to 20, in ascending
                    // order of the first dimension (176 up to 1920).
                    case eConversonFormat.eSame:
                    case eConversonFormat.eAndroid:
                    case eConversonFormat.eAVI:
                        {
                            oConvResList.Add(1, "176x144");
                            oConvResList.Add(2, "240x320");
                            oConvResList.Add(3, "320x240");
                            oConvResList.Add(4, "320x480");
                            oConvResList.Add(5, "480x320");
                            oConvResList.Add(6, "480x800");
                            oConvResList.Add(7, "540x960");
                            oConvResList.Add(8, "600×1024");
                            oConvResList.Add(9, "640x480");
                            oConvResList.Add(10, "720x1280");
                            oConvResList.Add(11, "800x480");
                            oConvResList.Add(12, "800x600");
                            oConvResList.Add(13, "800×1280");
                            oConvResList.Add(14, "854x480");
                            oConvResList.Add(15, "960x540");
                            oConvResList.Add(16, "1024x768");
                            oConvResList.Add(17, "1080x1920");
                            oConvResList.Add(18, "1280x720");
                            oConvResList.Add(19, "1280x800");
                            oConvResList.Add(20, "1920x1080");
                        }
                        break;
                    // 3gp offers four small sizes, keys 1 to 4, from 176x144 up to 352x288.
                    case eConversonFormat.e3gp:
                        {
                            oConvResList.Add(1, "176x144");
                            oConvResList.Add(2, "256x192");
                            oConvResList.Add(3, "352x240");
                            oConvResList.Add(4, "352x288");
                        }
                        break;
                    case eConversonFormat.ePSP:
                        {
                            oConvResList.Add(1, "320x240");
                            oConvResList.Add(2, "320x480");
                        }
                        break;
                    // MP3 output has no video frame, so only the key 0 choice is offered.
                    case eConversonFormat.eMP3:
                        {
                            //nothing since mp3
                        }
                        break;
                }
            }
            catch (Exception err)
            {
                // The list built before the failure is still returned below, so callers always get
                // a dictionary with at least key 0.
                Program.oErrorLog.Write("GetAppRes", err.Message, "frmMain");
            }
            return oConvResList;
        }
        /// <summary>
        /// Reads every format option in turn rather than only the sender, so the option that is
        /// checked now decides the format, whichever control raised the event.
        /// </summary>
        private void optSameAsOriginal_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // eSame is the fallback when no option is checked, which gives the full 20-size
                // list.
                eConversonFormat eConvFormat = eConversonFormat.eSame;
                if (optSameAsOriginal.Checked)
                {
                    eConvFormat = eConversonFormat.eSame;
                }
                else if (optIphone.Checked)
                {
                    eConvFormat = eConversonFormat.eIphone;
                }
                else if (optAndroid.Checked)
                {
                    eConvFormat = eConversonFormat.eAndroid;
                }
                else if (opt3gp.Checked)
                {
                    eConvFormat = eConversonFormat.e3gp;
                }
                else if (optPsp.Checked)
                {
                    eConvFormat = eConversonFormat.ePSP;
                }
                else if (optAvi.Checked)
                {
                    eConvFormat = eConversonFormat.eAVI;
                }
                else if (optMp3.Checked)
                {
                    eConvFormat = eConversonFormat.eMP3;
                }

                //get resolutions for appropriate format
                Dictionary<int, string> oConvResList = GetAppRes(eConvFormat);
                // Both the list and the format are passed on, so the receiver can treat formats
                // like MP3, whose list holds only key 0, on its own terms.
                SetResolutions(oConvResList, eConvFormat);
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("optSameAsOriginal_CheckedChanged", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Enables or disables the format options, the resolution picker with its labels, and the
        /// schedule controls together from one flag, so none of them can be left usable while the
        /// others are locked.
        /// </summary>
        private void EnableDisableConversionControls(bool bEnable)
        {
            try
            {
                //Conversion Option
                optSameAsOriginal.Enabled = bEnable;
                optIphone.Enabled = bEnable;
                optAndroid.Enabled = bEnable;
                opt3gp.Enabled = bEnable;
                optPsp.Enabled = bEnable;
                optAvi.Enabled = bEnable;
                optMp3.Enabled = bEnable;

                //conversion video format 
                cmbConvFormatRes.Enabled = bEnable;
                lblResolution.Enabled = bEnable;
                lblConvertVideoFormat.Enabled = bEnable;
                //scheduler
                lblScheduleStatus.Enabled = bEnable;
                lnkChangeSchedule.Enabled = bEnable;
                lblSchedule.Enabled = bEnable;
                pbResIcon.Enabled = bEnable;
                pbSetSchedule.Enabled = bEnable;
                lblSchedule2.Enabled = bEnable;
                cmbScheduleType.Enabled = bEnable;
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("EnableDisableConversionControls", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// The menu opens at a point relative to the button: its left edge, 2 pixels below its
        /// bottom edge.
        /// </summary>
        private void btnTabSettings_Click(object sender, EventArgs e)
        {
            try
            {
                mnuOptionsContextMenu.Show(btnTabSettings, new Point(0, btnTabSettings.Height + 2));
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("btnTabSettings_Click", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Only a left click opens registration; other mouse buttons on the link are ignored.
        /// </summary>
        private void lnkRegisterNow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    ShowRegisterDialog();
                }
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("lnkRegisterNow_LinkClicked", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Calls the scheduler menu handler directly, with this form as sender, so the link and the
        /// menu item take the same path.
        /// </summary>
        private void lnkChangeSchedule_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (e.Button == MouseButtons.Left)
                {
                    mnuScheduler_Click(this, new EventArgs());
                }
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("lnkChangeSchedule_LinkClicked", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// CheckedChanged fires both when the tab is checked and when it is unchecked. On check,
        /// the list panel is raised and shown and the empty-list placeholder is rechecked. On
        /// uncheck, only the count label's image is reset to vid_count_bg.
        /// </summary>
        private void tabDownloadList_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (tabDownloadList.Checked)
                {
                    pDownloadList.BringToFront();
                    //show frame
                    pDownloadList.Visible = true;

                    //show empty video list frame
                    ShowHideEmptyVideoFrame();
                }
                else
                {
                    lblDownloadCount.Image = Resources.vid_count_bg;
                }
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("tabDownloadList_CheckedChanged", err.Message, "frmMain");
            }
        }
        /// <summary>
        /// Setting Checked raises tabDownloadList_CheckedChanged only when the value changes, so
        /// calling this while the tab is already checked does nothing.
        /// </summary>
        public void ShowDownloadList()
        {
            try
            {
                tabDownloadList.Checked = true;
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("ShowDownloadList", err.Message, "frmMain");
            }
        }
        /// <summary>
        /// Only the checking of this tab acts: it hides both the download list and the search
        /// result panels.
        /// </summary>
        private void tabAddUrl_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (tabAddUrl.Checked)
                {
                    //hide frame
                    pDownloadList.Visible = false;
                    pSearchResult.Visible = false;
                }
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("tabAddUrl_CheckedChanged", err.Message, "frmMain");
            }
        }

        private void lnkSettings2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ShowSettingsForm();
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("lnkSettings2_LinkClicked", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Result goes back to the search control through the ref flag. If StartDownload throws,
        /// the flag keeps the value the caller passed in.
        /// </summary>
        private void SearchResultControl_DownloadVideo(object sender, string sVideoUrl, ref Boolean bSuccess)
        {
            try
            {
                bSuccess = StartDownload(sVideoUrl, true);
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("SearchResultControl_DownloadVideo", err.Message, "frmMain");
            }
        }

        private void btnTabRegister_Click(object sender, EventArgs e)
        {
            try
            {
                ShowRegisterDialog();
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("btnTabRegister_Click", err.Message, "frmMain");
            }
        }

        private void lnkViewHistory_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ShowHistoryForm();
            }

            catch (Exception err)
            {
                Program.oErrorLog.Write("lnkViewHistory_LinkClicked", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// A modal background form owned by this window is shown first, then the About dialog opens
        /// modally over it. When the dialog closes, both forms are disposed and the main window is
        /// activated and raised again, so focus comes back here.
        /// </summary>
        private void ShowAbout()
        {
            try
            {
                frmModalBackground frmbg = new frmModalBackground();
                frmbg.Show(this);
                frmbg.BringToFront();

                frmAbout frm = new frmAbout();
                frm.ShowDialog(this);
                frm.Dispose();

                frmbg.Hide();
                frmbg.Dispose();
                Activate();
                BringToFront();
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("ShowAbout", err.Message, "frmMain");
            }
        }
        /// <summary>
        /// Process.Start hands Program.sHelpUrl to the shell's default handler. A failure, such as
        /// no handler being registered, is logged rather than shown.
        /// </summary>
        private void ShowHelp()
        {
            try
            {
                Process.Start(Program.sHelpUrl);
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("ShowHelp", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// These four handlers have no try block of their own, because ShowAbout and ShowHelp catch
        /// and log their own errors.
        /// </summary>
        private void lnlAbout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowAbout();
        }

        private void lnkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowHelp();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowAbout();
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Draws a one-pixel gray line (RGB 157,157,157) across the top edge of the separator, over
        /// its default painting.
        /// </summary>
        private void mnusettingseperator3_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Pen oPen = new Pen(new SolidBrush(Color.FromArgb(157, 157, 157)));
                e.Graphics.DrawLine(oPen, 0, 0, mnusettingseperator3.Width, 0);
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("mnusettingseperator3_Paint", err.Message, "frmMain");
            }
        }

        private void convertDownloadedVideoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                ShowConvertDialog();
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("convertDownloadedVideoToolStripMenuItem_Click", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// The link and the menu item above both open the same convert dialog.
        /// </summary>
        private void lnlConvert_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ShowConvertDialog();
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("lnlConvert_LinkClicked", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Clicking the count label switches to the download list through the tab's Checked
        /// property, which runs the same panel logic as clicking the tab.
        /// </summary>
        private void lblDownloadCount_Click(object sender, EventArgs e)
        {
            try
            {
                tabDownloadList.Checked = true;
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("lblDownloadCount_Click", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// An empty grid shows the placeholder panel and brings it to the front so it covers the
        /// grid. Any rows hide it again; the Visible test only skips a needless assignment.
        /// </summary>
        private void ShowHideEmptyVideoFrame()
        {
            try
            {
                if (gvDownloadList.RowCount == 0)
                {
                    pnlEmptyVideoList.Visible = true;
                    pnlEmptyVideoList.BringToFront();
                }
                else
                {
                    if (pnlEmptyVideoList.Visible == true)
                    {
                        pnlEmptyVideoList.Visible = false;
                    }
                }
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("ShowEmptyVideoFrame", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Switching to the add-URL tab hides the list panels through tabAddUrl_CheckedChanged.
        /// </summary>
        private void lnkListAddVideoUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                tabAddUrl.Checked = true;
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("lnkListAddVideoUrl_LinkClicked", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// The language menu opens just under the flag button, placed the same way as the settings
        /// menu.
        /// </summary>
        private void btnFlag_Click(object sender, EventArgs e)
        {
            try
            {
                mnuLanguage.Show(btnFlag, new Point(0, btnFlag.Height + 2));
            }
            catch (Exception err)
            {
                Program.oErrorLog.Write("btnFlag_Click", err.Message, "frmMain");
            }
        }

        /// <summary>
        /// Maps the clicked item's Name (not its text) to a culture code. An unmatched name falls
        /// back to "en". A sender that is not a ToolStripMenuItem makes the cast throw, and the
        /// catch rethrows it to the caller.
        /// </summary>
        private void mnuLanguageItem_Click(object sender, EventArgs e)
        {
            try
            {
                string sLangCode = "en";
                ToolStripMenuItem oChkLang = (ToolStripMenuItem)sender;
                if (oChkLang.Name == "mnuEnglish")
                {
                    sLangCode = "en";
                }
                else if (oChkLang.Name == "mnuDanish")
                {
                    sLangCode = "da";
                }
                else if (oChkLang.Name == "mnuDutch")
                {
                    sLangCode = "nl";
                }
                else if (oChkLang.Name == "mnuFinish")
                {
                    sLangCode = "fi";
                }
                else if (oChkLang.Name == "mnuFrench")
                {
                    sLangCode = "fr";
                }
                else if (oChkLang.Name == "mnuGerman")
                {
                    sLangCode = "de";
                }
                else if (oChkLang.Name == "mnuItalian")
                {
                    sLangCode = "it";
                }
                else if (oChkLang.Name == "mnuNorwegian")
                {
                    sLangCode = "no";
                }
                else if (oChkLang.Name == "mnuPortuguese")
                {
                    sLangCode = "pt";
                }
                else if (oChkLang.Name == "mnuSpanish")
                {
                    sLangCode = "es";
                }
                else if (oChkLang.Name == "mnuSwedish")
                {
                    sLangCode = "sv";
                }
                else if (oChkLang.Name == "mnuRussian")
                {
                    sLangCode = "ru";
                }
                else if (oChkLang.Name == "mnuJapanese")
                {
                    sLangCode = "ja";
                }
                else if (oChkLang.Name == "mnuChineseSimplified")
                {
                    sLangCode = "zh-CHS";
                }
                else if (oChkLang.Name == "mnuChineseTraditional")
                {
                    sLangCode = "zh-CHT";
                }
                else if (oChkLang.Name == "mnuHindi")
                {
                    sLangCode = "hi";
                }
                else if (oChkLang.Name == "mnuTurkish")
                {
                    sLangCode = "tr";
                }

                // Picking the language already in use does nothing: no save and no prompt.
                // Otherwise the code is saved first, so it is stored even if the user answers No
                // to the restart.
                if (sLangCode != Program.sLanguageCode)
                {
                    SaveLanguagueSettings(sLangCode);
                    if (MessageBox.Show(string.Format(Resources.Settings_RestartForLanguageChange, Program.sApplicationName), Program.sApplicationName, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The tray icon is disposed before the restart so it does not linger in
                        // the notification area. Application.Restart starts a new instance, and
                        // Environment.Exit then ends this process at once.
                        CloseNotifyIcon();
                        Application.Restart();
                        Environment.Exit(0);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the code as the "Language" value under HKCU\Software\ plus
        /// Program.sRegistrySubLocation, creating that subkey if missing. Software is opened
        /// writable so CreateSubKey can add it. Returns true only once the value is set; a logged
        /// exception or a null key gives false.
        /// </summary>
        private bool SaveLanguagueSettings(string sLangCode)
        {
            bool functionReturnValue = false;
            //Create registry keys
            RegistryKey MyRegistry = Registry.CurrentUser.OpenSubKey("Software", true);
            RegistryKey MyKey = null;
            RegistryKey MyOldKey = null;
            try
            {
                if ((MyRegistry != null))
                {
                    MyKey = MyRegistry.CreateSubKey(Program.sRegistrySubLocation);
                    if ((MyKey != null))
                    {
                        (MyKey).SetValue("Language", sLangCode);
                        functionReturnValue = true;
                    }
                }
            }
            catch (Exception err)
            {
                oErrorLog.Write("SaveSettings", err.Message);
            }
            finally
            {
                // The finally block closes each key that was opened, whether the write succeeded
                // or threw, and closes the subkey before its parent.
                if ((MyKey != null))
                {
                    (MyKey).Close();
                    MyKey = null;
                }
                if ((MyRegistry != null))
                {
                    MyRegistry.Close();
                    MyRegistry = null;
                }
                if ((MyOldKey != null))
                {
                    (MyOldKey).Close();
                    MyOldKey = null;
                }
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Restarts each downloader in oDownloadDict whose state is Downloading, Paused or Pending;
        /// others are left alone. Resume and the Downloading state are set before the download
        /// call. DoEvents lets the window repaint between starts. After the loop the window is
        /// shown and the download list tab selected.
        /// </summary>
        public void StartPendingDownloads()
        {
            try
            {
                foreach (VideoDownloader oDownloader in oDownloadDict.Values)
                {
                    if (oDownloader.DownloadState == VideoDownloader.enumDownloadState.Downloading || oDownloader.DownloadState == VideoDownloader.enumDownloadState.Paused || oDownloader.DownloadState == VideoDownloader.enumDownloadState.Pending)
                    {
                        oDownloader.Resume = true;
                        oDownloader.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                        Application.DoEvents();
                        // A downloader with a Videourl goes through DownloadVideo; one without it
                        // goes to StartFileDownload.
                        if (!string.IsNullOrEmpty(oDownloader.Videourl))
                        {
                            oDownloader.DownloadVideo();
                        }
                        else
                        {
                            oDownloader.StartFileDownload();
                        }
                    }

                }
                ShowMe();
                tabDownloadList.Checked = true;
            }
            catch (Exception err)
            {
                oErrorLog.Write("StartPendingDownloads", err.Message);
            }
        }

        /// <summary>
        /// Lowercases the local time zone's standard name and sets Program.sCurrentLocation to "in"
        /// when the name contains "india"; otherwise the location is left as it was. The timer is
        /// disabled at the end so the check runs once. An exception before that line leaves it
        /// enabled, so the check runs again on the next tick.
        /// </summary>
        private void tmrOffer_Tick(object sender, EventArgs e)
        {
            try
            {
                string gettimeZone = TimeZone.CurrentTimeZone.StandardName;

                if (!String.IsNullOrEmpty(gettimeZone))
                {
                    gettimeZone = gettimeZone.ToLower();
                }

                if (gettimeZone.Contains("india"))
                {
                    Program.sCurrentLocation = "in";
                }
                tmrOffer.Enabled = false;
            }
            catch (Exception err)
            {
                oErrorLog.Write("tmrOffer_Tick", err.Message);
            }

        }

        #region "---   Grid Actions   ---"
        /// <summary>
        /// Disposing the tray icon removes it from the notification area. mnuLanguageItem_Click
        /// calls this just before restarting.
        /// </summary>
        public void CloseNotifyIcon()
        {
            try
            {
                notifyIcon1.Dispose();
            }
            catch (Exception err)
            {
                oErrorLog.Write("CloseNotifyIcon", err.Message);
            }
        }
        /// <summary>
        /// Any check-box change recomputes the row colors and the action button state through
        /// EnableActionButtons.
        /// </summary>
        private void oCell_CheckedChanged(object sender)
        {
            try
            {
                EnableActionButtons();
            }
            catch (Exception err)
            {
                oErrorLog.Write("oCell_CheckedChanged", err.Message);
            }
        }
        /// <summary>
        /// Clicks on the header row come with RowIndex -1 and are ignored. EditedFormattedValue is
        /// read because during a content click the check box's Value is not yet committed, while
        /// the edited value already shows the new state. Column 0 is the check box. Column 8 is the
        /// status text, which works as a link when it holds the register or play wording.
        /// </summary>
        private void gvDownloadList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex != -1)
                {
                    if (e.ColumnIndex == 0)//colCheck
                    {
                        //if shift key is pressed
                        if ((ModifierKeys & Keys.Shift) == Keys.Shift)
                        {
                            // SelectAdjacentRows runs before the anchor moves, so it compares
                            // against the previously clicked row.
                            SelectAdjacentRows(e.RowIndex);
                        }
                        // The clicked row becomes the anchor for the next Shift-click, whether or
                        // not Shift was held.
                        nLastSelectedRowIndex = e.RowIndex;
                        EnableActionButtons();

                    }
                    else if (e.ColumnIndex == 8 && gvDownloadList.Rows[e.RowIndex].Cells[8].EditedFormattedValue != null)//colDownloadStatus
                    {
                        if (gvDownloadList.Rows[e.RowIndex].Cells[8].EditedFormattedValue.ToString() == Resources.Main_StatusCompleteDownloadRegister)
                        {
                            ShowRegisterDialog();
                        }
                        else if (gvDownloadList.Rows[e.RowIndex].Cells[8].EditedFormattedValue.ToString() == Resources.Main_PlayVideo)
                        {
                            string sGvID = gvDownloadList.Rows[e.RowIndex].Cells["Id"].Value.ToString();
                            if (oDownloadDict.ContainsKey(sGvID))
                            {
                                VideoDownloader oDownloader = oDownloadDict[sGvID];
                                // The file name is wrapped in double quotes so a path with spaces
                                // reaches PlayVideo as one argument.
                                Program.PlayVideo("\"" + oDownloader.FileName + "\"");
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                oErrorLog.Write("gvDownloadList_CellContentClick", err.Message);
            }
        }

        /// <summary>
        /// Fills a Shift range. It acts only when the anchor is set, still inside the grid, differs
        /// from the clicked row, and both rows now have the same check state. Every row strictly
        /// between them then gets that state. Example: anchor 2, click 6, both checked: start 2,
        /// end 6, 6 - 2 = 4 &gt; 1, start becomes 3, and rows 3, 4 and 5 are checked. Clicking 6
        /// then 2 swaps the ends and gives the same rows.
        /// </summary>
        private void SelectAdjacentRows(int nRowIndex)
        {
            try
            {
                if (nLastSelectedRowIndex != -1 && nLastSelectedRowIndex < gvDownloadList.RowCount && nLastSelectedRowIndex != nRowIndex)
                {
                    bool bLastCellChecked = false;
                    if (gvDownloadList.Rows[nLastSelectedRowIndex].Cells[0].EditedFormattedValue != null)
                    {
                        bLastCellChecked = Convert.ToBoolean(gvDownloadList.Rows[nLastSelectedRowIndex].Cells[0].EditedFormattedValue);
                    }
                    bool bCurCellChecked = false;
                    if (gvDownloadList.Rows[nRowIndex].Cells[0].EditedFormattedValue != null)
                    {
                        bCurCellChecked = Convert.ToBoolean(gvDownloadList.Rows[nRowIndex].Cells[0].EditedFormattedValue);
                    }
                    if (bLastCellChecked == bCurCellChecked)
                    {
                        int nStartIndex = nLastSelectedRowIndex;
                        int nEndIndex = nRowIndex;
                        // The ends are ordered so the loop always runs upward, whichever row was
                        // clicked first.
                        if (nLastSelectedRowIndex > nRowIndex)
                        {
                            nStartIndex = nRowIndex;
                            nEndIndex = nLastSelectedRowIndex;
                        }
                        // Rows next to each other (difference 1) have nothing between them, so
                        // nothing is changed.
                        if (nEndIndex - nStartIndex > 1)
                        {
                            nStartIndex = nStartIndex + 1;
                            for (int i = nStartIndex; i < nEndIndex; i++)
                            {
                                DataGridViewCheckBoxCell oCell = (DataGridViewCheckBoxCell)gvDownloadList.Rows[i].Cells["colCheck"];
                                oCell.Value = bCurCellChecked;
                                // Both the stored value and the editing value are set, so
                                // EnableActionButtons, which reads EditedFormattedValue, sees the
                                // new state right away.
                                oCell.EditingCellFormattedValue = bCurCellChecked;

                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                oErrorLog.Write("SelectAdjacentRows", err.Message);
            }
        }
        /// <summary>
        /// This function enable or disable a particular download button depending upon  selected row cell value (Download Status)
        /// </summary>
        private void EnableActionButtons()
        {
            try
            {
                // With no checked rows, nothing later in this method changes these four flags, so
                // all four stay disabled.
                bPauseResumeDisabled = bStopDisabled = bRemoveDisabled = bOpenFolderDisabled = true;
                VideoDownloader.enumDownloadState eDownloadState = VideoDownloader.enumDownloadState.NotStarted;
                bool bConvertVideo = false;
                bool bDownloading = false;
                bool bPaused = false;
                bool bCompleted = false;
                bool bError = false;
                bool bStopped = false;
                bool bConversionError = false;
                bool bConverStopped = false;
                bool bPending = false;
                bool bNotStarted = false;
                int nChecked = 0;
                eDownloadState = VideoDownloader.enumDownloadState.NotStarted;

                // The grid's built-in selection is cleared, so row colors come only from the check
                // and focus rules below.
                gvDownloadList.ClearSelection();

                for (int j = 0; j < gvDownloadList.Rows.Count; j++)
                {
                    bool bChecked = false;
                    if (gvDownloadList.Rows[j].Cells[0].EditedFormattedValue != null)
                    {
                        bChecked = Convert.ToBoolean(gvDownloadList.Rows[j].Cells[0].EditedFormattedValue);
                    }

                    //highlight the selected cells
                    if (bChecked)
                    {
                        gvDownloadList.Rows[j].DefaultCellStyle.BackColor = oGridBackColorSelected;
                        gvDownloadList.Rows[j].DefaultCellStyle.SelectionBackColor = oGridBackColorSelected;
                        gvDownloadList.Rows[j].DefaultCellStyle.ForeColor = oGridForeColorSelected;
                        gvDownloadList.Rows[j].DefaultCellStyle.SelectionForeColor = oGridForeColorSelected;
                        foreach (DataGridViewCell oCell in gvDownloadList.Rows[j].Cells)
                        {
                            oCell.Style.BackColor = oGridBackColorSelected;
                            oCell.Style.SelectionBackColor = oGridBackColorSelected;
                            // In the status column (index 8), the fore color is replaced only when
                            // it is one of the three theme colors, so a status color set elsewhere
                            // survives the highlight.
                            if (oCell.OwningColumn.Index != 8 || (oCell.Style.ForeColor == oGridForeColorSelected || oCell.Style.ForeColor == oGridForeColorFocus || oCell.Style.ForeColor == oGridForeColorNormal))
                            {
                                oCell.Style.ForeColor = oGridForeColorSelected;
                                oCell.Style.SelectionForeColor = oGridForeColorSelected;
                            }
                        }


                        // A checked row whose Id is not in oDownloadDict is still highlighted but
                        // is not counted, so it has no effect on the buttons.
                        string sGvID = gvDownloadList.Rows[j].Cells["Id"].Value.ToString();
                        if (oDownloadDict.ContainsKey(sGvID))
                        {
                            nChecked = nChecked + 1;
                            VideoDownloader oNewDownloader = oDownloadDict[sGvID];
                            // After the loop this holds the state of the last counted row. It is
                            // used as is only when exactly one row is counted.
                            eDownloadState = oNewDownloader.DownloadState;
                            switch (oNewDownloader.DownloadState)
                            {
                                case VideoDownloader.enumDownloadState.ConvertVideo:
                                    bConvertVideo = true;
                                    break;
                                case VideoDownloader.enumDownloadState.Downloading:
                                    bDownloading = true;
                                    break;
                                case VideoDownloader.enumDownloadState.Paused:
                                    bPaused = true;
                                    break;
                                case VideoDownloader.enumDownloadState.Completed:
                                    bCompleted = true;
                                    break;
                                case VideoDownloader.enumDownloadState.ErrorOccured:
                                    bError = true;
                                    break;
                                case VideoDownloader.enumDownloadState.Stopped:
                                    bStopped = true;
                                    break;
                                case VideoDownloader.enumDownloadState.ConversionError:
                                    bConversionError = true;
                                    break;
                                case VideoDownloader.enumDownloadState.ConversionStopped:
                                    bConverStopped = true;
                                    break;
                                case VideoDownloader.enumDownloadState.Pending:
                                    bPending = true;
                                    break;
                                case VideoDownloader.enumDownloadState.NotStarted:
                                default:
                                    bNotStarted = true;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // An unchecked row gets focus colors if it is the grid's current row and
                        // normal colors otherwise, with the same status-column rule as above.
                        Color oBackColor = oGridBackColorNormal;
                        Color oForeColor = oGridForeColorNormal;
                        if (gvDownloadList.CurrentRow.Index == j)
                        {
                            oBackColor = oGridBackColorFocus;
                            oForeColor = oGridForeColorFocus;
                        }

                        gvDownloadList.Rows[j].DefaultCellStyle.BackColor = oBackColor;
                        gvDownloadList.Rows[j].DefaultCellStyle.ForeColor = oForeColor;
                        gvDownloadList.Rows[j].DefaultCellStyle.SelectionBackColor = oBackColor;
                        gvDownloadList.Rows[j].DefaultCellStyle.SelectionForeColor = oForeColor;
                        foreach (DataGridViewCell oCell in gvDownloadList.Rows[j].Cells)
                        {
                            oCell.Style.BackColor = oBackColor;
                            oCell.Style.SelectionBackColor = oBackColor;

                            if (oCell.OwningColumn.Index != 8 || (oCell.Style.ForeColor == oGridForeColorSelected || oCell.Style.ForeColor == oGridForeColorFocus || oCell.Style.ForeColor == oGridForeColorNormal))
                            {
                                oCell.Style.ForeColor = oForeColor;
                                oCell.Style.SelectionForeColor = oForeColor;
                            }
                        }

                    }
                }
                // Zero counted rows skips SetButtonState entirely, and one uses that row's own
                // state. Several rows are merged as follows. Any Downloading row wins. Otherwise,
                // if all rows share one state, that state is used. For a mix, any Paused gives
                // Paused. Failing that, any Stopped, Pending, error or conversion-stopped row
                // gives Stopped. What is left, NotStarted or Completed, gives Completed. Example:
                // Completed plus ErrorOccured gives Stopped.
                if (nChecked == 1)
                {
                    SetButtonState(eDownloadState);
                }
                else if (nChecked > 1)
                {
                    //check the download state of the cell that is checked if more than one cell is checked
                    if (bDownloading)// if any of the checked items is in "Downloading" state dont have to check rest of the checked cells
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Downloading;
                    }
                    else if (bConvertVideo && (!bDownloading) && (!bPaused) && (!bCompleted) && (!bError) && (!bStopped) && (!bConversionError) && (!bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.ConvertVideo;
                    }
                    else if ((!bConvertVideo && !bDownloading) && bPaused && (!bCompleted) && (!bError) && (!bStopped) && (!bConversionError) && (!bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Paused;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused) && (bCompleted) && (!bError) && (!bStopped) && (!bConversionError) && (!bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Completed;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused && !bCompleted) && (bError) && (!bStopped) && (!bConversionError) && (!bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.ErrorOccured;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused && !bCompleted && !bError) && (bStopped) && (!bConversionError) && (!bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Stopped;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused && !bCompleted && !bError && !bStopped) && (bConversionError) && (!bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.ConversionError;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused && !bCompleted && !bError && !bStopped && !bConversionError) && (bConverStopped) && (!bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.ConversionStopped;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused && !bCompleted && !bError && !bStopped && !bConversionError && !bConverStopped) && (bPending) && (!bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Pending;
                    }
                    else if ((!bConvertVideo && !bDownloading && !bPaused && !bCompleted && !bError && !bStopped && !bConversionError && !bConverStopped && !bPending) && (bNotStarted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.NotStarted;
                    }
                    else if (bPaused)
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Paused;
                    }
                    else if ((bStopped) || (bPending) || (bError) || (bConversionError) || (bConverStopped))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Stopped;
                    }
                    else if ((bNotStarted) || (bCompleted))
                    {
                        eDownloadState = VideoDownloader.enumDownloadState.Completed;
                    }
                    SetButtonState(eDownloadState);
                }

            }
            catch (Exception err)
            {
                oErrorLog.Write("EnableActionButtons", err.Message);
            }

        }

        /// <summary>
        /// Clearing the selection each time the current cell moves keeps the grid's own selection
        /// colors from showing; the row event handlers below set the colors instead.
        /// </summary>
        private void gvDownloadList_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                gvDownloadList.ClearSelection();
            }
            catch (Exception err)
            {
                oErrorLog.Write("gvDownloadList_CurrentCellChanged", err.Message);
            }

        }

        /// <summary>
        /// Entering an unchecked row paints it in focus colors. A checked row keeps its selected
        /// colors. The status column keeps any non-theme fore color, as in EnableActionButtons.
        /// </summary>
        private void gvDownloadList_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex != -1)
                {
                    bool bChecked = false;
                    if (gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue != null)
                    {
                        bChecked = Convert.ToBoolean(gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
                    }
                    if (!bChecked)
                    {
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.BackColor = oGridBackColorFocus;
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor = oGridBackColorFocus;
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.ForeColor = oGridForeColorFocus;
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor = oGridForeColorFocus;
                        foreach (DataGridViewCell oCell in gvDownloadList.Rows[e.RowIndex].Cells)
                        {
                            oCell.Style.BackColor = oGridBackColorFocus;
                            oCell.Style.SelectionBackColor = oGridBackColorFocus;
                            if (oCell.OwningColumn.Index != 8 || (oCell.Style.ForeColor == oGridForeColorSelected || oCell.Style.ForeColor == oGridForeColorFocus || oCell.Style.ForeColor == oGridForeColorNormal))
                            {
                                oCell.Style.ForeColor = oGridForeColorFocus;
                                oCell.Style.SelectionForeColor = oGridForeColorFocus;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                oErrorLog.Write("gvDownloadList_RowEnter", err.Message);
            }
        }

        /// <summary>
        /// Leaving an unchecked row puts it back to normal colors, undoing RowEnter; a checked row
        /// stays highlighted.
        /// </summary>
        private void gvDownloadList_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex != -1)
                {
                    bool bChecked = false;
                    if (gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue != null)
                    {
                        bChecked = Convert.ToBoolean(gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
                    }
                    if (!bChecked)
                    {
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.BackColor = oGridBackColorNormal;
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.ForeColor = oGridForeColorNormal;
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.SelectionBackColor = oGridBackColorNormal;
                        gvDownloadList.Rows[e.RowIndex].DefaultCellStyle.SelectionForeColor = oGridForeColorNormal;
                        foreach (DataGridViewCell oCell in gvDownloadList.Rows[e.RowIndex].Cells)
                        {
                            oCell.Style.BackColor = oGridBackColorNormal;
                            oCell.Style.SelectionBackColor = oGridBackColorNormal;
                            if (oCell.OwningColumn.Index != 8 || (oCell.Style.ForeColor == oGridForeColorSelected || oCell.Style.ForeColor == oGridForeColorFocus || oCell.Style.ForeColor == oGridForeColorNormal))
                            {
                                oCell.Style.SelectionForeColor = oGridForeColorNormal;
                                oCell.Style.ForeColor = oGridForeColorNormal;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                oErrorLog.Write("gvDownloadList_RowEnter", err.Message);
            }
        }

        /// <summary>
        /// Double-clicking any cell except the check box flips the row's check by writing the
        /// inverse of its edited state to Value, then refreshes colors and buttons. Column 0 is
        /// left out because a click there already toggles the box. This path does not move the
        /// Shift-click anchor.
        /// </summary>
        private void gvDownloadList_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex != -1 && e.ColumnIndex != 0)
                {
                    bool bChecked = false;
                    if (gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue != null)
                    {
                        bChecked = Convert.ToBoolean(gvDownloadList.Rows[e.RowIndex].Cells[0].EditedFormattedValue);
                    }
                    gvDownloadList.Rows[e.RowIndex].Cells[0].Value = !bChecked;
                    EnableActionButtons();
                }
            }
            catch (Exception err)
            {
                oErrorLog.Write("gvDownloadList_CellDoubleClick", err.Message);
            }
        }

        #endregion
    }
}
