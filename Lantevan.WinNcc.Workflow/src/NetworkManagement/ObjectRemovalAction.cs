namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;

    /// <summary>
    /// Действие, предназначенное для удаления объектов типа <see cref="EntityKeyObject"/>.
    /// </summary>
    public class ObjectRemovalAction : ActionWithSingleObject<EntityKeyObject>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectRemovalAction"/> class.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        /// <param name="eventsCache">
        /// Кэш событий.
        /// </param>
        public ObjectRemovalAction(IEntityRepository repository, IEventsCache eventsCache)
            : base(repository, eventsCache)
        {
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override void ModifyDomain(ActionParameter actionParameter, EntityKeyObject entity)
        {
            // Delete and Commit run together, so every removal through this action is persisted at
            // once, with no batching with other changes.
            this.Repository.Delete(entity);

            this.Commit();
        }

        #endregion
    }
}
