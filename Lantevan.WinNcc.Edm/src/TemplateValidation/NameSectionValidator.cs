/*
 * Accepts a name section when the mask prefix and postfix lengths together are at most 43, so 20 +
 * 23 = 43 passes and 20 + 24 = 44 fails. The message is always empty.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Core;
using System;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	/// <summary>
	/// Проверка секции "Общие настройки" (возвращает true если проверка успешна)
	/// </summary>
	public class NameSectionValidator : TemplateSectionValidator<NameSection>
	{
		public override TemplateSectionType SectionType { get { return TemplateSectionType.Name; } }

		internal override Tuple<bool, string> ValidateSectionProtected(NameSection section)
		{
			var isNameLengthValid = section.MaskPostfix.Length + section.MaskPrefix.Length <= 43;

			return new Tuple<bool, string>(isNameLengthValid, string.Empty);
		}
	}
}
