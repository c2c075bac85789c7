using System;
using System.Runtime.InteropServices;
using VALVOLIX.Common.ServiceControllers.Enums;

namespace VALVOLIX.Common.ServiceControllers.Utils
{
    /// <summary>
    /// Вызовы диспетчера служб advapi32, которыми пользуется ServiceInstaller.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Service type passed to CreateService: the service runs in a process of its own.
        /// </summary>
        public const int ServiceWin32OwnProcess = 0x00000010;

        /// <summary>
        /// Fields match SERVICE_STATUS in order and size, and sequential layout keeps them where
        /// the API writes. It is a class rather than a struct, so an [Out] argument passes a
        /// pointer and the caller's own instance is filled in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ServiceStatus
        {
            public int ServiceType;
            public ServiceState CurrentState;
            public int ControlsAccepted;
            public int Win32ExitCode;
            public int ServiceSpecificExitCode;
            public int CheckPoint;
            public int WaitHint;
        }

        /// <summary>
        /// CharSet.Ansi binds the A entry points, so machine, service and path strings go through
        /// the ANSI code page. A zero handle means failure, and SetLastError keeps the code for
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr OpenSCManager(string machineName, string databaseName, ScmAccessRights desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr OpenService(IntPtr scManager, string serviceName, ServiceAccessRights desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern IntPtr CreateService(IntPtr scManager, string serviceName, string displayName,
            ServiceAccessRights desiredAccess, int serviceType, ServiceBootFlag startType, ServiceError errorControl,
            string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeleteService(IntPtr service);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool QueryServiceStatus(IntPtr service, [Out] ServiceStatus serviceStatus);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool StartService(IntPtr service, int numServiceArgs, string[] serviceArgs);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ControlService(IntPtr service, ServiceControl control, [Out] ServiceStatus serviceStatus);

        /// <summary>
        /// Every non-zero handle from OpenSCManager, OpenService or CreateService must be passed
        /// here once.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseServiceHandle(IntPtr handle);
    }
}
