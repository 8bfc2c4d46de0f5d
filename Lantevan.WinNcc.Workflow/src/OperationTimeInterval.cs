using System;

namespace Lantevan.WinNcc.Workflow
{
	/// <summary>
	/// Класс представлящет временной интервал, который описывает период выполнения операции.
	/// </summary>
	public class OperationTimeInterval
	{
		/// <summary>
		/// Время окончания выполнения операции.
		/// </summary>
		public DateTimeOffset? EndTime { get; set; }

		private DateTimeOffset? startTime;
		/// <summary>
		/// Время начала выполнения операции. Не принимает значения, большие чем текущее время начала выполнения операции.
		/// </summary>
		public DateTimeOffset? StartTime
		{
			get
			{
				return startTime;
			}
			set
			{
				// Only an earlier or equal start is kept. Any comparison with null is false, so a
				// value is taken while the field is null, and null can always be assigned and
				// resets it. Example: set 10:00, then 09:00 gives 09:00; a later 11:00 is ignored.
				if (value > startTime)
					return;
				startTime = value;
			}
		}
	}
}
