using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.QueryObject
{
    /// <summary>
    /// Представляет объект запроса на удаление объекта типа <see cref="DomainModel.Network"/> по номеру.
    /// </summary>
    /// <remarks>Наследует <see cref="ModificationQuery"/>.</remarks>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class NetworkRemovalQuery : QueryObjects.ModificationQuery
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QueryObject.NetworkRemovalQuery"/>
        /// </summary>
        /// <param name="networkNumber">Номер объекта Network для удаления</param>
        public NetworkRemovalQuery(int networkNumber)
        {
            // Sets the number through the public setter; no range check is made.
            NetworkNumber = networkNumber;
        }

        /// <summary>
        /// Номер объекта Network для удаления
        /// </summary>
        [DataMember]
        public int NetworkNumber { get; set; }

        /// <summary>
        /// This getter always throws, so any caller or serializer that reads SourceId on this type
        /// fails.
        /// </summary>
        [DataMember]
        public override Nullable<int> SourceId
        {
            get { throw new NotImplementedException(); }
        }
        
        /// <summary>
        /// Тип объекта типа <see cref="DomainModel.Network"/> по номеру.
        /// </summary>
        [DataMember]
        public override DomainModel? SourceType
        {
            // The type is always Network, whatever the number.
            get { return DomainModel.Network; }
        }
    }
}
