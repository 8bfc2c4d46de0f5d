using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class AddNetworkObjectsToExportRequest : BaseRequest
    {
        /// <summary>
        /// Neither argument is copied or checked. Changes the caller makes to the list before
        /// sending appear in the request.
        /// </summary>
        public AddNetworkObjectsToExportRequest(NetworkDto networkDto,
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
