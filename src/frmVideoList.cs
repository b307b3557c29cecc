/*
 * Shows a check-box list of the videos found on the pages in oPlaylistUrls and returns the checked
 * ones. On load, a background thread runs the helper program once per page and merges the ids from
 * the user's alternate links and from the helper's JSON output into one list in which no id
 * repeats. It then hands that list to the UI thread with BeginInvoke. Closing the form or calling
 * CleanUp sets bClosed and kills any helper run in progress, which ends the worker's read loop and
 * keeps the list from being shown. OK copies the checked rows into oSelectedVideoIdDict, keyed by
 * the id each row keeps in its Tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VideoGrabber.Properties;

namespace VideoGrabber
{
    /// <summary>
    /// Lists the videos of the playlist, channel, search and feed pages in oPlaylistUrls with a
    /// check box each and returns the checked ones in oSelectedVideoIdDict (video id to title).
    /// The pages are read by the download helper program (Program.sHelperPath) in flat-playlist
    /// mode on a worker thread. The links the user gave for a playlist (oAlternateUrlDict) are
    /// listed too, so their videos can still be picked when the page cannot be read.
    /// </summary>
    public class frmVideoList : Form
    {
        #region Variables
        /// <summary>
        /// The worker walks a ToArray copy of this list, so a list replaced by CleanUp during
        /// loading does not break the loop in progress.
        /// </summary>
        public List<string> oPlaylistUrls = new List<string>();
        /// <summary>
        /// Keyed by the same strings as oPlaylistUrls. Each link in a value is turned into an id by
        /// GetVideoId, and a link with neither a v= parameter nor a youtu.be id is dropped.
        /// </summary>
        public Dictionary<string, List<string>> oAlternateUrlDict = new Dictionary<string, List<string>>();
        /// <summary>
        /// Filled only by btnOk_Click and emptied by Cancel and CleanUp; an id appears in it at
        /// most once.
        /// </summary>
        public Dictionary<string, string> oSelectedVideoIdDict = new Dictionary<string, string>();

        private Thread oLoadThread = null;
        /// <summary>
        /// Holds the helper run in progress, or null between runs. It is kept in a field so
        /// StopHelper can kill the run from the UI thread while the worker is blocked in ReadLine.
        /// </summary>
        private Process oHelperProcess = null;
        /// <summary>
        /// Checked by the worker between pages and before it posts the results, and checked again
        /// by ShowVideos on the UI thread, because the form can close after BeginInvoke has already
        /// queued the call.
        /// </summary>
        private bool bClosed = false;
        #endregion

        #region Controls
        private Label lblMessage;
        private ListView lvVideos;
        private ColumnHeader colTitle;
        private ColumnHeader colId;
        private CheckBox chkSelectAll;
        private Button3State btnOk;
        private Button3State btnCancel;
        #endregion

        #region Form Constructor
        public frmVideoList()
        {
            // The controls must exist before the resource texts below are assigned to them.
            InitializeComponent();
            try
            {
                this.Text = Resources.VideoList_Title;
                lblMessage.Text = Resources.VideoList_Loading;
                colTitle.Text = Resources.History_colVideoTitle;
                colId.Text = Resources.History_colId;
                chkSelectAll.Text = Resources.Main_SelectAll;
                btnOk.Text = Resources.Dialog_OK;
                btnCancel.Text = Resources.Dialog_Cancel;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmVideoList", ex.Message, "frmVideoList");
            }
        }
        #endregion

        #region Form Events
        private void frmVideoList_Load(object sender, EventArgs e)
        {
            try
            {
                // OK stays disabled until ShowVideos has filled the list; Cancel works during
                // loading.
                btnOk.Enabled = false;
                oLoadThread = new Thread(new ThreadStart(LoadVideoList));
                // A background thread does not keep the process alive if the program ends while a
                // helper run is still going.
                oLoadThread.IsBackground = true;
                oLoadThread.Start();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("frmVideoList_Load", ex.Message, "frmVideoList");
            }
        }

        private void frmVideoList_FormClosed(object sender, FormClosedEventArgs e)
        {
            // bClosed is set before the kill, so once the killed helper's output ends, the worker
            // stops at its next check instead of starting the next page.
            bClosed = true;
            StopHelper();
        }
        #endregion

        #region Controls Event Handlers
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Rebuilt only from the rows that are checked now. AddVideo already keeps ids
                // unique, and ContainsKey guards Add, which would throw on a repeated key.
                oSelectedVideoIdDict.Clear();
                foreach (ListViewItem oItem in lvVideos.Items)
                {
                    // Tag holds the id, and Text holds the title, which AddVideo set to the id
                    // when the page gave no title.
                    string sVideoId = Convert.ToString(oItem.Tag);
                    if (oItem.Checked && !oSelectedVideoIdDict.ContainsKey(sVideoId))
                    {
                        oSelectedVideoIdDict.Add(sVideoId, oItem.Text);
                    }
                }
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnOk_Click", ex.Message, "frmVideoList");
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                oSelectedVideoIdDict.Clear();
                this.DialogResult = DialogResult.Cancel;
                Close();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("btnCancel_Click", ex.Message, "frmVideoList");
            }
        }

        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (ListViewItem oItem in lvVideos.Items)
                {
                    // This sets every row to the box's state. Checking rows one by one does not
                    // change the box.
                    oItem.Checked = chkSelectAll.Checked;
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("chkSelectAll_CheckedChanged", ex.Message, "frmVideoList");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Frees the lists and stops a helper run still going; the caller calls it after reading
        /// oSelectedVideoIdDict.
        /// </summary>
        public void CleanUp()
        {
            try
            {
                bClosed = true;
                StopHelper();
                oPlaylistUrls = new List<string>();
                oAlternateUrlDict = new Dictionary<string, List<string>>();
                oSelectedVideoIdDict = new Dictionary<string, string>();
                lvVideos.Items.Clear();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("CleanUp", ex.Message, "frmVideoList");
            }
        }

        /// <summary>
        /// Worker thread: reads every page, then fills the list on the UI thread.
        /// </summary>
        private void LoadVideoList()
        {
            // Video id to title, in page order.
            List<KeyValuePair<string, string>> lstVideos = new List<KeyValuePair<string, string>>();
            try
            {
                foreach (string sPlaylistUrl in oPlaylistUrls.ToArray())
                {
                    // Checked once per page. When a page's helper run is killed, that page ends
                    // with what it had already read, and the loop stops here.
                    if (bClosed)
                    {
                        break;
                    }
                    // The user's links are added before the page's entries, and AddVideo keeps the
                    // first entry for each id. So for a short link with id abc that also appears
                    // on the page, the row's title is the link text, and the page's real title for
                    // abc is dropped.
                    if (oAlternateUrlDict.ContainsKey(sPlaylistUrl))
                    {
                        foreach (string sAltUrl in oAlternateUrlDict[sPlaylistUrl])
                        {
                            AddVideo(lstVideos, GetVideoId(sAltUrl), sAltUrl);
                        }
                    }
                    foreach (KeyValuePair<string, string> oVideo in ReadPlaylist(sPlaylistUrl))
                    {
                        AddVideo(lstVideos, oVideo.Key, oVideo.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // An error outside ReadPlaylist ends the loop for all remaining pages, but the
                // videos gathered so far are still posted below.
                Program.oErrorLog.Write("LoadVideoList", ex.Message, "frmVideoList");
            }

            try
            {
                // BeginInvoke needs a window handle; without one, the list is not shown and the
                // form keeps its loading text.
                if (!bClosed && IsHandleCreated)
                {
                    // The worker does not wait for the rows to be added; the control updates run
                    // on the UI thread.
                    BeginInvoke(new MethodInvoker(delegate { ShowVideos(lstVideos); }));
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("LoadVideoList", ex.Message, "frmVideoList");
            }
        }

        private void ShowVideos(List<KeyValuePair<string, string>> lstVideos)
        {
            try
            {
                if (bClosed)
                {
                    return;
                }
                // BeginUpdate defers repainting until EndUpdate, so the list is not redrawn once
                // per added row.
                lvVideos.BeginUpdate();
                foreach (KeyValuePair<string, string> oVideo in lstVideos)
                {
                    ListViewItem oItem = new ListViewItem(oVideo.Value);
                    oItem.SubItems.Add(oVideo.Key);
                    oItem.Tag = oVideo.Key;
                    oItem.Checked = true;
                    lvVideos.Items.Add(oItem);
                }
                lvVideos.EndUpdate();
                // If the box was unchecked, this raises CheckedChanged, which checks every row
                // again. If it was already checked, no event fires. Either way, all rows end up
                // checked.
                chkSelectAll.Checked = true;
                lblMessage.Text = Resources.VideoList_Message;
                btnOk.Enabled = true;
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("ShowVideos", ex.Message, "frmVideoList");
            }
        }

        private static void AddVideo(List<KeyValuePair<string, string>> lstVideos, string sVideoId, string sTitle)
        {
            // An empty id, for example from a link in which GetVideoId found nothing, adds no row.
            if (string.IsNullOrEmpty(sVideoId))
            {
                return;
            }
            // The first entry for an id is kept, whether a later one comes from the same page or
            // another page, and page order is preserved.
            foreach (KeyValuePair<string, string> oVideo in lstVideos)
            {
                if (oVideo.Key == sVideoId)
                {
                    return;
                }
            }
            // An empty title falls back to the id, so no row has blank text.
            lstVideos.Add(new KeyValuePair<string, string>(sVideoId, string.IsNullOrEmpty(sTitle) ? sVideoId : sTitle));
        }

        /// <summary>
        /// The video id of a watch link (v=ID) or a short link (youtu.be/ID); empty otherwise.
        /// </summary>
        private static string GetVideoId(string sUrl)
        {
            // [?&] must come directly before v=, and the id stops at the first character that is
            // not a letter, digit, underscore or hyphen. For example, "watch?x=1&v=Ab_c-9&t=5"
            // gives "Ab_c-9".
            Match oMatch = Regex.Match(sUrl, @"[?&]v=([\w-]+)", RegexOptions.IgnoreCase);
            if (!oMatch.Success)
            {
                // The short-link form is tried only when no v= parameter matched.
                oMatch = Regex.Match(sUrl, @"youtu\.be/([\w-]+)", RegexOptions.IgnoreCase);
            }
            return oMatch.Success ? oMatch.Groups[1].Value : string.Empty;
        }

        /// <summary>
        /// Runs the helper in flat-playlist mode; it prints one JSON object per video, of which
        /// "id" and "title" are used. A page it cannot read gives no videos.
        /// </summary>
        private List<KeyValuePair<string, string>> ReadPlaylist(string sPlaylistUrl)
        {
            List<KeyValuePair<string, string>> lstVideos = new List<KeyValuePair<string, string>>();
            try
            {
                ProcessStartInfo oInfo = new ProcessStartInfo(Program.sHelperPath);
                // Double quotes in the address are replaced with %22, so the whole address stays
                // inside one quoted argument.
                oInfo.Arguments = "--flat-playlist -j --no-warnings \"" + sPlaylistUrl.Replace("\"", "%22") + "\"";
                oInfo.CreateNoWindow = true;
                oInfo.UseShellExecute = false;
                oInfo.RedirectStandardOutput = true;
                oInfo.RedirectStandardError = true;
                // The helper's output is read as UTF-8 so that titles are decoded as UTF-8 rather
                // than in the default encoding.
                oInfo.StandardOutputEncoding = System.Text.Encoding.UTF8;

                // The process is stored in the field before Start, so StopHelper can reach it as
                // soon as it runs.
                oHelperProcess = new Process();
                oHelperProcess.StartInfo = oInfo;
                oHelperProcess.Start();
                // Error output is read in the background and discarded. Left unread, a full error
                // pipe could block the helper while this thread waits on standard output.
                oHelperProcess.StandardError.ReadToEndAsync();

                string sLine;
                // ReadLine returns null when the helper closes its output, for example when it
                // exits or is killed, and this ends the loop.
                while ((sLine = oHelperProcess.StandardOutput.ReadLine()) != null)
                {
                    // Lines that do not decode to a JSON object, or that have no id, are skipped.
                    // A missing title becomes an empty string, which AddVideo then replaces with
                    // the id.
                    Hashtable oEntry = cJson.JsonDecode(sLine) as Hashtable;
                    if (oEntry != null && oEntry["id"] != null)
                    {
                        lstVideos.Add(new KeyValuePair<string, string>(Convert.ToString(oEntry["id"]), Convert.ToString(oEntry["title"])));
                    }
                }
                oHelperProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("ReadPlaylist", ex.Message, "frmVideoList");
            }
            finally
            {
                // The field is cleared in every case, so StopHelper finds nothing to kill between
                // runs.
                oHelperProcess = null;
            }
            return lstVideos;
        }

        private void StopHelper()
        {
            try
            {
                // A local copy is taken because the worker can set the field to null between the
                // check and the Kill call. If the process exits in that gap, Kill can throw, and
                // the exception is logged below.
                Process oProcess = oHelperProcess;
                if (oProcess != null && !oProcess.HasExited)
                {
                    oProcess.Kill();
                }
            }
            catch (Exception ex)
            {
                Program.oErrorLog.Write("StopHelper", ex.Message, "frmVideoList");
            }
        }
        #endregion

        #region Designer
        /// <summary>
        /// CancelButton makes the Esc key run btnCancel_Click. The Load, FormClosed, check box and
        /// button handlers are all attached here.
        /// </summary>
        private void InitializeComponent()
        {
            lblMessage = new Label();
            lvVideos = new ListView();
            colTitle = new ColumnHeader();
            colId = new ColumnHeader();
            chkSelectAll = new CheckBox();
            btnOk = new Button3State();
            btnCancel = new Button3State();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.Location = new Point(12, 12);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(536, 20);
            // 
            // lvVideos
            // 
            lvVideos.CheckBoxes = true;
            lvVideos.Columns.AddRange(new ColumnHeader[] { colTitle, colId });
            lvVideos.FullRowSelect = true;
            lvVideos.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lvVideos.Location = new Point(12, 38);
            lvVideos.Name = "lvVideos";
            lvVideos.Size = new Size(536, 290);
            lvVideos.TabIndex = 0;
            lvVideos.View = View.Details;
            colTitle.Width = 400;
            colId.Width = 110;
            // 
            // chkSelectAll
            // 
            chkSelectAll.Location = new Point(12, 340);
            chkSelectAll.Name = "chkSelectAll";
            chkSelectAll.Size = new Size(200, 22);
            chkSelectAll.TabIndex = 1;
            chkSelectAll.CheckedChanged += new EventHandler(chkSelectAll_CheckedChanged);
            // 
            // btnOk
            // 
            btnOk.BackColor = Color.FromArgb(17, 148, 0);
            btnOk.Cursor = Cursors.Hand;
            btnOk.DisabledBackColor = Color.FromArgb(180, 200, 180);
            btnOk.DownBackColor = Color.FromArgb(19, 149, 0);
            btnOk.ForeColor = Color.White;
            btnOk.HoverBackColor = Color.FromArgb(21, 168, 0);
            btnOk.Location = new Point(342, 336);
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
            btnCancel.Location = new Point(448, 336);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(100, 30);
            btnCancel.TabIndex = 3;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // frmVideoList
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(245, 250, 255);
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(560, 378);
            this.Controls.Add(lblMessage);
            this.Controls.Add(lvVideos);
            this.Controls.Add(chkSelectAll);
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            this.Font = new Font("Tahoma", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVideoList";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Load += new EventHandler(frmVideoList_Load);
            this.FormClosed += new FormClosedEventHandler(frmVideoList_FormClosed);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
