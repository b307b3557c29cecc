#pragma warning disable

namespace VideoGrabber {
    /// <summary>
    /// Main interface interaction form code
    /// </summary>
    public partial class frmMain  {
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            BorderSettings borderSettings1 = new BorderSettings();
            BorderSettings borderSettings2 = new BorderSettings();
            BorderSettings borderSettings3 = new BorderSettings();
            BorderSettings borderSettings4 = new BorderSettings();
            BorderSettings borderSettings5 = new BorderSettings();
            BorderSettings borderSettings6 = new BorderSettings();
            BorderSettings borderSettings7 = new BorderSettings();
            BorderSettings borderSettings8 = new BorderSettings();
            BorderSettings borderSettings9 = new BorderSettings();
            BorderSettings borderSettings10 = new BorderSettings();
            BorderSettings borderSettings11 = new BorderSettings();
            BorderSettings borderSettings12 = new BorderSettings();
            BorderSettings borderSettings13 = new BorderSettings();
            BorderSettings borderSettings14 = new BorderSettings();
            BorderSettings borderSettings15 = new BorderSettings();
            BorderSettings borderSettings16 = new BorderSettings();
            BorderSettings borderSettings17 = new BorderSettings();
            BorderSettings borderSettings18 = new BorderSettings();
            BorderSettings borderSettings19 = new BorderSettings();
            BorderSettings borderSettings20 = new BorderSettings();
            BorderSettings borderSettings21 = new BorderSettings();
            BorderSettings borderSettings22 = new BorderSettings();
            BorderSettings borderSettings23 = new BorderSettings();
            BorderSettings borderSettings24 = new BorderSettings();
            BorderSettings borderSettings25 = new BorderSettings();
            BorderSettings borderSettings26 = new BorderSettings();
            BorderSettings borderSettings27 = new BorderSettings();
            BorderSettings borderSettings28 = new BorderSettings();
            BorderSettings borderSettings29 = new BorderSettings();
            BorderSettings borderSettings30 = new BorderSettings();
            BorderSettings borderSettings31 = new BorderSettings();
            BorderSettings borderSettings32 = new BorderSettings();
            BorderSettings borderSettings33 = new BorderSettings();
            BorderSettings borderSettings34 = new BorderSettings();
            BorderSettings borderSettings35 = new BorderSettings();
            BorderSettings borderSettings36 = new BorderSettings();
            TabButton3State.InnerButton closeButton1 = new TabButton3State.InnerButton();
            BorderSettings borderSettings37 = new BorderSettings();
            BorderSettings borderSettings38 = new BorderSettings();
            BorderSettings borderSettings39 = new BorderSettings();
            BorderSettings borderSettings40 = new BorderSettings();
            TabButton3State.InnerButton closeButton2 = new TabButton3State.InnerButton();
            BorderSettings borderSettings41 = new BorderSettings();
            BorderSettings borderSettings42 = new BorderSettings();
            BorderSettings borderSettings43 = new BorderSettings();
            BorderSettings borderSettings44 = new BorderSettings();
            BorderSettings borderSettings45 = new BorderSettings();
            BorderSettings borderSettings46 = new BorderSettings();
            BorderSettings borderSettings47 = new BorderSettings();
            BorderSettings borderSettings48 = new BorderSettings();
            BorderSettings borderSettings49 = new BorderSettings();
            BorderSettings borderSettings50 = new BorderSettings();
            BorderSettings borderSettings51 = new BorderSettings();
            BorderSettings borderSettings52 = new BorderSettings();
            BorderSettings borderSettings53 = new BorderSettings();
            BorderSettings borderSettings54 = new BorderSettings();
            BorderSettings borderSettings55 = new BorderSettings();
            BorderSettings borderSettings56 = new BorderSettings();
            BorderSettings borderSettings57 = new BorderSettings();
            BorderSettings borderSettings58 = new BorderSettings();
            BorderSettings borderSettings59 = new BorderSettings();
            BorderSettings borderSettings60 = new BorderSettings();
            this.label1 = new System.Windows.Forms.Label();
            this.txtVideoUrl = new System.Windows.Forms.TextBox();
            this.gvDownloadList = new System.Windows.Forms.DataGridView();
            this.pMainContainer = new System.Windows.Forms.Panel();
            this.pBottom = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lnlAbout = new System.Windows.Forms.LinkLabel();
            this.label21 = new System.Windows.Forms.Label();
            this.lnkHelp = new System.Windows.Forms.LinkLabel();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.pnlVideoQuality = new System.Windows.Forms.FlowLayoutPanel();
            this.lblVideoQualityUnreg = new System.Windows.Forms.Label();
            this.optQBestAvailable = new System.Windows.Forms.RadioButton();
            this.lblBestAvailable = new System.Windows.Forms.Label();
            this.optQ8K = new System.Windows.Forms.RadioButton();
            this.lbl8K = new System.Windows.Forms.Label();
            this.optQ4K = new System.Windows.Forms.RadioButton();
            this.lbl4k = new System.Windows.Forms.Label();
            this.optQHighRes = new System.Windows.Forms.RadioButton();
            this.lblHighRes = new System.Windows.Forms.Label();
            this.optQHd1080 = new System.Windows.Forms.RadioButton();
            this.lblHd1080 = new System.Windows.Forms.Label();
            this.optQHD720 = new System.Windows.Forms.RadioButton();
            this.lblHD720 = new System.Windows.Forms.Label();
            this.optQLarge = new System.Windows.Forms.RadioButton();
            this.lblLarge = new System.Windows.Forms.Label();
            this.optQMedium = new System.Windows.Forms.RadioButton();
            this.lblMedium = new System.Windows.Forms.Label();
            this.optQSmall = new System.Windows.Forms.RadioButton();
            this.lblSmall = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.flpLocked = new System.Windows.Forms.FlowLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.lnkRegisterNow = new System.Windows.Forms.LinkLabel();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.chkAutoPasteUrl = new System.Windows.Forms.CheckBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.pConvert = new System.Windows.Forms.Panel();
            this.flowLayoutPanel4 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblSchedule2 = new System.Windows.Forms.Label();
            this.cmbScheduleType = new System.Windows.Forms.ComboBox();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.dtStartDate = new System.Windows.Forms.DateTimePicker();
            this.lblStartTime = new System.Windows.Forms.Label();
            this.dtStartTime = new System.Windows.Forms.DateTimePicker();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblResolution = new System.Windows.Forms.Label();
            this.pbResIcon = new System.Windows.Forms.Label();
            this.cmbConvFormatRes = new System.Windows.Forms.ComboBox();
            this.lnlConvert = new System.Windows.Forms.LinkLabel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.lblSchedule = new System.Windows.Forms.Label();
            this.lblScheduleStatus = new System.Windows.Forms.Label();
            this.pbSetSchedule = new System.Windows.Forms.Label();
            this.lnkChangeSchedule = new System.Windows.Forms.LinkLabel();
            this.pbConvertSchedule = new System.Windows.Forms.PictureBox();
            this.pbConvertFormat = new System.Windows.Forms.PictureBox();
            this.pbConvertResolution = new System.Windows.Forms.PictureBox();
            this.optMp3 = new System.Windows.Forms.RadioButton();
            this.optPsp = new System.Windows.Forms.RadioButton();
            this.optAvi = new System.Windows.Forms.RadioButton();
            this.opt3gp = new System.Windows.Forms.RadioButton();
            this.optIphone = new System.Windows.Forms.RadioButton();
            this.optAndroid = new System.Windows.Forms.RadioButton();
            this.optSameAsOriginal = new System.Windows.Forms.RadioButton();
            this.lblConvertVideoFormat = new System.Windows.Forms.Label();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblDownloadCount = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.pSearchResult = new System.Windows.Forms.Panel();
            this.pDownloadList = new System.Windows.Forms.Panel();
            this.pDownloadListButtonBack = new System.Windows.Forms.Panel();
            this.pHistory = new System.Windows.Forms.Panel();
            this.lblVideoHistoryCount = new System.Windows.Forms.Label();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.lnkViewHistory = new System.Windows.Forms.LinkLabel();
            this.pnlMulidownloadTrial = new System.Windows.Forms.Panel();
            this.lnkRegisterNow2 = new System.Windows.Forms.LinkLabel();
            this.lblMaxActiveDownloadLimitTrial = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label25 = new System.Windows.Forms.Label();
            this.pnlMultidownloadRegistered = new System.Windows.Forms.Panel();
            this.lnkSettings2 = new System.Windows.Forms.LinkLabel();
            this.lblMaxActiveDownloadLimit = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pnlEmptyVideoList = new System.Windows.Forms.Panel();
            this.lnkListAddVideoUrl = new System.Windows.Forms.LinkLabel();
            this.label16 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblRegistrationStatus = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.checkForUpdateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showMeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOptionsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.convertDownloadedVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnusettingseperator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScheduler = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHistory = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSettingsSeperator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuCheckForUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.registerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSettingsSeperator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuWebsite = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tmrStartDownload = new System.Windows.Forms.Timer(this.components);
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.tmrRegister = new System.Windows.Forms.Timer(this.components);
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.tmrFfmpeg = new System.Windows.Forms.Timer(this.components);
            this.tmrHide = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            this.wbTopHeader = new System.Windows.Forms.WebBrowser();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.label27 = new System.Windows.Forms.Label();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.mnuLanguage = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tmrFreeKey = new System.Windows.Forms.Timer(this.components);
            this.tmrOffer = new System.Windows.Forms.Timer(this.components);
            this.tmrPendingDownload = new System.Windows.Forms.Timer(this.components);
            this.tmrUpdated = new System.Windows.Forms.Timer(this.components);
            this.tmrGpOffer = new System.Windows.Forms.Timer(this.components);
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.lblTopRegistered = new System.Windows.Forms.Label();
            this.lblTopUnregistered = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tmrWiseoffer = new System.Windows.Forms.Timer(this.components);
            this.tmrIndividualDownload = new System.Windows.Forms.Timer(this.components);
            this.tmrComboOffer = new System.Windows.Forms.Timer(this.components);
            this.tmrFreeMemory = new System.Windows.Forms.Timer(this.components);
            this.mnuContextGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuGridSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridClear = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelectCompleted = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelectDownloading = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelectedPending = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelectPaused = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelectStopped = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridSelectError = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuGridPlayPause = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridStop = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGridRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.btnDaysRemaining = new Button3State();
            this.btnTopRegisterNow = new Button3State();
            this.btnClose = new Button3State();
            this.btnMinimize = new Button3State();
            this.btnFlag = new Button3State();
            this.btnTabSettings = new Button3State();
            this.btnDownload = new Button3State();
            this.btnConvertVideo = new cCustomColorButton();
            this.btnPasteUrl = new Button3State();
            this.btnTabRegister = new Button3State();
            this.tabDownloadList = new TabButton3State();
            this.tabAddUrl = new TabButton3State();
            this.btnRemove = new Button3State();
            this.btnStop = new Button3State();
            this.btnOpenFolder = new Button3State();
            this.btnPauseResume = new Button3State();
            ((System.ComponentModel.ISupportInitialize)(this.gvDownloadList)).BeginInit();
            this.pMainContainer.SuspendLayout();
            this.pBottom.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.pnlVideoQuality.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.flpLocked.SuspendLayout();
            this.panel5.SuspendLayout();
            this.pConvert.SuspendLayout();
            this.flowLayoutPanel4.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbConvertSchedule)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbConvertFormat)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbConvertResolution)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pDownloadList.SuspendLayout();
            this.pDownloadListButtonBack.SuspendLayout();
            this.pHistory.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.pnlMulidownloadTrial.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.pnlMultidownloadRegistered.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.panel2.SuspendLayout();
            this.pnlEmptyVideoList.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.mnuOptionsContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            this.pnlSearch.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel1.SuspendLayout();
            this.mnuContextGrid.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Name = "label1";
            // 
            // txtVideoUrl
            // 
            this.txtVideoUrl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtVideoUrl, "txtVideoUrl");
            this.txtVideoUrl.Name = "txtVideoUrl";
            this.txtVideoUrl.MouseEnter += new System.EventHandler(this.txtVideoUrl_MouseEnter);
            // 
            // gvDownloadList
            // 
            this.gvDownloadList.AllowUserToAddRows = false;
            this.gvDownloadList.AllowUserToDeleteRows = false;
            this.gvDownloadList.AllowUserToResizeRows = false;
            this.gvDownloadList.BackgroundColor = System.Drawing.Color.White;
            this.gvDownloadList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gvDownloadList.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.gvDownloadList.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            resources.ApplyResources(this.gvDownloadList, "gvDownloadList");
            this.gvDownloadList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.gvDownloadList.DefaultCellStyle = dataGridViewCellStyle1;
            this.gvDownloadList.GridColor = System.Drawing.Color.FromArgb(222, 222, 222);
            this.gvDownloadList.MultiSelect = false;
            this.gvDownloadList.Name = "gvDownloadList";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gvDownloadList.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.gvDownloadList.RowHeadersVisible = false;
            this.gvDownloadList.RowTemplate.Height = 40;
            this.gvDownloadList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvDownloadList.ShowCellErrors = false;
            this.gvDownloadList.ShowEditingIcon = false;
            this.gvDownloadList.ShowRowErrors = false;
            this.gvDownloadList.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvDownloadList_RowEnter);
            this.gvDownloadList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvDownloadList_CellDoubleClick);
            this.gvDownloadList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.gvDownloadList_MouseClick);
            this.gvDownloadList.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvDownloadList_CellContentDoubleClick);
            this.gvDownloadList.RowLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvDownloadList_RowLeave);
            this.gvDownloadList.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.gvDownloadList_CellPainting);
            this.gvDownloadList.CurrentCellChanged += new System.EventHandler(this.gvDownloadList_CurrentCellChanged);
            this.gvDownloadList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvDownloadList_CellContentClick);
            // 
            // pMainContainer
            // 
            this.pMainContainer.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.pMainContainer.Controls.Add(this.pBottom);
            this.pMainContainer.Controls.Add(this.pnlVideoQuality);
            this.pMainContainer.Controls.Add(this.label18);
            this.pMainContainer.Controls.Add(this.pictureBox4);
            this.pMainContainer.Controls.Add(this.flpLocked);
            this.pMainContainer.Controls.Add(this.label15);
            this.pMainContainer.Controls.Add(this.label14);
            this.pMainContainer.Controls.Add(this.chkAutoPasteUrl);
            this.pMainContainer.Controls.Add(this.panel5);
            this.pMainContainer.Controls.Add(this.btnConvertVideo);
            this.pMainContainer.Controls.Add(this.pConvert);
            this.pMainContainer.Controls.Add(this.linkLabel1);
            this.pMainContainer.Controls.Add(this.label1);
            this.pMainContainer.Controls.Add(this.btnPasteUrl);
            this.pMainContainer.Controls.Add(this.panel3);
            this.pMainContainer.Controls.Add(this.pictureBox1);
            this.pMainContainer.Controls.Add(this.pSearchResult);
            this.pMainContainer.Controls.Add(this.pDownloadList);
            resources.ApplyResources(this.pMainContainer, "pMainContainer");
            this.pMainContainer.Name = "pMainContainer";
            // 
            // pBottom
            // 
            this.pBottom.BackColor = System.Drawing.Color.FromArgb(225, 228, 231);
            this.pBottom.Controls.Add(this.flowLayoutPanel1);
            this.pBottom.Controls.Add(this.label20);
            this.pBottom.Controls.Add(this.label19);
            this.pBottom.Controls.Add(this.label17);
            this.pBottom.Controls.Add(this.btnDownload);
            resources.ApplyResources(this.pBottom, "pBottom");
            this.pBottom.Name = "pBottom";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.lnlAbout);
            this.flowLayoutPanel1.Controls.Add(this.label21);
            this.flowLayoutPanel1.Controls.Add(this.lnkHelp);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // lnlAbout
            // 
            this.lnlAbout.ActiveLinkColor = System.Drawing.Color.FromArgb(48, 48, 48);
            resources.ApplyResources(this.lnlAbout, "lnlAbout");
            this.lnlAbout.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnlAbout.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.lnlAbout.LinkColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.lnlAbout.Name = "lnlAbout";
            this.lnlAbout.TabStop = true;
            this.lnlAbout.VisitedLinkColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.lnlAbout.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnlAbout_LinkClicked);
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.label21.Name = "label21";
            // 
            // lnkHelp
            // 
            this.lnkHelp.ActiveLinkColor = System.Drawing.Color.FromArgb(48, 48, 48);
            resources.ApplyResources(this.lnkHelp, "lnkHelp");
            this.lnkHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkHelp.ForeColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.lnkHelp.LinkColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.lnkHelp.Name = "lnkHelp";
            this.lnkHelp.TabStop = true;
            this.lnkHelp.VisitedLinkColor = System.Drawing.Color.FromArgb(48, 48, 48);
            this.lnkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHelp_LinkClicked);
            // 
            // label20
            // 
            this.label20.BackColor = System.Drawing.Color.Gainsboro;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label19
            // 
            this.label19.BackColor = System.Drawing.Color.FromArgb(203, 203, 204);
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // label17
            // 
            this.label17.BackColor = System.Drawing.Color.FromArgb(237, 237, 237);
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // pnlVideoQuality
            // 
            resources.ApplyResources(this.pnlVideoQuality, "pnlVideoQuality");
            this.pnlVideoQuality.Controls.Add(this.lblVideoQualityUnreg);
            this.pnlVideoQuality.Controls.Add(this.optQBestAvailable);
            this.pnlVideoQuality.Controls.Add(this.lblBestAvailable);
            this.pnlVideoQuality.Controls.Add(this.optQ8K);
            this.pnlVideoQuality.Controls.Add(this.lbl8K);
            this.pnlVideoQuality.Controls.Add(this.optQ4K);
            this.pnlVideoQuality.Controls.Add(this.lbl4k);
            this.pnlVideoQuality.Controls.Add(this.optQHighRes);
            this.pnlVideoQuality.Controls.Add(this.lblHighRes);
            this.pnlVideoQuality.Controls.Add(this.optQHd1080);
            this.pnlVideoQuality.Controls.Add(this.lblHd1080);
            this.pnlVideoQuality.Controls.Add(this.optQHD720);
            this.pnlVideoQuality.Controls.Add(this.lblHD720);
            this.pnlVideoQuality.Controls.Add(this.optQLarge);
            this.pnlVideoQuality.Controls.Add(this.lblLarge);
            this.pnlVideoQuality.Controls.Add(this.optQMedium);
            this.pnlVideoQuality.Controls.Add(this.lblMedium);
            this.pnlVideoQuality.Controls.Add(this.optQSmall);
            this.pnlVideoQuality.Controls.Add(this.lblSmall);
            this.pnlVideoQuality.Name = "pnlVideoQuality";
            // 
            // lblVideoQualityUnreg
            // 
            resources.ApplyResources(this.lblVideoQualityUnreg, "lblVideoQualityUnreg");
            this.lblVideoQualityUnreg.ForeColor = System.Drawing.Color.Black;
            this.lblVideoQualityUnreg.Name = "lblVideoQualityUnreg";
            // 
            // optQBestAvailable
            // 
            resources.ApplyResources(this.optQBestAvailable, "optQBestAvailable");
            this.optQBestAvailable.Name = "optQBestAvailable";
            this.optQBestAvailable.TabStop = true;
            this.optQBestAvailable.UseVisualStyleBackColor = true;
            // 
            // lblBestAvailable
            // 
            resources.ApplyResources(this.lblBestAvailable, "lblBestAvailable");
            this.lblBestAvailable.Name = "lblBestAvailable";
            this.lblBestAvailable.Click += new System.EventHandler(this.lblBestAvailable_Click);
            // 
            // optQ8K
            // 
            resources.ApplyResources(this.optQ8K, "optQ8K");
            this.optQ8K.Name = "optQ8K";
            this.optQ8K.TabStop = true;
            this.optQ8K.UseVisualStyleBackColor = true;
            // 
            // lbl8K
            // 
            resources.ApplyResources(this.lbl8K, "lbl8K");
            this.lbl8K.Name = "lbl8K";
            this.lbl8K.Click += new System.EventHandler(this.lbl8K_Click);
            // 
            // optQ4K
            // 
            resources.ApplyResources(this.optQ4K, "optQ4K");
            this.optQ4K.Name = "optQ4K";
            this.optQ4K.TabStop = true;
            this.optQ4K.UseVisualStyleBackColor = true;
            // 
            // lbl4k
            // 
            resources.ApplyResources(this.lbl4k, "lbl4k");
            this.lbl4k.Name = "lbl4k";
            this.lbl4k.Click += new System.EventHandler(this.lbl4k_Click);
            // 
            // optQHighRes
            // 
            resources.ApplyResources(this.optQHighRes, "optQHighRes");
            this.optQHighRes.Name = "optQHighRes";
            this.optQHighRes.TabStop = true;
            this.optQHighRes.UseVisualStyleBackColor = true;
            // 
            // lblHighRes
            // 
            resources.ApplyResources(this.lblHighRes, "lblHighRes");
            this.lblHighRes.Name = "lblHighRes";
            this.lblHighRes.Click += new System.EventHandler(this.lblHighRes_Click);
            // 
            // optQHd1080
            // 
            resources.ApplyResources(this.optQHd1080, "optQHd1080");
            this.optQHd1080.Name = "optQHd1080";
            this.optQHd1080.TabStop = true;
            this.optQHd1080.UseVisualStyleBackColor = true;
            // 
            // lblHd1080
            // 
            resources.ApplyResources(this.lblHd1080, "lblHd1080");
            this.lblHd1080.Name = "lblHd1080";
            this.lblHd1080.Click += new System.EventHandler(this.lblHd1080_Click);
            // 
            // optQHD720
            // 
            resources.ApplyResources(this.optQHD720, "optQHD720");
            this.optQHD720.Name = "optQHD720";
            this.optQHD720.TabStop = true;
            this.optQHD720.UseVisualStyleBackColor = true;
            // 
            // lblHD720
            // 
            resources.ApplyResources(this.lblHD720, "lblHD720");
            this.lblHD720.Name = "lblHD720";
            this.lblHD720.Click += new System.EventHandler(this.lblHD720_Click);
            // 
            // optQLarge
            // 
            resources.ApplyResources(this.optQLarge, "optQLarge");
            this.optQLarge.Name = "optQLarge";
            this.optQLarge.TabStop = true;
            this.optQLarge.UseVisualStyleBackColor = true;
            // 
            // lblLarge
            // 
            resources.ApplyResources(this.lblLarge, "lblLarge");
            this.lblLarge.Name = "lblLarge";
            this.lblLarge.Click += new System.EventHandler(this.lblLarge_Click);
            // 
            // optQMedium
            // 
            resources.ApplyResources(this.optQMedium, "optQMedium");
            this.optQMedium.Name = "optQMedium";
            this.optQMedium.TabStop = true;
            this.optQMedium.UseVisualStyleBackColor = true;
            // 
            // lblMedium
            // 
            resources.ApplyResources(this.lblMedium, "lblMedium");
            this.lblMedium.Name = "lblMedium";
            this.lblMedium.Click += new System.EventHandler(this.lblMedium_Click);
            // 
            // optQSmall
            // 
            resources.ApplyResources(this.optQSmall, "optQSmall");
            this.optQSmall.Name = "optQSmall";
            this.optQSmall.TabStop = true;
            this.optQSmall.UseVisualStyleBackColor = true;
            // 
            // lblSmall
            // 
            resources.ApplyResources(this.lblSmall, "lblSmall");
            this.lblSmall.Name = "lblSmall";
            this.lblSmall.Click += new System.EventHandler(this.lblSmall_Click);
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.ForeColor = System.Drawing.Color.Black;
            this.label18.Name = "label18";
            // 
            // pictureBox4
            // 
            this.pictureBox4.Image = global::VideoGrabber.Properties.Resources.tick;
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // flpLocked
            // 
            resources.ApplyResources(this.flpLocked, "flpLocked");
            this.flpLocked.BackColor = System.Drawing.Color.Transparent;
            this.flpLocked.Controls.Add(this.label3);
            this.flpLocked.Controls.Add(this.lnkRegisterNow);
            this.flpLocked.Name = "flpLocked";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Name = "label3";
            // 
            // lnkRegisterNow
            // 
            resources.ApplyResources(this.lnkRegisterNow, "lnkRegisterNow");
            this.lnkRegisterNow.ForeColor = System.Drawing.Color.FromArgb(236, 142, 0);
            this.lnkRegisterNow.LinkColor = System.Drawing.Color.FromArgb(236, 142, 0);
            this.lnkRegisterNow.Name = "lnkRegisterNow";
            this.lnkRegisterNow.TabStop = true;
            this.lnkRegisterNow.VisitedLinkColor = System.Drawing.Color.FromArgb(236, 142, 0);
            this.lnkRegisterNow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkRegisterNow_LinkClicked);
            // 
            // label15
            // 
            this.label15.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label14
            // 
            this.label14.BackColor = System.Drawing.Color.FromArgb(229, 229, 229);
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // chkAutoPasteUrl
            // 
            this.chkAutoPasteUrl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.chkAutoPasteUrl, "chkAutoPasteUrl");
            this.chkAutoPasteUrl.Checked = true;
            this.chkAutoPasteUrl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoPasteUrl.Name = "chkAutoPasteUrl";
            this.chkAutoPasteUrl.UseVisualStyleBackColor = false;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.label13);
            this.panel5.Controls.Add(this.label12);
            this.panel5.Controls.Add(this.label11);
            this.panel5.Controls.Add(this.label10);
            this.panel5.Controls.Add(this.txtVideoUrl);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // label13
            // 
            this.label13.BackColor = System.Drawing.Color.FromArgb(203, 203, 203);
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label12
            // 
            this.label12.BackColor = System.Drawing.Color.FromArgb(203, 203, 203);
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            this.label11.BackColor = System.Drawing.Color.FromArgb(203, 203, 203);
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.FromArgb(203, 203, 203);
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // pConvert
            // 
            this.pConvert.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.pConvert.Controls.Add(this.flowLayoutPanel4);
            this.pConvert.Controls.Add(this.flowLayoutPanel3);
            this.pConvert.Controls.Add(this.flowLayoutPanel2);
            this.pConvert.Controls.Add(this.pbConvertSchedule);
            this.pConvert.Controls.Add(this.pbConvertFormat);
            this.pConvert.Controls.Add(this.pbConvertResolution);
            this.pConvert.Controls.Add(this.optMp3);
            this.pConvert.Controls.Add(this.optPsp);
            this.pConvert.Controls.Add(this.optAvi);
            this.pConvert.Controls.Add(this.opt3gp);
            this.pConvert.Controls.Add(this.optIphone);
            this.pConvert.Controls.Add(this.optAndroid);
            this.pConvert.Controls.Add(this.optSameAsOriginal);
            this.pConvert.Controls.Add(this.lblConvertVideoFormat);
            resources.ApplyResources(this.pConvert, "pConvert");
            this.pConvert.Name = "pConvert";
            // 
            // flowLayoutPanel4
            // 
            resources.ApplyResources(this.flowLayoutPanel4, "flowLayoutPanel4");
            this.flowLayoutPanel4.Controls.Add(this.lblSchedule2);
            this.flowLayoutPanel4.Controls.Add(this.cmbScheduleType);
            this.flowLayoutPanel4.Controls.Add(this.lblStartDate);
            this.flowLayoutPanel4.Controls.Add(this.dtStartDate);
            this.flowLayoutPanel4.Controls.Add(this.lblStartTime);
            this.flowLayoutPanel4.Controls.Add(this.dtStartTime);
            this.flowLayoutPanel4.Name = "flowLayoutPanel4";
            // 
            // lblSchedule2
            // 
            resources.ApplyResources(this.lblSchedule2, "lblSchedule2");
            this.lblSchedule2.Name = "lblSchedule2";
            // 
            // cmbScheduleType
            // 
            this.cmbScheduleType.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.cmbScheduleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbScheduleType, "cmbScheduleType");
            this.cmbScheduleType.FormattingEnabled = true;
            this.cmbScheduleType.Name = "cmbScheduleType";
            this.cmbScheduleType.SelectedIndexChanged += new System.EventHandler(this.cmbScheduleType_SelectedIndexChanged);
            // 
            // lblStartDate
            // 
            resources.ApplyResources(this.lblStartDate, "lblStartDate");
            this.lblStartDate.Name = "lblStartDate";
            // 
            // dtStartDate
            // 
            this.dtStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.dtStartDate, "dtStartDate");
            this.dtStartDate.Name = "dtStartDate";
            // 
            // lblStartTime
            // 
            resources.ApplyResources(this.lblStartTime, "lblStartTime");
            this.lblStartTime.Name = "lblStartTime";
            // 
            // dtStartTime
            // 
            this.dtStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this.dtStartTime, "dtStartTime");
            this.dtStartTime.Name = "dtStartTime";
            this.dtStartTime.ShowUpDown = true;
            // 
            // flowLayoutPanel3
            // 
            resources.ApplyResources(this.flowLayoutPanel3, "flowLayoutPanel3");
            this.flowLayoutPanel3.Controls.Add(this.lblResolution);
            this.flowLayoutPanel3.Controls.Add(this.pbResIcon);
            this.flowLayoutPanel3.Controls.Add(this.cmbConvFormatRes);
            this.flowLayoutPanel3.Controls.Add(this.lnlConvert);
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            // 
            // lblResolution
            // 
            resources.ApplyResources(this.lblResolution, "lblResolution");
            this.lblResolution.Name = "lblResolution";
            // 
            // pbResIcon
            // 
            this.pbResIcon.ForeColor = System.Drawing.Color.Black;
            this.pbResIcon.Image = global::VideoGrabber.Properties.Resources.video_size;
            resources.ApplyResources(this.pbResIcon, "pbResIcon");
            this.pbResIcon.Name = "pbResIcon";
            // 
            // cmbConvFormatRes
            // 
            this.cmbConvFormatRes.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.cmbConvFormatRes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbConvFormatRes, "cmbConvFormatRes");
            this.cmbConvFormatRes.FormattingEnabled = true;
            this.cmbConvFormatRes.Name = "cmbConvFormatRes";
            // 
            // lnlConvert
            // 
            resources.ApplyResources(this.lnlConvert, "lnlConvert");
            this.lnlConvert.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnlConvert.Name = "lnlConvert";
            this.lnlConvert.TabStop = true;
            this.lnlConvert.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnlConvert_LinkClicked);
            // 
            // flowLayoutPanel2
            // 
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.flowLayoutPanel2.Controls.Add(this.lblSchedule);
            this.flowLayoutPanel2.Controls.Add(this.lblScheduleStatus);
            this.flowLayoutPanel2.Controls.Add(this.pbSetSchedule);
            this.flowLayoutPanel2.Controls.Add(this.lnkChangeSchedule);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // lblSchedule
            // 
            resources.ApplyResources(this.lblSchedule, "lblSchedule");
            this.lblSchedule.Name = "lblSchedule";
            // 
            // lblScheduleStatus
            // 
            this.lblScheduleStatus.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.lblScheduleStatus, "lblScheduleStatus");
            this.lblScheduleStatus.Name = "lblScheduleStatus";
            // 
            // pbSetSchedule
            // 
            this.pbSetSchedule.ForeColor = System.Drawing.Color.Black;
            this.pbSetSchedule.Image = global::VideoGrabber.Properties.Resources.setschedule;
            resources.ApplyResources(this.pbSetSchedule, "pbSetSchedule");
            this.pbSetSchedule.Name = "pbSetSchedule";
            // 
            // lnkChangeSchedule
            // 
            resources.ApplyResources(this.lnkChangeSchedule, "lnkChangeSchedule");
            this.lnkChangeSchedule.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkChangeSchedule.Name = "lnkChangeSchedule";
            this.lnkChangeSchedule.TabStop = true;
            this.lnkChangeSchedule.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkChangeSchedule_LinkClicked);
            // 
            // pbConvertSchedule
            // 
            this.pbConvertSchedule.Image = global::VideoGrabber.Properties.Resources._lock;
            resources.ApplyResources(this.pbConvertSchedule, "pbConvertSchedule");
            this.pbConvertSchedule.Name = "pbConvertSchedule";
            this.pbConvertSchedule.TabStop = false;
            // 
            // pbConvertFormat
            // 
            this.pbConvertFormat.Image = global::VideoGrabber.Properties.Resources._lock;
            resources.ApplyResources(this.pbConvertFormat, "pbConvertFormat");
            this.pbConvertFormat.Name = "pbConvertFormat";
            this.pbConvertFormat.TabStop = false;
            // 
            // pbConvertResolution
            // 
            this.pbConvertResolution.Image = global::VideoGrabber.Properties.Resources._lock;
            resources.ApplyResources(this.pbConvertResolution, "pbConvertResolution");
            this.pbConvertResolution.Name = "pbConvertResolution";
            this.pbConvertResolution.TabStop = false;
            // 
            // optMp3
            // 
            resources.ApplyResources(this.optMp3, "optMp3");
            this.optMp3.Image = global::VideoGrabber.Properties.Resources.mp3;
            this.optMp3.Name = "optMp3";
            this.optMp3.TabStop = true;
            this.optMp3.UseVisualStyleBackColor = true;
            this.optMp3.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // optPsp
            // 
            resources.ApplyResources(this.optPsp, "optPsp");
            this.optPsp.Image = global::VideoGrabber.Properties.Resources.psp;
            this.optPsp.Name = "optPsp";
            this.optPsp.TabStop = true;
            this.optPsp.UseVisualStyleBackColor = true;
            this.optPsp.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // optAvi
            // 
            resources.ApplyResources(this.optAvi, "optAvi");
            this.optAvi.Image = global::VideoGrabber.Properties.Resources.avi;
            this.optAvi.Name = "optAvi";
            this.optAvi.TabStop = true;
            this.optAvi.UseVisualStyleBackColor = true;
            this.optAvi.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // opt3gp
            // 
            resources.ApplyResources(this.opt3gp, "opt3gp");
            this.opt3gp.Image = global::VideoGrabber.Properties.Resources._3gp;
            this.opt3gp.Name = "opt3gp";
            this.opt3gp.TabStop = true;
            this.opt3gp.UseVisualStyleBackColor = true;
            this.opt3gp.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // optIphone
            // 
            resources.ApplyResources(this.optIphone, "optIphone");
            this.optIphone.Image = global::VideoGrabber.Properties.Resources.iphone;
            this.optIphone.Name = "optIphone";
            this.optIphone.TabStop = true;
            this.optIphone.UseVisualStyleBackColor = true;
            this.optIphone.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // optAndroid
            // 
            resources.ApplyResources(this.optAndroid, "optAndroid");
            this.optAndroid.Image = global::VideoGrabber.Properties.Resources.android;
            this.optAndroid.Name = "optAndroid";
            this.optAndroid.TabStop = true;
            this.optAndroid.UseVisualStyleBackColor = true;
            this.optAndroid.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // optSameAsOriginal
            // 
            resources.ApplyResources(this.optSameAsOriginal, "optSameAsOriginal");
            this.optSameAsOriginal.Image = global::VideoGrabber.Properties.Resources.convert;
            this.optSameAsOriginal.Name = "optSameAsOriginal";
            this.optSameAsOriginal.TabStop = true;
            this.optSameAsOriginal.UseVisualStyleBackColor = true;
            this.optSameAsOriginal.CheckedChanged += new System.EventHandler(this.optSameAsOriginal_CheckedChanged);
            // 
            // lblConvertVideoFormat
            // 
            resources.ApplyResources(this.lblConvertVideoFormat, "lblConvertVideoFormat");
            this.lblConvertVideoFormat.Name = "lblConvertVideoFormat";
            // 
            // linkLabel1
            // 
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.panel3.Controls.Add(this.lblDownloadCount);
            this.panel3.Controls.Add(this.btnTabRegister);
            this.panel3.Controls.Add(this.tabDownloadList);
            this.panel3.Controls.Add(this.tabAddUrl);
            this.panel3.Controls.Add(this.label9);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // lblDownloadCount
            // 
            this.lblDownloadCount.BackColor = System.Drawing.Color.Transparent;
            this.lblDownloadCount.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.lblDownloadCount, "lblDownloadCount");
            this.lblDownloadCount.ForeColor = System.Drawing.Color.Black;
            this.lblDownloadCount.Image = global::VideoGrabber.Properties.Resources.vid_count_bg;
            this.lblDownloadCount.Name = "lblDownloadCount";
            this.lblDownloadCount.Click += new System.EventHandler(this.lblDownloadCount_Click);
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::VideoGrabber.Properties.Resources.tick;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pSearchResult
            // 
            resources.ApplyResources(this.pSearchResult, "pSearchResult");
            this.pSearchResult.Name = "pSearchResult";
            // 
            // pDownloadList
            // 
            this.pDownloadList.Controls.Add(this.pDownloadListButtonBack);
            this.pDownloadList.Controls.Add(this.panel2);
            this.pDownloadList.Controls.Add(this.lblRegistrationStatus);
            this.pDownloadList.Controls.Add(this.lblVersion);
            resources.ApplyResources(this.pDownloadList, "pDownloadList");
            this.pDownloadList.Name = "pDownloadList";
            // 
            // pDownloadListButtonBack
            // 
            this.pDownloadListButtonBack.BackColor = System.Drawing.Color.FromArgb(225, 228, 231);
            this.pDownloadListButtonBack.Controls.Add(this.pHistory);
            this.pDownloadListButtonBack.Controls.Add(this.pnlMulidownloadTrial);
            this.pDownloadListButtonBack.Controls.Add(this.label25);
            this.pDownloadListButtonBack.Controls.Add(this.btnRemove);
            this.pDownloadListButtonBack.Controls.Add(this.btnStop);
            this.pDownloadListButtonBack.Controls.Add(this.btnOpenFolder);
            this.pDownloadListButtonBack.Controls.Add(this.btnPauseResume);
            this.pDownloadListButtonBack.Controls.Add(this.pnlMultidownloadRegistered);
            resources.ApplyResources(this.pDownloadListButtonBack, "pDownloadListButtonBack");
            this.pDownloadListButtonBack.Name = "pDownloadListButtonBack";
            // 
            // pHistory
            // 
            this.pHistory.Controls.Add(this.lblVideoHistoryCount);
            this.pHistory.Controls.Add(this.pictureBox5);
            this.pHistory.Controls.Add(this.lnkViewHistory);
            resources.ApplyResources(this.pHistory, "pHistory");
            this.pHistory.Name = "pHistory";
            // 
            // lblVideoHistoryCount
            // 
            resources.ApplyResources(this.lblVideoHistoryCount, "lblVideoHistoryCount");
            this.lblVideoHistoryCount.Name = "lblVideoHistoryCount";
            // 
            // pictureBox5
            // 
            this.pictureBox5.Image = global::VideoGrabber.Properties.Resources.tick;
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            // 
            // lnkViewHistory
            // 
            this.lnkViewHistory.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.lnkViewHistory, "lnkViewHistory");
            this.lnkViewHistory.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkViewHistory.Name = "lnkViewHistory";
            this.lnkViewHistory.TabStop = true;
            this.lnkViewHistory.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkViewHistory.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkViewHistory_LinkClicked);
            // 
            // pnlMulidownloadTrial
            // 
            this.pnlMulidownloadTrial.Controls.Add(this.lnkRegisterNow2);
            this.pnlMulidownloadTrial.Controls.Add(this.lblMaxActiveDownloadLimitTrial);
            this.pnlMulidownloadTrial.Controls.Add(this.pictureBox2);
            resources.ApplyResources(this.pnlMulidownloadTrial, "pnlMulidownloadTrial");
            this.pnlMulidownloadTrial.Name = "pnlMulidownloadTrial";
            // 
            // lnkRegisterNow2
            // 
            this.lnkRegisterNow2.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.lnkRegisterNow2, "lnkRegisterNow2");
            this.lnkRegisterNow2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkRegisterNow2.Name = "lnkRegisterNow2";
            this.lnkRegisterNow2.TabStop = true;
            this.lnkRegisterNow2.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkRegisterNow2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkRegisterNow_LinkClicked);
            // 
            // lblMaxActiveDownloadLimitTrial
            // 
            resources.ApplyResources(this.lblMaxActiveDownloadLimitTrial, "lblMaxActiveDownloadLimitTrial");
            this.lblMaxActiveDownloadLimitTrial.Name = "lblMaxActiveDownloadLimitTrial";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::VideoGrabber.Properties.Resources._lock;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label25
            // 
            this.label25.BackColor = System.Drawing.Color.Gainsboro;
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // pnlMultidownloadRegistered
            // 
            this.pnlMultidownloadRegistered.Controls.Add(this.lnkSettings2);
            this.pnlMultidownloadRegistered.Controls.Add(this.lblMaxActiveDownloadLimit);
            this.pnlMultidownloadRegistered.Controls.Add(this.pictureBox3);
            resources.ApplyResources(this.pnlMultidownloadRegistered, "pnlMultidownloadRegistered");
            this.pnlMultidownloadRegistered.Name = "pnlMultidownloadRegistered";
            // 
            // lnkSettings2
            // 
            this.lnkSettings2.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.lnkSettings2, "lnkSettings2");
            this.lnkSettings2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkSettings2.Name = "lnkSettings2";
            this.lnkSettings2.TabStop = true;
            this.lnkSettings2.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkSettings2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSettings2_LinkClicked);
            // 
            // lblMaxActiveDownloadLimit
            // 
            resources.ApplyResources(this.lblMaxActiveDownloadLimit, "lblMaxActiveDownloadLimit");
            this.lblMaxActiveDownloadLimit.Name = "lblMaxActiveDownloadLimit";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = global::VideoGrabber.Properties.Resources.tick;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.pnlEmptyVideoList);
            this.panel2.Controls.Add(this.label16);
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.gvDownloadList);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // pnlEmptyVideoList
            // 
            this.pnlEmptyVideoList.BackColor = System.Drawing.Color.White;
            this.pnlEmptyVideoList.Controls.Add(this.lnkListAddVideoUrl);
            resources.ApplyResources(this.pnlEmptyVideoList, "pnlEmptyVideoList");
            this.pnlEmptyVideoList.Name = "pnlEmptyVideoList";
            // 
            // lnkListAddVideoUrl
            // 
            this.lnkListAddVideoUrl.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.lnkListAddVideoUrl, "lnkListAddVideoUrl");
            this.lnkListAddVideoUrl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lnkListAddVideoUrl.Name = "lnkListAddVideoUrl";
            this.lnkListAddVideoUrl.TabStop = true;
            this.lnkListAddVideoUrl.VisitedLinkColor = System.Drawing.Color.Blue;
            this.lnkListAddVideoUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkListAddVideoUrl_LinkClicked);
            // 
            // label16
            // 
            this.label16.BackColor = System.Drawing.Color.FromArgb(136, 136, 136);
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.FromArgb(136, 136, 136);
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.FromArgb(136, 136, 136);
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.FromArgb(136, 136, 136);
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // lblRegistrationStatus
            // 
            resources.ApplyResources(this.lblRegistrationStatus, "lblRegistrationStatus");
            this.lblRegistrationStatus.ForeColor = System.Drawing.Color.Blue;
            this.lblRegistrationStatus.Name = "lblRegistrationStatus";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lblVersion.Name = "lblVersion";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            // 
            // timer2
            // 
            this.timer2.Interval = 5000;
            // 
            // notifyIcon1
            // 
            resources.ApplyResources(this.notifyIcon1, "notifyIcon1");
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkForUpdateToolStripMenuItem,
            this.showMeToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // checkForUpdateToolStripMenuItem
            // 
            this.checkForUpdateToolStripMenuItem.Name = "checkForUpdateToolStripMenuItem";
            resources.ApplyResources(this.checkForUpdateToolStripMenuItem, "checkForUpdateToolStripMenuItem");
            this.checkForUpdateToolStripMenuItem.Click += new System.EventHandler(this.checkForUpdateToolStripMenuItem_Click);
            // 
            // showMeToolStripMenuItem
            // 
            this.showMeToolStripMenuItem.Name = "showMeToolStripMenuItem";
            resources.ApplyResources(this.showMeToolStripMenuItem, "showMeToolStripMenuItem");
            this.showMeToolStripMenuItem.Click += new System.EventHandler(this.showMeToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // mnuOptionsContextMenu
            // 
            this.mnuOptionsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.convertDownloadedVideoToolStripMenuItem,
            this.mnusettingseperator3,
            this.mnuSettings,
            this.mnuScheduler,
            this.mnuHistory,
            this.mnuSettingsSeperator2,
            this.mnuCheckForUpdate,
            this.registerToolStripMenuItem,
            this.mnuSettingsSeperator1,
            this.mnuWebsite,
            this.helpToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.mnuOptionsContextMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(this.mnuOptionsContextMenu, "mnuOptionsContextMenu");
            // 
            // convertDownloadedVideoToolStripMenuItem
            // 
            this.convertDownloadedVideoToolStripMenuItem.Name = "convertDownloadedVideoToolStripMenuItem";
            resources.ApplyResources(this.convertDownloadedVideoToolStripMenuItem, "convertDownloadedVideoToolStripMenuItem");
            this.convertDownloadedVideoToolStripMenuItem.Click += new System.EventHandler(this.convertDownloadedVideoToolStripMenuItem_Click);
            // 
            // mnusettingseperator3
            // 
            resources.ApplyResources(this.mnusettingseperator3, "mnusettingseperator3");
            this.mnusettingseperator3.Name = "mnusettingseperator3";
            this.mnusettingseperator3.Paint += new System.Windows.Forms.PaintEventHandler(this.mnusettingseperator3_Paint);
            // 
            // mnuSettings
            // 
            this.mnuSettings.Name = "mnuSettings";
            resources.ApplyResources(this.mnuSettings, "mnuSettings");
            this.mnuSettings.Click += new System.EventHandler(this.mnuSettings_Click);
            // 
            // mnuScheduler
            // 
            this.mnuScheduler.Name = "mnuScheduler";
            resources.ApplyResources(this.mnuScheduler, "mnuScheduler");
            this.mnuScheduler.Click += new System.EventHandler(this.mnuScheduler_Click);
            // 
            // mnuHistory
            // 
            this.mnuHistory.Name = "mnuHistory";
            resources.ApplyResources(this.mnuHistory, "mnuHistory");
            this.mnuHistory.Click += new System.EventHandler(this.mnuHistory_Click);
            // 
            // mnuSettingsSeperator2
            // 
            resources.ApplyResources(this.mnuSettingsSeperator2, "mnuSettingsSeperator2");
            this.mnuSettingsSeperator2.Name = "mnuSettingsSeperator2";
            this.mnuSettingsSeperator2.Paint += new System.Windows.Forms.PaintEventHandler(this.mnuSettingsSeperator1_Paint);
            // 
            // mnuCheckForUpdate
            // 
            this.mnuCheckForUpdate.Name = "mnuCheckForUpdate";
            resources.ApplyResources(this.mnuCheckForUpdate, "mnuCheckForUpdate");
            this.mnuCheckForUpdate.Click += new System.EventHandler(this.checkForUpdateToolStripMenuItem_Click);
            // 
            // registerToolStripMenuItem
            // 
            this.registerToolStripMenuItem.Name = "registerToolStripMenuItem";
            resources.ApplyResources(this.registerToolStripMenuItem, "registerToolStripMenuItem");
            this.registerToolStripMenuItem.Click += new System.EventHandler(this.registerToolStripMenuItem_Click);
            // 
            // mnuSettingsSeperator1
            // 
            resources.ApplyResources(this.mnuSettingsSeperator1, "mnuSettingsSeperator1");
            this.mnuSettingsSeperator1.Name = "mnuSettingsSeperator1";
            this.mnuSettingsSeperator1.Paint += new System.Windows.Forms.PaintEventHandler(this.mnuSettingsSeperator1_Paint);
            // 
            // mnuWebsite
            // 
            this.mnuWebsite.Name = "mnuWebsite";
            resources.ApplyResources(this.mnuWebsite, "mnuWebsite");
            this.mnuWebsite.Click += new System.EventHandler(this.mnuWebsite_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // tmrStartDownload
            // 
            this.tmrStartDownload.Tick += new System.EventHandler(this.tmrStartDownload_Tick);
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.CausesValidation = false;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // tmrRegister
            // 
            this.tmrRegister.Tick += new System.EventHandler(this.tmrRegister_Tick);
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.picLogo.Image = global::VideoGrabber.Properties.Resources.vg_logo;
            resources.ApplyResources(this.picLogo, "picLogo");
            this.picLogo.Name = "picLogo";
            this.picLogo.TabStop = false;
            this.picLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picLogo_MouseDown);
            // 
            // tmrFfmpeg
            // 
            this.tmrFfmpeg.Interval = 1000;
            this.tmrFfmpeg.Tick += new System.EventHandler(this.tmrFfmpeg_Tick);
            // 
            // tmrHide
            // 
            this.tmrHide.Tick += new System.EventHandler(this.tmrHide_Tick);
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 1000;
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // wbTopHeader
            // 
            this.wbTopHeader.AllowWebBrowserDrop = false;
            this.wbTopHeader.IsWebBrowserContextMenuEnabled = false;
            resources.ApplyResources(this.wbTopHeader, "wbTopHeader");
            this.wbTopHeader.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbTopHeader.Name = "wbTopHeader";
            this.wbTopHeader.ScriptErrorsSuppressed = true;
            this.wbTopHeader.ScrollBarsEnabled = false;
            this.wbTopHeader.WebBrowserShortcutsEnabled = false;
            // 
            // pnlSearch
            // 
            this.pnlSearch.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.pnlSearch.Controls.Add(this.btnDaysRemaining);
            this.pnlSearch.Controls.Add(this.btnTopRegisterNow);
            this.pnlSearch.Controls.Add(this.label27);
            this.pnlSearch.Controls.Add(this.panel6);
            this.pnlSearch.Controls.Add(this.panel1);
            this.pnlSearch.Controls.Add(this.picLogo);
            resources.ApplyResources(this.pnlSearch, "pnlSearch");
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlSearch_MouseDown);
            // 
            // label27
            // 
            this.label27.BackColor = System.Drawing.Color.FromArgb(124, 163, 188);
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.btnClose);
            this.panel6.Controls.Add(this.btnMinimize);
            resources.ApplyResources(this.panel6, "panel6");
            this.panel6.Name = "panel6";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.panel1.Controls.Add(this.btnFlag);
            this.panel1.Controls.Add(this.btnTabSettings);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // mnuLanguage
            // 
            this.mnuLanguage.ImageScalingSize = new System.Drawing.Size(22, 14);
            this.mnuLanguage.Name = "contextMenuStrip1";
            resources.ApplyResources(this.mnuLanguage, "mnuLanguage");
            // 
            // tmrOffer
            // 
            this.tmrOffer.Tick += new System.EventHandler(this.tmrOffer_Tick);
            // 
            // tmrPendingDownload
            // 
            this.tmrPendingDownload.Interval = 60000;
            this.tmrPendingDownload.Tick += new System.EventHandler(this.tmrPendingDownload_Tick);
            // 
            // tmrUpdated
            // 
            this.tmrUpdated.Tick += new System.EventHandler(this.tmrUpdated_Tick);
            // 
            // label23
            // 
            this.label23.BackColor = System.Drawing.Color.FromArgb(151, 151, 151);
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // label24
            // 
            this.label24.BackColor = System.Drawing.Color.FromArgb(151, 151, 151);
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label26
            // 
            this.label26.BackColor = System.Drawing.Color.FromArgb(151, 151, 151);
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            // 
            // lblTopRegistered
            // 
            resources.ApplyResources(this.lblTopRegistered, "lblTopRegistered");
            this.lblTopRegistered.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.lblTopRegistered.ForeColor = System.Drawing.Color.FromArgb(74, 251, 69);
            this.lblTopRegistered.Name = "lblTopRegistered";
            // 
            // lblTopUnregistered
            // 
            resources.ApplyResources(this.lblTopUnregistered, "lblTopUnregistered");
            this.lblTopUnregistered.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.lblTopUnregistered.ForeColor = System.Drawing.Color.FromArgb(167, 198, 216);
            this.lblTopUnregistered.Name = "lblTopUnregistered";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(151, 151, 151);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tmrWiseoffer
            // 
            this.tmrWiseoffer.Interval = 60000;
            // 
            // tmrIndividualDownload
            // 
            this.tmrIndividualDownload.Tick += new System.EventHandler(this.tmrIndividualDownload_Tick);
            // 
            // tmrComboOffer
            // 
            this.tmrComboOffer.Interval = 60000;
            this.tmrComboOffer.Tick += new System.EventHandler(this.tmrComboOffer_Tick);
            // 
            // tmrFreeMemory
            // 
            this.tmrFreeMemory.Interval = 60000;
            this.tmrFreeMemory.Tick += new System.EventHandler(this.tmrFreeMemory_Tick);
            // 
            // mnuContextGrid
            // 
            this.mnuContextGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuGridSelectAll,
            this.mnuGridClear,
            this.mnuGridSelect,
            this.toolStripSeparator1,
            this.mnuGridPlayPause,
            this.mnuGridStop,
            this.mnuGridRemove});
            this.mnuContextGrid.Name = "mnuContextGrid";
            this.mnuContextGrid.ShowImageMargin = false;
            resources.ApplyResources(this.mnuContextGrid, "mnuContextGrid");
            // 
            // mnuGridSelectAll
            // 
            this.mnuGridSelectAll.Name = "mnuGridSelectAll";
            resources.ApplyResources(this.mnuGridSelectAll, "mnuGridSelectAll");
            this.mnuGridSelectAll.Click += new System.EventHandler(this.mnuGridSelectAll_Click);
            // 
            // mnuGridClear
            // 
            this.mnuGridClear.Name = "mnuGridClear";
            resources.ApplyResources(this.mnuGridClear, "mnuGridClear");
            this.mnuGridClear.Click += new System.EventHandler(this.mnuGridClear_Click);
            // 
            // mnuGridSelect
            // 
            this.mnuGridSelect.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuGridSelectCompleted,
            this.mnuGridSelectDownloading,
            this.mnuGridSelectedPending,
            this.mnuGridSelectPaused,
            this.mnuGridSelectStopped,
            this.mnuGridSelectError});
            this.mnuGridSelect.Name = "mnuGridSelect";
            resources.ApplyResources(this.mnuGridSelect, "mnuGridSelect");
            // 
            // mnuGridSelectCompleted
            // 
            this.mnuGridSelectCompleted.Name = "mnuGridSelectCompleted";
            resources.ApplyResources(this.mnuGridSelectCompleted, "mnuGridSelectCompleted");
            this.mnuGridSelectCompleted.Click += new System.EventHandler(this.mnuGridSelectCompleted_Click);
            // 
            // mnuGridSelectDownloading
            // 
            this.mnuGridSelectDownloading.Name = "mnuGridSelectDownloading";
            resources.ApplyResources(this.mnuGridSelectDownloading, "mnuGridSelectDownloading");
            this.mnuGridSelectDownloading.Click += new System.EventHandler(this.mnuGridSelectDownloading_Click);
            // 
            // mnuGridSelectedPending
            // 
            this.mnuGridSelectedPending.Name = "mnuGridSelectedPending";
            resources.ApplyResources(this.mnuGridSelectedPending, "mnuGridSelectedPending");
            this.mnuGridSelectedPending.Click += new System.EventHandler(this.mnuGridSelectedPending_Click);
            // 
            // mnuGridSelectPaused
            // 
            this.mnuGridSelectPaused.Name = "mnuGridSelectPaused";
            resources.ApplyResources(this.mnuGridSelectPaused, "mnuGridSelectPaused");
            this.mnuGridSelectPaused.Click += new System.EventHandler(this.mnuGridSelectPaused_Click);
            // 
            // mnuGridSelectStopped
            // 
            this.mnuGridSelectStopped.Name = "mnuGridSelectStopped";
            resources.ApplyResources(this.mnuGridSelectStopped, "mnuGridSelectStopped");
            this.mnuGridSelectStopped.Click += new System.EventHandler(this.mnuGridSelectStopped_Click);
            // 
            // mnuGridSelectError
            // 
            this.mnuGridSelectError.Name = "mnuGridSelectError";
            resources.ApplyResources(this.mnuGridSelectError, "mnuGridSelectError");
            this.mnuGridSelectError.Click += new System.EventHandler(this.mnuGridSelectError_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // mnuGridPlayPause
            // 
            this.mnuGridPlayPause.Name = "mnuGridPlayPause";
            resources.ApplyResources(this.mnuGridPlayPause, "mnuGridPlayPause");
            this.mnuGridPlayPause.Click += new System.EventHandler(this.mnuGridPlayPause_Click);
            // 
            // mnuGridStop
            // 
            this.mnuGridStop.Name = "mnuGridStop";
            resources.ApplyResources(this.mnuGridStop, "mnuGridStop");
            this.mnuGridStop.Click += new System.EventHandler(this.mnuGridStop_Click);
            // 
            // mnuGridRemove
            // 
            this.mnuGridRemove.Name = "mnuGridRemove";
            resources.ApplyResources(this.mnuGridRemove, "mnuGridRemove");
            this.mnuGridRemove.Click += new System.EventHandler(this.mnuGridRemove_Click);
            // 
            // btnDaysRemaining
            // 
            this.btnDaysRemaining.BackColor = System.Drawing.Color.FromArgb(0, 172, 0);
            this.btnDaysRemaining.ControlId = 0;
            this.btnDaysRemaining.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.btnDaysRemaining.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings1.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings1.BottomBorderWidth = 0;
            borderSettings1.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings1.LeftBorderWidth = 0;
            borderSettings1.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings1.RightBorderWidth = 0;
            borderSettings1.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings1.TopBorderWidth = 0;
            this.btnDaysRemaining.DisabledBorderSettings = borderSettings1;
            this.btnDaysRemaining.DisabledFont = null;
            this.btnDaysRemaining.DisabledForecolor = System.Drawing.Color.White;
            this.btnDaysRemaining.DisabledImage = null;
            this.btnDaysRemaining.DownBackColor = System.Drawing.Color.Empty;
            borderSettings2.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings2.BottomBorderWidth = 0;
            borderSettings2.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings2.LeftBorderWidth = 0;
            borderSettings2.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings2.RightBorderWidth = 0;
            borderSettings2.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings2.TopBorderWidth = 0;
            this.btnDaysRemaining.DownBorderSettings = borderSettings2;
            this.btnDaysRemaining.DownFont = null;
            this.btnDaysRemaining.DownForecolor = System.Drawing.Color.White;
            this.btnDaysRemaining.DownImage = null;
            this.btnDaysRemaining.ForeColor = System.Drawing.Color.White;
            this.btnDaysRemaining.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings3.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings3.BottomBorderWidth = 0;
            borderSettings3.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings3.LeftBorderWidth = 0;
            borderSettings3.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings3.RightBorderWidth = 0;
            borderSettings3.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings3.TopBorderWidth = 0;
            this.btnDaysRemaining.HoverBorderSettings = borderSettings3;
            this.btnDaysRemaining.HoverFont = null;
            this.btnDaysRemaining.HoverForecolor = System.Drawing.Color.White;
            this.btnDaysRemaining.HoverImage = null;
            resources.ApplyResources(this.btnDaysRemaining, "btnDaysRemaining");
            this.btnDaysRemaining.LeftDisabledImage = null;
            this.btnDaysRemaining.LeftDownImage = null;
            this.btnDaysRemaining.LeftHoverImage = null;
            this.btnDaysRemaining.LeftNormalImage = null;
            this.btnDaysRemaining.Name = "btnDaysRemaining";
            borderSettings4.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings4.BottomBorderWidth = 0;
            borderSettings4.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings4.LeftBorderWidth = 0;
            borderSettings4.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings4.RightBorderWidth = 0;
            borderSettings4.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings4.TopBorderWidth = 0;
            this.btnDaysRemaining.NormalBorderSettings = borderSettings4;
            this.btnDaysRemaining.NormalImage = null;
            this.btnDaysRemaining.ResizableButton = false;
            this.btnDaysRemaining.RightDisabledImage = null;
            this.btnDaysRemaining.RightDownImage = null;
            this.btnDaysRemaining.RightHoverImage = null;
            this.btnDaysRemaining.RightNormalImage = null;
            this.btnDaysRemaining.TextHeight = 0F;
            this.btnDaysRemaining.TextLeft = 0F;
            this.btnDaysRemaining.TextTop = 0F;
            this.btnDaysRemaining.TextWidth = 93F;
            this.btnDaysRemaining.ThreePartImage = false;
            this.btnDaysRemaining.UseColorTransition = false;
            this.btnDaysRemaining.UseCompatibleTextRendering = true;
            this.btnDaysRemaining.UseDefaultAppearance = false;
            this.btnDaysRemaining.UseTextHeight = false;
            this.btnDaysRemaining.UseTextLeft = false;
            this.btnDaysRemaining.UseTextTop = false;
            this.btnDaysRemaining.UseTextWidth = true;
            this.btnDaysRemaining.UseVisualStyleBackColor = false;
            this.btnDaysRemaining.WrapText = false;
            // 
            // btnTopRegisterNow
            // 
            this.btnTopRegisterNow.BackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.btnTopRegisterNow.ControlId = 0;
            this.btnTopRegisterNow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTopRegisterNow.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings5.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings5.BottomBorderWidth = 0;
            borderSettings5.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings5.LeftBorderWidth = 0;
            borderSettings5.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings5.RightBorderWidth = 0;
            borderSettings5.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings5.TopBorderWidth = 0;
            this.btnTopRegisterNow.DisabledBorderSettings = borderSettings5;
            this.btnTopRegisterNow.DisabledFont = null;
            this.btnTopRegisterNow.DisabledForecolor = System.Drawing.Color.FromArgb(50, 44, 34);
            this.btnTopRegisterNow.DisabledImage = null;
            this.btnTopRegisterNow.DownBackColor = System.Drawing.Color.Empty;
            borderSettings6.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings6.BottomBorderWidth = 0;
            borderSettings6.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings6.LeftBorderWidth = 0;
            borderSettings6.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings6.RightBorderWidth = 0;
            borderSettings6.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings6.TopBorderWidth = 0;
            this.btnTopRegisterNow.DownBorderSettings = borderSettings6;
            this.btnTopRegisterNow.DownFont = null;
            this.btnTopRegisterNow.DownForecolor = System.Drawing.Color.FromArgb(50, 44, 34);
            this.btnTopRegisterNow.DownImage = null;
            this.btnTopRegisterNow.ForeColor = System.Drawing.Color.FromArgb(50, 44, 34);
            this.btnTopRegisterNow.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings7.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings7.BottomBorderWidth = 0;
            borderSettings7.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings7.LeftBorderWidth = 0;
            borderSettings7.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings7.RightBorderWidth = 0;
            borderSettings7.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings7.TopBorderWidth = 0;
            this.btnTopRegisterNow.HoverBorderSettings = borderSettings7;
            this.btnTopRegisterNow.HoverFont = null;
            this.btnTopRegisterNow.HoverForecolor = System.Drawing.Color.FromArgb(50, 44, 34);
            this.btnTopRegisterNow.HoverImage = null;
            resources.ApplyResources(this.btnTopRegisterNow, "btnTopRegisterNow");
            this.btnTopRegisterNow.LeftDisabledImage = null;
            this.btnTopRegisterNow.LeftDownImage = null;
            this.btnTopRegisterNow.LeftHoverImage = null;
            this.btnTopRegisterNow.LeftNormalImage = null;
            this.btnTopRegisterNow.Name = "btnTopRegisterNow";
            borderSettings8.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings8.BottomBorderWidth = 0;
            borderSettings8.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings8.LeftBorderWidth = 0;
            borderSettings8.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings8.RightBorderWidth = 0;
            borderSettings8.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings8.TopBorderWidth = 0;
            this.btnTopRegisterNow.NormalBorderSettings = borderSettings8;
            this.btnTopRegisterNow.NormalImage = global::VideoGrabber.Properties.Resources.header_redcolorbox;
            this.btnTopRegisterNow.ResizableButton = false;
            this.btnTopRegisterNow.RightDisabledImage = null;
            this.btnTopRegisterNow.RightDownImage = null;
            this.btnTopRegisterNow.RightHoverImage = null;
            this.btnTopRegisterNow.RightNormalImage = null;
            this.btnTopRegisterNow.TextHeight = 0F;
            this.btnTopRegisterNow.TextLeft = 0F;
            this.btnTopRegisterNow.TextTop = 0F;
            this.btnTopRegisterNow.TextWidth = 93F;
            this.btnTopRegisterNow.ThreePartImage = false;
            this.btnTopRegisterNow.UseColorTransition = false;
            this.btnTopRegisterNow.UseCompatibleTextRendering = true;
            this.btnTopRegisterNow.UseDefaultAppearance = false;
            this.btnTopRegisterNow.UseTextHeight = false;
            this.btnTopRegisterNow.UseTextLeft = false;
            this.btnTopRegisterNow.UseTextTop = false;
            this.btnTopRegisterNow.UseTextWidth = false;
            this.btnTopRegisterNow.UseVisualStyleBackColor = false;
            this.btnTopRegisterNow.WrapText = false;
            this.btnTopRegisterNow.Click += new System.EventHandler(this.btnTopRegisterNow_Click);
            // 
            // btnClose
            // 
            this.btnClose.ControlId = 0;
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings9.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings9.BottomBorderWidth = 0;
            borderSettings9.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings9.LeftBorderWidth = 0;
            borderSettings9.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings9.RightBorderWidth = 0;
            borderSettings9.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings9.TopBorderWidth = 0;
            this.btnClose.DisabledBorderSettings = borderSettings9;
            this.btnClose.DisabledFont = null;
            this.btnClose.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnClose.DisabledImage = null;
            this.btnClose.DownBackColor = System.Drawing.Color.Empty;
            borderSettings10.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings10.BottomBorderWidth = 0;
            borderSettings10.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings10.LeftBorderWidth = 0;
            borderSettings10.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings10.RightBorderWidth = 0;
            borderSettings10.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings10.TopBorderWidth = 0;
            this.btnClose.DownBorderSettings = borderSettings10;
            this.btnClose.DownFont = null;
            this.btnClose.DownForecolor = System.Drawing.Color.Empty;
            this.btnClose.DownImage = global::VideoGrabber.Properties.Resources.close_d;
            this.btnClose.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings11.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings11.BottomBorderWidth = 0;
            borderSettings11.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings11.LeftBorderWidth = 0;
            borderSettings11.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings11.RightBorderWidth = 0;
            borderSettings11.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings11.TopBorderWidth = 0;
            this.btnClose.HoverBorderSettings = borderSettings11;
            this.btnClose.HoverFont = null;
            this.btnClose.HoverForecolor = System.Drawing.Color.Empty;
            this.btnClose.HoverImage = global::VideoGrabber.Properties.Resources.close_h;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.LeftDisabledImage = null;
            this.btnClose.LeftDownImage = null;
            this.btnClose.LeftHoverImage = null;
            this.btnClose.LeftNormalImage = null;
            this.btnClose.Name = "btnClose";
            borderSettings12.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings12.BottomBorderWidth = 0;
            borderSettings12.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings12.LeftBorderWidth = 0;
            borderSettings12.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings12.RightBorderWidth = 0;
            borderSettings12.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings12.TopBorderWidth = 0;
            this.btnClose.NormalBorderSettings = borderSettings12;
            this.btnClose.NormalImage = global::VideoGrabber.Properties.Resources.close_n;
            this.btnClose.ResizableButton = false;
            this.btnClose.RightDisabledImage = null;
            this.btnClose.RightDownImage = null;
            this.btnClose.RightHoverImage = null;
            this.btnClose.RightNormalImage = null;
            this.btnClose.TextHeight = 0F;
            this.btnClose.TextLeft = 0F;
            this.btnClose.TextTop = 0F;
            this.btnClose.TextWidth = 0F;
            this.btnClose.ThreePartImage = false;
            this.btnClose.UseColorTransition = false;
            this.btnClose.UseCompatibleTextRendering = true;
            this.btnClose.UseDefaultAppearance = false;
            this.btnClose.UseTextHeight = false;
            this.btnClose.UseTextLeft = false;
            this.btnClose.UseTextTop = false;
            this.btnClose.UseTextWidth = false;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.WrapText = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnMinimize
            // 
            this.btnMinimize.ControlId = 0;
            this.btnMinimize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMinimize.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings13.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings13.BottomBorderWidth = 0;
            borderSettings13.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings13.LeftBorderWidth = 0;
            borderSettings13.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings13.RightBorderWidth = 0;
            borderSettings13.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings13.TopBorderWidth = 0;
            this.btnMinimize.DisabledBorderSettings = borderSettings13;
            this.btnMinimize.DisabledFont = null;
            this.btnMinimize.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnMinimize.DisabledImage = null;
            this.btnMinimize.DownBackColor = System.Drawing.Color.Empty;
            borderSettings14.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings14.BottomBorderWidth = 0;
            borderSettings14.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings14.LeftBorderWidth = 0;
            borderSettings14.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings14.RightBorderWidth = 0;
            borderSettings14.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings14.TopBorderWidth = 0;
            this.btnMinimize.DownBorderSettings = borderSettings14;
            this.btnMinimize.DownFont = null;
            this.btnMinimize.DownForecolor = System.Drawing.Color.Empty;
            this.btnMinimize.DownImage = global::VideoGrabber.Properties.Resources.minimize_d;
            this.btnMinimize.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings15.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings15.BottomBorderWidth = 0;
            borderSettings15.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings15.LeftBorderWidth = 0;
            borderSettings15.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings15.RightBorderWidth = 0;
            borderSettings15.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings15.TopBorderWidth = 0;
            this.btnMinimize.HoverBorderSettings = borderSettings15;
            this.btnMinimize.HoverFont = null;
            this.btnMinimize.HoverForecolor = System.Drawing.Color.Empty;
            this.btnMinimize.HoverImage = global::VideoGrabber.Properties.Resources.minimize_h;
            resources.ApplyResources(this.btnMinimize, "btnMinimize");
            this.btnMinimize.LeftDisabledImage = null;
            this.btnMinimize.LeftDownImage = null;
            this.btnMinimize.LeftHoverImage = null;
            this.btnMinimize.LeftNormalImage = null;
            this.btnMinimize.Name = "btnMinimize";
            borderSettings16.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings16.BottomBorderWidth = 0;
            borderSettings16.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings16.LeftBorderWidth = 0;
            borderSettings16.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings16.RightBorderWidth = 0;
            borderSettings16.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings16.TopBorderWidth = 0;
            this.btnMinimize.NormalBorderSettings = borderSettings16;
            this.btnMinimize.NormalImage = global::VideoGrabber.Properties.Resources.minimize_n;
            this.btnMinimize.ResizableButton = false;
            this.btnMinimize.RightDisabledImage = null;
            this.btnMinimize.RightDownImage = null;
            this.btnMinimize.RightHoverImage = null;
            this.btnMinimize.RightNormalImage = null;
            this.btnMinimize.TextHeight = 0F;
            this.btnMinimize.TextLeft = 0F;
            this.btnMinimize.TextTop = 0F;
            this.btnMinimize.TextWidth = 0F;
            this.btnMinimize.ThreePartImage = false;
            this.btnMinimize.UseColorTransition = false;
            this.btnMinimize.UseCompatibleTextRendering = true;
            this.btnMinimize.UseDefaultAppearance = false;
            this.btnMinimize.UseTextHeight = false;
            this.btnMinimize.UseTextLeft = false;
            this.btnMinimize.UseTextTop = false;
            this.btnMinimize.UseTextWidth = false;
            this.btnMinimize.UseVisualStyleBackColor = true;
            this.btnMinimize.WrapText = false;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // btnFlag
            // 
            this.btnFlag.ControlId = 0;
            this.btnFlag.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnFlag.DisabledBackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            borderSettings17.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings17.BottomBorderWidth = 0;
            borderSettings17.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings17.LeftBorderWidth = 0;
            borderSettings17.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings17.RightBorderWidth = 0;
            borderSettings17.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings17.TopBorderWidth = 0;
            this.btnFlag.DisabledBorderSettings = borderSettings17;
            this.btnFlag.DisabledFont = null;
            this.btnFlag.DisabledForecolor = System.Drawing.Color.White;
            this.btnFlag.DisabledImage = null;
            this.btnFlag.DownBackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            borderSettings18.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings18.BottomBorderWidth = 0;
            borderSettings18.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings18.LeftBorderWidth = 0;
            borderSettings18.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings18.RightBorderWidth = 0;
            borderSettings18.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings18.TopBorderWidth = 0;
            this.btnFlag.DownBorderSettings = borderSettings18;
            this.btnFlag.DownFont = null;
            this.btnFlag.DownForecolor = System.Drawing.Color.White;
            this.btnFlag.DownImage = null;
            resources.ApplyResources(this.btnFlag, "btnFlag");
            this.btnFlag.ForeColor = System.Drawing.Color.White;
            this.btnFlag.HoverBackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            borderSettings19.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings19.BottomBorderWidth = 0;
            borderSettings19.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings19.LeftBorderWidth = 0;
            borderSettings19.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings19.RightBorderWidth = 0;
            borderSettings19.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings19.TopBorderWidth = 0;
            this.btnFlag.HoverBorderSettings = borderSettings19;
            this.btnFlag.HoverFont = null;
            this.btnFlag.HoverForecolor = System.Drawing.Color.White;
            this.btnFlag.HoverImage = null;
            this.btnFlag.LeftDisabledImage = null;
            this.btnFlag.LeftDownImage = null;
            this.btnFlag.LeftHoverImage = null;
            this.btnFlag.LeftNormalImage = null;
            this.btnFlag.Name = "btnFlag";
            borderSettings20.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings20.BottomBorderWidth = 0;
            borderSettings20.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings20.LeftBorderWidth = 0;
            borderSettings20.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings20.RightBorderWidth = 0;
            borderSettings20.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings20.TopBorderWidth = 0;
            this.btnFlag.NormalBorderSettings = borderSettings20;
            this.btnFlag.NormalImage = null;
            this.btnFlag.ResizableButton = false;
            this.btnFlag.RightDisabledImage = null;
            this.btnFlag.RightDownImage = null;
            this.btnFlag.RightHoverImage = null;
            this.btnFlag.RightNormalImage = null;
            this.btnFlag.TextHeight = 0F;
            this.btnFlag.TextLeft = 4F;
            this.btnFlag.TextTop = 0F;
            this.btnFlag.TextWidth = 0F;
            this.btnFlag.ThreePartImage = false;
            this.btnFlag.UseColorTransition = false;
            this.btnFlag.UseCompatibleTextRendering = true;
            this.btnFlag.UseDefaultAppearance = false;
            this.btnFlag.UseTextHeight = false;
            this.btnFlag.UseTextLeft = true;
            this.btnFlag.UseTextTop = false;
            this.btnFlag.UseTextWidth = false;
            this.btnFlag.UseVisualStyleBackColor = true;
            this.btnFlag.WrapText = false;
            this.btnFlag.Click += new System.EventHandler(this.btnFlag_Click);
            // 
            // btnTabSettings
            // 
            this.btnTabSettings.ControlId = 0;
            this.btnTabSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTabSettings.DisabledBackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            borderSettings21.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings21.BottomBorderWidth = 0;
            borderSettings21.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings21.LeftBorderWidth = 0;
            borderSettings21.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings21.RightBorderWidth = 0;
            borderSettings21.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings21.TopBorderWidth = 0;
            this.btnTabSettings.DisabledBorderSettings = borderSettings21;
            this.btnTabSettings.DisabledFont = null;
            this.btnTabSettings.DisabledForecolor = System.Drawing.Color.White;
            this.btnTabSettings.DisabledImage = null;
            this.btnTabSettings.DownBackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            borderSettings22.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings22.BottomBorderWidth = 0;
            borderSettings22.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings22.LeftBorderWidth = 0;
            borderSettings22.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings22.RightBorderWidth = 0;
            borderSettings22.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings22.TopBorderWidth = 0;
            this.btnTabSettings.DownBorderSettings = borderSettings22;
            this.btnTabSettings.DownFont = null;
            this.btnTabSettings.DownForecolor = System.Drawing.Color.White;
            this.btnTabSettings.DownImage = null;
            resources.ApplyResources(this.btnTabSettings, "btnTabSettings");
            this.btnTabSettings.ForeColor = System.Drawing.Color.White;
            this.btnTabSettings.HoverBackColor = System.Drawing.Color.FromArgb(42, 42, 42);
            borderSettings23.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings23.BottomBorderWidth = 0;
            borderSettings23.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings23.LeftBorderWidth = 0;
            borderSettings23.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings23.RightBorderWidth = 0;
            borderSettings23.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings23.TopBorderWidth = 0;
            this.btnTabSettings.HoverBorderSettings = borderSettings23;
            this.btnTabSettings.HoverFont = null;
            this.btnTabSettings.HoverForecolor = System.Drawing.Color.White;
            this.btnTabSettings.HoverImage = null;
            this.btnTabSettings.LeftDisabledImage = null;
            this.btnTabSettings.LeftDownImage = null;
            this.btnTabSettings.LeftHoverImage = null;
            this.btnTabSettings.LeftNormalImage = null;
            this.btnTabSettings.Name = "btnTabSettings";
            borderSettings24.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings24.BottomBorderWidth = 0;
            borderSettings24.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings24.LeftBorderWidth = 0;
            borderSettings24.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings24.RightBorderWidth = 0;
            borderSettings24.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings24.TopBorderWidth = 0;
            this.btnTabSettings.NormalBorderSettings = borderSettings24;
            this.btnTabSettings.NormalImage = null;
            this.btnTabSettings.ResizableButton = false;
            this.btnTabSettings.RightDisabledImage = null;
            this.btnTabSettings.RightDownImage = null;
            this.btnTabSettings.RightHoverImage = null;
            this.btnTabSettings.RightNormalImage = null;
            this.btnTabSettings.TextHeight = 0F;
            this.btnTabSettings.TextLeft = 0F;
            this.btnTabSettings.TextTop = 0F;
            this.btnTabSettings.TextWidth = 75F;
            this.btnTabSettings.ThreePartImage = false;
            this.btnTabSettings.UseColorTransition = false;
            this.btnTabSettings.UseCompatibleTextRendering = true;
            this.btnTabSettings.UseDefaultAppearance = false;
            this.btnTabSettings.UseTextHeight = false;
            this.btnTabSettings.UseTextLeft = true;
            this.btnTabSettings.UseTextTop = false;
            this.btnTabSettings.UseTextWidth = true;
            this.btnTabSettings.UseVisualStyleBackColor = true;
            this.btnTabSettings.WrapText = false;
            this.btnTabSettings.Click += new System.EventHandler(this.btnTabSettings_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.ControlId = 0;
            this.btnDownload.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDownload.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings25.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings25.BottomBorderWidth = 0;
            borderSettings25.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings25.LeftBorderWidth = 0;
            borderSettings25.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings25.RightBorderWidth = 0;
            borderSettings25.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings25.TopBorderWidth = 0;
            this.btnDownload.DisabledBorderSettings = borderSettings25;
            this.btnDownload.DisabledFont = null;
            this.btnDownload.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnDownload.DisabledImage = null;
            this.btnDownload.DownBackColor = System.Drawing.Color.Empty;
            borderSettings26.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings26.BottomBorderWidth = 0;
            borderSettings26.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings26.LeftBorderWidth = 0;
            borderSettings26.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings26.RightBorderWidth = 0;
            borderSettings26.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings26.TopBorderWidth = 0;
            this.btnDownload.DownBorderSettings = borderSettings26;
            this.btnDownload.DownFont = null;
            this.btnDownload.DownForecolor = System.Drawing.Color.Empty;
            this.btnDownload.DownImage = global::VideoGrabber.Properties.Resources.download_d;
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.ForeColor = System.Drawing.Color.White;
            this.btnDownload.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings27.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings27.BottomBorderWidth = 0;
            borderSettings27.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings27.LeftBorderWidth = 0;
            borderSettings27.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings27.RightBorderWidth = 0;
            borderSettings27.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings27.TopBorderWidth = 0;
            this.btnDownload.HoverBorderSettings = borderSettings27;
            this.btnDownload.HoverFont = null;
            this.btnDownload.HoverForecolor = System.Drawing.Color.Empty;
            this.btnDownload.HoverImage = global::VideoGrabber.Properties.Resources.download_h;
            this.btnDownload.LeftDisabledImage = null;
            this.btnDownload.LeftDownImage = null;
            this.btnDownload.LeftHoverImage = null;
            this.btnDownload.LeftNormalImage = null;
            this.btnDownload.Name = "btnDownload";
            borderSettings28.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings28.BottomBorderWidth = 0;
            borderSettings28.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings28.LeftBorderWidth = 0;
            borderSettings28.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings28.RightBorderWidth = 0;
            borderSettings28.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings28.TopBorderWidth = 0;
            this.btnDownload.NormalBorderSettings = borderSettings28;
            this.btnDownload.NormalImage = global::VideoGrabber.Properties.Resources.download_n;
            this.btnDownload.ResizableButton = false;
            this.btnDownload.RightDisabledImage = null;
            this.btnDownload.RightDownImage = null;
            this.btnDownload.RightHoverImage = null;
            this.btnDownload.RightNormalImage = null;
            this.btnDownload.TextHeight = 0F;
            this.btnDownload.TextLeft = 73F;
            this.btnDownload.TextTop = 0F;
            this.btnDownload.TextWidth = 0F;
            this.btnDownload.ThreePartImage = false;
            this.btnDownload.UseColorTransition = false;
            this.btnDownload.UseCompatibleTextRendering = true;
            this.btnDownload.UseDefaultAppearance = false;
            this.btnDownload.UseTextHeight = false;
            this.btnDownload.UseTextLeft = true;
            this.btnDownload.UseTextTop = false;
            this.btnDownload.UseTextWidth = false;
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.WrapText = false;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnConvertVideo
            // 
            this.btnConvertVideo.BorderColor = System.Drawing.Color.FromArgb(108, 108, 108);
            this.btnConvertVideo.DisabledColor = System.Drawing.Color.White;
            this.btnConvertVideo.DownColor = System.Drawing.Color.FromArgb(255, 255, 128);
            resources.ApplyResources(this.btnConvertVideo, "btnConvertVideo");
            this.btnConvertVideo.ForeColor = System.Drawing.Color.Black;
            this.btnConvertVideo.HoverColor = System.Drawing.Color.Yellow;
            this.btnConvertVideo.Name = "btnConvertVideo";
            this.btnConvertVideo.NormalColor = System.Drawing.Color.FromArgb(255, 255, 192);
            this.btnConvertVideo.UseCompatibleTextRendering = true;
            this.btnConvertVideo.UseVisualStyleBackColor = true;
            this.btnConvertVideo.Click += new System.EventHandler(this.btnConvertVideo_Click);
            // 
            // btnPasteUrl
            // 
            this.btnPasteUrl.ControlId = 0;
            this.btnPasteUrl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPasteUrl.DisabledBackColor = System.Drawing.Color.FromArgb(2, 100, 222);
            borderSettings29.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings29.BottomBorderWidth = 0;
            borderSettings29.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings29.LeftBorderWidth = 0;
            borderSettings29.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings29.RightBorderWidth = 0;
            borderSettings29.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings29.TopBorderWidth = 0;
            this.btnPasteUrl.DisabledBorderSettings = borderSettings29;
            this.btnPasteUrl.DisabledFont = null;
            this.btnPasteUrl.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnPasteUrl.DisabledImage = null;
            this.btnPasteUrl.DownBackColor = System.Drawing.Color.Empty;
            borderSettings30.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings30.BottomBorderWidth = 0;
            borderSettings30.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings30.LeftBorderWidth = 0;
            borderSettings30.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings30.RightBorderWidth = 0;
            borderSettings30.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings30.TopBorderWidth = 0;
            this.btnPasteUrl.DownBorderSettings = borderSettings30;
            this.btnPasteUrl.DownFont = null;
            this.btnPasteUrl.DownForecolor = System.Drawing.Color.FromArgb(2, 100, 222);
            this.btnPasteUrl.DownImage = global::VideoGrabber.Properties.Resources.pasturl_btn_middle_d;
            resources.ApplyResources(this.btnPasteUrl, "btnPasteUrl");
            this.btnPasteUrl.ForeColor = System.Drawing.Color.FromArgb(2, 100, 222);
            this.btnPasteUrl.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings31.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings31.BottomBorderWidth = 0;
            borderSettings31.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings31.LeftBorderWidth = 0;
            borderSettings31.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings31.RightBorderWidth = 0;
            borderSettings31.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings31.TopBorderWidth = 0;
            this.btnPasteUrl.HoverBorderSettings = borderSettings31;
            this.btnPasteUrl.HoverFont = null;
            this.btnPasteUrl.HoverForecolor = System.Drawing.Color.FromArgb(2, 100, 222);
            this.btnPasteUrl.HoverImage = global::VideoGrabber.Properties.Resources.pasturl_btn_middle_h;
            this.btnPasteUrl.LeftDisabledImage = null;
            this.btnPasteUrl.LeftDownImage = global::VideoGrabber.Properties.Resources.pasturl_btn_left_d;
            this.btnPasteUrl.LeftHoverImage = global::VideoGrabber.Properties.Resources.pasturl_btn_left_h;
            this.btnPasteUrl.LeftNormalImage = global::VideoGrabber.Properties.Resources.pasturl_btn_left_n;
            this.btnPasteUrl.Name = "btnPasteUrl";
            borderSettings32.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings32.BottomBorderWidth = 0;
            borderSettings32.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings32.LeftBorderWidth = 0;
            borderSettings32.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings32.RightBorderWidth = 0;
            borderSettings32.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings32.TopBorderWidth = 0;
            this.btnPasteUrl.NormalBorderSettings = borderSettings32;
            this.btnPasteUrl.NormalImage = global::VideoGrabber.Properties.Resources.pasturl_btn_middle_n;
            this.btnPasteUrl.ResizableButton = true;
            this.btnPasteUrl.RightDisabledImage = null;
            this.btnPasteUrl.RightDownImage = global::VideoGrabber.Properties.Resources.pasturl_btn_right_d;
            this.btnPasteUrl.RightHoverImage = global::VideoGrabber.Properties.Resources.pasturl_btn_right_h;
            this.btnPasteUrl.RightNormalImage = global::VideoGrabber.Properties.Resources.pasturl_btn_right_n;
            this.btnPasteUrl.TextHeight = 0F;
            this.btnPasteUrl.TextLeft = 0F;
            this.btnPasteUrl.TextTop = 0F;
            this.btnPasteUrl.TextWidth = 0F;
            this.btnPasteUrl.ThreePartImage = true;
            this.btnPasteUrl.UseColorTransition = false;
            this.btnPasteUrl.UseCompatibleTextRendering = true;
            this.btnPasteUrl.UseDefaultAppearance = false;
            this.btnPasteUrl.UseTextHeight = false;
            this.btnPasteUrl.UseTextLeft = false;
            this.btnPasteUrl.UseTextTop = false;
            this.btnPasteUrl.UseTextWidth = false;
            this.btnPasteUrl.UseVisualStyleBackColor = true;
            this.btnPasteUrl.WrapText = false;
            this.btnPasteUrl.Click += new System.EventHandler(this.btnPasteUrl_Click);
            // 
            // btnTabRegister
            // 
            this.btnTabRegister.ControlId = 0;
            this.btnTabRegister.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTabRegister.DisabledBackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            borderSettings33.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings33.BottomBorderWidth = 0;
            borderSettings33.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings33.LeftBorderWidth = 0;
            borderSettings33.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings33.RightBorderWidth = 0;
            borderSettings33.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings33.TopBorderWidth = 0;
            this.btnTabRegister.DisabledBorderSettings = borderSettings33;
            this.btnTabRegister.DisabledFont = null;
            this.btnTabRegister.DisabledForecolor = System.Drawing.Color.Black;
            this.btnTabRegister.DisabledImage = null;
            this.btnTabRegister.DownBackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            borderSettings34.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings34.BottomBorderWidth = 0;
            borderSettings34.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings34.LeftBorderWidth = 0;
            borderSettings34.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings34.RightBorderWidth = 0;
            borderSettings34.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings34.TopBorderWidth = 0;
            this.btnTabRegister.DownBorderSettings = borderSettings34;
            this.btnTabRegister.DownFont = null;
            this.btnTabRegister.DownForecolor = System.Drawing.Color.White;
            this.btnTabRegister.DownImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.DownImage")));
            resources.ApplyResources(this.btnTabRegister, "btnTabRegister");
            this.btnTabRegister.ForeColor = System.Drawing.Color.White;
            this.btnTabRegister.HoverBackColor = System.Drawing.Color.FromArgb(37, 101, 144);
            borderSettings35.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings35.BottomBorderWidth = 0;
            borderSettings35.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings35.LeftBorderWidth = 0;
            borderSettings35.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings35.RightBorderWidth = 0;
            borderSettings35.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings35.TopBorderWidth = 0;
            this.btnTabRegister.HoverBorderSettings = borderSettings35;
            this.btnTabRegister.HoverFont = null;
            this.btnTabRegister.HoverForecolor = System.Drawing.Color.White;
            this.btnTabRegister.HoverImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.HoverImage")));
            this.btnTabRegister.LeftDisabledImage = null;
            this.btnTabRegister.LeftDownImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.LeftDownImage")));
            this.btnTabRegister.LeftHoverImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.LeftHoverImage")));
            this.btnTabRegister.LeftNormalImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.LeftNormalImage")));
            this.btnTabRegister.Name = "btnTabRegister";
            borderSettings36.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings36.BottomBorderWidth = 0;
            borderSettings36.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings36.LeftBorderWidth = 0;
            borderSettings36.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings36.RightBorderWidth = 0;
            borderSettings36.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings36.TopBorderWidth = 0;
            this.btnTabRegister.NormalBorderSettings = borderSettings36;
            this.btnTabRegister.NormalImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.NormalImage")));
            this.btnTabRegister.ResizableButton = true;
            this.btnTabRegister.RightDisabledImage = null;
            this.btnTabRegister.RightDownImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.RightDownImage")));
            this.btnTabRegister.RightHoverImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.RightHoverImage")));
            this.btnTabRegister.RightNormalImage = ((System.Drawing.Image)(resources.GetObject("btnTabRegister.RightNormalImage")));
            this.btnTabRegister.TextHeight = 0F;
            this.btnTabRegister.TextLeft = 33F;
            this.btnTabRegister.TextTop = 0F;
            this.btnTabRegister.TextWidth = 110F;
            this.btnTabRegister.ThreePartImage = true;
            this.btnTabRegister.UseColorTransition = false;
            this.btnTabRegister.UseCompatibleTextRendering = true;
            this.btnTabRegister.UseDefaultAppearance = false;
            this.btnTabRegister.UseTextHeight = false;
            this.btnTabRegister.UseTextLeft = true;
            this.btnTabRegister.UseTextTop = false;
            this.btnTabRegister.UseTextWidth = true;
            this.btnTabRegister.UseVisualStyleBackColor = true;
            this.btnTabRegister.WrapText = true;
            this.btnTabRegister.Click += new System.EventHandler(this.btnTabRegister_Click);
            // 
            // tabDownloadList
            // 
            this.tabDownloadList.BackColor = System.Drawing.Color.Transparent;
            closeButton1.Bounds = new System.Drawing.Rectangle(0, 0, 0, 0);
            closeButton1.ButtonState = eButtonState.Normal;
            closeButton1.DownImage = null;
            closeButton1.HoverImage = null;
            closeButton1.NormalImage = null;
            closeButton1.ShowButton = false;
            closeButton1.ToolTipText = "";
            this.tabDownloadList.CloseButton = closeButton1;
            this.tabDownloadList.ControlId = 0;
            this.tabDownloadList.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tabDownloadList.DisabledBackColor = System.Drawing.Color.Black;
            borderSettings37.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings37.BottomBorderWidth = 0;
            borderSettings37.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings37.LeftBorderWidth = 0;
            borderSettings37.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings37.RightBorderWidth = 0;
            borderSettings37.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings37.TopBorderWidth = 0;
            this.tabDownloadList.DisabledBorderSettings = borderSettings37;
            this.tabDownloadList.DisabledFont = null;
            this.tabDownloadList.DisabledForecolor = System.Drawing.Color.White;
            this.tabDownloadList.DisabledImage = null;
            this.tabDownloadList.DownBackColor = System.Drawing.Color.Black;
            borderSettings38.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings38.BottomBorderWidth = 0;
            borderSettings38.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings38.LeftBorderWidth = 0;
            borderSettings38.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings38.RightBorderWidth = 0;
            borderSettings38.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings38.TopBorderWidth = 0;
            this.tabDownloadList.DownBorderSettings = borderSettings38;
            this.tabDownloadList.DownFont = null;
            this.tabDownloadList.DownForecolor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.tabDownloadList.DownImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.DownImage")));
            resources.ApplyResources(this.tabDownloadList, "tabDownloadList");
            this.tabDownloadList.ForeColor = System.Drawing.Color.White;
            this.tabDownloadList.HoverBackColor = System.Drawing.Color.Black;
            borderSettings39.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings39.BottomBorderWidth = 0;
            borderSettings39.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings39.LeftBorderWidth = 0;
            borderSettings39.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings39.RightBorderWidth = 0;
            borderSettings39.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings39.TopBorderWidth = 0;
            this.tabDownloadList.HoverBorderSettings = borderSettings39;
            this.tabDownloadList.HoverFont = null;
            this.tabDownloadList.HoverForecolor = System.Drawing.Color.White;
            this.tabDownloadList.HoverImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.HoverImage")));
            this.tabDownloadList.LeftDisabledImage = null;
            this.tabDownloadList.LeftDownImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.LeftDownImage")));
            this.tabDownloadList.LeftHoverImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.LeftHoverImage")));
            this.tabDownloadList.LeftNormalImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.LeftNormalImage")));
            this.tabDownloadList.LoadingComplete = false;
            this.tabDownloadList.Name = "tabDownloadList";
            borderSettings40.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings40.BottomBorderWidth = 0;
            borderSettings40.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings40.LeftBorderWidth = 0;
            borderSettings40.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings40.RightBorderWidth = 0;
            borderSettings40.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings40.TopBorderWidth = 0;
            this.tabDownloadList.NormalBorderSettings = borderSettings40;
            this.tabDownloadList.NormalImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.NormalImage")));
            this.tabDownloadList.ResizableButton = true;
            this.tabDownloadList.RightDisabledImage = null;
            this.tabDownloadList.RightDownImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.RightDownImage")));
            this.tabDownloadList.RightHoverImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.RightHoverImage")));
            this.tabDownloadList.RightNormalImage = ((System.Drawing.Image)(resources.GetObject("tabDownloadList.RightNormalImage")));
            this.tabDownloadList.TextHeight = 0F;
            this.tabDownloadList.TextLeft = 33F;
            this.tabDownloadList.TextTop = 0F;
            this.tabDownloadList.TextWidth = 110F;
            this.tabDownloadList.ThreePartImage = true;
            this.tabDownloadList.UseColorTransition = false;
            this.tabDownloadList.UseCompatibleTextRendering = true;
            this.tabDownloadList.UseTextHeight = false;
            this.tabDownloadList.UseTextLeft = true;
            this.tabDownloadList.UseTextTop = false;
            this.tabDownloadList.UseTextWidth = true;
            this.tabDownloadList.UseVisualStyleBackColor = false;
            this.tabDownloadList.WrapText = true;
            this.tabDownloadList.StateUpdated += new TabButton3State.delStateUpdated(this.tabDownloadList_StateUpdated);
            this.tabDownloadList.CheckedChanged += new System.EventHandler(this.tabDownloadList_CheckedChanged);
            // 
            // tabAddUrl
            // 
            this.tabAddUrl.Checked = true;
            closeButton2.Bounds = new System.Drawing.Rectangle(0, 0, 0, 0);
            closeButton2.ButtonState = eButtonState.Normal;
            closeButton2.DownImage = null;
            closeButton2.HoverImage = null;
            closeButton2.NormalImage = null;
            closeButton2.ShowButton = false;
            closeButton2.ToolTipText = "";
            this.tabAddUrl.CloseButton = closeButton2;
            this.tabAddUrl.ControlId = 0;
            this.tabAddUrl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.tabAddUrl.DisabledBackColor = System.Drawing.Color.Black;
            borderSettings41.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings41.BottomBorderWidth = 0;
            borderSettings41.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings41.LeftBorderWidth = 0;
            borderSettings41.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings41.RightBorderWidth = 0;
            borderSettings41.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings41.TopBorderWidth = 0;
            this.tabAddUrl.DisabledBorderSettings = borderSettings41;
            this.tabAddUrl.DisabledFont = null;
            this.tabAddUrl.DisabledForecolor = System.Drawing.Color.White;
            this.tabAddUrl.DisabledImage = null;
            this.tabAddUrl.DownBackColor = System.Drawing.Color.Black;
            borderSettings42.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings42.BottomBorderWidth = 0;
            borderSettings42.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings42.LeftBorderWidth = 0;
            borderSettings42.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings42.RightBorderWidth = 0;
            borderSettings42.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings42.TopBorderWidth = 0;
            this.tabAddUrl.DownBorderSettings = borderSettings42;
            this.tabAddUrl.DownFont = null;
            this.tabAddUrl.DownForecolor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.tabAddUrl.DownImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.DownImage")));
            resources.ApplyResources(this.tabAddUrl, "tabAddUrl");
            this.tabAddUrl.ForeColor = System.Drawing.Color.White;
            this.tabAddUrl.HoverBackColor = System.Drawing.Color.Black;
            borderSettings43.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings43.BottomBorderWidth = 0;
            borderSettings43.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings43.LeftBorderWidth = 0;
            borderSettings43.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings43.RightBorderWidth = 0;
            borderSettings43.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings43.TopBorderWidth = 0;
            this.tabAddUrl.HoverBorderSettings = borderSettings43;
            this.tabAddUrl.HoverFont = null;
            this.tabAddUrl.HoverForecolor = System.Drawing.Color.White;
            this.tabAddUrl.HoverImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.HoverImage")));
            this.tabAddUrl.LeftDisabledImage = null;
            this.tabAddUrl.LeftDownImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.LeftDownImage")));
            this.tabAddUrl.LeftHoverImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.LeftHoverImage")));
            this.tabAddUrl.LeftNormalImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.LeftNormalImage")));
            this.tabAddUrl.LoadingComplete = false;
            this.tabAddUrl.Name = "tabAddUrl";
            borderSettings44.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings44.BottomBorderWidth = 0;
            borderSettings44.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings44.LeftBorderWidth = 0;
            borderSettings44.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings44.RightBorderWidth = 0;
            borderSettings44.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings44.TopBorderWidth = 0;
            this.tabAddUrl.NormalBorderSettings = borderSettings44;
            this.tabAddUrl.NormalImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.NormalImage")));
            this.tabAddUrl.ResizableButton = true;
            this.tabAddUrl.RightDisabledImage = null;
            this.tabAddUrl.RightDownImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.RightDownImage")));
            this.tabAddUrl.RightHoverImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.RightHoverImage")));
            this.tabAddUrl.RightNormalImage = ((System.Drawing.Image)(resources.GetObject("tabAddUrl.RightNormalImage")));
            this.tabAddUrl.TabStop = true;
            this.tabAddUrl.TextHeight = 0F;
            this.tabAddUrl.TextLeft = 33F;
            this.tabAddUrl.TextTop = 0F;
            this.tabAddUrl.TextWidth = 110F;
            this.tabAddUrl.ThreePartImage = true;
            this.tabAddUrl.UseColorTransition = false;
            this.tabAddUrl.UseCompatibleTextRendering = true;
            this.tabAddUrl.UseTextHeight = false;
            this.tabAddUrl.UseTextLeft = true;
            this.tabAddUrl.UseTextTop = false;
            this.tabAddUrl.UseTextWidth = true;
            this.tabAddUrl.UseVisualStyleBackColor = true;
            this.tabAddUrl.WrapText = true;
            this.tabAddUrl.CheckedChanged += new System.EventHandler(this.tabAddUrl_CheckedChanged);
            // 
            // btnRemove
            // 
            this.btnRemove.ControlId = 0;
            this.btnRemove.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRemove.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings45.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings45.BottomBorderWidth = 0;
            borderSettings45.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings45.LeftBorderWidth = 0;
            borderSettings45.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings45.RightBorderWidth = 0;
            borderSettings45.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings45.TopBorderWidth = 0;
            this.btnRemove.DisabledBorderSettings = borderSettings45;
            this.btnRemove.DisabledFont = null;
            this.btnRemove.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnRemove.DisabledImage = global::VideoGrabber.Properties.Resources.remove_video_dis;
            this.btnRemove.DownBackColor = System.Drawing.Color.Empty;
            borderSettings46.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings46.BottomBorderWidth = 0;
            borderSettings46.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings46.LeftBorderWidth = 0;
            borderSettings46.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings46.RightBorderWidth = 0;
            borderSettings46.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings46.TopBorderWidth = 0;
            this.btnRemove.DownBorderSettings = borderSettings46;
            this.btnRemove.DownFont = null;
            this.btnRemove.DownForecolor = System.Drawing.Color.Empty;
            this.btnRemove.DownImage = global::VideoGrabber.Properties.Resources.remove_video_d;
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings47.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings47.BottomBorderWidth = 0;
            borderSettings47.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings47.LeftBorderWidth = 0;
            borderSettings47.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings47.RightBorderWidth = 0;
            borderSettings47.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings47.TopBorderWidth = 0;
            this.btnRemove.HoverBorderSettings = borderSettings47;
            this.btnRemove.HoverFont = null;
            this.btnRemove.HoverForecolor = System.Drawing.Color.Empty;
            this.btnRemove.HoverImage = global::VideoGrabber.Properties.Resources.remove_video_h;
            this.btnRemove.LeftDisabledImage = null;
            this.btnRemove.LeftDownImage = null;
            this.btnRemove.LeftHoverImage = null;
            this.btnRemove.LeftNormalImage = null;
            this.btnRemove.Name = "btnRemove";
            borderSettings48.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings48.BottomBorderWidth = 0;
            borderSettings48.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings48.LeftBorderWidth = 0;
            borderSettings48.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings48.RightBorderWidth = 0;
            borderSettings48.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings48.TopBorderWidth = 0;
            this.btnRemove.NormalBorderSettings = borderSettings48;
            this.btnRemove.NormalImage = global::VideoGrabber.Properties.Resources.remove_video_n;
            this.btnRemove.ResizableButton = false;
            this.btnRemove.RightDisabledImage = null;
            this.btnRemove.RightDownImage = null;
            this.btnRemove.RightHoverImage = null;
            this.btnRemove.RightNormalImage = null;
            this.btnRemove.TextHeight = 0F;
            this.btnRemove.TextLeft = 0F;
            this.btnRemove.TextTop = 0F;
            this.btnRemove.TextWidth = 0F;
            this.btnRemove.ThreePartImage = false;
            this.toolTip1.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
            this.btnRemove.UseColorTransition = false;
            this.btnRemove.UseCompatibleTextRendering = true;
            this.btnRemove.UseDefaultAppearance = false;
            this.btnRemove.UseTextHeight = false;
            this.btnRemove.UseTextLeft = false;
            this.btnRemove.UseTextTop = false;
            this.btnRemove.UseTextWidth = false;
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.WrapText = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnStop
            // 
            this.btnStop.ControlId = 0;
            this.btnStop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnStop.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings49.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings49.BottomBorderWidth = 0;
            borderSettings49.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings49.LeftBorderWidth = 0;
            borderSettings49.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings49.RightBorderWidth = 0;
            borderSettings49.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings49.TopBorderWidth = 0;
            this.btnStop.DisabledBorderSettings = borderSettings49;
            this.btnStop.DisabledFont = null;
            this.btnStop.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnStop.DisabledImage = global::VideoGrabber.Properties.Resources.stop_video_dis;
            this.btnStop.DownBackColor = System.Drawing.Color.Empty;
            borderSettings50.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings50.BottomBorderWidth = 0;
            borderSettings50.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings50.LeftBorderWidth = 0;
            borderSettings50.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings50.RightBorderWidth = 0;
            borderSettings50.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings50.TopBorderWidth = 0;
            this.btnStop.DownBorderSettings = borderSettings50;
            this.btnStop.DownFont = null;
            this.btnStop.DownForecolor = System.Drawing.Color.Empty;
            this.btnStop.DownImage = global::VideoGrabber.Properties.Resources.stop_video_d;
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings51.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings51.BottomBorderWidth = 0;
            borderSettings51.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings51.LeftBorderWidth = 0;
            borderSettings51.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings51.RightBorderWidth = 0;
            borderSettings51.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings51.TopBorderWidth = 0;
            this.btnStop.HoverBorderSettings = borderSettings51;
            this.btnStop.HoverFont = null;
            this.btnStop.HoverForecolor = System.Drawing.Color.Empty;
            this.btnStop.HoverImage = global::VideoGrabber.Properties.Resources.stop_video_h;
            this.btnStop.LeftDisabledImage = null;
            this.btnStop.LeftDownImage = null;
            this.btnStop.LeftHoverImage = null;
            this.btnStop.LeftNormalImage = null;
            this.btnStop.Name = "btnStop";
            borderSettings52.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings52.BottomBorderWidth = 0;
            borderSettings52.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings52.LeftBorderWidth = 0;
            borderSettings52.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings52.RightBorderWidth = 0;
            borderSettings52.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings52.TopBorderWidth = 0;
            this.btnStop.NormalBorderSettings = borderSettings52;
            this.btnStop.NormalImage = global::VideoGrabber.Properties.Resources.stop_video_n;
            this.btnStop.ResizableButton = false;
            this.btnStop.RightDisabledImage = null;
            this.btnStop.RightDownImage = null;
            this.btnStop.RightHoverImage = null;
            this.btnStop.RightNormalImage = null;
            this.btnStop.TextHeight = 0F;
            this.btnStop.TextLeft = 0F;
            this.btnStop.TextTop = 0F;
            this.btnStop.TextWidth = 0F;
            this.btnStop.ThreePartImage = false;
            this.toolTip1.SetToolTip(this.btnStop, resources.GetString("btnStop.ToolTip"));
            this.btnStop.UseColorTransition = false;
            this.btnStop.UseCompatibleTextRendering = true;
            this.btnStop.UseDefaultAppearance = false;
            this.btnStop.UseTextHeight = false;
            this.btnStop.UseTextLeft = false;
            this.btnStop.UseTextTop = false;
            this.btnStop.UseTextWidth = false;
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.WrapText = false;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.ControlId = 0;
            this.btnOpenFolder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOpenFolder.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings53.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings53.BottomBorderWidth = 0;
            borderSettings53.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings53.LeftBorderWidth = 0;
            borderSettings53.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings53.RightBorderWidth = 0;
            borderSettings53.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings53.TopBorderWidth = 0;
            this.btnOpenFolder.DisabledBorderSettings = borderSettings53;
            this.btnOpenFolder.DisabledFont = null;
            this.btnOpenFolder.DisabledForecolor = System.Drawing.Color.Gray;
            this.btnOpenFolder.DisabledImage = global::VideoGrabber.Properties.Resources.folder_btn_middle_dis;
            this.btnOpenFolder.DownBackColor = System.Drawing.Color.Empty;
            borderSettings54.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings54.BottomBorderWidth = 0;
            borderSettings54.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings54.LeftBorderWidth = 0;
            borderSettings54.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings54.RightBorderWidth = 0;
            borderSettings54.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings54.TopBorderWidth = 0;
            this.btnOpenFolder.DownBorderSettings = borderSettings54;
            this.btnOpenFolder.DownFont = null;
            this.btnOpenFolder.DownForecolor = System.Drawing.Color.FromArgb(2, 100, 222);
            this.btnOpenFolder.DownImage = global::VideoGrabber.Properties.Resources.folder_btn_middle_d;
            resources.ApplyResources(this.btnOpenFolder, "btnOpenFolder");
            this.btnOpenFolder.ForeColor = System.Drawing.Color.FromArgb(2, 100, 222);
            this.btnOpenFolder.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings55.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings55.BottomBorderWidth = 0;
            borderSettings55.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings55.LeftBorderWidth = 0;
            borderSettings55.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings55.RightBorderWidth = 0;
            borderSettings55.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings55.TopBorderWidth = 0;
            this.btnOpenFolder.HoverBorderSettings = borderSettings55;
            this.btnOpenFolder.HoverFont = null;
            this.btnOpenFolder.HoverForecolor = System.Drawing.Color.FromArgb(2, 100, 222);
            this.btnOpenFolder.HoverImage = global::VideoGrabber.Properties.Resources.folder_btn_middle_h;
            this.btnOpenFolder.LeftDisabledImage = global::VideoGrabber.Properties.Resources.folder_btn_left_dis;
            this.btnOpenFolder.LeftDownImage = global::VideoGrabber.Properties.Resources.folder_btn_left_d;
            this.btnOpenFolder.LeftHoverImage = global::VideoGrabber.Properties.Resources.folder_btn_left_h;
            this.btnOpenFolder.LeftNormalImage = global::VideoGrabber.Properties.Resources.folder_btn_left_n;
            this.btnOpenFolder.Name = "btnOpenFolder";
            borderSettings56.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings56.BottomBorderWidth = 0;
            borderSettings56.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings56.LeftBorderWidth = 0;
            borderSettings56.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings56.RightBorderWidth = 0;
            borderSettings56.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings56.TopBorderWidth = 0;
            this.btnOpenFolder.NormalBorderSettings = borderSettings56;
            this.btnOpenFolder.NormalImage = global::VideoGrabber.Properties.Resources.folder_btn_middle_n;
            this.btnOpenFolder.ResizableButton = true;
            this.btnOpenFolder.RightDisabledImage = global::VideoGrabber.Properties.Resources.folder_btn_right_dis;
            this.btnOpenFolder.RightDownImage = global::VideoGrabber.Properties.Resources.folder_btn_right_d;
            this.btnOpenFolder.RightHoverImage = global::VideoGrabber.Properties.Resources.folder_btn_right_h;
            this.btnOpenFolder.RightNormalImage = global::VideoGrabber.Properties.Resources.folder_btn_right_n;
            this.btnOpenFolder.TextHeight = 0F;
            this.btnOpenFolder.TextLeft = 31F;
            this.btnOpenFolder.TextTop = 0F;
            this.btnOpenFolder.TextWidth = 0F;
            this.btnOpenFolder.ThreePartImage = true;
            this.btnOpenFolder.UseColorTransition = false;
            this.btnOpenFolder.UseCompatibleTextRendering = true;
            this.btnOpenFolder.UseDefaultAppearance = false;
            this.btnOpenFolder.UseTextHeight = false;
            this.btnOpenFolder.UseTextLeft = true;
            this.btnOpenFolder.UseTextTop = false;
            this.btnOpenFolder.UseTextWidth = false;
            this.btnOpenFolder.UseVisualStyleBackColor = true;
            this.btnOpenFolder.WrapText = false;
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // btnPauseResume
            // 
            this.btnPauseResume.ControlId = 0;
            this.btnPauseResume.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnPauseResume.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings57.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings57.BottomBorderWidth = 0;
            borderSettings57.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings57.LeftBorderWidth = 0;
            borderSettings57.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings57.RightBorderWidth = 0;
            borderSettings57.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings57.TopBorderWidth = 0;
            this.btnPauseResume.DisabledBorderSettings = borderSettings57;
            this.btnPauseResume.DisabledFont = null;
            this.btnPauseResume.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnPauseResume.DisabledImage = global::VideoGrabber.Properties.Resources.start_video_dis;
            this.btnPauseResume.DownBackColor = System.Drawing.Color.Empty;
            borderSettings58.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings58.BottomBorderWidth = 0;
            borderSettings58.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings58.LeftBorderWidth = 0;
            borderSettings58.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings58.RightBorderWidth = 0;
            borderSettings58.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings58.TopBorderWidth = 0;
            this.btnPauseResume.DownBorderSettings = borderSettings58;
            this.btnPauseResume.DownFont = null;
            this.btnPauseResume.DownForecolor = System.Drawing.Color.Empty;
            this.btnPauseResume.DownImage = global::VideoGrabber.Properties.Resources.start_video_d;
            resources.ApplyResources(this.btnPauseResume, "btnPauseResume");
            this.btnPauseResume.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings59.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings59.BottomBorderWidth = 0;
            borderSettings59.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings59.LeftBorderWidth = 0;
            borderSettings59.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings59.RightBorderWidth = 0;
            borderSettings59.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings59.TopBorderWidth = 0;
            this.btnPauseResume.HoverBorderSettings = borderSettings59;
            this.btnPauseResume.HoverFont = null;
            this.btnPauseResume.HoverForecolor = System.Drawing.Color.Empty;
            this.btnPauseResume.HoverImage = global::VideoGrabber.Properties.Resources.start_video_h;
            this.btnPauseResume.LeftDisabledImage = null;
            this.btnPauseResume.LeftDownImage = null;
            this.btnPauseResume.LeftHoverImage = null;
            this.btnPauseResume.LeftNormalImage = null;
            this.btnPauseResume.Name = "btnPauseResume";
            borderSettings60.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings60.BottomBorderWidth = 0;
            borderSettings60.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings60.LeftBorderWidth = 0;
            borderSettings60.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings60.RightBorderWidth = 0;
            borderSettings60.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings60.TopBorderWidth = 0;
            this.btnPauseResume.NormalBorderSettings = borderSettings60;
            this.btnPauseResume.NormalImage = global::VideoGrabber.Properties.Resources.start_video_n;
            this.btnPauseResume.ResizableButton = false;
            this.btnPauseResume.RightDisabledImage = null;
            this.btnPauseResume.RightDownImage = null;
            this.btnPauseResume.RightHoverImage = null;
            this.btnPauseResume.RightNormalImage = null;
            this.btnPauseResume.TextHeight = 0F;
            this.btnPauseResume.TextLeft = 0F;
            this.btnPauseResume.TextTop = 0F;
            this.btnPauseResume.TextWidth = 0F;
            this.btnPauseResume.ThreePartImage = false;
            this.toolTip1.SetToolTip(this.btnPauseResume, resources.GetString("btnPauseResume.ToolTip"));
            this.btnPauseResume.UseColorTransition = false;
            this.btnPauseResume.UseCompatibleTextRendering = true;
            this.btnPauseResume.UseDefaultAppearance = false;
            this.btnPauseResume.UseTextHeight = false;
            this.btnPauseResume.UseTextLeft = false;
            this.btnPauseResume.UseTextTop = false;
            this.btnPauseResume.UseTextWidth = false;
            this.btnPauseResume.UseVisualStyleBackColor = true;
            this.btnPauseResume.WrapText = false;
            this.btnPauseResume.Click += new System.EventHandler(this.btnResume_Click);
            // 
            // frmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(244, 244, 244);
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.label23);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblTopRegistered);
            this.Controls.Add(this.lblTopUnregistered);
            this.Controls.Add(this.label26);
            this.Controls.Add(this.label24);
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.webBrowser1);
            this.Controls.Add(this.wbTopHeader);
            this.Controls.Add(this.pMainContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.VisibleChanged += new System.EventHandler(this.frmMain_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.gvDownloadList)).EndInit();
            this.pMainContainer.ResumeLayout(false);
            this.pMainContainer.PerformLayout();
            this.pBottom.ResumeLayout(false);
            this.pBottom.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.pnlVideoQuality.ResumeLayout(false);
            this.pnlVideoQuality.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.flpLocked.ResumeLayout(false);
            this.flpLocked.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.pConvert.ResumeLayout(false);
            this.pConvert.PerformLayout();
            this.flowLayoutPanel4.ResumeLayout(false);
            this.flowLayoutPanel4.PerformLayout();
            this.flowLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel3.PerformLayout();
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbConvertSchedule)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbConvertFormat)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbConvertResolution)).EndInit();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pDownloadList.ResumeLayout(false);
            this.pDownloadList.PerformLayout();
            this.pDownloadListButtonBack.ResumeLayout(false);
            this.pHistory.ResumeLayout(false);
            this.pHistory.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.pnlMulidownloadTrial.ResumeLayout(false);
            this.pnlMulidownloadTrial.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.pnlMultidownloadRegistered.ResumeLayout(false);
            this.pnlMultidownloadRegistered.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.panel2.ResumeLayout(false);
            this.pnlEmptyVideoList.ResumeLayout(false);
            this.pnlEmptyVideoList.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.mnuOptionsContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            this.pnlSearch.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.mnuContextGrid.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
#pragma warning restore
