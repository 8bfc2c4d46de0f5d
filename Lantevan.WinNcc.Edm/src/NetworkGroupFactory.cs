/*
 * Builds network groups: each is named through the repository, added to a network and saved. One
 * overload takes the next group identifier from the network itself. The other takes an identifier
 * from the caller and uses the passed network object as it is.
 */
using System;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The factory class of <see cref="Lantevan.WinNcc.Edm.NetworkGroup"/>
    /// </summary>
    public class NetworkGroupFactory : NetworkObjectFactory, INetworkGroupFactory
    {
        /// <summary>
        /// Used as the parameter name of the ArgumentNullException thrown by both overloads.
        /// </summary>
        private const string NetworkParameterName = "Network";

        public NetworkGroupFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer) { }

        /// <summary>
        /// Creates a new instance of the <see cref="Lantevan.WinNcc.Edm.NetworkGroup"/> class.
        /// </summary>
        public NetworkGroup Create(string name, string description, Network network)
        {
            if (network == null)
            {
                throw new ArgumentNullException(NetworkParameterName, Resources.NetworkIsNullExceptionMessage);
            }
            // The group is bound to the network reloaded from the repository by id. Its identifier
            // and membership come from the passed network instance.
            var result = new NetworkGroup(Repository.GetById<Network>(network.Id))
            {
                InnerNetworkIdentifier = network.GetNextNetworkGroupIdentifier(),
                Description = description
            };
            result.SetName(name, Repository);
            result.AddToNetwork(network);
            // Saving comes after the name and network membership are set, so the stored group
            // already carries both.
            Repository.Save(result);
            return result;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Lantevan.WinNcc.Edm.NetworkGroup"/> class.
        /// </summary>
        public NetworkGroup Create(string name, Network network, int innerNetworkIdentifier)
        {
            if (network == null)
            {
                throw new ArgumentNullException(NetworkParameterName, Resources.NetworkIsNullExceptionMessage);
            }

            // The network is not reloaded here, and the caller's identifier is assigned as given.
            var result = new NetworkGroup(network) { InnerNetworkIdentifier = innerNetworkIdentifier };
            result.SetName(name, Repository);
            result.AddToNetwork(network);
            Repository.Save(result);
            return result;
        }
    }
}
