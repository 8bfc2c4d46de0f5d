/*
 * Keeps every base default and limits nodes only to workstations or coordinators, through
 * NodeType.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class WorkstationAndCoordinatorAppliedTaskRule : AppliedTaskRule
    {
        public WorkstationAndCoordinatorAppliedTaskRule(AppliedTaskNumber code)
            : base(code)
        {
        }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.WorkstationOrCoordinator; } }
    }
}
