/*
 * Accepts a coordinator section only when CoordinatorId is not null, always with an empty message.
 * ServerIpAddressSectionValidator reuses this check under the IPServer section type.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Core;
using System;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	public class CoordinatorSectionValidator : TemplateSectionValidator<CoordinatorSection>
	{
		public override TemplateSectionType SectionType { get { return TemplateSectionType.Coordinator; } }

		internal override Tuple<bool, string> ValidateSectionProtected(CoordinatorSection section)
		{
			var result = section.CoordinatorId != null;

			return new Tuple<bool, string>(result, string.Empty);
		}
	}
}
