/*
 * Shared by a long list of codes in the factory; it reports None as node type and overrides
 * nothing else.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class NoneNodeTypeAppliedTaskRule : AppliedTaskRule
    {
        public NoneNodeTypeAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.None; } }
    }
}
