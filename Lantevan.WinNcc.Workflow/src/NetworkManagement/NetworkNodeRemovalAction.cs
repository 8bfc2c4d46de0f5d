namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ExceptionHandling;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;

    /// <summary>
    /// Действие, предназначенное для удаления объекта типа "Узел сети".
    /// </summary>
    public abstract class NetworkNodeRemovalAction : ActionWithSingleObject<NetworkNode>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkNodeRemovalAction"/> class.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        /// <param name="eventsCache">
        /// Хранилище событий.
        /// </param>
        protected NetworkNodeRemovalAction(IEntityRepository repository, IEventsCache eventsCache)
            : base(repository, eventsCache)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Удаляет узел сети.
        /// </summary>
        /// <param name="actionParameter">
        /// Параметры действия.
        /// </param>
        /// <param name="entity">
        /// Узел сети.
        /// </param>
        protected abstract void DeleteNetworkNode(ActionParameter actionParameter, NetworkNode entity);

        /// <summary>
        /// Извлекает из указанного узла сети объекты, зарегистрированные в указанном узле сети, которые являются пользователями в единственном
        /// числе, то есть в других узлах сети такие объекты не зарегистрированы.
        /// </summary>
        /// <param name="networkNode">
        /// Узел сети
        /// </param>
        /// <param name="actionParameter">
        /// Параметры действия.
        /// </param>
        /// <returns>
        /// Список средств пользовательского доступа в единственном числе.
        /// </returns>
        private IEnumerable<User> GetUsersToDelete(NetworkNode networkNode, ActionParameter actionParameter)
        {
            // Without the DeleteNetworkObject flag the result is an empty array, so the later loop
            // does nothing. With it, only users registered in exactly this one node qualify, and
            // ToList fixes the set before the node is removed.
            return (actionParameter & ActionParameter.DeleteUserOnNetworkNode) == ActionParameter.DeleteUserOnNetworkNode
                       ? networkNode.RegisteredObjects.OfRealType<User>().Where(user => user.NetworkNodes.Count() == 1).ToList()
                       : new User[0];
        }

        /// <inheritdoc />
        protected override void ModifyDomain(ActionParameter actionParameter, NetworkNode entity)
        {
            // The orphaned users must be collected before the node is deleted. Once the node is
            // gone, their NetworkNodes no longer include it, so the count of one would no longer
            // hold.
            IEnumerable<User> usersToDelete = this.GetUsersToDelete(entity, actionParameter);

            // The node is deleted first so that each user removed afterwards has no node still
            // referring to it.
            this.DeleteNetworkNode(actionParameter, entity);

            // Users are removed after the node. A failure for one user becomes a warning event and
            // does not undo the node deletion.
            this.RemoveSingleUsers(actionParameter, usersToDelete);
        }

        /// <summary>
        /// Удаляет объекты в единственном числе, если это необходимо.
        /// </summary>
        /// <param name="actionParameter">
        /// Параметры действия.
        /// </param>
        /// <param name="usersToDelete">
        /// Средства пользовательского доступа для удаления.
        /// </param>
        private void RemoveSingleUsers(ActionParameter actionParameter, IEnumerable<User> usersToDelete)
        {
            // The flag is checked again here, so this method never deletes users unless
            // DeleteNetworkObject is set, whatever list is passed in.
            if ((actionParameter & ActionParameter.DeleteUserOnNetworkNode) != ActionParameter.DeleteUserOnNetworkNode)
            {
                return;
            }

            // Each user is removed by its own action. A failure for one user adds a warning and
            // the loop goes on to the rest.
            foreach (BaseEventData eventsData in usersToDelete.SelectMany(this.RemoveUser))
            {
                this.EventsCache.Add(eventsData);
            }
        }

        /// <summary>
        /// Удаляет средство пользовательского доступа.
        /// </summary>
        /// <param name="user">
        /// Средство пользовательского доступа.
        /// </param>
        /// <returns>Список событий, созданных в процессе удаления пользователя.</returns>
        private IEnumerable<BaseEventData> RemoveUser(User user)
        {
            var result = new Collection<BaseEventData>();
            IAction action = null;
            try
            {
                // A fresh UserRemovalAction is resolved for each user and run with
                // ActionParameter.None. Because of that, the cascade does not go further into
                // workstations.
                action = ServiceLocator.Current.Resolve<UserRemovalAction>();
                action.Run(ActionParameter.None, user);

                // On success the result is an empty collection, so only failures add events.
                return result;
            }
            catch (Exception exception)
            {
                // The exception is swallowed after logging. The caller sees it only as a warning
                // event carrying the full exception text.
                WinNccLogger.WriteError(exception, "NetworkManagement");

                return new[]
                           {
                               new InformationData { Message = exception.ToString(), MessageType = MessageType.Error }
                           };
            }
            finally
            {
                // The action may still be null if Resolve itself threw, so Dispose is called only
                // on an action that was created.
                if (action != null)
                {
                    action.Dispose();
                }
            }
        }

        #endregion
    }
}
