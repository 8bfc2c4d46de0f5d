using System;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow
{
	/// <summary>
	///  Класс выполняет действия с двумя объектами
	/// </summary>
	/// <typeparam name="TFirstEntity">Первый тип объекта</typeparam>
	/// <typeparam name="TSecondEntity">Второй тип объекта</typeparam>
	public abstract class ActionWithPairObjects<TFirstEntity, TSecondEntity> : DomainModelModification
		where TFirstEntity : EntityKeyObject
		where TSecondEntity : EntityKeyObject
	{
		#region Constants

		/// <summary>
		///  Имя параметра первого объекта
		/// </summary>
		private const string FirstEntityParameterName = "firstEntity";

		/// <summary>
		///  Имя параметра второго объекта
		/// </summary>
		private const string SecondEntityParameterName = "secondEntity";

		#endregion

		#region Methods

		/// <summary>
		///  Выполняет действие с двумя сущностями
		/// </summary>
		/// <param name="entityFirst">Первая сущность</param>
		/// <param name="entitySecond">Вторая сущность</param>
		/// <param name="actionParameter">Действие, выполняемое над сущностью</param>
		protected abstract void ModifyDomain(TFirstEntity entityFirst, TSecondEntity entitySecond, ActionParameter actionParameter);

		#endregion

		#region Construction and destruction

		/// <summary>
		/// Конструктор, принимающий на вход репозиторий сущностей и кэш событий
		/// </summary>
		/// <param name="repository">Репозиторий сущностей</param>
		/// <param name="eventsCache">Кэш событий</param>
		protected ActionWithPairObjects(IEntityRepository repository, IEventsCache eventsCache)
			: base(repository, eventsCache)
		{
		}

		#endregion

		#region Overrides of DomainModelModification

		/// <summary>
		/// Запускает выполнение сценария с параметрами
		/// </summary>
		/// <param name="actionParameter">Действие, выполняемое над сущностями</param>
		/// <param name="entities">Входящие параметры</param>
		public override void Run(ActionParameter actionParameter, params EntityKeyObject[] entities)
		{
			// Unlike the single-object action, nothing is logged before this check, and a wrong
			// count throws straight to the caller.
			if (entities.Length != 2)
			{
				throw new ArgumentException(Resources.WrongArgumentCountMessage);
			}
			// By default entities[0] is taken as the first entity and entities[1] as the second.
			var reverseIndexer = 0;
			var straightIndexer = 1;
			// The pair may arrive in either order. If index 0 is not a TFirstEntity (a null
			// element counts as not), the two are swapped. For example, Run(p, b, a) with a a
			// TFirstEntity gives first=a, second=b. If neither order fits, a cast below throws
			// InvalidCastException to the caller.
			if (!(entities[0] is TFirstEntity))
			{
				reverseIndexer = 1;
				straightIndexer = 0;
			}
			var firstEntity = (TFirstEntity)entities[reverseIndexer];
			var secondEntity = (TSecondEntity)entities[straightIndexer];
			GetCopyOfArgumentsAndRunScenario(firstEntity, secondEntity, actionParameter);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Запускает выбранный сценарий
		/// </summary>
		/// <param name="firstArgument">Текущая первая сущность</param>
		/// <param name="secondArgument">Текущая вторая сущность</param>
		/// <param name="actionParameter">Действие, выполняемое над сущностью</param>
		private void GetCopyOfArgumentsAndRunScenario(TFirstEntity firstArgument, TSecondEntity secondArgument, ActionParameter actionParameter)
		{
			// Both entities are replaced by repository local copies before the scenario runs, and
			// the null checks in RunScenario test these copies.
			var firstEntity = Repository.GetLocalCopy(firstArgument);
			var secondEntity = Repository.GetLocalCopy(secondArgument);
			RunScenario(actionParameter, firstEntity, secondEntity);
		}

		/// <summary>
		/// Запускает выполнение сценария с сущностями
		/// </summary>
		/// <param name="actionParameter">Команда на выполнение</param>
		/// <param name="firstEntity">Первая сущность</param>
		/// <param name="secondEntity">Вторая сущность</param>
		private void RunScenario(ActionParameter actionParameter, TFirstEntity firstEntity, TSecondEntity secondEntity)
		{
			// The null checks sit outside the try, so an ArgumentNullException reaches the caller
			// rather than the events cache.
			if (firstEntity == null)
			{
				throw new ArgumentNullException(FirstEntityParameterName, Resources.EntityIsNullExceptionMessage);
			}
			if (secondEntity == null)
			{
				throw new ArgumentNullException(SecondEntityParameterName, Resources.EntityIsNullExceptionMessage);
			}

			try
			{
				var firstEntityInfo = firstEntity == null ? string.Empty : firstEntity.Id.ToString();
				var secondEntityInfo = secondEntity == null ? string.Empty : secondEntity.Id.ToString();

				WinNccLogger.WriteMethodParameters(string.Format("FirstEntity Id:{0},SecondEntity Id:{1},Action:{2}",
					firstEntityInfo, secondEntityInfo, actionParameter), "ScenarioController");
				ModifyDomain(firstEntity, secondEntity, actionParameter);
			}
			catch (Exception ex)
			{
				// Failures in logging or ModifyDomain are recorded in EventsCache and not
				// rethrown, so Run returns normally.
				ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, EventsCache);
			}
		}

		#endregion
	}
}
