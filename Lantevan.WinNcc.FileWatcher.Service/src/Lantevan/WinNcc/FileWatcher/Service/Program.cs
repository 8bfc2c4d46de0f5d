using System.ServiceProcess;

namespace Lantevan.WinNcc.FileWatcher.Service
{
	/// <summary>
	/// Точка входа службы: служба запускается диспетчером служб (в Mono - mono-service).
	/// </summary>
	internal static class Program
	{
		private static void Main()
		{
			ServiceBase.Run(new FileWatcherService());
		}
	}
}
