/*
 * Rule for ConServer: Workstation node type and ComputerIp as the sole required task, matching the
 * push notification server rule declared with the factory.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class ConServerAppliedTaskRule : AppliedTaskRule
    {
        public ConServerAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }

        protected override AppliedTaskNumber[] RequiredTasks { get { return new[] { AppliedTaskNumber.ComputerIp }; } }
    }
}
