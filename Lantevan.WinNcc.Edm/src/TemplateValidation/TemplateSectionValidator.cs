/*
 * Base for section validators. Validate checks that the section type matches SectionType, casts
 * the section to T and wraps the (success, message) tuple from ValidateSectionProtected into a
 * TemplateValidationResult.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	public abstract class TemplateSectionValidator<T> : ITemplateSectionValidator
		where T : TemplateSection
	{
		public abstract TemplateSectionType SectionType { get; }

		public TemplateValidationResult Validate(TemplateSection section)
		{
			// A mismatched section type throws InvalidOperationException before the cast.
			if (section.SectionType != SectionType)
				throw new InvalidOperationException("section");

			var sectionValidationResult = ValidateSectionProtected((T)section);
			return new TemplateValidationResult(SectionType, sectionValidationResult.Item2, sectionValidationResult.Item1);
		}

		/// <summary>
		/// Иплементация проверки секции (возвращает true если проверка успешна)
		/// </summary>
		internal virtual Tuple<bool, string> ValidateSectionProtected(T section)
		{
			// By default every section passes with an empty message.
			return new Tuple<bool, string>(true, string.Empty);
		}
	}
}
