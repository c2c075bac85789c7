/*
 * Runs an IHybridLaunchApplication as a Windows service and writes each start and stop outcome to
 * the event log. OnStart runs Start on a new thread and returns at once, and a failed start stops
 * the service. OnStop aborts any unfinished start before calling Stop.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

namespace VALVOLIX.Common.ServiceControllers.Implementations
{
	public class ServiceWrapper : ServiceBase
	{
		private const string EventLogSource = "Lantevan";

		private IHybridLaunchApplication HybridLaunchApplication { get; }
		
		private IContainer components;
		/// <summary>
		/// Null until the first OnStart, then holds the thread running DoStart.
		/// </summary>
		private Thread startedThread;

		private readonly EventLog eventLog = new EventLog();

		public ServiceWrapper(IHybridLaunchApplication hybridLaunchApplication)
		{
			HybridLaunchApplication = hybridLaunchApplication;

			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override void OnStart(string[] args)
		{
			KillStarter();

			// Starts on a separate thread so OnStart returns before the service control manager's
			// start timeout.
			startedThread = new Thread(DoStart);
			startedThread.Start();
		}

		protected override void OnStop()
		{
			// Aborts a start still in progress before stopping the application.
			KillStarter();

			if (HybridLaunchApplication.Stop())
				eventLog.WriteEntry($"{HybridLaunchApplication.DisplayName} успешно остановлен.", EventLogEntryType.Information);
			else
				eventLog.WriteEntry($"Ошибка при остановке {HybridLaunchApplication.DisplayName}.", EventLogEntryType.Error);
		}

		private void DoStart()
		{
			if (HybridLaunchApplication.Start())
				eventLog.WriteEntry($"{HybridLaunchApplication.DisplayName} успешно запущен.", EventLogEntryType.Information);
			else
			{
				eventLog.WriteEntry($"Ошибка при запуске {HybridLaunchApplication.DisplayName}.", EventLogEntryType.Error);
				// OnStart has already returned, so the failed service asks to be stopped by its
				// own ServiceName.
				ServiceInstaller.StopService(ServiceName);
			}
		}

		private void InitializeComponent()
		{
			components = new Container();
			ServiceName = HybridLaunchApplication.Name;
			AutoLog = false;

			if (!EventLog.SourceExists(EventLogSource))
				EventLog.CreateEventSource(EventLogSource, HybridLaunchApplication.Name.Replace(" ", string.Empty));
			eventLog.Source = EventLogSource;
		}

		private void KillStarter()
		{
			// The IsAlive check skips the abort once DoStart has finished.
			if (startedThread != null && startedThread.IsAlive)
				startedThread.Abort();
		}
	}
}
