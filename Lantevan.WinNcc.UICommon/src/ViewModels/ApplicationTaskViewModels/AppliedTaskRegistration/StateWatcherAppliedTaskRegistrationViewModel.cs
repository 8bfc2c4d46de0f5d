/*
 * Registration view model for the state watcher task that exposes license limits and per-property
 * bounds for the child-server and managed-node counts. The constructor asks the service for the
 * own license once to set the two unlimited flags. After the base handler,
 * ValidationContextChanged refreshes the minimum and maximum of both counts from the base
 * property-range helpers and takes the license totals from LicenseInfo, raising a notification
 * after each assignment.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class StateWatcherAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        public StateWatcherAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public StateWatcherAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "StateWatcherRegistrationAdditionalPropertiesTemplate";
            // Read only at construction, so the unlimited flags do not follow a later license
            // change, unlike the totals refreshed in ValidationContextChanged.
            var license = ViewModel.service.GetOwnLicense();
            IsDerivedNodesNumberUnlimited = license.LicenseInfo.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount.IsUnlimited;
            IsManagedNodesNumberUnlimited = license.LicenseInfo.AppTaskRegistrationAttributes.NodesInStateWatcherCount.IsUnlimited;
        }

        public bool IsDerivedNodesNumberUnlimited { get; private set; }

        public bool IsManagedNodesNumberUnlimited { get; private set; }

        /// <summary>
        /// The minimum and maximum values stay 0 until ValidationContextChanged first runs.
        /// </summary>
        public int MaxChildServersInStateWatcherCount { get; private set; }

        public int MaxNodesInStateWatcherCount { get; private set; }

        public int MinChildServersInStateWatcherCount { get; private set; }

        public int MinNodesInStateWatcherCount { get; private set; }

        /// <summary>
        /// These totals have public setters, and the next ValidationContextChanged call overwrites
        /// them.
        /// </summary>
        public int TotalChildServersInLicense { get; set; }

        public int TotalNodesInLicense { get; set; }

        protected override void ValidationContextChanged()
        {
            base.ValidationContextChanged();

            MinChildServersInStateWatcherCount =
                GetPropertyMinimum(AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber);
            Notify(() => MinChildServersInStateWatcherCount);
            MaxChildServersInStateWatcherCount =
                GetPropertyMaximum(AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber);
            Notify(() => MaxChildServersInStateWatcherCount);

            MinNodesInStateWatcherCount =
                GetPropertyMinimum(AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber);
            Notify(() => MinNodesInStateWatcherCount);
            MaxNodesInStateWatcherCount =
                GetPropertyMaximum(AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber);
            Notify(() => MaxNodesInStateWatcherCount);

            // Both totals come from LicenseInfo rather than a new service call and are converted
            // by GetIntValuerOrLargeUnlimitedValue, while the constructor uses the raw IsUnlimited
            // flags.
            TotalChildServersInLicense = LicenseInfo.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount.GetIntValuerOrLargeUnlimitedValue();
            Notify(() => TotalChildServersInLicense);
            TotalNodesInLicense = LicenseInfo.AppTaskRegistrationAttributes.NodesInStateWatcherCount.GetIntValuerOrLargeUnlimitedValue();
            Notify(() => TotalNodesInLicense);
        }
    }
}
