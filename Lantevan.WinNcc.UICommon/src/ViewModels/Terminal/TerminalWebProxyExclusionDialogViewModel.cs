using System;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
    /// Представляет модель представления для добавления исключения или его редактирования. 
    /// </summary>
    public class TerminalWebProxyExclusionDialogViewModel : ViewModel
    {
        private readonly string initialAddressValue;
        private bool useDns;
        private bool useIp;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalWebProxyExclusionDialogViewModel"/>. 
        /// </summary>
        public TerminalWebProxyExclusionDialogViewModel(TerminalWebProxyExclusionViewModel viewModel)
        {
            ViewModelTemplate = "TerminalWebProxyExclusionTemplate";
            initialAddressValue = viewModel.Address;
            // An empty address opens in IP mode, so a new exclusion starts as an IP entry;
            // anything that is a valid IP, with or without a mask, also opens as IP.
            if (string.IsNullOrEmpty(viewModel.Address) || IpAddressValidator.ValidateWithOptionalMask(viewModel.Address))
            {
                UseIp = true;
                IpAddress = viewModel.Address;
            }
            else
            {
                // Any address that is not a valid IP is treated as a DNS name, even one that is
                // not a valid DNS name either.
                UseDns = true;
                DnsAddress = viewModel.Address;
            }
        }

        /// <summary>
        /// Получает адрес исключения в формате DNS. 
        /// </summary>
        public string DnsAddress { get; private set; }

        /// <summary>
        /// Получает адрес исключения в формате IP. 
        /// </summary>
        public string IpAddress { get; private set; }

        /// <summary>
        /// Получает или задает, использовать ли DNS. 
        /// </summary>
        public bool UseDns
        {
            get { return useDns; }
            set
            {
                useDns = value;
                // Both address fields are re-notified so the validation in the indexer, which
                // depends on the selected mode, is re-evaluated.
                Notify(() => IpAddress);
                Notify(() => DnsAddress);
            }
        }

        /// <summary>
        /// Получает или задает, использовать ли IP. 
        /// </summary>
        public bool UseIp
        {
            get { return useIp; }
            set
            {
                useIp = value;
                Notify(() => IpAddress);
                Notify(() => DnsAddress);
            }
        }

        /// <summary>
        /// Получает значение ошибки для свойства с указанным именем.
        /// </summary>
        /// <param name="columnName">Имя свойства.</param>
        public override string this[string columnName]
        {
            get
            {
                // Only the field of the selected mode is validated, and an empty value is not
                // reported as an error here.
                if (columnName == Names.IpAddress && UseIp && !string.IsNullOrEmpty(IpAddress) && !IpAddressValidator.ValidateWithOptionalMask(IpAddress))
                {
                    return Resources.IPAddressIsIncorrect;
                }

                if (columnName == Names.DnsAddress && UseDns && !string.IsNullOrEmpty(DnsAddress) && !Core.Validation.DnsNameValidator.ValidateExtendedUnicodeDnsName(DnsAddress))
                {
                    return Resources.EnteredValueIsNotADnsName;
                }

                return null;
            }
        }

        /// <summary>
        /// Получает адрес.
        /// </summary>
        public string GetAddress()
        {
            var address = UseIp ? IpAddress : DnsAddress;
            // A null address becomes empty and surrounding spaces are removed, so " host " and
            // "host" give the same result.
            return (address ?? string.Empty).Trim();
        }

        /// <summary>
        /// Проверяет, изменялись ли поля при редактировании.
        /// </summary>
        public bool IsModified()
        {
            var address = GetAddress();
            // An empty address never counts as modified, even if it differs from the initial
            // value.
            return initialAddressValue != address && !string.IsNullOrEmpty(address);
        }

        private static class Names
        {
            internal static readonly string DnsAddress = Core.Extensions.NameOf<TerminalWebProxyExclusionDialogViewModel>.Property(x => x.DnsAddress);
            internal static readonly string IpAddress = Core.Extensions.NameOf<TerminalWebProxyExclusionDialogViewModel>.Property(x => x.IpAddress);
        }
    }
}
