namespace Lantevan.WinNcc.Journals.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Lantevan.WinNcc.Journals.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Ошибка при выполнении запроса к журналу.
        /// </summary>
        internal static string ErrorWithRequestToJournal {
            get {
                return ResourceManager.GetString("ErrorWithRequestToJournal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Журнал с идентификатором {0} не найден.
        /// </summary>
        internal static string JournalNotFound {
            get {
                return ResourceManager.GetString("JournalNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип {0} не поддерживается для фильтрации.
        /// </summary>
        internal static string NotSupportedTypeForFiltration {
            get {
                return ResourceManager.GetString("NotSupportedTypeForFiltration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Своя сеть.
        /// </summary>
        internal static string OwnNetwork {
            get {
                return ResourceManager.GetString("OwnNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение свойства {0} не может быть пустым.
        /// </summary>
        internal static string PropertyCannotBeNull {
            get {
                return ResourceManager.GetString("PropertyCannotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойство {0} не найдено в описании журнала {1}.
        /// </summary>
        internal static string PropertyNotFoundInJournalDescription {
            get {
                return ResourceManager.GetString("PropertyNotFoundInJournalDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойство {0} должно иметь тип {1}.
        /// </summary>
        internal static string PropertyShouldHaveType {
            get {
                return ResourceManager.GetString("PropertyShouldHaveType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Системное событие.
        /// </summary>
        internal static string SystemEvent {
            get {
                return ResourceManager.GetString("SystemEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип {0} не поддерживает приведение к базовым метаданным.
        /// </summary>
        internal static string TypeNotSupportedForBaseMetadata {
            get {
                return ResourceManager.GetString("TypeNotSupportedForBaseMetadata", resourceCulture);
            }
        }
    }
}
