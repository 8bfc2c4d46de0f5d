/*
 * A view model for the window that sets license distribution constraints across all license types.
 * It forwards its data to the base model, replaces the base hash delegate with a constant string
 * and names the properties to ignore. Incoming events first go through the base handler. Only a
 * modification event with the matching entity type code, answering this model's own request, goes
 * further. In that case it shows a result message box and closes the dialog with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    ///     Модель представления для окна задания ограничений лицензии на распределение для всех типов лицензий
    /// </summary>
    public class DistributeAllLicenseConstraintsViewModel : DistributeLicenseConstraintsViewModel
    {
        /// <summary>
        /// Licenses, roles and categories go to the base unchanged. GetHashStringDelegate is then
        /// replaced with one that returns a fixed string, so its value does not depend on the data
        /// passed in.
        /// </summary>
        public DistributeAllLicenseConstraintsViewModel(IEnumerable<LicenseInfoDescription> licenses,
            IEnumerable<AppliedTaskDto> roles, IEnumerable<LicenseCategory> categories) : base(licenses, roles, categories)
        {
            GetHashStringDelegate = () => "6F9E9F11-C1B2-464F-A71B-39EABAF0B269";
        }

        /// <summary>
        /// Returns true unconditionally for this model.
        /// </summary>
        public override bool CanBeFrozen
        {
            get { return true; }
        }

        /// <summary>
        /// A new array is built on each read. Unlike the dependent-network model, "Used" and
        /// "Available" are not in this list.
        /// </summary>
        protected override string[] IgnoredProperties
        {
            get
            {
                return new[]
                {
                    "HasErrors",
                    "General",
                    "Value",
                    "Order",
                    "Name",          
                    "Category",
                    "LicenseObjectId"
                };
            }
        }

        /// <summary>
        ///     Обнаружение окончания процесса рассылки.
        /// </summary>
        protected override void OnEventsOccured(object sender, Lantevan.WinNcc.EventHandling.Common.VipNetEventArgs args)
        {
            // The base handler runs for every event batch, before any filtering below.
            base.OnEventsOccured(sender, args);

            // Continues only if at least one CompositeObjectEventData in the batch has entity type
            // code 536870912 and event type Modified. An empty batch, or one with no such item,
            // returns here.
            if (!args.EventsData.OfType<Lantevan.WinNcc.EventHandling.Common.CompositeObjectEventData>().Any(arg => (long)arg.EntityType == 536870912L && arg.EventType == DomainEventType.Modified))
            {
                return;
            }

            // Events raised by other requests are ignored. Only the reply to this model's own
            // RequestId shows the message and closes the dialog.
            if (args.RequestId == RequestId)
            {
                var messageBoxModel = GetMessageBoxViewModel(Resources.LicenceDistributionUpdated,
                    Resources.SendUpdatedDataToSubNetworks);

                // When no dependent license changed, the expandable extra-info part is hidden and
                // the description is cleared, so only the update message remains.
                if (!DependentLicenseHasChanged)
                {
                    messageBoxModel.ShowAdditionalInfo = false;
                    messageBoxModel.IsExpanded = false;
                    messageBoxModel.Description = string.Empty;
                }

                CustomMessageBox.Show(messageBoxModel,400);
                // The dialog result is set to true only after the Show call returns.
                DialogService.SetDialogResultForWindow(DialogId, true);
            }
        }

    }
}
