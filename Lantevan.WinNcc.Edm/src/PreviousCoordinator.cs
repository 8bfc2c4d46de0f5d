using System;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Сетевой объект, через который происходила маршрутизация сообщений к сетевому объявлению
    /// <para>
    /// Сущность содержит инормацию, необходимую на случай изменения маршрута для сообщений,
    /// у которых была уже начата или подготовлена маршрутизация с помощью старого маршрута.
    /// </para>
    /// </summary>
    public class PreviousCoordinator : EntityKeyObject
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:PreviousCoordinator"/>.
        /// </summary>
        /// <param name="networkNode">Маршрутизируемый сетевой объект.</param>
        /// <remarks>
        /// По умолчанию у сетевого объекта был свой координатор (link.To), тут записывается информация о нем.
        ///     Если у сетевого объекта имелся свой координатор (link.To), то здесь записывается информацию о нем;
        ///     Если у сетевого объекта не было своего координатора (link.To), но был донаселенный координатор (link.From),
        /// то записывается уже он.
        /// </remarks>
        public PreviousCoordinator(NetworkNode networkNode, int previousCoordinatorNumber, int previousNumberOnCoordinator)
        {
            // The entity shares its key with the routed node, so each node has at most one
            // PreviousCoordinator.
            NetworkNode = networkNode;
            // NetworkNode must not be null here, because its Id is read at once.
            Id = NetworkNode.Id;
            PreviousCoordinatorNumber = previousCoordinatorNumber;
            PreviousNumberOnCoordinator = previousNumberOnCoordinator;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:PreviousCoordinator"/>.
        /// </summary>
        protected PreviousCoordinator()
        {
        }

        /// <summary>
        /// Получает или задает маршрутизируемый сетевой объект.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }

        /// <summary>
        /// Получает или задает имя конверта со справочником перемаршрутизации для старого координатора.
        /// </summary>
        public virtual string NetworkNodeDictionaryEnvelopeName { get; set; }

        /// <summary>
        /// Получает или задает признак, указывающий, что для сетевого объекта старого координатора справочник перемаршрутизации был сформирован.
        /// </summary>
        public virtual bool? NetworkNodeUpdated { get; set; }

        /// <summary>
        /// Получает или задает имя конверта со справочником перемаршрутизации для нового координатора.
        /// </summary>
        public virtual string NewCoordinatorDictionaryEnvelopeName { get; set; }

        /// <summary>
        /// Получает или задает дату формирования нового конверта.
        /// </summary>
        public virtual DateTime? NewCoordinatorEnvelopeSendTime { get; set; }

        /// <summary>
        /// Получает или задает признак, указывающий, что для сетевого объекта нового координатора справочник перемаршрутизации был сформирован.
        /// </summary>
        public virtual bool? NewCoordinatorUpdated { get; set; }

        /// <summary>
        /// Получает или задает номер в сети старого координатора.
        /// </summary>
        public virtual int PreviousCoordinatorNumber { get; set; }

        /// <summary>
        /// Получает или задает номер в координаторе сетевого объекта старого координатора.
        /// </summary>
        public virtual int PreviousNumberOnCoordinator { get; set; }

        /// <summary>
        /// Устанавливает информацию о конверте, созданном для старого координатора узла маршрутизации.
        /// </summary>
        /// <param name="networkNodeDictionaryEnvelopeName">Имя конверта, созданного для отправки справочника старому координатору узла маршрутизации.</param>
        public virtual void SetNetworkNodeEnvelopeName(string networkNodeDictionaryEnvelopeName)
        {
            // Only the name is stored; NetworkNodeUpdated is set separately by
            // SetNetworkNodeUpdated.
            NetworkNodeDictionaryEnvelopeName = networkNodeDictionaryEnvelopeName;
        }

        /// <summary>
        /// Устанавливает информацию о том, что для сетевого объекта старого координатора был сформирован справочник перемаршрутизации.
        /// </summary>
        public virtual void SetNetworkNodeUpdated()
        {
            NetworkNodeUpdated = true;
        }

        /// <summary>
        /// Устанавливает информацию о конверте, созданном для старого координатора узла маршрутизации.
        /// При откате изменений (когда еще не был отправлен созданный конверт), эти данные будут удалены, чтобы
        /// повторно создать корректный конверт.
        /// </summary>
        /// <param name="coordinatorDictionaryEnvelopeName">Имя конверта, созданного для отправки справочника координатору нового координатора узла маршрутизации.</param>
        /// <param name="coordinatorEnvelopeSendTime">Время отправки конверта.</param>
        public virtual void SetNewCoordinatorEnvelopeInformation(string coordinatorDictionaryEnvelopeName, DateTime? coordinatorEnvelopeSendTime)
        {
            NewCoordinatorDictionaryEnvelopeName = coordinatorDictionaryEnvelopeName;
            NewCoordinatorEnvelopeSendTime = coordinatorEnvelopeSendTime;
        }

        /// <summary>
        /// Устанавливает информацию о том, что для сетевого объекта нового координатора был сформирован справочник перемаршрутизации.
        /// </summary>
        public virtual void SetNewCoordinatorUpdated()
        {
            NewCoordinatorUpdated = true;
        }

        /// <summary>
        /// Метод обновляет информацию об объекте в замечании после повторной смены координатора.
        /// </summary>
        /// <param name="newCoordinator">Новый координатор.</param>
        /// <param name="repository">Репозиторий.</param>
        public virtual void UpdateOnRepeatedChange(Coordinator newCoordinator, IEntityRepository repository)
        {
            // Очисить информацию о конвертах для объекта.
            // Если был создан конверт для объекта после сохранения транзакции обновления координатора,
            // то нужно пересоздать его, поскольку маршрут изменен.
            // Эта ветка кода выполнится, если сформирован конверт на этот объект, даже если объект
            // является новым координатором в новой смене, а не только для сменяемого координатора.
            if (this.HasEnvelopeInformation())
            {
                // All five envelope fields are nulled, so both Updated flags return to unknown and
                // the dictionaries are built again.
                this.ResetEnvelopInformation();
            }
            else
            {
                // Если объект является новым координатором в текущей смене, то маршрут не
                // меняется и объект не должен быть занесен в замечание.
                var numberInsideNetwork = newCoordinator.NumberInsideNetwork;
                // PreviousCoordinator is deleted only when no envelope exists and the route
                // returns to the old coordinator; in every other case it is kept.
                if (numberInsideNetwork == this.PreviousCoordinatorNumber)
                {
                    // The deletion goes through the repository, so the change takes effect when
                    // the unit of work is saved.
                    repository.Delete(this);
                }
            }
        }

        /// <summary>
        /// Проверяет, есть ли информация о конверте, созданного для отправки справочника перамаршрутизации.
        /// </summary>
        /// <returns>Признак наличия информации о конверте.</returns>
        private bool HasEnvelopeInformation()
        {
            // A send time or any non-blank envelope name counts as an envelope having been
            // created; the Updated flags are not checked.
            return NewCoordinatorEnvelopeSendTime.HasValue ||
                !string.IsNullOrWhiteSpace(NewCoordinatorDictionaryEnvelopeName) ||
                !string.IsNullOrWhiteSpace(NetworkNodeDictionaryEnvelopeName);
        }

        /// <summary>
        /// Очищает информацию о конверте, созданного для отправки справочника перамаршрутизации.
        /// </summary>
        private void ResetEnvelopInformation()
        {
            NewCoordinatorDictionaryEnvelopeName = null;
            NewCoordinatorEnvelopeSendTime = null;
            NewCoordinatorUpdated = null;
            NetworkNodeDictionaryEnvelopeName = null;
            NetworkNodeUpdated = null;
        }
    }
}
