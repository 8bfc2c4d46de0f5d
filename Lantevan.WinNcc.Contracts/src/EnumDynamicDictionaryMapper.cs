namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Обертка для словаря, в котором в качестве ключа выступает перечисление.
    /// </summary>
    /// <typeparam name="TKey">Тип ключа.</typeparam>
    /// <typeparam name="TValue">Тип значения.</typeparam>
    public class EnumDynamicDictionaryMapper<TKey, TValue> : DynamicDictionaryMapperBase<TKey, TValue>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumDynamicDictionaryMapper{TKey,TValue}"/> class. 
        /// </summary>
        /// <param name="wrappedDictionary">Обертываемый словарь.</param>
        public EnumDynamicDictionaryMapper(Dictionary<TKey, TValue> wrappedDictionary)
            : base(wrappedDictionary)
        {
            // This check runs after the base constructor, which has already called MapKey and
            // GetPropertyType with the non-enum key type.
            if (!typeof(TKey).IsEnum)
            {
                throw new InvalidOperationException("Ключ словаря должен быть перечислением.");
            }
        }

        /// <inheritdoc />
        public override Attribute[] GetPropertyMetadataByKey(TKey propertyKey)
        {
            return EnumParser.GetEnumMemberMetadata(propertyKey);
        }

        /// <inheritdoc />
        public override bool MapKey(string propertyName, out TKey key)
        {
            // The false argument is passed to EnumParser.TryParse; how it affects matching is
            // decided there.
            return EnumParser.TryParse(propertyName, out key, false);
        }

        /// <inheritdoc />
        public override string MapKey(TKey key)
        {
            // The property name is the enum member name, which keeps names unique as long as no
            // two members share a value.
            return key.ToString();
        }

        /// <inheritdoc />
        protected override Type GetPropertyType(TKey key)
        {
            return EnumParser.GetEnumMappedPropertyType(key, typeof(TValue));
        }
    }
}
