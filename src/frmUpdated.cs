/*
 * Shows a small notice with the logo and a message built from the application name and
 * Application.ProductVersion, titled with Program.GetAssemblyTitle. Its only action is OK, which
 * closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// Notice shown once after the program was updated (frmMain's tmrUpdated_Tick), naming the
    /// version now running.
    /// </summary>
    public class frmUpdated : Form
    {
        #region Controls
        private PictureBox picLogo;
        private Label lblMessage;
        private Button3State btnOk;
        #endregion

        #region Form Constructor
        public frmUpdated()
        {
            InitializeComponent();
            try
            {
                this.Text = Program.GetAssemblyTitle();
                // The format string receives the name as {0} and the version as {1}. If it refers
                // to a higher index, string.Format throws, and the catch leaves both the label and
                // the logo unset.
                lblMessage.Text = string.Format(Resources.Updated_Message, Program.sApplicationName, Application.ProductVersion);
                btnOk.Text = Resources.Dialog_OK;
                picLogo.Image = Resources.vg_logo;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmUpdated", ex.Message, "frmUpdated");
            }
        }
        #endregion

        #region Controls Event Handlers
        /// <summary>
        /// The form's AcceptButton and CancelButton are both this button, so Enter and Escape also
        /// close the form through here with OK.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmUpdated");
            }
        }
        #endregion

        #region Designer
        private void InitializeComponent()
        {
            picLogo = new PictureBox();
            lblMessage = new Label();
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
            // lblMessage
            // 
            lblMessage.Location = new Point(72, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(256, 60);
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(228, 82);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 0;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // frmUpdated
            // 
            this.AcceptButton = btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.CancelButton = btnOk;
            this.ClientSize = new Size(340, 124);
            this.Controls.Add(picLogo);
            this.Controls.Add(lblMessage);
            this.Controls.Add(btnOk);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUpdated";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
