namespace Lantevan.WinNcc.EventHandling.Common.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Lantevan.WinNcc.EventHandling.Common.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех обращений к ресурсу.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применен.
        /// </summary>
        internal static string Aapplied {
            get {
                return ResourceManager.GetString("Aapplied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавлен.
        /// </summary>
        internal static string Added {
            get {
                return ResourceManager.GetString("Added", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Применен.
        /// </summary>
        internal static string Applied2 {
            get {
                return ResourceManager.GetString("Applied2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан.
        /// </summary>
        internal static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разобран.
        /// </summary>
        internal static string Demolished {
            get {
                return ResourceManager.GetString("Demolished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка добавления:.
        /// </summary>
        internal static string ErrorAdding {
            get {
                return ResourceManager.GetString("ErrorAdding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка взаимодействия с базой данных..
        /// </summary>
        internal static string ErrorCommunicatingWithDatabase {
            get {
                return ResourceManager.GetString("ErrorCommunicatingWithDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка создания:.
        /// </summary>
        internal static string ErrorCreating {
            get {
                return ResourceManager.GetString("ErrorCreating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка создания связи:.
        /// </summary>
        internal static string ErrorCreatingConnection {
            get {
                return ResourceManager.GetString("ErrorCreatingConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка применения:.
        /// </summary>
        internal static string ErrorInApplication {
            get {
                return ResourceManager.GetString("ErrorInApplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст сообщения не может быть пустым..
        /// </summary>
        internal static string ErrorMessageCannotBeEmpty {
            get {
                return ResourceManager.GetString("ErrorMessageCannotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки:.
        /// </summary>
        internal static string ErrorProcessing {
            get {
                return ResourceManager.GetString("ErrorProcessing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка регистрации:.
        /// </summary>
        internal static string ErrorRegistering {
            get {
                return ResourceManager.GetString("ErrorRegistering", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка получения из базы данных ЦУС DOS:.
        /// </summary>
        internal static string ErrorRetrievingFromDatabaseDosNcc {
            get {
                return ResourceManager.GetString("ErrorRetrievingFromDatabaseDosNcc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка разбора:.
        /// </summary>
        internal static string ErrorWhileParsing {
            get {
                return ResourceManager.GetString("ErrorWhileParsing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найден.
        /// </summary>
        internal static string Found {
            get {
                return ResourceManager.GetString("Found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка установки:.
        /// </summary>
        internal static string InstallationError {
            get {
                return ResourceManager.GetString("InstallationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен{0} из базы данных ЦУС DOS.
        /// </summary>
        internal static string IsObtainedFromDatabaseDosNcc {
            get {
                return ResourceManager.GetString("IsObtainedFromDatabaseDosNcc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установлен.
        /// </summary>
        internal static string IsSet {
            get {
                return ResourceManager.GetString("IsSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Связан.
        /// </summary>
        internal static string Linked {
            get {
                return ResourceManager.GetString("Linked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден.
        /// </summary>
        internal static string NotFound {
            get {
                return ResourceManager.GetString("NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идентификатор объекта должен быть больше нуля..
        /// </summary>
        internal static string ObjectIdMustBeGreateThenNull {
            get {
                return ResourceManager.GetString("ObjectIdMustBeGreateThenNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Процент выполнения не может быть больше 100..
        /// </summary>
        internal static string PercentageOutOfRangeMessage {
            get {
                return ResourceManager.GetString("PercentageOutOfRangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработан.
        /// </summary>
        internal static string Processed {
            get {
                return ResourceManager.GetString("Processed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зарегистрирован.
        /// </summary>
        internal static string Registred {
            get {
                return ResourceManager.GetString("Registred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} {1} {2}.
        /// </summary>
        internal static string Successfully {
            get {
                return ResourceManager.GetString("Successfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} {1} {2} (идентификатор {3}).
        /// </summary>
        internal static string Successfully2 {
            get {
                return ResourceManager.GetString("Successfully2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} {1} {2} {3} {4}.
        /// </summary>
        internal static string Successfully3 {
            get {
                return ResourceManager.GetString("Successfully3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {1} (идентификатор {0}).
        /// </summary>
        internal static string WithID {
            get {
                return ResourceManager.GetString("WithID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с идентификатором {0}.
        /// </summary>
        internal static string WithID2 {
            get {
                return ResourceManager.GetString("WithID2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {1} (тип коллектива {0}).
        /// </summary>
        internal static string WithTK {
            get {
                return ResourceManager.GetString("WithTK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на с типом коллектива {0}.
        /// </summary>
        internal static string WithTK2 {
            get {
                return ResourceManager.GetString("WithTK2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый тип сущности..
        /// </summary>
        internal static string WrongEntityTypeMessage {
            get {
                return ResourceManager.GetString("WrongEntityTypeMessage", resourceCulture);
            }
        }
    }
}
