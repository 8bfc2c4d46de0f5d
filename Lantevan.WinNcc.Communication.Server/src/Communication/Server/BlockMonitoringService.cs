using System;
using System.Data.EntityClient;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Служба, отслеживающая блокировку БД, которую устанавливают внешние программы
	/// (резервное копирование, восстановление, УКЦ), и оповещающая о ней клиентов.
	/// </summary>
	public class BlockMonitoringService : MonitoringService
	{
		#region Поля

		private readonly IEventPublisher eventPublisher;
		private readonly ServerLockWrapper serverLockWrapper;
		private InternalLockState lastState = InternalLockState.None;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр класса <see cref="BlockMonitoringService"/>
		/// </summary>
		/// <param name="eventPublisher">Публикатор событий</param>
		/// <param name="connectionString">Строка подключения к БД журналов (формат Entity Framework)</param>
		/// <param name="pollPeriod">Период опроса</param>
		/// <param name="terminationTimeout">Тайм-аут завершения</param>
		public BlockMonitoringService(IEventPublisher eventPublisher, string connectionString, int pollPeriod, int terminationTimeout)
			: base(pollPeriod, terminationTimeout)
		{
			this.eventPublisher = eventPublisher;
			serverLockWrapper = new ServerLockWrapper(new EntityConnectionStringBuilder(connectionString).ProviderConnectionString);
		}

		#endregion

		#region Методы

		/// <summary>
		/// Получить тип оповещения о смене состояния блокировки БД.
		/// </summary>
		/// <param name="previousState">Предыдущее состояние блокировки.</param>
		/// <param name="currentState">Текущее состояние блокировки.</param>
		/// <returns>Тип оповещения; null, если оповещать не нужно.</returns>
		public static BlockOperationType? GetBlockOperationType(InternalLockState previousState, InternalLockState currentState)
		{
			if (previousState == currentState)
				return null;

			switch (currentState)
			{
				case InternalLockState.Backuping:
					return BlockOperationType.BackupingStarted;
				case InternalLockState.Restoring:
					return BlockOperationType.RestoringStarted;
				case InternalLockState.KcaModifyData:
					return BlockOperationType.KcaModifyData;
			}

			// Блокировки, которые ставит сам сервер, оповещаются службой состояния сервера.
			switch (previousState)
			{
				case InternalLockState.Backuping:
					return BlockOperationType.BackupingCompleted;
				case InternalLockState.Restoring:
					return BlockOperationType.RestoringCompleted;
				case InternalLockState.KcaModifyData:
					return BlockOperationType.KcaModifyCompleted;
				default:
					return null;
			}
		}

		protected override void OnMonitoring()
		{
			var currentState = serverLockWrapper.ReadCurrentState().Item1;
			var blockOperationType = GetBlockOperationType(lastState, currentState);
			lastState = currentState;

			if (blockOperationType.HasValue)
			{
				new BlockOperationNotifier(eventPublisher, Guid.Empty, Guid.Empty).NotifyAboutBlockOperation(blockOperationType.Value);
			}
		}

		#endregion
	}
}
