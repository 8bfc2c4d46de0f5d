/*
 * Wraps a TransactionScope and, before creating it, tries to start the MSDTC Windows service if
 * that service is stopped; callers use Complete and Dispose exactly as with the wrapped scope.
 */
using ServiceProcess = System.ServiceProcess;
using System;
using System.Transactions;

namespace Lantevan.WinNcc.Core
{
	public class TransactionScopeDecorator : IDisposable
	{
		private const string MsdtcServiceName = "MSDTC";
		private readonly TransactionScope transactionScope;

		public TransactionScopeDecorator(TransactionScopeOption transactionScopeOption, TimeSpan timeout) : this(transactionScopeOption, new TransactionOptions {Timeout = timeout})
		{
		}

		public TransactionScopeDecorator(TransactionScopeOption transactionScopeOption, TransactionOptions options)
		{
			this.ForceMSDTCServiceStart();
			this.transactionScope = new TransactionScope(transactionScopeOption, options);
		}

		/// <summary>
		/// Without options, the scope gets TransactionManager.MaximumTimeout.
		/// </summary>
		public TransactionScopeDecorator(TransactionScopeOption transactionScopeOption)
			: this(transactionScopeOption, TransactionManager.MaximumTimeout) 
		{
		}

		public void Dispose()
		{
			this.transactionScope.Dispose();
		}

		public void Complete()
		{
			this.transactionScope.Complete();
		}

		private void ForceMSDTCServiceStart()
		{
			try
			{
				var service = new ServiceProcess.ServiceController(MsdtcServiceName);
				if (service.Status == ServiceProcess.ServiceControllerStatus.Stopped)
				{
					WinNccLogger.WriteInformation("Запуск службы MSDTC", "Infrastructure");
					// Start only requests the start and returns without waiting for the service to
					// reach Running.
					service.Start();
					return;
				}

				// Other states, such as StartPending or Paused, are left alone.
				if (service.Status == ServiceProcess.ServiceControllerStatus.Running)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and swallowed, so the scope is still created even when
				// MSDTC could not be started.
				WinNccLogger.WriteError(ex, "Infrastructure");
				WinNccLogger.WriteError("Не удалось запустить службу MSDTC", "Infrastructure");
			}
		}
	}
}
