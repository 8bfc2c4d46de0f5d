using System;
using Stubs.SqlServer;
using System.Threading;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Edm
{
	public class ServerLockWrapper
	{
		/// <summary>
		/// Static, so every wrapper instance in the process shares one database lock and one server
		/// lock; both start signalled (unlocked).
		/// </summary>
		private static readonly ManualResetEvent DataBaseSyncEvent = new ManualResetEvent(true);
		private static readonly ManualResetEvent ServerSyncEvent = new ManualResetEvent(true);
		private static readonly object ServerSyncLock = new object();
		private readonly string sqlConnectionString;

		public ServerLockWrapper(string sqlConnectionString)
		{
			this.sqlConnectionString = sqlConnectionString;
		}

		/// <summary>
		/// Получить информацию о блокировке
		/// </summary>
		public Tuple<InternalLockState, DateTime> ReadCurrentState()
		{
			var state = InternalLockState.None;
			// Current time is the fallback when there is no row or LockDate is NULL.
			var lockDate = DateTime.Now;

			using (var connection = new SqlConnection(sqlConnectionString))
			{
				connection.Open();
				var cmd = connection.CreateCommand();
				// Only the first row is read; without ORDER BY which row comes first is not fixed.
				cmd.CommandText = "SELECT TOP 1 LockTypeId, LockDate FROM [Aux].[CriticalSection]";
				using (SqlDataReader dr = cmd.ExecuteReader())
				{
					if (dr.HasRows)
					{
						dr.Read();
						if (!dr.IsDBNull(dr.GetOrdinal("LockTypeId")))
						{
							// A NULL LockTypeId leaves the state as None.
							state = (InternalLockState)dr.GetInt32(dr.GetOrdinal("LockTypeId"));
						}

						if (!dr.IsDBNull(dr.GetOrdinal("LockDate")))
						{
							lockDate = dr.GetDateTime(dr.GetOrdinal("LockDate"));
						}
					}
				}
			}

			return new Tuple<InternalLockState, DateTime>(state, lockDate);
		}

		/// <summary>
		/// Снять блокировку
		/// </summary>
		public void ResetDbLock()
		{
			TrySetDbLock(false, InternalLockState.None);
			// The database flag is cleared first; the event is signalled even if that call failed,
			// since its result is ignored.
			DataBaseSyncEvent.Set();
		}

		/// <summary>
		/// Снять блокировку с сервера
		/// </summary>
		public void ResetServerLock()
		{
			// Only the in-process event is released; nothing is written to the database.
			ServerSyncEvent.Set();
		}

		/// <summary>
		/// Установить блокировку
		/// </summary>
		/// <param name="lockReason">Причина установки блокировки</param>
		/// <returns>Признак, что установка блокирования успешна</returns>
		public bool TrySetDbLock(InternalLockState lockReason)
		{
			if (TrySetDbLock(true, lockReason))
			{
				// The event is reset only after the procedure reports success.
				DataBaseSyncEvent.Reset();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Установить блокировку на сервере
		/// </summary>
		public bool TrySetServerLock(int timeOut = 5000)
		{
			// Waits up to timeOut ms (default 5000) for the lock to be free; on timeout nothing
			// changes.
			lock (ServerSyncLock)
			{
				if (!ServerSyncEvent.WaitOne(timeOut))
					return false;
				// Wait and Reset run together under one lock, so only one thread can get true.
				ServerSyncEvent.Reset();
				return true;
			}
		}

		/// <summary>
		/// Установить состояние блокировки
		/// </summary>
		/// <param name="isLocked">Состояние (Закрыт / Открыт)</param>
		/// <param name="lockReason">Число, определяющее блокировку</param>
		/// <returns>Признак, что установка блокирования успешна</returns>
		private bool TrySetDbLock(bool isLocked, InternalLockState lockReason)
		{
			var result = false;
			try
			{
				// Locking with reason None is a no-op reported as success, with no database call.
				if (isLocked && lockReason == InternalLockState.None)
					return true;

				using (var connection = new SqlConnection(sqlConnectionString))
				{
					connection.Open();
					// 600-second command timeout, since the procedure may wait on other sessions.
					using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
					{
						command.CommandType = System.Data.CommandType.StoredProcedure;
						command.CommandText = "[Ncc].[usp_SetLock]";
						command.Parameters.AddWithValue("@isLocked", isLocked);
						command.Parameters.AddWithValue("@lockTypeId", (int)lockReason);
						SqlDataReader dr = command.ExecuteReader();
						if (!dr.Read())
							return false;
						// A positive first column of the first row means the procedure applied the
						// change.
						result = Convert.ToInt32(dr.GetInt32(0)) > 0;
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and reported as false rather than thrown.
				WinNccLogger.WriteError(ex, "Infrastructure");
			}

			return result;
		}
	}
}
