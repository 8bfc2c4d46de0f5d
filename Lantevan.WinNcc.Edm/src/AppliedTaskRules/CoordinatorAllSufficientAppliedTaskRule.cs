/*
 * Shared by every code the factory lists under this class, each getting its own instance; it
 * reports Coordinator as node type and IsAllSufficient as true.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class CoordinatorAllSufficientAppliedTaskRule : AppliedTaskRule
    {
        public CoordinatorAllSufficientAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IsAllSufficient { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }
    }
}
