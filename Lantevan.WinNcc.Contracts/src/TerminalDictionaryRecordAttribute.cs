using System;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Класс, описывающий поведение свойства параметра, когда речь идет
    /// о словарной записи, передаваемой на терминал или получаемой с него.
    /// Существует два поведения - устанавливать значения на терминал
    /// внутренним транспортом или же напрямую. Если она передается напрямую - поведение свойства
    /// может регулироваться в этом Attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class TerminalDictionaryRecordAttribute : Attribute
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalDictionaryRecordAttribute"/>
        /// </summary>
        /// <param name="propertyName">Свойство, которое привязано к данному атрибуту</param>
        public TerminalDictionaryRecordAttribute(string propertyName)
        {
            // The name is not checked. A null or unknown name is stored as is. Several instances
            // can target one property because AllowMultiple is true.
            PropertyName = propertyName;
        }

        /// <summary>
        /// Название привязанного свойства
        /// </summary>
        public string PropertyName { get; private set; }

        /// <summary>
        /// Значение свойства, которое необходимо переопределить при установке на терминал внутренним транспортом
        /// </summary>
        public string PropertyValueToOverride { get; set; }

        /// <summary>
        /// Значение, которое нужно установить вместо переопределяемого, когда значением свойства является значение <see cref="PropertyValueToOverride"/>.
        /// </summary>
        public string PropertyValueToOverrideWith { get; set; }
    }
}
