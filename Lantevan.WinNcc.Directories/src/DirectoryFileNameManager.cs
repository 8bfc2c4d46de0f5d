/*
 * Maps a dictionary type to its file name, mostly a lowercase prefix plus the node's inner network
 * identifier as four uppercase hex digits. Types without a case here, and NodeXnw for
 * non-coordinators, get an empty string.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	public class DirectoryFileNameManager
	{
		public string GetDirectoryFileName(NetworkNode node, DictionaryType dictionaryType)
		{
			// For example, InnerNetworkIdentifier 26 gives "001A", so the APN name is
			// "apn001A.txt".
			string innerIdHex = string.Format("{0:X4}", node.InnerNetworkIdentifier);
			switch (dictionaryType)
			{
				case DictionaryType.Dns:
					return string.Format("Dns.txt");
				case DictionaryType.Apn:
					return string.Format("apn{0}.txt", innerIdHex);
				case DictionaryType.Apu:
					return string.Format("apu{0}.txt", innerIdHex);
				case DictionaryType.Apa:
					return string.Format("apa{0}.txt", innerIdHex);
				case DictionaryType.Apc:
					return string.Format("apc{0}.txt", innerIdHex);
				case DictionaryType.Apl:
					return string.Format("apl{0}.txt", innerIdHex);
				case DictionaryType.Aps:
					return string.Format("aps{0}.txt", innerIdHex);
				case DictionaryType.Api:
					return string.Format("api{0}.txt", innerIdHex);
				case DictionaryType.NodeMap:
					// Coordinators are named by NumberInsideNetwork in decimal, e.g. 5 gives
					// "NODE5.map", while other nodes use the hex identifier, e.g. "NODE001A.map".
					// NodeTun follows the same rule.
					if (node is Coordinator)
					{
						return string.Format("NODE{0:d}.map", (node as Coordinator).NumberInsideNetwork);
					}
					return string.Format("NODE{0:X4}.map", node.InnerNetworkIdentifier);
				case DictionaryType.NodeXnw:
					if (node is Coordinator)
					{
						return string.Format("NODE{0:d}.xnw", (node as Coordinator).NumberInsideNetwork);
					}
					break;
				case DictionaryType.NodeTun:
					if (node is Coordinator)
					{
						return string.Format("NODE{0:d}.tun", (node as Coordinator).NumberInsideNetwork);
					}
					return string.Format("NODE{0:X4}.tun", node.InnerNetworkIdentifier);
				case DictionaryType.ApnCrg:
					return string.Format("apn{0}.crg", innerIdHex);
				// From here on the names are fixed and ignore the node, as Dns does.
				case DictionaryType.ExtNet:
					return "EXTNET.DOC";
				case DictionaryType.IplirAddr:
					return "IPLIRADR.DOC";
				case DictionaryType.NMatrix:
					return "NMAtrix.DAT";
				case DictionaryType.NodeName:
					return "Nodename.doc";
				case DictionaryType.LantevanRe:
					return "lantevan.re";
				case DictionaryType.ConfigXml:
					return "config.xml";
				case DictionaryType.drametecXml:
					return "drametec.xml";
			}
			return string.Empty;
		}
	}
}
