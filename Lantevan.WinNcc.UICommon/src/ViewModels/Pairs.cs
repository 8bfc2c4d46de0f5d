namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Пара значений (например, подпись и значение для выпадающего списка).
    /// </summary>
    /// <typeparam name="TFirst">Тип первого значения.</typeparam>
    /// <typeparam name="TSecond">Тип второго значения.</typeparam>
    public class Pair<TFirst, TSecond>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// Первое значение.
        /// </summary>
        public TFirst First { get; private set; }

        /// <summary>
        /// Второе значение.
        /// </summary>
        public TSecond Second { get; private set; }
    }

    /// <summary>
    /// Отображаемое имя и значение.
    /// </summary>
    /// <typeparam name="TName">Тип имени.</typeparam>
    /// <typeparam name="TValue">Тип значения.</typeparam>
    public class NameValuePair<TName, TValue>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public NameValuePair(TName name, TValue value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Имя.
        /// </summary>
        public TName Name { get; private set; }

        /// <summary>
        /// Значение.
        /// </summary>
        public TValue Value { get; private set; }
    }

    /// <summary>
    /// Тип сообщений и их объединённый текст.
    /// </summary>
    /// <typeparam name="TKey">Тип ключа (типа сообщения).</typeparam>
    /// <typeparam name="TMessage">Тип текста.</typeparam>
    public class MessagePair<TKey, TMessage>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public MessagePair(TKey key, TMessage message)
        {
            Key = key;
            Message = message;
        }

        /// <summary>
        /// Ключ.
        /// </summary>
        public TKey Key { get; private set; }

        /// <summary>
        /// Текст сообщения.
        /// </summary>
        public TMessage Message { get; private set; }
    }
}
