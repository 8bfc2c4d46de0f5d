/*
 * Registration view model for the web gateway task that, on each validation-context change, copies
 * the allowed minimum and maximum WebGatewayAddressesNumber from the base property-range helpers
 * into bindable properties and raises a change for each.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class WebGateAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public WebGateAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {

        }

        public WebGateAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "WebGateRegistrationAdditionalPropertiesTemplate";
        }

        /// <summary>
        /// Both bounds stay 0 until ValidationContextChanged first runs, and the one-argument
        /// constructor passes a null editing node context.
        /// </summary>
        public int MaxAddressesInWebGateCount { get; private set; }

        public int MinAddressesInWebGateCount { get; private set; }

        protected override void ValidationContextChanged()
        {
            // Runs the base handler before reading the bounds.
            base.ValidationContextChanged();

            MinAddressesInWebGateCount =
                GetPropertyMinimum(AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber);
            Notify(() => MinAddressesInWebGateCount);

            MaxAddressesInWebGateCount =
                GetPropertyMaximum(AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber);
            Notify(() => MaxAddressesInWebGateCount);
        }
    }
}
