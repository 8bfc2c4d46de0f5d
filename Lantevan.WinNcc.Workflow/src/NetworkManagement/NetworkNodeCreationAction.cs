/*
 * Performs the domain step of creating a network node. It gives the new node its initial task
 * registrations and, when requested, a user of its own. ModifyDomain registers tasks first and
 * only then checks the CreateUserOnNetworkNode flag. Each step catches its own exceptions, logs
 * them and posts an error to the events cache, so a failure in one step neither stops the other
 * nor reaches the caller. Derived classes choose which tasks a node gets by implementing LoadTasks
 * with the settings manager.
 */
namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Core;
    using Unity;

    using ServiceLocator = Lantevan.WinNcc.ServiceLocation.ServiceLocator;

    /// <summary>
    ///     The create network node action.
    /// </summary>
    public abstract class NetworkNodeCreationAction : ActionWithSingleObject<NetworkNode>
    {
        private readonly ISettingsManager settingsManager;

        private readonly AppliedTaskRegistrationFactory taskRegistrationFactory;

        private readonly UserFactory userFactory;

        /// <summary>
        ///     Initializes a new instance of the <see cref="NetworkNodeCreationAction" /> class.
        /// </summary>
        /// <param name="repository">
        ///     The repository.
        /// </param>
        /// <param name="eventsCache">
        ///     The events cache.
        /// </param>
        /// <param name="userFactory">
        ///     The user factory.
        /// </param>
        /// <param name="taskRegistrationFactory">
        ///     The task registration factory.
        /// </param>
        /// <param name="settingsManager">
        ///     The settings manager.
        /// </param>
        protected NetworkNodeCreationAction(
            IEntityRepository repository, 
            IEventsCache eventsCache, 
            UserFactory userFactory, 
            AppliedTaskRegistrationFactory taskRegistrationFactory, 
            ISettingsManager settingsManager)
            : base(repository, eventsCache)
        {
            this.userFactory = userFactory;
            this.taskRegistrationFactory = taskRegistrationFactory;
            this.settingsManager = settingsManager;
            // Both factories are added to DisposableMember; the settings manager is not.
            DisposableMember.Add(this.userFactory);
            DisposableMember.Add(this.taskRegistrationFactory);
        }

        /// <summary>
        ///     Метод, изменение данных в репозитории.
        /// </summary>
        /// <param name="actionParameter">
        /// параметры действия
        /// </param>
        /// <param name="entity">Узел, для которого изменен домен.</param>
        protected override void ModifyDomain(ActionParameter actionParameter, NetworkNode entity)
        {
            if (entity == null)
            {
                // A null entity is rejected before any registration or user creation, so nothing
                // is partially written for it.
                throw new ArgumentNullException(EntityParameterName, Workflow.Properties.Resources.EntityIsNullExceptionMessage);
            }

            this.RegisterNodeInAppliedTask(entity);
            // This is a bit-flag test. For example, if actionParameter combines
            // CreateUserOnNetworkNode with another flag, the mask leaves exactly
            // CreateUserOnNetworkNode and the user is created.
            if ((actionParameter & ActionParameter.CreateUserOnNetworkNode) == ActionParameter.CreateUserOnNetworkNode)
            {
                this.CreateAndRegisterUser(entity);
            }
        }

        /// <summary>
        ///     The create and register user.
        /// </summary>
        /// <param name="entity">
        ///     The entity.
        /// </param>
        private void CreateAndRegisterUser(NetworkNode entity)
        {
            try
            {
                // The user takes the node's name and network. The user is saved before
                // RegisterUser runs, and a second save then stores the registration.
                User user = this.userFactory.Create(entity.Name, entity.Network);
                this.Repository.Save();
                // CollectiveFactory is resolved from the service locator on each call rather than
                // being injected through the constructor.
                var collectiveFactory = ServiceLocator.Current.Resolve<CollectiveFactory>();
                entity.RegisterUser(user, collectiveFactory, this.Repository);
                this.Repository.Save();
            }
            catch (Exception e)
            {
                // The failure is reported only through the log and the events cache. The node
                // itself stays created without a user.
                WinNccLogger.WriteError(e, "NetworkManagement");
                this.EventsCache.Add(new InformationData { Message = e.Message, MessageType = MessageType.Error });
            }
        }

        /// <summary>
        /// Зарегистрировать узел в задачах.
        /// </summary>
        /// <param name="entity">Новый сетевой узел</param>
        private void RegisterNodeInAppliedTask(NetworkNode entity)
        {
            try
            {
                // Registration runs only for a node with no registrations yet. Commit below still
                // runs when this block is skipped.
                if (!entity.AppliedTaskRegistrations.Any())
                {
                    // ToArray evaluates LoadTasks once, because the elements are read both by the
                    // Ncc check and by the query below.
                    AppliedTaskElement[] appliedTasks = this.LoadTasks(entity, this.settingsManager).ToArray();
                    // The Ncc task is taken from GetNccAppliedTask and registered with no value,
                    // special symbol or properties. Several Ncc elements still produce a single
                    // registration.
                    if (appliedTasks.Any(task => task.TaskCode == AppliedTaskNumber.Ncc))
                    {
                        AppliedTask nccTask = this.Repository.GetNccAppliedTask();
                        this.taskRegistrationFactory.Create(
                            entity,
                            nccTask,
                            default(char?),
                            default(char?),
                            null);

                    }

                    // Each non-Ncc element is mapped to the default task for its code, and
                    // registrations are created in ascending Priority. For example, codes A
                    // (priority 3) and B (priority 1) register B first. The query is deferred, so
                    // the repository lookups happen during the foreach.
                    var taskElements = from item in appliedTasks
                        where item.TaskCode != AppliedTaskNumber.Ncc
                        select new
                        {
                            Task = this.Repository.GetDefaultAppliedTaskByCode(item.TaskCode),
                            TaskElement = item
                        }
                        into item
                        orderby item.Task.Priority
                        select item;
                    foreach (var item in taskElements)
                    {
                        this.taskRegistrationFactory.Create(
                            entity,
                            item.Task,
                            item.TaskElement.Value,
                            item.TaskElement.SpecialSymbol,
                            item.TaskElement.AdditionalProperties);
                    }
                }
                // Commit sits inside the try, so a failed commit is handled by the same catch as
                // the registrations.
                this.Commit();
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "NetworkManagement");
                // The exception is reported only through the log and the events cache;
                // ModifyDomain goes on to the user step regardless.
                this.EventsCache.Add(new InformationData { Message = e.Message, MessageType = MessageType.Error });
            }
        }

        /// <summary>
        /// Вернуть значения по умолчанию из конфигурационного файла
        /// </summary>
        /// <param name="entity">Сетевой узел, для которого создаются задачи</param>
        /// <param name="manager">Менеджер настроек</param>
        /// <returns></returns>
        protected abstract IEnumerable<AppliedTaskElement> LoadTasks(NetworkNode entity, ISettingsManager manager);
    }
}
