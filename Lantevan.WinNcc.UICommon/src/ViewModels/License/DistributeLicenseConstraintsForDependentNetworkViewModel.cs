/*
 * A view model for the distribution constraints of one network, identified by its number.
 * UpdateLicenseConstraintsForNetwork finds the license description whose Name is that number as
 * text. It builds a replacement LicenseInfo that keeps the stored metadata and takes the
 * registrations and network objects from the argument. It then rebuilds Context and marks every
 * context property as changed under the network number. The event handler refreshes the model when
 * a matching modification event answers its own request. The own-network model derives from this
 * class and reuses this handler through its base call.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    ///     Модель представления для окна задания ограничений лицензии на распределение для сети,
    ///     для которой не доступен редактирование
    /// </summary>
    public class DistributeLicenseConstraintsForDependentNetworkViewModel : DistributeLicenseConstraintsViewModel
    {
        /// <summary>
        /// categories defaults to null and is passed to the base as is. The network number is
        /// stored before the hash delegate is replaced.
        /// </summary>
        public DistributeLicenseConstraintsForDependentNetworkViewModel(int networkNumber,
            IEnumerable<LicenseInfoDescription> licenses, IEnumerable<AppliedTaskDto> roles, IEnumerable<LicenseCategory>
            categories = null) : base(licenses, roles, categories)
        {
            NetworkNumber = networkNumber;
            GetHashStringDelegate = () => "0154138D-34DA-49FB-B16E-C6BDB06213E6";
        }

        /// <summary>
        /// Within the shown code this is set only by the constructor. Its text form is the key used
        /// to find this network's entry in Licenses.
        /// </summary>
        public int NetworkNumber { get; private set; }

        /// <summary>
        /// This list also ignores "Used" and "Available", compared with the all-types model.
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
                    "Used",
                    "Available",
                    "LicenseObjectId",
                };
            }
        }

        /// <summary>
        ///     Обновить ограничения для лицензии на распределение для сети, у которой не доступно редактирование
        /// </summary>
        /// <param name="licenseInfo"> Новое описание ограничений лицензии </param>
        public void UpdateLicenseConstraintsForNetwork(LicenseInfo licenseInfo)
        {
            // Matches on the text form of the number: network 12 matches a description named "12".
            // If several match, the first one wins.
            var licenceInfoDescription = Licenses.FirstOrDefault(item => item.Name == NetworkNumber.ToString());
            // If no description matches, the method returns without changing anything, and the
            // argument is left untouched.
            if (licenceInfoDescription == null)
            {
                return;
            }
            var oldInfo = licenceInfoDescription.LicenseInfo;

            // These two calls modify the caller's licenseInfo in place, in this order, before its
            // parts are copied.
            licenseInfo.ResetUnlimitedPropertyIfNotAllowed();
            licenseInfo.AlignDistributedValues();
            // Version, network information, version info, contacts and license properties come
            // from the stored info. Application task registration, its attributes and network
            // objects come from the argument.
            var newInfo = new LicenseInfo(oldInfo.Version, oldInfo.NetworkInformation, oldInfo.VersionInfo,
                licenseInfo.ApplicationTaskRegistration,
                licenseInfo.AppTaskRegistrationAttributes, oldInfo.Contacts, oldInfo.LicenseProperties,
                licenseInfo.NetworkObjects);
            // The replacement carries the same Id and ChangeStamp as the object it replaces.
            newInfo.Id = oldInfo.Id;
            newInfo.ChangeStamp = oldInfo.ChangeStamp;
            licenceInfoDescription.LicenseInfo = newInfo;

            // Context must be rebuilt from the new LicenseInfo before the loop below, because the
            // loop walks Context.Value.
            ReInitializeContext();

            foreach (var property in Context.Value)
            {
                // The key added is the stored info's network number, not the NetworkNumber
                // property, so the two can differ if the data disagree.
                property.ChangedProperties.Add(oldInfo.NetworkInformation.NetworkNumber.ToString());
            }
        }

        #region IModalViewModel

        /// <summary>
        ///     Обновление контекста
        /// </summary>
        protected override void OnEventsOccured(object sender,
            Lantevan.WinNcc.EventHandling.Common.VipNetEventArgs args)
        {
            base.OnEventsOccured(sender, args);

            if (!args.EventsData.OfType<Lantevan.WinNcc.EventHandling.Common.CompositeObjectEventData>().Any(arg => (long)arg.EntityType == 536870912L && arg.EventType == DomainEventType.Modified))
            {
                return;
            }

            if (args.RequestId == RequestId)
            {
                // Unlike the other two models, this handler only refreshes the data and leaves the
                // dialog open.
                Refresh();
            }
        }

        #endregion
    }

}
