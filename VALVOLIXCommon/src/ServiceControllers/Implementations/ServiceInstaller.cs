using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using VALVOLIX.Common.ServiceControllers.Enums;
using VALVOLIX.Common.ServiceControllers.Utils;

namespace VALVOLIX.Common.ServiceControllers.Implementations
{
    /// <summary>
    /// Установка, запуск, остановка и удаление служб через диспетчер служб.
    /// </summary>
    public static class ServiceInstaller
    {
        /// <summary>
        /// How long a start or stop is waited for before the state is left as it is.
        /// </summary>
        private static readonly TimeSpan PendingTimeout = TimeSpan.FromSeconds(30);

        public static bool ServiceIsInstalled(string serviceName)
        {
            // Any failure to open the service, not only its absence, counts as not installed.
            return WithService(serviceName, ServiceAccessRights.QueryStatus, service => service != IntPtr.Zero);
        }

        /// <summary>
        /// NotFound when no service of that name is installed.
        /// </summary>
        public static ServiceState GetServiceStatus(string serviceName)
        {
            return WithService(serviceName, ServiceAccessRights.QueryStatus,
                service => service == IntPtr.Zero ? ServiceState.NotFound : QueryState(service));
        }

        public static void StartService(string serviceName, params string[] args)
        {
            WithService(serviceName, ServiceAccessRights.QueryStatus | ServiceAccessRights.Start, service =>
            {
                // Existing throws ApplicationException for a missing service before StartService
                // is called.
                if (!NativeMethods.StartService(Existing(service, serviceName), args.Length, args))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Could not start service " + serviceName);
                }
                // The wait result is discarded by the caller, so a start still pending after the
                // timeout raises no error.
                return WaitWhile(service, ServiceState.StartPending);
            });
        }

        public static void StopService(string serviceName)
        {
            WithService(serviceName, ServiceAccessRights.QueryStatus | ServiceAccessRights.Stop, service =>
            {
                var status = new NativeMethods.ServiceStatus();
                if (!NativeMethods.ControlService(Existing(service, serviceName), ServiceControl.Stop, status))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Could not stop service " + serviceName);
                }
                return WaitWhile(service, ServiceState.StopPending);
            });
        }

        public static void Install(string serviceName, string displayName, string exePath)
        {
            var scManager = OpenScManager(ScmAccessRights.Connect | ScmAccessRights.CreateService);
            try
            {
                // Own-process service with automatic start; a null account makes it run as
                // LocalSystem.
                var service = NativeMethods.CreateService(scManager, serviceName, displayName, ServiceAccessRights.AllAccess,
                    NativeMethods.ServiceWin32OwnProcess, ServiceBootFlag.AutoStart, ServiceError.Normal, exePath,
                    null, IntPtr.Zero, null, null, null);
                if (service == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Could not install service " + serviceName);
                }
                // The new handle is closed right away, since only the creation is needed.
                NativeMethods.CloseServiceHandle(service);
            }
            finally
            {
                // The manager handle is closed even when creation throws.
                NativeMethods.CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Stops the service when it runs, then deletes it.
        /// </summary>
        public static void Uninstall(string serviceName)
        {
            WithService(serviceName, ServiceAccessRights.AllAccess, service =>
            {
                Existing(service, serviceName);
                // A failed stop request is not checked; deletion is still attempted, and Windows
                // removes a marked service only once it has stopped and its handles are closed.
                if (QueryState(service) != ServiceState.Stopped)
                {
                    NativeMethods.ControlService(service, ServiceControl.Stop, new NativeMethods.ServiceStatus());
                    WaitWhile(service, ServiceState.StopPending);
                }
                if (!NativeMethods.DeleteService(service))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "Could not uninstall service " + serviceName);
                }
                return true;
            });
        }

        private static IntPtr OpenScManager(ScmAccessRights rights)
        {
            var scManager = NativeMethods.OpenSCManager(null, null, rights);
            if (scManager == IntPtr.Zero)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), "Could not connect to service control manager.");
            }
            return scManager;
        }

        /// <summary>
        /// Runs action on the opened service (IntPtr.Zero when it is absent) and closes both handles.
        /// </summary>
        private static T WithService<T>(string serviceName, ServiceAccessRights rights, Func<IntPtr, T> action)
        {
            // Only the manager open throws; a failed service open passes IntPtr.Zero on to the
            // action.
            var scManager = OpenScManager(ScmAccessRights.Connect);
            var service = NativeMethods.OpenService(scManager, serviceName, rights);
            try
            {
                return action(service);
            }
            finally
            {
                // A zero handle is never closed.
                if (service != IntPtr.Zero) NativeMethods.CloseServiceHandle(service);
                NativeMethods.CloseServiceHandle(scManager);
            }
        }

        private static IntPtr Existing(IntPtr service, string serviceName)
        {
            if (service == IntPtr.Zero)
            {
                throw new ApplicationException("Service not installed: " + serviceName);
            }
            return service;
        }

        private static ServiceState QueryState(IntPtr service)
        {
            var status = new NativeMethods.ServiceStatus();
            // A failed query reports Unknown, which also ends any wait loop.
            return NativeMethods.QueryServiceStatus(service, status) ? status.CurrentState : ServiceState.Unknown;
        }

        private static bool WaitWhile(IntPtr service, ServiceState pendingState)
        {
            // Polls every 250 ms for up to 30 seconds, about 120 queries.
            var deadline = DateTime.Now + PendingTimeout;
            while (QueryState(service) == pendingState && DateTime.Now < deadline)
            {
                Thread.Sleep(250);
            }
            // The state is queried once more after the loop, so true means the state left
            // pendingState before or at the deadline.
            return QueryState(service) != pendingState;
        }
    }
}
