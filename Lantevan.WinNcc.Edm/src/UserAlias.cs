using System;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Псевдоним пользователя.
    /// </summary>
    public class UserAlias : DomainObject<UserAlias>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="name">Псевдоним.</param>
        /// <param name="user">Пользователь.</param>
        public UserAlias(string name, User user)
        {
            User = user;
            // Goes through SetName, so a null or empty alias is rejected at construction as well
            // as on rename; User is set first and is kept even when that check throws.
            SetName(name);
        }

        /// <summary>
        /// Parameterless constructor for the persistence layer; it skips the name check, so loaded
        /// rows keep whatever name is stored.
        /// </summary>
        internal UserAlias()
        {
        }

        #region Properties

        /// <summary>
        /// Псевдоним пользователя.
        /// </summary>
        public virtual string Name { get; protected set; }

        /// <summary>
        /// Пользователь.
        /// </summary>
        public virtual User User { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Изменяет название псевдонима.
        /// </summary>
        /// <param name="newName">Новый псевдоним.</param>
        public virtual void SetName(string newName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException(Resources.UserAliasCannotBeNullOrEmptyExceptionMessage);
            }

            Name = newName;
        }

        #endregion
    }
}
