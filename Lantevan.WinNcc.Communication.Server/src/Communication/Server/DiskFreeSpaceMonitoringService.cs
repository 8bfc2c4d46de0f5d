using System;
using System.IO;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Служба, отслеживающая свободное место на диске каталога сервера.
	/// </summary>
	public class DiskFreeSpaceMonitoringService : MonitoringService
	{
		#region Поля

		private readonly long minimumFreeSpace;
		private bool isDiskFull;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр класса <see cref="DiskFreeSpaceMonitoringService"/>
		/// </summary>
		/// <param name="pollPeriod">Период опроса</param>
		/// <param name="minimumFreeSpace">Наименьший допустимый объем свободного места, КБ</param>
		public DiskFreeSpaceMonitoringService(int pollPeriod, int minimumFreeSpace)
			: base(pollPeriod, DefaultTerminationTimeout)
		{
			this.minimumFreeSpace = minimumFreeSpace * 1024L;
		}

		#endregion

		#region События

		/// <summary>
		/// Возникает, когда свободного места на диске меньше допустимого.
		/// </summary>
		public event Action OnDiskFull;

		#endregion

		#region Методы

		protected override void OnMonitoring()
		{
			// Об окончании места сообщается один раз: подписчик останавливает сервер.
			if (isDiskFull)
				return;

			var drive = new DriveInfo(Path.GetPathRoot(FileSystemHelper.ExecutingAsemblyPath));
			if (drive.AvailableFreeSpace >= minimumFreeSpace)
				return;

			isDiskFull = true;
			WinNccLogger.WriteFatal(
				string.Format("На диске {0} осталось {1} байт свободного места, сервер будет остановлен.", drive.Name, drive.AvailableFreeSpace),
				WinNccCategory.Infrastructure);

			var handler = OnDiskFull;
			if (handler != null)
			{
				handler();
			}
		}

		#endregion
	}
}
