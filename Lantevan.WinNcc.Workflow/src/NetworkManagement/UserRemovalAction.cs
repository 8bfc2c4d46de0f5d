namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ExceptionHandling;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.Properties;
    using Unity;

    /// <summary>
    /// Действие, предназначенное для удаления средств пользовательского доступа.
    /// </summary>
    [ObjectAction(ActionType.Delete, typeof(Contracts.Dto.UserDto))]
    public class UserRemovalAction : ActionWithSingleObject<User>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UserRemovalAction"/> class.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        /// <param name="eventsCache">
        /// Кэш событий.
        /// </param>
        public UserRemovalAction(IEntityRepository repository, IEventsCache eventsCache)
            : base(repository, eventsCache)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Удаляет рабочую станцию.
        /// </summary>
        /// <param name="station">
        /// Рабочая станция.
        /// </param>
        private void DeleteWorkstation(Workstation station)
        {
            try
            {
                // Each workstation gets its own resolved and disposed action, so one failure does
                // not affect the others.
                using (WorkstationRemovalAction action = ServiceLocator.Current.Resolve<WorkstationRemovalAction>())
                {
                    action.Run(ActionParameter.None, station);
                }
            }
            catch (System.Exception exception)
            {
                // A failure is recorded as event data rather than rethrown. The user has already
                // been committed as deleted by then, and the remaining workstations are still
                // processed.
                ExceptionHandlerHelper.AddExceptionInfoInEventsData(exception, this.EventsCache);
            }
        }

        /// <summary>
        /// Удаляет рабочие станции, в которых указанное средство
        /// доступа является единственным зарегистрированным средством.
        /// </summary>
        /// <param name="stationsToDelete">
        /// Рабочие станции, которые требуется удалить.
        /// </param>
        private void DeleteWorkstationsWhereUserIsRegistered(IEnumerable<Workstation> stationsToDelete)
        {
            foreach (Workstation station in stationsToDelete)
            {
                this.DeleteWorkstation(station);
            }
        }

        /// <summary>
        /// Удаляет средство пользовательского доступа.
        /// </summary>
        /// <param name="user">
        /// Средство пользовательского доступа.
        /// </param>
        private void RemoveUser(User user)
        {
            this.Repository.Delete(user);
            this.Commit();
        }

        /// <summary>
        /// Удаляет рабочие станции, если требуется.
        /// </summary>
        /// <param name="actionParameter">
        /// Параметры действия.
        /// </param>
        /// <param name="stationsToDelete">
        /// Рабочие станции, которые надо удалить.
        /// </param>
        private void RemoveWorkstationsIfItRequired(ActionParameter actionParameter, IEnumerable<Workstation> stationsToDelete)
        {
            // This repeats the DeleteNetworkNode check from ModifyDomain. When the flag is absent
            // the list is empty in any case.
            if ((actionParameter & ActionParameter.DeleteNetworkNodeOnUser) == ActionParameter.DeleteNetworkNodeOnUser)
            {
                this.DeleteWorkstationsWhereUserIsRegistered(stationsToDelete);
            }
        }

        /// <inheritdoc />
        protected override void ModifyDomain(ActionParameter actionParameter, User entity)
        {
            var workstations = new List<Workstation>();

            // Workstations are gathered only when the DeleteNetworkNode flag is set. This must
            // happen before the user is deleted, because afterwards the user's NetworkNodes no
            // longer describe the links.
            if ((actionParameter & ActionParameter.DeleteNetworkNodeOnUser) == ActionParameter.DeleteNetworkNodeOnUser)
            {
                workstations.AddRange(GetWorkstationsWhereThisUserIsSingle(entity));
            }

            // The user is committed before any workstation is removed. A workstation failure
            // therefore leaves the user deleted and the workstation in place.
            this.RemoveUser(entity);
            this.RemoveWorkstationsIfItRequired(actionParameter, workstations);
        }

        /// <summary>
        /// Получает рабочие станции, в которые опущен заданный пользователь, и
        /// это средство пользовательского доступа в указанных рабочих станциях является единственным.
        /// </summary>
        /// <param name="entity">
        /// Средство пользовательского доступа.
        /// </param>
        /// <returns>
        /// Список рабочих станций.
        /// </returns>
        private static IEnumerable<Workstation> GetWorkstationsWhereThisUserIsSingle(User entity)
        {
            ICollection<Workstation> stations = new Collection<Workstation>();
            // Only nodes whose real type is Workstation are considered. Other network nodes the
            // user is registered in are never deleted here.
            IEnumerable<Workstation> networkNodes = entity.NetworkNodes.OfRealType<Workstation>();

            foreach (Workstation station in networkNodes)
            {
                // Nested network nodes are not counted. A station qualifies when exactly one
                // non-node object is registered in it, and that object is this user. For example,
                // a station holding this user and one child node qualifies, while one holding two
                // users does not.
                if (station.RegisteredObjects.Where(item => !(item is NetworkNode)).Count() == 1)
                {
                    stations.Add(station);
                }
            }

            return stations;
        }

        #endregion
    }
}
