/*
 * Edits the download folder, proxy and download-limit values held in Program's static fields. Load
 * copies the current values into the controls, clamping or range-checking those that could make a
 * control throw, and then syncs the enabled state of the proxy fields. OK checks the folder,
 * creating it if needed, writes the controls back into Program and calls Program.SaveSettings.
 * Cancel closes without touching Program.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// The settings that Program holds and the downloads read: the download folder, the proxy
    /// (on/off, address, port) and the maximum number of active downloads. OK stores them in
    /// Program and saves them to the registry (Program.SaveSettings), so the next download uses
    /// them.
    /// </summary>
    public class frmSettings : Form
    {
        #region Controls
        private Label lblLocation;
        private TextBox txtLocation;
        private Button3State btnBrowse;
        private CheckBox chkUseProxy;
        private Label lblAddress;
        private TextBox txtAddress;
        private Label lblPort;
        private NumericUpDown nudPort;
        private Label lblMaxActiveDownload;
        private ComboBox cmbMaxActiveDownload;
        private Button3State btnOk;
        private Button3State btnCancel;
        #endregion

        #region Form Constructor
        public frmSettings()
        {
            InitializeComponent();
            try
            {
                this.Text = Resources.Main_mnuSettingsText;
                lblLocation.Text = Resources.Settings_DownloadFolder;
                btnBrowse.Text = Resources.Settings_Browse;
                chkUseProxy.Text = Resources.Settings_UseProxy;
                lblAddress.Text = Resources.Settings_ProxyAddress;
                lblPort.Text = Resources.Settings_ProxyPort;
                lblMaxActiveDownload.Text = Resources.Settings_MaxActiveDownload;
                btnOk.Text = Resources.Dialog_OK;
                btnCancel.Text = Resources.Dialog_Cancel;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmSettings", ex.Message, "frmSettings");
            }
        }
        #endregion

        #region Form Events
        private void frmSettings_Load(object sender, EventArgs e)
        {
            try
            {
                txtLocation.Text = Program.sLocation;
                chkUseProxy.Checked = Program.bUseProxy;
                txtAddress.Text = Program.sAddress;
                // Assigning a Value outside Minimum..Maximum throws, so the stored port is clamped
                // into 0..65535 first: 70000 becomes 65535, and -1 becomes 0.
                nudPort.Value = Math.Max(nudPort.Minimum, Math.Min(nudPort.Maximum, Program.nPort));

                cmbMaxActiveDownload.Items.Clear();
                foreach (string sValue in Program.oMaxActiveValues)
                {
                    cmbMaxActiveDownload.Items.Add(sValue);
                }
                // nMaxActiveDownload is the index into oMaxActiveValues.
                if (Program.nMaxActiveDownload >= 0 && Program.nMaxActiveDownload < cmbMaxActiveDownload.Items.Count)
                {
                    // An out-of-range stored index leaves the combo box unselected; btnOk_Click
                    // then keeps the old nMaxActiveDownload instead of writing -1.
                    cmbMaxActiveDownload.SelectedIndex = Program.nMaxActiveDownload;
                }
                // CheckedChanged fires only when Checked actually changes. When bUseProxy is
                // false, which matches the control's default, the handler would never run and the
                // address and port would stay enabled. Calling it directly syncs them either way.
                chkUseProxy_CheckedChanged(chkUseProxy, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmSettings_Load", ex.Message, "frmSettings");
            }
        }
        #endregion

        #region Controls Event Handlers
        private void chkUseProxy_CheckedChanged(object sender, EventArgs e)
        {
            // Address and port are only disabled, not cleared, so OK still saves their values
            // whether the proxy is on or off.
            txtAddress.Enabled = nudPort.Enabled = chkUseProxy.Checked;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog oDialog = new FolderBrowserDialog())
                {
                    // Only an existing folder is given as the starting path, so a mistyped path
                    // never reaches the dialog.
                    if (Directory.Exists(txtLocation.Text))
                    {
                        oDialog.SelectedPath = txtLocation.Text;
                    }
                    if (oDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        txtLocation.Text = oDialog.SelectedPath;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnBrowse_Click", ex.Message, "frmSettings");
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                string sLocation = txtLocation.Text.Trim();
                // A folder typed that does not exist yet is made; one that cannot be made is
                // refused, since StartDownload would send the user back here.
                try
                {
                    // Does nothing for a folder that already exists and creates any missing
                    // parents. An empty or invalid path throws here; the error is logged, and the
                    // Exists check below turns it into the message.
                    Directory.CreateDirectory(sLocation);
                }
                catch (Exception exFolder)
                {
                    Program.oErrorLog.Write("btnOk_Click", exFolder.Message, "frmSettings");
                }
                if (!Directory.Exists(sLocation))
                {
                    MessageBox.Show(Resources.Main_VerifyLocation, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Returns without setting DialogResult, so the dialog stays open and Program
                    // is unchanged until the path is corrected.
                    return;
                }

                Program.sLocation = sLocation;
                Program.bUseProxy = chkUseProxy.Checked;
                Program.sAddress = txtAddress.Text.Trim();
                // The control's 0..65535 range keeps the decimal inside int, so this conversion
                // cannot overflow.
                Program.nPort = Convert.ToInt32(nudPort.Value);
                if (cmbMaxActiveDownload.SelectedIndex >= 0)
                {
                    Program.nMaxActiveDownload = cmbMaxActiveDownload.SelectedIndex;
                }
                // Program's fields are set before saving. If SaveSettings throws, the catch below
                // logs it and the dialog stays open, but the new values are already in Program.
                Program.SaveSettings();

                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmSettings");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Nothing is written back, so Program keeps the values that Load showed.
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnCancel_Click", ex.Message, "frmSettings");
            }
        }
        #endregion

        #region Designer
        private void InitializeComponent()
        {
            lblLocation = new Label();
            txtLocation = new TextBox();
            btnBrowse = new Button3State();
            chkUseProxy = new CheckBox();
            lblAddress = new Label();
            txtAddress = new TextBox();
            lblPort = new Label();
            nudPort = new NumericUpDown();
            lblMaxActiveDownload = new Label();
            cmbMaxActiveDownload = new ComboBox();
            btnOk = new Button3State();
            btnCancel = new Button3State();
            ((System.ComponentModel.ISupportInitialize)nudPort).BeginInit();
            this.SuspendLayout();
            // 
            // lblLocation
            // 
            lblLocation.Location = new Point(12, 14);
            lblLocation.Name = "lblLocation";
            lblLocation.Size = new Size(400, 20);
            // 
            // txtLocation
            // 
            txtLocation.Location = new Point(12, 36);
            txtLocation.Name = "txtLocation";
            txtLocation.Size = new Size(330, 22);
            txtLocation.TabIndex = 0;
            // 
            // btnBrowse
            // 
            btnBrowse.BackColor = Color.FromArgb(38, 99, 143);
            btnBrowse.Cursor = Cursors.Hand;
            btnBrowse.DownBackColor = Color.FromArgb(30, 85, 125);
            btnBrowse.ForeColor = Color.White;
            btnBrowse.HoverBackColor = Color.FromArgb(50, 115, 160);
            btnBrowse.Location = new Point(348, 33);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(90, 28);
            btnBrowse.TabIndex = 1;
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            // 
            // chkUseProxy
            // 
            chkUseProxy.Location = new Point(12, 76);
            chkUseProxy.Name = "chkUseProxy";
            chkUseProxy.Size = new Size(400, 22);
            chkUseProxy.TabIndex = 2;
            chkUseProxy.CheckedChanged += new EventHandler(chkUseProxy_CheckedChanged);
            // 
            // lblAddress
            // 
            lblAddress.Location = new Point(30, 106);
            lblAddress.Name = "lblAddress";
            lblAddress.Size = new Size(70, 20);
            // 
            // txtAddress
            // 
            txtAddress.Location = new Point(100, 104);
            txtAddress.Name = "txtAddress";
            txtAddress.Size = new Size(180, 22);
            txtAddress.TabIndex = 3;
            // 
            // lblPort
            // 
            lblPort.Location = new Point(290, 106);
            lblPort.Name = "lblPort";
            lblPort.Size = new Size(50, 20);
            // 
            // nudPort
            // 
            nudPort.Location = new Point(340, 104);
            nudPort.Maximum = 65535;
            nudPort.Minimum = 0;
            nudPort.Name = "nudPort";
            nudPort.Size = new Size(98, 22);
            nudPort.TabIndex = 4;
            // 
            // lblMaxActiveDownload
            // 
            lblMaxActiveDownload.Location = new Point(12, 146);
            lblMaxActiveDownload.Name = "lblMaxActiveDownload";
            lblMaxActiveDownload.Size = new Size(250, 20);
            // 
            // cmbMaxActiveDownload
            // 
            cmbMaxActiveDownload.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMaxActiveDownload.Location = new Point(268, 143);
            cmbMaxActiveDownload.Name = "cmbMaxActiveDownload";
            cmbMaxActiveDownload.Size = new Size(170, 22);
            cmbMaxActiveDownload.TabIndex = 5;
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(232, 188);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 6;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.BackColor = Color.FromArgb(151, 151, 151);
            btnCancel.Cursor = Cursors.Hand;
            btnCancel.DownBackColor = Color.FromArgb(140, 140, 140);
            btnCancel.ForeColor = Color.White;
            btnCancel.HoverBackColor = Color.FromArgb(165, 165, 165);
            btnCancel.Location = new Point(338, 188);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 30);
            btnCancel.TabIndex = 7;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // frmSettings
            // 
            this.AcceptButton = btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(450, 230);
            this.Controls.Add(lblLocation);
            this.Controls.Add(txtLocation);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(chkUseProxy);
            this.Controls.Add(lblAddress);
            this.Controls.Add(txtAddress);
            this.Controls.Add(lblPort);
            this.Controls.Add(nudPort);
            this.Controls.Add(lblMaxActiveDownload);
            this.Controls.Add(cmbMaxActiveDownload);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(frmSettings_Load);
            ((System.ComponentModel.ISupportInitialize)nudPort).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
