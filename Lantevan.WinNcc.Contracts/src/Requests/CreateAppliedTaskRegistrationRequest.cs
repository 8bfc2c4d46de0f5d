using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class CreateAppliedTaskRegistrationRequest : BaseRequest {
        [DataMember]
        public List<AppliedTaskRegistrationDto> AppliedTaskRegistrationDtos;

        /// <summary>
        /// The input is copied into a new list, and null throws ArgumentNullException. The public
        /// field can still be replaced afterwards.
        /// </summary>
        public CreateAppliedTaskRegistrationRequest(IEnumerable<AppliedTaskRegistrationDto> appliedTaskRegistrationDtos) {
            AppliedTaskRegistrationDtos = appliedTaskRegistrationDtos.ToList();
        }
    }
}
