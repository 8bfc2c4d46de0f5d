/*
 * Collects named event values for one request and renders them as a semicolon-separated line whose
 * columns follow the StatisticsKeyForNccService order, with the request id last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Core
{
	public sealed class NccStatisticsRow : StatisticsRow
	{
		private readonly Dictionary<string, string> events;

		/// <summary>
		/// Sorted by underlying enum value and shared by all rows, so the header and every data
		/// line list their columns in the same order.
		/// </summary>
		private static readonly List<string> keys = Enum.GetValues(typeof(StatisticsKeyForNccService))
		                                                .Cast<StatisticsKeyForNccService>()
		                                                .OrderBy(x => x)
		                                                .Select(x => x.ToString())
		                                                .ToList();

		public NccStatisticsRow()
		{
			events = new Dictionary<string, string>();
		}

		/// <summary>
		/// A row counts as finished once both ReplyToRcSent and RplFileName have been recorded, in
		/// either order.
		/// </summary>
		public override bool IsCompleted
		{
			get
			{
				return events.ContainsKey(StatisticsKeyForNccService.ReplyToRcSent.ToString())
				       && events.ContainsKey(StatisticsKeyForNccService.RplFileName.ToString());
			}
		}

		public override void Add(string key, DateTimeOffset time)
		{
			// Repeating a key overwrites its earlier value.
			events[key] = time.ToString(TimeFormat);
		}

		public override void Add(string key, string value)
		{
			events[key] = value;
		}

		public override string GetHeader()
		{
			// ConvertAll copies the list, so appending RequestId leaves the shared keys list
			// untouched.
			var header = keys.ConvertAll(x=>x.ToString());
			header.Add("RequestId");
			return string.Join(";", header);
		}

		public override string ToString()
		{
			var values = keys.ConvertAll(GetValue);
			values.Add(this.RequestId);
			return string.Join(";", values);
		}

		private string GetValue(string key)
		{
			if (events.ContainsKey(key))
			{
				return events[key];
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
