/*
 * Batch request over network nodes that adds network groups, a software update id, an update time
 * and a restart flag. ToString gives a one-line text summary of the request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class SendSoftwareUpdateRequest : BatchRequest<NetworkNodeDto> {
        [DataMember]
        public List<NetworkGroupDto> NetworkGroups { get; set; }

        [DataMember]
        public bool ShouldRestartAfterUpdate { get; set; }

        [DataMember]
        public int SoftwareUpdateId { get; set; }

        [DataMember]
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// The summary leaves out NetworkGroups and the batch items. string.Format renders
        /// UpdateTime with the current culture, and RequestId comes from the base request.
        /// </summary>
        public override string ToString() {
            return string.Format("Type = {0}.  RequestId = {1}. ShouldRestartAfterUpdate = {2}, UpdateTime = {3}, SoftwareUpdateId = {4}", GetType().Name, RequestId, ShouldRestartAfterUpdate, UpdateTime, SoftwareUpdateId);
        }
    }
}
