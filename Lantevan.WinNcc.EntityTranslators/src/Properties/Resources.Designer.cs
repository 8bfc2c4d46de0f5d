namespace Lantevan.WinNcc.EntityTranslators.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.WinNcc.EntityTranslators.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объект создан. Изменение применяемого задания запрещено..
        /// </summary>
        internal static string AppliedTaskCannotBeChangedMessage {
            get {
                return ResourceManager.GetString("AppliedTaskCannotBeChangedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден маркер последнего изменения. Контроль конкурентности данных на этой операции невозможен..
        /// </summary>
        internal static string ChangeStampIsNotSetMessage {
            get {
                return ResourceManager.GetString("ChangeStampIsNotSetMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сегмент DNS.
        /// </summary>
        internal static string DnsSegmentEntityName {
            get {
                return ResourceManager.GetString("DnsSegmentEntityName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанная зона DNS является некорректной..
        /// </summary>
        internal static string DnsZoneBadNameFormat {
            get {
                return ResourceManager.GetString("DnsZoneBadNameFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зона DNS.
        /// </summary>
        internal static string DnsZoneEntityName {
            get {
                return ResourceManager.GetString("DnsZoneEntityName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Система доменных имён (DNS) является обязательным параметром..
        /// </summary>
        internal static string DnsZoneRequired {
            get {
                return ResourceManager.GetString("DnsZoneRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно обработать значение null..
        /// </summary>
        internal static string DtoIsNullMessage {
            get {
                return ResourceManager.GetString("DtoIsNullMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DTO объекта ЦУС не может быть null (Nothing в VB.NET).
        /// </summary>
        internal static string DtoTypeIsNull {
            get {
                return ResourceManager.GetString("DtoTypeIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно обработать значение null..
        /// </summary>
        internal static string EntityIsNullMessage {
            get {
                return ResourceManager.GetString("EntityIsNullMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип сущности ЦУС не может быть null (Nothing в VB.NET).
        /// </summary>
        internal static string EntityTypeIsNull {
            get {
                return ResourceManager.GetString("EntityTypeIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанные сущность и транслятор не могут быть обработаны.
        /// </summary>
        internal static string InvalidEntityType {
            get {
                return ResourceManager.GetString("InvalidEntityType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип &quot;{0}&quot; должен быть наследником класса BaseDto..
        /// </summary>
        internal static string InvalidTypeExpectedSubtypeOfBaseDto {
            get {
                return ResourceManager.GetString("InvalidTypeExpectedSubtypeOfBaseDto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объект создан. Изменение лицензии запрещено..
        /// </summary>
        internal static string LicenseCannotBeChangedMessage {
            get {
                return ResourceManager.GetString("LicenseCannotBeChangedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Созданные сетевые объекты нельзя модифицировать напрямую..
        /// </summary>
        internal static string ObjectCannotBeChangedDirectlyMessage {
            get {
                return ResourceManager.GetString("ObjectCannotBeChangedDirectlyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объект не найден в базе данных ЦУС.
        /// </summary>
        internal static string ObjectNotFoundMessage {
            get {
                return ResourceManager.GetString("ObjectNotFoundMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрещено переопределять межсетевые связи..
        /// </summary>
        internal static string ShouldNotModifyCrossObjectLinksMessage {
            get {
                return ResourceManager.GetString("ShouldNotModifyCrossObjectLinksMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В доверенной сети нельзя разрешать связь запрещенный в доверенной сети..
        /// </summary>
        internal static string ShouldNotModifyLinkStatusWhereDisabledInTrustedNetwork {
            get {
                return ResourceManager.GetString("ShouldNotModifyLinkStatusWhereDisabledInTrustedNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки конфликта при сохранении объекта..
        /// </summary>
        internal static string UpdateConflictErrorMessage {
            get {
                return ResourceManager.GetString("UpdateConflictErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникло обновление данных.
        /// </summary>
        internal static string UpdatingConflictMessage {
            get {
                return ResourceManager.GetString("UpdatingConflictMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанное значение нельзя интерпретировать как IP-адрес..
        /// </summary>
        internal static string ValueCannotBeTransformedToIPAddress {
            get {
                return ResourceManager.GetString("ValueCannotBeTransformedToIPAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Была предпринята попытка перевести ЦУС в неправильный статус (&quot;{0}&quot;) с помощью неправильного действия (&quot;{1}&quot;). Смена состояния не произошла. Оставайтесь на прежней странице и начинайте работу заново..
        /// </summary>
        internal static string WrongActionTypeExceptionMessage {
            get {
                return ResourceManager.GetString("WrongActionTypeExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный в запросе идентификатор коллектива имеет неверный тип (&quot;{0}&quot;)..
        /// </summary>
        internal static string WrongCollectiveTypeIdentifierMessage {
            get {
                return ResourceManager.GetString("WrongCollectiveTypeIdentifierMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип DTO объекта ЦУС не может быть &quot;{0}&quot;.
        /// </summary>
        internal static string WrongDtoTypeExceptionMessage {
            get {
                return ResourceManager.GetString("WrongDtoTypeExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренний сетевой номер выходит за границы допустимого диапазона (0-2048)..
        /// </summary>
        internal static string WrongInnerNetworkIdentifierMessage {
            get {
                return ResourceManager.GetString("WrongInnerNetworkIdentifierMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанное сетевое имя неверно..
        /// </summary>
        internal static string WrongNetworkMessage {
            get {
                return ResourceManager.GetString("WrongNetworkMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип сущности ЦУС не может быть &quot;{0}&quot;.
        /// </summary>
        internal static string WrongObjectTypeExceptionMessage {
            get {
                return ResourceManager.GetString("WrongObjectTypeExceptionMessage", resourceCulture);
            }
        }
    }
}
