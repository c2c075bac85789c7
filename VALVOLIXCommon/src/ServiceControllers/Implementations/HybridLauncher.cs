/*
 * Runs a hosted application either as a console program or as a Windows service with the same
 * name. Console mode first stops and removes any installed service of that name. It then starts
 * the application, waits for a key press and stops it. Service mode, started from a user session,
 * installs the service for the current executable if needed and starts it unless it is already
 * running or starting. When the service control manager launches the process, the application is
 * handed to ServiceBase.Run inside a ServiceWrapper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using VALVOLIX.Common.ServiceControllers.Enums;
using VALVOLIX.Common.ServiceControllers.Utils;
using NLog;

namespace VALVOLIX.Common.ServiceControllers.Implementations
{
  public class HybridLauncher
  {
    /// <summary>
    /// This is the process name with ".vshost" removed. ServiceExePath combines it with the entry
    /// assembly's folder to build the path the service is installed with.
    /// </summary>
    private static readonly string applicationName = Process.GetCurrentProcess().ProcessName.Replace(".vshost",string.Empty);

    private static readonly string applicationPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

    private readonly Logger log = LogManager.GetLogger(typeof (HybridLauncher).ToString());

    public HybridLauncher(IHybridLaunchApplication hybridLaunchApplication)
    {
      HybridLaunchApplication = hybridLaunchApplication;
    }

    private static string ServiceExePath
    {
      get { return Path.Combine(applicationPath, applicationName + ".exe"); }
    }

    private IHybridLaunchApplication HybridLaunchApplication { get; set; }

    private string ServiceDisplayName
    {
      get { return HybridLaunchApplication.DisplayName; }
    }

    private string ServiceName
    {
      get { return HybridLaunchApplication.Name; }
    }

    public void StartAsApplication()
    {
      log.Info("Run '{0}' as application.", ServiceName);
      
      // Any failure while stopping or uninstalling the service ends the method before the
      // application is started.
      try
      {
        if (ServiceInstaller.ServiceIsInstalled(ServiceName))
        {
          log.Debug("Service '{0}' is already installed.", ServiceName);
          if (ServiceInstaller.GetServiceStatus(ServiceName) == ServiceState.Running)
          {
            log.Debug("Service '{0}' is stopping.", ServiceName);
            ServiceInstaller.StopService(ServiceName);
          }

          log.Debug("Service '{0}' is uninstalling.", ServiceName);
          ServiceInstaller.Uninstall(ServiceName);
        }
      }
      catch (Exception exception)
      {
        log.Error(exception,"Error removing service '{0}'. The application will be closed.",ServiceName);
        return;
      }

      // A failed Start only adds a message; the method still waits for a key and then calls Stop.
      if (!HybridLaunchApplication.Start())
      {
        log.Info("The application will be closed. Press any key to close.");
      }

      Console.ReadKey();
      HybridLaunchApplication.Stop();
    }

    public void StartAsService()
    {
      log.Info("Run '{0}' as service.", ServiceName);
      try
      {
        // UserInteractive is true for a launch from a user session and false when the service
        // control manager starts the process.
        if (Environment.UserInteractive)
        {
          log.Info("Run service by user.");
          if (!ServiceInstaller.ServiceIsInstalled(ServiceName))
          {
            log.Debug("Service '{0}' is not installed. Start installing and running.", ServiceName);
            ServiceInstaller.Install(ServiceName, ServiceDisplayName, ServiceExePath);

          }
          log.Debug("Service '{0}' is installed.", ServiceName);

          var serviceState = ServiceInstaller.GetServiceStatus(ServiceName);
          // StartPending counts as running, so no second start request is sent while the service
          // is still starting.
          if (serviceState == ServiceState.Running || serviceState == ServiceState.StartPending)
          {
            log.Debug("Service '{0}' is already running.", ServiceName);
            return;
          }

          log.Debug("Start running service '{0}'.", ServiceName);
          ServiceInstaller.StartService(ServiceName, new string[0]);
        }
        else
        {
          log.Info("Run service by system.");
          ServiceBase.Run(new ServiceBase[] {new ServiceWrapper(HybridLaunchApplication)});
        }
      }
      catch (Exception exception)
      {
        log.Error(exception,string.Format("Error start service '{0}'. {1}", ServiceName,exception.Message));
      }
    }
  }
}
