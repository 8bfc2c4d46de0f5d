#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.AppliedTaskRules;
using Lantevan.WinNcc.Edm.Entities.Interfaces;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using AssociationType = Lantevan.WinNcc.Contracts.AssociationType;

#endregion

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Доменный объект Прикладная задача. <see cref="AppliedTask"/>
	/// </summary>
	public class AppliedTask : DomainObject, INamedEntity2
	{
		/// <summary>
		/// Changes go through AddRegistration and RemoveRegistration so each one is recorded in
		/// EntityStateEntry.
		/// </summary>
		private readonly ICollection<AppliedTaskRegistration> registrations;

		/// <summary>
		/// Значение признака перечисления <see cref="AppliedTaskNumber"/>
		/// </summary>
		private int code;

		/// <summary>
		/// Parameterless constructor for the mapper; it still creates the state entry and
		/// collection so that they are never null.
		/// </summary>
		internal AppliedTask()
		{
			EntityStateEntry = new EntityStateEntry();
			registrations = new Collection<AppliedTaskRegistration>();
		}

		/// <summary>
		/// Конструктор с параметрами инициализации
		/// </summary>
		/// <param name="code">Признак перечисления</param>
		/// <param name="expirationDate">Дата истечения срока действия</param>
		/// <param name="activationDate">Дата активации</param>
		/// <param name="maxVersion"> Максимальная версия </param>
		/// <param name="licenseObjectId"> Идентификатор объекта</param>
		/// <param name="priority"> Приоритет задачи.</param>
		internal AppliedTask(AppliedTaskNumber code, DateTime? expirationDate, DateTime? activationDate, string maxVersion, string licenseObjectId, int priority)
			: this()
		{
			MaxVersion = maxVersion;
			ActivationDate = activationDate;
			ExpirationDate = expirationDate;
			LicenseObjectId = licenseObjectId;
			Code = code;
			Priority = priority;
		}

		/// <summary>
		/// Дата активации
		/// </summary>
		public virtual DateTime? ActivationDate { get; set; }

		/// <summary>
		/// Узловая прикладная задача
		/// </summary>
		public virtual AppliedTaskNumber Code
		{
			// Stored as int so that the mapped value matches the enumeration's numeric code.
			get { return (AppliedTaskNumber)code; }
			protected set { code = (int)value; }
		}

		/// <summary>
		/// Описание прикладной задачи.
		/// </summary>
		public virtual string Description
		{
			get { return AppliedTaskHelper.GetDescriptionByCode(Code); }
		}

		/// <summary>
		/// Внутреннее состояние отображения динамики изменения объекта при синхронизации
		/// </summary>
		public virtual EntityStateEntry EntityStateEntry
		{
			get;
			protected set;
		}

		/// <summary>
		/// Дата истечения срока действия
		/// </summary>
		public virtual DateTime? ExpirationDate { get; set; }

		/// <summary>
		/// Признак, показывающий является ли данная прикладная задача видимой для клиента.
		/// </summary>
		public virtual bool IsVisibleForClient
		{
			// Compares exact rule types, so rules derived from these two classes still count as
			// visible.
			get { return Rule.GetType() != typeof(NoneNodeTypeAppliedTaskRule) && Rule.GetType() != typeof(PolicyManagerAppliedTaskRule); }
		}

		/// <summary>
		/// Идентификатор объекта лицензии.
		/// </summary>
		public virtual string LicenseObjectId { get; set; }

		/// <summary>
		/// Максимальная поддерживаемая версия
		/// </summary>
		public virtual string MaxVersion { get; set; }

		/// <summary>
		/// Название прикладного задания.
		/// </summary>
		public virtual string Name
		{
			get { return AppliedTaskHelper.GetNameByCode(Code); }
		}

		/// <summary>
		/// Приоритетность работы.
		/// </summary>
		public virtual int Priority { get; protected set; }

		/// <summary>
		/// Регистрации прикладной задачи.
		/// </summary>
		public virtual IEnumerable<AppliedTaskRegistration> Registrations
		{
			get { return registrations; }
		}

		/// <summary>
		/// Получает правило для данной прикладной задачи.
		/// </summary>
		protected internal virtual AppliedTaskRule Rule
		{
			// The rule is looked up from the code on each access and is not stored.
			get { return AppliedTaskRuleFactory.GetRule(Code); }
		}

		/// <summary>
		/// Добавление связи с узлом
		/// </summary>
		/// <param name="appliedTaskRegistration">Регистрация прикладной задачи.</param>
		public virtual void AddRegistration(AppliedTaskRegistration appliedTaskRegistration)
		{
			registrations.Add(appliedTaskRegistration);
			// Adding records a Created event even if the registration is already in the
			// collection.
			EntityStateEntry.Add(this, appliedTaskRegistration, AssociationType.AppliedTaskRegistration, RelationType.ManyToOne, DomainEventType.Added);
		}
		
		/// <summary>
		/// Возвращает атрибуты прикладной задачи узла для лицензии.
		/// </summary>
		/// <returns>Атрибуты прикладной задачи узла для лицензии.</returns>
		public virtual LicenseObjectAttributes GetLicenseObjectAttributes()
		{
			return new LicenseObjectAttributes { ActivationDate = ActivationDate, ExpirationDate = ExpirationDate, MaxVersion = MaxVersion, LicenseObjectId = LicenseObjectId };
		}

		/// <summary>
		/// Возвращает уровни полномочий для данной задачи.
		/// </summary>
		/// <returns>Уровни полномочий для данной задачи.</returns>
		public virtual IEnumerable<PermissionLevel> GetPermissionLevels()
		{
			var rolePermissionInfo = AppliedTaskHelper.GetRolePermissionInfo(Code);

			if (rolePermissionInfo == null)
			{
				// A task with no permission information has no levels, rather than null.
				return Enumerable.Empty<PermissionLevel>();
			}

			return rolePermissionInfo.PermissionLevels;
		}

		/// <summary>
		/// Показывает является ли роль по умолчанию.
		/// </summary>
		/// <returns>Возвращает признак, является ли экземпляр по умолчанию.</returns>
		public virtual bool IsDefault()
		{
			// A task is the default one when all of its licence attributes are empty.
			return GetLicenseObjectAttributes().IsEmpty();
		}

		/// <summary>
		/// Удаление связи с узлом
		/// </summary>
		/// <param name="appliedTaskRegistration">Регистрация прикладной задачи.</param>
		public virtual void RemoveRegistration(AppliedTaskRegistration appliedTaskRegistration)
		{
			var removedFromCollection = registrations.Remove(appliedTaskRegistration);

			// The event and the modified mark are recorded only if the registration was actually
			// present.
			if (removedFromCollection)
			{
				EntityStateEntry.Add(this, appliedTaskRegistration, AssociationType.AppliedTaskRegistration, RelationType.ManyToOne, DomainEventType.Deleted);
				// Removing also marks the task modified, which adding does not.
				EntityStateEntry.MarkAsModified(true);
			}
		}

		public virtual void SetName(string name, IEntityRepository repository)
		{
		}
		
		public override string ToString()
		{
			// For example, code 5 named "X" gives "5 X".
			return (int)Code + " " + Name;
		}

		/// <summary>
		/// Проверяет наличие значения полномочий которое мы хотим назначить. 
		/// Если значение пустое, то для определенных ролей ошибки быть не должно.
		/// </summary>
		/// <param name="permissionLevelToValidate">Значение полномочий.</param>
		/// <exception cref="BusinessRuleException">При значении полномочий, которое мы не должны назначить.</exception>
		public virtual void ValidatePermissionLevel(char? permissionLevelToValidate)
		{
			var isPermissionLevelSpecified = permissionLevelToValidate != null;

			var rolePermissionInfo = AppliedTaskHelper.GetRolePermissionInfo(Code);

			char[] supportedPermissionLevels = rolePermissionInfo == null
				? new char[0]
				: rolePermissionInfo.PermissionLevels.Select(x => x.Value).ToArray();

			// A task with no supported levels must not be given one; null passes.
			if (!supportedPermissionLevels.Any())
			{
				if (isPermissionLevelSpecified)
				{
					throw new BusinessRuleException(string.Format(Resources.PermissionLevelCannotBeSet, Name));
				}
			}
			else
			{
				// Where levels exist, a level is required, except for DataSwitch, where null is
				// allowed.
				if (!isPermissionLevelSpecified && Code != AppliedTaskNumber.DataSwitch)
				{
					throw new BusinessRuleException(string.Format(Resources.PermissionLevelShouldBeSet, Name));
				}

				if (isPermissionLevelSpecified && !supportedPermissionLevels.Contains(permissionLevelToValidate.Value))
				{
					// An unsupported value throws ArgumentException, not BusinessRuleException as
					// the other cases do.
					throw new ArgumentException(MakeErrorString(Name, supportedPermissionLevels));
				}
			}
		}

		private static string MakeErrorString(string taskName, IEnumerable<char> values)
		{
			string str = Resources.PermissionLevelForRole + taskName + Resources.ShouldBeOneOfValue;
			foreach (char c in values)
			{
				str = str + c;
				// A separator is skipped by value, so a repeated last character also loses its
				// separator; for 'A','B' the text ends "A;B".
				if (values.Last() != c)
				{
					str = str + ";";
				}
			}
			return str;
		}
	}
}
