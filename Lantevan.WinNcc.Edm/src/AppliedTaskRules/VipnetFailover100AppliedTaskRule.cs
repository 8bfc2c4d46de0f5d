/*
 * Rule for ViPNetFailover100: Coordinator node type, IgnoreAllSufficientFlag true, and
 * VipnetFailoverFtp as the required task group.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class VipnetFailover100AppliedTaskRule : AppliedTaskRule
    {
        public VipnetFailover100AppliedTaskRule(AppliedTaskNumber code) : base(code) { }

        protected override bool IgnoreAllSufficientFlag { get { return true; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Coordinator; } }

        protected override AppliedTaskGroup? RequiredTaskGroup
        {
            get { return AppliedTaskGroup.VipnetFailoverFtp; }
        }

        /// <summary>
        /// The only failover rule with a task forbidden on the node: VipnetSDP, a code the factory
        /// maps to CoordinatorAllSufficientAppliedTaskRule.
        /// </summary>
        protected override AppliedTaskNumber[] ForbiddenTasksOnNode
        {
            get { return new[] { AppliedTaskNumber.VipnetSDP }; }
        }
    }
}
