/*
 * Registration view model for the cluster task that, whenever the validation context changes,
 * copies the minimum and maximum allowed EfficientClusterElementsCount from the base
 * property-range helpers into bindable properties and raises a change for each.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class VipNetClusterAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public VipNetClusterAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public VipNetClusterAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "VipNetClusterRegistrationAdditionalPropertiesTemplate";
        }

        /// <summary>
        /// Both bounds read 0 until the first ValidationContextChanged call.
        /// </summary>
        public int MaxClustersInVipNetClusterCount { get; private set; }

        public int MinClustersInVipNetClusterCount { get; private set; }

        protected override void ValidationContextChanged()
        {
            // The base handler runs first; then the bounds are read and notified one at a time,
            // minimum before maximum.
            base.ValidationContextChanged();

            MinClustersInVipNetClusterCount =
                GetPropertyMinimum(AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount);
            Notify(() => MinClustersInVipNetClusterCount);

            MaxClustersInVipNetClusterCount =
                GetPropertyMaximum(AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount);
            Notify(() => MaxClustersInVipNetClusterCount);
        }
    }
}
