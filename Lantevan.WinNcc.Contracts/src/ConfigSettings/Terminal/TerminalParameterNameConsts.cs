namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
    /// <summary>
    /// Применяется для сопоставления актуальных параметров терминалов и параметров в СУ
    /// Все строки должны совпадать со строками в TerminalRDConfigParam
    /// </summary>
    public static class TerminalParameterNameConsts
    {
        /// <summary>
        /// Адрес узла доступа
        /// Устарело, добавлено особое значение ByConfig, при нем используется address_list
        /// </summary>
        public const string Address = "address";

        /// <summary>
        /// Тип адреса DNS, IP
        /// </summary>
        public const string AddressType = "address_type";

        /// <summary>
        /// "Запустить приложение после успешного входа в систему"
        /// </summary>
        public const string Application = "application";

        /// <summary>
        /// Тип регистрации пользователя в ЛК: ручной, автоматический
        /// </summary>
        public const string Autoconnect = "autoconnect";

        /// <summary>
        /// Режим работы Citrix
        /// </summary>
        public const string CitrixType = "citrix_type";

        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        public const string Default = "default";

        /// <summary>
        /// Домен доступа в ЛК
        /// </summary>
        public const string Domain = "domain";

        /// <summary>
        /// Режимы работы отключения экрана для сохранения энергии
        /// </summary>
        public const string DpmsMode = "dpms_mode";

        /// <summary>
        /// Опция перенаправления дисков
        /// </summary>
        public const string DriveRedirection = "redirection_drive";

        /// <summary>
        /// Типы скорости связи на IBS VDI
        /// </summary>
        public const string IbsVdiConnectionType = "ibs_vdi_conn_type";

        /// <summary>
        /// Опция печати через Microsoft Easy Print на IBS VDI 
        /// </summary>
        public const string IbsVdiMicrosoftEasyPrint = "ibs_vdi_ms_easy_print";

        /// <summary>
        /// Режим работы окон ТК
        /// </summary>
        public const string MultiwindowMode = "multiwindow_mode";

        /// <summary>
        /// Имя пользователя в ЛК
        /// </summary>
        public const string Name = "name";

        /// <summary>
        /// Пароль доступа в ЛК
        /// </summary>
        public const string Password = "password";

        /// <summary>
        /// Путь к стартовому ресурсу
        /// </summary>
        public const string Path = "path";

        /// <summary>
        /// Порт доступа на узле доступа
        /// </summary>
        public const string Port = "port";

        /// <summary>
        /// Опция перенаправления принтеров
        /// </summary>
        public const string PrinterRedirection = "redirection_printer";

        /// <summary>
        /// Протокол доступа
        /// </summary>
        public const string Protocol = "protocol";

        /// <summary>
        /// Используемый в ЛК RDP-клиент
        /// </summary>
        public const string RdpClient = "rdp_client";

        /// <summary>
        /// Опция перенаправления COM-портов
        /// </summary>
        public const string RedirectionComport = "redirection_comport";

        /// <summary>
        /// Разрешение по умолчанию
        /// </summary>
        public const string Resolution = "resolution";

        /// <summary>
        /// Опция перенаправления звука
        /// </summary>
        public const string SoundRedirection = "redirection_sound";

        /// <summary>
        /// Содержимое строчки заголовка ТК
        /// </summary>
        public const string Title = "title";

        /// <summary>
        /// Опция перенаправления токенов
        /// </summary>
        public const string TokenRedirection = "redirection_token";

        /// <summary>
        /// Пользователь ТК
        /// </summary>
        public const string User = "user";

        /// <summary>
        /// Специфичные настройки доступа к веб-порталу
        /// </summary>
        public const string WebAccess = "webaccess";

        /// <summary>
        /// Содержимое параметра geometry
        /// </summary>
        public const string WindowGeometry = "window_geometry";
    }
}
