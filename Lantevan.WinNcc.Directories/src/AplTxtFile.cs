using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Файл APL*.TXT.
	/// </summary>
	public class AplTxtFile : AafRecord
	{
		/// <summary>
		/// Тип словаря.
		/// </summary>
		public override DictionaryType DictionaryType
		{
			get
			{
				return DictionaryType.Apl;
			}
		}

		/// <summary>
		/// Заполняет словарь.
		/// </summary>
		public override void Generate(NetworkNode node)
		{
			// Only the name is set, so the file stays empty.
			FileName = string.Format("APL{0:X4}.TXT", node.InnerNetworkIdentifier);
		}
	}
}
