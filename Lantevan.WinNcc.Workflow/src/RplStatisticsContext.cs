using System;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Workflow
{
	/// <summary>
	/// Контекст обработки конверта. 
	/// Последовательно собирает в себя информацию для записи статистики. 
	/// Отвечает за сбор и запись статистики по обработке пакета РПЛ.
	/// </summary>
	/// <remarks>Для совместной сборки статистики по произвольному набору конвертов.</remarks>
	public class RplStatisticsContext : IDisposable
	{
		/// <summary>
		/// Shared by all contexts and resolved once in the static constructor. A resolution failure
		/// surfaces as TypeInitializationException on first use of the class.
		/// </summary>
		private static readonly IStatisticsController<StatisticsKeyForNccService> 
			StatisticsController;

		private readonly string envelopeFileName;

		static RplStatisticsContext()
		{
			// RplOperations is static, so every active context writes into and resets the same
			// instance.
			RplOperations = new RplProcessingOperationStatistics();

			StatisticsController = ServiceLocator.Current.Resolve<IStatisticsController<StatisticsKeyForNccService>>();
		}

		public RplStatisticsContext(string envelopeFileName)
		{
			
			// Only null is rejected; an empty file name is accepted and used as the statistics
			// key.
			if (envelopeFileName == null)
			{
				throw new ArgumentNullException("envelopeFileName");
			}

			this.envelopeFileName = envelopeFileName;
		}

		/// <summary>
		/// Статистика по операциям.
		/// </summary>
		/// <remarks>Собирается всеми активными контекстами RPL обработки.</remarks>
		public static RplProcessingOperationStatistics RplOperations { get; set; }

		#region IDisposable members

		/// <summary>
		/// Припарковать (получить статистику)
		/// </summary>
		public void Dispose()
		{
			// собрать и записать статистику
			PulseStatistics();

			// очистить, чтобы следующие конверты не записали личную статистику
			RplOperations.Reset();
		}

		#endregion

		/// <summary>
		/// Собрать статистику.
		/// </summary>
		/// <remarks>Собирает статистику только по заполненным операциям</remarks>
		private void PulseStatistics()
		{
			// Each operation writes its start key before its end key, in this fixed order of
			// operations.
			PuilseOperationStatistics(
				RplOperations.WorkstationCreation,
				StatisticsKeyForNccService.WorkstationCreationStarted,
				StatisticsKeyForNccService.WorkstationCreationCompleted);

			PuilseOperationStatistics(
				RplOperations.UserCreation,
				StatisticsKeyForNccService.UserCreationStarted,
				StatisticsKeyForNccService.UserCreationCompleted);

			PuilseOperationStatistics(
				RplOperations.UserRegistrationOnNode,
				StatisticsKeyForNccService.UserRegistrationOnNodeStarted,
				StatisticsKeyForNccService.UserRegistrationOnNodeCompleted);

			PuilseOperationStatistics(
				RplOperations.RegistrationInRoles,
				StatisticsKeyForNccService.RegistrationInRolesStarted,
				StatisticsKeyForNccService.RegistrationInRolesCompleted);

			PuilseOperationStatistics(
				RplOperations.NetworkNodeLinksCreation,
				StatisticsKeyForNccService.NetworkNodeLinksCreationStarted,
				StatisticsKeyForNccService.NetworkNodeLinksCreationCompleted);
		}

		/// <summary>
		/// Собрать статистику по интервалу операции.
		/// </summary>
		/// <param name="timeInterval"></param>
		/// <param name="startKeyPoint">Ключевая точка операции (начало).</param>
		/// <param name="endKeyPoint">Ключевая точка операции (конец).</param>
		private void PuilseOperationStatistics(
			OperationTimeInterval timeInterval,
			StatisticsKeyForNccService startKeyPoint,
			StatisticsKeyForNccService endKeyPoint)
		{
			// A missing start or end time skips only that point, so only operations that actually
			// recorded times are written.
			var startedAt = timeInterval.StartTime;
			if (startedAt != null)
			{
				StatisticsController.Pulse(envelopeFileName, startKeyPoint, timeInterval.StartTime.Value);
			}

			var finishedAt = timeInterval.EndTime;
			if (finishedAt != null)
			{
				StatisticsController.Pulse(envelopeFileName, endKeyPoint, timeInterval.EndTime.Value);
			}
		}
	}
}
