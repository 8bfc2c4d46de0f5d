using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Файл APC*.TXT.
	/// </summary>
	public class ApcTxtFile : AafRecord
	{
		private readonly ApcBuilder apcBuilder;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ApcTxtFile"/>.
		/// </summary>
		/// <param name="apcBuilder">Построитель данных.</param>
		public ApcTxtFile(ApcBuilder apcBuilder)
		{
			this.apcBuilder = apcBuilder;
		}

		/// <summary>
		/// Тип словаря.
		/// </summary>
		public override DictionaryType DictionaryType
		{
			get
			{
				return DictionaryType.Apc;
			}
		}

		/// <summary>
		/// Заполняет словарь.
		/// </summary>
		public override void Generate(NetworkNode node)
		{
			// Example: inner id 26 gives "APC001A.TXT".
			FileName = string.Format("APC{0:X4}.TXT", node.InnerNetworkIdentifier);

			// Records are written one per line in the order the builder returns them.
			foreach (var record in apcBuilder.FillApcForNetworkNode(node.Id))
			{
				Write(record);
			}
		}
	}
}
