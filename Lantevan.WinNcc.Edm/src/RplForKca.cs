namespace Lantevan.WinNcc.Edm
{
    using System;
    using Edm.EventDataManagement;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Запросы на основе эо (Rpl) из Ксз для центра Ксз.
    /// </summary>
    public class RplForKca : DomainObject, INccEntity2
    {
        /// <summary>
        /// Коллектив.
        /// </summary>
        private readonly Collective collective;

        /// <summary>
        /// RPL запрос на основе эо для КСЗИ НСД.
        /// </summary>
        private readonly RplRequest rplRequest;

        /// <summary>
        /// Состояние запроса на основе Эталона Ксз для центра Ксз.
        /// </summary>
        private int rplKcaStatus;

        /// <summary>
        /// Тип действия для Ксз.
        /// </summary>
        private int actionType;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RplForKca"/>
        /// </summary>
        /// <param name="rplRequest"> RPL запрос на основе эо для КСЗИ НСД.</param>
        /// <param name="collective"> Коллектив.</param>
        /// <param name="createCertificate"> Формируется ли сертификат.</param>
        /// <param name="rplKcaStatus"> Состояние запроса на основе Эталона для Ксз.</param>
        /// <param name="actionType"> Тип действия для Ксз.</param>
        /// <param name="content"> Содержимое запроса для КСЗИ НСД.</param>
        public RplForKca(RplRequest rplRequest, Collective collective, bool createCertificate, RplKcaStatus rplKcaStatus, ActionTypeForKca actionType, byte[] content)
            : this()
        {
            // The field is assigned before the back-reference is set because the RplRequest getter
            // reads this field; the request must be non-null or the next line throws.
            this.rplRequest = rplRequest;
            // Wires the two-way link so the request points back at this entity without a separate
            // call.
            this.RplRequest.RplForKca = this;
            // Shares the request's Id, making this a one-to-one entity keyed by its request; the
            // request must already have its Id.
            this.Id = this.RplRequest.Id;
            this.collective = collective;
            this.CreateCertificate = createCertificate;
            this.RplKcaStatus = rplKcaStatus;
            this.ActionType = actionType;
            this.Content = content;
            // Receipt time is taken in UTC at construction, unlike the local time used by envelope
            // journal records.
            this.ReceiptDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RplForKca"/>.
        /// </summary>
        protected RplForKca()
        {
            // Every instance, including ones materialised through this protected constructor,
            // starts with a fresh state entry.
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Тип действия для Ксз.
        /// </summary>
        public virtual ActionTypeForKca ActionType
        {
            // The stored int is cast back without validation; an unknown number yields an
            // undefined ActionTypeForKca value.
            get
            {
                return (ActionTypeForKca)this.actionType;
            }

            set
            {
                this.actionType = (int)value;
            }
        }

        /// <summary>
        /// Коллектив сетевых объектов.
        /// </summary>
        /// <value>
        /// Коллектив.
        /// </value>
        public virtual Collective Collective
        {
            get
            {
                return this.collective;
            }
        }

        /// <summary>
        /// Дата получения RPL запроса на основе Эталона для Ксз для центра КСЗИ НСД.
        /// </summary>
        public virtual DateTime? ReceiptDate { get; set; }

        /// <summary>
        /// Состояние, в котором находится RPL запрос на основе Эталона для Ксз для центра КСЗИ НСД.
        /// </summary>
        public virtual RplKcaStatus RplKcaStatus
        {
            // Same raw-int storage as ActionType; no range check on read.
            get
            {
                return (RplKcaStatus)this.rplKcaStatus;
            }

            set
            {
                this.rplKcaStatus = (int)value;
            }
        }

        /// <summary>
        /// Gets the rpl request.
        /// </summary>
        /// <value>
        /// The rpl request.
        /// </value>
        public virtual RplRequest RplRequest
        {
            get
            {
                return this.rplRequest;
            }
        }

        /// <summary>
        ///   Gets or sets the content.
        /// </summary>
        /// <value>Содержание RPL запроса на основе Эталона для Ксз для центра КСЗИ НСД.</value>
        public virtual byte[] Content { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether [create certificate].
        /// </summary>
        /// <value><c>true</c> if [create certificate]; otherwise, <c>false</c>.</value>
        public virtual bool CreateCertificate { get; set; }

        /// <summary>
        ///   Gets the entity state entry.
        /// </summary>
        /// <value>Состояние объекта.</value>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }
    }
}
