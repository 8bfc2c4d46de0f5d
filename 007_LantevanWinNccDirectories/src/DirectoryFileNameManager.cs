using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	public class DirectoryFileNameManager
	{
		public string GetDirectoryFileName(NetworkNode node, DictionaryType dictionaryType)
		{
			// Four-digit upper-case hex of the inner id, e.g. 26 gives "001A".
			string s = string.Format("{0:X4}", node.InnerNetworkIdentifier);
			switch (dictionaryType)
			{
				case DictionaryType.DnsFile:
					return string.Format("Dns.txt");
				case DictionaryType.ApnRoutingPointsFile:
					return string.Format("apn{0}.txt", s);
				case DictionaryType.ApuProtocolsFile:
					return string.Format("apu{0}.txt", s);
				case DictionaryType.ApaPartnerNodesListFile:
					return string.Format("apa{0}.txt", s);
				case DictionaryType.ApcSessionsControlFile:
					return string.Format("apc{0}.txt", s);
				case DictionaryType.AplLicensesFile:
					return string.Format("apl{0}.txt", s);
				case DictionaryType.ApsSubscribersListFile:
					return string.Format("aps{0}.txt", s);
				case DictionaryType.ApiRoutingInformationFile:
					return string.Format("api{0}.txt", s);
				// Coordinators are named by their decimal number inside the network, other nodes
				// by four-digit hex of the inner id.
				case DictionaryType.MapFile:
					if (node is Coordinator)
					{
						return string.Format("NODE{0:d}.map", (node as Coordinator).NumberInsideNetwork);
					}
					return string.Format("NODE{0:X4}.map", node.InnerNetworkIdentifier);
				// XNW files exist only for coordinators; other nodes fall through to an empty
				// name.
				case DictionaryType.XnwFile:
					if (node is Coordinator)
					{
						return string.Format("NODE{0:d}.xnw", (node as Coordinator).NumberInsideNetwork);
					}
					break;
				case DictionaryType.TunFile:
					if (node is Coordinator)
					{
						return string.Format("NODE{0:d}.tun", (node as Coordinator).NumberInsideNetwork);
					}
					return string.Format("NODE{0:X4}.tun", node.InnerNetworkIdentifier);
				case DictionaryType.CertificateRevocationListFile:
					return string.Format("apn{0}.crg", s);
				case DictionaryType.ExtNetDocFile:
					return "EXTNET.DOC";
				case DictionaryType.IpLirAddressesFile:
					return "IPLIRADR.DOC";
				case DictionaryType.NMatrixFile:
					return "NMAtrix.DAT";
				case DictionaryType.NodeNameFile:
					return "Nodename.doc";
				case DictionaryType.License:
					return "lantevan.re";
				case DictionaryType.Config:
					return "config.xml";
				case DictionaryType.Drametec:
					return "drametec.xml";
			}
			// Unknown types, and XNW for non-coordinators, return an empty string.
			return string.Empty;
		}
	}
}
