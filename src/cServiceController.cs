using System;
using System.ServiceProcess;

namespace VideoGrabber
{
    /// <summary>
    /// The state of a Windows service, with the values of ServiceControllerStatus.
    /// </summary>
    public enum ServiceState
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>
    /// Reads and starts Windows services through System.ServiceProcess.ServiceController. Errors
    /// (a missing service, no rights, or Mono, which has no service control) reach the caller.
    /// </summary>
    public class cServiceController
    {
        public static ServiceState GetServiceStatus(string sServiceName)
        {
            using (ServiceController oSc = new ServiceController(sServiceName))
            {
                return (ServiceState)oSc.Status;
            }
        }

        /// <summary>
        /// Starts the service and waits up to 30 seconds for it to run.
        /// </summary>
        public static void StartService(string sServiceName)
        {
            using (ServiceController oSc = new ServiceController(sServiceName))
            {
                oSc.Start();
                oSc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
        }
    }
}
