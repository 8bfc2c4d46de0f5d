/*
 * Carries one coordinator and a list of other coordinators as a serializable request. The
 * constructor stores both references as given, without copying or checking for null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateInterserverChannelRequest : BaseRequest
    {
        public CreateInterserverChannelRequest(CoordinatorDto coordinator,
                                               List<CoordinatorDto> listOfCoordinators)
        {
            Coordinator = coordinator;
            ListOfCoordinators = listOfCoordinators;
        }

        #region Свойства
        [DataMember]
        public CoordinatorDto Coordinator { get; set; }

        /// <summary>
        /// The setter is private, so outside this class the list reference comes only from the
        /// constructor or from deserialization, though its items can still be changed through the
        /// getter.
        /// </summary>
        [DataMember]
        public List<CoordinatorDto> ListOfCoordinators { get; private set; } 
        #endregion
    }
}
