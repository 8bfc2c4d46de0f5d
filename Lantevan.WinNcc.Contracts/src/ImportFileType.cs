namespace Lantevan.WinNcc.Contracts
{
    using Attributes;

    /// <summary>
    /// Тип файла для импорта
    /// </summary>
    public enum ImportFileType
    {
        /// <summary>
        /// Псевдонимы пользователей
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]+)\s+(?<Alias>.+)", FileNameFormat = "al{0}.txt")]
        UserAlias = 1,

        /// <summary>
        /// Туннели
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Id_NO>[0-9a-fA-F]{8})(?<Type_NO>[0-1]{1})\s+(?<Count>[0-9]+)", FileNameFormat = "tu{0}.txt")]
        Tunnel = 2,

        /// <summary>
        /// Имена объектов
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]+)\s+(?<Name_Abn>.+)", FileNameFormat = "an{0}.txt", IsMandatory = true)]
        Aboname = 3,
        
        /// <summary>
        /// Связи между группами узлов и узлами сети
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<IdGroup>[0-9a-fA-F]{8})\s+(?<IdElement>[0-9a-fA-F]{8})\s+(?<TypElement>[AaGg]{1})", FileNameFormat = "ng{0}.txt")]
        NodeGrp = 4,

        /// <summary>
        /// Сетевые узлы
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Name>.+)\s+(?<On>1|0)\s+(?<Type>S|G|A)\s+(?<N_Address_8>[0-9A-Fa-f]+)\s+(?<Ident_2>[0-9A-Fa-f]+)", FileNameFormat = "nn{0}.txt", IsMandatory = true)]
        NetworkNode = 5,

        /// <summary>
        /// Пользователи
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]{8})\s+(?<Id_UG>[0-9a-fA-F]{8})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<Main>[01]{1})\s+(?<Open>[01]{1})", FileNameFormat = "ul{0}.txt", IsMandatory = true)]
        UserList = 6,

        /// <summary>
        /// Подразделения
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Name_UG>.+)\s+(?<Id_UG>[0-9a-fA-F]{8})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<Type_NO>[AaGgSs]{1})", FileNameFormat = "un{0}.txt", IsMandatory = true)]
        UserName = 7,

        /// <summary>
        /// Связи между приложениями и узлами сети
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Id_App>[0-9a-fA-F]{4})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<BankType>[^\s]+)", FileNameFormat = "bc{0}.txt", IsMandatory = true)]
        BanClir = 8,

        /// <summary>
        /// Связи между пользователями
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?i)(?<Col1>[0-9A-F]{8})\s+(?<Col2>[0-9A-F]{8})", FileNameFormat = "uc{0}.txt")]
        UC = 9,

        /// <summary>
        /// Связи между группами пользователей
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?i)(?<Col1>[0-9A-F]{8})\s+(?<Col2>[0-9A-F]{8})", FileNameFormat = "dc{0}.txt")]
        DC = 10,

        /// <summary>
        /// Шлюз
        /// </summary>
        [ImportFileType(RegexPatternString = @"", FileNameFormat = "gt{0}.way", IsMandatory = true)]
        Gateway = 11,

        /// <summary>
        /// Вариант
        /// </summary>
        [ImportFileType(RegexPatternString = @"", FileNameFormat = "*.var")]
        Variant = 12,

        /// <summary>
        /// Связи между приложениями
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Address>[a-fA-F0-9]{12})\s+(?<Type>[6-7])\s+(?<Value>.+)", FileNameFormat = "en{0}.txt")]
        EN = 13,

        /// <summary>
        /// Информация по координаторам
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Address>[a-fA-F0-9]{12})\s+17\s+(?<Value>.+)", FileNameFormat = "ip{0}.txt")]
        IP = 14,

        /// <summary>
        /// Бинарный файл
        /// </summary>
        Binary = 15,

        /// <summary>
        /// Данные
        /// </summary>
        [ImportFileType(FileNameFormat = "dt{0}.dat")]
        DAT = 16,
        
        /// <summary>
        /// Файл лицензий
        /// </summary>
        [ImportFileType(FileNameFormat = "lantevan.reg")]
        License = 17,

        /// <summary>
        /// Настройки VPN
        /// </summary>
        [ImportFileType(RegexPatternString = @"", FileNameFormat = "*.vpn")]
        Vpn = 18,

        /// <summary>
        /// Параметры DNS-серверов
        /// </summary>
        [ImportFileType(RegexPatternString = @"(?<Id_App>[0-9a-fA-F]{4})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<App_param>.*)", FileNameFormat = "dns{0}.txt")]
        DNS = 19,

        /// <summary>
        /// Файл лицензий
        /// </summary>
        [ImportFileType(RegexPatternString = @"<itcs_license_package version=""2\.0"">", FileNameFormat = "*.drametec")]
        LicenseItc = 20,

        /// <summary>
        /// Тип файла не определен
        /// </summary>
        Unknown = 0,
    }
}
