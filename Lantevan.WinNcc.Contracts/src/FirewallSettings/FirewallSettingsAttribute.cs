using System;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
	/// <summary>
	/// Сопоставляет класс (настроек МЭ или их проверки) типу узла и типу МЭ.
	/// Равенство атрибутов - по типу узла и типу МЭ, поэтому атрибут служит ключом словаря.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class FirewallSettingsAttribute : Attribute
	{
		public FirewallSettingsAttribute(NodeType nodeType, FirewallType firewallType)
		{
			NodeType = nodeType;
			FirewallType = firewallType;
		}

		public FirewallType FirewallType { get; private set; }

		public NodeType NodeType { get; private set; }
	}
}
