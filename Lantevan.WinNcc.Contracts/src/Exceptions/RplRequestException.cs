using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при невозможности обработки запроса к системе накопления данных.
	/// </summary>
	[Serializable]
	public class RplRequestException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message}.
		/// </summary>
		public RplRequestException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public RplRequestException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
