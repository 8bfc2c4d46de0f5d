/*
 * Hosts a FileWatcherController as a Windows service. The constructor logs unhandled app-domain
 * exceptions as fatal, OnStart runs the controller's Start on a thread-pool task, and OnStop calls
 * Stop.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading.Tasks;

using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.FileWatcher.Service
{
	public class FileWatcherService : ServiceBase
	{
		#region Constructors and Destructors

		public FileWatcherService()
		{
			this.InitializeComponent();
			AppDomain.CurrentDomain.UnhandledException +=
				UnhandledException;

			this.controller = new FileWatcherController();
		}

		#endregion
		#region Methods

		protected override void OnStart(string[] args)
		{
			Task controllerStart = Task.Run(() =>
			{
				this.controller.Start();
			});

			// Polls every second and asks the service control manager for 2000 ms more each time,
			// so a slow Start is not taken as a hang; a failed Start rethrows here.
			while (!controllerStart.Wait(1000))
			{
				this.RequestAdditionalTime(Timeout);
			}
		}

		protected override void OnStop()
		{
			this.controller.Stop();
		}

		private static void UnhandledException(object sender,
			UnhandledExceptionEventArgs e)
		{
			// ExceptionObject need not be an Exception, so other objects are logged by their
			// string form.
			var ex = e.ExceptionObject as Exception;

			if (ex != null)
			{
				WinNccLogger.WriteFatal(ex, ModuleName);
			}
			else
			{
				WinNccLogger.WriteFatal(
					e.ExceptionObject.ToString(),
					ModuleName);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.ServiceName = "FileWatcherService";
		}

		#endregion
		#region Fields

		private const string ModuleName = "FileWatcher";

		private const int Timeout = 2000;

		private readonly FileWatcherController controller;

		private IContainer components;

		#endregion
	}
}
