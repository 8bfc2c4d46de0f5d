/*
 * Rule for ViPNetFailover2000: Coordinator node type and IgnoreAllSufficientFlag true, matching
 * the other failover rules, with VipnetFailovers_2_5_2000 as its required task group.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class VipnetFailover2000AppliedTaskRule : AppliedTaskRule
    {
        public VipnetFailover2000AppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }

        protected override AppliedTaskGroup? RequiredTaskGroup
        {
            get { return AppliedTaskGroup.VipnetFailovers_2_5_2000; }
        }
    }
}
