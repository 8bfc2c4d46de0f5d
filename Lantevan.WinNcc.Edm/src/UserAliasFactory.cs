using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров псевдонимов пользователей (<see cref="UserAlias" />).
    /// </summary>
    public class UserAliasFactory
    {
        /// <summary>
        /// Создает экземпляр псевдонима пользователя (<see cref="UserAlias" />) по переданному имени.
        /// </summary>
        /// <param name="name">Имя псевдонима.</param>
        /// <returns>Экземпляр псевдонима пользователя (<see cref="UserAlias" />).</returns>
        public UserAlias Create(string name)
        {
            var userAlias = new UserAlias();

            // Validation rules, if any, belong to SetName; an alias made here has no user.
            userAlias.SetName(name);

            return userAlias;
        }

        /// <summary>
        /// Создает экземпляры псевдонимов пользователей (<see cref="UserAlias" />) по переданным именам.
        /// </summary>
        /// <param name="names">Имена псевдонимов.</param>
        /// <returns>Экземпляры псевдонимов пользователей (<see cref="UserAlias" />).</returns>
        public IEnumerable<UserAlias> Create(IEnumerable<string> names)
        {
            // A null names throws on enumeration. An empty sequence gives an empty array.
            var userAliases = new List<UserAlias>();

            foreach (var name in names)
            {
                // If one name fails, the whole call throws and none of the aliases built so far
                // are returned.
                userAliases.Add(Create(name));
            }

            // The result is copied to an array, so later changes to the list cannot affect the
            // caller.
            return userAliases.ToArray();
        }

        /// <summary>
        /// Создает экземпляр псевдонима пользователя (<see cref="UserAlias" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя псевдонима.</param>
        /// <param name="user">Пользователь.</param>
        /// <returns>Экземпляр псевдонима пользователя (<see cref="UserAlias" />).</returns>
        public UserAlias Create(string name, User user)
        {
            // Unlike the one-argument overload, the name goes to the constructor and SetName is
            // not called.
            var userAlias = new UserAlias(name, user);

            return userAlias;
        }

        /// <summary>
        /// Создает экземпляры псевдонимов пользователей (<see cref="UserAlias" />) по переданным параметрам.
        /// </summary>
        /// <param name="names">Имена псевдонимов.</param>
        /// <param name="user">Пользователь.</param>
        /// <returns>Экземпляры псевдонимов пользователей (<see cref="UserAlias" />).</returns>
        public IEnumerable<UserAlias> Create(IEnumerable<string> names, User user)
        {
            var userAliases = new List<UserAlias>();

            foreach (var name in names)
            {
                // Every alias shares the same user, and a duplicate name produces a duplicate
                // alias.
                userAliases.Add(Create(name, user));
            }

            return userAliases.ToArray();
        }
    }
}
