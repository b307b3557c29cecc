/*
 * Tests two frmMain behaviours that run off timers or background work. The first saves a paused
 * download to the test registry before the form exists. It then ticks tmrPendingDownload by hand
 * until frmPendingDownload opens, starts the downloads from it, and waits for the file and for the
 * popup to close. The second clicks Check for Update and requires the click to return within two
 * seconds. It then waits for an update result line in the error log, written after the log length
 * recorded before the click; ReadFrom reads only that new tail.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VideoGrabber.Tests
{
    public class NoticesTests
    {
        [Fact]
        public void PendingPopupStartsTheDownloadsLeftPausedLastTime()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oBody = LocalServer.MakeBody(150000, 4);
                string sUrl = oServer.Add("/pending.mp4", oBody, "video/mp4");
                UiTest.InTestRegistry(sFolder =>
                {
                    // The download is saved before frmMain is created, and frmPendingDownload
                    // offers it later.
                    VideoDownloader oSaved = new VideoDownloader();
                    oSaved.Id = Guid.NewGuid().ToString();
                    oSaved.Videourl = oSaved.VideoTitle = sUrl;
                    oSaved.Location = sFolder;
                    oSaved.Quality = "Best Available";
                    oSaved.DownloadState = VideoDownloader.enumDownloadState.Paused;
                    oSaved.SaveDetail();

                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        // The popup opens on the fifth tick of tmrPendingDownload.
                        for (int i = 0; i < 5; i++)
                        {
                            // The tick handler is called directly, so the test does not wait on
                            // the real timer interval.
                            UiTest.Call(oMain, "tmrPendingDownload_Tick", oMain, EventArgs.Empty);
                        }
                        // Single throws unless exactly one popup is open.
                        frmPendingDownload oPopup = Application.OpenForms.OfType<frmPendingDownload>().Single();
                        UiTest.Call(oPopup, "btnStartDownload_Click", oPopup, EventArgs.Empty);

                        VideoDownloader oVD = UiTest.Field<System.Collections.Generic.Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict")[oSaved.Id];
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed));
                        Assert.Equal(oBody, File.ReadAllBytes(Directory.GetFiles(sFolder).Single()));
                        Assert.Empty(Application.OpenForms.OfType<frmPendingDownload>());
                    }
                });
            }
        }

        [Fact]
        public void CheckForUpdateRunsTheHelperOffTheWindowAndLogsHowItEnded()
        {
            UiTest.InTestRegistry(sFolder =>
            {
                using (frmMain oMain = UiTest.NewMainForm())
                {
                    // Recording the current length means earlier log entries cannot satisfy the
                    // wait; a missing log starts at offset 0.
                    long nLogLength = File.Exists(cErrorLog.LogFilePath) ? new FileInfo(cErrorLog.LogFilePath).Length : 0;
                    DateTime dtStart = DateTime.Now;
                    UiTest.Field<ToolStripMenuItem>(oMain, "checkForUpdateToolStripMenuItem").PerformClick();
                    // The click must return within two seconds, so the update check cannot block
                    // the window thread.
                    Assert.True(DateTime.Now - dtStart < TimeSpan.FromSeconds(2));

                    // There is no network here, so the helper's own update ends with an error code.
                    Assert.True(UiTest.WaitFor(() => File.Exists(cErrorLog.LogFilePath)
                        && ReadFrom(cErrorLog.LogFilePath, nLogLength).Contains("\tUpdate\texit code ")));
                    Assert.True(oMain.Visible);
                }
            });
        }

        private static string ReadFrom(string sPath, long nOffset)
        {
            // FileShare.ReadWrite allows reading while the program still has the log open for
            // writing.
            using (FileStream oStream = new FileStream(sPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Seeks by bytes, so only text appended after the recorded length is returned.
                oStream.Seek(nOffset, SeekOrigin.Begin);
                return new StreamReader(oStream).ReadToEnd();
            }
        }
    }
}
