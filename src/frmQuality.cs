/*
 * Turns a list of quality display texts into one quality name picked by the user. The constructor
 * builds a lookup from each localized display text to its quality name. Load fills the list box
 * from oAvailableQuality and preselects the first entry, writing its name into sSelectedQuality at
 * once, so the field already holds an answer if the dialog is closed without OK. OK or a
 * double-click replaces it with the selected entry's name and closes with DialogResult.OK. A text
 * that has no entry in the lookup passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// Asked when the quality chosen for a download is not among the video's streams. It lists
    /// the qualities in oAvailableQuality (their display texts, highest first) and returns the
    /// one picked in sSelectedQuality as the quality name a download carries ("HD 720", "Large"
    /// ...), the same names frmMain gives a new download, so the downloader finds its stream.
    /// </summary>
    public class frmQuality : Form
    {
        #region Variables
        /// <summary>
        /// Display texts of the available qualities, filled by the caller before ShowDialog.
        /// </summary>
        public List<string> oAvailableQuality = new List<string>();

        /// <summary>
        /// The quality picked. Closing the dialog without a pick gives the first (highest) one.
        /// </summary>
        public string sSelectedQuality = string.Empty;

        /// <summary>
        /// Display text to the quality name used by the downloads (frmMain.DownloaderEvents.cs).
        /// </summary>
        private Dictionary<string, string> oQualityNames = new Dictionary<string, string>();
        #endregion

        #region Controls
        private Label lblMessage;
        private ListBox lstQuality;
        private Button3State btnOk;
        #endregion

        #region Form Constructor
        public frmQuality()
        {
            InitializeComponent();
            try
            {
                this.Text = Resources.Quality_Title;
                lblMessage.Text = Resources.Quality_SelectQuality;
                btnOk.Text = Resources.Dialog_OK;

                // Keys are the localized resource texts, so the caller must put these same strings
                // in oAvailableQuality for the lookup to match. If two resources translate to the
                // same text, the first name added wins.
                AddQualityName(Resources.Main_QualityHD4320, "8k");
                AddQualityName(Resources.Main_QualityHD2160, "4k");
                AddQualityName(Resources.Main_QualityHighRes, "Highres");
                AddQualityName(Resources.Main_QualityHD1080, "HD 1080");
                AddQualityName(Resources.Main_QualityHD720, "HD 720");
                AddQualityName(Resources.Main_QualityLarge, "Large");
                AddQualityName(Resources.Main_QualityMedium, "Medium");
                AddQualityName(Resources.Main_QualitySmall, "Small");
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmQuality", ex.Message, "frmQuality");
            }
        }
        #endregion

        #region Form Events
        private void frmQuality_Load(object sender, EventArgs e)
        {
            try
            {
                lstQuality.Items.Clear();
                foreach (string sQuality in oAvailableQuality)
                {
                    lstQuality.Items.Add(sQuality);
                }
                // With an empty list nothing is selected, and sSelectedQuality keeps its previous
                // value, which is empty by default.
                if (lstQuality.Items.Count > 0)
                {
                    lstQuality.SelectedIndex = 0;
                    sSelectedQuality = GetQualityName(Convert.ToString(lstQuality.Items[0]));
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmQuality_Load", ex.Message, "frmQuality");
            }
        }
        #endregion

        #region Controls Event Handlers
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // With no selection the value written in Load is kept, so OK still returns a
                // quality name.
                if (lstQuality.SelectedItem != null)
                {
                    sSelectedQuality = GetQualityName(Convert.ToString(lstQuality.SelectedItem));
                }
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmQuality");
            }
        }

        /// <summary>
        /// Routes through btnOk_Click so both paths map and close the same way. A double-click on
        /// empty space accepts the current selection.
        /// </summary>
        private void lstQuality_DoubleClick(object sender, EventArgs e)
        {
            btnOk_Click(sender, e);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Skips a text that is already present instead of letting Dictionary.Add throw, so
        /// duplicate translations cannot make the constructor fail.
        /// </summary>
        private void AddQualityName(string sText, string sName)
        {
            if (!oQualityNames.ContainsKey(sText))
            {
                oQualityNames.Add(sText, sName);
            }
        }

        /// <summary>
        /// Example: the text of Resources.Main_QualityHD720 gives "HD 720". A text not added in the
        /// constructor is returned as it is.
        /// </summary>
        private string GetQualityName(string sText)
        {
            if (oQualityNames.ContainsKey(sText))
            {
                return oQualityNames[sText];
            }
            return sText;
        }
        #endregion

        #region Designer
        private void InitializeComponent()
        {
            lblMessage = new Label();
            lstQuality = new ListBox();
            btnOk = new Button3State();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.Location = new Point(12, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(276, 48);
            // 
            // lstQuality
            // 
            lstQuality.Location = new Point(12, 64);
            lstQuality.Name = "lstQuality";
            lstQuality.Size = new Size(276, 124);
            lstQuality.TabIndex = 0;
            lstQuality.DoubleClick += new EventHandler(lstQuality_DoubleClick);
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(188, 198);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 1;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // frmQuality
            // 
            this.AcceptButton = btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.ClientSize = new Size(300, 240);
            this.Controls.Add(lblMessage);
            this.Controls.Add(lstQuality);
            this.Controls.Add(btnOk);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmQuality";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(frmQuality_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
