/*
 * Registers IAppliedTaskValidationRule implementations from the executing assembly in a Unity
 * container, each under a name equal to a task number's ToString(), and resolves a rule by task
 * code. LoadAppliedTaskValidationRules first registers rules by group, using task numbers read
 * from the entity repository, and then registers rules from the explicit task lists of
 * AppliedTaskArrayAttribute. Both passes register under the same names. Unity keeps the last
 * registration for a name, so a task covered by both passes ends up with the rule from the
 * task-list pass.
 */
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.AppliedTaskValidationRules;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Edm
{
	public static class ServiceLocatorExtensionForAppliedTaskValidationRule
	{
		/// <summary>
		/// Получить правило проверки доступности задач
		/// </summary>
		/// <param name="taskCode">Код задачи</param>
		/// <returns>Правило проверки доступности задач</returns>
		public static IAppliedTaskValidationRule GetAppliedTaskValidationRule(this IUnityContainer serviceLocator, AppliedTaskNumber taskCode)
		{
			IAppliedTaskValidationRule result;
			// An unregistered task code returns null instead of throwing.
			if (serviceLocator.IsRegistered<IAppliedTaskValidationRule>(taskCode.ToString()))
			{
				try
				{
					result = serviceLocator.Resolve<IAppliedTaskValidationRule>(taskCode.ToString());
				}
				catch (ResolutionFailedException e)
				{
					// Resolution failures are logged as a warning under DomainLogic and then
					// rethrown unchanged.
					WinNccLogger.WriteWarning(e.ToString(), "DomainLogic");
					throw;
				}
			}
			else
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// Загрузить правила проверки доступности задач
		/// </summary>
		public static void LoadAppliedTaskValidationRules(this IUnityContainer serviceLocator)
		{
			// Any existing registration of the interface skips both passes, even one made
			// elsewhere, so repeated calls register nothing new.
			if (serviceLocator.Registrations.FirstOrDefault((item) => (item.RegisteredType == typeof(IAppliedTaskValidationRule))) == null)
			{
				RegisterRulesByGroups(serviceLocator);
				RegisterRulesByTasks(serviceLocator);
			}
		}

		/// <summary>
		/// Получить все типы служб, которые реализуют правило проверки доступности задач
		/// </summary>
		/// <returns>Коллекция типов служб</returns>
		private static System.Collections.Generic.IEnumerable<System.Type> GetAttpliedTaskValidationRuleTypes()
		{
			// Scans every type in the executing assembly and matches by the interface's simple
			// name through GetInterface.
			return Assembly.GetExecutingAssembly().GetTypes().Where((type) => (type.GetInterface(typeof(IAppliedTaskValidationRule).Name) != null));
		}

		/// <summary>
		/// Зарегистрировать правила по группам
		/// </summary>
		private static void RegisterRulesByGroups(IUnityContainer serviceLocator)
		{
			var attpliedTaskValidationRuleTypes = GetAttpliedTaskValidationRuleTypes();
			foreach (var attpliedTaskValidationRuleType in attpliedTaskValidationRuleTypes)
			{
				var appliedTaskArrayAttribute = attpliedTaskValidationRuleType.GetCustomAttributes(typeof(AppliedTaskArrayAttribute), false).FirstOrDefault() as AppliedTaskArrayAttribute;
				// Only types that carry the attribute with a group other than None take part, and
				// each such type opens and disposes its own repository.
				if ((appliedTaskArrayAttribute != null) && (appliedTaskArrayAttribute.AppliedTaskGroup != AppliedTaskGroup.None))
				{
					using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
					{
						var appliedTaskNumbers = entityRepository.GetAppliedTaskNumbersByAppliedTaskGroup(appliedTaskArrayAttribute.AppliedTaskGroup);
						// A null task number list registers nothing for this type.
						if (appliedTaskNumbers != null)
						{
							foreach (var appliedTaskNumber in appliedTaskNumbers)
							{
								serviceLocator.RegisterType(
									typeof(IAppliedTaskValidationRule),
									attpliedTaskValidationRuleType,
									appliedTaskNumber.ToString());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Зарегистрировать правила по задачам
		/// </summary>
		private static void RegisterRulesByTasks(IUnityContainer serviceLocator)
		{
			var attpliedTaskValidationRuleTypes = GetAttpliedTaskValidationRuleTypes();
			foreach (var attpliedTaskValidationRuleType in attpliedTaskValidationRuleTypes)
			{
				var appliedTaskArrayAttribute = attpliedTaskValidationRuleType.GetCustomAttributes(typeof(AppliedTaskArrayAttribute), false).FirstOrDefault() as AppliedTaskArrayAttribute;
				// A type may also have been registered in the group pass, and registrations made
				// here replace those with the same task name.
				if ((appliedTaskArrayAttribute != null) && (appliedTaskArrayAttribute.ListOfTasks != null))
				{
					foreach (var appliedTask in appliedTaskArrayAttribute.ListOfTasks)
					{
						serviceLocator.RegisterType(
							typeof(IAppliedTaskValidationRule),
							attpliedTaskValidationRuleType,
							appliedTask.ToString());
					}
				}
			}
		}
	}
}
