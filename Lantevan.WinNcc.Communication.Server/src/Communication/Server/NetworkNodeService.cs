/*
 * Sets up a newly added workstation or network node in three separate operations: it applies
 * assignment templates, creates and registers a user for a workstation, and registers the
 * workstation's applied tasks from settings. Each public method catches any exception, logs it
 * under "NetworkManagement" and reports its message as an error event instead of rethrowing.
 * Template application resolves its collaborators through the service locator. The other two
 * methods use the repository, factories and events cache that the caller passes in.
 * RegisterRolesBySettings relies on LoadTasks, which adds the NCC and policy manager tasks to the
 * enabled settings when the network does not have them yet.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;
    using Contracts.Settings;
    using Core;
    using Edm;
    using EventHandling.Common;
    using EventHandling.Common.Contracts;
    using EventHandling.Common.EventData;
    using EventHandling.Server;
    using ExceptionHandling;
    using Journals.AuditLogging;
    using Unity;
    using ServiceLocation;
    using Workflow;
    using Resources = Properties.Resources;

    /// <summary>Сервис для работы с СУ.</summary>
    public class NetworkNodeService
    {
        /// <summary>Выполнить процесс назначения шаблонов для указанных объектов.</summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="templateIds">Идентификаторы шаблонов назначения.</param>
        /// <param name="objectsIds">Идентификаторы команд назначения.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        public void ApplyTemplatesForNewNode(Guid sessionId, IEnumerable<int> templateIds, IEnumerable<int> objectsIds, Guid requestId)
        {
            // If either list is empty, nothing runs: no task id is created, no notifier is built
            // and no event is raised.
            if (!templateIds.Any() || !objectsIds.Any())
            {
                return;
            }

            // This id links progress notifications, the published event groups and any error event
            // to one operation. The error callback below is keyed by requestId instead.
            var applyTaskId = Guid.NewGuid();

            try
            {
                // OnGetError raises an ApplyTemplateWithErrors information event under requestId
                // rather than applyTaskId.
                var operationProgressNotifier = new OperationProgressNotifier(
                    SingletonEventPublisher.Instance,
                    ServiceLocator.Current.Resolve<IEventsCache>(),
                    sessionId,
                    applyTaskId,
                    LongRunningOperationType.ApplyTemplates)
                {
                    OnGetError = () => SingletonEventPublisher.Instance.RaiseEvents(
                        sessionId,
                        requestId,
                        new[] { new InformationData { MessageType = MessageType.ApplyTemplateWithErrors } })
                };

                var templateProcessor = new TemplateProcessor(
                    ServiceLocator.Current.Resolve<IEntityRepository>(),
                    operationProgressNotifier,
                    ServiceLocator.Current.Resolve<IAuditEventsLogger>(),
                    sessionId);

                // The processor collects its events in EventsGroupCache. They are published with
                // DB logging only after processing returns, so a failure midway publishes none of
                // the cached groups and only the error event from the catch block.
                templateProcessor.ProcessTemplatesForNewNodes(templateIds, objectsIds);

                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(
                    sessionId,
                    applyTaskId,
                    templateProcessor.EventsGroupCache);
            }
            catch (Exception e)
            {
                // The exception is not rethrown, so the caller returns normally and learns of the
                // failure only through the published error event.
                WinNccLogger.WriteError(e, "NetworkManagement");
                var messageData =
                    new InformationData { MessageType = MessageType.Error, Message = e.Message };
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, applyTaskId, new[] { messageData });
            }
        }

        /// <summary>Создать и зарегистрировать пользователя.</summary>
        /// <param name="newWorkstation">АРМ.</param>
        /// <param name="userFactory">Фабрика пользователей.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        public void CreateAndRegisterUser(
            Workstation newWorkstation,
            UserFactory userFactory,
            IEntityRepository repository,
            IEventsCache eventsCache)
        {
            try
            {
                // The new user is saved before it is registered on the workstation and saved again
                // afterwards. If registration throws, the first Save has already run.
                var user = userFactory.Create(newWorkstation.Name, newWorkstation.Network);
                repository.Save();
                var collectiveFactory = ServiceLocator.Current.Resolve<CollectiveFactory>();
                newWorkstation.RegisterUser(user, collectiveFactory, repository);
                repository.Save();
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "NetworkManagement");
                // The error is recorded in the cache the caller supplied rather than published
                // here.
                eventsCache.Add(new InformationData { Message = exc.Message, MessageType = MessageType.Error });
            }
        }

        /// <summary>Зарегистрировать назначения АРМ на основании настроек</summary>
        /// <param name="newWorkstation">АРМ.</param>
        /// <param name="repository">Репозиторий для работы с сущностями поставщика данных.</param>
        /// <param name="settingsManager">Менеджер настроек.</param>
        /// <param name="taskRegistrationFactory">Фабрика для создания объектов назначений решения конкретной задачи на сетевом узле.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        public void RegisterRolesBySettings(
            Workstation newWorkstation,
            IEntityRepository repository,
            ISettingsManager settingsManager,
            AppliedTaskRegistrationFactory taskRegistrationFactory,
            IEventsCache eventsCache)
        {
            try
            {
                // Tasks are registered only when the workstation has no registrations yet.
                // Otherwise the method only calls Save.
                if (!newWorkstation.AppliedTaskRegistrations.Any())
                {
                    var tasksToRegister = LoadTasks(newWorkstation, settingsManager, repository).ToArray();
                    // An NCC entry registers the repository's NCC applied task with no value,
                    // special symbol or properties. The policy manager default task is added as
                    // well when the own license allows it, whereas LoadTasks checks the network's
                    // license.
                    if (tasksToRegister.Any(task => task.TaskCode == AppliedTaskNumber.Ncc))
                    {
                        var networkManagementTask = repository.GetNccAppliedTask();
                        taskRegistrationFactory.Create(newWorkstation, networkManagementTask, null, null, null, true);

                        if (repository.GetOwnLicense().Content.HasPolicyManagerLicense())
                        {
                            var policyManagerDefaultAppliedTask = repository.GetPolicyManagerDefaultAppliedTask();
                            taskRegistrationFactory.Create(newWorkstation, policyManagerDefaultAppliedTask, null, null, null, true);
                        }
                    }

                    // NCC and PolicyManager entries are handled above, so they are excluded here.
                    // A PolicyManager entry that comes from settings is therefore never registered
                    // through this loop.
                    var activeTasksToRegister = tasksToRegister
                        .Where(task => task.TaskCode != AppliedTaskNumber.Ncc && task.TaskCode != AppliedTaskNumber.PolicyManager);
                    // Each remaining element is mapped to the default applied task for its code,
                    // and the results are ordered by ascending Priority. For example, tasks with
                    // priorities 3 and 1 are registered priority 1 first, each with its element's
                    // value, special symbol and additional properties.
                    var appliedTasksQuery = activeTasksToRegister
                                                .Select(item => new { Task = repository.GetDefaultAppliedTaskByCode(item.TaskCode), TaskElement = item })
                                                .OrderBy(x => x.Task.Priority)
                                                .ToArray();
                    foreach (var appliedTaskInfo in appliedTasksQuery)
                    {
                        taskRegistrationFactory.Create(newWorkstation, appliedTaskInfo.Task, appliedTaskInfo.TaskElement.Value, appliedTaskInfo.TaskElement.SpecialSymbol, appliedTaskInfo.TaskElement.AdditionalProperties, true);
                    }
                }

                repository.Save();
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "NetworkManagement");
                // Unlike CreateAndRegisterUser, this method accepts a null cache; in that case the
                // error is only logged.
                if (eventsCache != null)
                {
                    eventsCache.Add(new InformationData { Message = exc.Message, MessageType = MessageType.Error });
                }
            }
        }

        /// <summary>Получить список задач из настроек.</summary>
        /// <param name="newWorkstation">АРМ.</param>
        /// <param name="settingsManager">Менеджер настроек.</param>
        /// <param name="repository">Репозиторий для работы с сущностями поставщика данных.</param>
        private List<AppliedTaskElement> LoadTasks(Workstation newWorkstation, ISettingsManager settingsManager, IEntityRepository repository)
        {
            // If the settings are missing or are not an AppliedTasksSettingsSection, an empty list
            // is returned. The NCC and policy manager entries are then not added either.
            var appliedTasksSettings = settingsManager.LoadSettings(SettingsType.AppliedTasks) as AppliedTasksSettingsSection;
            if (appliedTasksSettings == null)
            {
                return new List<AppliedTaskElement>();
            }

            var workstationTaskSettings =
                appliedTasksSettings.WorkstationTaskSettings.Where(element => element.IsEnabled).ToList();

            int tmp;

            // The out value is discarded. NCC is added only when it is not registered anywhere in
            // the workstation's network. For example, in a network with neither task registered
            // and a licence that includes policy manager, both entries are appended.
            if (!repository.IsTaskRegisteredInNetwork(
                AppliedTaskNumber.Ncc, newWorkstation.Network.Id, out tmp))
            {
                workstationTaskSettings.Add(new AppliedTaskElement(AppliedTaskNumber.Ncc));

                if (newWorkstation.Network.License.Content.HasPolicyManagerLicense() &&
                    !repository.IsTaskRegisteredInNetwork(
                        AppliedTaskNumber.PolicyManager, newWorkstation.Network.Id, out tmp))
                {
                    workstationTaskSettings.Add(new AppliedTaskElement(AppliedTaskNumber.PolicyManager));
                }
            }

            // Only enabled settings elements appear here, together with the NCC and policy manager
            // entries added above.
            return workstationTaskSettings;
        }
    }
}
