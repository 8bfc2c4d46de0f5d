/*
 * Used for both NccPolicy and IPSecConfig: Coordinator node type, IgnoreAllSufficientFlag true,
 * and VipnetIPSec as the required task group instead of a list of required tasks.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class IPSecAppliedTaskRule : AppliedTaskRule
    {
        public IPSecAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override bool IgnoreAllSufficientFlag { get { return true; } }
        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }
        protected override AppliedTaskGroup? RequiredTaskGroup { get { return AppliedTaskGroup.VipnetIPSec; } }
    }
}
