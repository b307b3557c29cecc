// Part of the stand-in for the Windows Task Scheduler service (see TaskService.cs): the service's
// own work of running, once, each registered task whose trigger time has come. Runner/ wraps it in
// a small console program that checks every 30 seconds, as the service would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public static class TaskRunner
    {
        public static bool IsRegistered(string sName)
        {
            lock (TaskStore.oLock)
            {
                return TaskStore.Find(TaskStore.Load(), sName) != null;
            }
        }

        /// <summary>
        /// Starts the action of every task that is due at dtNow; returns how many tasks ran.
        /// </summary>
        public static int RunDueTasks(DateTime dtNow)
        {
            return RunDueTasks(dtNow, StartAction);
        }

        /// <summary>
        /// Hands the action of every task due at dtNow (name, action) to oRun. A task runs once per
        /// trigger time: the time it ran for is kept with the task, and only a later one runs it again.
        /// </summary>
        public static int RunDueTasks(DateTime dtNow, Action<string, ExecAction> oRun)
        {
            List<KeyValuePair<string, ExecAction>> lstDue = new List<KeyValuePair<string, ExecAction>>();
            lock (TaskStore.oLock)
            {
                XElement xRoot = TaskStore.Load();
                foreach (XElement xTask in xRoot.Elements("Task"))
                {
                    DateTime? dtDue = null;
                    foreach (XElement xTrigger in xTask.Elements("Trigger"))
                    {
                        DateTime? dtTriggerDue = TaskStore.TriggerFromXml(xTrigger).LastTimeDue(dtNow);
                        if (dtTriggerDue != null && (dtDue == null || dtTriggerDue > dtDue))
                        {
                            dtDue = dtTriggerDue;
                        }
                    }
                    XAttribute xLastRun = xTask.Attribute("LastRun");
                    if (dtDue == null || (xLastRun != null && dtDue.Value.Ticks <= (long)xLastRun))
                    {
                        continue;
                    }
                    xTask.SetAttributeValue("LastRun", dtDue.Value.Ticks);
                    foreach (XElement xExec in xTask.Elements("Exec"))
                    {
                        lstDue.Add(new KeyValuePair<string, ExecAction>((string)xTask.Attribute("Name"),
                            new ExecAction((string)xExec.Attribute("Path"), (string)xExec.Attribute("Arguments"), (string)xExec.Attribute("WorkingDirectory"))));
                    }
                }
                if (lstDue.Count > 0)
                {
                    TaskStore.Save(xRoot);
                }
            }
            foreach (KeyValuePair<string, ExecAction> oDue in lstDue)
            {
                oRun(oDue.Key, oDue.Value);
            }
            return lstDue.Count;
        }

        /// <summary>
        /// Starts the program with its arguments; under Mono a .exe is started through mono.
        /// </summary>
        public static void StartAction(string sName, ExecAction oAction)
        {
            ProcessStartInfo oInfo = new ProcessStartInfo(oAction.Path, oAction.Arguments);
            if (Type.GetType("Mono.Runtime") != null && oAction.Path.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                oInfo = new ProcessStartInfo("mono", "\"" + oAction.Path + "\" " + oAction.Arguments);
            }
            if (!string.IsNullOrEmpty(oAction.WorkingDirectory))
            {
                oInfo.WorkingDirectory = oAction.WorkingDirectory;
            }
            oInfo.UseShellExecute = false;
            Process.Start(oInfo);
        }
    }
}
