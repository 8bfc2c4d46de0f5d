using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при возникновении ошибок в работе с преобразователями заданий.
	/// </summary>
	[Serializable]
	public class TransaltorCannotBeCreatedException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство Message
		/// </summary>
		public TransaltorCannotBeCreatedException(string message) : base(message) { }

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public TransaltorCannotBeCreatedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
