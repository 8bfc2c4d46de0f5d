using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при невозможности обработки запроса к контейнеру операций.
	/// </summary>
	[Serializable]
	public class OperationContainerProcessingException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message}.
		/// </summary>
		public OperationContainerProcessingException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public OperationContainerProcessingException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
