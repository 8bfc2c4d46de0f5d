namespace Lantevan.WinNcc.Contracts.Requests
{
    using System.Collections.Generic;

    using System.Runtime.Serialization;
    using System.ServiceModel;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Metadata;

    /// <summary>
    /// Запрос на применение штатных шаблонов
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class TemplateApplyingRequest : BaseRequest
    {
        /// <summary>
        /// Идентификаторы узлов сети
        /// </summary>
        [DataMember]
        private List<int> networkNodeIds = new List<int>();

        #region Constructors and Destructors

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public TemplateApplyingRequest()
        {
            // Repeats the field initializer. The data contract serializer runs neither of them, so
            // after deserialization the list comes only from the wire.
            this.networkNodeIds = new List<int>();
        }

        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        /// <param name="networkNodeIds">
        /// Идентификаторы узлов сети
        /// </param>
        /// <param name="templateContainerId">
        /// Идентификатор шаблона
        /// </param>
        /// <param name="notificationType">
        /// Тип моделей уведомлений, котороые необходимо построить
        /// </param>
        public TemplateApplyingRequest(int templateContainerId, IEnumerable<int> networkNodeIds, DomainModel? notificationType)
        {
            // A null NotificationType is allowed here because the parameter is nullable.
            this.NotificationType = notificationType;
            this.TemplateContainerId = templateContainerId;
            // Copies the ids so the caller's sequence cannot change the request later. Passing
            // null for the ids throws.
            this.networkNodeIds = new List<int>(networkNodeIds);
           
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Гет идентификаторов узлов сети
        /// </summary>
        public IEnumerable<int> NetworkNodeIds
        {
            // Read-only on purpose. Only the private field is a DataMember, so the ids are
            // serialized through it and this property is not.
            get
            {
                return this.networkNodeIds;
            }
        }

        /// <summary>
        /// Тип моделей уведомлений, котороые необходимо построить
        /// </summary>
        [DataMember]
        public DomainModel? NotificationType { get; set; }

        /// <summary>
        /// Идентификатор шаблона ПО
        /// </summary>
        [DataMember]
        public int TemplateContainerId { get; set; }

        #endregion
    }
}
