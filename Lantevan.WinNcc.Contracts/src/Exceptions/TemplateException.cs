using System;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при создании.чтении и записи  шаблонов.
	/// </summary>
	[Serializable]
	public class TemplateException : WinNccException
	{
		/// <summary>
		/// Leaves Message at the WinNccException default; the other constructors set it explicitly.
		/// </summary>
		public TemplateException() { }

		/// <summary>
		/// Конструктор. Инициализирует свойство Message
		/// </summary>
		public TemplateException(string message) : base(message) { }

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public TemplateException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
