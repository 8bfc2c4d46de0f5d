namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization {
    
    
    /// <summary>
    ///   Строго типизированный класс ресурсов сообщений анализа изменений импорта.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ImportAnalyzerMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal ImportAnalyzerMessages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Lantevan.WinNcc.Workflow.ImportChangesVisualization.ImportAnalyzerMessages", typeof(ImportAnalyzerMessages).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен новый список отозванных сертификатов доверенной сети..
        /// </summary>
        internal static string CertificateChangedMessage {
            get {
                return ResourceManager.GetString("CertificateChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен новый список отозванных сертификатов ТРЛ доверенной сети..
        /// </summary>
        internal static string CertificateCreatedMessage {
            get {
                return ResourceManager.GetString("CertificateCreatedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получены новые корневые сертификаты доверенной сети..
        /// </summary>
        internal static string CertificateUpdatedMessage {
            get {
                return ResourceManager.GetString("CertificateUpdatedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены DNS-имена узла {0}..
        /// </summary>
        internal static string DnsNamesChangedMessage {
            get {
                return ResourceManager.GetString("DnsNamesChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип программного обеспечения доверенной сети изменен с {1} на {0}..
        /// </summary>
        internal static string ExportSoftwareTypeChanged {
            get {
                return ResourceManager.GetString("ExportSoftwareTypeChanged", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены внешние адреса узла {0}..
        /// </summary>
        internal static string ExternalAddressesChangedMessage {
            get {
                return ResourceManager.GetString("ExternalAddressesChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены параметры межсетевого экрана узла {0}..
        /// </summary>
        internal static string FirewallSettingsChangedMessage {
            get {
                return ResourceManager.GetString("FirewallSettingsChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены IP-адреса узла {0}..
        /// </summary>
        internal static string IpAddressesChangedMessage {
            get {
                return ResourceManager.GetString("IpAddressesChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменена лицензия сети..
        /// </summary>
        internal static string LicenseChangedMessage {
            get {
                return ResourceManager.GetString("LicenseChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя {1} изменено на {0}..
        /// </summary>
        internal static string NameChangedMessage {
            get {
                return ResourceManager.GetString("NameChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Роль ЦУС переназначена с узла {1} на узел {0}..
        /// </summary>
        internal static string NccNodeChangedMessage {
            get {
                return ResourceManager.GetString("NccNodeChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Собственная сеть становится зависимой..
        /// </summary>
        internal static string OwnNetworkBecomesDependentMessage {
            get {
                return ResourceManager.GetString("OwnNetworkBecomesDependentMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены параметры роли {1} на узле {0}..
        /// </summary>
        internal static string RoleParametersOnNodeChangedMessage {
            get {
                return ResourceManager.GetString("RoleParametersOnNodeChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменен состав ролей на узле {0}..
        /// </summary>
        internal static string RolesOnNodeChangedMessage {
            get {
                return ResourceManager.GetString("RolesOnNodeChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шлюзовой координатор доверенной сети изменен с {1} на {0}..
        /// </summary>
        internal static string TrustedGateCoordinatorChangedMessage {
            get {
                return ResourceManager.GetString("TrustedGateCoordinatorChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шлюзовым координатором доверенной сети назначен {0}..
        /// </summary>
        internal static string TrustedGateCoordinatorSetMessage {
            get {
                return ResourceManager.GetString("TrustedGateCoordinatorSetMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество туннелей узла {0} изменено с {2} на {1}..
        /// </summary>
        internal static string TunnelsCountChangedMessage {
            get {
                return ResourceManager.GetString("TunnelsCountChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменены псевдонимы пользователя {0}..
        /// </summary>
        internal static string UserAliasesChangedMessage {
            get {
                return ResourceManager.GetString("UserAliasesChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменен идентификатор коллектива пользователя {0}..
        /// </summary>
        internal static string UserCollectiveTypeIdentifierChangedMessage {
            get {
                return ResourceManager.GetString("UserCollectiveTypeIdentifierChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь {0} добавлен в подразделение {1}..
        /// </summary>
        internal static string UserIsAddedtoDivisionMessage {
            get {
                return ResourceManager.GetString("UserIsAddedtoDivisionMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь {0} удален из подразделения {1}..
        /// </summary>
        internal static string UserIsRemovedFromDivisionMessage {
            get {
                return ResourceManager.GetString("UserIsRemovedFromDivisionMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} снят с регистрации на узле {1}..
        /// </summary>
        internal static string UserOrDivisionIsRemovedFromNodeMessage {
            get {
                return ResourceManager.GetString("UserOrDivisionIsRemovedFromNodeMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} зарегистрирован на узле {1}..
        /// </summary>
        internal static string UserOrDivisionRegisteredOnNodeMessage {
            get {
                return ResourceManager.GetString("UserOrDivisionRegisteredOnNodeMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменен вариант ключей узла {0}..
        /// </summary>
        internal static string VariantChangedMessage {
            get {
                return ResourceManager.GetString("VariantChangedMessage", Culture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес ViPNet узла {0} изменен с {2} на {1}..
        /// </summary>
        internal static string VipNetAddressChangedMessage {
            get {
                return ResourceManager.GetString("VipNetAddressChangedMessage", Culture);
            }
        }
    }
}
