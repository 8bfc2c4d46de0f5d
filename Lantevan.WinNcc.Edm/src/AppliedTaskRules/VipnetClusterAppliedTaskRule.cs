/*
 * Rule for VipNetCluster: Coordinator node type, IgnoreAllSufficientFlag true and MFTUZ as its one
 * required task, the same requirement the Communication rule lists beside ComputerIp.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class VipnetClusterAppliedTaskRule : AppliedTaskRule
    {
        public VipnetClusterAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }

        protected override AppliedTaskNumber[] RequiredTasks
        {
            get { return new[] { AppliedTaskNumber.MFTUZ }; }
        }
    }
}
