/*
 * Contract for a link between two network objects, with its network id, own-network flag and
 * status.
 */
namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Contracts.Enumerations;

    public interface IObjectsLink2 : INccEntity2
    {
        NetworkObject FirstObject { get; }
        
        bool IsOwnNetworkLink { get; }
        
        LinkStatus LinkStatus { get; }
        
        int NetworkId { get; }
        
        NetworkObject SecondObject { get; }
        
        /// <summary>
        /// LinkStatus has only a getter, so status changes go through this method with a
        /// repository.
        /// </summary>
        void SetLinkStatus(LinkStatus linkStatus, IEntityRepository entityRepository);
    }
}
