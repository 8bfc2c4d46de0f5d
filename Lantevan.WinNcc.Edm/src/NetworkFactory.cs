using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using System;
using System.Linq;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров защищенных сетей (<see cref="Network" />).
    /// </summary>
    public class NetworkFactory
    {
        /// <summary>
        /// Создает экземпляр зависимой защищенной сети (<see cref="Network" />).
        /// </summary>
        /// <param name="number">Номер защищенной сети.</param>
        /// <param name="parent">Родительская защищенная сеть.</param>
        /// <param name="licenseInfo">Данные лицензии.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Экземпляр зависимой защищенной сети (<see cref="Network" />).</returns>
        public Network CreateDependentNetwork(int number, Network parent, LicenseInfo licenseInfo, IEntityRepository repository)
        {
            // isUnique is true, so the default name "network number N" has to be unique; otherwise
            // SetName decides what happens on a clash.
            var network = CreateTrustedNetwork(number, repository, true);
            // The parent is set after CreateTrustedNetwork has already saved the network, so the
            // saved row does not yet reflect the parent link.
            network.SetParent(parent);

            var licenseFactory = new LicenseFactory();

            // The returned licence is discarded; the licence stays attached only through whatever
            // the License constructor does with the network.
            licenseFactory.Create(network, licenseInfo);

            return network;
        }

        /// <summary>
        /// Создает экземпляр собственной защищенной сети (<see cref="Network" />) по переданным параметрам.
        /// </summary>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="networkName">Имя сети.</param>
        /// <param name="groupFactory">Фабрика групп сетевых объектов.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Экземпляр собственной защищенной сети (<see cref="Network" />).</returns>
        public Network CreateOwnNetwork(int networkNumber, string networkName, INetworkGroupFactory groupFactory, IEntityRepository repository)
        {
            // Only one own network is allowed, and this check must run before anything is saved.
            if (repository.GetOwnNetwork() != null)
            {
                throw new InvalidOperationException("Own network already exists in the database.");
            }

            if (string.IsNullOrWhiteSpace(networkName))
            {
                // A blank or whitespace name falls back to the localized default.
                networkName = Resources.MyNetwork;
            }

            var ownNetwork = new Network
            {
                Number = networkNumber,
                IsOwnNetwork = true,
                SoftwareType = "CUSTOM 4.X",
                MaxVer = 2
            };

            // SetName receives the repository, presumably for its uniqueness check, and it runs
            // before Save, so a rejected name leaves nothing persisted.
            ownNetwork.SetName(networkName, repository);

            repository.Save(ownNetwork);
            // The "all network" group needs the saved network, so this call must stay after Save.
            groupFactory.Create(Resources.AllNetwork, ownNetwork, 0);

            return ownNetwork;
        }

        /// <summary>
        /// Создает экземпляр доверенной защищенной сети (<see cref="Network" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя защищенной сети.</param>
        /// <param name="number">Номер защищенной сети.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="isUnique">Значение, показывающее, должно ли имя защищенной быть уникальным.</param>
        /// <returns>Экземпляр доверенной защищенной сети (<see cref="Network" />).</returns>
        public Network CreateTrustedNetwork(string name, int number, IEntityRepository repository, bool isUnique = true)
        {
            var network = new Network
            {
                Number = number,
                IsOwnNetwork = false,
                MaxVer = 1,
                SoftwareType = "CUSTOM 3.X"
            };

            // The name is set before Save, so a name failure leaves no row behind.
            network.SetName(name, repository, isUnique);

            repository.Save(network);

            return network;
        }

        /// <summary>
        /// Создает экземпляр сущности защищенной сети.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Экземпляр сущности защищенной сети.</returns>
        public Network CreateTrustedNetwork(IEntityRepository repository)
        {
            var allNetworks = repository.GetAll<Network>();

            // With no networks the number is 1; otherwise it is the maximum plus 2, so with a
            // maximum of 5 the new network gets 7.
            int networkNumber = !allNetworks.Any() ? 1 : allNetworks.Max(item => item.Number) + 2;

            // A GUID name avoids clashing with any existing network name under the unique-name
            // check.
            var trustedNetwork = CreateTrustedNetwork(Guid.NewGuid().ToString(), networkNumber, repository);
            // The network was already saved inside the overload and is now also added; both calls
            // reach the repository for the same entity.
            repository.Add(trustedNetwork);
            return trustedNetwork;
        }

        /// <summary>
        /// Создает экземпляр доверенной защищенной сети (<see cref="Network" />) по переданным параметрам.
        /// </summary>
        /// <param name="number">Номер защищенной сети.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="isUnique">Значение, показывающее, должно ли имя защищенной быть уникальным.</param>
        /// <returns>Экземпляр доверенной защищенной сети (<see cref="Network" />).</returns>
        public Network CreateTrustedNetwork(int number, IEntityRepository repository, bool isUnique = true)
        {
            // The name is built from the number through a resource format, so for number 7 the
            // name is the formatted string for 7.
            var networkName = string.Format(Resources.NetworkNumber, number);
            var network = CreateTrustedNetwork(networkName, number, repository, isUnique);

            return network;
        }
    }
}
