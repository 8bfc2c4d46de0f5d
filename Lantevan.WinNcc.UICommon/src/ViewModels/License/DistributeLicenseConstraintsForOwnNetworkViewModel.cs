/*
 * A view model for the distribution constraints of an editable network. It reuses the
 * dependent-network model for lookup and updates, and only changes the hash delegate and how the
 * end of distribution is handled. For a matching modification event that answers its own request,
 * it shows a short confirmation and closes the dialog with a true result.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Модель представления для окна задания ограничений лицензии на распределение для сети,
    /// для которой доступен редактирование
    /// </summary>
    public class DistributeLicenseConstraintsForOwnNetworkViewModel : DistributeLicenseConstraintsForDependentNetworkViewModel
    {
        public DistributeLicenseConstraintsForOwnNetworkViewModel(int networkNumber,
            IEnumerable<LicenseInfoDescription> licenses, IEnumerable<AppliedTaskDto> roles, IEnumerable<LicenseCategory> categories = null)
            : base(networkNumber, licenses, roles, categories)
        {
            // The base constructor has already stored the network number and set its own delegate.
            // This line replaces that delegate with a different constant.
            GetHashStringDelegate = () => "1FAD4101-CA63-4EFD-AA1D-A10521250678";
        }

        #region IModalViewModel

        /// <summary>
        ///     Обновление контекста
        /// </summary>
        protected override void OnEventsOccured(object sender, Lantevan.WinNcc.EventHandling.Common.VipNetEventArgs args)
        {
            // The base handler runs the same filter and calls Refresh for a matching event. So for
            // such an event the data are refreshed first, then the message box is shown and the
            // dialog is closed.
            base.OnEventsOccured(sender, args);

            if (!args.EventsData.OfType<Lantevan.WinNcc.EventHandling.Common.CompositeObjectEventData>().Any(arg => (long)arg.EntityType == 536870912L && arg.EventType == DomainEventType.Modified))
            {
                return;
            }

            if (args.RequestId == RequestId)
            {
                // The description is always empty, and the extra-info part is always hidden,
                // whether or not a dependent license changed.
                var messageBoxModel = GetMessageBoxViewModel(Resources.LicenceDistributionUpdated, string.Empty);
                messageBoxModel.ShowAdditionalInfo = false;
                messageBoxModel.IsExpanded = false;
                CustomMessageBox.Show(messageBoxModel, 400);
                DialogService.SetDialogResultForWindow(DialogId, true);
            }
        }

        #endregion
    }

}
