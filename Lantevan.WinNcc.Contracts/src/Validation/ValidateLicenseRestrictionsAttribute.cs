using System;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Атрибут, используемый при определении правил валидации. Предназначен для установки
    /// связи с метаданными, описывающими лицензионные ограничения для свойства.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property,
        AllowMultiple = false)]
    public class ValidateLicenseRestrictionsAttribute : Attribute
    {
    }
}
