using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// The About dialog: the program's name and version and the links to its web site and help
    /// pages (Program.sAboutUrl, Program.sHelpUrl). A link that cannot be opened is logged.
    /// </summary>
    public class frmAbout : Form
    {
        #region Controls
        private PictureBox picLogo;
        private Label lblName;
        private Label lblVersion;
        private LinkLabel lnkWebsite;
        private LinkLabel lnkHelp;
        private Button3State btnOk;
        #endregion

        #region Form Constructor
        public frmAbout()
        {
            InitializeComponent();
            // A failure while filling in the texts is only logged, and the dialog still opens with
            // the designer's values.
            try
            {
                this.Text = Resources.Main_aboutToolStripMenuItemText;
                lblName.Text = Program.GetAssemblyTitle();
                // Main_VersionString needs a {0} placeholder, which takes the product version.
                lblVersion.Text = string.Format(Resources.Main_VersionString, Application.ProductVersion);
                lnkWebsite.Text = Resources.Main_Website;
                lnkHelp.Text = Resources.Main_lnkHelpText;
                btnOk.Text = Resources.Dialog_OK;
                picLogo.Image = Resources.vg_logo;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmAbout", ex.Message, "frmAbout");
            }
        }
        #endregion

        #region Controls Event Handlers
        private void lnkWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Process.Start hands the URL to the shell. If it cannot be opened, the error is
                // only logged and the user is not told.
                Process.Start(Program.sAboutUrl);
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("lnkWebsite_LinkClicked", ex.Message, "frmAbout");
            }
        }

        private void lnkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(Program.sHelpUrl);
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("lnkHelp_LinkClicked", ex.Message, "frmAbout");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // DialogResult is set so that ShowDialog returns OK to the caller.
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmAbout");
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// AcceptButton and CancelButton are both btnOk, so Enter and Escape each close the dialog
        /// with OK.
        /// </summary>
        private void InitializeComponent()
        {
            picLogo = new PictureBox();
            lblName = new Label();
            lblVersion = new Label();
            lnkWebsite = new LinkLabel();
            lnkHelp = new LinkLabel();
            btnOk = new Button3State();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            this.SuspendLayout();
            // 
            // picLogo
            // 
            picLogo.Location = new Point(12, 12);
            picLogo.Name = "picLogo";
            picLogo.Size = new Size(48, 48);
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            picLogo.TabStop = false;
            // 
            // lblName
            // 
            lblName.Font = new Font("Tahoma", 16f, FontStyle.Bold, GraphicsUnit.Pixel);
            lblName.ForeColor = Color.FromArgb(38, 99, 143);
            lblName.Location = new Point(72, 12);
            lblName.Name = "lblName";
            lblName.Size = new Size(256, 22);
            // 
            // lblVersion
            // 
            lblVersion.Location = new Point(72, 38);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new Size(256, 20);
            // 
            // lnkWebsite
            // 
            lnkWebsite.AutoSize = true;
            lnkWebsite.Location = new Point(72, 68);
            lnkWebsite.Name = "lnkWebsite";
            lnkWebsite.TabIndex = 1;
            lnkWebsite.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkWebsite_LinkClicked);
            // 
            // lnkHelp
            // 
            lnkHelp.AutoSize = true;
            lnkHelp.Location = new Point(72, 90);
            lnkHelp.Name = "lnkHelp";
            lnkHelp.TabIndex = 2;
            lnkHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkHelp_LinkClicked);
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(228, 120);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 0;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // frmAbout
            // 
            this.AcceptButton = btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.CancelButton = btnOk;
            this.ClientSize = new Size(340, 162);
            this.Controls.Add(picLogo);
            this.Controls.Add(lblName);
            this.Controls.Add(lblVersion);
            this.Controls.Add(lnkWebsite);
            this.Controls.Add(lnkHelp);
            this.Controls.Add(btnOk);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
