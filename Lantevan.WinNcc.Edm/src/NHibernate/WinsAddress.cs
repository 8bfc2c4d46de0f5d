/*
 * Derives WinsAddress from DnsWinsAddress without adding members; its constructors only pass
 * arguments through.
 */
namespace Lantevan.WinNcc.Edm.NHibernate
{
    public class WinsAddress : DnsWinsAddress
    {
        public WinsAddress()
        {
        }

        public WinsAddress(NetworkNode networkNode, string ipAddress)
            : base(networkNode, ipAddress)
        {
        }
    }
}
