using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Определяет уровень доступа к функционалу системы.
    /// </summary>
    public class PermissionLevel
    {
        /// <summary>
        /// Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="name">Имя.</param>
        /// <param name="description">Описание.</param>
        /// <param name="value">Значение.</param>
        /// <param name="isSpecial">Является ли специальным.</param>
        /// <param name="specialSymbols">Специальные символы.</param>
        public PermissionLevel(string name, string description, char value, bool isSpecial,
            SpecialSymbol[] specialSymbols)
        {
            // An empty name is also rejected, with the same ArgumentNullException as null.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Description = description;
            IsSpecial = isSpecial;
            Name = name;
            // A null array becomes an empty collection, so SpecialSymbols is never null.
            if (specialSymbols == null)
            {
                SpecialSymbols = new ReadOnlyCollection<SpecialSymbol>(new List<SpecialSymbol>());
            }
            else
            {
                // ReadOnlyCollection wraps the caller's array without copying it. Later changes to
                // that array show through this property.
                SpecialSymbols = new ReadOnlyCollection<SpecialSymbol>(specialSymbols);
            }
            Value = value;
        }

        /// <summary>
        /// Возвращает описание.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Возвращает признак того, что уровень является спеиальным.
        /// </summary>
        public bool IsSpecial { get; private set; }

        /// <summary>
        /// Возвращает имя.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Возвращает специальные символы.
        /// </summary>
        public ReadOnlyCollection<SpecialSymbol> SpecialSymbols { get; private set; }

        /// <summary>
        /// Возвращает значения.
        /// </summary>
        public char Value { get; private set; }
    }
}
