using System;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Атрибут, применяемый к типам, для которых существует валидатор.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface,
        AllowMultiple = false,
        Inherited = true)]
    public sealed class ValidateAttribute : Attribute
    {
        /// <summary>
        /// Получает или задает тип валидатора, используемый в качестве "запасного" при регистрации
        /// для помеченного атрибутом типа. 
        /// </summary>
        public Type DefaultValidator { get; set; }
    }
}
