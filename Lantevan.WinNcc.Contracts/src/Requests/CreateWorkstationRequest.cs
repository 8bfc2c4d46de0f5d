using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// запрос на создание АРМ
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateWorkstationRequest : BaseRequest
    {
        /// <summary>
        /// конструктор запроса
        /// </summary>
        /// <param name="workstationDto">АРМы  которые надо создать</param>
        /// <param name="needsCreateUserOnWorkstation">необходимо ли создавать пользователя на АРМе</param>
        public CreateWorkstationRequest(List<WorkstationDto> workstationDto, bool needsCreateUserOnWorkstation)
        {
            // The list is stored as passed in and may be null.
            WorkstationDtos = workstationDto;
            NeedsCreateUserOnWorkstation = needsCreateUserOnWorkstation;
            // Always starts empty rather than null, so callers can add template identifiers
            // without creating the list first.
            TemplateIds = new List<int>();
        }

        /// <summary>
        /// параметры необходимости создавать пользователя на арме
        /// </summary>
        [DataMember]
        public bool NeedsCreateUserOnWorkstation { get; set; }

        /// <summary>
        /// идентификаторы шаблонов для создания АРМов по этим шаблонам
        /// </summary>
        [DataMember]
        public List<int> TemplateIds { get; set; }        

        /// <summary>
        /// сами АРМЫ
        /// </summary>
        [DataMember]
        public List<WorkstationDto> WorkstationDtos { get; set; }    
    }
}
