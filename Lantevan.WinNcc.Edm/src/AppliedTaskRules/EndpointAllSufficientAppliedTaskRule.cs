/*
 * Endpoint-only rule that is all-sufficient: every other registered task must ignore the flag or
 * have a granting group containing this code.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class EndpointAllSufficientAppliedTaskRule : AppliedTaskRule
    {
        public EndpointAllSufficientAppliedTaskRule(AppliedTaskNumber code) : base(code)
        {
        }

        protected override bool IsAllSufficient { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Endpoint; } }
    }
}
