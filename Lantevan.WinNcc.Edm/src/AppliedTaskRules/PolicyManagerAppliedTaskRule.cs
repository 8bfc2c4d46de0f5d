/*
 * Rule for PolicyManager: Workstation node type, ForbiddenTaskOnNetwork returning its own code
 * PolicyManager, and Ncc as required task, Ncc itself being governed by NccAppliedTaskRule.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class PolicyManagerAppliedTaskRule : AppliedTaskRule
    {
        public PolicyManagerAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override AppliedTaskNumber? ForbiddenTaskOnNetwork { get { return AppliedTaskNumber.PolicyManager; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }

        protected override AppliedTaskNumber[] RequiredTasks { get { return new[] { AppliedTaskNumber.Ncc }; } }
    }
}
