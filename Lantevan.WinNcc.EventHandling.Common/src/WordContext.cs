namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Resources;

    /// <summary>
    /// Плюрализация называния типа объекта, с которым проводиться операция.
    /// </summary>
    internal enum WordContext
    {
        /// <summary>
        /// Именительный падеж.
        /// </summary>
        NominativeCase,

        /// <summary>
        /// Родительный падеж.
        /// </summary>
        GenerativeCase,

        /// <summary>
        /// Предложный падеж - Регистрация.
        /// </summary>
        RegistrationPreposition,

        /// <summary>
        /// Винительный падеж - Добавление.
        /// </summary>
        AddPreposition,

        /// <summary>
        /// Связь.
        /// </summary>
        LinkPreposition,
        
        /// <summary>
        /// Общий предлог.
        /// </summary>
        GeneralPreposition,
        
        /// <summary>
        /// Окончания.
        /// </summary>
        Ending
    }
}
