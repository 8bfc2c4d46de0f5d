/*
 * Used for MFTUZ and KlipsMFTUZServer; it sets Coordinator as node type and overrides nothing
 * else.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class CoordinatorAppliedTaskRule : AppliedTaskRule
    {
        public CoordinatorAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }
    }
}
