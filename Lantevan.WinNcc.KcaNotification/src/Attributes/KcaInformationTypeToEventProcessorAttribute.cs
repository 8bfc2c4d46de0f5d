namespace Lantevan.WinNcc.KcaNotification.Attributes
{
	using System;
	using Lantevan.WinNcc.Contracts.Enumerations;

	/// <summary>
	/// Атрибут для связывания класса обработчика события с типом информации.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class KcaInformationTypeToEventProcessorAttribute : Attribute
	{
		/// <summary>
		/// Инициализирует новый экземпляр типа <see cref="KcaInformationTypeToEventProcessorAttribute"/>
		/// </summary>
		/// <param name="informationType"> Тип информации. </param>
		public KcaInformationTypeToEventProcessorAttribute(InformationType informationType)
		{
		    // One class may carry several of these attributes, and each maps one more information
		    // type to it; the factory reads them through reflection, so a type listed on two
		    // classes makes its static constructor fail.
		    InformationType = informationType;
		}

		/// <summary>
		/// Получает тип информации связанной с обработчиком события УКЦ.
		/// </summary>
		public InformationType InformationType { get; private set; }
	}
}
