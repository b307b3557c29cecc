/*
 * Sets up the main download window once its designer controls exist. It fills shared lookup
 * tables, applies localized text from resources, builds the download grid's columns, restores the
 * previous session's list and saved schedules, and then adjusts images, fonts and tab geometry for
 * the chosen UI language. The fields declared here hold grid colors, per-schedule download and
 * task maps, and button-disabled flags that the rest of the partial class works with. Order
 * matters: controls must exist before any is touched, grid columns must exist before the saved
 * list is loaded, and tooltips that copy a control's text must follow that text's localization.
 * Everything after the logger setup runs in one try block, so a failure skips all remaining steps
 * and only the exception message is logged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Media;
using System.Runtime;
using System.Security.Permissions;
using System.ServiceProcess;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace VideoGrabber
{
  public partial class frmMain : Form
  {
    #region Global Variables
    /// <summary>
    /// Logger for this form. Its class name and logging switch are set before the try block, so the
    /// catch at the end of the constructor can write through it whatever step fails.
    /// </summary>
    cErrorLog oErrorLog = new cErrorLog();

    /// <summary>
    /// Row colors for the grid's three visual states: normal, focused and selected. All six start
    /// as Color.Empty and get real values in the constructor. The normal pair is copied from the
    /// grid's default row style, and the other two pairs are fixed colors.
    /// </summary>
    Color oGridBackColorNormal = Color.Empty;
    Color oGridForeColorNormal = Color.Empty;

    Color oGridBackColorFocus = Color.Empty;
    Color oGridForeColorFocus = Color.Empty;

    Color oGridBackColorSelected = Color.Empty;
    Color oGridForeColorSelected = Color.Empty;
    /// <summary>
    /// Images keyed by a path string. The field is public, so code outside this form can read or
    /// add entries as well.
    /// </summary>
    public Dictionary<string, Image> oDictPathWiseImage = new Dictionary<string, Image>();
    /// <summary>
    /// Download lists grouped under a string key, next to a map from a schedule id string to its
    /// Task Scheduler definition.
    /// </summary>
    Dictionary<string, List<VideoDownloader>> oScheduleWiseDownloads = new Dictionary<string, List<VideoDownloader>>();

    Dictionary<string, TaskDefinition> oScheduleIdWiseSchedule = new Dictionary<string, TaskDefinition>();

    /// <summary>
    /// All four flags start true, so pause/resume, stop, remove and open-folder begin marked as
    /// disabled when the form is created.
    /// </summary>
    bool bPauseResumeDisabled = true;
    bool bStopDisabled = true;
    bool bRemoveDisabled = true;
    bool bOpenFolderDisabled = true;
    int nSafelimitForDownload = 50;
    /// <summary>
    /// -1 is never a valid DataGridView row index, so this value means no row has been recorded as
    /// selected yet.
    /// </summary>
    int nLastSelectedRowIndex = -1;

    /// <summary>
    /// Runs its setup steps in a fixed order. A later step often reads what an earlier one set,
    /// such as text copied into tooltips or columns used by the list loader.
    /// </summary>
    public frmMain()
    {
      // Must come first, because every later line reads or writes designer-created controls, and
      // those exist only after this call.
      InitializeComponent();
      this.oRecommendUrlList = new List<string>();
      // The class name tags each log entry. The disable switch comes from Program, so this form
      // follows the app-wide logging setting.
      this.oErrorLog.ClassName = "frmMain";
      this.oErrorLog.DisableLogging = Program.DisableLogging;
      try
      {
        // First step inside the try. If it throws, the catch logs the message and none of the
        // grid, language or schedule setup below runs.
        this.StartGetLocation();

        // Read after InitializeComponent, so the normal colors reflect whatever the designer set
        // on the grid's default row style.
        this.oGridBackColorNormal = this.gvDownloadList.RowsDefaultCellStyle.BackColor;
        this.oGridForeColorNormal = this.gvDownloadList.RowsDefaultCellStyle.ForeColor;

        this.oGridBackColorFocus = Color.AliceBlue;
        this.oGridForeColorFocus = Color.Black;

        // Selected rows use light blue RGB(188, 222, 255) with black text. This stays distinct
        // from the AliceBlue used for the focused state.
        this.oGridBackColorSelected = Color.FromArgb(188, 222, 255);
        this.oGridForeColorSelected = Color.Black;

        // The window and taskbar icon come from the embedded resource instead of the designer.
        this.Icon = Properties.Resources.Vg;

        // Keys 0, 1 and 2 map to the localized labels for no schedule, a one-time schedule and a
        // daily schedule. The integer key is what the combo box reports as its selected value.
        Program.oScheduleTypeDict.Add(0, Properties.Resources.Schedule_None);
        Program.oScheduleTypeDict.Add(1, Properties.Resources.Schedule_Once);
        Program.oScheduleTypeDict.Add(2, Properties.Resources.Schedule_Daily);

        // DisplayMember and ValueMember are set before DataSource, so the binding uses each
        // entry's Value as the shown text and its Key as the value from the start. SelectedIndex 0
        // then selects the first bound entry.
        this.cmbScheduleType.DisplayMember = "Value";
        this.cmbScheduleType.ValueMember = "Key";
        this.cmbScheduleType.DataSource = new BindingSource(Program.oScheduleTypeDict, null);
        this.cmbScheduleType.SelectedIndex = 0;

        //Initializing Multi language
        this.aboutToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_aboutToolStripMenuItemText;
        this.btnConvertVideo.Text = VideoGrabber.Properties.Resources.Main_btnConvertVideoText;
        this.btnDownload.Text = VideoGrabber.Properties.Resources.Main_btnDownloadText;
        this.btnOpenFolder.Text = VideoGrabber.Properties.Resources.Main_btnOpenFolderText;
        this.btnPasteUrl.Text = VideoGrabber.Properties.Resources.Main_btnPasteUrlText;
        this.btnTabRegister.Text = VideoGrabber.Properties.Resources.Main_btnTabRegisterText;
        this.btnTabSettings.Text = VideoGrabber.Properties.Resources.Main_btnTabSettingsText;
        this.checkForUpdateToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_checkForUpdateToolStripMenuItemText;
        this.chkAutoPasteUrl.Text = VideoGrabber.Properties.Resources.Main_chkAutoPasteUrlText;
        this.convertDownloadedVideoToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_convertDownloadedVideoToolStripMenuItemText;
        this.exitToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_exitToolStripMenuItemText;
        this.helpToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_helpToolStripMenuItemText;
        this.mnuWebsite.Text = VideoGrabber.Properties.Resources.Main_Website;
        this.label1.Text = VideoGrabber.Properties.Resources.Main_label1Text;
        // Chained assignment: label18 and lblVideoQualityUnreg get the same resource string.
        this.label18.Text = this.lblVideoQualityUnreg.Text = VideoGrabber.Properties.Resources.Main_label18Text;
        this.label3.Text = VideoGrabber.Properties.Resources.Main_label3Text;
        this.lblConvertVideoFormat.Text = VideoGrabber.Properties.Resources.Main_lblConvertVideoFormatText;
        this.lblMaxActiveDownloadLimit.Text = VideoGrabber.Properties.Resources.Main_lblMaxActiveDownloadLimitText;
        this.lblMaxActiveDownloadLimitTrial.Text = VideoGrabber.Properties.Resources.Main_lblMaxActiveDownloadLimitTrialText;
        this.lblResolution.Text = VideoGrabber.Properties.Resources.Main_lblResolutionText;
        this.lblSchedule.Text = VideoGrabber.Properties.Resources.Main_lblScheduleText;
        // lblSchedule and lblSchedule2 share one resource string, as do lnkRegisterNow and
        // btnTopRegisterNow.
        this.lblSchedule2.Text = VideoGrabber.Properties.Resources.Main_lblScheduleText;
        this.lblScheduleStatus.Text = VideoGrabber.Properties.Resources.Main_lblScheduleStatusText;
        // This text is overwritten further down by the formatted history count. The value set here
        // only stays visible if the constructor fails before that step.
        this.lblVideoHistoryCount.Text = VideoGrabber.Properties.Resources.Main_lblVideoHistoryCountText;
        this.linkLabel1.Text = VideoGrabber.Properties.Resources.Main_linkLabel1Text;
        this.lnkChangeSchedule.Text = VideoGrabber.Properties.Resources.Main_lnkChangeScheduleText;
        this.lnkHelp.Text = VideoGrabber.Properties.Resources.Main_lnkHelpText;
        this.lnkRegisterNow.Text = VideoGrabber.Properties.Resources.Main_lnkRegisterNowText;
        this.btnTopRegisterNow.Text = VideoGrabber.Properties.Resources.Main_lnkRegisterNowText;
        this.lnkRegisterNow2.Text = VideoGrabber.Properties.Resources.Main_lnkRegisterNow2Text;
        this.lnkSettings2.Text = VideoGrabber.Properties.Resources.Main_lnkSettings2Text;
        this.lnkViewHistory.Text = VideoGrabber.Properties.Resources.Main_lnkViewHistoryText;
        this.lnlAbout.Text = VideoGrabber.Properties.Resources.Main_lnlAboutText;
        this.lnlConvert.Text = VideoGrabber.Properties.Resources.Main_lnlConvertText;
        this.mnuCheckForUpdate.Text = VideoGrabber.Properties.Resources.Main_mnuCheckForUpdateText;
        this.mnuHistory.Text = VideoGrabber.Properties.Resources.Main_mnuHistoryText;
        this.mnuScheduler.Text = VideoGrabber.Properties.Resources.Main_mnuSchedulerText;
        this.mnuSettings.Text = VideoGrabber.Properties.Resources.Main_mnuSettingsText;
        this.notifyIcon1.Text = VideoGrabber.Properties.Resources.Main_notifyIcon1Text;
        this.opt3gp.Text = VideoGrabber.Properties.Resources.Main_opt3gpText;
        this.optAndroid.Text = VideoGrabber.Properties.Resources.Main_optAndroidText;
        this.optAvi.Text = VideoGrabber.Properties.Resources.Main_optAviText;
        this.optIphone.Text = VideoGrabber.Properties.Resources.Main_optIphoneText;
        this.optMp3.Text = VideoGrabber.Properties.Resources.Main_optMp3Text;
        this.optPsp.Text = VideoGrabber.Properties.Resources.Main_optPspText;
        this.lblBestAvailable.Text = VideoGrabber.Properties.Resources.Settings_BestAvailable;
        // The 8K, 4K and 1440 labels read the Main_Quality* resources, while the other quality
        // labels read the Main_optQ* resources.
        this.lbl8K.Text = Properties.Resources.Main_QualityHD4320;
        this.lbl4k.Text = Properties.Resources.Main_QualityHD2160;
        this.lblHd1080.Text = VideoGrabber.Properties.Resources.Main_optQHd1080Text;
        this.lblHD720.Text = VideoGrabber.Properties.Resources.Main_optQHD720Text;
        this.lblHighRes.Text =Properties.Resources.Main_QualityHD1440;
        this.lblLarge.Text = VideoGrabber.Properties.Resources.Main_optQLargeText;
        this.lblMedium.Text = VideoGrabber.Properties.Resources.Main_optQMediumText;
        this.lblSmall.Text = VideoGrabber.Properties.Resources.Main_optQSmallText;
        this.optSameAsOriginal.Text = VideoGrabber.Properties.Resources.Main_optSameAsOriginalText;
        this.registerToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_registerToolStripMenuItemText;
        this.showMeToolStripMenuItem.Text = VideoGrabber.Properties.Resources.Main_showMeToolStripMenuItemText;
        this.tabAddUrl.Text = this.lnkListAddVideoUrl.Text = VideoGrabber.Properties.Resources.Main_tabAddUrlText;
        this.tabDownloadList.Text = VideoGrabber.Properties.Resources.Main_tabDownloadListText;
        this.lblStartDate.Text = Properties.Resources.Schedule_Startdate;
        this.lblStartTime.Text = Properties.Resources.Schedule_starttime;
        
        // Texts for the grid's context menu, including the select-by-status submenu entries for
        // completed, downloading, pending, error, paused and stopped rows.
        this.mnuGridSelectAll.Text = Properties.Resources.Main_SelectAll;
        this.mnuGridClear.Text = Properties.Resources.Main_ClearSelection;
        this.mnuGridSelect.Text = Properties.Resources.Main_Select;
        this.mnuGridSelectCompleted.Text = Properties.Resources.Main_SelectCompleted;
        this.mnuGridSelectDownloading.Text = Properties.Resources.Main_StatusDownloadProgress;
        this.mnuGridSelectedPending.Text = Properties.Resources.Main_Pending;
        this.mnuGridSelectError.Text = Properties.Resources.Main_Error;
        this.mnuGridSelectPaused.Text = Properties.Resources.Main_StatusDownloadPaused;
        this.mnuGridSelectStopped.Text = Properties.Resources.Main_Stopped;
        this.mnuGridStop.Text = Properties.Resources.Main_Stop;
        // Joins two localized words with " / " into one label, because a single menu item covers
        // both starting and resuming.
        this.mnuGridPlayPause.Text = Properties.Resources.Main_Start+" / "+ Properties.Resources.Main_Resume;
        this.mnuGridRemove.Text = Properties.Resources.Main_Remove;

        // These three buttons get dedicated tooltip resources instead of copying their own text.
        this.toolTip1.SetToolTip(this.btnPauseResume, Properties.Resources.Main_btnPauseResumeToolTip);
        this.toolTip1.SetToolTip(this.btnRemove, Properties.Resources.Main_btnRemoveToolTip);
        this.toolTip1.SetToolTip(this.btnStop, Properties.Resources.Main_btnStopToolTip);
        // Copies the checkbox's already-localized text into its tooltip, so this line must stay
        // after that text assignment.
        this.toolTip1.SetToolTip(this.chkAutoPasteUrl, this.chkAutoPasteUrl.Text);

        // Maps the short resolution keys (8k, 4k, highres, hd1080, hd720, large, medium, small) to
        // localized display names. The map is rebuilt each time a form is constructed.
        this.oResolutionValue = new Dictionary<string, string>();
        this.oResolutionValue.Add("8k", VideoGrabber.Properties.Resources.Main_QualityHD4320);
        this.oResolutionValue.Add("4k", VideoGrabber.Properties.Resources.Main_QualityHD2160);
        this.oResolutionValue.Add("highres", VideoGrabber.Properties.Resources.Main_QualityHighRes);
        this.oResolutionValue.Add("hd1080", VideoGrabber.Properties.Resources.Main_QualityHD1080);
        this.oResolutionValue.Add("hd720", VideoGrabber.Properties.Resources.Main_QualityHD720);
        this.oResolutionValue.Add("large", VideoGrabber.Properties.Resources.Main_QualityLarge);
        this.oResolutionValue.Add("medium", VideoGrabber.Properties.Resources.Main_QualityMedium);
        this.oResolutionValue.Add("small", VideoGrabber.Properties.Resources.Main_QualitySmall);

        // Active downloads sit in a string-keyed map, with a separate list for finished ones.
        // Converters follow the same pattern of an active map plus a completed list.
        this.oDownloadDict = new Dictionary<string, VideoDownloader>();
        this.oCompleteList = new List<VideoDownloader>();

        this.oDictConvertorList = new Dictionary<string, cVideoConvertor>();
        this.oConversionCompleteList = new List<cVideoConvertor>();

        // The check column uses a custom header cell. Toggling the header's checkbox raises
        // CheckedChanged, which is wired to oCell_CheckedChanged on this form.
        DataGridViewCheckBoxColumn chkColumn = new DataGridViewCheckBoxColumn();
        DataGridViewHeaderCheckBoxCell HeaderCell = new DataGridViewHeaderCheckBoxCell();
        HeaderCell.CheckedChanged += new DataGridViewHeaderCheckBoxCell.delCheckedChanged(this.oCell_CheckedChanged);
        chkColumn.HeaderCell = HeaderCell;
        chkColumn.Name = "colCheck";
        chkColumn.HeaderText = "";
        // Columns are added in a fixed order, which fixes their indices: 0 colCheck, 1 VideoUrl, 2
        // Quality, 3 VideoTitle, 4 ImagePath, 5 nSize, 6 Downloaded, 7 Progress, 8 Status, 9 Id.
        // The Hindi branch sets header fonts by these numbers, so reordering these calls changes
        // which headers it resizes.
        this.gvDownloadList.Columns.Add(chkColumn);
        this.gvDownloadList.Columns.Add("VideoUrl", Properties.Resources.History_colVideoUrl);
        this.gvDownloadList.Columns.Add("Quality", Properties.Resources.History_colQuality);
        this.gvDownloadList.Columns.Add("VideoTitle", Properties.Resources.History_colVideoTitle);
        // This header is a literal instead of a resource. The column is hidden below, so the text
        // is never displayed.
        this.gvDownloadList.Columns.Add("ImagePath", "Image Path");
        this.gvDownloadList.Columns.Add("nSize", Properties.Resources.History_colSize);
        this.gvDownloadList.Columns.Add("Downloaded", Properties.Resources.History_colDownloaded);
        this.gvDownloadList.Columns.Add("Progress", Properties.Resources.History_colProgress);
        this.gvDownloadList.Columns.Add("Status", Properties.Resources.History_colStatus);
        this.gvDownloadList.Columns.Add("Id", Properties.Resources.History_colId);

        // These five columns stay in the grid but are hidden. Each row can carry its URL, id,
        // image path, quality and downloaded amount by column name without showing them.
        this.gvDownloadList.Columns["VideoUrl"].Visible = false;
        this.gvDownloadList.Columns["Id"].Visible = false;
        this.gvDownloadList.Columns["ImagePath"].Visible = false;
        this.gvDownloadList.Columns["Quality"].Visible = false;
        this.gvDownloadList.Columns["Downloaded"].Visible = false;

        // Widths are in pixels. The title gets the widest fixed slot, and the check column is kept
        // at 30 px with auto-sizing switched off.
        this.gvDownloadList.Columns["VideoTitle"].Width = 335;
        this.gvDownloadList.Columns["colCheck"].Width = 30;

        this.gvDownloadList.Columns["colCheck"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

        // Every column except colCheck is read-only, so the checkbox is the only cell a user can
        // edit.
        this.gvDownloadList.Columns["VideoUrl"].ReadOnly = true;
        this.gvDownloadList.Columns["Quality"].ReadOnly = true;
        this.gvDownloadList.Columns["VideoTitle"].ReadOnly = true;
        this.gvDownloadList.Columns["ImagePath"].ReadOnly = true;
        this.gvDownloadList.Columns["nSize"].ReadOnly = true;
        this.gvDownloadList.Columns["Downloaded"].ReadOnly = true;
        this.gvDownloadList.Columns["Progress"].ReadOnly = true;
        this.gvDownloadList.Columns["Status"].ReadOnly = true;
        this.gvDownloadList.Columns["Id"].ReadOnly = true;

        this.gvDownloadList.Columns["nSize"].Width = 80;
        this.gvDownloadList.Columns["Downloaded"].Width = 70;
        this.gvDownloadList.Columns["Progress"].Width = 140;
        this.gvDownloadList.Columns["Status"].Width = 150;

        // Setting AutoSizeMode to None lets the widths given above stick regardless of the grid's
        // own auto-size setting. Progress gets a width but keeps its inherited mode.
        this.gvDownloadList.Columns["nSize"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
        this.gvDownloadList.Columns["Downloaded"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
        this.gvDownloadList.Columns["Status"].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;

        // The grid's built-in selection colors match the focus pair set above: AliceBlue
        // background, black text.
        this.gvDownloadList.DefaultCellStyle.SelectionBackColor = Color.AliceBlue;
        this.gvDownloadList.DefaultCellStyle.SelectionForeColor = Color.Black;

        // The check column and the progress column cannot be resized by dragging their header
        // borders.
        this.gvDownloadList.Columns["colCheck"].Resizable = DataGridViewTriState.False;
        this.gvDownloadList.Columns["Progress"].Resizable = DataGridViewTriState.False;
        //Once the downloader list is initiated, and all the columns are created and changed so that our application works properly
        //We call the load current list to load the lists which have been initiated in the last session.
        this.LoadCurrentList();

        //We will load all the schedule and its downloads from registry here.
        this.LoadVideoScheduleFromRegistry();

        // Replaces the placeholder text with Program.nHistoryCount formatted into the
        // Main_VideoHistory template. A count of 12, for example, fills the template's placeholder
        // with 12.
        this.lblVideoHistoryCount.Text = String.Format(VideoGrabber.Properties.Resources.Main_VideoHistory, Program.nHistoryCount);

        // Shows Application.ProductVersion, the assembly's product version, through the version
        // resource template.
        this.lblVersion.Text = String.Format(VideoGrabber.Properties.Resources.Main_VersionString, Application.ProductVersion);

        // The form registers itself on Program only after the grid, lists and saved schedules are
        // in place. If any earlier step throws, the catch skips this line and the constructor does
        // not set Program.oFrmMain.
        Program.oFrmMain = this;

        BorderSettings oSettings = new BorderSettings();
        oSettings.BottomBorderColor = Color.FromArgb(69, 131, 234);
        oSettings.LeftBorderColor = Color.FromArgb(69, 131, 234);
        oSettings.RightBorderColor = Color.FromArgb(69, 131, 234);
        oSettings.TopBorderColor = Color.FromArgb(69, 131, 234);

        oSettings.BottomBorderWidth = 1;
        oSettings.LeftBorderWidth = 1;
        oSettings.RightBorderWidth = 1;
        oSettings.TopBorderWidth = 1;

        ImageSettings oImageSettings = new ImageSettings();

        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = Properties.Resources.search_icon;
        oImageSettings.ImageTop = 8;
        oImageSettings.ImageLeft = 23;

        oImageSettings = new ImageSettings();
        // For each top tab, ImageTop and ImageLeft give the image's offset inside the control. All
        // three tabs (add URL, download list, register) use the same 6, 9 placement.
        oImageSettings.ImageNormal = Properties.Resources.add_video_url_h;
        oImageSettings.ImageDown = Properties.Resources.add_video_url_n;
        oImageSettings.ImageTop = 6;
        oImageSettings.ImageLeft = 9;
        this.tabAddUrl.AdvancedImageSettings.Add(oImageSettings);

        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = Properties.Resources.download_url_h;
        oImageSettings.ImageDown = Properties.Resources.download_url_n;
        oImageSettings.ImageTop = 6;
        oImageSettings.ImageLeft = 9;
        this.tabDownloadList.AdvancedImageSettings.Add(oImageSettings);

        oImageSettings = new ImageSettings();
        // The settings tab shows a down arrow near its right side, at left 76 and top 13.
        oImageSettings.ImageNormal = Properties.Resources.down_arrow;
        oImageSettings.ImageTop = 13;
        oImageSettings.ImageLeft = 76;
        this.btnTabSettings.AdvancedImageSettings.Add(oImageSettings);

        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = Properties.Resources.open_folder;
        oImageSettings.ImageTop = 0;
        oImageSettings.ImageLeft = 3;
        // The open-folder button is the only control here that is given a separate disabled image.
        oImageSettings.ImageDisabled = Properties.Resources.open_folder_dis;
        this.btnOpenFolder.AdvancedImageSettings.Add(oImageSettings);


        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = Properties.Resources.register_tab_icon;
        oImageSettings.ImageTop = 6;
        oImageSettings.ImageLeft = 9;
        this.btnTabRegister.AdvancedImageSettings.Add(oImageSettings);

        //Important code for movign the button text to center (not horizontally) just vertically when there is imagesettings
        int nExtraLength = 35;
        // MeasureString returns the width the localized text needs in the button's current font.
        // The loop below compares that width, plus the reserved 35 px, against the button's width.
        SizeF oStringSize = this.btnDownload.CreateGraphics().MeasureString(this.btnDownload.Text, this.btnDownload.Font);
        //We are actually setting the height of the button
        //As we have the string size, we will compare that with the length of the button, if the length of the string is greater than the
        //size of the button, then we will reduce the size of the font (this just applies in the case of Button 'Download')
        while ((oStringSize.Width + nExtraLength) > this.btnDownload.Width)
        {
          //If the button text is not fit to the button code then we will reduce the font size
          this.btnDownload.Font = new Font(this.btnDownload.Font.FontFamily, this.btnDownload.Font.Size - 1, this.btnDownload.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          oStringSize = this.btnDownload.CreateGraphics().MeasureString(this.btnDownload.Text, this.btnDownload.Font);
        }
        //We are calculating how much space is free for free space to the right.
        int nRightSpace = this.btnDownload.Width - Convert.ToInt32(oStringSize.Width + nExtraLength);
        //If nRightSpace is greater than Zero, then we will divide it by two and make a left margin.
        //Otherwise we will make the left margin as Zero, which means no free space in the left.
        if (nRightSpace > 0)
        {
          // Integer division drops the remainder: 15 becomes 7, and a leftover of 1 becomes 0,
          // which leaves the icon flush left.
          nRightSpace = nRightSpace / 2;
        }
        else if (nRightSpace < 0)
        {
          nRightSpace = 0;
        }

        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = Properties.Resources.download_icon;
        oImageSettings.ImageTop = 9;
        oImageSettings.ImageLeft = nRightSpace;
        this.btnDownload.AdvancedImageSettings.Add(oImageSettings);
        // Text starts at the icon offset plus the reserved 35 px, so it begins after the icon even
        // when the font was shrunk.
        this.btnDownload.TextLeft = nRightSpace + nExtraLength;

        oImageSettings = new ImageSettings();
        // The flag button carries three images. The border and the down arrow are added here, and
        // the chosen language's flag is added after the language checks below.
        oImageSettings.ImageNormal = Properties.Resources.flag_border;
        oImageSettings.ImageTop = 6;
        oImageSettings.ImageLeft = 0;
        this.btnFlag.AdvancedImageSettings.Add(oImageSettings);

        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = Properties.Resources.down_arrow;
        oImageSettings.ImageTop = 12;
        oImageSettings.ImageLeft = 31;
        this.btnFlag.AdvancedImageSettings.Add(oImageSettings);

        // These tooltips repeat each control's already-localized text, so they must stay after the
        // text assignments above.
        this.toolTip1.SetToolTip(this.btnTabSettings, this.btnTabSettings.Text);
        this.toolTip1.SetToolTip(this.btnDownload, this.btnDownload.Text);
        this.toolTip1.SetToolTip(this.lnlConvert, this.lnlConvert.Text);
        this.toolTip1.SetToolTip(this.lblResolution, this.lblResolution.Text);
        
        //Finding out what is the langauge code, adjusting the layout for it
        //and showing the correct flag of user selected language  
        Bitmap oFlagImage = Properties.Resources.flag_en;
        // Codes are compared with exact, case-sensitive string equality. For example, "zh-chs"
        // would not match the "zh-CHS" branch and would fall through to the English defaults.
        if (Program.sLanguageCode == "en")
        { this.btnTabSettings.TextLeft = 20; oFlagImage = Properties.Resources.flag_en; }
        else if (Program.sLanguageCode == "da")
        { oFlagImage = Properties.Resources.flag_da; }
        else if (Program.sLanguageCode == "nl")
        { oFlagImage = Properties.Resources.flag_nl; }
        else if (Program.sLanguageCode == "fi")
        { oFlagImage = Properties.Resources.flag_fi; }
        else if (Program.sLanguageCode == "fr")
        {
          oFlagImage = Properties.Resources.flag_fr;

          // Tabs are laid out as a chain: each tab's Left is the previous tab's Left plus its
          // Width. The count label sits 21 px in from the download tab's right edge. With
          // tabAddUrl at Left 10 and width 180, tabDownloadList moves to 190, its width of 150
          // puts btnTabRegister at 340, and lblDownloadCount goes to 190 + 150 - 21 = 319.
          this.tabAddUrl.Width = 180;
          this.tabAddUrl.TextWidth = 150;

          this.tabDownloadList.Left = this.tabAddUrl.Left + this.tabAddUrl.Width;
          this.tabDownloadList.Width = 150;           //150  as original(English)
          this.tabDownloadList.TextWidth = 120;

          // Widths must be assigned before the next Left is computed from them. Otherwise the
          // register tab and the count label would be placed using the old widths.
          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.btnTabRegister.Width = 220;
          this.btnTabRegister.TextWidth = 190;

          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;
        }
        else if (Program.sLanguageCode == "de")
        {
          // German changes only the settings tab font, to 11 px, and narrows the register tab to
          // 153 px. The other tabs keep their designer positions.
          this.btnTabSettings.Font = new Font(this.btnTabSettings.Font.FontFamily, 11, this.btnTabSettings.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          oFlagImage = Properties.Resources.flag_de;
          this.btnTabRegister.Width = 153;
          this.btnTabRegister.TextWidth = 120;
        }
        else if (Program.sLanguageCode == "it")
        { oFlagImage = Properties.Resources.flag_it; }
        else if (Program.sLanguageCode == "no")
        {
          oFlagImage = Properties.Resources.flag_no;

          // Only the first tab widens here. The download tab keeps its width but moves right, and
          // the register tab and count label follow it through the same chain.
          this.tabAddUrl.Width = 160;
          this.tabAddUrl.TextWidth = 127;

          this.tabDownloadList.Left = this.tabAddUrl.Left + this.tabAddUrl.Width;
          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;
        }
        else if (Program.sLanguageCode == "pt")
        {
          oFlagImage = Properties.Resources.flag_ptpt;
          // The first tab keeps its width and position, so tabDownloadList stays where it is and
          // only grows to 160 px. The register tab and count label shift right by the difference.
          this.tabDownloadList.Width = 160;
          this.tabDownloadList.TextWidth = 127;
          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;
        }
        else if (Program.sLanguageCode == "es")
        {
          // Same chain as the French layout, but with a 160 px download tab and text width 127.
          oFlagImage = Properties.Resources.flag_es;
          this.tabAddUrl.Width = 180;
          this.tabAddUrl.TextWidth = 150;

          this.tabDownloadList.Left = this.tabAddUrl.Left + this.tabAddUrl.Width;
          this.tabDownloadList.Width = 160;           //150  as original(English)
          this.tabDownloadList.TextWidth = 127;

          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;
        }
        else if (Program.sLanguageCode == "sv")
        {
          // Same adjustment as the Norwegian branch: a 160 px first tab, with the later tabs and
          // count label moved right to follow it.
          oFlagImage = Properties.Resources.flag_sv;
          this.tabAddUrl.Width = 160;
          this.tabAddUrl.TextWidth = 127;

          this.tabDownloadList.Left = this.tabAddUrl.Left + this.tabAddUrl.Width;
          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;

        }
        else if (Program.sLanguageCode == "ru")
        {
          // Russian shrinks the open-folder button font to 11 px and the second register link to
          // 10 px.
          this.btnOpenFolder.Font = new Font(this.btnOpenFolder.Font.FontFamily, 11, this.btnOpenFolder.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkRegisterNow2.Font = new Font(this.lnkRegisterNow2.Font.FontFamily, 10, this.lnkRegisterNow2.Font.Style, System.Drawing.GraphicsUnit.Pixel);


          // Each quality label takes the font family and style of its matching radio button at 12
          // px. For example, lbl8K follows optQ8K and lblHd1080 follows optQHd1080.
          this.lblBestAvailable.Font = new Font(this.optQBestAvailable.Font.FontFamily, 12, this.optQBestAvailable.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lbl8K.Font = new Font(this.optQ8K.Font.FontFamily, 12, this.optQ8K.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lbl4k.Font = new Font(this.optQ4K.Font.FontFamily, 12, this.optQ4K.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblHd1080.Font = new Font(this.optQHd1080.Font.FontFamily, 12, this.optQHd1080.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblHD720.Font = new Font(this.optQHD720.Font.FontFamily, 12, this.optQHD720.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblHighRes.Font = new Font(this.optQHighRes.Font.FontFamily, 12, this.optQHighRes.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblLarge.Font = new Font(this.optQLarge.Font.FontFamily, 12, this.optQLarge.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblMedium.Font = new Font(this.optQMedium.Font.FontFamily, 12, this.optQMedium.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblSmall.Font = new Font(this.optQSmall.Font.FontFamily, 12, this.optQSmall.Font.Style, System.Drawing.GraphicsUnit.Pixel);


          oFlagImage = Properties.Resources.flag_ru;
          this.tabAddUrl.Width = 220;
          this.tabAddUrl.TextWidth = 190;

          // Same chain as the French layout, with a wider 220 px first tab and a 150 px download
          // tab.
          this.tabDownloadList.Left = this.tabAddUrl.Left + this.tabAddUrl.Width;
          this.tabDownloadList.Width = 150;           //150  as original(English)
          this.tabDownloadList.TextWidth = 120;

          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;
        }
        else if (Program.sLanguageCode == "ja")
        {
          // Japanese moves the settings tab text to 40 px from the left. The download tab keeps
          // its designer width, and only its Left changes after the first tab widens to 200.
          this.btnTabSettings.TextLeft = 40;
          oFlagImage = Properties.Resources.flag_ja;
          this.tabAddUrl.Width = 200;
          this.tabAddUrl.TextWidth = 167;

          this.tabDownloadList.Left = this.tabAddUrl.Left + this.tabAddUrl.Width;

          this.btnTabRegister.Left = this.tabDownloadList.Left + this.tabDownloadList.Width;
          this.lblDownloadCount.Left = this.tabDownloadList.Left + this.tabDownloadList.Width - 21;
        }
        else if (Program.sLanguageCode == "zh-CHS")
        { oFlagImage = Properties.Resources.flag_zhcn; }
        else if (Program.sLanguageCode == "zh-CHT")
        { oFlagImage = Properties.Resources.flag_zhtw; }
        else if (Program.sLanguageCode == "hi")
        {
          oFlagImage = Properties.Resources.flag_hi;

          // Hindi raises many fonts to 15 px: buttons, links, labels, menus, the schedule inputs
          // and the form's own font.
          this.btnOpenFolder.Font = new Font(this.btnOpenFolder.Font.FontFamily, 15, this.btnOpenFolder.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkRegisterNow2.Font = new Font(this.lnkRegisterNow2.Font.FontFamily, 15, this.lnkRegisterNow2.Font.Style, System.Drawing.GraphicsUnit.Pixel);

          this.optQBestAvailable.Font = new Font(this.optQBestAvailable.Font.FontFamily, 15, this.optQBestAvailable.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnlAbout.Font = new Font(this.lnlAbout.Font.FontFamily, 15, this.lnlAbout.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkHelp.Font = new Font(this.lnkHelp.Font.FontFamily, 15, this.lnkHelp.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblVideoQualityUnreg.Font = new Font(this.lblVideoQualityUnreg.Font.FontFamily, 15, this.lblVideoQualityUnreg.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          // The form's own Font is also set to 15 px here, alongside the individual controls in
          // this branch.
          this.Font = new Font(this.Font.FontFamily, 15, this.Font.Style, System.Drawing.GraphicsUnit.Pixel);


          this.lblConvertVideoFormat.Font = new Font(this.lblConvertVideoFormat.Font.FontFamily, 15, this.lblConvertVideoFormat.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblResolution.Font = new Font(this.lblResolution.Font.FontFamily, 15, this.lblResolution.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblSchedule.Font = new Font(this.lblSchedule.Font.FontFamily, 15, this.lblSchedule.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblSchedule2.Font = new Font(this.lblSchedule2.Font.FontFamily, 15, this.lblSchedule2.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblScheduleStatus.Font = new Font(this.lblScheduleStatus.Font.FontFamily, 15, this.lblScheduleStatus.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblMaxActiveDownloadLimit.Font = new Font(this.lblMaxActiveDownloadLimit.Font.FontFamily, 15, this.lblMaxActiveDownloadLimit.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblMaxActiveDownloadLimitTrial.Font = new Font(this.lblMaxActiveDownloadLimitTrial.Font.FontFamily, 15, this.lblMaxActiveDownloadLimitTrial.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblRegistrationStatus.Font = new Font(this.lblRegistrationStatus.Font.FontFamily, 15, this.lblRegistrationStatus.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkChangeSchedule.Font = new Font(this.lnkChangeSchedule.Font.FontFamily, 15, this.lnkChangeSchedule.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkListAddVideoUrl.Font = new Font(this.lnkListAddVideoUrl.Font.FontFamily, 15, this.lnkListAddVideoUrl.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkRegisterNow.Font = new Font(this.lnkRegisterNow.Font.FontFamily, 15, this.lnkRegisterNow.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkRegisterNow2.Font = new Font(this.lnkRegisterNow2.Font.FontFamily, 15, this.lnkRegisterNow2.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkSettings2.Font = new Font(this.lnkSettings2.Font.FontFamily, 15, this.lnkSettings2.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnkViewHistory.Font = new Font(this.lnkViewHistory.Font.FontFamily, 15, this.lnkViewHistory.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lnlConvert.Font = new Font(this.lnlConvert.Font.FontFamily, 15, this.lnlConvert.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.label1.Font = new Font(this.label1.Font.FontFamily, 15, this.label1.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.label3.Font = new Font(this.label3.Font.FontFamily, 15, this.label3.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.label18.Font = new Font(this.label18.Font.FontFamily, 15, this.label18.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblVideoHistoryCount.Font = new Font(this.lblVideoHistoryCount.Font.FontFamily, 15, this.lblVideoHistoryCount.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          // Headers are addressed by index: 3 is VideoTitle, 5 nSize, 7 Progress and 8 Status.
          // These are all the visible text columns besides the checkbox, and each gets the grid's
          // cell font family at 15 px.
          Font oGridFont = this.gvDownloadList.DefaultCellStyle.Font;
          this.gvDownloadList.Columns[3].HeaderCell.Style.Font = new Font(oGridFont.FontFamily, 15, oGridFont.Style, System.Drawing.GraphicsUnit.Pixel);
          this.gvDownloadList.Columns[8].HeaderCell.Style.Font = new Font(oGridFont.FontFamily, 15, oGridFont.Style, System.Drawing.GraphicsUnit.Pixel);
          this.gvDownloadList.Columns[7].HeaderCell.Style.Font = new Font(oGridFont.FontFamily, 15, oGridFont.Style, System.Drawing.GraphicsUnit.Pixel);
          this.gvDownloadList.Columns[5].HeaderCell.Style.Font = new Font(oGridFont.FontFamily, 15, oGridFont.Style, System.Drawing.GraphicsUnit.Pixel);

          this.convertDownloadedVideoToolStripMenuItem.Font = new Font(this.convertDownloadedVideoToolStripMenuItem.Font.FontFamily, 15, this.convertDownloadedVideoToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.registerToolStripMenuItem.Font = new Font(this.registerToolStripMenuItem.Font.FontFamily, 15, this.registerToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.aboutToolStripMenuItem.Font = new Font(this.aboutToolStripMenuItem.Font.FontFamily, 15, this.aboutToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.helpToolStripMenuItem.Font = new Font(this.helpToolStripMenuItem.Font.FontFamily, 15, this.helpToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.checkForUpdateToolStripMenuItem.Font = new Font(this.checkForUpdateToolStripMenuItem.Font.FontFamily, 15, this.checkForUpdateToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.showMeToolStripMenuItem.Font = new Font(this.showMeToolStripMenuItem.Font.FontFamily, 15, this.showMeToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.exitToolStripMenuItem.Font = new Font(this.exitToolStripMenuItem.Font.FontFamily, 15, this.exitToolStripMenuItem.Font.Style, System.Drawing.GraphicsUnit.Pixel);

          this.mnuCheckForUpdate.Font = new Font(this.mnuCheckForUpdate.Font.FontFamily, 15, this.mnuCheckForUpdate.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.mnuHistory.Font = new Font(this.mnuHistory.Font.FontFamily, 15, this.mnuHistory.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.mnuScheduler.Font = new Font(this.mnuScheduler.Font.FontFamily, 15, this.mnuScheduler.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.mnuSettings.Font = new Font(this.mnuSettings.Font.FontFamily, 15, this.mnuSettings.Font.Style, System.Drawing.GraphicsUnit.Pixel);

          this.lblStartDate.Font = new Font(this.lblStartDate.Font.FontFamily, 15, this.lblStartDate.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.lblStartTime.Font = new Font(this.lblStartTime.Font.FontFamily, 15, this.lblStartTime.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.cmbScheduleType.Font = new Font(this.cmbScheduleType.Font.FontFamily, 15, this.cmbScheduleType.Font.Style, System.Drawing.GraphicsUnit.Pixel);
        }
        else if (Program.sLanguageCode == "tr")
        {
          // Turkish only sets the first tab's font to 12 px and the same-as-original option to 11
          // px, without moving any tab.
          oFlagImage = Properties.Resources.flag_tr;
          this.tabAddUrl.Font = new Font(this.tabAddUrl.Font.FontFamily, 12, this.tabAddUrl.Font.Style, System.Drawing.GraphicsUnit.Pixel);
          this.optSameAsOriginal.Font = new Font(this.optSameAsOriginal.Font.FontFamily, 11, this.optSameAsOriginal.Font.Style, System.Drawing.GraphicsUnit.Pixel);
        }

        // Every language item shares the handler mnuLanguageItem_Click. Each gets a distinct Name
        // from the last constructor argument, plus its own flag image.
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("English", Properties.Resources.flag_en, new System.EventHandler(mnuLanguageItem_Click), "mnuEnglish"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Dansk (Danish)", Properties.Resources.flag_da, new System.EventHandler(mnuLanguageItem_Click), "mnuDanish"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Nederlands (Dutch)", Properties.Resources.flag_nl, new System.EventHandler(mnuLanguageItem_Click), "mnuDutch"));
        // The Hindi item is built separately so its font can be raised to 12 before it is added.
        // This Font constructor takes no unit, so 12 is in points, unlike the pixel sizes used
        // elsewhere in this constructor.
        ToolStripMenuItem oMenuStrip = new ToolStripMenuItem("हिंदी (Hindi)", Properties.Resources.flag_hi, new System.EventHandler(mnuLanguageItem_Click), "mnuHindi");
        oMenuStrip.Font = new Font(oMenuStrip.Font.FontFamily, 12);
        this.mnuLanguage.Items.Add(oMenuStrip);
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Suomi (Finnish)", Properties.Resources.flag_fi, new System.EventHandler(mnuLanguageItem_Click), "mnuFinish"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Français (French)", Properties.Resources.flag_fr, new System.EventHandler(mnuLanguageItem_Click), "mnuFrench"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Deutsch (German)", Properties.Resources.flag_de, new System.EventHandler(mnuLanguageItem_Click), "mnuGerman"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Italiano (Italian)", Properties.Resources.flag_it, new System.EventHandler(mnuLanguageItem_Click), "mnuItalian"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Norsk (Norwegian)", Properties.Resources.flag_no, new System.EventHandler(mnuLanguageItem_Click), "mnuNorwegian"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Português (Portuguese)", Properties.Resources.flag_ptpt, new System.EventHandler(mnuLanguageItem_Click), "mnuPortuguese"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Español (Spanish)", Properties.Resources.flag_es, new System.EventHandler(mnuLanguageItem_Click), "mnuSpanish"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Svenska (Swedish)", Properties.Resources.flag_sv, new System.EventHandler(mnuLanguageItem_Click), "mnuSwedish"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("русский (Russian)", Properties.Resources.flag_ru, new System.EventHandler(mnuLanguageItem_Click), "mnuRussian"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("日本語 (Japanese)", Properties.Resources.flag_ja, new System.EventHandler(mnuLanguageItem_Click), "mnuJapanese"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("简体中文 (Chinese-Simplified)", Properties.Resources.flag_zhcn, new System.EventHandler(mnuLanguageItem_Click), "mnuChineseSimplified"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("中國傳統的 (Chinese-Traditional)", Properties.Resources.flag_zhtw, new System.EventHandler(mnuLanguageItem_Click), "mnuChineseTraditional"));
        this.mnuLanguage.Items.Add(new ToolStripMenuItem("Türkçe (Turkish)", Properties.Resources.flag_tr, new System.EventHandler(mnuLanguageItem_Click), "mnuTurkish"));

        // Added after the border and arrow images, using the flag chosen by the language checks,
        // or the English flag by default.
        oImageSettings = new ImageSettings();
        oImageSettings.ImageNormal = oFlagImage;
        oImageSettings.ImageTop = 8;
        oImageSettings.ImageLeft = 2;
        this.btnFlag.AdvancedImageSettings.Add(oImageSettings);

        // Runs near the end of setup, after the form has registered itself on Program.
        Program.CreateUpdateSchedule();

        //We will take the help of random number later. Initializing it here.
        this.oRandomNumber = new Random(DateTime.Now.Millisecond);
      }
      catch (Exception ex)
      {
        // Only the message is logged, under the class name "frmMain", and the stack trace is not
        // recorded. The constructor then returns normally, leaving the form with whatever setup
        // finished before the failing line.
        this.oErrorLog.Write("frmMain", ex.Message);
      }
    }
    #endregion Global Variables
  }
}
