/*
 * Refreshes already loaded DTO contexts when the service reports that composite objects were
 * added. ReceiveWeakEvent hands each VipNetEventArgs to a background task.
 * ProcessCompositeEventDatas keeps only the Added composite events. The first UpdateContexts
 * overload narrows the event's object ids to those whose contexts are already loaded. The second
 * overload queries those entities from the service in batches and queues the resulting DTOs onto
 * the application dispatcher, where each permanent and temporary context for a DTO is updated with
 * the event's session id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Класс для обновления контекстов накопленных данных при массовом изменении объектов модели.
    /// </summary>
    public class DtoContextUpdater : IWeakEventListener
    {
        /// <summary>
        /// Ссылка на сервис.
        /// </summary>
        protected readonly IClientService Service = ModelsFactory.Container.Resolve<IClientService>();

        /// <summary>
        /// Получает обновления подписчиков на события.
        /// </summary>
        /// <param name="managerType">Тип диспетчера событий.</param>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Данные события.</param>
        /// <returns>Значение, показывающее, успешно ли выполнено обновление.</returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Any other EventArgs type is ignored, yet the method still reports the event as
            // handled by returning true.
            var vipNetEventArgs = e as VipNetEventArgs;
            if (vipNetEventArgs == null)
            {
                return true;
            }

            // The work runs on a thread-pool task, so true is returned before any context has been
            // refreshed.
            Task.Run(() => this.ProcessCompositeEventDatas(vipNetEventArgs));

            return true;
        }

        /// <summary>
        /// Builds a deep-load query for entities of the given type whose Id is one of the supplied
        /// values.
        /// </summary>
        private static QueryObject CreateQuery(int[] idsToLoad, DomainModel entityType)
        {
            var result = new QueryObject();
            result.Filters.AddProperty("Id", idsToLoad, FilterOperator.In);
            result.IsDeepLoad = true;
            result.TargetType = entityType;

            return result;
        }

        /// <summary>
        /// Обрабатывает обновления подписчиков на события.
        /// </summary>
        /// <param name="vipNetEventArgs">Данные события.</param>
        private void ProcessCompositeEventDatas(VipNetEventArgs vipNetEventArgs)
        {
            // Only composite event data with EventType Added is processed; an event carrying none
            // of these returns at once.
            var compositeEventDatas = vipNetEventArgs.EventsData.OfType<CompositeObjectEventData>()
                .Where(x => x.EventType == DomainEventType.Added).ToList();
            if (!compositeEventDatas.Any())
            {
                return;
            }

            foreach (var compositeEventData in compositeEventDatas)
            {
                this.UpdateContexts(compositeEventData, compositeEventData.EntityType, vipNetEventArgs.SessionId);

                // The same object ids are also matched against loaded network node contexts, so
                // those nodes are reloaded as well.
                if (compositeEventData.EntityType == DomainModel.AppliedTaskRegistration
                    || compositeEventData.EntityType == DomainModel.NetworkGroupNodeLink)
                {
                    this.UpdateContexts(compositeEventData, DomainModel.NetworkNode, vipNetEventArgs.SessionId);
                }
            }
        }

        private void UpdateContexts(CompositeObjectEventData eventData, DomainModel entityType, Guid session)
        {
            // Only ids that already have a loaded context are reloaded; event ids {1, 2, 3} with
            // loaded ids {2, 3, 9} give {2, 3}.
            var ids = ContextFactory.GetLoadedContextIds(entityType);
            var idsToLoad = eventData.ObjectIdentifiers.Intersect(ids).ToArray();

            if (idsToLoad.Any())
            {
                this.UpdateContexts(idsToLoad, entityType, session);
            }
        }

        private void UpdateContexts(int[] idsToLoad, DomainModel entityType, Guid session)
        {
            // With 1200 ids, the batches hold 500, 500 and 200 ids, and the loop stops once
            // skipResponses reaches 3, because 3 × 500 ≥ 1200.
            int batchSize = 500;
            int skipResponses = 0;
            while (skipResponses * batchSize < idsToLoad.Length)
            {
                int[] batchIdsToLoad = idsToLoad.Skip(skipResponses * batchSize).Take(batchSize).ToArray();
                ++skipResponses;

                var query = CreateQuery(batchIdsToLoad, entityType);
                // The service call blocks this background thread until the batch is returned.
                var responses = this.Service.GetEntityObjectsByQuery(query);

                // InvokeAsync only queues the update on the UI dispatcher, so the next batch can
                // be queried before this one is applied.
                System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    foreach (BaseDto response in responses)
                    {
                        DtoContext context = ContextFactory.GetContextForDto(response);
                        context.Update(response, session);

                        // Temporary contexts holding the same DTO receive the same update and
                        // session id as the main context.
                        var tempContextsForResponse = ContextFactory.GetTempContextForDto(response);

                        foreach (DtoContext tempContext in tempContextsForResponse)
                        {
                            tempContext.Update(response, session);
                        }
                    }
                });
            }
        }
    }
}
