namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// тип межсетевого экрана
	public enum IgFirewallType
	{
        /// Тип A, др наименования:SkyDNS, White List
		FirewallTypeA = 0,
        /// Тип D, др наименования:Range S
		FirewallTypeD=1
	}
}
