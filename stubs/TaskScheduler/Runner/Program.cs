// Stands in for the Windows Task Scheduler service process: every 30 seconds it runs the
// registered tasks whose trigger time has come (TaskRunner in the TaskScheduler stand-in).
using System;
using System.Threading;
using Microsoft.Win32.TaskScheduler;

namespace TaskSchedulerRunner
{
    internal static class Program
    {
        private static void Main()
        {
            while (true)
            {
                try
                {
                    TaskRunner.RunDueTasks(DateTime.Now);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
                Thread.Sleep(30000);
            }
        }
    }
}
