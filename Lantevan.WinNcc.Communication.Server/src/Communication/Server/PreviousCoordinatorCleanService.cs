using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Служба, удаляющая устаревшие записи о предыдущих координаторах узлов.
	/// </summary>
	public class PreviousCoordinatorCleanService : MonitoringService
	{
		#region Константы

		/// <summary>
		/// Время в часах, в течение которого запись о предыдущем координаторе сохраняется.
		/// </summary>
		private const int DelayInHours = 1;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр класса <see cref="PreviousCoordinatorCleanService"/>
		/// </summary>
		/// <param name="pollPeriod">Период опроса</param>
		/// <param name="terminationTimeout">Тайм-аут завершения</param>
		public PreviousCoordinatorCleanService(int pollPeriod, int terminationTimeout)
			: base(pollPeriod, terminationTimeout)
		{
		}

		#endregion

		#region Методы

		protected override void OnMonitoring()
		{
			using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
			{
				repository.CleanPreviousCoordinators(DelayInHours);
			}
		}

		#endregion
	}
}
