namespace Lantevan.WinNcc.Converter.Properties {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.WinNcc.Converter.Properties.Resources", typeof(Resources).Assembly);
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

        /// <summary>
        ///   Ищет локализованную строку, похожую на Все файлы (*.*)|*.*.
        /// </summary>
        public static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание!.
        /// </summary>
        public static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обзор....
        /// </summary>
        public static string browse {
            get {
                return ResourceManager.GetString("browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string cancel {
            get {
                return ResourceManager.GetString("cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть.
        /// </summary>
        public static string close {
            get {
                return ResourceManager.GetString("close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разбор параметров командной строки закончился ошибкой.
        /// </summary>
        public static string CommandLineParametersParsingError {
            get {
                return ResourceManager.GetString("CommandLineParametersParsingError", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершено.
        /// </summary>
        public static string Completed {
            get {
                return ResourceManager.GetString("Completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение установлено..
        /// </summary>
        public static string ConnectionIsSet {
            get {
                return ResourceManager.GetString("ConnectionIsSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки соединения к СУБД не указаны..
        /// </summary>
        public static string ConnectionSettingsAreNotSet {
            get {
                return ResourceManager.GetString("ConnectionSettingsAreNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертировать.
        /// </summary>
        public static string convert {
            get {
                return ResourceManager.GetString("convert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация завершена без ошибок!.
        /// </summary>
        public static string ConvertationCompletedSuccessfully {
            get {
                return ResourceManager.GetString("ConvertationCompletedSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка(и) конвертации.
        /// </summary>
        public static string ConvertationError {
            get {
                return ResourceManager.GetString("ConvertationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация завершилась ошибкой. Подробности смотрите в log-файле..
        /// </summary>
        public static string ConvertationErrorSeeLog {
            get {
                return ResourceManager.GetString("ConvertationErrorSeeLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры конвертации не указаны..
        /// </summary>
        public static string ConvertationSettingsAreNotSet {
            get {
                return ResourceManager.GetString("ConvertationSettingsAreNotSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация запущена.
        /// </summary>
        public static string ConvertationStarted {
            get {
                return ResourceManager.GetString("ConvertationStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Координатор.
        /// </summary>
        public static string Coordinator {
            get {
                return ResourceManager.GetString("Coordinator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось установить соединение {0}.
        /// </summary>
        public static string CouldNotConnectToServer {
            get {
                return ResourceManager.GetString("CouldNotConnectToServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно соединиться с SQL сервером, используя учетную запись {0} и пароль {1} и сервер {2}.
        /// </summary>
        public static string CouldNotConnectToSqlServerWithSettings {
            get {
                return ResourceManager.GetString("CouldNotConnectToSqlServerWithSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нарушение целостности конвертации данных. Подробности смотрите в log-файле, c предыдущего запуска конвертации НЦС c признаками завершения операций с лицензиями.
        /// </summary>
        public static string CriticalError {
            get {
                return ResourceManager.GetString("CriticalError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация завершена с критической ошибкой.
        /// </summary>
        public static string CriticalErrorOccuredDuringConverting {
            get {
                return ResourceManager.GetString("CriticalErrorOccuredDuringConverting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация баз данных.
        /// </summary>
        public static string DatabaseConvertation {
            get {
                return ResourceManager.GetString("DatabaseConvertation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация данных не возможна. Сервер {0} закрыт. Конвертация данных будет пропущена..
        /// </summary>
        public static string DatabaseConvertationCannotBeDone {
            get {
                return ResourceManager.GetString("DatabaseConvertationCannotBeDone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация данных выполнена.
        /// </summary>
        public static string DatabaseConvertationCompleted {
            get {
                return ResourceManager.GetString("DatabaseConvertationCompleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на В конвертацию данных.
        /// </summary>
        public static string DatabaseConvertationInProgress {
            get {
                return ResourceManager.GetString("DatabaseConvertationInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация данных.
        /// </summary>
        public static string DataConvertion {
            get {
                return ResourceManager.GetString("DataConvertion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Папка с БД.
        /// </summary>
        public static string dbFolderPath {
            get {
                return ResourceManager.GetString("dbFolderPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя БД.
        /// </summary>
        public static string dbName {
            get {
                return ResourceManager.GetString("dbName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отдел.
        /// </summary>
        public static string Division {
            get {
                return ResourceManager.GetString("Division", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация DOS НЦС.
        /// </summary>
        public static string dosNccDbConversion {
            get {
                return ResourceManager.GetString("dosNccDbConversion", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка:.
        /// </summary>
        public static string Error2 {
            get {
                return ResourceManager.GetString("Error2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время разбора параметров командной cтроки возникло исключение. Подробности смотрите в log-файле..
        /// </summary>
        public static string ErrorDuringParameterParsing {
            get {
                return ResourceManager.GetString("ErrorDuringParameterParsing", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибок.
        /// </summary>
        public static string errors {
            get {
                return ResourceManager.GetString("errors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время следующих операций возникли ошибки: {0}.
        /// </summary>
        public static string errorsOccuredOnFollowingSteps {
            get {
                return ResourceManager.GetString("errorsOccuredOnFollowingSteps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Id.
        /// </summary>
        public static string Id {
            get {
                return ResourceManager.GetString("Id", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Информация.
        /// </summary>
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В процессе покупки и использования лицензий находится НЦС c id = {0} Confirmer {1} Event {2}. Дождитесь завершения в НЦС 4.0 операций c лицензиями и перезапустите конвертацию..
        /// </summary>
        public static string KcaOperationsInProgress {
            get {
                return ResourceManager.GetString("KcaOperationsInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл лицензий не существует или некорректен. Сервер закрыт. Конвертация данных будет пропущена..
        /// </summary>
        public static string LicenseFileDoesNotExistOrIncorrect {
            get {
                return ResourceManager.GetString("LicenseFileDoesNotExistOrIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конвертация БД {0}....
        /// </summary>
        public static string NccDatabaseConvertationInProgress {
            get {
                return ResourceManager.GetString("NccDatabaseConvertationInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Источник данных:{0} Начальный каталог:{1} Аутентификация в SQL Server{2}.
        /// </summary>
        public static string NccDbConnection {
            get {
                return ResourceManager.GetString("NccDbConnection", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сеть.
        /// </summary>
        public static string Network {
            get {
                return ResourceManager.GetString("Network", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на NetworkNumberOrLicenseFileMustBeSet'.
        /// </summary>
        public static string NetworkAndLinceseCannotBeSetSimultaneously {
            get {
                return ResourceManager.GetString("NetworkAndLinceseCannotBeSetSimultaneously", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сети.
        /// </summary>
        public static string NetworkGroup {
            get {
                return ResourceManager.GetString("NetworkGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер сети или путь к файлу лицензий должен быть введён..
        /// </summary>
        public static string NetworkNumberOrLicenseFileMustBeSet {
            get {
                return ResourceManager.GetString("NetworkNumberOrLicenseFileMustBeSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер сети должен быть целым числом..
        /// </summary>
        public static string NetworkParameterMustBeAnInteger {
            get {
                return ResourceManager.GetString("NetworkParameterMustBeAnInteger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на В файле лицензий нет валидных лицензий для сети.
        /// </summary>
        public static string NoValidLicenseFileForNetwork {
            get {
                return ResourceManager.GetString("NoValidLicenseFileForNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В файле {0} нет валидных лицензий для сети {1}.
        /// </summary>
        public static string NoValidLicenseWithNumberFileForNetwork {
            get {
                return ResourceManager.GetString("NoValidLicenseWithNumberFileForNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя объекта.
        /// </summary>
        public static string ObjectName {
            get {
                return ResourceManager.GetString("ObjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип объекта.
        /// </summary>
        public static string ObjectType {
            get {
                return ResourceManager.GetString("ObjectType", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть отчет.
        /// </summary>
        public static string openReport {
            get {
                return ResourceManager.GetString("openReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        public static string password {
            get {
                return ResourceManager.GetString("password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние процесса.
        /// </summary>
        public static string processState {
            get {
                return ResourceManager.GetString("processState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последнее сообщение.
        /// </summary>
        public static string recentMessage {
            get {
                return ResourceManager.GetString("recentMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Cохранить.
        /// </summary>
        public static string saveToFile {
            get {
                return ResourceManager.GetString("saveToFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите папку с БД.
        /// </summary>
        public static string SelectDatabaseFolder {
            get {
                return ResourceManager.GetString("SelectDatabaseFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя сервера.
        /// </summary>
        public static string serverName {
            get {
                return ResourceManager.GetString("serverName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на StandaloneParameterMustBeTrueOrFalse'.
        /// </summary>
        public static string StandaloneParameterMustBeTrueOrFalse {
            get {
                return ResourceManager.GetString("StandaloneParameterMustBeTrueOrFalse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Успешно.
        /// </summary>
        public static string Successfully {
            get {
                return ResourceManager.GetString("Successfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тест.
        /// </summary>
        public static string test {
            get {
                return ResourceManager.GetString("test", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текствые файлы (*.log)|*.txt.
        /// </summary>
        public static string TextFiles {
            get {
                return ResourceManager.GetString("TextFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный тип сообщения!.
        /// </summary>
        public static string UnknownMessageType {
            get {
                return ResourceManager.GetString("UnknownMessageType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя.
        /// </summary>
        public static string userName {
            get {
                return ResourceManager.GetString("userName", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Предупреждений.
        /// </summary>
        public static string warnings {
            get {
                return ResourceManager.GetString("warnings", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к WinNcc4.
        /// </summary>
        public static string WinNcc4Connection {
            get {
                return ResourceManager.GetString("WinNcc4Connection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рабочая станция.
        /// </summary>
        public static string Workstation {
            get {
                return ResourceManager.GetString("Workstation", resourceCulture);
            }
        }
    }
}
