/*
 * Base factories hold the property setup shared by derived factories. NetworkObjectFactory joins
 * an object to its network and sets its name and description. LinkableObjectFactory adds the
 * collective type identifier, which CollectiveTypeProvider derives from the repository and the
 * network.
 */
namespace Lantevan.WinNcc.Edm
{
    public abstract class NetworkObjectFactory : BaseFactory
    {
        protected NetworkObjectFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {

        }

        protected void SetPropertiesForNetworkObject(NetworkObject networkObject, string name, Network network, string description)
        {

            // The object joins the network before SetName runs, and the description is stored as
            // given, including null.
            networkObject.AddToNetwork(network);
            networkObject.SetName(name, this.Repository);
            networkObject.Description = description;
        }

    }


    public abstract class LinkableObjectFactory : NetworkObjectFactory
    {
        public LinkableObjectFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {

        }


        /// <summary>
        /// Virtual, so a derived factory can replace how the collective type identifier is chosen.
        /// </summary>
        protected virtual void SetPropertiesForLinkableNetworkObject(LinkableNetworkObject linkableNetworkObject, Network network)
        {
            linkableNetworkObject.SetCollectiveTypeIdentifier(NHibernate.CollectiveTypeProvider.Get(Repository, network));
        }
    }
}
