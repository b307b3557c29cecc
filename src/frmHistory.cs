/*
 * Shows a modal, read-only grid of the downloads kept as history, closed only through its one
 * button. The constructor sets the captions and adds six columns, and the Load event fills the
 * rows from LoadHistory. LoadHistory decodes each binary value under the DownloadList key into a
 * VideoDownloader and keeps the entries flagged History. Every VideoDownloader it creates gets
 * CleanUp, either when it is dropped or once its row is added. Exceptions at each stage are
 * written to Program.oErrorLog rather than thrown, so the dialog still opens with whatever it
 * managed to build.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// Lists the downloads kept as history: the entries of the saved download list
    /// (HKCU\Software\...\DownloadList) marked History, newest first, at most
    /// Program.nMaxHistoryCount of them.
    /// </summary>
    public class frmHistory : Form
    {
        #region Controls
        /// <summary>
        /// Set up in InitializeComponent as read-only with whole-row selection, and without add or
        /// delete rows or row headers.
        /// </summary>
        private DataGridView gvHistory;
        private Button3State btnOk;
        #endregion

        #region Form Constructor
        public frmHistory()
        {
            InitializeComponent();
            try
            {
                this.Text = Resources.Main_mnuHistoryText;
                btnOk.Text = Resources.Dialog_OK;

                // The column names are the keys used for the widths below, and frmHistory_Load
                // fills the cells by position, so this order must match the order of its Rows.Add
                // arguments.
                gvHistory.Columns.Add("VideoTitle", Resources.History_colVideoTitle);
                gvHistory.Columns.Add("VideoUrl", Resources.History_colVideoUrl);
                gvHistory.Columns.Add("Quality", Resources.History_colQuality);
                gvHistory.Columns.Add("nSize", Resources.History_colSize);
                gvHistory.Columns.Add("Status", Resources.History_colStatus);
                gvHistory.Columns.Add("Id", Resources.History_colId);
                gvHistory.Columns["VideoTitle"].Width = 220;
                gvHistory.Columns["VideoUrl"].Width = 200;
                gvHistory.Columns["Quality"].Width = 90;
                gvHistory.Columns["nSize"].Width = 80;
                gvHistory.Columns["Status"].Width = 140;
                // Id is kept in each row but hidden.
                gvHistory.Columns["Id"].Visible = false;
            }
            catch (Exception ex)
            {
                // An exception here leaves only the columns added so far, and the form still
                // opens.
                Program.oErrorLog.Write("frmHistory", ex.Message, "frmHistory");
            }
        }
        #endregion

        #region Form Events
        private void frmHistory_Load(object sender, EventArgs e)
        {
            try
            {
                // LoadHistory never returns null; after an exception it returns the entries
                // gathered up to that point.
                foreach (VideoDownloader oVD in LoadHistory())
                {
                    // The size column shows the byte count converted by Program.GetMBFromBytes and
                    // formatted with Main_FormatMB.
                    gvHistory.Rows.Add(oVD.VideoTitle, oVD.Videourl, oVD.Quality, string.Format(Resources.Main_FormatMB, Program.GetMBFromBytes(oVD.FileSize)), oVD.Status, oVD.Id);
                    oVD.CleanUp();
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmHistory_Load", ex.Message, "frmHistory");
            }
        }
        #endregion

        #region Controls Event Handlers
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmHistory");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the saved list the way frmMain's LoadCurrentList does and keeps the history
        /// entries, newest first, trimmed to Program.nMaxHistoryCount.
        /// </summary>
        private List<VideoDownloader> LoadHistory()
        {
            List<VideoDownloader> lstHistory = new List<VideoDownloader>();
            RegistryKey objKey = null;
            try
            {
                // OpenSubKey opens the key read-only and returns null when it does not exist,
                // which yields an empty list.
                objKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList");
                if (objKey != null)
                {
                    foreach (string sKey in objKey.GetValueNames())
                    {
                        // Values that are not binary are skipped.
                        byte[] byteData = objKey.GetValue(sKey) as byte[];
                        if (byteData == null)
                        {
                            continue;
                        }
                        VideoDownloader oVD = new VideoDownloader();
                        // The stored bytes are read as UTF-16 text (Encoding.Unicode) before
                        // LoadDetail parses them.
                        oVD.LoadDetail(System.Text.Encoding.Unicode.GetString(byteData));
                        if (oVD.History)
                        {
                            lstHistory.Add(oVD);
                        }
                        else
                        {
                            oVD.CleanUp();
                        }
                    }
                }

                // Swapping the operands sorts by DateTimeTicks in descending order; for example,
                // ticks 100, 300 and 200 come out as 300, 200, 100.
                lstHistory.Sort(delegate (VideoDownloader oFirst, VideoDownloader oSecond) { return oSecond.DateTimeTicks.CompareTo(oFirst.DateTimeTicks); });
                // For example, with nMaxHistoryCount 50 and 53 entries, indexes 50 to 52 get
                // CleanUp and RemoveRange(50, 3) drops them.
                if (lstHistory.Count > Program.nMaxHistoryCount)
                {
                    for (int i = Program.nMaxHistoryCount; i < lstHistory.Count; i++)
                    {
                        lstHistory[i].CleanUp();
                    }
                    lstHistory.RemoveRange(Program.nMaxHistoryCount, lstHistory.Count - Program.nMaxHistoryCount);
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("LoadHistory", ex.Message, "frmHistory");
            }
            finally
            {
                // The key is closed on both the normal path and the error path.
                if (objKey != null)
                {
                    objKey.Close();
                }
            }
            return lstHistory;
        }
        #endregion

        #region Designer
        /// <summary>
        /// btnOk is both AcceptButton and CancelButton, so Enter and Esc both activate it.
        /// </summary>
        private void InitializeComponent()
        {
            gvHistory = new DataGridView();
            btnOk = new Button3State();
            ((System.ComponentModel.ISupportInitialize)gvHistory).BeginInit();
            this.SuspendLayout();
            // 
            // gvHistory
            // 
            gvHistory.AllowUserToAddRows = false;
            gvHistory.AllowUserToDeleteRows = false;
            gvHistory.BackgroundColor = Color.White;
            gvHistory.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gvHistory.Location = new Point(12, 12);
            gvHistory.Name = "gvHistory";
            gvHistory.ReadOnly = true;
            gvHistory.RowHeadersVisible = false;
            gvHistory.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gvHistory.Size = new Size(776, 340);
            gvHistory.TabIndex = 0;
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(688, 362);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(100, 30);
            btnOk.TabIndex = 1;
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // frmHistory
            // 
            this.AcceptButton = btnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.CancelButton = btnOk;
            this.ClientSize = new Size(800, 404);
            this.Controls.Add(gvHistory);
            this.Controls.Add(btnOk);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmHistory";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(frmHistory_Load);
            ((System.ComponentModel.ISupportInitialize)gvHistory).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
