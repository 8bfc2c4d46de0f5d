/*
 * Supplies the next inner identifier within a network, with separate sequences for network objects
 * and users.
 */
namespace Lantevan.WinNcc.Edm
{
    public interface IInnerNetworkIdentifierProvider
    {
        int GetNextNetworkObjectIdentifier(Network network);
        int GetNextUserIdentifier(Network network);
    }
}
