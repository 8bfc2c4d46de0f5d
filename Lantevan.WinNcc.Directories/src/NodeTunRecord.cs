/*
 * Record that renders a node's tunnel count after its network and inside-network ids.
 */
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
	public class NodeTunRecord : AbstractRecord
	{
		public int Id { get; set; }

		public int InsideNetworkId { get; set; }

		public int NetworkId { get; set; }

		public int Tunnels { get; set; }

		public override string GetStringValue()
		{
			// E.g. NetworkId 1, InsideNetworkId 26 and Tunnels 3 give "0001001A0 3".
			return string.Format("{0:X4}{1:X4}0 {2}", NetworkId, InsideNetworkId, Tunnels);
		}
	}
}
