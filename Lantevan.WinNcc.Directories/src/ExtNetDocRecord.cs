using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Запись таблицы EXTNET.DOC
	/// </summary>
	public class ExtNetDocRecord : AbstractRecord
	{
		/// <summary>
		/// Id координатора
		/// </summary>
		public int CoordinatorId { get; set; }

		/// <summary>
		/// Запись IP адреса для указанного рабочего места/конечного узла предусмотренного для
		/// записи в EXTNET.DOC
		/// </summary>
		public string DirectoryRecordIP
		{
			get
			{
				// Type 6 line: network, coordinator and number as four-digit hex, then the address
				// padded to 15. Example: 1, 2, 3 give "000100020003  6 " plus the address.
				return string.Format("{0:X4}{1:X4}{2:X4}  6 {3,-15}", NetworkId, CoordinatorId, NumberOnCoordinator, IPAdress);
			}
		}

		/// <summary>
		/// Запись SMTP адреса
		/// </summary>
		public string DirectoryRecordSMTP
		{
			get
			{
				// Same key as the IP line but with type 7 for the SMTP address.
				return string.Format("{0:X4}{1:X4}{2:X4}  7 {3,-15}", NetworkId, CoordinatorId, NumberOnCoordinator, SMTPAdress);
			}
		}

		/// <summary>
		/// IP адрес
		/// </summary>
		public string IPAdress { get; set; }

		/// <summary>
		/// Идентификатор записи
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Идентификатор сети
		/// </summary>
		public int NetworkId { get; set; }

		/// <summary>
		/// Порядковый номер
		/// </summary>
		public int NumberOnCoordinator { get; set; }

		/// <summary>
		/// SMTP Адрес
		/// </summary>
		public string SMTPAdress { get; set; }

		/// <summary>
		/// This record returns no single line; callers use DirectoryRecordIP and
		/// DirectoryRecordSMTP.
		/// </summary>
		public override string GetStringValue()
		{
			return null;
		}
	}
}
