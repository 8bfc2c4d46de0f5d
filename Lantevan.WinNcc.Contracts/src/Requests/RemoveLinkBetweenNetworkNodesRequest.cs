/*
 * Carries one network node and a list of nodes for link removal. Both are stored by reference and
 * have public setters, so either can be replaced after construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class RemoveLinkBetweenNetworkNodesRequest : BaseRequest
    {
        public RemoveLinkBetweenNetworkNodesRequest(NetworkNodeDto networkNode, List<NetworkNodeDto> listOfNetworkNodes)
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
