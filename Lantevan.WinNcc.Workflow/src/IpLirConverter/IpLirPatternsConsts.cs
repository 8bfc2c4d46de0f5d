using System;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    /// <summary>
    /// Класс, описывающий шаблоны строк ipLir для разных типов адресов и режимов
    /// </summary>
    public static class IplirPatternsConsts
    {
        /// <summary>
        /// Шаблон ручной трансляции адреса (нотация IPAddress:Port) LIR
        /// </summary>
        public const string AddressPortFix = @"^(?<Kgroup>K[0-1]:)*(?<Ip>[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}):(?<Port>([0-9]{1,5}|OUT|out))(?<FIX>:FIX)?$";

        /// <summary>
        /// Шаблон разрешения с помощью DNS-сервера LIR
        /// </summary>
        public const string Dns = @"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?";

        /// <summary>
        /// Шаблон Динамического преобразования лицензий (стандартная трансляция) LIR
        /// </summary>
        public const string Dyn = @"^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$";

        /// <summary>
        /// Шаблон динамического преобразования порта открывающегося серверного приложения LIR
        /// </summary>
        public const string DynAP = @"^(K[0-1]:)?(DYN_AP(:SRV)?)$";

        /// <summary>
        /// Шаблон завязки динамических адресов K100 L4096 FA0 модуля TUNNELS
        /// </summary>
        public const string DynamicOwnIpAddresses = @"(?<ip>\d{1,3}(?:\.\d{1,3}){3})(?::(?<port>(OUT|out|\d{1,5})))";

        /// <summary>
        /// Шаблон динамического преобразования IP-адресов с открытием портов LIR
        /// </summary>
        public const string IpAddressesDynamicNAT = @"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?";

        /// <summary>
        /// Шаблон статического преобразования IP-адресов с открытием портов LIR
        /// </summary>
        public const string IpAddressesStaticNAT = @"[Ee]:(?<OwnIp>\d{1,3}(?:\.\d{1,3}){3})-(?<InnerIp>\d{1,3}(?:\.\d{1,3}){3})(?::(?<Port>(OUT|\d{1,5}|out)))?(?<FIX>:FIX)?";

        /// <summary>
        /// Шаблон IpId установки
        /// </summary>
        public const string Ipid = @"^IPID=";

        /// <summary>
        /// Шаблон разрешения с помощью бездисковой станции LIR
        /// </summary>
        public const string NoProxyAP = @"^(K[0-1]:)?(NOPROXY_AP)$";

        /// <summary>
        /// Шаблон не работать через общие прокси-сервера LIR
        /// </summary>
        public const string Noproxy = @"^(?<Kgroup>K[0-1]:)?(?<Type>NOPROXY)$";

        /// <summary>
        /// Шаблон завязки динамических адресов K100 L1024 FA0 модуля TUNNELS
        /// </summary>
        public const string OwnIpAddresses = @"^((([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9])[.]){3}(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9]));*)+$";

        /// <summary>
        /// Шаблон преобразования для некоторой группы компьютеров
        /// </summary>
        public const string PrId = @"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})";

        /// <summary>
        /// Шаблон транслировать только через общий прокси-сервер LIR
        /// </summary>
        public const string Proxy = @"^(?<Kgroup>K[0-1]:)?(?<Type>PROXY)$";

        /// <summary>
        /// Шаблон разрешения с помощью запроса LIR
        /// </summary>
        public const string Request = @"^(?<Kgroup>K[0-1]:)?(REQUEST)$";

        /// <summary>
        /// Шаблон разрешения с помощью серверного приложения LIR
        /// </summary>
        public const string RequestAP = @"^(K[0-1]:)?(REQUEST_AP)$";

        /// <summary>
        /// Шаблон статического преобразования лицензий (статистическая задержка) LIR
        /// </summary>
        public const string Stat = @"^(?<Kgroup>K[0-1]:)?(?<Type>STAT(?=:|$)):?(?<Port>([0-9]{1,5}|OUT|out))?";

        /// <summary>
        /// Шаблон статического преобразования порта открывающегося серверного приложения LIR
        /// </summary>
        public const string StatAP = @"^(K[0-1]:)?(STAT_AP)$";

        /// <summary>
        /// Шаблон порта tcp-соединение LIR
        /// </summary>
        public const string TcpTunnelPort = @"^TCPVPN:(?<Port>[0-9]{1,5})";

        /// <summary>
        /// Шаблон установки таймаута LIR
        /// </summary>
        public const string Timeout = @"(?<Kgroup>K[0-1]:)?(?<Type>TIMEOUT):(?<Timeout>[0-9].+)";

        /// <summary>
        /// Шаблон определение IP-адреса иного узла через другой L2 узел LIR
        /// </summary>
        public const string Tunnels = @"^[sS]:.+";
    }
}
