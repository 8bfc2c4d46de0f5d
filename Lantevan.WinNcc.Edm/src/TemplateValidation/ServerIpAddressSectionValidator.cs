using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	/// <summary>
	/// Проверка секции "Адрес сервера" (возвращает true если проверка успешна)
	/// </summary>
	public class ServerIpAddressSectionValidator : CoordinatorSectionValidator
	{
		/// <summary>
		/// Reuses the coordinator check, requiring a coordinator id, for the ServerIpAddress
		/// section.
		/// </summary>
		public override TemplateSectionType SectionType { get { return TemplateSectionType.IPServer; } }
	}
}
