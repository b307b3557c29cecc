using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Xunit;

namespace VideoGrabber.Tests
{
    /// <summary>
    /// Scheduled downloads: frmMain registers a task with the Task Scheduler stand-in and keeps the
    /// schedule in the registry; the task, when due, runs the program with "Fastisch &lt;id&gt;", which
    /// starts that schedule's downloads.
    /// </summary>
    public class ScheduleTests
    {
        [Fact]
        public void OnceScheduleRunsWhenDueAndIsRemovedWithItsDownloads()
        {
            UiTest.InTestRegistry(sFolder =>
            {
                // Begins behind the registration check: registered, and the key taken as verified this session.
                Program.bRegistered = true;
                Program.bKeyChecked = true;
                frmMain oForm = null;
                frmMain oRestarted = null;
                using (LocalServer oServer = new LocalServer())
                {
                    try
                    {
                        byte[] oBody = LocalServer.MakeBody(300000);
                        string sUrl = oServer.Add("/clip1.mp4", oBody, "video/mp4");
                        string sUrl2 = oServer.Add("/clip2.mp4", oBody, "video/mp4");

                        // The conversion options are left as the window opens them: nothing is converted.
                        oForm = UiTest.NewMainForm();
                        UiTest.Field<ComboBox>(oForm, "cmbScheduleType").SelectedIndex = 1; // Once
                        DateTime dtStart = DateTime.Now.AddMinutes(1);
                        UiTest.Field<DateTimePicker>(oForm, "dtStartDate").Value = dtStart;
                        UiTest.Field<DateTimePicker>(oForm, "dtStartTime").Value = dtStart;

                        // A second download at the same time joins the same schedule and task.
                        List<string> lstShown = UiTest.AnswerMessageBoxes(() =>
                        {
                            oForm.StartDownload(sUrl);
                            oForm.StartDownload(sUrl2);
                        });
                        Assert.Contains(Properties.Resources.Main_VideoScheduled, lstShown);

                        Dictionary<string, VideoDownloader> oDownloadDict = UiTest.Field<Dictionary<string, VideoDownloader>>(oForm, "oDownloadDict");
                        VideoDownloader oVD = oDownloadDict.Values.Single(o => o.Videourl == sUrl);
                        VideoDownloader oVD2 = oDownloadDict.Values.Single(o => o.Videourl == sUrl2);
                        Assert.Equal(VideoDownloader.enumDownloadState.Scheduled, oVD.DownloadState);
                        Assert.Equal(VideoDownloader.enumDownloadState.Scheduled, oVD2.DownloadState);
                        Assert.Equal(oVD.ScheduleId, oVD2.ScheduleId);
                        string sScheduleId = oVD.ScheduleId;
                        string sTaskName = Program.sScheduleName + "_" + sScheduleId;
                        Assert.True(TaskRunner.IsRegistered(sTaskName));
                        Assert.True(ScheduleInRegistry(sScheduleId));

                        // The service runs the task only once its time has come.
                        List<ExecAction> lstRun = new List<ExecAction>();
                        Action<string, ExecAction> oRun = (sName, oAction) => { if (sName == sTaskName) lstRun.Add(oAction); };
                        TaskRunner.RunDueTasks(DateTime.Now, oRun);
                        Assert.Empty(lstRun);
                        TaskRunner.RunDueTasks(dtStart.AddSeconds(1), oRun);
                        ExecAction oExec = Assert.Single(lstRun);
                        Assert.Equal(Application.ExecutablePath, oExec.Path);
                        Assert.Equal("Fastisch " + sScheduleId, oExec.Arguments);

                        // What the started program does: tmrIndividualDownload passes its second argument on.
                        UiTest.Call(oForm, "StartIndividualDownloadFromSchedule", oExec.Arguments.Split(' ')[1]);
                        Assert.True(UiTest.WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed
                            && oVD2.DownloadState == VideoDownloader.enumDownloadState.Completed, 60000), "states " + oVD.DownloadState + ", " + oVD2.DownloadState);
                        Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));
                        Assert.Equal(oBody, File.ReadAllBytes(oVD2.FileName));
                        Assert.Equal(2, Directory.GetFiles(sFolder).Length);

                        // The schedule's downloads are removed: the next start drops the schedule and its task.
                        foreach (DataGridViewRow oRow in UiTest.Field<DataGridView>(oForm, "gvDownloadList").Rows)
                        {
                            oRow.Cells[0].Value = true;
                        }
                        UiTest.Call(oForm, "btnRemove_Click", oForm, EventArgs.Empty);
                        oRestarted = UiTest.NewMainForm();
                        Assert.False(TaskRunner.IsRegistered(sTaskName));
                        Assert.False(ScheduleInRegistry(sScheduleId));
                    }
                    finally
                    {
                        Program.bKeyChecked = false;
                        oForm?.Dispose();
                        oRestarted?.Dispose();
                    }
                }
            });
        }

        private static bool ScheduleInRegistry(string sScheduleId)
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey("Software\\" + Program.sRegistrySubLocation + "\\VideoSchedule"))
            {
                return oKey != null && oKey.GetValue(sScheduleId) != null;
            }
        }
    }
}
