// Stand-in for the Windows Task Scheduler service as VideoGrabber reaches it through the NuGet
// package TaskScheduler (namespace Microsoft.Win32.TaskScheduler, a COM wrapper; this machine has
// no such service). It has only the members VideoGrabber calls. Registered tasks (name, triggers,
// action) are kept in TaskScheduler/tasks.xml in the user's local data folder; DeleteTask removes
// one. TaskRunner (TaskRunner.cs) does the service's part: a task whose trigger time has come runs
// its ExecAction (program and arguments) once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    /// <summary>
    /// Only three of the library's trigger types are defined here, so CreateTrigger can build no
    /// other kind.
    /// </summary>
    public enum TaskTriggerType
    {
        Time,
        Daily,
        Weekly
    }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>
    /// This TaskService holds no connection and has no Dispose. The library's class connects to the
    /// Task Scheduler service when created and is disposable.
    /// </summary>
    public class TaskService
    {
        private readonly TaskFolder oRootFolder = new TaskFolder();

        public TaskFolder RootFolder
        {
            get { return oRootFolder; }
        }

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }
    }

    public class TaskFolder
    {
        /// <summary>
        /// Keeps the task under this name, replacing one registered before under the same name.
        /// </summary>
        public void RegisterTaskDefinition(string sName, TaskDefinition oTask)
        {
            // Here nothing is returned, whereas the library returns the registered Task. As in the
            // library, a task with the same name is replaced.
            lock (TaskStore.oLock)
            {
                XElement xRoot = TaskStore.Load();
                XElement xOld = TaskStore.Find(xRoot, sName);
                if (xOld != null)
                {
                    xOld.Remove();
                }
                xRoot.Add(TaskStore.ToXml(sName, oTask));
                TaskStore.Save(xRoot);
            }
        }

        /// <summary>
        /// A name that is not registered is silently ignored here. The library's DeleteTask throws
        /// by default when the task does not exist.
        /// </summary>
        public void DeleteTask(string sName)
        {
            lock (TaskStore.oLock)
            {
                XElement xRoot = TaskStore.Load();
                XElement xTask = TaskStore.Find(xRoot, sName);
                if (xTask != null)
                {
                    xTask.Remove();
                    TaskStore.Save(xRoot);
                }
            }
        }
    }

    public class TaskDefinition
    {
        private readonly RegistrationInfo oRegistrationInfo = new RegistrationInfo();
        private readonly TaskSettings oSettings = new TaskSettings();
        private readonly List<Trigger> lstTriggers = new List<Trigger>();
        private readonly List<ExecAction> lstActions = new List<ExecAction>();

        public RegistrationInfo RegistrationInfo
        {
            get { return oRegistrationInfo; }
        }

        public TaskSettings Settings
        {
            get { return oSettings; }
        }

        public List<Trigger> Triggers
        {
            get { return lstTriggers; }
        }

        public List<ExecAction> Actions
        {
            get { return lstActions; }
        }
    }

    public class RegistrationInfo
    {
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public class TaskSettings
    {
        public bool DisallowStartIfOnBatteries { get; set; }
    }

    public class ExecAction
    {
        public ExecAction(string sPath, string sArguments, string sWorkingDirectory)
        {
            Path = sPath;
            Arguments = sArguments;
            WorkingDirectory = sWorkingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public abstract class Trigger
    {
        public DateTime StartBoundary { get; set; }

        public static Trigger CreateTrigger(TaskTriggerType eType)
        {
            switch (eType)
            {
                case TaskTriggerType.Daily:
                    return new DailyTrigger();
                case TaskTriggerType.Weekly:
                    return new WeeklyTrigger();
                default:
                    return new TimeTrigger();
            }
        }

        /// <summary>
        /// The latest time at or before dtNow at which this trigger fires, or null if none.
        /// </summary>
        internal abstract DateTime? LastTimeDue(DateTime dtNow);
    }

    /// <summary>
    /// Fires once, at StartBoundary.
    /// </summary>
    public class TimeTrigger : Trigger
    {
        internal override DateTime? LastTimeDue(DateTime dtNow)
        {
            return StartBoundary <= dtNow ? StartBoundary : (DateTime?)null;
        }
    }

    /// <summary>
    /// Fires at StartBoundary and every DaysInterval days after it.
    /// </summary>
    public class DailyTrigger : Trigger
    {
        public int DaysInterval { get; set; } = 1;

        internal override DateTime? LastTimeDue(DateTime dtNow)
        {
            if (StartBoundary > dtNow)
            {
                return null;
            }
            int nInterval = Math.Max(1, DaysInterval);
            int nDays = (int)Math.Floor((dtNow - StartBoundary).TotalDays);
            return StartBoundary.AddDays(nDays - nDays % nInterval);
        }
    }

    /// <summary>
    /// Fires at the time of day of StartBoundary on the days in DaysOfWeek, every WeeksInterval
    /// weeks counted from StartBoundary's week.
    /// </summary>
    public class WeeklyTrigger : Trigger
    {
        public DaysOfTheWeek DaysOfWeek { get; set; }
        public int WeeksInterval { get; set; } = 1;

        internal override DateTime? LastTimeDue(DateTime dtNow)
        {
            int nInterval = Math.Max(1, WeeksInterval);
            for (int i = 0; i < 7 * nInterval + 1; i++)
            {
                DateTime dtDay = dtNow.Date.AddDays(-i) + StartBoundary.TimeOfDay;
                if (dtDay < StartBoundary)
                {
                    break;
                }
                if (dtDay <= dtNow && ((int)DaysOfWeek & (1 << (int)dtDay.DayOfWeek)) != 0
                    && ((dtDay.Date - StartBoundary.Date).Days / 7) % nInterval == 0)
                {
                    return dtDay;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The file that holds the registered tasks.
    /// </summary>
    internal static class TaskStore
    {
        internal static readonly object oLock = new object();

        internal static string StorePath
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler"), "tasks.xml");
            }
        }

        internal static XElement Load()
        {
            return File.Exists(StorePath) ? XElement.Load(StorePath) : new XElement("Tasks");
        }

        internal static void Save(XElement xRoot)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(StorePath));
            xRoot.Save(StorePath);
        }

        internal static XElement Find(XElement xRoot, string sName)
        {
            foreach (XElement xTask in xRoot.Elements("Task"))
            {
                if ((string)xTask.Attribute("Name") == sName)
                {
                    return xTask;
                }
            }
            return null;
        }

        internal static XElement ToXml(string sName, TaskDefinition oTask)
        {
            XElement xTask = new XElement("Task",
                new XAttribute("Name", sName),
                new XAttribute("Author", oTask.RegistrationInfo.Author ?? string.Empty),
                new XAttribute("Description", oTask.RegistrationInfo.Description ?? string.Empty));
            foreach (Trigger oTrigger in oTask.Triggers)
            {
                XElement xTrigger = new XElement("Trigger", new XAttribute("Start", oTrigger.StartBoundary.Ticks));
                if (oTrigger is DailyTrigger)
                {
                    xTrigger.Add(new XAttribute("Type", TaskTriggerType.Daily), new XAttribute("Interval", ((DailyTrigger)oTrigger).DaysInterval));
                }
                else if (oTrigger is WeeklyTrigger)
                {
                    xTrigger.Add(new XAttribute("Type", TaskTriggerType.Weekly), new XAttribute("Interval", ((WeeklyTrigger)oTrigger).WeeksInterval),
                        new XAttribute("Days", (int)((WeeklyTrigger)oTrigger).DaysOfWeek));
                }
                else
                {
                    xTrigger.Add(new XAttribute("Type", TaskTriggerType.Time));
                }
                xTask.Add(xTrigger);
            }
            foreach (ExecAction oAction in oTask.Actions)
            {
                xTask.Add(new XElement("Exec",
                    new XAttribute("Path", oAction.Path ?? string.Empty),
                    new XAttribute("Arguments", oAction.Arguments ?? string.Empty),
                    new XAttribute("WorkingDirectory", oAction.WorkingDirectory ?? string.Empty)));
            }
            return xTask;
        }

        internal static Trigger TriggerFromXml(XElement xTrigger)
        {
            TaskTriggerType eType = (TaskTriggerType)Enum.Parse(typeof(TaskTriggerType), (string)xTrigger.Attribute("Type"));
            Trigger oTrigger = Trigger.CreateTrigger(eType);
            oTrigger.StartBoundary = new DateTime((long)xTrigger.Attribute("Start"));
            if (oTrigger is DailyTrigger)
            {
                ((DailyTrigger)oTrigger).DaysInterval = (int)xTrigger.Attribute("Interval");
            }
            else if (oTrigger is WeeklyTrigger)
            {
                ((WeeklyTrigger)oTrigger).WeeksInterval = (int)xTrigger.Attribute("Interval");
                ((WeeklyTrigger)oTrigger).DaysOfWeek = (DaysOfTheWeek)(int)xTrigger.Attribute("Days");
            }
            return oTrigger;
        }
    }
}
