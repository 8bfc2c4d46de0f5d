using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// запрос на удаление обновлений из списка 
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteSoftwareUpdateRequest : BaseRequest
    {
        /// <summary>
        /// конструктор запроса
        /// </summary>
        /// <param name="softwareUpdates">список обновлений<see cref="SoftwareUpdateDto"/>, которые необходимо удалить</param>
        public DeleteSoftwareUpdateRequest(List<SoftwareUpdateDto> softwareUpdates)
        {
            // The list is stored as passed in, so later changes to the caller's list show up in
            // this request.
            SoftwareUpdates = softwareUpdates;
        }

        /// <summary>
        /// список обновлений<see cref="SoftwareUpdateDto"/>
        /// </summary>
        [DataMember]
        public List<SoftwareUpdateDto> SoftwareUpdates { get; set; }
    }
}
