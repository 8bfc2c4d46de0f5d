/*
 * Factory for network groups in a network, either with a description or with an explicit inner
 * network identifier.
 */
namespace Lantevan.WinNcc.Edm
{
    public interface INetworkGroupFactory
    {
        NetworkGroup Create(string name, string description, Network network);

        NetworkGroup Create(string name, Network network, int innerNetworkIdentifier);
    }
}
