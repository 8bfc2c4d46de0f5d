/*
 * Workstation-only, all-sufficient rule that also rejects nodes already holding either of two
 * trusted-programs tasks.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class ClientForLinuxAppliedTaskRule : AppliedTaskRule
    {
        public ClientForLinuxAppliedTaskRule(AppliedTaskNumber code) : base(code)
        {
        }

        /// <summary>
        /// A new array is built on each read, and the base check intersects it with the node's
        /// codes, so either code alone rejects the node.
        /// </summary>
        protected override AppliedTaskNumber[] ForbiddenTasksOnNode => new[]
                                                                           {
                                                                               AppliedTaskNumber.CalculationDigestsTrustedApplicationPrograms,
                                                                               AppliedTaskNumber.TrustedProgramsGroupExtension
                                                                           };

        protected override bool IsAllSufficient => true;

        protected override NodeTypeForAppliedTask NodeType => NodeTypeForAppliedTask.Workstation;
    }
}
