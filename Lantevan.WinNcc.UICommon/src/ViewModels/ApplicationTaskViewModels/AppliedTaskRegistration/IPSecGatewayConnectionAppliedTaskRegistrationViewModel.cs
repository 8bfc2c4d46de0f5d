/*
 * Mirrors the IPsec client-to-site view model, but for gateway connections. It picks its own
 * template and shares the same help topic. AllowInfinite is taken once from the own license's
 * server-connection limit at construction. On each validation context change, the minimum, maximum
 * and licensed gateway-connection counts are refreshed and announced one by one so bound controls
 * pick up the new limits.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class IPSecGatewayConnectionAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        /// <summary>
        /// Delegates with no editing network node context.
        /// </summary>
        public IPSecGatewayConnectionAppliedTaskRegistrationViewModel(DtoContext contextBase)
            : this(contextBase, null)
        {
        }

        public IPSecGatewayConnectionAppliedTaskRegistrationViewModel(DtoContext contextBase, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(contextBase, editingNetworkNodeContext)
        {
            ViewModelTemplate = "IPSecGatewayConnectionAdditionalPropertiesTemplate";
            LicenseDto license = ViewModel.service.GetOwnLicense();
            // Read from ServerConnectionsInIpSecCount of the service's own license, not from
            // LicenseInfo, and never refreshed afterwards.
            AllowInfinite = license.LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount.IsUnlimited;

            HelpTopicIdentifier = "Configuring_Parameters_IPsec_roles.htm";
        }

        public bool AllowInfinite { get; protected set; }

        /// <summary>
        ///     Максимальное количество шлюзовых соединений.
        /// </summary>
        public int MaxIPSecGatewayConnectionCount { get; private set; }

        /// <summary>
        ///     Минимальное количество шлюзовых соединений.
        /// </summary>
        public int MinIPSecGatewayConnectionCount { get; private set; }

        /// <summary>
        ///     Лицензионное количество шлюзовых соединений.
        /// </summary>
        public int IPSecGatewayConnectionLicenseCount { get; private set; }

        protected override void ValidationContextChanged()
        {
            // Called first so the base class finishes its own update before the
            // IPSecGatewayConnectionAmount limits are queried.
            base.ValidationContextChanged();

            MinIPSecGatewayConnectionCount = GetPropertyMinimum(AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount);
            Notify(() => MinIPSecGatewayConnectionCount);
            MaxIPSecGatewayConnectionCount = GetPropertyMaximum(AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount);
            Notify(() => MaxIPSecGatewayConnectionCount);
            var licenseMax = LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount;
            // Unlimited maps to 10000000, otherwise IntValue. For example, a license allowing 8
            // connections gives 8.
            IPSecGatewayConnectionLicenseCount = licenseMax.IsUnlimited ? 10000000 : licenseMax.IntValue;
            Notify(() => IPSecGatewayConnectionLicenseCount);
        }
    }
}
