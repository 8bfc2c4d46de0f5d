namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Contracts.Enumerations;


    /// <summary>
    ///     Класс описывает запрос на основе ЭО (RPL - Request Packing List).
    /// </summary>
    public class RplRequest : DomainObject<RplRequest>
    {
        /// <summary>
        /// Join entities are kept in a plain collection; duplicates are not filtered, so calling
        /// AddNetworkObject twice with the same object yields two links.
        /// </summary>
        private ICollection<RplRequestNetworkObject> rplRequestNetworkObjects = new Collection<RplRequestNetworkObject>();
        /// <summary>
        /// Status and request type are stored as raw ints and exposed through enum-casting
        /// properties, so the mapped columns hold the numeric enum values.
        /// </summary>
        private int status;
        private int requestType;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="RplRequest"/>.
        /// </summary>
        public RplRequest()
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="RplRequest"/>.
        /// </summary>
        public RplRequest(string envelopeName, string fileName, NetworkNode networkNode,
            RplRequestStatus rplRequestStatus, RplRequestType rplRequestType, string parsedData)
        {
            // Every argument is stored as given; none is checked for null here.
            this.EnvelopeName = envelopeName;
            this.FileName = fileName;
            this.NetworkNode = networkNode;
            this.Status = rplRequestStatus;
            this.RequestType = rplRequestType;
            this.ParsedData = parsedData;
        }

        /// <summary>
        /// Gets or sets the envelope name.
        /// </summary>
        /// <value>
        /// The envelope name.
        /// </value>
        public virtual string EnvelopeName { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public virtual string FileName { get; set; }

        /// <summary>
        /// Дата последнего изменения статуса.
        /// </summary>
        public virtual DateTime? LastStatusChangeDate { get; set; }

        /// <summary>
        /// Узел получатель.
        /// Единственный получатель произвольного запроса - Центр КСЗИ НСД.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }

        /// <summary>
        /// Сетевые объекты, одержащиеся в ЭО.
        /// </summary>
        public virtual IEnumerable<NetworkObject> NetworkObjects => RplRequestNetworkObjects.Select(item => item.NetworkObject);

        /// <summary>
        /// Данные ЭО
        /// </summary>
        public virtual string ParsedData { get; set; }

        /// <summary>
        /// Тип запроса.
        /// </summary>
        public virtual RplRequestType RequestType
        {
            // Any int read from storage is cast without range checking, so an undefined enum value
            // comes back as-is rather than failing.
            get
            {
                return (RplRequestType)this.requestType;
            }

            set
            {
                this.requestType = (int)value;
            }
        }

        /// <summary>
        /// Состояние, в котором находится запрос.
        /// </summary>
        public virtual RplRequestStatus Status
        {
            // As with RequestType, an unknown stored number is returned as an undefined enum
            // value.
            get
            {
                return (RplRequestStatus)this.status;
            }

            set
            {
                this.status = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the RplForKca.
        /// </summary>
        /// <value>
        /// The RplForKca.
        /// </value>
        public virtual RplForKca RplForKca { get; set; }

        /// <summary>
        /// Gets the rpl request network objects.
        /// </summary>
        /// <value>
        ///    Элементы конфигураций.
        /// </value>
        protected internal virtual ICollection<RplRequestNetworkObject> RplRequestNetworkObjects
        {
            // Exposes the live backing collection, not a copy; adding or removing through it
            // bypasses AddNetworkObject and RemoveNetworkObject.
            get
            {
                return this.rplRequestNetworkObjects;
            }
        }

        /// <summary>
        /// Adds the network object.
        /// </summary>
        /// <param name="networkObject">The network object.</param>
        public virtual void AddNetworkObject(NetworkObject networkObject)
        {
            // The link takes its Id from the network object, so the object should already carry
            // its identifier when it is added.
            var item = new RplRequestNetworkObject(networkObject, this);
            this.rplRequestNetworkObjects.Add(item);
        }

        /// <summary>
        /// Removes the network object.
        /// </summary>
        /// <param name="networkObject">The network object.</param>
        public virtual void RemoveNetworkObject(NetworkObject networkObject)
        {
            // Matching is by Id, not by reference, so a different instance with the same Id
            // removes the link; a null networkObject throws here. Only the first match is removed.
            var item = this.RplRequestNetworkObjects.FirstOrDefault(x => x.NetworkObject.Id == networkObject.Id);
            if (item != null)
            {
                this.RplRequestNetworkObjects.Remove(item);
            }
        }
    }
}
