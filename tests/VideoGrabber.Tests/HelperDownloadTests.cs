using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// Downloads through the helper program (yt-dlp): a site parser hands a video address on to
    /// StartDownloadYoutube, and the helper's events come back as the downloader's own. yt-dlp's
    /// generic extractor takes a direct .mp4 address on the local server.
    /// </summary>
    public class HelperDownloadTests : IDisposable
    {
        private readonly List<string> lstIds = new List<string>();
        private readonly List<string> lstFolders = new List<string>();

        public void Dispose()
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList", true))
            {
                if (oKey != null)
                {
                    foreach (string sId in lstIds)
                    {
                        oKey.DeleteValue(sId, false);
                    }
                }
            }
            foreach (string sFolder in lstFolders)
            {
                try { Directory.Delete(sFolder, true); } catch { }
            }
        }

        private VideoDownloader NewDownloader(string sUrl, string sFolder)
        {
            VideoDownloader oVD = new VideoDownloader();
            oVD.Id = "h3test" + Guid.NewGuid().ToString("N");
            lstIds.Add(oVD.Id);
            oVD.Videourl = sUrl;
            oVD.Location = sFolder;
            oVD.Quality = "Best Available";
            oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
            return oVD;
        }

        private string NewFolder()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "vg_h3_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            lstFolders.Add(sFolder);
            return sFolder;
        }

        // The way the site parsers hand a video on.
        private static void StartDownloadYoutube(VideoDownloader oVD, string sUrl)
        {
            typeof(VideoDownloader).GetMethod("StartDownloadYoutube", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oVD, new object[] { sUrl });
        }

        [Fact]
        public void DirectMp4_ThroughHelper_RaisesStartedProgressComplete_AndFileLandsInFolder()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oBody = LocalServer.MakeBody(300000);
                string sUrl = oServer.Add("/clip.mp4", oBody, "video/mp4");
                string sFolder = NewFolder();
                VideoDownloader oVD = NewDownloader(sUrl, sFolder);
                string sStartedTitle = null;
                int nProgressEvents = 0;
                Exception oError = null;
                ManualResetEvent oDone = new ManualResetEvent(false);
                oVD.DownloadStarted += (s, sTitle, sImagePath) => sStartedTitle = sTitle;
                oVD.ProgressChanged += (s, e) => Interlocked.Increment(ref nProgressEvents);
                oVD.Complete += (s, e) => oDone.Set();
                oVD.DownloadError += (s, ex) => { oError = ex; oDone.Set(); };

                StartDownloadYoutube(oVD, sUrl);

                Assert.True(oDone.WaitOne(60000), "no Complete or DownloadError");
                Assert.Null(oError);
                Assert.Equal("clip", sStartedTitle);
                Assert.True(nProgressEvents > 0);
                Assert.Equal(VideoDownloader.enumDownloadState.Completed, oVD.DownloadState);
                Assert.Equal(100, oVD.Progress);
                Assert.True(oVD.HelperDownloading);
                Assert.Equal(sFolder, Path.GetDirectoryName(oVD.FileName));
                Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
            }
        }

        [Fact]
        public void Pause_EndsHelperProcess_AndResumeContinuesWithRangeToSameBytes()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oBody = LocalServer.MakeBody(1500000);
                string sUrl = oServer.Add("/long.mp4", oBody, "video/mp4");
                oServer.nDelayPerChunkMs = 40;
                VideoDownloader oVD = NewDownloader(sUrl, NewFolder());
                bool bCompleted = false;
                bool bPauseAsked = false;
                ManualResetEvent oPaused = new ManualResetEvent(false);
                ManualResetEvent oDone = new ManualResetEvent(false);
                oVD.ProgressChanged += (s, e) =>
                {
                    if (e.Progress > 0 && !bPauseAsked)
                    {
                        bPauseAsked = true;
                        oVD.Pause = true;
                    }
                };
                oVD.Cancelled += (s, e) => oPaused.Set();
                oVD.Complete += (s, e) => { bCompleted = true; oDone.Set(); };
                oVD.DownloadError += (s, ex) => oDone.Set();

                StartDownloadYoutube(oVD, sUrl);

                Assert.True(oPaused.WaitOne(60000), "pause did not end the helper run");
                Assert.False(bCompleted);
                Assert.Equal(VideoDownloader.enumDownloadState.Paused, oVD.DownloadState);
                long nPartial = new FileInfo(oVD.FileName).Length;
                Assert.True(nPartial > 0 && nPartial < oBody.Length);

                oServer.nDelayPerChunkMs = 0;
                oVD.Pause = false;
                oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                StartDownloadYoutube(oVD, sUrl);

                Assert.True(oDone.WaitOne(60000), "resumed run did not end");
                Assert.True(bCompleted);
                Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
                Assert.Contains(oServer.lstRangeRequests, sRange => long.Parse(sRange.Substring(6).Split('-')[0]) > 0);
            }
        }

        [Fact]
        public void UnknownPageWithoutMediaLink_GoesToTheHelper_AndAMissingPageEndsNotSupported()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oBody = LocalServer.MakeBody(200000);
                oServer.Add("/show/stream42", oBody, "video/mp4");
                // The page's scan finds no media address (no ".mp4" in it), the helper reads the video tag.
                string sPage = oServer.Add("/show/page.html", "<html><head><title>Local Page</title></head>\n<body>\n"
                    + "<video controls><source src=\"stream42\" type=\"video/mp4\"></video>\n</body></html>");
                string[] sUrls = { sPage, oServer.Url("/show/missing.html") };
                foreach (string sUrl in sUrls)
                {
                    VideoDownloader oVD = NewDownloader(sUrl, NewFolder());
                    Exception oError = null;
                    ManualResetEvent oDone = new ManualResetEvent(false);
                    oVD.Complete += (s, e) => oDone.Set();
                    oVD.DownloadError += (s, ex) => { oError = ex; oDone.Set(); };

                    oVD.DownloadVideo();

                    Assert.True(oDone.WaitOne(60000), "no Complete or DownloadError");
                    Assert.True(oVD.HelperDownloading);
                    if (sUrl == sPage)
                    {
                        Assert.Null(oError);
                        Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
                    }
                    else
                    {
                        Assert.Equal(Properties.Resources.VideoDownload_NotSupported, oError.Message);
                    }
                }
            }
        }

        [Fact]
        public void StopDuringTheTitleFetch_StartsNoDownload()
        {
            using (LocalServer oServer = new LocalServer())
            {
                // A long page served slowly keeps the title fetch reading it when the stop comes.
                oServer.Add("/slow/stream7", LocalServer.MakeBody(100000), "video/mp4");
                string sPage = oServer.Add("/slow/page.html", "<html><head><title>Slow Page</title></head><body>\n"
                    + "<video controls><source src=\"stream7\" type=\"video/mp4\"></video>\n" + new string(' ', 300000) + "</body></html>");
                oServer.nDelayPerChunkMs = 100;
                string sFolder = NewFolder();
                VideoDownloadHelper oHelper = new VideoDownloadHelper();
                oHelper.DownloadLocation = sFolder + Path.DirectorySeparatorChar;
                bool bCompleted = false;
                ManualResetEvent oEnded = new ManualResetEvent(false);
                oHelper.VideoDownloadCompleted += s => { bCompleted = true; oEnded.Set(); };
                oHelper.DownloadStatus += (s, nProgress, bProcessRunning) => { if (!bProcessRunning) oEnded.Set(); };
                oHelper.UnableToDownload += s => oEnded.Set();

                oHelper.DownloadVideo(sPage, Program.sHelperPath);
                Thread.Sleep(1500);
                oHelper.VideoStopped = true;
                oHelper.TerminateProcess();

                Assert.True(oEnded.WaitOne(60000), "the helper run did not end");
                Assert.False(bCompleted);
                Assert.Empty(Directory.GetFiles(sFolder));
            }
        }

        [Fact]
        public void LoginTriedWhileTheRunWaits_IsNotTakenForTheTitle()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oBody = LocalServer.MakeBody(100000);
                string sUrl = oServer.Url("/late.mp4");
                VideoDownloader oVD = NewDownloader(sUrl, NewFolder());
                Exception oError = null;
                ManualResetEvent oDone = new ManualResetEvent(false);
                // As frmCredentials does: TryLogin on the waiting helper, then its login is used.
                // The video is there from now on.
                oVD.AuthenticationRequired += (s, oWebsite) =>
                {
                    oServer.Add("/late.mp4", oBody, "video/mp4");
                    VideoDownloadHelper oHelper = oVD.oVideoDownloadHelper;
                    oHelper.UserId = "user";
                    oHelper.UserPass = "secret";
                    oHelper.TryLogin(sUrl, Program.sHelperPath);
                    oHelper.UseAuthentication = true;
                };
                oVD.Complete += (s, e) => oDone.Set();
                oVD.DownloadError += (s, ex) => { oError = ex; oDone.Set(); };

                StartDownloadYoutube(oVD, sUrl);

                Assert.True(oDone.WaitOne(90000), "helper run did not end");
                Assert.Null(oError);
                Assert.StartsWith("late", Path.GetFileName(oVD.FileName));
                Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UrlHelperCannotDownload_AsksForLogin_ThenEndsInDownloadError(bool bGiveLogin)
        {
            using (LocalServer oServer = new LocalServer())
            {
                string sUrl = oServer.Url("/missing.mp4");
                VideoDownloader oVD = NewDownloader(sUrl, NewFolder());
                int nLoginRequests = 0;
                bool bCompleted = false;
                Exception oError = null;
                ManualResetEvent oDone = new ManualResetEvent(false);
                // What frmMain does once a login is at hand: it gives it to the waiting helper.
                oVD.AuthenticationRequired += (s, oWebsite) =>
                {
                    nLoginRequests++;
                    if (bGiveLogin)
                    {
                        oVD.oVideoDownloadHelper.UserId = "user";
                        oVD.oVideoDownloadHelper.UserPass = "secret";
                        oVD.oVideoDownloadHelper.UseAuthentication = true;
                    }
                };
                oVD.Complete += (s, e) => { bCompleted = true; oDone.Set(); };
                oVD.DownloadError += (s, ex) => { oError = ex; oDone.Set(); };

                StartDownloadYoutube(oVD, sUrl);

                Assert.True(oDone.WaitOne(90000), "helper run did not end");
                Assert.False(bCompleted);
                Assert.NotNull(oError);
                Assert.Equal(1, nLoginRequests);
                Assert.Equal(VideoDownloader.enumDownloadState.ErrorOccured, oVD.DownloadState);
                // A login not given is final: frmMain retries no further.
                if (!bGiveLogin)
                {
                    Assert.Equal(oVD.MaxRetryCountForError, oVD.RetryCountForError);
                }
                else
                {
                    Assert.Equal(Properties.Resources.VideoDownload_NotSupported, oError.Message);
                }
            }
        }
    }
}
