using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Контроллер событий объектов доменной модели.
    /// </summary>
    public static class DomainModelNotificationRules
    {
        /// <summary>
        /// Keyed by entity type name and a single mode. The value lists the property names whose
        /// changes produce an event.
        /// </summary>
        private static IDictionary<Tuple<string, StateManagerMode>, string[]> entityModificationRules;           
        private static IList<Tuple<string, StateManagerMode>> entityСreationRules;
        private static IEnumerable<StateManagerMode> individualItems;
        
        /// <summary>
        /// Инициализации класса.
        /// </summary>
        static DomainModelNotificationRules()
        {
            // The rules are built once from attributes on the context type. Rules cannot be added
            // after the class is first used.
            Initialize();
        }
        
        /// <summary>
        /// Определяет наличие правил формирования событий о создании объектов.
        /// </summary>
        /// <param name="entityType">Типа объекта.</param>
        /// <param name="mode">Режим управления состоянием объекта.</param>
        /// <returns>True, если правило обнаружено, иначе False.</returns>
        public static bool ContainsCreationRule(string entityType, StateManagerMode mode)
        {
            Tuple<string, StateManagerMode> key = new Tuple<string, StateManagerMode>(entityType, mode);
            // Lookup is linear in the list, and matching uses Tuple value equality on the name and
            // mode.
            return entityСreationRules.Contains(key);
        }
        
        /// <summary>
        /// Определяет наличие правил формирования событий об изменении объектов.
        /// </summary>
        /// <param name="entityType">Тип объекта.</param>
        /// <param name="mode">Режим управления состоянием объекта.</param>
        /// <returns>True, если правило обнаружено, иначе False.</returns>
        public static bool ContainsEntityModificationRule(string entityType, StateManagerMode mode)
        {
            Tuple<string, StateManagerMode> key = new Tuple<string, StateManagerMode>(entityType, mode);
            return entityModificationRules.ContainsKey(key);
        }

        /// <summary>
        /// Получить перечень свойств.
        /// </summary>
        /// <param name="entityType">Тип объекта.</param>
        /// <param name="mode">Режим управления состоянием объекта.</param>
        /// <returns>Перечень свойств.</returns>
        public static IEnumerable<string> ListOfProperties(string entityType, StateManagerMode mode)
        {
            Tuple<string, StateManagerMode> key = new Tuple<string, StateManagerMode>(entityType, mode);
            // Throws KeyNotFoundException when no rule exists. Call ContainsEntityModificationRule
            // first.
            return entityModificationRules[key];
        }

        /// <summary>
        /// Добавляет правила формирования событий.
        /// </summary>
        /// <param name="item">Правила формирования событий.</param>
        static void AddScalarAttributesToCache(ScalarPropertyAttribute item)
        {
            // A combined Mode is split into the single flags it contains, so each flag gets its
            // own rule key. For example, a mode of 2|4 yields keys for 2 and for 4.
            foreach (var mode in individualItems.Where(x => item.Mode.HasFlag(x)))
            {
                var key = new Tuple<string, StateManagerMode>(item.EntityType, mode);
                // Only Added counts as a creation rule. Any other state, including Deleted, is
                // filed as a modification rule.
                if (item.State == EntityState.Added)
                {
                    ProcessAttributeAddedItem(key);
                }
                else
                {
                    ProcessAttributeForModifiedItem(key, item);                 
                }
            }
        }

        /// <summary>
        /// Получить режимы управления состоянием объекта.
        /// </summary>
        /// <returns>Режимы управления состоянием объекта.</returns>
        static IEnumerable<StateManagerMode> GetEnumIndividualValues()
        {
            var result = new List<StateManagerMode>();            
            foreach (var item in Enum.GetValues(typeof(StateManagerMode)))
            {
                var value = (int)item;
                // Values equal to 1 or even are treated as single flags. With members 1, 2, 3 and
                // 4, member 3 is skipped as a combination.
                if (value == 1 || (value % 2 == 0))
                {
                    result.Add((StateManagerMode)item);
                }
            }
            return result;
        }

        /// <summary>
        /// Инициализация.
        /// </summary>
        static void Initialize()
        {
            entityСreationRules = new List<Tuple<string, StateManagerMode>>();
            entityModificationRules = new Dictionary<Tuple<string, StateManagerMode>, string[]>();
            individualItems = GetEnumIndividualValues();
            Type type = typeof(WinNcc.Edm.EF.WinNccContext);
            // Inherited attributes are not read. Only attributes declared directly on the context
            // type are used.
            var attributes = type.GetCustomAttributes(typeof(ScalarPropertyAttribute), false);
            foreach (ScalarPropertyAttribute item in attributes)
            {
                AddScalarAttributesToCache(item);
            }
        }

        /// <summary>
        /// Обработка правил формирования событий для создаваемых объектов.
        /// </summary>
        /// <param name="key">Ключ правил формирования событий.</param>
        static void ProcessAttributeAddedItem(Tuple<string, StateManagerMode> key)
        {
            if (!entityСreationRules.Contains(key))
            {
                // Duplicate attributes for the same key are ignored, so each key appears at most
                // once.
                entityСreationRules.Add(key);
            }
        }

        /// <summary>
        /// Обработка правил формирования событий для изменяемых объектов.
        /// </summary>
        /// <param name="key">Ключ правил формирования событий.</param>
        /// <param name="item">Правило формирования событий.</param>
        static void ProcessAttributeForModifiedItem(Tuple<string, StateManagerMode> key, ScalarPropertyAttribute item)
        {
            if (!entityModificationRules.ContainsKey(key))
            {
                // The first attribute for a key wins, and later property lists for the same type
                // and mode are dropped, not merged.
                entityModificationRules.Add(key, item.ListOfProperties);
            }
        }
    }
}
