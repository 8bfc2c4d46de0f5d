using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при нарушении целостности (несогласованности) данных в кэше оперативного журнала в клиенте.
	/// </summary>
	[Serializable]
	public class CacheInconsistencyException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message}.
		/// </summary>
		public CacheInconsistencyException(string message) : base(message)
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public CacheInconsistencyException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
