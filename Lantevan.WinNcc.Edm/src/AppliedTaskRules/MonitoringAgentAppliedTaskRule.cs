/*
 * Rule for MonitoringAgent: Coordinator node type with CommunicationCheck as the granting task
 * group; unlike the failover and IPSec rules, it sets a granting group rather than a required one.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class MonitoringAgentAppliedTaskRule : AppliedTaskRule
    {
        public MonitoringAgentAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override AppliedTaskGroup? GrantingTaskGroup
        {
            get { return AppliedTaskGroup.CommunicationCheck; }
        }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }
    }
}
