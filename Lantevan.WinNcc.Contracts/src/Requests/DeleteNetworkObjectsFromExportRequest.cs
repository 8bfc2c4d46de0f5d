/*
 * Pairs a network description with the list of network objects to remove from its export. Both
 * arguments are stored as the same references the caller passed, and neither is checked for null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteNetworkObjectsFromExportRequest : BaseRequest
    {
        public DeleteNetworkObjectsFromExportRequest(NetworkDto networkDto,
                                                    List<NetworkObjectDto> networkObjects)
        {
            NetworkDto = networkDto;
            NetworkObjects = networkObjects;
        }

        [DataMember]
        public NetworkDto NetworkDto { get; set; }

        [DataMember]
        public List<NetworkObjectDto> NetworkObjects { get; set; }
    }
}
