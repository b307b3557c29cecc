/*
 * Drives frmMain end to end against LocalServer inside UiTest.InTestRegistry. Private controls and
 * methods are reached by name through UiTest.Field and UiTest.Call, and message boxes are answered
 * through UiTest.AnswerMessageBoxes. The tests cover downloading two URLs and finding them again
 * after a restart, refusing a blank URL box, and pausing, resuming and removing a checked row.
 * Downloader maps a grid row to its live VideoDownloader. Saved reads the copy persisted in the
 * registry, so a test can wait for what was written rather than for the in-memory state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace VideoGrabber.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// The row's Id cell is the key into the form's private oDownloadDict; an id missing from
        /// it throws KeyNotFoundException.
        /// </summary>
        private static VideoDownloader Downloader(frmMain oMain, int nRow)
        {
            DataGridView gvDownloadList = UiTest.Field<DataGridView>(oMain, "gvDownloadList");
            string sId = Convert.ToString(gvDownloadList.Rows[nRow].Cells["Id"].Value);
            return UiTest.Field<System.Collections.Generic.Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict")[sId];
        }

        /// <summary>
        /// If the DownloadList key or the value for this id is absent, this returns a new
        /// VideoDownloader in its default state. A WaitFor on its state then keeps polling instead
        /// of failing.
        /// </summary>
        private static VideoDownloader Saved(string sId)
        {
            VideoDownloader oVD = new VideoDownloader();
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList"))
            {
                byte[] oData = oKey == null ? null : (byte[])oKey.GetValue(sId);
                if (oData != null)
                {
                    // The saved detail is stored as UTF-16 bytes, so it is decoded with
                    // Encoding.Unicode before LoadDetail parses it.
                    oVD.LoadDetail(Encoding.Unicode.GetString(oData));
                }
            }
            return oVD;
        }

        [Fact]
        public void TwoUrlsDownloadToTheFolderAndTheListIsBackAfterARestart()
        {
            using (LocalServer oServer = new LocalServer())
            {
                // Different sizes and seeds make each downloaded file match exactly one of the two
                // bodies.
                byte[] oFirst = LocalServer.MakeBody(300000, 1);
                byte[] oSecond = LocalServer.MakeBody(200000, 2);
                string sFirstUrl = oServer.Add("/first.mp4", oFirst, "video/mp4");
                string sSecondUrl = oServer.Add("/second.mp4", oSecond, "video/mp4");
                UiTest.InTestRegistry(sFolder =>
                {
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        DataGridView gvDownloadList = UiTest.Field<DataGridView>(oMain, "gvDownloadList");
                        // Two URLs on separate lines; the test then expects one grid row for each.
                        UiTest.Field<TextBox>(oMain, "txtVideoUrl").Text = sFirstUrl + Environment.NewLine + sSecondUrl;
                        // Under Mono the Task Scheduler service reads as not running, and the warning is answered.
                        UiTest.AnswerMessageBoxes(() => UiTest.Field<Button3State>(oMain, "btnDownload").PerformClick());

                        Assert.Equal(2, gvDownloadList.RowCount);
                        // Each download is saved right after its Complete event.
                        Assert.True(UiTest.WaitFor(() => Enumerable.Range(0, 2).All(i => Saved(Downloader(oMain, i).Id).DownloadState == VideoDownloader.enumDownloadState.Completed)));
                        // The folder must hold exactly two files, and each body must appear among
                        // them byte for byte.
                        byte[][] oFiles = Directory.GetFiles(sFolder).Select(File.ReadAllBytes).ToArray();
                        Assert.Equal(2, oFiles.Length);
                        Assert.Contains(oFiles, b => b.SequenceEqual(oFirst));
                        Assert.Contains(oFiles, b => b.SequenceEqual(oSecond));
                    }

                    // A second form on the same test registry reloads the saved list, which stands
                    // for a restart of the program.
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        DataGridView gvDownloadList = UiTest.Field<DataGridView>(oMain, "gvDownloadList");
                        Assert.Equal(2, gvDownloadList.RowCount);
                        // Only the first row's state is checked after reloading.
                        Assert.Equal(VideoDownloader.enumDownloadState.Completed, Downloader(oMain, 0).DownloadState);
                    }
                });
            }
        }

        [Fact]
        public void AnEmptyUrlBoxAsksForAUrlAndAddsNoRow()
        {
            UiTest.InTestRegistry(sFolder =>
            {
                using (frmMain oMain = UiTest.NewMainForm())
                {
                    // A box holding only spaces counts as empty.
                    UiTest.Field<TextBox>(oMain, "txtVideoUrl").Text = "   ";
                    var lstShown = UiTest.AnswerMessageBoxes(() => UiTest.Field<Button3State>(oMain, "btnDownload").PerformClick());
                    // Exactly one message box is expected, and it must be the request for a URL.
                    Assert.Equal(new[] { Properties.Resources.Main_EnterUrl }, lstShown);
                    Assert.Equal(0, UiTest.Field<DataGridView>(oMain, "gvDownloadList").RowCount);
                }
            });
        }

        [Fact]
        public void PauseResumeAndRemoveActOnTheCheckedRow()
        {
            using (LocalServer oServer = new LocalServer())
            {
                // 2,000,000 bytes make 123 chunks of up to 16384 bytes. At 20 ms each the download
                // takes about 2.5 s, which leaves time to pause it.
                byte[] oBody = LocalServer.MakeBody(2000000, 3);
                string sUrl = oServer.Add("/slow.mp4", oBody, "video/mp4");
                oServer.nDelayPerChunkMs = 20;
                UiTest.InTestRegistry(sFolder =>
                {
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        DataGridView gvDownloadList = UiTest.Field<DataGridView>(oMain, "gvDownloadList");
                        UiTest.Field<TextBox>(oMain, "txtVideoUrl").Text = sUrl;
                        UiTest.AnswerMessageBoxes(() => UiTest.Field<Button3State>(oMain, "btnDownload").PerformClick());
                        VideoDownloader oVD = Downloader(oMain, 0);
                        // Waiting for progress means the pause lands while data is still arriving.
                        Assert.True(UiTest.WaitFor(() => oVD.Progress > 0));

                        // The first cell is the row's check box. EnableActionButtons is invoked by
                        // name before each of the three clicks in this test.
                        gvDownloadList.Rows[0].Cells[0].Value = true;
                        UiTest.Call(oMain, "EnableActionButtons");
                        UiTest.Field<Button3State>(oMain, "btnPauseResume").PerformClick();
                        Assert.True(UiTest.WaitFor(() => Convert.ToString(gvDownloadList.Rows[0].Cells["Status"].Value) == Properties.Resources.Main_StatusDownloadPaused));
                        Assert.Equal(VideoDownloader.enumDownloadState.Paused, oVD.DownloadState);

                        // With the delay removed, the resumed part finishes quickly.
                        oServer.nDelayPerChunkMs = 0;
                        UiTest.Call(oMain, "EnableActionButtons");
                        UiTest.Field<Button3State>(oMain, "btnPauseResume").PerformClick();
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed));
                        // At least one Range request reached the server, and the finished file
                        // equals the body. Together these show the resumed bytes joined the
                        // earlier ones correctly.
                        Assert.NotEmpty(oServer.lstRangeRequests);
                        Assert.Equal(oBody, File.ReadAllBytes(Directory.GetFiles(sFolder).Single()));

                        UiTest.Call(oMain, "EnableActionButtons");
                        // Remove empties the grid, yet the downloader's History flag is set.
                        UiTest.Field<Button3State>(oMain, "btnRemove").PerformClick();
                        Assert.Equal(0, gvDownloadList.RowCount);
                        Assert.True(oVD.History);
                    }
                });
            }
        }
    }
}
