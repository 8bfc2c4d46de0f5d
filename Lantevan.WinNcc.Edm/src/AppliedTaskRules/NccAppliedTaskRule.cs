/*
 * Rule for the Ncc code: Workstation node type, with ForbiddenTaskOnNetwork returning Ncc, the
 * same number the factory registers this class for.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class NccAppliedTaskRule : AppliedTaskRule
    {
        public NccAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override AppliedTaskNumber? ForbiddenTaskOnNetwork { get { return AppliedTaskNumber.Ncc; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }
    }
}
