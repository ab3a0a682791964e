/*
 * Stand-in for System.ServiceProcess.ServiceController outside Windows, with only the members the
 * configuration program calls; the service manager itself is in Services.cs.
 */
using System;
using System.Linq;
using ServiceManager;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
    }

    public class ServiceController
    {
        private ServiceControllerStatus? status;
        // mono-service reports no pending states: Start waits until the service runs, and after
        // this controller's Stop the service is StopPending until its process has ended.
        private bool stopRequested;

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public static ServiceController[] GetServices() =>
            Services.Load().Select(e => new ServiceController(e.Name)).ToArray();

        /// <summary>Read once and kept until Refresh, as in Windows.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                if (status == null)
                    status = Query(Services.Get(ServiceName));
                return status.Value;
            }
        }

        public void Refresh()
        {
            status = null;
        }

        public void Start()
        {
            Services.Start(Services.Get(ServiceName));
            stopRequested = false;
            status = null;
        }

        public void Stop()
        {
            Services.Stop(Services.Get(ServiceName));
            stopRequested = true;
            status = null;
        }

        private ServiceControllerStatus Query(ServiceEntry entry)
        {
            if (Services.RunningProcessId(entry) == 0)
                return ServiceControllerStatus.Stopped;
            return stopRequested ? ServiceControllerStatus.StopPending : ServiceControllerStatus.Running;
        }
    }
}
