/*
 * Shows a small notice for one finished download that slides in and out of view on its own. The
 * caller sets the public fields and calls ShowAnimated. That places the notice just below the
 * bottom of the working area, and tmrLoad lifts it 10 pixels per tick until it is fully shown.
 * tmrAutoClose, at a 10-second interval, then waits two ticks before tmrClose lowers it 10 pixels
 * per tick and closes it at the bottom. If the mouse is over the notice while it is going down,
 * tmrLoad takes over again and the wait starts anew.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// Borderless, topmost notice for a finished download. Like frmPendingDownload it slides up
    /// from the bottom-right corner and slides away on its own unless the mouse is over it. Its
    /// links play the file or open its folder.
    /// </summary>
    public class frmDownloadComplete : Form
    {
        #region Variables
        /// <summary>
        /// Counts tmrAutoClose ticks and is reset to 0 each time the notice finishes rising.
        /// </summary>
        int nCloseCount = 0;
        public string VideoTitle = string.Empty;
        /// <summary>
        /// When null, the bundled video thumbnail is shown instead.
        /// </summary>
        public Image VideoImage = null;
        public string VideoUrl = string.Empty;
        /// <summary>
        /// The full path of the downloaded file, used both to play it and to find its folder.
        /// </summary>
        public string FileName = string.Empty;
        #endregion

        #region Controls
        /// <summary>
        /// Owns the three timers and the tooltip, so Dispose frees them together with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Label lblWindowTitle;
        private Button3State btnClose;
        private PictureBox picImage;
        private Label lblTitle;
        private LinkLabel lnkPlayVideo;
        private LinkLabel lnkOpenFolder;
        /// <summary>
        /// Raises the notice; the designer leaves its interval at the Timer default of 100 ms.
        /// </summary>
        private Timer tmrLoad;
        /// <summary>
        /// Lowers the notice at the same default 100 ms interval.
        /// </summary>
        private Timer tmrClose;
        /// <summary>
        /// The waiting period between rising and lowering.
        /// </summary>
        private Timer tmrAutoClose;
        private ToolTip toolTip1;
        #endregion

        #region Form Constructor
        public frmDownloadComplete()
        {
            InitializeComponent();
            try
            {
                lblWindowTitle.Text = Resources.Main_StatusDownloadCompleted;
                lnkPlayVideo.Text = Resources.Main_PlayVideo;
                lnkOpenFolder.Text = Resources.Main_btnOpenFolderText;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmDownloadComplete", ex.Message, "frmDownloadComplete");
            }
        }
        #endregion

        #region Form Events
        /// <summary>
        /// The public fields must be set before the form loads, because they are copied into the
        /// controls only here.
        /// </summary>
        private void frmDownloadComplete_Load(object sender, EventArgs e)
        {
            try
            {
                picImage.Image = VideoImage != null ? VideoImage : Resources.video_thumb;
                lblTitle.Text = VideoTitle;
                toolTip1.SetToolTip(lblTitle, VideoUrl);
                toolTip1.SetToolTip(lnkPlayVideo, FileName);
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmDownloadComplete_Load", ex.Message, "frmDownloadComplete");
            }
        }

        /// <summary>
        /// Width - 1 and Height - 1 keep the right and bottom edges of the frame inside the form,
        /// because DrawRectangle draws one pixel past the given width and height.
        /// </summary>
        private void frmDownloadComplete_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // The borderless notice gets a one-pixel frame.
                e.Graphics.DrawRectangle(new Pen(Color.FromArgb(151, 151, 151)), 0, 0, this.Width - 1, this.Height - 1);
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmDownloadComplete_Paint", ex.Message, "frmDownloadComplete");
            }
        }
        #endregion

        #region Controls Event Handlers
        public void ShowAnimated()
        {
            try
            {
                // The top edge starts at the bottom of the working area, so the notice starts
                // fully hidden and right-aligned.
                this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - this.Width, Screen.PrimaryScreen.WorkingArea.Bottom);
                base.Show();
                // TopMost keeps the notice above other windows while it is shown.
                this.TopMost = true;
                this.tmrLoad.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("ShowAnimated", ex.Message, "frmDownloadComplete");
            }
        }

        private void tmrLoad_Tick(object sender, EventArgs e)
        {
            try
            {
                // Example: with a working-area bottom of 1040 and a height of 124, the target top
                // is 916; the notice moves 1040, 1030, … 920, and the thirteenth step (910) is
                // clamped to 916, about 1.3 s at 100 ms per tick.
                int nTop = Screen.PrimaryScreen.WorkingArea.Bottom - this.Height;
                if (this.Location.Y > nTop)
                {
                    int nPositionY = this.Location.Y - 10;
                    if (nPositionY <= nTop)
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
                // Whether the notice has just arrived or was already in place, the wait starts
                // again from a count of zero.
                if (!this.tmrLoad.Enabled)
                {
                    this.tmrAutoClose.Enabled = true;
                    nCloseCount = 0;
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("tmrLoad_Tick", ex.Message, "frmDownloadComplete");
            }
        }

        private void tmrClose_Tick(object sender, EventArgs e)
        {
            try
            {
                // The mouse over the notice brings it back up and starts the wait anew.
                if (this.Bounds.Contains(Cursor.Position))
                {
                    // Bounds and Cursor.Position are both in screen coordinates, so this is a
                    // plain hit test.
                    this.tmrClose.Enabled = false;
                    this.tmrLoad.Enabled = true;
                }
                else
                {
                    int nBottom = Screen.PrimaryScreen.WorkingArea.Bottom;
                    int nPositionY = this.Location.Y + 10;
                    // The notice closes as soon as the next step would reach the bottom instead of
                    // moving there; from 916 it goes to 1036, and the step to 1046 closes it.
                    if (nPositionY >= nBottom)
                    {
                        this.tmrClose.Enabled = false;
                        Close();
                    }
                    else
                    {
                        this.Location = new Point(this.Location.X, nPositionY);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("tmrClose_Tick", ex.Message, "frmDownloadComplete");
            }
        }

        private void tmrAutoClose_Tick(object sender, EventArgs e)
        {
            try
            {
                // The first tick only counts, the second starts the slide-out.
                if (nCloseCount >= 1)
                {
                    // With the 10 s interval, the slide-down starts about 20 s after the notice
                    // has risen.
                    this.tmrClose.Enabled = true;
                    this.tmrAutoClose.Enabled = false;
                }
                nCloseCount++;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("tmrAutoClose_Tick", ex.Message, "frmDownloadComplete");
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
                Program.oErrorLog.Write("btnClose_Click", ex.Message, "frmDownloadComplete");
            }
        }

        private void lnkPlayVideo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // As the download list does, the name goes in double quotes.
                Program.PlayVideo("\"" + FileName + "\"");
                // The notice closes once the player has been started.
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("lnkPlayVideo_LinkClicked", ex.Message, "frmDownloadComplete");
            }
        }

        private void lnkOpenFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Without a file name, the download folder is opened instead of the file's own
                // folder.
                string sFolder = Program.sLocation;
                if (!string.IsNullOrEmpty(FileName))
                {
                    sFolder = Path.GetDirectoryName(FileName);
                }
                ProcessStartInfo oInfo = new ProcessStartInfo(sFolder);
                // Shell execution is what opens a folder path in the file browser; it is not the
                // default on newer .NET versions.
                oInfo.UseShellExecute = true;
                Process.Start(oInfo);
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("lnkOpenFolder_LinkClicked", ex.Message, "frmDownloadComplete");
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Disposing components stops and frees the timers, so no tick runs on a disposed form.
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
        /// tmrAutoClose is the only timer given an interval here; the notice has no border and no
        /// taskbar entry, and its Paint handler draws the frame.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblWindowTitle = new Label();
            btnClose = new Button3State();
            picImage = new PictureBox();
            lblTitle = new Label();
            lnkPlayVideo = new LinkLabel();
            lnkOpenFolder = new LinkLabel();
            tmrLoad = new Timer(components);
            tmrClose = new Timer(components);
            tmrAutoClose = new Timer(components);
            toolTip1 = new ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)picImage).BeginInit();
            this.SuspendLayout();
            // 
            // lblWindowTitle
            // 
            lblWindowTitle.AutoSize = true;
            lblWindowTitle.Font = new Font("Tahoma", 13f, FontStyle.Bold, GraphicsUnit.Pixel);
            lblWindowTitle.ForeColor = Color.FromArgb(150, 3, 44);
            lblWindowTitle.Location = new Point(8, 8);
            lblWindowTitle.Name = "lblWindowTitle";
            // 
            // btnClose
            // 
            btnClose.BackColor = Color.FromArgb(245, 250, 255);
            btnClose.Cursor = Cursors.Hand;
            btnClose.Font = new Font("Tahoma", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
            btnClose.ForeColor = Color.FromArgb(56, 116, 152);
            btnClose.Location = new Point(246, 4);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(18, 20);
            btnClose.TabIndex = 3;
            btnClose.Text = "X";
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // picImage
            // 
            picImage.BackColor = Color.Black;
            picImage.Location = new Point(8, 36);
            picImage.Name = "picImage";
            picImage.Size = new Size(64, 48);
            picImage.SizeMode = PictureBoxSizeMode.StretchImage;
            picImage.TabStop = false;
            // 
            // lblTitle
            // 
            lblTitle.Location = new Point(80, 36);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(180, 48);
            // 
            // lnkPlayVideo
            // 
            lnkPlayVideo.AutoSize = true;
            lnkPlayVideo.LinkColor = Color.FromArgb(0, 123, 24);
            lnkPlayVideo.Location = new Point(8, 96);
            lnkPlayVideo.Name = "lnkPlayVideo";
            lnkPlayVideo.TabIndex = 1;
            lnkPlayVideo.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkPlayVideo_LinkClicked);
            // 
            // lnkOpenFolder
            // 
            lnkOpenFolder.AutoSize = true;
            lnkOpenFolder.LinkColor = Color.FromArgb(38, 99, 143);
            lnkOpenFolder.Location = new Point(140, 96);
            lnkOpenFolder.Name = "lnkOpenFolder";
            lnkOpenFolder.TabIndex = 2;
            lnkOpenFolder.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkOpenFolder_LinkClicked);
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
            tmrAutoClose.Interval = 10000;
            tmrAutoClose.Tick += new EventHandler(tmrAutoClose_Tick);
            // 
            // frmDownloadComplete
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.ClientSize = new Size(268, 124);
            this.ControlBox = false;
            this.Controls.Add(lblWindowTitle);
            this.Controls.Add(btnClose);
            this.Controls.Add(picImage);
            this.Controls.Add(lblTitle);
            this.Controls.Add(lnkPlayVideo);
            this.Controls.Add(lnkOpenFolder);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frmDownloadComplete";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "frmDownloadComplete";
            this.Load += new EventHandler(frmDownloadComplete_Load);
            this.Paint += new PaintEventHandler(frmDownloadComplete_Paint);
            ((System.ComponentModel.ISupportInitialize)picImage).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
