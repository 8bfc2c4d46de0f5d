/*
 * Converts between stored firewall settings, which combine a UseFirewall flag with a FirewallType,
 * and the SelectedFirewall choice used in the interface. It also derives whether a TCP tunnel is
 * on by default. A round trip does not always restore the original value: settings with
 * UseFirewall false and type DynamicNAT map to None, and None maps back to StaticNAT.
 */
namespace Lantevan.WinNcc.UICommon.Extensions
{
    using System;

    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.UICommon.Enums;

    /// <summary>
    /// Расширения для типов брандмауэра
    /// </summary>
    public static class FirewallTypeExtensions
    {
        /// <summary>
        /// Получить выбранный брандмауэр
        /// </summary>
        /// <param name="settings">Сетевые настройки</param>
        /// <returns>Выбранный брандмауэр</returns>
        public static SelectedFirewall GetSelectedFirewall(this BaseFirewallSettings settings)
        {
            // When UseFirewall is false, the stored FirewallType is ignored and None is returned.
            if (!settings.UseFirewall)
            {
                return SelectedFirewall.None;
            }

            switch (settings.FirewallType)
            {
                case FirewallType.StaticNAT:
                    {
                        return SelectedFirewall.StaticNAT;
                    }

                case FirewallType.DynamicNAT:
                    {
                        return SelectedFirewall.DynamicNAT;
                    }

                case FirewallType.Coordinator:
                    {
                        return SelectedFirewall.Coordinator;
                    }

                case FirewallType.RequestOnIPServer:
                    {
                        return SelectedFirewall.RequestOnIPServer;
                    }

                default:
                    {
                        // An unrecognised FirewallType value throws. The whole settings object,
                        // not the type, is reported as the actual value.
                        throw new ArgumentOutOfRangeException("settings", settings, null);
                    }
            }
        }

        /// <summary>
        /// Получить признак использования TCP-туннеля по умолчанию
        /// </summary>
        /// <param name="firewallType">Выбранный брандмауэр</param>
        /// <returns>Использовать ли TCP-туннель по умолчанию</returns>
        public static bool GetDefaultUseTcpTunnel(this SelectedFirewall firewallType)
        {
            // The result is true for None and StaticNAT, and false for DynamicNAT, Coordinator and
            // RequestOnIPServer.
            return firewallType == SelectedFirewall.None
                   || firewallType == SelectedFirewall.StaticNAT;
        }

        /// <summary>
        /// Получить тип брандмауэра по выбранному в интерфейсе
        /// </summary>
        /// <param name="firewall">Выбранный брандмауэр</param>
        /// <returns>Тип брандмауэра</returns>
        public static FirewallType GetFirewallType(this SelectedFirewall firewall)
        {
            switch (firewall)
            {
                case SelectedFirewall.StaticNAT:
                    {
                        return FirewallType.StaticNAT;
                    }

                case SelectedFirewall.DynamicNAT:
                    {
                        return FirewallType.DynamicNAT;
                    }

                case SelectedFirewall.Coordinator:
                    {
                        return FirewallType.Coordinator;
                    }

                case SelectedFirewall.RequestOnIPServer:
                    {
                        return FirewallType.RequestOnIPServer;
                    }

                // None has no FirewallType counterpart and yields StaticNAT, so None and StaticNAT
                // give the same FirewallType here.
                case SelectedFirewall.None:
                    {
                        return FirewallType.StaticNAT;
                    }
                default:
                    {
                        throw new ArgumentOutOfRangeException("firewall", firewall, null);
                    }
            }
        }
    }
}
