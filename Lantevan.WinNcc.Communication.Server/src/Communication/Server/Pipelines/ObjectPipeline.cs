/*
 * Runs an object modification query: the query's DTO goes through a translator to become an
 * entity, an action is run on that entity, and the entity's id comes back if it is a network node.
 * The translator and action are created on the first Execute and kept in fields, and Dispose
 * releases both. Failures inside conversion or the action are recorded in the events cache rather
 * than thrown.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Workflow;
using Unity;
using Lantevan.WinNcc.Workflow.NetworkManagement;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Цепочка вызовов при модификации объекта
    /// </summary>
    public class ObjectPipeline : IPipeline
    {
        #region Поля

        /// <summary>
        /// Имя параметра, хранящего действие
        /// </summary>
        private const string ActionParameter = "action";

        /// <summary>
        /// Имя параметра, хранящего транслятор
        /// </summary>
        private const string TranslatorParameter = "translator";

        /// <summary>
        /// Receives the exception details from failed executions, which Execute swallows.
        /// </summary>
        private readonly IEventsCache eventsCache;

        /// <summary>
        /// Действие
        /// </summary>
        private IAction action;

        /// <summary>
        /// Транслятор
        /// </summary>
        private IBaseTranslator2 translator;

        #endregion Поля

        /// <summary>
        /// инициализирует объект <see cref="ObjectPipeline"/>
        /// </summary>
        /// <param name="eventsCache">кеш событий</param>
        public ObjectPipeline(IEventsCache eventsCache)
        {
            this.eventsCache = eventsCache;
        }

        #region IPipeline Members

        /// <summary>
        /// Освобождает рессурсы
        /// </summary>
        public void Dispose()
        {
            // Both disposals share one try, so a throw from the translator leaves the action
            // undisposed. The error is logged, not rethrown.
            try
            {
                if (translator != null)
                {
                    translator.Dispose();
                }
                if (action != null)
                {
                    action.Dispose();
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, WinNccCategory.NetworkManagement);
            }
        }

        /// <summary>
        /// Выполнить модификацию
        /// </summary>
        /// <param name="query">Объект запороса на модификацию</param>
        /// <returns>созданной или измененной сети</returns>
        public int Execute(ModificationQuery query)
        {
            // Any other ModificationQuery type throws InvalidCastException here, before the try
            // and before parameter logging.
            var objectModificationQuery = (ObjectModificationQuery) query;
            // Runs outside the try, so errors creating the translator or action reach the caller.
            InitialazeTranslator(objectModificationQuery);

            WinNccLogger.WriteMethodParameters(query, WinNccCategory.NetworkManagement);

            try
            {
                EntityKeyObject entity = translator.ConvertDtoToEntityObject(objectModificationQuery.Dto);
                // The action is null when no action is registered and the DTO's ActionType is not
                // Delete. The DTO is then only converted.
                if (action != null)
                {
                    action.Run(objectModificationQuery.Parameters, entity);
                }

                var networkNode = entity as NetworkNode;

                // Only network nodes yield an id. Other entity types, like failures, fall through
                // to 0.
                if (networkNode != null)
                {
                    return networkNode.Id;
                }
            }
            catch (Exception e)
            {
                // Once the exception is recorded, the caller sees only the 0 result.
                ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
            }

            return 0;
        }

        #endregion IPipeline Members

        /// <summary>
        /// Инициализирует транслятор и дейсвие
        /// </summary>
        /// <param name="query">Объект запроса объекта</param>
        private void InitialazeTranslator(ObjectModificationQuery query)
        {
            // The translator is cached after the first call, so a later query with another DTO
            // type reuses it.
            if (translator == null)
            {
                translator = ServiceLocator.Current.CreateTranslator2(query.Dto.GetType());
            }

            if (action == null)
            {
                // The lookup key combines the query type, the DTO's ActionType and the DTO type.
                var actionStringRepresentation = ModificationActionAttribute.GetActionStringRepresentation(query.GetType(), query.Dto.ActionType, query.Dto.GetType());

                action = ServiceLocator.Current.CreateAction(actionStringRepresentation);
                
                if (action == null)
                {
                    // A Delete falls back to the generic removal action. A null action leaves the
                    // field empty, so the next call repeats the lookup.
                    action = query.Dto.ActionType == ActionType.Delete
                                 ? ServiceLocator.Current.Resolve<ObjectRemovalAction>()
                                 : null;
                }
            }
        }
    }
}
