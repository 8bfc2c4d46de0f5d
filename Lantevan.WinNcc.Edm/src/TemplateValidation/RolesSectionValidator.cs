/*
 * Accepts a roles section when it has at least one role and none of the applied tasks referenced
 * by its roles has an expired license, as judged by a LicenseExpirationValidator built on
 * TimeServer.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Core;
using System;
using System.Linq;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	/// <summary>
	/// Проверка секции "Роли" (возвращает true если проверка успешна)
	/// </summary>
	public class RolesSectionValidator : TemplateSectionValidator<RolesSection>
	{
		/// <summary>
		/// This is created once per validator instance, and TemplateValidator keeps a single cached
		/// instance, so all validations share it.
		/// </summary>
		private readonly LicenseExpirationValidator licenseExpirationValidator;

		public RolesSectionValidator()
		{
			licenseExpirationValidator = new LicenseExpirationValidator(new TimeServer());
		}

		public override TemplateSectionType SectionType { get { return TemplateSectionType.Roles; } }

		internal override Tuple<bool, string> ValidateSectionProtected(RolesSection section)
		{
			using (var repository = RepositoryFactory.Create())
			{
				// All tasks are loaded in one GetByIdList call. An empty roles list still makes
				// this call and then fails on Roles.Any().
				var appliedTaskIdList = section.Roles.Select(x => x.AppliedTaskId).ToList();
				var appliedTasks = repository.GetByIdList<AppliedTask>(appliedTaskIdList);
				var appliedTasksForDelete = appliedTasks.Where((x) => licenseExpirationValidator.IsLicenseExpired(x.ExpirationDate));

				var result = section.Roles.Any() && !appliedTasksForDelete.Any();
				return new Tuple<bool, string>(result, string.Empty);
			}
		}
	}
}
