/*
 * Asks for a user name and password and checks them at once through the waiting download's helper
 * before closing. The constructor sets the captions and fills in the user name already held by
 * Program.oYoutube. OK first rejects empty fields, then copies the values into the helper and
 * calls TryLogin on the UI thread. On success it switches the helper to authenticated use, stores
 * the login in Program.oYoutube and closes with OK. Enter triggers OK and Escape triggers Cancel
 * through AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// Asks for the site login of a download that needs one. OK tries the login through the
    /// download's helper program; when it succeeds the helper uses it from then on and
    /// Program.oYoutube keeps it, which frmMain reads after the dialog closes to let the waiting
    /// downloads go on. A failed login keeps the dialog open; Cancel leaves unauthenticated.
    /// </summary>
    public class frmCredentials : Form
    {
        #region Variables
        /// <summary>
        /// The download that asked for the login, set by the caller before ShowDialog.
        /// </summary>
        public VideoDownloader VideoDownloaderobj = null;
        #endregion

        #region Controls
        private Label lblMessage;
        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private Button3State btnOk;
        private Button3State btnCancel;
        #endregion

        #region Form Constructor
        /// <summary>
        /// The user name is taken from Program.oYoutube, while the password box always starts
        /// empty.
        /// </summary>
        public frmCredentials()
        {
            InitializeComponent();
            try
            {
                this.Text = Resources.Credentials_Title;
                lblMessage.Text = Resources.Credentials_Message;
                lblUserName.Text = Resources.Credentials_UserName;
                lblPassword.Text = Resources.Credentials_Password;
                btnOk.Text = Resources.Dialog_OK;
                btnCancel.Text = Resources.Dialog_Cancel;

                // A login given earlier in this session is offered again.
                txtUserName.Text = Program.oYoutube.Username;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmCredentials", ex.Message, "frmCredentials");
            }
        }
        #endregion

        #region Controls Event Handlers
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The user name is trimmed but the password is not, so a blank user name is
                // rejected while spaces inside or around a password are kept.
                if (string.IsNullOrEmpty(txtUserName.Text.Trim()) || string.IsNullOrEmpty(txtPassword.Text))
                {
                    MessageBox.Show(Resources.Credentials_EnterUserPass, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // VideoDownloaderobj must be set before OK is clicked; if it is not, the exception
                // is logged and the dialog stays open.
                VideoDownloadHelper oHelper = VideoDownloaderobj.oVideoDownloadHelper;
                oHelper.UserId = txtUserName.Text.Trim();
                oHelper.UserPass = txtPassword.Text;

                // TryLogin runs the helper program and waits for it to end.
                Cursor = Cursors.WaitCursor;
                // The call blocks the UI thread until the helper program exits, so the dialog does
                // not respond during the check.
                bool bLoggedIn = oHelper.TryLogin(VideoDownloaderobj.Videourl, Program.sHelperPath);
                // Reached only when TryLogin returns normally; the catch block restores the cursor
                // in the other case.
                Cursor = Cursors.Default;

                if (bLoggedIn)
                {
                    // Only a checked login switches the helper to authenticated use.
                    oHelper.UseAuthentication = true;
                    // These shared values are what frmMain reads after the dialog closes, and what
                    // the next frmCredentials offers as the user name.
                    Program.oYoutube.Username = oHelper.UserId;
                    Program.oYoutube.Password = oHelper.UserPass;
                    Program.oYoutube.HelperAuthenticated = true;

                    // Setting DialogResult lets ShowDialog return OK to the caller.
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // The dialog stays open with both fields kept, so the login can be corrected
                    // and tried again.
                    MessageBox.Show(Resources.Credentials_LoginFailed, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // An exception from TryLogin skips the normal cursor reset, so the cursor is
                // restored here.
                Cursor = Cursors.Default;
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmCredentials");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Also reached through Escape, because btnCancel is the form's CancelButton.
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnCancel_Click", ex.Message, "frmCredentials");
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// txtPassword hides its characters, and the form's AcceptButton and CancelButton connect
        /// Enter and Escape to the two buttons.
        /// </summary>
        private void InitializeComponent()
        {
            lblMessage = new Label();
            lblUserName = new Label();
            txtUserName = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            btnOk = new Button3State();
            btnCancel = new Button3State();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.Location = new Point(12, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(336, 48);
            // 
            // lblUserName
            // 
            lblUserName.Location = new Point(12, 72);
            lblUserName.Name = "lblUserName";
            lblUserName.Size = new Size(100, 20);
            // 
            // txtUserName
            // 
            txtUserName.Location = new Point(118, 70);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new Size(230, 22);
            txtUserName.TabIndex = 0;
            // 
            // lblPassword
            // 
            lblPassword.Location = new Point(12, 104);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new Size(100, 20);
            // 
            // txtPassword
            // 
            txtPassword.Location = new Point(118, 102);
            txtPassword.Name = "txtPassword";
            txtPassword.Size = new Size(230, 22);
            txtPassword.TabIndex = 1;
            txtPassword.UseSystemPasswordChar = true;
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(142, 140);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 2;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.BackColor = Color.FromArgb(151, 151, 151);
            btnCancel.Cursor = Cursors.Hand;
            btnCancel.DownBackColor = Color.FromArgb(140, 140, 140);
            btnCancel.ForeColor = Color.White;
            btnCancel.HoverBackColor = Color.FromArgb(165, 165, 165);
            btnCancel.Location = new Point(248, 140);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 30);
            btnCancel.TabIndex = 3;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // frmCredentials
            // 
            this.AcceptButton = btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(360, 182);
            this.Controls.Add(lblMessage);
            this.Controls.Add(lblUserName);
            this.Controls.Add(txtUserName);
            this.Controls.Add(lblPassword);
            this.Controls.Add(txtPassword);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCredentials";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
