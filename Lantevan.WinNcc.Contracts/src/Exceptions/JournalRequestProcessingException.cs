using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при невозможности обработки запроса к оперативному журналу.
	/// </summary>
	[Serializable]
	public class JournalRequestProcessingException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message}.
		/// </summary>
		public JournalRequestProcessingException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public JournalRequestProcessingException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
