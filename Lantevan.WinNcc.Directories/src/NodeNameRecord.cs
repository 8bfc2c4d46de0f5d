using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// запись файла имён узлов
	/// </summary>
	public class NodeNameRecord : AbstractRecord
	{
		/// <summary>
		/// номер координатора
		/// </summary>
		public int CoordinatorNumber { get; set; }

		/// <summary>
		/// номер во внутренней сети
		/// </summary>
		public int InnerNetworkIdentifier { get; set; }

		/// <summary>
		/// имя узла
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// номер сети
		/// </summary>
		public int NetworkNumber { get; set; }

		/// <summary>
		/// тип узла
		/// </summary>
		public string NodeType { get; set; }

		/// <summary>
		/// номер ресурса
		/// </summary>
		public int NumberOnCoordinator { get; set; }

		/// <summary>
		/// Name is left-aligned and padded to 50 characters, with longer names kept whole. The
		/// numbers are four-digit upper-case hex: network 1, coordinator 2, number 3 give
		/// "000000010002000300010004" for inner id 4.
		/// </summary>
		public override string GetStringValue()
		{
			return string.Format("{0,-50} {1:d1} {2} 0000{3:X4}{4:X4}{5:X4} {6:X4}{7:X4}", Name, 1, NodeType, NetworkNumber, CoordinatorNumber, NumberOnCoordinator, NetworkNumber, InnerNetworkIdentifier);
		}
	}
}
