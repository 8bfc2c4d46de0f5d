/*
 * Runs a derived class's OnMonitoring over and over on a thread-pool timer, one run at a time. Run
 * arms the timer once. Each tick calls OnMonitoring and then re-arms the timer, so the wait of
 * pollPeriod counts from the end of the previous run. Dispose waits up to terminationTimeout for a
 * running tick to finish, then disposes the timer and calls OnDispose. A ReaderWriterLockSlim,
 * used only in write mode, guards isStarted, isDisposed and every timer change across Run, Dispose
 * and the tick.
 */
using System;
using System.Threading;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Базовый класс сервисов, реализующих мониторинг состояния объектов сервера
	/// </summary>
	public abstract class MonitoringService : IDisposable
	{
		#region Константы

		/// <summary>
		/// Derived classes build their timeouts on this value; JournalCleanerService defaults to
		/// 10000 + 40000 = 50000 ms.
		/// </summary>
		protected const int DefaultTerminationTimeout = 10000;

		#endregion

		#region Поля

		/// <summary>
		/// Starts signalled, so Dispose does not wait when no tick has run; a tick resets it while
		/// OnMonitoring runs and sets it again afterwards.
		/// </summary>
		private readonly AutoResetEvent terminateEvent = new AutoResetEvent(true);
		private readonly int pollPeriod;
		private readonly int terminationTimeout;
		private readonly Timer timer;
		private readonly ReaderWriterLockSlim timerSyncObject = new ReaderWriterLockSlim();
		private volatile bool isDisposed;
		private bool isStarted;
		
		/// <summary>
		/// Объект сервиса состояний серверв
		/// </summary>
		protected readonly IServerStateService ServerStateService;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр класса <see cref="MonitoringService"/>
		/// </summary>
		/// <param name="pollPeriod">Период опроса</param>
		/// <param name="terminationTimeout">Тайм-аут завершения</param>
		protected MonitoringService(int pollPeriod, int terminationTimeout)
		{
			ServerStateService = ServiceLocator.Current.Resolve<IServerStateService>();

			// Created with both due time and period infinite, so nothing fires until Run arms it.
			timer = new Timer(OnTimerTicked, null, Timeout.Infinite, Timeout.Infinite);
			this.pollPeriod = pollPeriod;
			this.terminationTimeout = terminationTimeout;
		}

		#endregion

		#region Методы

		/// <summary>
		/// Запускает мониторинг
		/// </summary>
		public virtual void Run()
		{
			if (!LockHelper.TryGetWriteLock(timerSyncObject, 5000))
				return;

			try
			{
				// A second Run leaves the schedule alone, so a running service does not get a
				// second pending tick.
				if (isStarted)
					return;

				// One-shot arming with no period; with a 60000 ms poll and a 5 s run, the next
				// start comes about 65 s after the previous one.
				timer.Change(pollPeriod, Timeout.Infinite);
				isStarted = true;
			}
			finally
			{
				timerSyncObject.ExitWriteLock();
			}
		}

		public void Dispose()
		{
			if (!LockHelper.TryGetWriteLock(timerSyncObject, 5000))
				return;

			try
			{
				// Waits while holding the write lock, so a tick that is finishing cannot re-arm
				// the timer until the timer is disposed and isDisposed is set.
				if (!terminateEvent.WaitOne(terminationTimeout))
					WinNccLogger.WriteError("Не удалось дождаться завершения обработки в MonitoringService ", WinNccCategory.Infrastructure);

				timer.Dispose();
				isDisposed = true;

				OnDispose();

				WinNccLogger.WriteTrace("MonitoringService disposed.", WinNccCategory.Infrastructure);
			}
			finally
			{
				timerSyncObject.ExitWriteLock();
			}
		}

		protected virtual void OnDispose()
		{
		}

		protected abstract void OnMonitoring();

		private void OnTimerTicked(object stateInfo)
		{
			terminateEvent.Reset();

			try
			{
				OnMonitoring();
			}
			catch (Exception exception)
			{
				// The exception is logged here so that the finally block still reaches the
				// re-arming step.
				WinNccLogger.WriteError(exception, "Ошибка при выполнении метода мониторинга", WinNccCategory.Infrastructure);
			}
			finally
			{
				terminateEvent.Set();

				// If LockHelper reports that the write lock was not taken, this tick does not
				// re-arm the one-shot timer and no further tick is scheduled.
				if (LockHelper.TryGetWriteLock(timerSyncObject, 5000))
				{
					try
					{
						if (!isDisposed)
							timer.Change(pollPeriod, Timeout.Infinite);
					}
					finally
					{
						timerSyncObject.ExitWriteLock();
					}
				}
			}
		}

		#endregion
	}
}
