/*
 * Shared by five codes in the factory, among them WaysClientCoordinator; it reports Workstation as
 * node type and IsAllSufficient as true.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class WorkstationAllSufficientAppliedTaskRule : AppliedTaskRule
    {
        public WorkstationAllSufficientAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IsAllSufficient { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }
    }
}
