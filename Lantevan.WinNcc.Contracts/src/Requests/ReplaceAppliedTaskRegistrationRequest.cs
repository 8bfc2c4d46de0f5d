/*
 * Request that carries one whole list of applied task registration DTOs. The list is exposed as a
 * public data member field rather than a property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    /// <summary>
    /// Замена всего набора сведений о зарегистрированных задачах
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ReplaceAppliedTaskRegistrationRequest : BaseRequest {
        [DataMember]
        public List<AppliedTaskRegistrationDto> AppliedTaskRegistrationDtos;

        public ReplaceAppliedTaskRegistrationRequest(IEnumerable<AppliedTaskRegistrationDto> appliedTaskRegistrationDtos) {
            // ToList enumerates the argument once and stores a new list holding the same DTO
            // objects, so later changes to the caller's collection are not seen. A null argument
            // throws ArgumentNullException.
            AppliedTaskRegistrationDtos = appliedTaskRegistrationDtos.ToList();
        }
    }
}
