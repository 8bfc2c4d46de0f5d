namespace Lantevan.WinNcc.WinNcc.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.WinNcc.WinNcc.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>Ищет локализованную строку, похожую на В соответствии с параметрами IP-сервера клиента.</summary>
        public static string accordingToParametersOfIPAddressServerOfClient { get { return ResourceManager.GetString("accordingToParametersOfIPAddressServerOfClient", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на ViPNet Центр управления сетью.</summary>
        public static string ApplicationTitle { get { return ResourceManager.GetString("ApplicationTitle", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Не удалось открыть главное окно. Приложение будет закрыто..</summary>
        public static string ApplicationWillBeClosed { get { return ResourceManager.GetString("ApplicationWillBeClosed", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на {0}{1}Приложение будет закрыто..</summary>
        public static string ApplicationWillBeClosed2 { get { return ResourceManager.GetString("ApplicationWillBeClosed2", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Деловая почта.</summary>
        public static string BusinessMail { get { return ResourceManager.GetString("BusinessMail", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Деловая почта и обмен сообщениями.</summary>
        public static string CommunicationDescription { get { return ResourceManager.GetString("CommunicationDescription", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Деловая почта и _обмен сообщениями.</summary>
        public static string CommunicationDescription2 { get { return ResourceManager.GetString("CommunicationDescription2", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Координатор в качестве межсетевого экрана.</summary>
        public static string coordinatorAsFirewall { get { return ResourceManager.GetString("coordinatorAsFirewall", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на день|дня|дней.</summary>
        public static string DaysPlural { get { return ResourceManager.GetString("DaysPlural", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Диспетчер.</summary>
        public static string Dispatcher { get { return ResourceManager.GetString("Dispatcher", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на За внутренним межсетевым экраном.</summary>
        public static string DividedByFirewall { get { return ResourceManager.GetString("DividedByFirewall", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Не использовать.</summary>
        public static string DoNotUse { get { return ResourceManager.GetString("DoNotUse", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Файлы приложения повреждены. Попробуйте переустановить приложение..</summary>
        public static string FilesAreCorruptedTryToReinstall { get { return ResourceManager.GetString("FilesAreCorruptedTryToReinstall", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Для всех конфигураций.</summary>
        public static string forAllConfigurations { get { return ResourceManager.GetString("forAllConfigurations", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Для конфигурации «Открытый Интернет».</summary>
        public static string forConfigurationOpenInternet { get { return ResourceManager.GetString("forConfigurationOpenInternet", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Для основной конфигурации.</summary>
        public static string forMainConfiguration { get { return ResourceManager.GetString("forMainConfiguration", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Версия приложения ({0}) не совпадает с версией сервера ({1}). Приложение будет закрыто..</summary>
        public static string IncorrectVersionOfServer { get { return ResourceManager.GetString("IncorrectVersionOfServer", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на В одной локальной сети без внутреннего межсетевого экрана.</summary>
        public static string inOneLocalNetwork { get { return ResourceManager.GetString("inOneLocalNetwork", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Срок действия лицензии.</summary>
        public static string LicenseDeadline { get { return ResourceManager.GetString("LicenseDeadline", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на До окончания срока действия лицензии {0} {1} {2}..</summary>
        public static string LicenseExpirationRemainings { get { return ResourceManager.GetString("LicenseExpirationRemainings", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Срок действия лицензии истек. Обновите лицензию..</summary>
        public static string LicenseIsExpired { get { return ResourceManager.GetString("LicenseIsExpired", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Максимальные.</summary>
        public static string maximumPermissions { get { return ResourceManager.GetString("maximumPermissions", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _О программе.</summary>
        public static string MenuAbout { get { return ResourceManager.GetString("MenuAbout", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Сменить п_ароль....</summary>
        public static string MenuChangePassword { get { return ResourceManager.GetString("MenuChangePassword", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Сменить _пользователя....</summary>
        public static string MenuChangeUser { get { return ResourceManager.GetString("MenuChangeUser", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Проверить конфликты.</summary>
        public static string MenuCheckConflicts { get { return ResourceManager.GetString("MenuCheckConflicts", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Конвертация базы данных _ЦУС....</summary>
        public static string MenuConvertDosNcc { get { return ResourceManager.GetString("MenuConvertDosNcc", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Создать _справочники....</summary>
        public static string MenuCreateDictionaries { get { return ResourceManager.GetString("MenuCreateDictionaries", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Выход.</summary>
        public static string MenuExit { get { return ResourceManager.GetString("MenuExit", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Файл.</summary>
        public static string MenuFile { get { return ResourceManager.GetString("MenuFile", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Сведения об _общей лицензии.</summary>
        public static string MenuGeneralLicense { get { return ResourceManager.GetString("MenuGeneralLicense", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Справка.</summary>
        public static string MenuHelp { get { return ResourceManager.GetString("MenuHelp", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Содержание.</summary>
        public static string MenuHelpContent { get { return ResourceManager.GetString("MenuHelpContent", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Указатель.</summary>
        public static string MenuHelpIndex { get { return ResourceManager.GetString("MenuHelpIndex", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Развертывание сети....</summary>
        public static string MenuInitialDeployment { get { return ResourceManager.GetString("MenuInitialDeployment", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Межсетевое взаимодействие.</summary>
        public static string MenuInterNetwork { get { return ResourceManager.GetString("MenuInterNetwork", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Лицензия.</summary>
        public static string MenuLicense { get { return ResourceManager.GetString("MenuLicense", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Загрузить файл лицензии....</summary>
        public static string MenuLoadLicense { get { return ResourceManager.GetString("MenuLoadLicense", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Панель навигации.</summary>
        public static string MenuNavigationPanel { get { return ResourceManager.GetString("MenuNavigationPanel", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Отчет о _структуре сети....</summary>
        public static string MenuNetworkReport { get { return ResourceManager.GetString("MenuNetworkReport", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Сведения о лицензии _своей сети.</summary>
        public static string MenuOwnLicense { get { return ResourceManager.GetString("MenuOwnLicense", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Лицензионные _ограничения своей сети....</summary>
        public static string MenuOwnLicenseConstraints { get { return ResourceManager.GetString("MenuOwnLicenseConstraints", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Отчет о лицензионных ограничениях своей сети....</summary>
        public static string MenuOwnLicenseReport { get { return ResourceManager.GetString("MenuOwnLicenseReport", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Обработать импорт....</summary>
        public static string MenuProcessImport { get { return ResourceManager.GetString("MenuProcessImport", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Отправить справочники и ключи....</summary>
        public static string MenuSendDictionaries { get { return ResourceManager.GetString("MenuSendDictionaries", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Отправить _экспорт по MFTP....</summary>
        public static string MenuSendExportViaMftp { get { return ResourceManager.GetString("MenuSendExportViaMftp", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Сервис.</summary>
        public static string MenuService { get { return ResourceManager.GetString("MenuService", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Журнал сеанса.</summary>
        public static string MenuSessionLog { get { return ResourceManager.GetString("MenuSessionLog", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Настройка....</summary>
        public static string MenuSettings { get { return ResourceManager.GetString("MenuSettings", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Показать _конфликты.</summary>
        public static string MenuShowConflicts { get { return ResourceManager.GetString("MenuShowConflicts", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Отчет о распределении лицензии по подчиненным сетям....</summary>
        public static string MenuSlaveLicenseReport { get { return ResourceManager.GetString("MenuSlaveLicenseReport", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Обновление ПО....</summary>
        public static string MenuSoftwareUpdate { get { return ResourceManager.GetString("MenuSoftwareUpdate", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Строка состояния.</summary>
        public static string MenuStatusString { get { return ResourceManager.GetString("MenuStatusString", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на _Вид.</summary>
        public static string MenuView { get { return ResourceManager.GetString("MenuView", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Средние.</summary>
        public static string middlePermissions { get { return ResourceManager.GetString("middlePermissions", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Минимальные.</summary>
        public static string minimalPermissions { get { return ResourceManager.GetString("minimalPermissions", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Скрыть все кнопки.</summary>
        public static string NavHideAll { get { return ResourceManager.GetString("NavHideAll", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Показать все кнопки.</summary>
        public static string NavShowAll { get { return ResourceManager.GetString("NavShowAll", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Показать меньше кнопок.</summary>
        public static string NavShowFewer { get { return ResourceManager.GetString("NavShowFewer", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Показать больше кнопок.</summary>
        public static string NavShowMore { get { return ResourceManager.GetString("NavShowMore", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на ViPNet ЦУС.</summary>
        public static string Ncc2 { get { return ResourceManager.GetString("Ncc2", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Не задано.</summary>
        public static string notSet { get { return ResourceManager.GetString("notSet", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на остался|осталось|осталось.</summary>
        public static string RemainsPlural { get { return ResourceManager.GetString("RemainsPlural", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Ошибка сервера.</summary>
        public static string ServerError { get { return ResourceManager.GetString("ServerError", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Настройки.</summary>
        public static string Settings2 { get { return ResourceManager.GetString("Settings2", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Особые.</summary>
        public static string specialPermissions { get { return ResourceManager.GetString("specialPermissions", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Начало работы с ЦУС.</summary>
        public static string StartingWithNcc { get { return ResourceManager.GetString("StartingWithNcc", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Узлов с изменениями: {0}.</summary>
        public static string StatusChangedNodes { get { return ResourceManager.GetString("StatusChangedNodes", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Версия {0}.</summary>
        public static string StatusVersion { get { return ResourceManager.GetString("StatusVersion", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Непредвиденная ошибка.</summary>
        public static string UnexpectedError { get { return ResourceManager.GetString("UnexpectedError", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Клиент VPN.</summary>
        public static string vpnClient { get { return ResourceManager.GetString("vpnClient", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Координатор VPN.</summary>
        public static string vpnCoorinator { get { return ResourceManager.GetString("vpnCoorinator", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на С динамической трансляцией адресов.</summary>
        public static string withDynamicNAT { get { return ResourceManager.GetString("withDynamicNAT", resourceCulture); } }
        
        /// <summary>Ищет локализованную строку, похожую на Со статической трансляцией адресов.</summary>
        public static string withStaticNAT { get { return ResourceManager.GetString("withStaticNAT", resourceCulture); } }
    }
}
