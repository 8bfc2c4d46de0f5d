/*
 * Registers the file watcher as a Windows service when installed: RunInstaller exposes this class
 * to installer tools, and InitializeComponent adds a LocalSystem process installer plus an
 * automatically started service installer.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Lantevan.WinNcc.FileWatcher.Service
{
	/// <summary>
	/// RunInstaller(true) lets the install utility find and run this installer.
	/// </summary>
	[RunInstaller(true)]
	public class FileWatcherInstaller : Installer
	{
		#region Constructors and Destructors

		public FileWatcherInstaller()
		{
			this.InitializeComponent();
		}

		#endregion
		#region Destructors

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion
		#region Methods

		private void InitializeComponent()
		{
			this.serviceProcessInstaller1 = new ServiceProcessInstaller();
			this.serviceInstaller = new ServiceInstaller();

			// 
			// serviveProcessInstaller1
			// 
			this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
			this.serviceProcessInstaller1.Password = null;
			this.serviceProcessInstaller1.Username = null;

			// 
			// serviceInstaller
			// 
			this.serviceInstaller.DisplayName = "NCC File watcher";
			this.serviceInstaller.ServiceName = "NccFileWatcherService";
			this.serviceInstaller.StartType = ServiceStartMode.Automatic;

			// 
			// FileWatcherInstaller
			// 
			this.Installers.AddRange(
				new Installer[]
				{
					this.serviceProcessInstaller1,
					this.serviceInstaller
				});
		}

		#endregion
		#region Fields

		private IContainer components;

		private ServiceProcessInstaller serviceProcessInstaller1;

		private ServiceInstaller serviceInstaller;

		#endregion
	}
}
