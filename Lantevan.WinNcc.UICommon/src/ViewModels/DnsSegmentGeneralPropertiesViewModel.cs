using System.Diagnostics.CodeAnalysis;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Contracts.Validation.DnsSegments;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Предоставляет модель представления общих свойств DNS-сегмента.
	/// </summary>
	public class DnsSegmentGeneralPropertiesViewModel : DtoObjectViewModel
	{
		/// <summary>
		/// This length limit is not used by the validation below.
		/// </summary>
		private readonly int maxSymbolCount = 50;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DnsSegmentGeneralPropertiesViewModel"/>.
		/// </summary>
		/// <param name="context">
		/// Контекст модели.
		/// </param>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Analyzer's bug")]
		public DnsSegmentGeneralPropertiesViewModel(IModelContext<BaseDto> context)
			: base(context)
		{
			this.ViewModelTemplate = "DnsSegmentGeneralPropertiesTemplate";
		}	

		#region Properties

		/// <summary>
		/// Получает или задает имя DNS-сегмента.
		/// </summary>
		public string DnsSegmentName
		{
			get
			{
				return this.DtoProxy.Name;
			}

			set
			{
				this.DtoProxy.Name = value;
				Notify("DnsSegmentName");
			}
		}

		#endregion

		/// <summary>
		/// Выполняет валидацию на уровне элемента.
		/// </summary>
		/// <param name="columnName">Имя свойства, которое должно быть проверено.</param>
		/// <returns>Сообщение об ошибке, если не прошло проверку свойство.</returns>
		protected override string ValidateProperty(string columnName)
		{
			if (columnName == "DnsSegmentName")
			{
				return this.ValidateNameProperty(this.DnsSegmentName);
			}

			// Null means no error for this property.
			return null;
		}

		private string ValidateNameProperty(string name)
		{
			try
			{
				// The property value is validated, not the parameter; the validator reports
				// failures as a business rule exception, whose message becomes the error text.
				DnsSegmentNameValidator.Validate(this.DnsSegmentName);
			}
			catch (BusinessRuleException exception)
			{
				return exception.Message;
			}

			return null;
		}
	}
}
