/*
 * Has the same shape as the channel creation request: one coordinator and a list of coordinators,
 * both stored as passed, with no copy or null check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// запрос на удаление link't'ов между координаторами
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class RemoveInterserverChannelRequest : BaseRequest
    {
        public RemoveInterserverChannelRequest(CoordinatorDto coordinator,
                                               List<CoordinatorDto> listOfCoordinators)
        {
            Coordinator = coordinator;
            ListOfCoordinators = listOfCoordinators;
        }

        #region Свойства
        [DataMember]
        public CoordinatorDto Coordinator { get; set; }

        /// <summary>
        /// The setter is private, so outside the class the list reference is fixed at construction
        /// or deserialization, though items can still be added or removed through the getter.
        /// </summary>
        [DataMember]
        public List<CoordinatorDto> ListOfCoordinators { get; private set; } 
        #endregion
    }
}
