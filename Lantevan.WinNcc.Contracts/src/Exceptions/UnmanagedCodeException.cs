using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при ошибке выполнения неуправляемого кода.
	/// </summary>
	[Serializable]
	class UnmanagedCodeException : WinNccException
	{
		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message}.
		/// </summary>
		public UnmanagedCodeException(string message) : this(message, null)
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public UnmanagedCodeException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
