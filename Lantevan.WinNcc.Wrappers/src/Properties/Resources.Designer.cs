namespace Lantevan.WinNcc.Wrappers.Properties {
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
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Lantevan.WinNcc.Wrappers.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Не найден файловый контейнер с обновлениями.
        /// </summary>
        internal static string FileContainerForWithUpdatesNotFound {
            get {
                return ResourceManager.GetString("FileContainerForWithUpdatesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В базе данных не найдена своя сеть.
        /// </summary>
        internal static string NDatabaseIsNotFoundItsNetwork {
            get {
                return ResourceManager.GetString("NDatabaseIsNotFoundItsNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ни один узел не зарегистрирован в задаче ЦУС.
        /// </summary>
        internal static string NoNodeIsNotRegisteredInProblemOfNCC {
            get {
                return ResourceManager.GetString("NoNodeIsNotRegisteredInProblemOfNCC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружено несоответствие данных о состоянии ключевых дисков пользователя {0}.
        /// </summary>
        internal static string ThereHasBeenMismatchOfDataOnStatusOfKeyDrivesForUser {
            get {
                return ResourceManager.GetString("ThereHasBeenMismatchOfDataOnStatusOfKeyDrivesForUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не определено имя файла обновления для этого типа обновления.
        /// </summary>
        internal static string UndefinedUpdateFileNameForType {
            get {
                return ResourceManager.GetString("UndefinedUpdateFileNameForType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нельзя выполнить рассылку: узел не зарегистрирован в качестве ЦУС.
        /// </summary>
        internal static string YouCanNotPerformNewsletterFromSiteIsNotRegisteredAsNCC {
            get {
                return ResourceManager.GetString("YouCanNotPerformNewsletterFromSiteIsNotRegisteredAsNCC", resourceCulture);
            }
        }
    }
}
