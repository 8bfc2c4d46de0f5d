using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common;


namespace Lantevan.WinNcc.Journals.AuditLogging
{
	/// <summary>
	/// Задает имена атрибутов конфигурационных данных, по которым строится составное значение ключевого поля
	/// </summary>
	public static class AuditEventsHandlerConsts
	{
		/// <summary>
		/// Имя атрибута конфигурационных данных, необдходимого для построения составного идентификатора сетевого узла
		/// </summary>
		public const string Number = "number";


		/// <summary>
		/// Имя атрибута конфигурационных данных, необдходимого для построения составного идентификатора сетевого узла
		/// </summary>
		public const string InnerNetworkIdentifier = "innerNetworkIdentifier";


		/// <summary>
		/// Имя атрибута конфигурационных данных, необдходимого для построения составного идентификатора сетевого узла
		/// </summary>
		public const string Code = "code";


		/// <summary>
		/// Имя атрибута конфигурационных данных, необдходимого для построения составного идентификатора сетевого узла
		/// </summary>
		public const string Name = "name";


		/// <summary>
		/// Наименование свойства события, которое содержит величину первого идентификатора сетевого узла
		/// </summary>
		public const string NetworkNode1ID = "FirstNetworkNode";


		/// <summary>
		/// Наименование свойства события, которое содержит величину второго идентификатора сетевого узла
		/// </summary>
		public const string NetworkNode2ID = "SecondNetworkNode";


		/// <summary>
		/// Наименование свойства события, которое содержит величину первого идентификатора пользователя
		/// </summary>
		public const string User1ID = "FirstLinkedUser";


		/// <summary>
		/// Наименование свойства события, которое содержит величину второго идентификатора пользователя
		/// </summary>
		public const string User2ID = "SecondLinkedUser";


		/// <summary>
		/// Наименование свойтсва события, которое содержит смтп адрес сервера
		/// </summary>
		public const string SmtpAddress = "smtpAddress";


		/// <summary>
		/// Наименование свойтсва события, которое содержит адрес сервера MFTP
		/// </summary>
		public const string MftpAddress = "MftpAddress";


		/// <summary>
		/// Name of the event property holding configuration settings.
		/// </summary>
		public const string ConfigSettings = "configSettings";

		/// <summary>
		/// Name of the event property holding firewall settings.
		/// </summary>
		public const string FirewallSettings = "firewallSettings";


		/// <summary>
		/// Имя атрибута конфигурационных данных, необходимого для построения составного идентификатора сетевого узла
		/// </summary>
		public const string Id = "id";


		/// <summary>
		/// Name of the event property holding tunnel IP ranges.
		/// </summary>
		public const string TunnelIpRanges = "TunnelIpRanges";


		/// <summary>
		/// Name of the event property holding the license version.
		/// </summary>
		public const string LicenseVersion = "LicenseVersion";


		/// <summary>
		/// Name of the event property holding the UseMftp flag.
		/// </summary>
		public const string UseMftp = "UseMftp";


		/// <summary>
		/// Name of the event property holding the UseDns flag.
		/// </summary>
		public const string UseDns = "UseDns";


		/// <summary>
		/// Name of the event property holding the content. These values are matched by exact
		/// string, so letter case matters: "content" is lower case while "UseDns" starts with a
		/// capital.
		/// </summary>
		public const string Content = "content";
	}
}
