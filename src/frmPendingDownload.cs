/*
 * Shows a borderless popup listing up to three pending videos, which slides up into the
 * bottom-right corner of the primary screen's working area, waits, then slides down and closes
 * itself. The caller sets the three downloader fields and then calls ShowAnimated. The Load
 * handler fills one row per non-null downloader. tmrLoad raises the form 10 pixels per tick and
 * then starts tmrAutoClose. After a second tick of tmrAutoClose, tmrClose lowers the form until it
 * leaves the working area and closes it. Hovering over the form's own background during the
 * slide-down sends it back up and restarts the wait.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    public class frmPendingDownload : Form
    {
		#region Structure
		/// <summary>
		/// Two 32-bit ints in declaration order, matching the layout of a Win32 POINT for the
		/// imports below.
		/// </summary>
		private struct LPPOINT
		{
			public int x;
			public int y;
		}
		#endregion

		#region DLL Imports
		/// <summary>
		/// GetCursorPos fills the point with the cursor's screen coordinates and returns nonzero on
		/// success.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetCursorPos")]
		private static extern int GetCursorPos(out LPPOINT oPoint);
		[DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
		private static extern IntPtr WindowFromPoint(LPPOINT oPoint);
		#endregion

        #region Variables
        /// <summary>
        /// Counts tmrAutoClose ticks since the form last finished sliding up; tmrLoad_Tick resets
        /// it to 0 each time the slide-up ends.
        /// </summary>
        int nCloseCount = 0;
        /// <summary>
        /// The caller assigns the three downloader fields before the form loads; a null field
        /// leaves its row empty (first) or hidden (second, third).
        /// </summary>
        public VideoDownloader oVideoDownloaderFirst = null;
        public VideoDownloader oVideoDownloaderSecond = null;
        public VideoDownloader oVideoDownloaderThird = null;
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components = null;
        private Label lblUpdateText;
        private Label label2;
        private Panel panel2;
        private PictureBox pictureBox1;
        private Label lblDownloadComplete;
        private Button3State btnRegisterNow;
        private Button3State btnStartDownload;
        private Label lblWindowTitle;
        private Timer tmrLoad;
        private Timer tmrClose;
        private Button3State btnClose;
        private Timer tmrAutoClose;
        private LinkLabel lnkViewDetail;
        private Panel pnlVideoFirst;
        private Label lblTitle;
        private Label lblSize;
        private PictureBox picImage;
        private Panel pnlVideoSecond;
        private Label label6;
        private Label lblTitle2;
        private Label lblSize2;
        private PictureBox picImage2;
        private Panel pnlVideoThird;
        private Label label7;
        private Label lblTitle3;
        private Label lblSize3;
        private PictureBox picImage3;
        private Panel panel1;
        private Label label3;
        private Label label1;
        private Label label4;
        private Label label5;
        private Label label8;
        private Label label9;
        #endregion

        #region Form Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        public frmPendingDownload()
        {
            InitializeComponent();
            try
            {
                // Language resource bindings
                lblWindowTitle.Text = Program.GetAssemblyTitle();
                lblDownloadComplete.Text = Resources.PendingDownload_PendingDownload;
                lnkViewDetail.Text = Resources.DownloadComplete_ViewDetail;
                btnStartDownload.Text = Resources.PendingDownload_StartDownload;
                // Unregistered users see the upgrade button in the left half and Start Download in
                // the right half, both 124 wide; registered users get one full-width Start
                // Download button spanning x 8 to 261.
                if (!Program.bRegistered)
                {
                    Graphics g = btnRegisterNow.CreateGraphics();
                    SizeF textSize = g.MeasureString(Resources.DownloadComplete_Upgrade, new Font(btnRegisterNow.Font.FontFamily, 12, GraphicsUnit.Pixel));
                    SizeF offerSize = g.MeasureString(Resources.DownloadComplete_50perOff, new Font(btnRegisterNow.Font.FontFamily, 11, GraphicsUnit.Pixel));
                    float xPositionText = (btnRegisterNow.Width - textSize.Width) / 2;
                    float xPositionOffer = (btnRegisterNow.Width - offerSize.Width) / 2;
                    btnRegisterNow.Text = Resources.DownloadComplete_Upgrade;
                    btnStartDownload.Location = new Point(137, 229);
                    btnStartDownload.Size = new Size(124, 36);
                }
                else
                {
                    btnRegisterNow.Visible = false;
                    btnStartDownload.Location = new Point(8, 229);
                    btnStartDownload.Size = new Size(253, 36);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed here and in every handler below, so a failure
                // leaves the popup open rather than crashing the app.
                Program.oErrorLog.Write("frmPendingDownload", ex.Message, "frmPendingDownload");
            }
        }
        #endregion

        #region Form Events
        private void frmPendingDownload_Load(object sender, EventArgs e)
        {
            try
            {
                // Each row uses the thumbnail cached on the main form under the downloader's Id,
                // or the generic video thumbnail when none is cached. Its size line is the byte
                // count converted to MB and formatted with the resource pattern.
                if (oVideoDownloaderFirst != null)
                {
                    Image oImage;
                    if (Program.oFrmMain.oDictPathWiseImage.ContainsKey(oVideoDownloaderFirst.Id))
                    {
                        oImage = Program.oFrmMain.oDictPathWiseImage[oVideoDownloaderFirst.Id];
                    }
                    else
                    {
                        oImage = Resources.video_thumb;
                    }
                    picImage.Image = oImage;
                    lblTitle.Text = oVideoDownloaderFirst.VideoTitle;
                    lblSize.Text = string.Format(Resources.Main_FormatMB, Program.GetMBFromBytes(oVideoDownloaderFirst.FileSize));
                }

                if (oVideoDownloaderSecond != null)
                {
                    Image oImage;
                    if (Program.oFrmMain.oDictPathWiseImage.ContainsKey(oVideoDownloaderSecond.Id))
                    {
                        oImage = Program.oFrmMain.oDictPathWiseImage[oVideoDownloaderSecond.Id];
                    }
                    else
                    {
                        oImage = Resources.video_thumb;
                    }
                    picImage2.Image = oImage;
                    lblTitle2.Text = oVideoDownloaderSecond.VideoTitle;
                    lblSize2.Text = string.Format(Resources.Main_FormatMB, Program.GetMBFromBytes(oVideoDownloaderSecond.FileSize));
                    // Rows two and three start hidden in the designer and only appear here; rows
                    // sit at y 1, 54 and 111 inside the 167-pixel-high list panel.
                    pnlVideoSecond.Visible = true;
                }

                if (oVideoDownloaderThird != null)
                {
                    Image oImage;
                    if (Program.oFrmMain.oDictPathWiseImage.ContainsKey(oVideoDownloaderThird.Id))
                    {
                        oImage = Program.oFrmMain.oDictPathWiseImage[oVideoDownloaderThird.Id];
                    }
                    else
                    {
                        oImage = Resources.video_thumb;
                    }
                    picImage3.Image = oImage;
                    lblTitle3.Text = oVideoDownloaderThird.VideoTitle;
                    lblSize3.Text = string.Format(Resources.Main_FormatMB, Program.GetMBFromBytes(oVideoDownloaderThird.FileSize));
                    pnlVideoThird.Visible = true;
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmPendingDownload_Load", ex.Message, "frmPendingDownload");
            }
        }
        #endregion

        #region Controls Event Handlers
        public void ShowAnimated()
		{
			try
			{
                // Puts the form's top edge on the working area's bottom edge, right-aligned, so it
                // starts just off-screen and tmrLoad can raise it into view.
                this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - this.Width, Screen.PrimaryScreen.WorkingArea.Bottom);
				base.Show();
				this.TopMost = true;
				this.tmrLoad.Enabled = true;
			}
			catch (Exception ex)
			{
                Program.oErrorLog.Write("ShowAnimated", ex.Message, "frmPendingDownload");
			}
		}

		private void tmrLoad_Tick(object sender, EventArgs e)
		{
			try
			{
				Rectangle oWorkingArea = Screen.PrimaryScreen.WorkingArea;
				// nTop is the resting Y. Example: working-area bottom 1040 and Height 275 give
				// 765; from 1040 the form moves to 770 after 27 ticks, and the 28th tick clamps to
				// 765 and stops.
				int nTop = oWorkingArea.Bottom - this.Height;
				if (this.Location.Y > nTop)
				{
					int nPositionY = this.Location.Y - 10;
                    if (nPositionY < nTop)
					{
                        nPositionY = nTop;
						this.tmrLoad.Enabled = false;
					}
					this.Location = new Point(this.Location.X, nPositionY);
				}
				else
				{
					this.tmrLoad.Enabled = false;
				}
				// Runs on the same tick the slide finishes. It also runs when a hover restart
				// finds the form already at rest, so the auto-close wait begins again from zero.
				if(!this.tmrLoad.Enabled)
				{
					this.tmrAutoClose.Enabled = true;
                    nCloseCount = 0;
				}
			}
			catch (Exception ex)
			{
                Program.oErrorLog.Write("tmrLoad_Tick", ex.Message, "frmPendingDownload");
			}
		}

        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnClose_Click", ex.Message, "frmPendingDownload");
            }
        }

		private void tmrClose_Tick(object sender, EventArgs e)
		{
			try
			{
				Point oPoint = PointToClient(Cursor.Position);
				// Only the form itself counts, so the cursor over a child control does not count
				// as hovering.
				if (ClientRectangle.Contains(oPoint) && GetChildAtPoint(oPoint) == null)
				{
					// Hovering reverses the slide-down: tmrLoad raises the form back to its
					// resting spot and then restarts the auto-close wait.
					this.tmrLoad.Enabled = true;
					this.tmrClose.Enabled = false;
				}
				else
				{
					Rectangle oWorkingArea = Screen.PrimaryScreen.WorkingArea;
					// The target is the working-area bottom. Example: from 765 with bottom 1040,
					// the 28th tick computes 1045 ≥ 1040 and closes instead of moving.
					int nFormSize = oWorkingArea.Bottom;
					if (this.Location.Y < nFormSize)
					{
						int nPositionY = this.Location.Y + 10;
						if (nPositionY >= nFormSize)
						{
							Close();
						}
						else
						{
							this.Location = new Point(this.Location.X, nPositionY);
						}
					}
					else
					{
						// Reached only if the form is already at or below the bottom; the timer
						// stops without closing the form.
						this.tmrClose.Enabled = false;
					}
				}
			}
			catch (Exception ex)
			{
                Program.oErrorLog.Write("tmrClose_Tick", ex.Message, "frmPendingDownload");
			}
		}

		private void tmrAutoClose_Tick(object sender, EventArgs e)
		{
			try
			{
                // With the 45000 ms interval, the first tick only raises the count to 1; the
                // second, about 90 seconds after the slide-up ends, starts the slide-down.
                if (nCloseCount >= 1)
                {
                    this.tmrClose.Enabled = true;
                    this.tmrAutoClose.Enabled = false;
                }
                nCloseCount++;
			}
			catch (Exception ex)
			{
                Program.oErrorLog.Write("tmrAutoClose_Tick", ex.Message, "frmPendingDownload");
			}
		}

        private void btnRegisterNow_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the purchase page in the default browser, passing the setup source and
                // campaign values as query parameters.
                System.Diagnostics.Process.Start("https://www.teldato.com/en/software/video-grabber/purchase/?utm_source=" + Program.sSetupSource + "&utm_campaign=" + Program.sSetupCampaign + "&step=app_dcomplete");
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnRegisterNow_Click", ex.Message, "frmPendingDownload");
            }
        }

        private void btnStartDownload_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes the popup before asking the main form to start the pending downloads; if
                // Close throws, the downloads are not started and only the log entry remains.
                Close();
                Program.oFrmMain.StartPendingDownloads();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnStartDownload_Click", ex.Message, "frmPendingDownload");
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Disposes the container that owns the three timers along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns a new instance on each call, so every button state gets its own settings object
        /// with no colour and zero width on all four sides.
        /// </summary>
        private static BorderSettings CreateEmptyBorderSettings()
        {
            BorderSettings oBorderSettings = new BorderSettings();
            oBorderSettings.BottomBorderColor = Color.Empty;
            oBorderSettings.BottomBorderWidth = 0;
            oBorderSettings.LeftBorderColor = Color.Empty;
            oBorderSettings.LeftBorderWidth = 0;
            oBorderSettings.RightBorderColor = Color.Empty;
            oBorderSettings.RightBorderWidth = 0;
            oBorderSettings.TopBorderColor = Color.Empty;
            oBorderSettings.TopBorderWidth = 0;
            return oBorderSettings;
        }

        /// <summary>
        /// Clears every per-state image, font, fore colour and text offset and gives each state
        /// empty borders; callers then set the back colours, font, position and text for the
        /// specific button.
        /// </summary>
        private static void ApplyButtonDefaults(Button3State oButton)
        {
            oButton.ControlId = 0;
            oButton.Cursor = Cursors.Hand;
            oButton.DisabledBorderSettings = CreateEmptyBorderSettings();
            oButton.DisabledFont = null;
            oButton.DisabledForecolor = Color.Empty;
            oButton.DisabledImage = null;
            oButton.DownBorderSettings = CreateEmptyBorderSettings();
            oButton.DownFont = null;
            oButton.DownForecolor = Color.Empty;
            oButton.DownImage = null;
            oButton.HoverBorderSettings = CreateEmptyBorderSettings();
            oButton.HoverFont = null;
            oButton.HoverForecolor = Color.Empty;
            oButton.HoverImage = null;
            oButton.LeftDisabledImage = null;
            oButton.LeftDownImage = null;
            oButton.LeftHoverImage = null;
            oButton.LeftNormalImage = null;
            oButton.NormalBorderSettings = CreateEmptyBorderSettings();
            oButton.NormalImage = null;
            oButton.ResizableButton = false;
            oButton.RightDisabledImage = null;
            oButton.RightDownImage = null;
            oButton.RightHoverImage = null;
            oButton.RightNormalImage = null;
            oButton.TextHeight = 0f;
            oButton.TextLeft = 0f;
            oButton.TextTop = 0f;
            oButton.TextWidth = 0f;
            oButton.ThreePartImage = false;
            oButton.UseColorTransition = false;
            oButton.UseCompatibleTextRendering = true;
            oButton.UseDefaultAppearance = false;
            oButton.UseTextHeight = false;
            oButton.UseTextLeft = false;
            oButton.UseTextTop = false;
            oButton.UseTextWidth = false;
        }

        /// <summary>
        /// The form has no window border, so 1-pixel grey labels draw one: lblUpdateText on top,
        /// label2 on the left, label3 on the right and label1 on the bottom. label4, label5, label8
        /// and label9 frame the header and list area. Only tmrAutoClose gets an explicit interval
        /// (45000 ms); the other two timers keep the default.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblUpdateText = new Label();
            label2 = new Label();
            panel2 = new Panel();
            lblDownloadComplete = new Label();
            pictureBox1 = new PictureBox();
            lblWindowTitle = new Label();
            tmrLoad = new Timer(components);
            tmrClose = new Timer(components);
            tmrAutoClose = new Timer(components);
            lnkViewDetail = new LinkLabel();
            pnlVideoFirst = new Panel();
            lblTitle = new Label();
            lblSize = new Label();
            picImage = new PictureBox();
            pnlVideoSecond = new Panel();
            label6 = new Label();
            lblTitle2 = new Label();
            lblSize2 = new Label();
            picImage2 = new PictureBox();
            pnlVideoThird = new Panel();
            label7 = new Label();
            lblTitle3 = new Label();
            lblSize3 = new Label();
            picImage3 = new PictureBox();
            panel1 = new Panel();
            label3 = new Label();
            label1 = new Label();
            label4 = new Label();
            label5 = new Label();
            label8 = new Label();
            label9 = new Label();
            btnClose = new Button3State();
            btnStartDownload = new Button3State();
            btnRegisterNow = new Button3State();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            pnlVideoFirst.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picImage).BeginInit();
            pnlVideoSecond.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picImage2).BeginInit();
            pnlVideoThird.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picImage3).BeginInit();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUpdateText
            // 
            lblUpdateText.BackColor = Color.FromArgb(151, 151, 151);
            lblUpdateText.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            lblUpdateText.Location = new Point(0, 0);
            lblUpdateText.Name = "lblUpdateText";
            lblUpdateText.Size = new Size(268, 1);
            lblUpdateText.TabIndex = 13;
            // 
            // label2
            // 
            label2.BackColor = Color.FromArgb(151, 151, 151);
            label2.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label2.Location = new Point(0, 0);
            label2.Name = "label2";
            label2.Size = new Size(1, 276);
            label2.TabIndex = 15;
            // 
            // panel2
            // 
            panel2.BackColor = Color.FromArgb(255, 250, 172);
            panel2.Controls.Add(lblDownloadComplete);
            panel2.Controls.Add(pictureBox1);
            panel2.Location = new Point(8, 25);
            panel2.Name = "panel2";
            panel2.Size = new Size(253, 31);
            panel2.TabIndex = 18;
            // 
            // lblDownloadComplete
            // 
            lblDownloadComplete.AutoSize = true;
            lblDownloadComplete.Font = new Font("Tahoma", 13f, FontStyle.Bold, GraphicsUnit.Pixel);
            lblDownloadComplete.ForeColor = Color.FromArgb(150, 3, 44);
            lblDownloadComplete.Location = new Point(34, 6);
            lblDownloadComplete.Name = "lblDownloadComplete";
            lblDownloadComplete.Size = new Size(135, 16);
            lblDownloadComplete.TabIndex = 36;
            lblDownloadComplete.Text = "Download Complete";
            lblDownloadComplete.TextAlign = ContentAlignment.TopCenter;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Resources.alert_icon;
            pictureBox1.Location = new Point(11, 7);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(14, 14);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // lblWindowTitle
            // 
            lblWindowTitle.AutoSize = true;
            lblWindowTitle.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            lblWindowTitle.ForeColor = Color.FromArgb(38, 99, 143);
            lblWindowTitle.Location = new Point(7, 6);
            lblWindowTitle.Name = "lblWindowTitle";
            lblWindowTitle.Size = new Size(109, 14);
            lblWindowTitle.TabIndex = 37;
            lblWindowTitle.Text = "Pending Download";
            lblWindowTitle.TextAlign = ContentAlignment.TopCenter;
            // 
            // tmrLoad
            // 
            tmrLoad.Tick += new EventHandler(tmrLoad_Tick);
            // 
            // tmrClose
            // 
            tmrClose.Tick += new EventHandler(tmrClose_Tick);
            // 
            // tmrAutoClose
            // 
            tmrAutoClose.Interval = 45000;
            tmrAutoClose.Tick += new EventHandler(tmrAutoClose_Tick);
            // 
            // lnkViewDetail
            // 
            lnkViewDetail.AutoSize = true;
            lnkViewDetail.Cursor = Cursors.Hand;
            lnkViewDetail.Font = new Font("Arial", 13f, FontStyle.Regular, GraphicsUnit.Pixel);
            lnkViewDetail.ImeMode = ImeMode.NoControl;
            lnkViewDetail.LinkColor = Color.White;
            lnkViewDetail.Location = new Point(64, 311);
            lnkViewDetail.Margin = new Padding(20, 6, 3, 0);
            lnkViewDetail.Name = "lnkViewDetail";
            lnkViewDetail.Size = new Size(0, 16);
            lnkViewDetail.TabIndex = 52;
            lnkViewDetail.TextAlign = ContentAlignment.TopCenter;
            // 
            // pnlVideoFirst
            // 
            pnlVideoFirst.Controls.Add(lblTitle);
            pnlVideoFirst.Controls.Add(lblSize);
            pnlVideoFirst.Controls.Add(picImage);
            pnlVideoFirst.Location = new Point(0, 1);
            pnlVideoFirst.Name = "pnlVideoFirst";
            pnlVideoFirst.Size = new Size(253, 54);
            pnlVideoFirst.TabIndex = 37;
            // 
            // lblTitle
            // 
            lblTitle.Location = new Point(49, 11);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(193, 16);
            lblTitle.TabIndex = 35;
            // 
            // lblSize
            // 
            lblSize.Location = new Point(49, 27);
            lblSize.Name = "lblSize";
            lblSize.Size = new Size(193, 16);
            lblSize.TabIndex = 36;
            // 
            // picImage
            // 
            picImage.BackColor = Color.Black;
            picImage.Location = new Point(8, 11);
            picImage.Name = "picImage";
            picImage.Size = new Size(32, 32);
            picImage.SizeMode = PictureBoxSizeMode.StretchImage;
            picImage.TabIndex = 31;
            picImage.TabStop = false;
            // 
            // pnlVideoSecond
            // 
            pnlVideoSecond.Controls.Add(label6);
            pnlVideoSecond.Controls.Add(lblTitle2);
            pnlVideoSecond.Controls.Add(lblSize2);
            pnlVideoSecond.Controls.Add(picImage2);
            pnlVideoSecond.Location = new Point(0, 54);
            pnlVideoSecond.Name = "pnlVideoSecond";
            pnlVideoSecond.Size = new Size(253, 55);
            pnlVideoSecond.TabIndex = 38;
            pnlVideoSecond.Visible = false;
            // 
            // label6
            // 
            label6.BackColor = Color.FromArgb(209, 209, 209);
            label6.Location = new Point(8, 0);
            label6.Name = "label6";
            label6.Size = new Size(236, 1);
            label6.TabIndex = 37;
            // 
            // lblTitle2
            // 
            lblTitle2.Location = new Point(49, 11);
            lblTitle2.Name = "lblTitle2";
            lblTitle2.Size = new Size(193, 16);
            lblTitle2.TabIndex = 35;
            // 
            // lblSize2
            // 
            lblSize2.Location = new Point(49, 27);
            lblSize2.Name = "lblSize2";
            lblSize2.Size = new Size(193, 16);
            lblSize2.TabIndex = 36;
            // 
            // picImage2
            // 
            picImage2.BackColor = Color.Black;
            picImage2.Location = new Point(8, 11);
            picImage2.Name = "picImage2";
            picImage2.Size = new Size(32, 32);
            picImage2.SizeMode = PictureBoxSizeMode.StretchImage;
            picImage2.TabIndex = 31;
            picImage2.TabStop = false;
            // 
            // pnlVideoThird
            // 
            pnlVideoThird.Controls.Add(label7);
            pnlVideoThird.Controls.Add(lblTitle3);
            pnlVideoThird.Controls.Add(lblSize3);
            pnlVideoThird.Controls.Add(picImage3);
            pnlVideoThird.Location = new Point(0, 111);
            pnlVideoThird.Name = "pnlVideoThird";
            pnlVideoThird.Size = new Size(253, 55);
            pnlVideoThird.TabIndex = 39;
            pnlVideoThird.Visible = false;
            // 
            // label7
            // 
            label7.BackColor = Color.FromArgb(209, 209, 209);
            label7.Location = new Point(8, 0);
            label7.Name = "label7";
            label7.Size = new Size(236, 1);
            label7.TabIndex = 37;
            // 
            // lblTitle3
            // 
            lblTitle3.Location = new Point(49, 11);
            lblTitle3.Name = "lblTitle3";
            lblTitle3.Size = new Size(193, 16);
            lblTitle3.TabIndex = 35;
            // 
            // lblSize3
            // 
            lblSize3.Location = new Point(49, 27);
            lblSize3.Name = "lblSize3";
            lblSize3.Size = new Size(193, 16);
            lblSize3.TabIndex = 36;
            // 
            // picImage3
            // 
            picImage3.BackColor = Color.Black;
            picImage3.Location = new Point(8, 11);
            picImage3.Name = "picImage3";
            picImage3.Size = new Size(32, 32);
            picImage3.SizeMode = PictureBoxSizeMode.StretchImage;
            picImage3.TabIndex = 31;
            picImage3.TabStop = false;
            // 
            // panel1
            // 
            panel1.BackColor = Color.White;
            panel1.Controls.Add(pnlVideoThird);
            panel1.Controls.Add(pnlVideoSecond);
            panel1.Controls.Add(pnlVideoFirst);
            panel1.Location = new Point(8, 56);
            panel1.Name = "panel1";
            panel1.Size = new Size(253, 167);
            panel1.TabIndex = 17;
            // 
            // label3
            // 
            label3.BackColor = Color.FromArgb(151, 151, 151);
            label3.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label3.Location = new Point(267, 0);
            label3.Name = "label3";
            label3.Size = new Size(1, 276);
            label3.TabIndex = 16;
            // 
            // label1
            // 
            label1.BackColor = Color.FromArgb(151, 151, 151);
            label1.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label1.Location = new Point(0, 274);
            label1.Name = "label1";
            label1.Size = new Size(277, 1);
            label1.TabIndex = 14;
            // 
            // label4
            // 
            label4.BackColor = Color.FromArgb(214, 214, 214);
            label4.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label4.Location = new Point(9, 25);
            label4.Name = "label4";
            label4.Size = new Size(251, 1);
            label4.TabIndex = 53;
            // 
            // label5
            // 
            label5.BackColor = Color.FromArgb(214, 214, 214);
            label5.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label5.Location = new Point(260, 25);
            label5.Name = "label5";
            label5.Size = new Size(1, 198);
            label5.TabIndex = 54;
            // 
            // label8
            // 
            label8.BackColor = Color.FromArgb(214, 214, 214);
            label8.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label8.Location = new Point(8, 25);
            label8.Name = "label8";
            label8.Size = new Size(1, 198);
            label8.TabIndex = 55;
            // 
            // label9
            // 
            label9.BackColor = Color.FromArgb(214, 214, 214);
            label9.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            label9.Location = new Point(9, 222);
            label9.Name = "label9";
            label9.Size = new Size(251, 1);
            label9.TabIndex = 56;
            // 
            // btnClose
            // 
            ApplyButtonDefaults(btnClose);
            btnClose.BackColor = Color.FromArgb(245, 250, 255);
            btnClose.DisabledBackColor = Color.Transparent;
            btnClose.DownBackColor = Color.Transparent;
            btnClose.Font = new Font("Tahoma", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
            btnClose.ForeColor = Color.FromArgb(56, 116, 152);
            btnClose.HoverBackColor = Color.Transparent;
            btnClose.Location = new Point(252, 7);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(8, 15);
            btnClose.TabIndex = 38;
            btnClose.Text = "X";
            btnClose.UseVisualStyleBackColor = false;
            btnClose.WrapText = false;
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // btnStartDownload
            // 
            ApplyButtonDefaults(btnStartDownload);
            btnStartDownload.BackColor = Color.FromArgb(17, 148, 0);
            btnStartDownload.DisabledBackColor = Color.White;
            btnStartDownload.DownBackColor = Color.FromArgb(19, 149, 0);
            btnStartDownload.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            btnStartDownload.ForeColor = Color.White;
            btnStartDownload.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnStartDownload.Location = new Point(137, 229);
            btnStartDownload.Name = "btnStartDownload";
            btnStartDownload.Size = new Size(124, 36);
            btnStartDownload.TabIndex = 20;
            btnStartDownload.UseVisualStyleBackColor = true;
            btnStartDownload.WrapText = true;
            btnStartDownload.Click += new EventHandler(btnStartDownload_Click);
            // 
            // btnRegisterNow
            // 
            ApplyButtonDefaults(btnRegisterNow);
            btnRegisterNow.BackColor = Color.FromArgb(240, 79, 1);
            btnRegisterNow.DisabledBackColor = Color.White;
            btnRegisterNow.DownBackColor = Color.FromArgb(224, 73, 1);
            btnRegisterNow.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            btnRegisterNow.ForeColor = Color.White;
            btnRegisterNow.HoverBackColor = Color.FromArgb(254, 83, 1);
            btnRegisterNow.Location = new Point(8, 229);
            btnRegisterNow.Name = "btnRegisterNow";
            btnRegisterNow.Size = new Size(124, 36);
            btnRegisterNow.TabIndex = 19;
            btnRegisterNow.UseVisualStyleBackColor = true;
            btnRegisterNow.WrapText = false;
            btnRegisterNow.Click += new EventHandler(btnRegisterNow_Click);
            // 
            // frmPendingDownload
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.ClientSize = new Size(268, 275);
            this.ControlBox = false;
            this.Controls.Add(label9);
            this.Controls.Add(label8);
            this.Controls.Add(label5);
            this.Controls.Add(label4);
            this.Controls.Add(lnkViewDetail);
            this.Controls.Add(btnClose);
            this.Controls.Add(lblWindowTitle);
            this.Controls.Add(btnStartDownload);
            this.Controls.Add(btnRegisterNow);
            this.Controls.Add(panel2);
            this.Controls.Add(panel1);
            this.Controls.Add(label3);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Controls.Add(lblUpdateText);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmPendingDownload";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "frmPendingDownload";
            this.Load += new EventHandler(frmPendingDownload_Load);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            pnlVideoFirst.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picImage).EndInit();
            pnlVideoSecond.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picImage2).EndInit();
            pnlVideoThird.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picImage3).EndInit();
            panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
