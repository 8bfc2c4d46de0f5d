using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс коллекции, содержащей все поля и их значения
    /// </summary>
    public class EnvelopeList:KeyedCollection<string,HeaderField>
    {
        #region protected methods

        /// <summary>
        /// Метод, получающий ключ для HeaderField
        /// </summary>
        /// <param name="item">HeaderField, для которого производится получение ключа</param>
        /// <returns>Возвращает значение ключа</returns>
        protected override string GetKeyForItem(HeaderField item)
        {
            // The field name is the key, so adding a second field with the same name throws
            // ArgumentException. Lookup uses the default ordinal comparer and is case-sensitive,
            // even though HeaderField.Equals ignores case.
            return item.Name;
        }

        #endregion
    }
}
