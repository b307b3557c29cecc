using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        public void QualityPickedInTheDialogIsTheOneDownloaded()
        {
            using (LocalServer oServer = new LocalServer())
            {
                byte[] oSmall = LocalServer.MakeBody(120000, 4);
                byte[] oLarge = LocalServer.MakeBody(160000, 5);
                string sSmallUrl = oServer.Add("/small.mp4", oSmall, "video/mp4");
                string sLargeUrl = oServer.Add("/large.mp4", oLarge, "video/mp4");
                // A page whose player offers two streams (format 18 is "small", 22 "large").
                string sEmbedUrl = oServer.Add("/embed.html", "<script>var video_config = {\"streams\":[{\"play_url\":\"" + sSmallUrl
                    + "\",\"format_id\":\"18\"},{\"play_url\":\"" + sLargeUrl + "\",\"format_id\":\"22\"}]};</script>");
                string sPageUrl = oServer.Add("/watch.html", "<html><head><title>Quality Clip</title></head><body><iframe src=\"" + sEmbedUrl + "\"></iframe></body></html>");

                UiTest.InTestRegistry(sFolder =>
                {
                    using (frmMain oMain = UiTest.NewMainForm())
                    {
                        // HD 720 is asked for, which the page does not have.
                        UiTest.Field<RadioButton>(oMain, "optQHD720").Checked = true;
                        List<string> lstOffered = null;
                        using (WhenOpen<frmQuality>(oQuality =>
                        {
                            ListBox lstQuality = UiTest.Field<ListBox>(oQuality, "lstQuality");
                            lstOffered = lstQuality.Items.Cast<string>().ToList();
                            lstQuality.SelectedItem = Properties.Resources.Main_QualitySmall;
                            UiTest.Field<Button3State>(oQuality, "btnOk").PerformClick();
                        }))
                        {
                            // StartDownload tells that the Task Scheduler service is not running (never under Mono).
                            bool bStarted = false;
                            UiTest.AnswerMessageBoxes(() => bStarted = oMain.StartDownload(sPageUrl));
                            Assert.True(bStarted);
                            VideoDownloader oVD = UiTest.Field<Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict").Values.Single();
                            Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed, 60000), "state " + oVD.DownloadState + " offered " + (lstOffered == null ? "null" : string.Join(",", lstOffered)) + " status " + oVD.Status + " file " + oVD.FileName);

                            Assert.Equal(new[] { Properties.Resources.Main_QualityLarge, Properties.Resources.Main_QualitySmall }, lstOffered);
                            Assert.Equal(Path.Combine(sFolder, "Quality Clip_Small.mp4"), oVD.FileName);
                            Assert.Equal(oSmall, File.ReadAllBytes(oVD.FileName));
                        }
                    }
                });
            }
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
                            lstShown = UiTest.AnswerMessageBoxes(() => oMain.StartDownload(sUrl));
                        }
                        Assert.Equal(new[] { Properties.Resources.Main_VerifyLocation }, lstShown);
                        Assert.Equal(Path.Combine(sFolder, "missing"), sShownLocation);
                        Assert.Equal(0, UiTest.Field<DataGridView>(oMain, "gvDownloadList").RowCount);
                        Assert.Equal(sChosen, Program.sLocation);
                        using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey(Program.sRegistryLocation))
                        {
                            Assert.Equal(sChosen, Convert.ToString(oKey.GetValue("Location")));
                        }

                        UiTest.AnswerMessageBoxes(() => oMain.StartDownload(sUrl));
                        VideoDownloader oVD = UiTest.Field<Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict").Values.Single();
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed, 60000), "state " + oVD.DownloadState);
                        Assert.Equal(sChosen, Path.GetDirectoryName(oVD.FileName));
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
                        UiTest.AnswerMessageBoxes(() => bStarted = oMain.StartDownload(sUrl));
                        Assert.True(bStarted);
                        VideoDownloader oVD = UiTest.Field<Dictionary<string, VideoDownloader>>(oMain, "oDownloadDict").Values.Single();
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed, 60000), "state " + oVD.DownloadState);
                        // Removing a completed download keeps it as history.
                        UiTest.Field<DataGridView>(oMain, "gvDownloadList").Rows[0].Cells[0].Value = true;
                        UiTest.Call(oMain, "btnRemove_Click", oMain, EventArgs.Empty);
                    }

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
                        Assert.Equal(new[] { sUrl }, lstUrls);
                    }
                });
            }
        }

        /// <summary>
        /// A timer that runs oAction once, on the UI thread, when a dialog of type T is shown (its
        /// modal loop keeps the timer ticking).
        /// </summary>
        private static Timer WhenOpen<T>(Action<T> oAction) where T : Form
        {
            Timer oTimer = new Timer { Interval = 100 };
            oTimer.Tick += (s, e) =>
            {
                T oForm = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (oForm != null)
                {
                    oTimer.Stop();
                    oAction(oForm);
                }
            };
            oTimer.Start();
            return oTimer;
        }
    }
}
