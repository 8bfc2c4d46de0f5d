/*
 * File name extensions used by the network import, as string constants.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
	public class ImportFileExtensions
	{
		public const string Drametec = ".drametec";

		public const string Reg = ".REG";

		public const string Crl = ".CRL";

		public const string P7S = ".p7s";

		public const string Trl = ".TRL";
	}
}
