namespace VideoGrabber
{
    partial class frmRegister
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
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
            this.label1 = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.pMainHeaderBg = new System.Windows.Forms.PictureBox();
            this.lblMainHeading = new System.Windows.Forms.Label();
            this.lblSubHeading = new System.Windows.Forms.Label();
            this.lblMessage2 = new System.Windows.Forms.Label();
            this.lblMessage1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.picLock = new System.Windows.Forms.PictureBox();
            this.picKey = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lnkContinueTrial = new System.Windows.Forms.LinkLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.btnClose = new Button3State();
            this.cCustomColorButton1 = new Button3State();
            this.btnRegisterNow = new Button3State();
            ((System.ComponentModel.ISupportInitialize)(this.pMainHeaderBg)).BeginInit();
            this.pMainHeaderBg.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picKey)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(56, 113);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(439, 47);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please enter Registration Key in the below text box and click Register Now.";
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(58, 167);
            this.txtKey.Multiline = true;
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(290, 30);
            this.txtKey.TabIndex = 2;
            // 
            // pMainHeaderBg
            // 
            this.pMainHeaderBg.BackgroundImage = global::VideoGrabber.Properties.Resources.Register_MainHeaderBG;
            this.pMainHeaderBg.Controls.Add(this.lblMainHeading);
            this.pMainHeaderBg.Controls.Add(this.lblSubHeading);
            this.pMainHeaderBg.Controls.Add(this.lblMessage2);
            this.pMainHeaderBg.Controls.Add(this.lblMessage1);
            this.pMainHeaderBg.Location = new System.Drawing.Point(1, 1);
            this.pMainHeaderBg.Name = "pMainHeaderBg";
            this.pMainHeaderBg.Size = new System.Drawing.Size(516, 62);
            this.pMainHeaderBg.TabIndex = 3;
            this.pMainHeaderBg.TabStop = false;
            // 
            // lblMainHeading
            // 
            this.lblMainHeading.BackColor = System.Drawing.Color.Transparent;
            this.lblMainHeading.Font = new System.Drawing.Font("Arial", 22F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblMainHeading.ForeColor = System.Drawing.Color.FromArgb(37, 101, 144);
            this.lblMainHeading.Location = new System.Drawing.Point(11, 10);
            this.lblMainHeading.Name = "lblMainHeading";
            this.lblMainHeading.Size = new System.Drawing.Size(150, 46);
            this.lblMainHeading.TabIndex = 13;
            this.lblMainHeading.Text = "Register Now";
            this.lblMainHeading.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSubHeading
            // 
            this.lblSubHeading.AutoSize = true;
            this.lblSubHeading.BackColor = System.Drawing.Color.Transparent;
            this.lblSubHeading.Location = new System.Drawing.Point(240, 89);
            this.lblSubHeading.Name = "lblSubHeading";
            this.lblSubHeading.Size = new System.Drawing.Size(163, 15);
            this.lblSubHeading.TabIndex = 9;
            this.lblSubHeading.Text = "Thank you for registering {0}!";
            this.lblSubHeading.Visible = false;
            // 
            // lblMessage2
            // 
            this.lblMessage2.AutoSize = true;
            this.lblMessage2.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblMessage2.ForeColor = System.Drawing.Color.FromArgb(152, 2, 2);
            this.lblMessage2.Location = new System.Drawing.Point(165, 33);
            this.lblMessage2.Name = "lblMessage2";
            this.lblMessage2.Size = new System.Drawing.Size(0, 15);
            this.lblMessage2.TabIndex = 25;
            this.lblMessage2.Visible = false;
            // 
            // lblMessage1
            // 
            this.lblMessage1.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblMessage1.ForeColor = System.Drawing.Color.FromArgb(152, 2, 2);
            this.lblMessage1.Location = new System.Drawing.Point(165, 9);
            this.lblMessage1.Name = "lblMessage1";
            this.lblMessage1.Size = new System.Drawing.Size(319, 47);
            this.lblMessage1.TabIndex = 24;
            this.lblMessage1.Text = "You have reached simultaneous download limit. Wait for a download to complete or register now.";
            this.lblMessage1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblMessage1.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label3.Location = new System.Drawing.Point(56, 150);
            this.label3.Margin = new System.Windows.Forms.Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(0, 15);
            this.label3.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label5.ForeColor = System.Drawing.Color.FromArgb(61, 132, 182);
            this.label5.Location = new System.Drawing.Point(57, 84);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(223, 16);
            this.label5.TabIndex = 7;
            this.label5.Text = "Already have a Registration Key ?";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(58, 252);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(434, 35);
            this.label8.TabIndex = 10;
            this.label8.Text = "Click on Purchase Now for full version of this application.";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(210, 210, 210);
            this.label2.Location = new System.Drawing.Point(58, 207);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(437, 1);
            this.label2.TabIndex = 12;
            // 
            // picLock
            // 
            this.picLock.Image = global::VideoGrabber.Properties.Resources.Register_lock;
            this.picLock.Location = new System.Drawing.Point(13, 84);
            this.picLock.Name = "picLock";
            this.picLock.Size = new System.Drawing.Size(40, 40);
            this.picLock.TabIndex = 13;
            this.picLock.TabStop = false;
            // 
            // picKey
            // 
            this.picKey.Image = global::VideoGrabber.Properties.Resources.Register_key;
            this.picKey.Location = new System.Drawing.Point(13, 224);
            this.picKey.Name = "picKey";
            this.picKey.Size = new System.Drawing.Size(40, 40);
            this.picKey.TabIndex = 14;
            this.picKey.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label4.ForeColor = System.Drawing.Color.FromArgb(61, 132, 182);
            this.label4.Location = new System.Drawing.Point(58, 226);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(180, 16);
            this.label4.TabIndex = 15;
            this.label4.Text = "I Need a Registration Key ?";
            // 
            // lnkContinueTrial
            // 
            this.lnkContinueTrial.AutoSize = true;
            this.lnkContinueTrial.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkContinueTrial.Location = new System.Drawing.Point(58, 299);
            this.lnkContinueTrial.Name = "lnkContinueTrial";
            this.lnkContinueTrial.Size = new System.Drawing.Size(0, 15);
            this.lnkContinueTrial.TabIndex = 22;
            this.lnkContinueTrial.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkContinueTrial_LinkClicked);
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.FromArgb(47, 47, 47);
            this.label6.Location = new System.Drawing.Point(517, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(1, 335);
            this.label6.TabIndex = 26;
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.FromArgb(47, 47, 47);
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(1, 335);
            this.label7.TabIndex = 25;
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.FromArgb(47, 47, 47);
            this.label9.Location = new System.Drawing.Point(0, 335);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(526, 1);
            this.label9.TabIndex = 24;
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.FromArgb(47, 47, 47);
            this.label10.Location = new System.Drawing.Point(0, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(525, 1);
            this.label10.TabIndex = 23;
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.White;
            this.btnClose.ControlId = 0;
            this.btnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClose.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings1.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings1.BottomBorderWidth = 0;
            borderSettings1.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings1.LeftBorderWidth = 0;
            borderSettings1.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings1.RightBorderWidth = 0;
            borderSettings1.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings1.TopBorderWidth = 0;
            this.btnClose.DisabledBorderSettings = borderSettings1;
            this.btnClose.DisabledFont = null;
            this.btnClose.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnClose.DisabledImage = null;
            this.btnClose.DownBackColor = System.Drawing.Color.Empty;
            borderSettings2.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings2.BottomBorderWidth = 0;
            borderSettings2.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings2.LeftBorderWidth = 0;
            borderSettings2.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings2.RightBorderWidth = 0;
            borderSettings2.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings2.TopBorderWidth = 0;
            this.btnClose.DownBorderSettings = borderSettings2;
            this.btnClose.DownFont = null;
            this.btnClose.DownForecolor = System.Drawing.Color.Empty;
            this.btnClose.DownImage = global::VideoGrabber.Properties.Resources.close_m_d;
            this.btnClose.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings3.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings3.BottomBorderWidth = 0;
            borderSettings3.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings3.LeftBorderWidth = 0;
            borderSettings3.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings3.RightBorderWidth = 0;
            borderSettings3.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings3.TopBorderWidth = 0;
            this.btnClose.HoverBorderSettings = borderSettings3;
            this.btnClose.HoverFont = null;
            this.btnClose.HoverForecolor = System.Drawing.Color.Empty;
            this.btnClose.HoverImage = global::VideoGrabber.Properties.Resources.close_m_h;
            this.btnClose.LeftDisabledImage = null;
            this.btnClose.LeftDownImage = null;
            this.btnClose.LeftHoverImage = null;
            this.btnClose.LeftNormalImage = null;
            this.btnClose.Location = new System.Drawing.Point(490, 6);
            this.btnClose.Name = "btnClose";
            borderSettings4.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings4.BottomBorderWidth = 0;
            borderSettings4.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings4.LeftBorderWidth = 0;
            borderSettings4.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings4.RightBorderWidth = 0;
            borderSettings4.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings4.TopBorderWidth = 0;
            this.btnClose.NormalBorderSettings = borderSettings4;
            this.btnClose.NormalImage = global::VideoGrabber.Properties.Resources.close_m_n;
            this.btnClose.ResizableButton = false;
            this.btnClose.RightDisabledImage = null;
            this.btnClose.RightDownImage = null;
            this.btnClose.RightHoverImage = null;
            this.btnClose.RightNormalImage = null;
            this.btnClose.Size = new System.Drawing.Size(16, 16);
            this.btnClose.TabIndex = 27;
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
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.WrapText = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // cCustomColorButton1
            // 
            this.cCustomColorButton1.ControlId = 0;
            this.cCustomColorButton1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cCustomColorButton1.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings5.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings5.BottomBorderWidth = 0;
            borderSettings5.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings5.LeftBorderWidth = 0;
            borderSettings5.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings5.RightBorderWidth = 0;
            borderSettings5.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings5.TopBorderWidth = 0;
            this.cCustomColorButton1.DisabledBorderSettings = borderSettings5;
            this.cCustomColorButton1.DisabledFont = null;
            this.cCustomColorButton1.DisabledForecolor = System.Drawing.Color.Empty;
            this.cCustomColorButton1.DisabledImage = null;
            this.cCustomColorButton1.DownBackColor = System.Drawing.Color.Empty;
            borderSettings6.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings6.BottomBorderWidth = 0;
            borderSettings6.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings6.LeftBorderWidth = 0;
            borderSettings6.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings6.RightBorderWidth = 0;
            borderSettings6.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings6.TopBorderWidth = 0;
            this.cCustomColorButton1.DownBorderSettings = borderSettings6;
            this.cCustomColorButton1.DownFont = null;
            this.cCustomColorButton1.DownForecolor = System.Drawing.Color.Empty;
            this.cCustomColorButton1.DownImage = global::VideoGrabber.Properties.Resources.orange_btn_n;
            this.cCustomColorButton1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.cCustomColorButton1.ForeColor = System.Drawing.Color.White;
            this.cCustomColorButton1.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings7.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings7.BottomBorderWidth = 0;
            borderSettings7.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings7.LeftBorderWidth = 0;
            borderSettings7.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings7.RightBorderWidth = 0;
            borderSettings7.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings7.TopBorderWidth = 0;
            this.cCustomColorButton1.HoverBorderSettings = borderSettings7;
            this.cCustomColorButton1.HoverFont = null;
            this.cCustomColorButton1.HoverForecolor = System.Drawing.Color.Empty;
            this.cCustomColorButton1.HoverImage = global::VideoGrabber.Properties.Resources.orange_btn_n;
            this.cCustomColorButton1.LeftDisabledImage = null;
            this.cCustomColorButton1.LeftDownImage = null;
            this.cCustomColorButton1.LeftHoverImage = null;
            this.cCustomColorButton1.LeftNormalImage = null;
            this.cCustomColorButton1.Location = new System.Drawing.Point(369, 293);
            this.cCustomColorButton1.Margin = new System.Windows.Forms.Padding(0);
            this.cCustomColorButton1.Name = "cCustomColorButton1";
            borderSettings8.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings8.BottomBorderWidth = 0;
            borderSettings8.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings8.LeftBorderWidth = 0;
            borderSettings8.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings8.RightBorderWidth = 0;
            borderSettings8.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings8.TopBorderWidth = 0;
            this.cCustomColorButton1.NormalBorderSettings = borderSettings8;
            this.cCustomColorButton1.NormalImage = global::VideoGrabber.Properties.Resources.orange_btn_n;
            this.cCustomColorButton1.ResizableButton = true;
            this.cCustomColorButton1.RightDisabledImage = null;
            this.cCustomColorButton1.RightDownImage = null;
            this.cCustomColorButton1.RightHoverImage = null;
            this.cCustomColorButton1.RightNormalImage = null;
            this.cCustomColorButton1.Size = new System.Drawing.Size(128, 32);
            this.cCustomColorButton1.TabIndex = 17;
            this.cCustomColorButton1.Text = "Purchase Now";
            this.cCustomColorButton1.TextHeight = 0F;
            this.cCustomColorButton1.TextLeft = 0F;
            this.cCustomColorButton1.TextTop = 0F;
            this.cCustomColorButton1.TextWidth = 0F;
            this.cCustomColorButton1.ThreePartImage = false;
            this.cCustomColorButton1.UseColorTransition = false;
            this.cCustomColorButton1.UseCompatibleTextRendering = true;
            this.cCustomColorButton1.UseDefaultAppearance = false;
            this.cCustomColorButton1.UseTextHeight = false;
            this.cCustomColorButton1.UseTextLeft = false;
            this.cCustomColorButton1.UseTextTop = false;
            this.cCustomColorButton1.UseTextWidth = false;
            this.cCustomColorButton1.UseVisualStyleBackColor = true;
            this.cCustomColorButton1.WrapText = false;
            this.cCustomColorButton1.Click += new System.EventHandler(this.cCustomColorButton1_Click);
            // 
            // btnRegisterNow
            // 
            this.btnRegisterNow.ControlId = 0;
            this.btnRegisterNow.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRegisterNow.DisabledBackColor = System.Drawing.Color.Empty;
            borderSettings9.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings9.BottomBorderWidth = 0;
            borderSettings9.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings9.LeftBorderWidth = 0;
            borderSettings9.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings9.RightBorderWidth = 0;
            borderSettings9.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings9.TopBorderWidth = 0;
            this.btnRegisterNow.DisabledBorderSettings = borderSettings9;
            this.btnRegisterNow.DisabledFont = null;
            this.btnRegisterNow.DisabledForecolor = System.Drawing.Color.Empty;
            this.btnRegisterNow.DisabledImage = null;
            this.btnRegisterNow.DownBackColor = System.Drawing.Color.Empty;
            borderSettings10.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings10.BottomBorderWidth = 0;
            borderSettings10.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings10.LeftBorderWidth = 0;
            borderSettings10.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings10.RightBorderWidth = 0;
            borderSettings10.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings10.TopBorderWidth = 0;
            this.btnRegisterNow.DownBorderSettings = borderSettings10;
            this.btnRegisterNow.DownFont = null;
            this.btnRegisterNow.DownForecolor = System.Drawing.Color.Empty;
            this.btnRegisterNow.DownImage = global::VideoGrabber.Properties.Resources.orange_btn_n;
            this.btnRegisterNow.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.btnRegisterNow.ForeColor = System.Drawing.Color.White;
            this.btnRegisterNow.HoverBackColor = System.Drawing.Color.Empty;
            borderSettings11.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings11.BottomBorderWidth = 0;
            borderSettings11.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings11.LeftBorderWidth = 0;
            borderSettings11.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings11.RightBorderWidth = 0;
            borderSettings11.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings11.TopBorderWidth = 0;
            this.btnRegisterNow.HoverBorderSettings = borderSettings11;
            this.btnRegisterNow.HoverFont = null;
            this.btnRegisterNow.HoverForecolor = System.Drawing.Color.Empty;
            this.btnRegisterNow.HoverImage = global::VideoGrabber.Properties.Resources.orange_btn_n;
            this.btnRegisterNow.LeftDisabledImage = null;
            this.btnRegisterNow.LeftDownImage = null;
            this.btnRegisterNow.LeftHoverImage = null;
            this.btnRegisterNow.LeftNormalImage = null;
            this.btnRegisterNow.Location = new System.Drawing.Point(369, 167);
            this.btnRegisterNow.Margin = new System.Windows.Forms.Padding(0);
            this.btnRegisterNow.Name = "btnRegisterNow";
            borderSettings12.BottomBorderColor = System.Drawing.Color.Empty;
            borderSettings12.BottomBorderWidth = 0;
            borderSettings12.LeftBorderColor = System.Drawing.Color.Empty;
            borderSettings12.LeftBorderWidth = 0;
            borderSettings12.RightBorderColor = System.Drawing.Color.Empty;
            borderSettings12.RightBorderWidth = 0;
            borderSettings12.TopBorderColor = System.Drawing.Color.Empty;
            borderSettings12.TopBorderWidth = 0;
            this.btnRegisterNow.NormalBorderSettings = borderSettings12;
            this.btnRegisterNow.NormalImage = global::VideoGrabber.Properties.Resources.orange_btn_n;
            this.btnRegisterNow.ResizableButton = true;
            this.btnRegisterNow.RightDisabledImage = null;
            this.btnRegisterNow.RightDownImage = null;
            this.btnRegisterNow.RightHoverImage = null;
            this.btnRegisterNow.RightNormalImage = null;
            this.btnRegisterNow.Size = new System.Drawing.Size(128, 32);
            this.btnRegisterNow.TabIndex = 16;
            this.btnRegisterNow.Text = "Register Now";
            this.btnRegisterNow.TextHeight = 0F;
            this.btnRegisterNow.TextLeft = 0F;
            this.btnRegisterNow.TextTop = 0F;
            this.btnRegisterNow.TextWidth = 0F;
            this.btnRegisterNow.ThreePartImage = false;
            this.btnRegisterNow.UseColorTransition = false;
            this.btnRegisterNow.UseCompatibleTextRendering = true;
            this.btnRegisterNow.UseDefaultAppearance = false;
            this.btnRegisterNow.UseTextHeight = false;
            this.btnRegisterNow.UseTextLeft = false;
            this.btnRegisterNow.UseTextTop = false;
            this.btnRegisterNow.UseTextWidth = false;
            this.btnRegisterNow.UseVisualStyleBackColor = true;
            this.btnRegisterNow.WrapText = false;
            this.btnRegisterNow.Click += new System.EventHandler(this.btnRegisterNow_Click);
            // 
            // frmRegister
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(518, 336);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.lnkContinueTrial);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cCustomColorButton1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.btnRegisterNow);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.picKey);
            this.Controls.Add(this.picLock);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.pMainHeaderBg);
            this.Controls.Add(this.txtKey);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRegister";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register Now";
            this.Load += new System.EventHandler(this.frmRegister_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pMainHeaderBg)).EndInit();
            this.pMainHeaderBg.ResumeLayout(false);
            this.pMainHeaderBg.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picKey)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtKey;
        private System.Windows.Forms.PictureBox pMainHeaderBg;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lblSubHeading;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblMainHeading;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox picLock;
        private System.Windows.Forms.PictureBox picKey;
        private System.Windows.Forms.Label label4;
        private Button3State btnRegisterNow;
        private Button3State cCustomColorButton1;
        private System.Windows.Forms.LinkLabel lnkContinueTrial;
        private System.Windows.Forms.Label lblMessage1;
        private System.Windows.Forms.Label lblMessage2;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private Button3State btnClose;
    }
}
