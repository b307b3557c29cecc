/*
 * Converts a file chosen on disk into a format and resolution chosen from two drop-down lists,
 * then shows the converter's progress and final state. The constructor fills cmbFormat in the same
 * order as oFormats, so a list position always selects the matching entry of that array. Load
 * selects the first format, and each format change refills the resolution list through
 * oGetResolutions. Convert builds a new cVideoConvertor, disables the inputs and starts it. Its
 * progress events are moved onto the UI thread, and any final state enables the inputs again,
 * while Cancel and closing only raise the converter's Cancel flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VideoGrabber.Properties;
using WindowsFormsApplication1;

namespace VideoGrabber
{
    /// <summary>
    /// Converts a downloaded file: the file, a format and one of that format's resolutions are
    /// picked and cVideoConvertor (ffmpeg) writes the result into the download folder, with its
    /// progress shown here. The resolutions come from frmMain's GetAppRes (oGetResolutions).
    /// </summary>
    public class frmConvert : Form
    {
        #region Variables
        /// <summary>
        /// The resolutions of a format, key 0 being "same as original"; set by the caller.
        /// </summary>
        public Func<eConversonFormat, Dictionary<int, string>> oGetResolutions = null;

        /// <summary>
        /// The converter of the latest conversion, null until Convert is first clicked and replaced
        /// on every later click, so Cancel and closing only ever act on the newest run.
        /// </summary>
        private cVideoConvertor oVideoConvertor = null;

        // The format list in the order of the main window's format options.
        private eConversonFormat[] oFormats = new eConversonFormat[] { eConversonFormat.eSame, eConversonFormat.eIphone, eConversonFormat.eAndroid,
            eConversonFormat.e3gp, eConversonFormat.ePSP, eConversonFormat.eAVI, eConversonFormat.eMP3 };
        #endregion

        #region Controls
        private Label lblFile;
        private TextBox txtFile;
        private Button3State btnBrowse;
        private Label lblFormat;
        private ComboBox cmbFormat;
        private Label lblResolution;
        private ComboBox cmbResolution;
        private ProgressBar pbProgress;
        private Label lblStatus;
        private Button3State btnConvert;
        private Button3State btnCancel;
        #endregion

        #region Form Constructor
        /// <summary>
        /// Captions come from the resources, and any failure while setting them is logged so the
        /// dialog still opens.
        /// </summary>
        public frmConvert()
        {
            InitializeComponent();
            try
            {
                this.Text = Resources.Main_convertDownloadedVideoToolStripMenuItemText;
                lblFile.Text = Resources.Convert_File;
                btnBrowse.Text = Resources.Settings_Browse;
                lblFormat.Text = Resources.Main_lblConvertVideoFormatText;
                lblResolution.Text = Resources.Main_lblResolutionText;
                btnConvert.Text = Resources.Main_btnConvertVideoText;
                btnCancel.Text = Resources.Dialog_Cancel;

                // These items must stay in the same order and number as oFormats, because
                // cmbFormat.SelectedIndex is used directly as an index into that array; reordering
                // one without the other converts to the wrong format.
                cmbFormat.Items.Add(Resources.Main_optSameAsOriginalText);
                cmbFormat.Items.Add(Resources.Main_optIphoneText);
                cmbFormat.Items.Add(Resources.Main_optAndroidText);
                cmbFormat.Items.Add(Resources.Main_opt3gpText);
                cmbFormat.Items.Add(Resources.Main_optPspText);
                cmbFormat.Items.Add(Resources.Main_optAviText);
                cmbFormat.Items.Add(Resources.Main_optMp3Text);
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmConvert", ex.Message, "frmConvert");
            }
        }
        #endregion

        #region Form Events
        private void frmConvert_Load(object sender, EventArgs e)
        {
            try
            {
                // This raises cmbFormat_SelectedIndexChanged, which fills the resolution list; it
                // runs in Load rather than the constructor because the caller can only set
                // oGetResolutions after construction, and it would still be null earlier.
                cmbFormat.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmConvert_Load", ex.Message, "frmConvert");
            }
        }

        private void frmConvert_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A conversion still running is stopped with the dialog.
                if (oVideoConvertor != null && oVideoConvertor.ProgressState == eProgressState.eProgress)
                {
                    // Only the flag is set; closing is not held back, so the dialog goes away
                    // without waiting for the converter to stop.
                    oVideoConvertor.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmConvert_FormClosing", ex.Message, "frmConvert");
            }
        }
        #endregion

        #region Controls Event Handlers
        private void cmbFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Cleared first so that a null oGetResolutions or a format with no resolutions
                // leaves an empty list instead of the previous format's entries.
                cmbResolution.Items.Clear();
                if (oGetResolutions != null && cmbFormat.SelectedIndex >= 0)
                {
                    // Only the dictionary values are kept; later code relies on the list position
                    // (0 for the first entry) and on the text, never on the keys.
                    foreach (string sResolution in oGetResolutions(oFormats[cmbFormat.SelectedIndex]).Values)
                    {
                        cmbResolution.Items.Add(sResolution);
                    }
                }
                // With an empty list, SelectedIndex stays -1 and Text stays empty, and both are
                // passed on that way at conversion time.
                if (cmbResolution.Items.Count > 0)
                {
                    cmbResolution.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("cmbFormat_SelectedIndexChanged", ex.Message, "frmConvert");
            }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog oDialog = new OpenFileDialog())
                {
                    // If the download folder does not exist, the dialog opens in its own default
                    // folder instead.
                    if (Directory.Exists(Program.sLocation))
                    {
                        oDialog.InitialDirectory = Program.sLocation;
                    }
                    if (oDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        txtFile.Text = oDialog.FileName;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnBrowse_Click", ex.Message, "frmConvert");
            }
        }

        private void btnConvert_Click(object sender, EventArgs e)
        {
            try
            {
                // The path is trimmed, so surrounding spaces are ignored, and an empty or blank
                // entry fails this test.
                if (!File.Exists(txtFile.Text.Trim()))
                {
                    MessageBox.Show(Resources.Convert_SelectFile, Program.sApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // The flags follow frmMain.DownloaderEvents.cs: "same as original" keeps the
                // format, and the first resolution with another format keeps the size.
                eConversonFormat oConversionEnum = oFormats[Math.Max(0, cmbFormat.SelectedIndex)];
                // Math.Max maps an unselected format (-1) to index 0, which is eSame. For example,
                // eSame gives (format kept, resolution not kept) whatever resolution is chosen,
                // eMP3 with resolution 0 gives (false, true), and eAVI with resolution 2 gives
                // (false, false).
                bool bDoNotChangeFormat = oConversionEnum == eConversonFormat.eSame;
                // With an empty resolution list the index is -1, so the resolution counts as
                // changed.
                bool bDoNotChangeResolution = cmbResolution.SelectedIndex == 0 && oConversionEnum != eConversonFormat.eSame;

                // A fresh converter is made for each run instead of reusing the last one.
                oVideoConvertor = new cVideoConvertor();
                // Each run gets its own new GUID string as its identity.
                oVideoConvertor.UniqueID = Guid.NewGuid().ToString();
                oVideoConvertor.DestinationPath = Program.sLocation;
                oVideoConvertor.SelectedConversionFormat = oConversionEnum;
                // The resolution is passed as its display text, which is an empty string when the
                // list has no entries.
                oVideoConvertor.SelectedResolution = Convert.ToString(cmbResolution.Text);
                oVideoConvertor.FFMpegPath = Program.sFFMPEGPath;
                oVideoConvertor.DoNotChangeFormat = bDoNotChangeFormat;
                oVideoConvertor.DoNotChangeResolution = bDoNotChangeResolution;
                oVideoConvertor.SelectedFileFullPath = txtFile.Text.Trim();
                // The handler is attached before the start call, so no report raised during or
                // right after starting is lost.
                oVideoConvertor.ProgressChanged += new cVideoConvertor.delProgressChanged(oVideoConvertor_ProgressChanged);

                // The inputs stay disabled until a report other than eProgress arrives in
                // oVideoConvertor_ProgressChanged.
                btnConvert.Enabled = btnBrowse.Enabled = cmbFormat.Enabled = cmbResolution.Enabled = false;
                pbProgress.Value = 0;
                lblStatus.Text = Resources.Main_ConvertingVideo;
                // Reports may arrive from another thread, which is why the progress handler checks
                // InvokeRequired.
                oVideoConvertor.StartVideoConversion();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnConvert_Click", ex.Message, "frmConvert");
            }
        }

        private void oVideoConvertor_ProgressChanged(object sender, ProgressEventArgs oProgressEventArgs)
        {
            try
            {
                // On a worker thread, the same handler is queued on the UI thread with the same
                // arguments; BeginInvoke does not block the converter while it waits.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new cVideoConvertor.delProgressChanged(oVideoConvertor_ProgressChanged), new object[] { sender, oProgressEventArgs });
                    return;
                }
                // Reports queued before the dialog was closed and disposed are dropped here.
                if (this.IsDisposed)
                {
                    return;
                }

                // ProgressBar.Value throws outside its 0–100 range, so the value is clamped first:
                // 105 becomes 100 and -3 becomes 0.
                pbProgress.Value = Math.Max(0, Math.Min(100, oProgressEventArgs.Progress));
                // While the conversion is running, only the text changes and the inputs stay
                // disabled.
                if (oProgressEventArgs.ProgressState == eProgressState.eProgress)
                {
                    lblStatus.Text = Resources.Conversion_progress + " " + oProgressEventArgs.Progress + "%";
                    return;
                }

                if (oProgressEventArgs.ProgressState == eProgressState.eCompleted)
                {
                    lblStatus.Text = Resources.Conversion_completed;
                }
                else if (oProgressEventArgs.ProgressState == eProgressState.eStopped)
                {
                    lblStatus.Text = Resources.Conversion_Abort;
                }
                else
                {
                    // Any state other than completed or stopped is shown as an error, using the
                    // converter's own message.
                    lblStatus.Text = oProgressEventArgs.ErrorText;
                }
                // Every final state enables the inputs again, so another conversion can be
                // started.
                btnConvert.Enabled = btnBrowse.Enabled = cmbFormat.Enabled = cmbResolution.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("oVideoConvertor_ProgressChanged", ex.Message, "frmConvert");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Cancel stops a running conversion first; otherwise it closes the dialog.
                if (oVideoConvertor != null && oVideoConvertor.ProgressState == eProgressState.eProgress)
                {
                    // The dialog stays open here; once the run has left eProgress, a second click
                    // closes it.
                    oVideoConvertor.Cancel = true;
                    return;
                }
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnCancel_Click", ex.Message, "frmConvert");
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// Layout and event wiring only; the handlers for Load, FormClosing, format change and the
        /// three buttons are attached here, before the constructor sets any text.
        /// </summary>
        private void InitializeComponent()
        {
            lblFile = new Label();
            txtFile = new TextBox();
            btnBrowse = new Button3State();
            lblFormat = new Label();
            cmbFormat = new ComboBox();
            lblResolution = new Label();
            cmbResolution = new ComboBox();
            pbProgress = new ProgressBar();
            lblStatus = new Label();
            btnConvert = new Button3State();
            btnCancel = new Button3State();
            this.SuspendLayout();
            // 
            // lblFile
            // 
            lblFile.Location = new Point(12, 14);
            lblFile.Name = "lblFile";
            lblFile.Size = new Size(400, 20);
            // 
            // txtFile
            // 
            txtFile.Location = new Point(12, 36);
            txtFile.Name = "txtFile";
            txtFile.Size = new Size(330, 22);
            txtFile.TabIndex = 0;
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
            // lblFormat
            // 
            lblFormat.Location = new Point(12, 78);
            lblFormat.Name = "lblFormat";
            lblFormat.Size = new Size(150, 20);
            // 
            // cmbFormat
            // 
            cmbFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbFormat.Location = new Point(168, 75);
            cmbFormat.Name = "cmbFormat";
            cmbFormat.Size = new Size(270, 22);
            cmbFormat.TabIndex = 2;
            cmbFormat.SelectedIndexChanged += new EventHandler(cmbFormat_SelectedIndexChanged);
            // 
            // lblResolution
            // 
            lblResolution.Location = new Point(12, 110);
            lblResolution.Name = "lblResolution";
            lblResolution.Size = new Size(150, 20);
            // 
            // cmbResolution
            // 
            cmbResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbResolution.Location = new Point(168, 107);
            cmbResolution.Name = "cmbResolution";
            cmbResolution.Size = new Size(270, 22);
            cmbResolution.TabIndex = 3;
            // 
            // pbProgress
            // 
            pbProgress.Location = new Point(12, 146);
            pbProgress.Name = "pbProgress";
            pbProgress.Size = new Size(426, 18);
            // 
            // lblStatus
            // 
            lblStatus.Location = new Point(12, 170);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(426, 36);
            // 
            // btnConvert
            // 
            btnConvert.BackColor = Color.FromArgb(17, 148, 0);
            btnConvert.Cursor = Cursors.Hand;
            btnConvert.DisabledBackColor = Color.FromArgb(180, 200, 180);
            btnConvert.DownBackColor = Color.FromArgb(19, 149, 0);
            btnConvert.ForeColor = Color.White;
            btnConvert.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnConvert.Location = new Point(218, 212);
            btnConvert.Name = "btnConvert";
            btnConvert.Size = new Size(114, 30);
            btnConvert.TabIndex = 4;
            btnConvert.Click += new EventHandler(btnConvert_Click);
            // 
            // btnCancel
            // 
            btnCancel.BackColor = Color.FromArgb(151, 151, 151);
            btnCancel.Cursor = Cursors.Hand;
            btnCancel.DownBackColor = Color.FromArgb(140, 140, 140);
            btnCancel.ForeColor = Color.White;
            btnCancel.HoverBackColor = Color.FromArgb(165, 165, 165);
            btnCancel.Location = new Point(338, 212);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 30);
            btnCancel.TabIndex = 5;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // frmConvert
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.ClientSize = new Size(450, 254);
            this.Controls.Add(lblFile);
            this.Controls.Add(txtFile);
            this.Controls.Add(btnBrowse);
            this.Controls.Add(lblFormat);
            this.Controls.Add(cmbFormat);
            this.Controls.Add(lblResolution);
            this.Controls.Add(cmbResolution);
            this.Controls.Add(pbProgress);
            this.Controls.Add(lblStatus);
            this.Controls.Add(btnConvert);
            this.Controls.Add(btnCancel);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmConvert";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(frmConvert_Load);
            this.FormClosing += new FormClosingEventHandler(frmConvert_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
