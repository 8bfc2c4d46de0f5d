using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Runtime.ImplicitInclusion
{
    /// <summary>
    /// Указывает поставщика известных типов, производных от помеченного класса.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class KnownTypesProviderAttribute : Attribute
    {
        public KnownTypesProviderAttribute(Type providerType)
        {
            ProviderType = providerType;
        }

        /// <summary>
        /// Тип поставщика, производный от <see cref="KnownTypesProvider"/>.
        /// </summary>
        public Type ProviderType { get; private set; }
    }

    /// <summary>
    /// Поставщик известных типов.
    /// </summary>
    public abstract class KnownTypesProvider
    {
        public abstract IEnumerable<Type> GetKnownTypes();
    }

    /// <summary>
    /// Известные типы секций настроек: секции сборки, помеченные <see cref="SettingsTypeAttribute"/>.
    /// </summary>
    public class SettingsSectionKnownTypeProvider : KnownTypesProvider
    {
        public override IEnumerable<Type> GetKnownTypes()
        {
            return typeof(SettingsSection).Assembly.GetTypes()
                .Where(t => typeof(SettingsSection).IsAssignableFrom(t) && t.IsDefined(typeof(SettingsTypeAttribute), false));
        }
    }
}
