/*
 * Batch request over LicenseDto items that declares no members of its own; everything it carries
 * comes from BatchRequest.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class UpdateLicenseConstraintsRequest : BatchRequest<LicenseDto> {
    }
}
