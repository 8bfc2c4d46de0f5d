using Lantevan.WinNcc.Core;
using System;
using Lantevan.WinNcc.Edm.Properties;
using Unity;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Provides methods to create instances of both class <see cref="Division"/> and its descendants.
    /// </summary>
    public class DivisionFactory : LinkableObjectFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DivisionFactory"/> class.
        /// </summary>
        /// <param name="repository">The entity repository.</param>
        /// <param name="licenseContainer">The license container.</param>
        [InjectionConstructor]
        public DivisionFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="Division"/> class with the initial values for optional parameters.
        /// </summary>
        /// <param name="name">The name of the new division.</param>
        /// <param name="network">The network where the division is placed.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="network"/> is <c>null</c>.
        /// </exception>

        public Division Create(string name, Network network)
        {
            // Same as the three-argument Create with no description.
            return Create(name, network, null);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Division"/> class.
        /// </summary>
        /// <param name="name">The name of the new division.</param>
        /// <param name="network">The network where the division is placed.</param>
        /// <param name="description">The description of the division.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="network"/> is <c>null</c>.
        /// </exception>
        public Division Create(string name, Network network, string description)
        {
            if (network == null)
            {
                throw new ArgumentNullException(name, Resources.NetworkIsNullExceptionMessage);
            }
            // Despite its name, networkId holds the Network loaded from the repository by id. The
            // division is built on that instance and added to it, not to the caller's object.
            var networkId = Repository.GetById<Network>(network.Id);
            // A new division starts with the default key value and no password data.
            var division = new Division(networkId)
            {
                Id = DefaultPrimaryKeyValue,
                Description = description,
                PasswordData = null,
                PasswordDataVersion = null
             };
            SetPropertiesForLinkableNetworkObject(division, network);
            division.SetName(name, Repository);
            division.AddToNetwork(networkId);
            Repository.Save(division);
            return division;
        }

        /// <summary>
        /// Sets the collective type and the plain network object properties only. It does not call
        /// SetName or AddToNetwork, so the division is not added to the network's collection here.
        /// </summary>
        internal Division Create(string name, Network network, int collectiveTypeIdentifier)
        {
            if (network == null)
            {
                throw new ArgumentNullException(name, Resources.NetworkIsNullExceptionMessage);
            }
            var division = new Division
            {
                Id = DefaultPrimaryKeyValue,
                Description = null
            };
            division.CollectiveTypeIdentifier = collectiveTypeIdentifier;
            SetPropertiesForNetworkObject(division, name, network, null);
            Repository.Save(division);
            return division;
        }
    }
}
