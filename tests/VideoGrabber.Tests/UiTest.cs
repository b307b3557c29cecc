using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The window tests share Program's settings and one message loop, so the classes run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoGrabber.Tests
{
    /// <summary>
    /// What the window tests share: the program's registry key and download folder moved to
    /// their own, the main window made as Program.Main makes it, waiting while the window's
    /// messages are pumped, and the message boxes it shows answered and read.
    /// </summary>
    internal static class UiTest
    {
        public static void InTestRegistry(Action<string> oTest)
        {
            string sOldSub = Program.sRegistrySubLocation;
            string sOldLocation = Program.sLocation;
            frmMain oOldMain = Program.oFrmMain;
            string sFolder = Path.Combine(Path.GetTempPath(), "vgtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            Program.sRegistrySubLocation = "VideoGrabberTests\\" + Guid.NewGuid().ToString("N");
            Program.sLocation = sFolder;
            Program.bRegistered = false;
            try
            {
                oTest(sFolder);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Program.sRegistryLocation, false);
                Program.sRegistrySubLocation = sOldSub;
                Program.sLocation = sOldLocation;
                Program.oFrmMain = oOldMain;
                Program.bRegistered = false;
            }
        }

        public static frmMain NewMainForm()
        {
            // frmMain fills this static list in its constructor, once per process in the program.
            Program.oScheduleTypeDict.Clear();
            frmMain oForm = new frmMain();
            oForm.Show();
            return oForm;
        }

        public static T Field<T>(object oObject, string sName)
        {
            return (T)oObject.GetType().GetField(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(oObject);
        }

        public static object Call(object oObject, string sName, params object[] oArgs)
        {
            return oObject.GetType().GetMethod(sName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, oArgs.Select(a => a.GetType()).ToArray(), null).Invoke(oObject, oArgs);
        }

        public static bool WaitFor(Func<bool> oCondition, int nTimeoutMs = 30000)
        {
            DateTime dtEnd = DateTime.Now.AddMilliseconds(nTimeoutMs);
            while (!oCondition())
            {
                if (DateTime.Now > dtEnd)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs oAction and closes every message box it shows, returning their texts. Mono's
        /// message box keeps its text in msgbox_text.
        /// </summary>
        public static List<string> AnswerMessageBoxes(Action oAction)
        {
            List<string> lstShown = new List<string>();
            using (System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                oTimer.Tick += (s, e) =>
                {
                    foreach (Form oBox in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        lstShown.Add((string)oBox.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oBox));
                        oBox.Close();
                    }
                };
                oTimer.Start();
                oAction();
                oTimer.Stop();
            }
            return lstShown;
        }
    }
}
