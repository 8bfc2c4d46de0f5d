/*
 * Rule for ViPNetFailover500: Coordinator node type and IgnoreAllSufficientFlag true; unlike the
 * other failover rules, it names a required task, VipNetTLSGateway1000R, instead of a required
 * task group.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class VipnetFailover500AppliedTaskRule : AppliedTaskRule
    {
        public VipnetFailover500AppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }

        protected override AppliedTaskNumber[] RequiredTasks
        {
            get { return new[] { AppliedTaskNumber.VipNetTLSGateway1000R, }; }
        }
    }
}
