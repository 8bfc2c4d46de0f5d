/*
 * Rule for ServerWINS: Network node type, IgnoreAllSufficientFlag true, and ClientForLinux as the
 * one task in ForbiddenTasksOnNode, which is built as a new array on every read.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class ServerWinsAppliedTaskRule : AppliedTaskRule
    {
        public ServerWinsAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override bool IgnoreAllSufficientFlag { get { return true; } }
        protected override AppliedTaskNumber[] ForbiddenTasksOnNode
        {
            get { return new[] { AppliedTaskNumber.ClientForLinux }; }
        }
        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Network; } }
    }
}
