namespace Lantevan.WinNcc.FileWatcher.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("Lantevan.WinNcc.FileWatcher.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Идет обработка входящего конверта.
        /// </summary>
        internal static string CouldNotAcquireLockWhileEnvelopeProcessing {
            get {
                return ResourceManager.GetString("CouldNotAcquireLockWhileEnvelopeProcessing", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сетевой адрес ЦУСа {0} не совпадает с сетевым адресом получателя конверта {1}.
        /// </summary>
        internal static string DifferentNetworkAddressesOfEnvelopeAndNcc {
            get {
                return ResourceManager.GetString("DifferentNetworkAddressesOfEnvelopeAndNcc", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл {0} не является управляющим конвертом.
        /// </summary>
        internal static string FileIsNotAControleEnvelope {
            get {
                return ResourceManager.GetString("FileIsNotAControleEnvelope", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл {0} не является конвертом.
        /// </summary>
        internal static string FileIsNotAnEnvelope {
            get {
                return ResourceManager.GetString("FileIsNotAnEnvelope", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый тип прикладного конверта: {0}.
        /// </summary>
        internal static string InvalidAppliedEnvelopeType {
            get {
                return ResourceManager.GetString("InvalidAppliedEnvelopeType", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый тип конверта: {0}.
        /// </summary>
        internal static string InvalidEnvelopeType {
            get {
                return ResourceManager.GetString("InvalidEnvelopeType", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сетевой адрес получателя не относится к своей сети.
        /// </summary>
        internal static string NetworkAddressDoesNotEqualToOwnNetworkNumber {
            get {
                return ResourceManager.GetString("NetworkAddressDoesNotEqualToOwnNetworkNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Сетевой адрес отправителя не относится к известной сети.
        /// </summary>
        internal static string NetworkAddressDoesNotEqualToTrustedNetworkNumber {
            get {
                return ResourceManager.GetString("NetworkAddressDoesNotEqualToTrustedNetworkNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество получателей конверта больше одного: {0}.
        /// </summary>
        internal static string ReceiverCountIsMoreThanOne {
            get {
                return ResourceManager.GetString("ReceiverCountIsMoreThanOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер прикладной задачи не равен {0}.
        /// </summary>
        internal static string SenderRoleNumberDoesNotEqual {
            get {
                return ResourceManager.GetString("SenderRoleNumberDoesNotEqual", resourceCulture);
            }
        }
    }
}
