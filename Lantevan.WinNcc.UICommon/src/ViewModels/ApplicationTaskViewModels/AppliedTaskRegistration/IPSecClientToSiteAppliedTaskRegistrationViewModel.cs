/*
 * Backs the settings view for registering the IPsec client-to-site task. It sets a view template
 * and help topic, and exposes the allowed minimum, maximum and licensed number of client sessions
 * for binding. The constructor reads the node's own license once through the service to set
 * AllowInfinite. ValidationContextChanged recomputes the three counts from the base class's
 * property limits and LicenseInfo, raising a change notification after each assignment.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class IPSecClientToSiteAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        /// <summary>
        /// Chains to the full constructor with a null editing network node context.
        /// </summary>
        public IPSecClientToSiteAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public IPSecClientToSiteAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "IPSecClientToSiteAppliedTaskRegistrationViewModelTemplate";
            LicenseDto license = ViewModel.service.GetOwnLicense();
            // Fixed at construction; later license changes do not update it, unlike the counts
            // below.
            AllowInfinite = license.LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount.IsUnlimited;

            HelpTopicIdentifier = "Configuring_Parameters_IPsec_roles.htm";
        }

        public bool AllowInfinite { get; protected set; }

        /// <summary>
        ///     Максимальное количество клиентских сессий.
        /// </summary>
        public int MaxIPSecClientToSiteCount { get; private set; }

        /// <summary>
        ///     Минимальное количество клиентских сессий.
        /// </summary>
        public int MinIPSecClientToSiteCount { get; private set; }

        /// <summary>
        ///     Лицензионное количество клиентских сессий.
        /// </summary>
        public int IPSecClientToSiteLicenseCount { get; private set; }

        protected override void ValidationContextChanged()
        {
            // The base handling runs first, before the session-amount bounds are read through
            // GetPropertyMinimum and GetPropertyMaximum.
            base.ValidationContextChanged();

            MinIPSecClientToSiteCount = GetPropertyMinimum(AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount);
            Notify(() => MinIPSecClientToSiteCount);
            MaxIPSecClientToSiteCount = GetPropertyMaximum(AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount);
            Notify(() => MaxIPSecClientToSiteCount);
            var licenseMax = LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount;
            // An unlimited license yields 10000000; otherwise the licensed integer is used, so an
            // IntValue of 25 gives 25.
            IPSecClientToSiteLicenseCount = licenseMax.IsUnlimited ? 10000000 : licenseMax.IntValue;
            Notify(() => IPSecClientToSiteLicenseCount);
        }
    }
}
