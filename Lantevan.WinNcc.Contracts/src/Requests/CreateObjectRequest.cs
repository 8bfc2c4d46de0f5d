using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests 
{
    /// <summary>
    /// запрос на создание объектов из списка
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateObjectRequest : BaseRequest
    {
        /// <summary>
        /// конструктор запроса
        /// </summary>
        /// <param name="objects">локальные ID объектов в базе</param>
        public CreateObjectRequest(List<BaseDto> objects)
        {
            // The list is stored as passed in, not copied; it is exposed only as IEnumerable, and
            // only this class or a subclass can replace it.
            Objects = objects;
        }
 /// <summary>
/// Локальные ID создаваемых объектов в базе данных
/// </summary>
        [DataMember]
        public IEnumerable<BaseDto> Objects { get; protected set; }
    }

    /// <summary>
    /// запрос на создание задания для системы синхронизации
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateWithTemplatesRequest : BatchRequest<QueryObject.ObjectModificationQueryWithTemplates>
    {
        /// <summary>
        /// Carries a batch of object modification queries with templates; everything else comes
        /// from BatchRequest.
        /// </summary>
        public CreateWithTemplatesRequest()
            : base()
        {
        
        }
    }

}
