using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions
{
	/// <summary>
	/// Исключение, возникающее при невыполнении бизнес-правила. Является базовым для всех исключений, возникающих при невыполнении конкретных бизнес-правил.
	/// </summary>
	/// 
	/// <remarks>
	/// Должно возникать, только если исходные данные удовлетворяют всем ограничениям (не является следствием бага, предыдущего исключения и т.д.);
	/// если это невозможно, следует бросать WinNccException.<br/>
	/// 
	/// Согласно книге Framework Design Guidelines, классы-наследники исключений
	/// должны обеспечивать 4 типовых конструктора: без парамеров, с одним параметром
	/// типа string (для дополнительного сообщения), с двумя параметрами - string и Exception
	/// (сообщение и исключение-причину) и 4-й - конструктор десериализации,
	/// параметры которого - SerializationInfo и StreamingContext.
	/// </remarks>

	[Serializable]
	public class BusinessRuleException : WinNccException
	{
		/// <summary>
		/// Base of the rule-specific exceptions here, which forward every constructor to this
		/// class, so changing a signature breaks them. Per the remarks, throw it only for valid
		/// input that breaks a rule; otherwise throw WinNccException.
		/// </summary>
		public BusinessRuleException()
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message}.
		/// </summary>
		public BusinessRuleException(string message) : base(message)
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойство {@link Message} с помощью {@link String.Format}.
		/// </summary>
		public BusinessRuleException(string format, params object[] args)
			:
			this(string.Format(format, args))
		{
		}

		/// <summary>
		/// Конструктор. Инициализирует свойства {@link Message} и {@link InnerException}.
		/// </summary>
		public BusinessRuleException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Конструктор десериализации исключения из произвольного потока.
		/// </summary>
		protected BusinessRuleException(SerializationInfo info, StreamingContext context)
			:
			base(info, context)
		{
		}
	}
}
