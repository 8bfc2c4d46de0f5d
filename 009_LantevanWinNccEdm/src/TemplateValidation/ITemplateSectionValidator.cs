using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	public interface ITemplateSectionValidator
	{
		/// <summary>
		/// Validates one template section and returns its result.
		/// </summary>
		TemplateValidationResult Validate(TemplateSection templateSection);
	}
}
