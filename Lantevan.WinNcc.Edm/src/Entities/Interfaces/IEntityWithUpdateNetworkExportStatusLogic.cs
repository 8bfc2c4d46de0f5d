/*
 * Two internal contracts for entities that report a network object identifier, which may be null.
 */
namespace Lantevan.WinNcc.Edm.Entities.Interfaces
{
    internal interface IEntityWithUpdateNetworkExportStatusLogic
    {
        int? GetNetworkObjectId();
    }

    internal interface IEntityWithUpdateNetworkExportStatusLogic2
    {
        int? GetNetworkObjectId();
    }
}
