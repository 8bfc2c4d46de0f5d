namespace Lantevan.WinNcc.ServerDependencies.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Lantevan.WinNcc.ServerDependencies.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не заданы параметры подключения к базе данных..
        /// </summary>
        internal static string ConnectionParamsNotSpecified {
            get {
                return ResourceManager.GetString("ConnectionParamsNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат строки подключения к базе данных..
        /// </summary>
        internal static string ConnectionStringFormatIsIncorrect {
            get {
                return ResourceManager.GetString("ConnectionStringFormatIsIncorrect", resourceCulture);
            }
        }
    }
}
