/*
 * Accumulates timed and valued events per request id into rows, and logs each row to the
 * Statistics logger and drops it once the row reports completion. Rows live in a static
 * ConcurrentDictionary, so every controller with the same TRow and TKey shares them, while other
 * type arguments get separate storage. The header is logged once, on first use of the type, and
 * Flush logs and removes every row still pending.
 */
using System;
using System.Collections.Concurrent;
using NLog;

namespace Lantevan.WinNcc.Core
{
	public class StatisticsController<TRow, TKey> : IStatisticsController<TKey> 
			where TRow : StatisticsRow, new()
	{
		private static readonly ConcurrentDictionary<string, TRow> dictionary;
		private static readonly Logger logger;
		private static readonly TimeServer timeServer;

		static StatisticsController()
		{
			dictionary = new ConcurrentDictionary<string, TRow>();
			logger = LogManager.GetLogger("Statistics");
			timeServer = new TimeServer();
			FillHeader();
		}

		public void Flush()
		{
			foreach (var item in dictionary.Values)
			{
				this.CompleteItem(item);
			}
		}

		/// <summary>
		/// Записать время
		/// </summary>
		/// <param name="rowId">Id обработки запроса.</param>
		/// <param name="key">Id события.</param>
		public void Pulse(string rowId, TKey key)
		{
			if (string.IsNullOrEmpty(rowId))
			{
				return;
			}

			// Timestamps come from the nested TimeServer, which gives UTC, unlike the local-time
			// TimeServer class in this namespace.
			this.AddEvent(rowId, key, timeServer.Now);
		}

		public void Pulse(string rowId, TKey key, DateTimeOffset time)
		{
			this.AddEvent(rowId, key, time);
		}

		public void Pulse(string rowId, TKey key, string value)
		{
			if (string.IsNullOrEmpty(rowId))
			{
				return;
			}

			// GetOrAdd may run CreateItem more than once under contention, but only one row is
			// kept for the id.
			var row = dictionary.GetOrAdd(rowId, this.CreateItem);
			row.Add(key.ToString(), value);

			if (row.IsCompleted)
			{
				this.CompleteItem(row);
			}
		}

		private static void FillHeader()
		{
			var row = new TRow();
			logger.Debug(row.GetHeader());
		}

		private void AddEvent(string rowId, TKey key, DateTimeOffset eventTime)
		{
			var row = dictionary.GetOrAdd(rowId, this.CreateItem);
			row.Add(key.ToString(), eventTime);

			if (row.IsCompleted)
			{
				this.CompleteItem(row);
			}
		}

		private void CompleteItem(TRow row)
		{
			logger.Debug(row.ToString());
			// Removal uses the row's own RequestId, which CreateItem set to the dictionary key.
			dictionary.TryRemove(row.RequestId, out row);
		}

		private TRow CreateItem(string requestId)
		{
			var row = new TRow();
			row.RequestId = requestId;
			return row;
		}

		private sealed class TimeServer
		{
			public DateTimeOffset Now
			{
				get
				{
					return DateTimeOffset.UtcNow;
				}
			}
		}
	}
}
