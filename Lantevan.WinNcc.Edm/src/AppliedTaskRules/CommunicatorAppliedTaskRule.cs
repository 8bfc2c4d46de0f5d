/*
 * Rule for the Communicator code, giving Workstation as node type, setting IgnoreAllSufficientFlag
 * to true and requiring ComputerIp and WaysClientCoordinator.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class CommunicatorAppliedTaskRule : AppliedTaskRule
    {
        public CommunicatorAppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }

        /// <summary>
        /// WaysClientCoordinator is registered in the factory under
        /// WorkstationAllSufficientAppliedTaskRule; a new array is returned on each read.
        /// </summary>
        protected override AppliedTaskNumber[] RequiredTasks
        {
            get
            {
                return new[]
                {
                    AppliedTaskNumber.ComputerIp,
                    AppliedTaskNumber.WaysClientCoordinator
                };
            }
        }
    }
}
