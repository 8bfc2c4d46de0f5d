using System;
using System.Net;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Класс, описывающий IP-адреса, назначаемые рабочей станции самостоятельно.
    /// </summary>
    public class OwnIPAddress : DomainObject<OwnIPAddress>, INccEntity2
    {
        /// <summary>
        /// Строковое значения адреса.
        /// </summary>
        private string value;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:OwnIPAddress"/>.
        /// </summary>
        /// <param name="networkNode">Сетевой объект.</param>
        /// <param name="value">Значение адреса.</param>
        public OwnIPAddress(NetworkNode networkNode, string value)
            : this() // вызываем конструктор без параметровпо умолчанию, чтобы инициализировать всякие служебные штуки
        {
            // Assigning Value validates the address, so an invalid string throws before
            // construction finishes.
            NetworkNode = networkNode;
            Value = value;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:OwnIPAddress"/>.
        /// </summary>
        /// <param name="value">Строковое представление IP-адреса.</param>
        public OwnIPAddress(string value)
            : this() // вызываем конструктор без параметров по умолчанию, чтобы инициализировать всякие служебные штуки
        {
            Value = value;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:OwnIPAddress"/>.
        /// </summary>
        protected internal OwnIPAddress()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Получает или задает сетевой объект, для которого указывается IP-адрес.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }

        /// <summary>
        /// Получает или задает строковое значение адреса.
        /// </summary>
        /// <exception cref="ArgumentException">Если значение <paramref name="value">value</paramref> пустая строка или не содержит корректный IP-адрес.</exception>
        public virtual string Value
        {
            get { return value; }
            set
            {
                // A null or empty string is rejected here; a whitespace-only string passes this
                // check, becomes empty after Trim, and then fails to parse.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Resources.ObjectNameCannotBeNullOrEmptyExceptionMessage);
                }

                try
                {
                    var trimmedValue = value.Trim();

                    // The parsed result is discarded; the call serves only to validate, and both
                    // IPv4 and IPv6 text are accepted.
                    IPAddress.Parse(trimmedValue);
                    this.value = trimmedValue;
                }
                catch (FormatException)
                {
                    // A FormatException is rethrown as an ArgumentException that quotes the
                    // untrimmed input; the field keeps its previous value.
                    throw new ArgumentException(string.Format(Resources.WrongIPAddress, value));
                }
            }
        }

        /// <summary>
        /// Ссылка на объект чейнжлогов.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }
    }
}
