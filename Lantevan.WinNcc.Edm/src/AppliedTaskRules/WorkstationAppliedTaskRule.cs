/*
 * Shared by codes such as ComputerIp in the factory; it reports Workstation as node type and
 * overrides nothing else.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class WorkstationAppliedTaskRule : AppliedTaskRule
    {
        public WorkstationAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }
    }
}
