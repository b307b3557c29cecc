using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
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
        public void OnceScheduleRunsWhenDueAndIsRemovedWithItsLastDownload()
        {
            Program.bRegistered = true;
            Program.nMaxActiveDownload = 0; // no limit, so downloads left in the saved list don't hold this one back
            Program.sLocation = Path.Combine(Path.GetTempPath(), "vg_schedule_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Program.sLocation);
            frmMain oForm = null;
            frmMain oRestarted = null;
            using (LocalServer oServer = new LocalServer())
            using (System.Windows.Forms.Timer oCloseMessages = CloseModalDialogs())
            {
                try
                {
                    byte[] oBody = LocalServer.MakeBody(300000);
                    string sUrl = oServer.Add("/clip" + Guid.NewGuid().ToString("N") + ".mp4", oBody, "video/mp4");

                    oForm = NewMainForm();
                    Field<RadioButton>(oForm, "optSameAsOriginal").Checked = true;
                    ComboBox cmbConvFormatRes = Field<ComboBox>(oForm, "cmbConvFormatRes");
                    if (cmbConvFormatRes.Items.Count > 0)
                    {
                        cmbConvFormatRes.SelectedIndex = 0;
                    }
                    Field<ComboBox>(oForm, "cmbScheduleType").SelectedIndex = 1; // Once
                    DateTime dtStart = DateTime.Now.AddMinutes(1);
                    Field<DateTimePicker>(oForm, "dtStartDate").Value = dtStart;
                    Field<DateTimePicker>(oForm, "dtStartTime").Value = dtStart;

                    oForm.StartDownload(sUrl);

                    VideoDownloader oVD = Field<Dictionary<string, VideoDownloader>>(oForm, "oDownloadDict").Values.Single(o => o.Videourl == sUrl);
                    Assert.Equal(VideoDownloader.enumDownloadState.Scheduled, oVD.DownloadState);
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
                    Method(oForm, "StartIndividualDownloadFromSchedule", oExec.Arguments.Split(' ')[1]);
                    Assert.True(WaitFor(() => oVD.DownloadState == VideoDownloader.enumDownloadState.Completed, 60), "state " + oVD.DownloadState);
                    Assert.Equal(oBody, File.ReadAllBytes(oVD.FileName));

                    // The schedule's last download is removed: the next start drops the schedule and its task.
                    DataGridView gvDownloadList = Field<DataGridView>(oForm, "gvDownloadList");
                    foreach (DataGridViewRow oRow in gvDownloadList.Rows)
                    {
                        oRow.Cells[0].Value = Convert.ToString(oRow.Cells["Id"].Value) == oVD.Id;
                    }
                    Method(oForm, "btnRemove_Click", oForm, EventArgs.Empty);
                    oRestarted = NewMainForm();
                    Assert.False(TaskRunner.IsRegistered(sTaskName));
                    Assert.False(ScheduleInRegistry(sScheduleId));
                }
                finally
                {
                    oForm?.Dispose();
                    oRestarted?.Dispose();
                }
            }
        }

        private static frmMain NewMainForm()
        {
            // frmMain fills this static list in its constructor, as once per process.
            Program.oScheduleTypeDict.Clear();
            frmMain oForm = new frmMain();
            IntPtr hHandle = oForm.Handle;
            return oForm;
        }

        private static bool ScheduleInRegistry(string sScheduleId)
        {
            using (RegistryKey oKey = Registry.CurrentUser.OpenSubKey("Software\\" + Program.sRegistrySubLocation + "\\VideoSchedule"))
            {
                return oKey != null && oKey.GetValue(sScheduleId) != null;
            }
        }

        /// <summary>
        /// Answers the program's message boxes (e.g. that the Task Scheduler service is not running,
        /// which is always so under Mono) by closing them.
        /// </summary>
        private static System.Windows.Forms.Timer CloseModalDialogs()
        {
            System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 100 };
            oTimer.Tick += (s, e) =>
            {
                foreach (Form oOpen in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    oOpen.Close();
                }
            };
            oTimer.Start();
            return oTimer;
        }

        private static bool WaitFor(Func<bool> oCondition, int nSeconds)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(nSeconds);
            while (!oCondition() && DateTime.Now < dtEnd)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return oCondition();
        }

        private static T Field<T>(object oObject, string sName)
        {
            return (T)oObject.GetType().GetField(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(oObject);
        }

        private static object Method(object oObject, string sName, params object[] oArgs)
        {
            return oObject.GetType().GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(oObject, oArgs);
        }
    }
}
