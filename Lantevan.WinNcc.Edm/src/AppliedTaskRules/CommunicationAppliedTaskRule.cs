/*
 * Rule for the Communication code: it gives Network as node type and lists ComputerIp and MFTUZ as
 * required tasks, MFTUZ being a code the factory maps to CoordinatorAppliedTaskRule.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class CommunicationAppliedTaskRule : AppliedTaskRule
    {
        public CommunicationAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Network; } }

        protected override AppliedTaskNumber[] RequiredTasks
        {
            get
            {
                return new[]
                {
                    AppliedTaskNumber.ComputerIp,
                    AppliedTaskNumber.MFTUZ,
                };
            }
        }
    }
}
