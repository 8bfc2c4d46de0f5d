/*
 * Holds the outcome of one section check and cannot be changed after construction, because its
 * setters are private. Omitted constructor arguments mean success with a null error message.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	public class TemplateValidationResult
	{
		public TemplateValidationResult(TemplateSectionType sectionType, string errorMessage = null, bool success = true)
		{
			Success = success;
			SectionType = sectionType;
			ErrorMessage = errorMessage;
		}

		public string ErrorMessage { get; private set; }

		public TemplateSectionType SectionType { get; private set; }

		public bool Success { get; private set; }
	}
}
