/*
 * Rule for ServerDNS: WorkstationOrCoordinator node type, IgnoreAllSufficientFlag true, and
 * ClientForLinux in ForbiddenTasksOnNode; it differs from the WINS rule only in its node type.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class ServerDnsAppliedTaskRule : AppliedTaskRule
    {
        public ServerDnsAppliedTaskRule(AppliedTaskNumber code) : base(code) {}
        
        protected override bool IgnoreAllSufficientFlag { get { return true; } }
        protected override AppliedTaskNumber[] ForbiddenTasksOnNode
        {
            get { return new[] { AppliedTaskNumber.ClientForLinux }; }
        }
        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.WorkstationOrCoordinator; } }
    }
}
