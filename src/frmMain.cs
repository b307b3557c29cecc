/*
 * Holds the state of the main Windows Forms window as fields only: lookup tables for downloader
 * and converter objects, lists that hold finished ones, integer-keyed format tables, boolean
 * flags, counters, and references to the form's controls, menus and timers. The lookup tables and
 * lists are created with the form, so they are empty rather than null from the start. The boolean
 * flags start false, the counters start at 0, and the uninitialized object references start null.
 * Two timer types appear: the alias makes plain Timer mean the Windows Forms timer, and the
 * threading timer is named in full.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace VideoGrabber
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Keys are compared with the invariant culture ignoring case, so "Abc" and "abc" count as
        /// the same key. With this comparer, Add with a second key that differs only in case throws
        /// ArgumentException, while the indexer replaces the existing entry.
        /// </summary>
        private Dictionary<string, VideoDownloader> oDownloadDict = new Dictionary<string, VideoDownloader>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// A List keeps insertion order and accepts the same VideoDownloader more than once, so it
        /// does not prevent duplicates.
        /// </summary>
        private List<VideoDownloader> oCompleteList = new List<VideoDownloader>();
        /// <summary>
        /// Unlike the downloader dictionary, this one uses the default ordinal, case-sensitive
        /// comparer, so "Abc" and "abc" are separate keys here.
        /// </summary>
        private Dictionary<string, cVideoConvertor> oDictConvertorList = new Dictionary<string, cVideoConvertor>();
        /// <summary>
        /// Like the downloader completion list, it keeps insertion order and allows duplicates.
        /// </summary>
        private List<cVideoConvertor> oConversionCompleteList = new List<cVideoConvertor>();
        /// <summary>
        /// Uses the default case-sensitive string comparer, so a lookup must match the stored key's
        /// case exactly.
        /// </summary>
        private Dictionary<string, string> oResolutionValue = new Dictionary<string, string>();
        private bool bCloseFromContextMenu;
        /// <summary>
        /// Keyed by int. Indexing with a key that was never added throws KeyNotFoundException,
        /// whereas TryGetValue returns false.
        /// </summary>
        private Dictionary<int, string> oConversionFormat = new Dictionary<int, string>();
        private Dictionary<int, string> oConversionFormatResolution = new Dictionary<int, string>();
        /// <summary>
        /// These three VideoDownloader references are separate from the dictionary and lists. Each
        /// stays null until assigned, so any use must check for null first.
        /// </summary>
        private VideoDownloader oVideoDownloaderPendingFirst;
        private VideoDownloader oVideoDownloaderPendingSecond;
        private VideoDownloader oVideoDownloaderPendingThird;
        private List<string> oRecommendUrlList = new List<string>();
        private bool bAutostartminimized;
        private bool bShowDialogUpdated;
        private bool bFormShown;
        private bool bUpdateChecked;
        /// <summary>
        /// One Random is created per form and reused. On .NET Framework, Random objects created in
        /// quick succession can get the same time-based seed and repeat values. Random is not
        /// thread-safe, so calls must not overlap across threads.
        /// </summary>
        public Random oRandomNumber = new Random();
        private bool bUpdatingGridRows;
        /// <summary>
        /// An int state that starts at 0 until assigned.
        /// </summary>
        private int nResumeButtonState;
        private bool bNavigating;
        private bool bNavigatingMiddle;
        private bool bInsideDownloadTime;
        /// <summary>
        /// Written as System.Threading.Timer because the alias above makes plain Timer mean the
        /// Windows Forms timer. Its callbacks run on thread-pool threads, so they must marshal any
        /// control access to the UI thread with Invoke or BeginInvoke.
        /// </summary>
        private System.Threading.Timer tmrStopTimer;
        private bool bSearching;
        /// <summary>
        /// The three tick counters start at 0 and are independent ints. Each one only grows if code
        /// increments it.
        /// </summary>
        private int nTickCount;
        private int nComboTickCount;
        private int nFreememorytickcount;
        /// <summary>
        /// The explicit null is the same as the field's default value.
        /// </summary>
        private IContainer components = (IContainer)null;
        private Button3State btnDownload;
        private Label label1;
        private TextBox txtVideoUrl;
        private Button3State btnPauseResume;
        private DataGridView gvDownloadList;
        private Button3State btnStop;
        private Button3State btnPasteUrl;
        private Panel pMainContainer;
        private Panel pDownloadList;
        private Button3State btnRemove;
        private Button3State btnOpenFolder;
        private LinkLabel linkLabel1;
        private PictureBox pictureBox1;
        /// <summary>
        /// Through the alias, this and every other field typed Timer is a
        /// System.Windows.Forms.Timer. Its Tick event runs on the UI thread, so handlers can touch
        /// controls directly but block the window while they run.
        /// </summary>
        private Timer timer1;
        private Timer timer2;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem showMeToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem checkForUpdateToolStripMenuItem;
        private ContextMenuStrip mnuOptionsContextMenu;
        private ToolStripMenuItem mnuCheckForUpdate;
        private ToolStripMenuItem mnuSettings;
        private ToolStripMenuItem mnuHistory;
        private ToolStripSeparator mnuSettingsSeperator1;
        private ToolStripMenuItem scheduleToolStripMenuItem;
        private Timer tmrStartDownload;
        /// <summary>
        /// Hosts a WebBrowser control, which is separate from the top-header browser declared
        /// below.
        /// </summary>
        private WebBrowser webBrowser1;
        private ToolStripSeparator mnuSettingsSeperator2;
        private ToolStripMenuItem registerToolStripMenuItem;
        private Label lblVersion;
        private Label lblRegistrationStatus;
        private ToolStripMenuItem mnuScheduler;
        private Timer tmrRegister;
        private Panel panel3;
        private PictureBox picLogo;
        private cCustomColorButton btnConvertVideo;
        private Timer tmrFfmpeg;
        private Timer tmrHide;
        private Timer tmrUpdate;
        private WebBrowser wbTopHeader;
        private Panel pnlSearch;
        private Panel pConvert;
        private Label lblResolution;
        private ComboBox cmbConvFormatRes;
        private RadioButton optPsp;
        private RadioButton optAvi;
        private RadioButton opt3gp;
        private RadioButton optAndroid;
        private RadioButton optSameAsOriginal;
        private RadioButton optMp3;
        private RadioButton optIphone;
        private Label label9;
        /// <summary>
        /// TabButton3State is the type used for these two controls, while the neighbouring buttons
        /// are Button3State.
        /// </summary>
        private TabButton3State tabAddUrl;
        private TabButton3State tabDownloadList;
        private Button3State btnTabRegister;
        private Button3State btnTabSettings;
        private Panel panel5;
        private Label label10;
        private Label label13;
        private Label label12;
        private Label label11;
        private CheckBox chkAutoPasteUrl;
        private Label label14;
        private Label label15;
        private FlowLayoutPanel flpLocked;
        private Label label3;
        private LinkLabel lnkRegisterNow;
        private PictureBox pbConvertSchedule;
        private PictureBox pbConvertFormat;
        private PictureBox pbConvertResolution;
        private Label lblConvertVideoFormat;
        private Label lblSchedule;
        private Panel panel2;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label16;
        private ToolTip toolTip1;
        private Panel pnlMulidownloadTrial;
        private LinkLabel lnkRegisterNow2;
        private Label lblMaxActiveDownloadLimitTrial;
        private PictureBox pictureBox2;
        private Panel pnlMultidownloadRegistered;
        private LinkLabel lnkSettings2;
        private Label lblMaxActiveDownloadLimit;
        private PictureBox pictureBox3;
        private Panel pSearchResult;
        private Label pbResIcon;
        private Label label18;
        private PictureBox pictureBox4;
        /// <summary>
        /// A FlowLayoutPanel places its children one after another in flow order. Their on-screen
        /// order therefore follows the order in which they are added, not their coordinates.
        /// </summary>
        private FlowLayoutPanel pnlVideoQuality;
        private RadioButton optQLarge;
        private RadioButton optQBestAvailable;
        private RadioButton optQSmall;
        private RadioButton optQHighRes;
        private RadioButton optQHD720;
        private RadioButton optQHd1080;
        private RadioButton optQMedium;
        private LinkLabel lnkViewHistory;
        private Panel pBottom;
        private Label label17;
        private Label label19;
        private Label label20;
        private FlowLayoutPanel flowLayoutPanel1;
        private LinkLabel lnlAbout;
        private Label label21;
        private LinkLabel lnkHelp;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem convertDownloadedVideoToolStripMenuItem;
        private ToolStripSeparator mnusettingseperator3;
        private LinkLabel lnlConvert;
        private Panel pDownloadListButtonBack;
        private Label label25;
        private Label lblDownloadCount;
        private Panel pHistory;
        private Label lblVideoHistoryCount;
        private PictureBox pictureBox5;
        private LinkLabel lnkListAddVideoUrl;
        private Panel pnlEmptyVideoList;
        private Panel panel1;
        private Button3State btnFlag;
        private ContextMenuStrip mnuLanguage;
        private FlowLayoutPanel flowLayoutPanel2;
        private FlowLayoutPanel flowLayoutPanel3;
        private Label lblVideoQualityUnreg;
        private Timer tmrFreeKey;
        private Timer tmrOffer;
        private Timer tmrPendingDownload;
        private Timer tmrUpdated;
        private Timer tmrGpOffer;
        private Label label23;
        private Label label24;
        private Label label26;
        private Panel panel6;
        private Button3State btnMinimize;
        private Button3State btnClose;
        private Label label27;
        private Label lblTopRegistered;
        private Label lblTopUnregistered;
        private Button3State btnTopRegisterNow;
        private Button3State btnDaysRemaining;
        private Label label2;
        private Timer tmrWiseoffer;
        private Label lblScheduleStatus;
        private Label pbSetSchedule;
        private LinkLabel lnkChangeSchedule;
        private FlowLayoutPanel flowLayoutPanel4;
        private Label lblSchedule2;
        /// <summary>
        /// The schedule settings are split across a combo box and two separate DateTimePickers, one
        /// for the date and one for the time. A full start moment needs values from both pickers.
        /// </summary>
        private ComboBox cmbScheduleType;
        private Label lblStartDate;
        private DateTimePicker dtStartDate;
        private Label lblStartTime;
        private DateTimePicker dtStartTime;
        private Timer tmrIndividualDownload;
        private ToolStripMenuItem mnuWebsite;
        private Timer tmrComboOffer;
        private Timer tmrFreeMemory;
        /// <summary>
        /// This context menu is separate from the tray icon menu, the options menu and the language
        /// menu declared above.
        /// </summary>
        private ContextMenuStrip mnuContextGrid;
        private ToolStripMenuItem mnuGridSelectAll;
        private ToolStripMenuItem mnuGridClear;
        private ToolStripMenuItem mnuGridSelect;
        private ToolStripMenuItem mnuGridSelectError;
        private ToolStripMenuItem mnuGridSelectCompleted;
        private ToolStripMenuItem mnuGridSelectDownloading;
        private ToolStripMenuItem mnuGridSelectedPending;
        private ToolStripMenuItem mnuGridSelectPaused;
        private ToolStripMenuItem mnuGridSelectStopped;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnuGridPlayPause;
        private ToolStripMenuItem mnuGridStop;
        private ToolStripMenuItem mnuGridRemove;
        /// <summary>
        /// The 8K and 4K options are declared after the other quality radio buttons, but that
        /// declaration order says nothing about their place on screen.
        /// </summary>
        private RadioButton optQ8K;
        private RadioButton optQ4K;
        private Label lbl8K;
        private Label lblBestAvailable;
        private Label lbl4k;
        private Label lblHighRes;
        private Label lblHd1080;
        private Label lblHD720;
        private Label lblLarge;
        private Label lblMedium;
        private Label lblSmall;
    }
}
