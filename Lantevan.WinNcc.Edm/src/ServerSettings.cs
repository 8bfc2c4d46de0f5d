using System;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Представляет настройки серверной части приложения.
	/// </summary>
	public class ServerSettings : DomainObject
	{
		private XDocument settings;

		/// <summary>
		/// Получает или задает настройки.
		/// </summary>
		public virtual string Settings 
		{ 
			// Throws if Settings was never assigned, because the document is still null.
			get { return settings.ToString(); }
			// Invalid XML throws here, so an unparsable value is never stored.
			set { settings = XDocument.Parse(value); } 
		}
		
		/// <summary>
		/// Получает или задает тип настроек.
		/// </summary>
		public virtual SettingsType SettingsType 
		{ 
			// The settings type doubles as the id, giving at most one row per type.
			get { return (SettingsType)Id; }
			// The type can be set only once, while the id is still 0; any later assignment throws.
			set { if (Id != default(int)) throw new InvalidOperationException(Properties.Resources.CannotChangeSettingsType); else Id = (Int32) value; } 
		}
	}
}
