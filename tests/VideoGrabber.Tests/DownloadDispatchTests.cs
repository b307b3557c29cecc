using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using MiniJSON;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// DownloadVideo's way to a page of an unknown site, and the JSON decoder the site parsers
    /// rest on.
    /// </summary>
    public class DownloadDispatchTests : IDisposable
    {
        private readonly string sDir = Path.Combine(Path.GetTempPath(), "vg_dispatch_" + Guid.NewGuid().ToString("N"));
        private readonly LocalServer oServer = new LocalServer();
        private readonly ManualResetEvent oComplete = new ManualResetEvent(false);
        private Exception oErrorSeen;
        private readonly List<string> lstIds = new List<string>();

        public DownloadDispatchTests()
        {
            Directory.CreateDirectory(sDir);
        }

        public void Dispose()
        {
            oServer.Dispose();
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation + "\\DownloadList", true))
            {
                foreach (string sId in lstIds)
                {
                    oKey?.DeleteValue(sId, false);
                }
            }
            try { Directory.Delete(sDir, true); } catch { }
        }

        [Fact]
        public void PageLinkingAnMp4_DownloadsThatFileUnderThePageTitle()
        {
            byte[] oBody = LocalServer.MakeBody(200000, 3);
            oServer.Add("/show/clip.mp4", oBody, "video/mp4");
            string sPage = oServer.Add("/show/page.html",
                "<html><head><title>Local Clip</title></head>\n<body>\n<video src=\"clip.mp4\" controls></video>\n</body></html>");

            // As frmMain's DownloadFileFromUrl sets one up.
            VideoDownloader oVD = new VideoDownloader();
            lstIds.Add(oVD.Id = Guid.NewGuid().ToString() + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "-" + DateTime.Now.Millisecond);
            oVD.Videourl = oVD.VideoTitle = sPage;
            oVD.Location = sDir;
            oVD.Quality = "Best Available";
            oVD.Complete += (s, e) => oComplete.Set();
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; };
            oVD.Resume = false;
            oVD.UseProxy = false;
            oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;

            oVD.DownloadVideo();

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(60)), "no Complete; error: " + oErrorSeen);
            Assert.Equal(Path.Combine(sDir, "Local Clip_large.mp4"), oVD.FileName);
            Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
            Assert.Equal("Local Clip", oVD.VideoTitle);
        }

        /// <summary>
        /// A site's URL, fetched through the proxy setting from the local server, as frmMain sets
        /// up a download with the proxy turned on.
        /// </summary>
        private VideoDownloader ProxiedDownload(string sSiteUrl)
        {
            VideoDownloader oVD = new VideoDownloader();
            lstIds.Add(oVD.Id = Guid.NewGuid().ToString());
            oVD.Videourl = oVD.VideoTitle = sSiteUrl;
            oVD.Location = sDir;
            oVD.Quality = "Best Available";
            oVD.Resume = false;
            oVD.UseProxy = true;
            oVD.Address = "127.0.0.1";
            oVD.Port = oServer.Port;
            oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
            return oVD;
        }

        [Fact]
        public void VeohPage_DownloadsTheVideoInItsQuotedDetails()
        {
            byte[] oBody = LocalServer.MakeBody(150000, 5);
            oServer.Add("/media/v1.mp4", oBody, "video/mp4");
            oServer.Add("/watch/v1", "<html><head><meta name=\"title\" content=\"Veoh Clip\"></head><body><script>\n"
                + "__watch.videoDetailsJSON = '{\"previewUrl\":\"http://www.veoh.com/media/v1.mp4\"}';\n</script></body></html>");

            VideoDownloader oVD = ProxiedDownload("http://www.veoh.com/watch/v1");
            oVD.Complete += (s, e) => oComplete.Set();
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; oComplete.Set(); };
            oVD.DownloadVideo();

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(60)), "no Complete");
            Assert.Null(oErrorSeen);
            Assert.Equal(Path.Combine(sDir, "Veoh Clip_medium.mp4"), oVD.FileName);
            Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
        }

        [Fact]
        public void LiveleakPageWithAYouTubeLinkButNoPlayer_DownloadsItsOwnSource()
        {
            byte[] oBody = LocalServer.MakeBody(120000, 9);
            oServer.Add("/media/ll.mp4", oBody, "video/mp4");
            oServer.Add("/view", "<html><head><title>Leak Clip</title></head><body>\n"
                + "<a href=\"https://www.youtube.com/user/someone\">channel</a>\n<script>\n"
                + "player.setup({sources: [{file: \"http://www.liveleak.com/media/ll.mp4\", label: \"HD\"}]});\n</script></body></html>");

            VideoDownloader oVD = ProxiedDownload("http://www.liveleak.com/view?i=1");
            oVD.Complete += (s, e) => oComplete.Set();
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; oComplete.Set(); };
            oVD.DownloadVideo();

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(30)), "the download neither started nor failed");
            Assert.Null(oErrorSeen);
            Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
        }

        /// <summary>
        /// Serves two 2-second MPEG-TS segments, seg0.ts and seg1.ts, under sPath and gives their
        /// addresses.
        /// </summary>
        private string[] AddSegments(string sPath)
        {
            string sSegments = Path.Combine(sDir, "segments");
            if (!Directory.Exists(sSegments))
            {
                Directory.CreateDirectory(sSegments);
                System.Diagnostics.ProcessStartInfo oInfo = new System.Diagnostics.ProcessStartInfo(Program.sFFMPEGPath, "-nostdin -y -loglevel error"
                    + " -f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine -t 4 -c:v libx264 -g 25 -c:a aac -shortest"
                    + " -f segment -segment_time 2 -segment_format mpegts \"" + sSegments + "/seg%d.ts\"") { UseShellExecute = false };
                using (System.Diagnostics.Process oFfmpeg = System.Diagnostics.Process.Start(oInfo))
                {
                    oFfmpeg.WaitForExit();
                }
            }
            return new[]
            {
                oServer.Add(sPath + "seg0.ts", File.ReadAllBytes(Path.Combine(sSegments, "seg0.ts")), "video/mp2t"),
                oServer.Add(sPath + "seg1.ts", File.ReadAllBytes(Path.Combine(sSegments, "seg1.ts")), "video/mp2t")
            };
        }

        [Fact]
        public void MetacafePlaylistWithTwoSources_PausedTwiceAndResumed_JoinsItsPartsOnce()
        {
            // Two segments in one playlist, listed by two sources of the same video.
            foreach (string sSource in new[] { "a", "b" })
            {
                oServer.Add("/hls/" + sSource + "/master.m3u8", "#EXTM3U\n#EXT-X-STREAM-INF:BANDWIDTH=500000,RESOLUTION=320x240\nv.m3u8\n");
                oServer.Add("/hls/" + sSource + "/v.m3u8", "#EXTM3U\n#EXTINF:2.0,\nseg0.ts\n#EXTINF:2.0,\nseg1.ts\n#EXT-X-ENDLIST\n");
                AddSegments("/hls/" + sSource + "/");
            }
            oServer.Add("/watch/7/", "<html><head><title>Cafe Clip</title></head><body><script>\nflashVars = {\"sources\": ["
                + "{\"src\": \"http://www.metacafe.com/hls/a/master.m3u8\"}, {\"src\": \"http://www.metacafe.com/hls/b/master.m3u8\"}]};\n</script></body></html>");

            // As Program.Main sets it: the parts' requests all go to the one proxy.
            System.Net.ServicePointManager.DefaultConnectionLimit = int.MaxValue;
            VideoDownloader oVD = ProxiedDownload("http://www.metacafe.com/watch/7/");
            int nRun = 1;
            // The first run is paused once the second part has begun, the second one before a new part.
            oVD.ProgressChanged += (s, e) =>
            {
                if ((nRun == 1 && e.Progress > 50) || nRun == 2)
                {
                    oVD.Pause = true;
                }
            };
            oVD.Cancelled += (s, e) => oComplete.Set();
            oVD.Complete += (s, e) => oComplete.Set();
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; oComplete.Set(); };
            byte[] oFirstRun = null;
            for (; nRun <= 3; nRun++)
            {
                // As frmMain resumes a paused row.
                oComplete.Reset();
                oVD.Resume = nRun > 1;
                oVD.DownloadState = VideoDownloader.enumDownloadState.Downloading;
                oVD.DownloadVideo();

                Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(60)), "run " + nRun + " did not end");
                Assert.Null(oErrorSeen);
                if (nRun == 1)
                {
                    oFirstRun = File.ReadAllBytes(oVD.FileName);
                }
                else if (nRun == 2)
                {
                    Assert.Equal(VideoDownloader.enumDownloadState.Paused, oVD.DownloadState);
                    Assert.Equal(oFirstRun, File.ReadAllBytes(oVD.FileName));
                }
            }

            Assert.Equal(VideoDownloader.enumDownloadState.Completed, oVD.DownloadState);
            Assert.Equal(Path.Combine(sDir, "Cafe Clip.mp4"), oVD.FileName);
            Assert.True(new FileInfo(oVD.FileName).Length > oFirstRun.Length);
        }

        [Fact]
        public void TwitchLiveRefreshThatCannotBeRead_StillJoinsThePartsRecordedSoFar()
        {
            string[] sParts = AddSegments("/live/");
            // The refresh numbers one entry twice: the unnumbered one follows segment5 as 6.
            string sPlaylist = oServer.Add("/live/index.m3u8", "#EXTM3U\n#EXTINF:2.0,\nsegment5.ts\n#EXTINF:2.0,\nextra.ts\n#EXTINF:2.0,\nsegment6.ts\n");
            VideoDownloader oVD = ProxiedDownload("http://www.twitch.tv/somechannel");
            oVD.UseProxy = false;
            oVD.FileName = Path.Combine(sDir, "Live Clip.mp4");
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; oComplete.Set(); };

            // As StartDownloadTwitchTv hands a live playlist on.
            typeof(VideoDownloader).GetField("bUseBaseUrl", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oVD, true);
            typeof(VideoDownloader).GetField("bUseSequencePattern", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(oVD, true);
            typeof(VideoDownloader).GetMethod("StartDownloadMultipartVideoLiveTwitch", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(oVD, new object[] { sPlaylist, new Dictionary<int, string> { { 0, sParts[0] }, { 1, sParts[1] } }, 1 });

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(60)), "the recording did not end");
            Assert.Equal(VideoDownloader.enumDownloadState.ErrorOccured, oVD.DownloadState);
            Assert.True(File.Exists(oVD.FileName), "the recorded parts were not joined");
        }

        [Theory]
        [InlineData("{\"Post\": {\"title\": \"No media\"}}")]
        [InlineData("[\"not an object\"]")]
        public void SitePageWithoutAUsableVideo_EndsInADownloadError(string sPage)
        {
            oServer.Add("/clip", sPage, "application/json");

            VideoDownloader oVD = ProxiedDownload("http://blip.tv/clip");
            oVD.DownloadError += (s, ex) => { oErrorSeen = ex; oComplete.Set(); };
            oVD.DownloadVideo();

            Assert.True(oComplete.WaitOne(TimeSpan.FromSeconds(30)), "the download neither started nor failed");
            Assert.Equal(VideoDownloader.enumDownloadState.ErrorOccured, oVD.DownloadState);
        }

        [Fact]
        public void JsonDecode_GivesTheTypesTheParsersCast()
        {
            CultureInfo oCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // A decimal comma culture must not change how numbers are read.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Hashtable oRoot = (Hashtable)cJson.JsonDecode(
                    " {\"video\": {\"formats\": [ {\"height\": 720, \"url\": \"http:\\/\\/h\\/a?x=1&y=2\"}, {} ]},"
                    + " \"n\": [-2.5e1, 0.5, 3], \"s\": \"q\\\"b\\\\s\\u00e9\\n\\t\", \"t\": true, \"f\": false, \"z\": null, \"e\": []} ");

                ArrayList oFormats = (ArrayList)((Hashtable)oRoot["video"])["formats"];
                Hashtable oFirst = (Hashtable)oFormats[0];
                Assert.Equal(720, Convert.ToInt32(oFirst["height"]));
                Assert.Equal("http://h/a?x=1&y=2", (string)oFirst["url"]);
                Assert.Empty((Hashtable)oFormats[1]);
                Assert.Equal(new ArrayList { -25.0, 0.5, 3.0 }, (ArrayList)oRoot["n"]);
                Assert.Equal("q\"b\\s\u00e9\n\t", oRoot["s"]);
                Assert.Equal(true, oRoot["t"]);
                Assert.Equal(false, oRoot["f"]);
                Assert.True(oRoot.ContainsKey("z") && oRoot["z"] == null);
                Assert.Empty((ArrayList)oRoot["e"]);

                // Callers test for null before casting: text that is not JSON gives null.
                Assert.Null(cJson.JsonDecode("{\"a\": [1, 2"));
                Assert.Null(cJson.JsonDecode("{'a': 1}"));
                Assert.Null(cJson.JsonDecode(""));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oCulture;
            }
        }
    }
}
