/*
 * Carries out association modification queries by converting the source DTO and each target DTO to
 * entity objects through translators from the service locator, then running an action resolved for
 * that source, target, query and action type on each pair. Target translators are cached per DTO
 * type for the pipeline's lifetime and released in Dispose, so Dispose should come after the last
 * Execute. Errors are recorded in the events cache instead of being thrown.
 */
using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ExceptionHandling;

using Unity;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    public class AssociationPipeline : IPipeline, IDisposable
    {
        /// <summary>
        /// Keyed by the runtime type of a target DTO and filled only by ResolveTranslator, so each
        /// type's translator is created once and reused across targets and queries.
        /// </summary>
        private readonly Dictionary<Type, IBaseTranslator2> targetTranslators = new Dictionary<Type, IBaseTranslator2>();

        /// <summary>
        /// Вызывает Dispose() для каждого элемента в <see cref="targetTranslators"/>.
        /// </summary>
        public void Dispose()
        {
            foreach (var translator in targetTranslators)
            {
                // A translator that throws while disposing is only logged, and the remaining
                // translators are still disposed.
                try
                {
                    translator.Value.Dispose();
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteDebug(ex.ToString(), "NetworkManagement");
                }
            }
        }

        public int Execute(ModificationQuery query)
        {
            // Any other query type is ignored, and the result is 0 whether or not anything was
            // processed or failed.
            var asstQuery = query as AssociationModificationQuery;
            if (asstQuery != null)
            {
                ExecuteQuery<BaseDto>(asstQuery);
            }
            return 0;
        }

        private static AssociationActionAttribute GetAttribute(
            Type source, 
            Type target, 
            Type query, 
            ActionType actionType)
        {
            return new AssociationActionAttribute(actionType, query, source, target);
        }

        private static IAction ResolveAction(
            AssociationActionAttribute attribute,
            IDictionary<AssociationActionAttribute, IAction> actions)
        {
            IAction action;
            if (!actions.TryGetValue(attribute, out action))
            {
                action = ServiceLocator.Current.Resolve<IAction>(attribute.ToString());
                actions.Add(attribute, action);
            }
            return action;
        }

        private void ExecuteQuery<T>(RelationModificationQuery<T> query)
            where T : BaseDto
        {
            try
            {
                var sourceType = query.Source.GetType();
                // The source translator is created anew for each query; its key is computed once
                // and shared by every target.
                var sourceTranslator = ServiceLocator.Current.CreateTranslator2(sourceType);

                var sourceKey = sourceTranslator.ConvertDtoToEntityObject(query.Source);

                foreach (var toLinkDto in query.Targets)
                {
                    WinNccLogger.WriteDebug(
                        string.Format(@"Processing query to {0} association between {1} with id = {2} and {3} witn id = {4}",
                        query.ActionType,
                        query.Source.GetType().Name, query.Source.Id,
                        toLinkDto.GetType().Name, toLinkDto.Id),
                        "NetworkManagement");

                    // A failure for one target is recorded and the loop moves on, so the
                    // completion message is logged for failed targets too.
                    try
                    {
                        var targetTranslator = ResolveTranslator(toLinkDto.GetType());

                        var target = targetTranslator.ConvertDtoToEntityObject(toLinkDto);
                        var source = query.Source;

                        var attribute = GetAttribute(source.GetType(), toLinkDto.GetType(), query.GetType(), query.ActionType);

                        // The action is looked up by the string form of the attribute, so the
                        // source, target and query types and the action type together choose the
                        // action.
                        var action = ServiceLocator.Current.Resolve<IAction>(attribute.ToString());
                        // The action receives the source key first and the target entity second.
                        action.Run(query.Parameters, new[] { sourceKey, target });
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, ServiceLocator.Current.Resolve<IEventsCache>());
                    }
                    WinNccLogger.WriteDebug("Processing query completed", "NetworkManagement");
                }
            }
            catch (Exception ex)
            {
                // Reached when the source conversion or the enumeration of targets fails, after
                // which no further targets are processed.
                ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, ServiceLocator.Current.Resolve<IEventsCache>());
            }
        }

        /// <summary>
        /// Returns the cached translator for the type, creating and storing it on first use.
        /// </summary>
        private IBaseTranslator2 ResolveTranslator(Type target)
        {
            IBaseTranslator2 translator;
            if (!targetTranslators.TryGetValue(target, out translator))
            {
                translator = ServiceLocator.Current.CreateTranslator2(target);
                targetTranslators.Add(target, translator);
            }
            return translator;
        }
    }
}
