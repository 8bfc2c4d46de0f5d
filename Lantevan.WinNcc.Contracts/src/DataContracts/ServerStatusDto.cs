/*
 * Data contract pairing a block operation type with a text message, in the shared contract
 * namespace.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    [DataContract(Namespace=DataContractNamespace.DefaultNamespace)]
    public class ServerStatusDto
    {
        [DataMember]
        public BlockOperationType BlockOperationType { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
