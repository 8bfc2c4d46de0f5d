/*
 * Imports USB-modem mobile provider entries from text lines into a workstation's terminal
 * settings. Handle loads the current terminal XML into a wrapper. For each line it uses the base
 * Parse to get a map of lower-cased keys to values, then checks that map with Validate and against
 * the provider limit. When both checks pass, Apply appends a provider and the whole wrapper is
 * written back to the workstation. Lines that fail parsing, validation or the limit are returned
 * unchanged and in input order.
 */
namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
    using Lantevan.WinNcc.Contracts.Terminal;
    using Lantevan.WinNcc.Contracts.Validation;
    using Lantevan.WinNcc.Core.Validation;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Обработчик строк для USB-модема терминалов
    /// </summary>
    public class IplirUsbModemTerminalSettingsHandler : IplirTermialSettingsHandlerBase
    {
        /// <summary>
        /// Выполнить обработку строк.
        /// </summary>
        /// <param name="stringsToParse">строки</param>
        /// <param name="workstation">Рабочая станция</param>
        /// <param name="repository">Хранилице</param>
        /// <returns></returns>
        public override List<string> Handle(IEnumerable<string> stringsToParse, Workstation workstation, IEntityRepository repository)
        {
            // Providers already stored in the loaded settings count toward this limit, so with ten
            // stored providers every further valid line is skipped.
            const int maxProvidersLimit = 10;

            var skippedStrings = new List<string>();
            var terminalSettings = workstation.GetTerminalSettings();
            var terminalWrapper = TerminalWrapper.CreateFromXml(terminalSettings.Settings);
            // All lines share this one provider list, so providers added earlier in this call also
            // count toward the limit for later lines.
            var usbModemSettings = terminalWrapper.UsbModemSettings;

            // Для каждой строки пытаемся сделать пресет
            foreach (var stringToParse in stringsToParse)
            {
                // The line must begin with a space. For example, " name=mts phone=*99#" yields
                // {name: mts, phone: *99#}, while "name=mts" without the leading space fails. A
                // colon also works as the separator, as in " name:mts".
                var parseResult = Parse(stringToParse, shouldStartWithWhiteSpace: true);

                if (!parseResult.Success)
                {
                    skippedStrings.Add(stringToParse);
                    continue;
                }

                var settings = parseResult.Data;

                // Валидируем настройки. Провайдеров может быть не больше десяти.
                // В противном случае пропускаем строку.
                if (Validate(settings) && usbModemSettings.Providers.Count < maxProvidersLimit)
                {
                    Apply(usbModemSettings, settings);

                    // The wrapper is written after each accepted line rather than once after the
                    // loop.
                    workstation.SetConfigSettings(terminalWrapper);
                }
                else
                {
                    skippedStrings.Add(stringToParse);
                }
            }

            return skippedStrings;
        }

        /// <summary>
        /// Применить настройки провайдера
        /// </summary>
        /// <param name="usbModemSettings"></param>
        /// <param name="settings"></param>
        private void Apply(TerminalUsbModemSettings usbModemSettings, Dictionary<string, string> settings)
        {
            // Any key other than name may be absent, and an absent key leaves its property null;
            // Validate has already rejected lines without a name.
            var provider = new TerminalMobileProviderSettings()
            {
                AccessPointAddress = settings.ContainsKey(accessPointAddressKey) ? settings[accessPointAddressKey] : null,
                Name = settings.ContainsKey(nameKey) ? settings[nameKey] : null,
                Password = settings.ContainsKey(passwordKey) ? settings[passwordKey] : null,
                Phone = settings.ContainsKey(phoneKey) ? settings[phoneKey] : null,
                UserName = settings.ContainsKey(userKey) ? settings[userKey] : null
            };

            usbModemSettings.Providers.Add(provider);
        }

        /// <summary>
        /// Валидировать настройки
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool Validate(Dictionary<string, string> settings)
        {
            // Checks run in this order and stop at the first failure. ValidateKeys rejects any key
            // outside apn, name, password, phone and user, and name is the only mandatory key.
            return ValidateKeys(settings)
                && ValidateName(settings)
                && ValidatePhone(settings)
                && ValidateUser(settings)
                && ValidateAccessPoint(settings)
                && ValidatePassword(settings);
        }

        /// <summary>
        /// Валидировать точку доступа
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool ValidateAccessPoint(Dictionary<string, string> settings)
        {
            if (!settings.ContainsKey(accessPointAddressKey))
            {
                return true;
            }

            string accessPointProp = settings[accessPointAddressKey];
            // The value passes if it is either a valid IP address or a valid DNS name; both
            // helpers also accept null or empty.
            return ValidateAccessPointIpAddress(accessPointProp) || ValidateAccessPointDnsAddress(accessPointProp);
        }

        /// <summary>
        /// Валидировать ДНС имя точки доступа
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        private bool ValidateAccessPointDnsAddress(string accessPoint)
        {
            return string.IsNullOrEmpty(accessPoint) || DnsNameValidator.ValidateUnicodeDnsName(accessPoint);
        }

        /// <summary>
        /// Валидировать IP оддрес точки доступа
        /// </summary>
        /// <param name="accessPoint"></param>
        /// <returns></returns>
        private bool ValidateAccessPointIpAddress(string accessPoint)
        {
            return string.IsNullOrEmpty(accessPoint) || IpAddressValidator.Validate(accessPoint);
        }

        /// <summary>
        /// Валидировать ключи
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool ValidateKeys(Dictionary<string, string> settings)
        {
            foreach (var item in settings)
            {
                // Parse has already lower-cased the keys; this pattern also ignores case and must
                // match the whole key.
                if (!reservedKeysRegex.IsMatch(item.Key))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Валидировать имя
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool ValidateName(Dictionary<string, string> settings)
        {
            if (!settings.ContainsKey(nameKey))
            {
                return false;
            }

            string nameProp = settings[nameKey];

            // Values from Parse are never empty, because the pair split needs at least one
            // character after the separator. Values keep their case, so "MTS" fails the
            // lowercase-only name pattern while "mts_1" passes.
            return nameProp == null ? false : nameRegex.IsMatch(nameProp);
        }

        /// <summary>
        /// Валидировать пароль
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool ValidatePassword(Dictionary<string, string> settings)
        {
            if (!settings.ContainsKey(passwordKey))
            {
                return true;
            }

            string passwordProp = settings[passwordKey];

            return string.IsNullOrEmpty(passwordProp) ? true : passwordRegex.IsMatch(passwordProp);
        }

        /// <summary>
        /// Валидировать телефон
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool ValidatePhone(Dictionary<string, string> settings)
        {
            if (!settings.ContainsKey(phoneKey))
            {
                return true;
            }

            string phoneProp = settings[phoneKey];

            return string.IsNullOrEmpty(phoneProp) ? true : phoneRegex.IsMatch(phoneProp);
        }

        /// <summary>
        /// Валидировать пользовательское имя
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        private bool ValidateUser(Dictionary<string, string> settings)
        {
            if (!settings.ContainsKey(userKey))
            {
                return true;
            }

            string userProp = settings[userKey];

            return string.IsNullOrEmpty(userProp) ? true : userRegex.IsMatch(userProp);
        }        

        /// <summary>
        /// Key constants are lower case because Parse lower-cases every key before these lookups.
        /// </summary>
        private readonly string accessPointAddressKey = "apn";

        private readonly string nameKey = "name";

        /// <summary>
        /// The name must be 1 to 10 characters, each a lowercase Latin letter, digit, hyphen or
        /// underscore.
        /// </summary>
        private readonly Regex nameRegex = new Regex(@"^[-_a-z\d]{1,10}$", RegexOptions.Compiled);

        private readonly string passwordKey = "password";

        /// <summary>
        /// The password may be up to 255 characters and must contain no Cyrillic letter, percent
        /// sign or whitespace.
        /// </summary>
        private readonly Regex passwordRegex = new Regex(@"^[^а-яА-ЯёЁ%\s]{0,255}$", RegexOptions.Compiled);

        private readonly string phoneKey = "phone";

        /// <summary>
        /// The phone must be 3 to 20 characters of digits, * or #, so "*99#" passes and "12" fails.
        /// </summary>
        private readonly Regex phoneRegex = new Regex(@"^[\d\*#]{3,20}$", RegexOptions.Compiled);

        private readonly Regex reservedKeysRegex = new Regex(@"^(apn|name|password|phone|user)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly string userKey = "user";

        /// <summary>
        /// The user name may be up to 10 characters, each a lowercase Latin letter, digit, hyphen,
        /// dot, at sign or underscore.
        /// </summary>
        private readonly Regex userRegex = new Regex(@"^[-.@_a-z\d]{0,10}$", RegexOptions.Compiled);
    }
}
