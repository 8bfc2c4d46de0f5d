namespace Lantevan.WinNcc.UICommon.Extensions
{
    using System.Collections.ObjectModel;
    using System.Reflection;

    /// <summary>
    /// Представляет коллекцию <see cref="PropertyInfo"/>.
    /// </summary>
    public class PropertyInfoCollection : KeyedCollection<string, PropertyInfo>
    {
        /// <summary>
        /// Возвращает ключ указанного элемента.
        /// </summary>
        /// <param name="item"><see cref="PropertyInfo"/>.</param>
        /// <returns>Ключ указанного элемента.</returns>
        protected override string GetKeyForItem(PropertyInfo item)
        {
            // Keys are property names, so adding two properties with the same name throws, for
            // example an override and its base found by reflection.
            return item.Name;
        }
    }
}
