/*
 * Validates one template section and reports the outcome for that section type.
 */
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	public interface ITemplateSectionValidator
	{
		TemplateValidationResult Validate(TemplateSection templateSection);
	}
}
