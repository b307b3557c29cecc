/*
 * Each test gets its own instance, with a fresh temp folder, a LocalServer and events that are not
 * yet set. Downloads run off the test thread, so the downloader's events set ManualResetEvents and
 * fill a locked list, and the tests wait on them with timeouts. Dispose stops the server, deletes
 * the DownloadList registry values of every Id made here and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// VideoDownloader driven the way frmMain drives it (properties set, events hooked, then
    /// DownloadVideo or StartFileDownload) against LocalServer on 127.0.0.1.
    /// </summary>
    public class VideoDownloaderTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps one test's files apart from another's.
        /// </summary>
        private readonly string sDir = Path.Combine(Path.GetTempPath(), "vg_dl_" + Guid.NewGuid().ToString("N"));
        private readonly LocalServer oServer = new LocalServer();
        /// <summary>
        /// Collects every Id that NewDownloader hands out, so Dispose can delete the registry
        /// values the downloads may have written.
        /// </summary>
        private readonly List<string> lstIds = new List<string>();

        /// <summary>
        /// These events stay set once signalled, so a test can later call WaitOne(0) to prove an
        /// event never fired.
        /// </summary>
        private readonly ManualResetEvent oComplete = new ManualResetEvent(false);
        private readonly ManualResetEvent oCancelled = new ManualResetEvent(false);
        private readonly ManualResetEvent oError = new ManualResetEvent(false);
        /// <summary>
        /// ProgressChanged arrives on the download thread while the test reads the list, so both
        /// sides lock it.
        /// </summary>
        private readonly List<ProgressChangedEventArgs> lstProgress = new List<ProgressChangedEventArgs>();
        /// <summary>
        /// Used only in assertion messages, so a missing Complete shows the error that came
        /// instead.
        /// </summary>
        private Exception oErrorSeen;

        public VideoDownloaderTests()
        {
            Directory.CreateDirectory(sDir);
        }

        public void Dispose()
        {
            oServer.Dispose();
            // The key is opened writable because DeleteValue needs that; it is null when nothing
            // was saved, and DeleteValue(..., false) does not throw on an absent value.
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
            // Failures here are ignored so a leftover file cannot fail a test that passed.
            try { Directory.Delete(sDir, true); } catch { }
        }

        // As frmMain's DownloadFileFromUrl sets one up.
        private VideoDownloader NewDownloader(string sUrl)
        {
            VideoDownloader oVD = new VideoDownloader();
            // The GUID makes the Id unique; the timestamp and millisecond suffix follow the form's
            // format.
            oVD.Id = Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-" + DateTime.Now.Millisecond;
            lstIds.Add(oVD.Id);
            oVD.Videourl = oVD.VideoTitle = sUrl;
            oVD.Location = sDir;
            oVD.Quality = "Best Available";
            oVD.Cancelled += (s, e) => oCancelled.Set();
            oVD.Complete += (s, e) => oComplete.Set();
            oVD.ProgressChanged += (s, e) => { lock (lstProgress) { lstProgress.Add(e); } };
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; oError.Set(); };
            oVD.Resume = false;
            oVD.UseProxy = false;
            oVD.Address = string.Empty;
            oVD.Port = 0;
            // The state is set before the start call, so the tests see every later change the
            // downloader makes.
            oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
            return oVD;
        }

        [Fact]
        public void DirectMp4Url_DownloadsToFileWithProgressAndComplete()
        {
            byte[] oBody = LocalServer.MakeBody(300000);
            string sUrl = oServer.Add("/media/clip.mp4", oBody, "video/mp4");
            VideoDownloader oVD = NewDownloader(sUrl);

            // DownloadVideo returns before the transfer ends; the result comes through the
            // Complete event.
            oVD.DownloadVideo();

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(90)), "no Complete; error: " + oErrorSeen);
            Assert.Equal(VideoDownloader.enumDownloadState.Completed, oVD.DownloadState);
            Assert.Equal(sDir, Path.GetDirectoryName(oVD.FileName));
            Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
            lock (lstProgress)
            {
                Assert.NotEmpty(lstProgress);
            }
        }

        [Fact]
        public void PauseThenResume_ContinuesWithRangeRequestAndSameBytes()
        {
            // 3 * 1024 * 1024 is 3,145,728 bytes. Together with the 5 ms delay per chunk, this
            // keeps the transfer long enough for the pause to land mid-file.
            byte[] oBody = LocalServer.MakeBody(3 * 1024 * 1024, 11);
            string sUrl = oServer.Add("/files/part.mp4", oBody, "video/mp4");
            oServer.nDelayPerChunkMs = 5;
            string sFile = Path.Combine(sDir, "part_large.mp4");

            // A file entry as frmMain queues one from CheckForMoreFiles: no Videourl.
            VideoDownloader oVD = NewDownloader(sUrl);
            // An empty Videourl with DownloadUrl and FileName set directly makes this a plain file
            // entry, which StartFileDownload fetches without resolving a page.
            oVD.Videourl = string.Empty;
            oVD.DownloadUrl = sUrl;
            oVD.FileName = oVD.DownloadFileName = sFile;
            oVD.StartFileDownload();

            // The loop polls for up to 30 s until some progress reports received bytes. If none
            // arrives, it still exits and the pause is set anyway.
            DateTime dtEnd = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < dtEnd)
            {
                lock (lstProgress)
                {
                    if (lstProgress.Any(e => e.ReceivedSize > 0))
                        break;
                }
                Thread.Sleep(20);
            }
            oVD.Pause = true;
            Assert.True(oCancelled.WaitOne(TimeSpan.FromSeconds(30)));
            Assert.Equal(VideoDownloader.enumDownloadState.Paused, oVD.DownloadState);
            long nPartial = new FileInfo(sFile).Length;
            // A length between 1 and one byte short of the body shows that the pause stopped the
            // transfer mid-file.
            Assert.InRange(nPartial, 1, oBody.Length - 1);
            Assert.False(oComplete.WaitOne(0));

            // As the form resumes a paused entry.
            oServer.nDelayPerChunkMs = 0;
            // Resume and Downloading must both be set before the restart. Resume makes the
            // downloader continue from the partial file instead of starting over.
            oVD.Resume = true;
            oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
            oVD.StartFileDownload();

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(60)), "no Complete; error: " + oErrorSeen);
            // The server records Range headers. With 1,048,576 bytes already on disk, the resume
            // must ask for "bytes=1048576-".
            Assert.Contains("bytes=" + nPartial + "-", oServer.lstRangeRequests);
            Assert.Equal(oBody, File.ReadAllBytes(sFile));
            Assert.Equal(100, oVD.Progress);
        }

        [Fact]
        public void SaveDetail_ThenLoadDetail_GivesBackTheSameDownload()
        {
            // The URL, the title and the part path contain spaces, '=', '&', '%', '|', a newline
            // and non-ASCII characters, so the round trip fails if the saved text is not escaped.
            // A FileSize of 123456789012 is beyond the Int32 range.
            VideoDownloader oVD = NewDownloader("http://127.0.0.1:1/watch?v=a b&c=%41");
            oVD.VideoTitle = "Title = with\nline & ünïcode";
            oVD.Quality = "HD 720";
            oVD.Status = "Paused";
            oVD.DownloadState = VideoDownloader.enumDownloadState.Paused;
            oVD.FileName = oVD.DownloadFileName = Path.Combine(sDir, "clip_hd720.mp4");
            oVD.DownloadUrl = "http://127.0.0.1:1/clip.mp4";
            oVD.ImagePath = "http://127.0.0.1:1/thumb.jpg";
            oVD.FileSize = 123456789012;
            oVD.Progress = 42;
            oVD.ConvertVideo = true;
            oVD.SelectedConversionFormat = eConversonFormat.eAVI;
            oVD.SelectedResolution = "640x480";
            oVD.DoNotChangeResolution = true;
            oVD.ScheduleId = "sched1";
            oVD.ScheduleType = VideoDownloader.enumScheduletype.Daily;
            oVD.ScheduleDate = new DateTime(2030, 1, 2);
            oVD.ScheduleStarttime = new DateTime(2000, 1, 1, 18, 30, 0);
            oVD.IsScheduledDownload = true;
            oVD.lstThreadStateInfo.Add(new ThreadStateInfo { sPartFilePath = Path.Combine(sDir, "p|1"), nStartpoint = 5, nEndpoint = 99, nReceivedSize = 7, bCompleted = true });
            oVD.SaveDetail();

            // The reading side of frmMain's LoadCurrentList.
            byte[] oData;
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList", true))
            {
                // The value is stored as UTF-16 bytes, which is why it is decoded with
                // Encoding.Unicode before LoadDetail.
                oData = (byte[])oKey.GetValue(oVD.Id);
            }
            VideoDownloader oLoaded = new VideoDownloader();
            oLoaded.LoadDetail(System.Text.Encoding.Unicode.GetString(oData));

            Assert.Equal(oVD.Id, oLoaded.Id);
            Assert.Equal(oVD.Videourl, oLoaded.Videourl);
            Assert.Equal(oVD.VideoTitle, oLoaded.VideoTitle);
            Assert.Equal(oVD.Location, oLoaded.Location);
            Assert.Equal(oVD.Quality, oLoaded.Quality);
            Assert.Equal(oVD.Status, oLoaded.Status);
            Assert.Equal(oVD.DownloadState, oLoaded.DownloadState);
            Assert.Equal(oVD.FileName, oLoaded.FileName);
            Assert.Equal(oVD.DownloadUrl, oLoaded.DownloadUrl);
            Assert.Equal(oVD.ImagePath, oLoaded.ImagePath);
            Assert.Equal(oVD.FileSize, oLoaded.FileSize);
            Assert.Equal(oVD.Progress, oLoaded.Progress);
            // DateTimeTicks is never set here, so this checks that whatever value it has survives
            // the round trip. History and CurrentPart are also unset, and come back as false and
            // -1.
            Assert.Equal(oVD.DateTimeTicks, oLoaded.DateTimeTicks);
            Assert.False(oLoaded.History);
            Assert.Equal(-1, oLoaded.CurrentPart);
            Assert.True(oLoaded.ConvertVideo);
            Assert.Equal(eConversonFormat.eAVI, oLoaded.SelectedConversionFormat);
            Assert.Equal("640x480", oLoaded.SelectedResolution);
            Assert.True(oLoaded.DoNotChangeResolution);
            Assert.False(oLoaded.DoNotChangeFormat);
            Assert.Equal("sched1", oLoaded.ScheduleId);
            Assert.Equal(VideoDownloader.enumScheduletype.Daily, oLoaded.ScheduleType);
            Assert.Equal(oVD.ScheduleDate, oLoaded.ScheduleDate);
            Assert.Equal(oVD.ScheduleStarttime, oLoaded.ScheduleStarttime);
            Assert.True(oLoaded.IsScheduledDownload);
            ThreadStateInfo oThread = Assert.Single(oLoaded.lstThreadStateInfo);
            Assert.Equal(Path.Combine(sDir, "p|1"), oThread.sPartFilePath);
            Assert.Equal(7, oThread.nReceivedSize);
            Assert.True(oThread.bCompleted);

            // Remove keeps the entry as history.
            oVD.Remove();
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList"))
            {
                // Remove rewrites the value with History set instead of deleting it. Dispose still
                // deletes the value.
                oData = (byte[])oKey.GetValue(oVD.Id);
            }
            oLoaded = new VideoDownloader();
            oLoaded.LoadDetail(System.Text.Encoding.Unicode.GetString(oData));
            Assert.True(oLoaded.History);
        }

        [Fact]
        public void MissingFile_RaisesDownloadError()
        {
            // This path was never added to the server, so the request gets no file.
            VideoDownloader oVD = NewDownloader(oServer.Url("/gone/clip.mp4"));

            oVD.DownloadVideo();

            Assert.True(oError.WaitOne(TimeSpan.FromSeconds(90)));
            Assert.Equal(VideoDownloader.enumDownloadState.ErrorOccured, oVD.DownloadState);
            // After the error, Complete must not have fired.
            Assert.False(oComplete.WaitOne(0));
        }
    }
}
