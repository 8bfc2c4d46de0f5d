/*
 * Rule for ViPNetFailover: Coordinator node type, IgnoreAllSufficientFlag true, and VipnetFailover
 * as the required task group, a pattern the 100, 1000 and 2000 rules repeat with other groups.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class VipnetFailoverAppliedTaskRule : AppliedTaskRule
    {
        public VipnetFailoverAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }

        protected override AppliedTaskGroup? RequiredTaskGroup { get { return AppliedTaskGroup.VipnetFailover; } }
    }
}
