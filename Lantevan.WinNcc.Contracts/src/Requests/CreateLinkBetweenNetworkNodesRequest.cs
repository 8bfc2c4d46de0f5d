/*
 * Carries one network node and a list of other nodes for a link request. Both properties have
 * public setters, and the constructor stores the caller's list reference rather than a copy.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateLinkBetweenNetworkNodesRequest : BaseRequest
    {
        public CreateLinkBetweenNetworkNodesRequest(NetworkNodeDto networkNode,
                                                    List<NetworkNodeDto> listOfNetworkNodes)
        {
            NetworkNode = networkNode;
            ListOfNetworkNodes = listOfNetworkNodes;
        }

        [DataMember]
        public List<NetworkNodeDto> ListOfNetworkNodes { get; set; }

        [DataMember]
        public NetworkNodeDto NetworkNode { get; set; }
    }
}
