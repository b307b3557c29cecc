/*
 * These tests drive frmMain's dialogs from its own methods, each inside UiTest.InTestRegistry, and
 * answer each dialog through WhenOpen. The first test calls the private QualityNotAvailable
 * handler from a second thread, using a stream table filled by VideoDownloader's own
 * AddToDownloadTable. It then passes the chosen quality to GetDownloadUrl. The other two tests
 * download from a LocalServer: a missing save folder must send StartDownload to the settings
 * dialog, and a completed download that is removed must show up in the history of a newly built
 * frmMain. Message boxes are answered by UiTest.AnswerMessageBoxes, and the texts it returns are
 * compared with resource strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// The dialogs frmMain opens, driven through the main window's own calls: the quality asked
    /// for when the chosen one is missing, the settings that StartDownload sends the user to, and
    /// the history list.
    /// </summary>
    public class DialogsTests
    {
        [Fact]
        public void QualityPickedInTheDialogIsTheStreamTheDownloaderThenTakes()
        {
            UiTest.InTestRegistry(sFolder =>
            {
                using (frmMain oMain = UiTest.NewMainForm())
                {
                    // The streams a site parser found, as it files them; HD 720 was asked for.
                    VideoDownloader oVD = new VideoDownloader();
                    DataTable oTable = UiTest.Field<DataTable>(oVD, "oTable");
                    // The table holds only a 1080 stream and a medium stream; HD720, the quality
                    // asked for, is in neither.
                    UiTest.Call(oVD, "AddToDownloadTable", oTable, "http://127.0.0.1/1080.mp4", "mp4", "hd1080");
                    UiTest.Call(oVD, "AddToDownloadTable", oTable, "http://127.0.0.1/360.mp4", "mp4", "medium");
                    MethodInfo oHandler = typeof(frmMain).GetMethod("oVideoDownloader_QualityNotAvailable", BindingFlags.Instance | BindingFlags.NonPublic);
                    // The private handler is bound to oMain as the downloader's delegate type, so
                    // it can be called like the event and can write the answer back through ref
                    // sQuality.
                    VideoDownloader.delQualityNotAvailable oQualityNotAvailable = (VideoDownloader.delQualityNotAvailable)Delegate.CreateDelegate(typeof(VideoDownloader.delQualityNotAvailable), oMain, oHandler);

                    List<string> lstOffered = null;
                    string sQuality = "HD720";
                    // The timer is disposed once the call returns, so it cannot act on a later
                    // dialog.
                    using (WhenOpen<frmQuality>(oQuality =>
                    {
                        ListBox lstQuality = UiTest.Field<ListBox>(oQuality, "lstQuality");
                        lstOffered = lstQuality.Items.Cast<string>().ToList();
                        // The item is picked by its medium resource text, and OK passes that text
                        // back as the chosen quality.
                        lstQuality.SelectedItem = Properties.Resources.Main_QualityMedium;
                        UiTest.Field<Button3State>(oQuality, "btnOk").PerformClick();
                    }))
                    {
                        // The downloader raises it from its worker thread.
                        Thread oWorker = new Thread(() => oQualityNotAvailable(oVD, oTable, ref sQuality)) { IsBackground = true };
                        oWorker.Start();
                        // The worker ends only after the dialog has been answered and sQuality
                        // written back; the wait is capped at 30 s.
                        Assert.True(UiTest.WaitFor(() => !oWorker.IsAlive, 30000));
                    }

                    // The offered names follow the order in which the streams were added: 1080
                    // first, then medium.
                    Assert.Equal(new[] { Properties.Resources.Main_QualityHD1080, Properties.Resources.Main_QualityMedium }, lstOffered);
                    // What the downloader does with the answer: spaces out, then the stream of that quality.
                    object[] oArgs = new object[] { oTable, Regex.Replace(sQuality, "[ ]", ""), string.Empty };
                    // The medium answer must select the 360 address out of the two streams.
                    Assert.Equal("http://127.0.0.1/360.mp4", typeof(VideoDownloader).GetMethod("GetDownloadUrl", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oVD, oArgs));
                }
            });
        }

        [Fact]
        public void MissingFolderOpensSettingsAndTheNextDownloadLandsInTheFolderSavedThere()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oBody = LocalServer.MakeBody(150000, 6);
                string sUrl = oServer.Add("/clip.mp4", oBody, "video/mp4");
                UiTest.InTestRegistry(sFolder =>
                {
                    string sChosen = Path.Combine(sFolder, "chosen");
                    // The save location points to a folder under the test folder that does not
                    // exist.
                    Program.sLocation = Path.Combine(sFolder, "missing");
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        List<string> lstShown;
                        string sShownLocation = null;
                        using (WhenOpen<frmSettings>(oSettings =>
                        {
                            sShownLocation = UiTest.Field<TextBox>(oSettings, "txtLocation").Text;
                            UiTest.Field<TextBox>(oSettings, "txtLocation").Text = sChosen;
                            UiTest.Field<Button3State>(oSettings, "btnOk").PerformClick();
                        }))
                        {
                            // The first StartDownload reports the bad location, opens settings and
                            // adds no row to the list.
                            lstShown = UiTest.AnswerMessageBoxes(() => oMain.StartDownload(sUrl));
                        }
                        Assert.Equal(new[] { Properties.Resources.Main_VerifyLocation }, lstShown);
                        Assert.Equal(Path.Combine(sFolder, "missing"), sShownLocation);
                        Assert.Equal(0, UiTest.Field<DataGridView>(oMain, "gvDownloadList").RowCount);
                        // Pressing OK in settings updates the location held in memory and also
                        // saves it under the Location value in the registry.
                        Assert.Equal(sChosen, Program.sLocation);
                        using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation))
                        {
                            Assert.Equal(sChosen, Convert.ToString(oKey.GetValue("Location")));
                        }

                        // The second call finds a valid location and starts the download.
                        UiTest.AnswerMessageBoxes(() => oMain.StartDownload(sUrl));
                        // Single also proves that exactly one downloader exists after both calls.
                        VideoDownloader oVD = UiTest.Field<Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict").Values.Single();
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed, 60000), "state " + oVD.DownloadState);
                        Assert.Equal(sChosen, Path.GetDirectoryName(oVD.FileName));
                        // The saved file must match the served bytes exactly.
                        Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
                    }
                });
            }
        }

        [Fact]
        public void RemovedCompletedDownloadIsListedInHistoryAfterARestart()
        {
            using (LocalServer oServer = new LocalServer())
            {
                string sUrl = oServer.Add("/history.mp4", LocalServer.MakeBody(100000, 8), "video/mp4");
                UiTest.InTestRegistry(sFolder =>
                {
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        bool bStarted = false;
                        // StartDownload returns whether a download was started.
                        UiTest.AnswerMessageBoxes(() => bStarted = oMain.StartDownload(sUrl));
                        Assert.True(bStarted);
                        VideoDownloader oVD = UiTest.Field<Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict").Values.Single();
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed, 60000), "state " + oVD.DownloadState);
                        // Removing a completed download keeps it as history.
                        UiTest.Field<DataGridView>(oMain, "gvDownloadList").Rows[0].Cells[0].Value = true;
                        UiTest.Call(oMain, "btnRemove_Click", oMain, EventArgs.Empty);
                    }

                    // The second form is built after the first has been disposed, so it stands in
                    // for a restart: the history can come only from stored state, not from the
                    // first form's memory.
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        List<string> lstUrls = null;
                        using (WhenOpen<frmHistory>(oHistory =>
                        {
                            lstUrls = UiTest.Field<DataGridView>(oHistory, "gvHistory").Rows.Cast<DataGridViewRow>()
                                .Select(r => Convert.ToString(r.Cells["VideoUrl"].Value)).ToList();
                            oHistory.Close();
                        }))
                        {
                            UiTest.Call(oMain, "ShowHistoryForm");
                        }
                        // The history must hold exactly one entry: the removed download's address.
                        Assert.Equal(new[] { sUrl }, lstUrls);
                    }
                });
            }
        }

        /// <summary>
        /// A timer that runs oAction once, on the UI thread, when a dialog of type T is shown (its
        /// modal loop keeps the timer ticking).
        /// </summary>
        private static System.Windows.Forms.Timer WhenOpen<T>(Action<T> oAction) where T : Form
        {
            System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 100 };
            oTimer.Tick += (s, e) =>
            {
                // Only a visible form of type T is acted on, so a dialog that has been created but
                // not yet shown is skipped.
                T oForm = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (oForm != null)
                {
                    // The timer stops before oAction runs, so a slow action, or one that blocks in
                    // its own message loop, cannot fire again.
                    oTimer.Stop();
                    oAction(oForm);
                }
            };
            oTimer.Start();
            // The timer is handed back so the caller can dispose it in a using block once the
            // triggering call returns.
            return oTimer;
        }
    }
}
