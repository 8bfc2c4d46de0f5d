/*
 * Registration view model for the HW applied task that only selects its additional-properties
 * template and turns off forced validation-context updates; the one-argument constructor passes a
 * null editing node context.
 */
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class HwAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public HwAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public HwAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "HWAppliedTasRegistrationAdditionalPropertiesTemplate";
        }

        /// <summary>
        /// Always false, whatever the state of the model.
        /// </summary>
        public override bool ForceValidationContextUpdate
        {
            get
            {
                return false;
            }
        }
    }
}
