using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// запрос на удаление объектов из списка локальных ID
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteObjectRequest : BaseRequest
    {
        /// <summary>
        /// конструктор запроса
        /// </summary>
        /// <param name="objects">локальные ID объектов в базе</param>
        public DeleteObjectRequest(List<BaseDto> objects)
        {
            // The list is stored without copying; it is exposed only as IEnumerable with a
            // protected setter.
            Objects = objects;
        }
        /// <summary>
        /// Локальные ID удаляемых объектов в базе данных
        /// </summary>
        [DataMember]
        public IEnumerable<BaseDto> Objects { get; protected set; }
    }
}
