/*
 * Holds what ApiBuilder caches for one network node. That is its type, whether any registered task
 * came from a win registration row, and each registered applied task with its optional expiration
 * date and property map.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Directories.DataFormation
{
    public class ApiTxtData
    {
        public ApiTxtData()
        {
        }
        public bool IsWinAppliedTaskGroupRegistration { get; set; }
        public int NodeId { get; set; }
        public NetworkNodeType NodeType { get; set; }
        public readonly Dictionary<AppliedTaskNumber, AppliedTaskRegistrationProperties> AppliedTasksRegisteredOnNode =
            new Dictionary<AppliedTaskNumber, AppliedTaskRegistrationProperties>();
        public enum NetworkNodeType
        {
            /// <summary>
            /// A node with no type row keeps the default value 0, Coordinator, which selects the
            /// coordinator password settings.
            /// </summary>
            Coordinator = 0,
            Workstaion,
            Endpoint
        }
        public class AppliedTaskRegistrationProperties
        {
            public AppliedTaskRegistrationProperties()
            {
                this.Properties = new Dictionary<AppliedTaskRegistrationPropertyName, string>();
            }
            public DateTime? ExpirationDate { get; set; }
            public Dictionary<AppliedTaskRegistrationPropertyName, string> Properties { get; set; }
        }
    }
}
