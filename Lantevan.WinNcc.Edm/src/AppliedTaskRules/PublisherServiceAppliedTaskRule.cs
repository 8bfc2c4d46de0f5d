/*
 * Rule for PublisherService: Workstation node type, with ForbiddenTaskOnNetwork returning
 * PublisherService, the code this class is registered for, following the same pattern as the Ncc
 * rule.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public class PublisherServiceAppliedTaskRule : AppliedTaskRule
    {
        public PublisherServiceAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override AppliedTaskNumber? ForbiddenTaskOnNetwork { get { return AppliedTaskNumber.PublisherService; } }

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }
    }
}
