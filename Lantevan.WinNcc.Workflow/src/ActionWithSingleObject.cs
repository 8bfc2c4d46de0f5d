using System;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow
{
	/// <summary>
	/// Класс выполняет действие с одним объектом
	/// </summary>
	public abstract class ActionWithSingleObject<TEntity> : DomainModelModification where TEntity : EntityKeyObject
	{
		#region Constants

		/// <summary>
		/// Имя параметра объекта
		/// </summary>
		protected const string EntityParameterName = "entity";

		#endregion

		#region Methods

		/// <summary>
		/// Выполняет действие над переданным объектом
		/// </summary>
		/// <param name="actionParameter">Действие над объектом</param>
		/// <param name="entity">Обрабатывающий объект</param>
		protected abstract void ModifyDomain(ActionParameter actionParameter, TEntity entity);

		#endregion

		#region Construction and destruction

		/// <summary>
		/// Конструктор, инициализирующий объект
		/// </summary>
		/// <param name="repository">Репозиторий сущностей</param>
		/// <param name="eventsCache">Кэш событий</param>
		protected ActionWithSingleObject(IEntityRepository repository, IEventsCache eventsCache)
			: base(repository, eventsCache)
		{
		}

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		protected ActionWithSingleObject() { }

		#endregion

		#region Overrides of DomainModelModification

		/// <summary>
		///  Запускает выполнение сценария с параметрами
		/// </summary>
		/// <param name="actionParameter">Действие, выполняемое над сущностями</param>
		/// <param name="entities">Входящие параметры</param>
		public override void Run(ActionParameter actionParameter, params EntityKeyObject[] entities)
		{
			const string NetworkManagementString = "NetworkManagement";

			// Parameters are logged before the count check, so a call with the wrong number of
			// entities still leaves a log entry.
			WinNccLogger.WriteMethodParameters(entities.ToCommaSeparatedString(), NetworkManagementString);
			if (entities.Length != 1)
			{
				// This throw sits outside the try in RunScenario, so a wrong count reaches the
				// caller instead of the events cache.
				throw new ArgumentException(Resources.WrongArgumentCountMessage);
			}
			// An entity of another type makes this cast throw InvalidCastException, which also
			// reaches the caller. The scenario always works on the repository's local copy, never
			// on the passed instance.
			var mainEntity = Repository.GetLocalCopy((TEntity)entities[0]);
			RunScenario(actionParameter, mainEntity);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Сценарий запуска. Выполняет команду над переданной сущностью.
		/// </summary>
		/// <param name="actionParameter">Команда</param>
		/// <param name="entity">Сущность</param>
		private void RunScenario(ActionParameter actionParameter, TEntity entity)
		{
			var message = string.Format("action:{0}, entity:{1}", actionParameter, entity);
			try
			{
				WinNccLogger.WriteMethodParameters(message, "ScenarioController");
				ModifyDomain(actionParameter, entity);
			}
			catch (Exception ex)
			{
				// Any failure in logging or ModifyDomain is recorded in EventsCache and not
				// rethrown, so Run returns normally.
				ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, EventsCache);
			}
		}

		#endregion
	}
}
