/*
 * Configures the shared registration view model with its own template and turns off the automatic
 * background validation-context build.
 */
using Lantevan.WinNcc.Contracts.Dto;
namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class CommunicationAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public CommunicationAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public CommunicationAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base (contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "CommunicationAppliedTasRegistrationAdditionalPropertiesTemplate";
        }

        /// <summary>
        /// Returning false skips the constructor's background build, so HasValidationContext stays
        /// false until SetAdditionalPropertiesValidationContext is called.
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
