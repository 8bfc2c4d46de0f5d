/*
 * Turns the properties marked with ColumnAttribute on a type and on its interfaces into grid
 * column descriptions. Property names and display names are gathered by reflection once per type
 * and kept in a static dictionary, with class properties taking priority over interface properties
 * of the same name. GetColumnsForType then reads the attribute again for each cached name to fill
 * the column's template, visibility, filtering and sort settings. Sort directions from the
 * attribute are mapped to the nullable ListSortDirection used by the grid.
 */
using Lantevan.WinNcc.ModelContracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Reflection;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.UICommon.Attributes;
    
    /// <summary>
    /// ObjectCollectionPropertiesCache
    /// </summary>
    public class ObjectCollectionPropertiesCache
    {
        /// <summary>
        /// The cache maps a type to a dictionary of property name to display name. It is shared by
        /// all callers for the lifetime of the process and nothing here removes entries.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, string>> propCache =
            new Dictionary<Type, Dictionary<string, string>>();

        /// <summary>
        /// Получить перечислитель описаний колонок для заданного типа
        /// </summary>
        /// <param name="type">Тип объекта</param>
        /// <returns>Columns</returns>
        public static IEnumerable<GridColumnModel> GetColumnsForType(Type type)
        {
            // Names come from the cache, so only properties that carry ColumnAttribute on the type
            // or one of its interfaces become columns.
            var props = GetProperties(type);

            foreach (var prop in props)
            {
                // Columns are visible by default; the attribute below overrides this and the other
                // settings when it is found.
                var gridColumnModel = new GridColumnModel
                {
                    Name = prop.Key, 
                    DisplayName = prop.Value, 
                    IsVisible = true
                };

                try
                {
                    // The property is looked up on the type first, then on its interfaces in the
                    // order GetInterfaces returns them, with the first match used.
                    var property = type.GetProperty(prop.Key);
                    if (property == null)
                    {
                        foreach (var interfaceObject in type.GetInterfaces())
                        {
                            property = interfaceObject.GetProperty(prop.Key);

                            if (property != null) break;
                        }
                    }

                    var customAttributes = property.GetCustomAttributes(typeof(ColumnAttribute), true);
                    if (customAttributes.Length > 0)
                    {
                        // Only the first ColumnAttribute is used if several are returned.
                        var columnAttr = (ColumnAttribute)customAttributes[0];
                        
                        gridColumnModel.TemplateName = columnAttr.TemplateName;
                        gridColumnModel.DisplayIndex = columnAttr.DisplayIndex;
                        gridColumnModel.CanFilter = columnAttr.CanFilter;
                        gridColumnModel.IsVisible = columnAttr.IsVisible;
                        gridColumnModel.FilterTemplate = columnAttr.FilterTemplate;
                        gridColumnModel.MappedColumnName = columnAttr.MappedColumnName;
                        gridColumnModel.CanChangeVisibility = columnAttr.CanChangeVisibility;
                        gridColumnModel.ShowInContextMenu = columnAttr.ShowInContextMenu;
                        gridColumnModel.DateTimeFormatRequired = columnAttr.DateTimeFormatRequired;
                        gridColumnModel.SortDirection = GetSortDirection(columnAttr.SortDirection);
                        gridColumnModel.SortValuePropertyName = columnAttr.SortValuePropertyName;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception thrown while reading the attribute is logged, and the column
                    // is still yielded with the defaults set above.
                    WinNccLogger.WriteError(ex, "Presentation");
                }

                // The method is a lazy iterator, so the reflection work is repeated each time the
                // result is enumerated.
                yield return gridColumnModel;
            }
        }

        /// <summary>
        /// Заполнить список именами свойств, в которых определен атрибут ColumnAttribute
        /// </summary>
        /// <param name="type">Тип, в котором осуществляется поиск</param>
        /// <param name="propNames">Список, куда добавляется описатель свойства</param>
        private static void GetPropNamesForType(Type type, Dictionary<string, string> propNames)
        {
            // FlattenHierarchy together with Instance returns public instance properties inherited
            // from base classes as well as those declared on the type.
            var props = type.GetProperties(
                BindingFlags.Public | 
                BindingFlags.Instance | 
                BindingFlags.FlattenHierarchy | 
                BindingFlags.CreateInstance);

            foreach (var prop in props)
            {
                var name = prop.Name;
                var customAttributes = prop.GetCustomAttributes(typeof(ColumnAttribute), true);
                if (customAttributes.Length > 0)
                {
                    var columnAttr = (ColumnAttribute)customAttributes[0];
                    // A name already present is kept, for example when a class property and an
                    // interface property share a name.
                    if (!propNames.ContainsKey(name))
                    {
                        // The map stores the attribute's DisplayName as the column caption, keyed
                        // by the property name.
                        propNames.Add(name, columnAttr.DisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Заполнить список именами свойств, в которых определен атрибут ColumnAttribute
        /// </summary>
        /// <typeparam name="T">Тип, в котором осуществляется поиск</typeparam> 
        /// <returns>Словарь с заполненными свойствами</returns>
        private static Dictionary<string, string> GetProperties<T>() where T : BaseDto
        {
            var type = typeof(T);
            // The generic form only restricts callers to BaseDto types and shares the same cache.
            return GetProperties(type);
        }

        private static Dictionary<string, string> GetProperties(Type objectType)
        {
            var type = objectType;
            // On a cache miss the type's own properties are collected first, so the interface
            // passes below cannot replace their display names.
            if (!propCache.ContainsKey(type))
            {
                var propNames = new Dictionary<string, string>();
                GetPropNamesForType(type, propNames);
                // The dictionary is stored before the interfaces are scanned, and the interface
                // passes fill that same stored instance.
                propCache.Add(type, propNames);

                var baseInterfaces = type.GetInterfaces();
                foreach (var interfaceObject in baseInterfaces)
                {
                    GetPropNamesForType(interfaceObject, propNames);
                }
            }

            return propCache[type];
        }

        private static ListSortDirection? GetSortDirection(ColumnSortDirection sortDirection)
        {
            switch (sortDirection)
            {
                case ColumnSortDirection.Ascending:
                    return ListSortDirection.Ascending;
                case ColumnSortDirection.Descending:
                    return ListSortDirection.Descending;
            }

            // Any value other than Ascending or Descending means the column has no initial sort.
            return null;
        }
    }
}
