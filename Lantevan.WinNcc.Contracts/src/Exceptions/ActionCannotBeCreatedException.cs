using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее администратором при возникновении ошибок в работе с действиями.
	/// </summary>
	[Serializable]
	public class ActionCannotBeCreatedException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство Message
		/// </summary>
		public ActionCannotBeCreatedException(string message) : base(message) { }

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public ActionCannotBeCreatedException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
