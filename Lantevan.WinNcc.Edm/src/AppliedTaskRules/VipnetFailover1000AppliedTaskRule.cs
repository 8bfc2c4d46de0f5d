/*
 * Rule for ViPNetFailover1000: Coordinator node type and IgnoreAllSufficientFlag true, like the
 * other failover rules, with VipnetFailoverGroup as the required task group that sets it apart
 * from them.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class VipnetFailover1000AppliedTaskRule : AppliedTaskRule
    {
        public VipnetFailover1000AppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }

        protected override AppliedTaskGroup? RequiredTaskGroup
        {
            get { return AppliedTaskGroup.VipnetFailoverGroup; }
        }
    }
}
