using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Сведения о ролях программно-аппаратных комплексов.
    /// </summary>
    public static class HwAppliedTaskRegistrationHelper
    {
        /// <summary>
        /// Фиксированное число туннелей каждой роли ПАК (по атрибуту <see cref="HwAppliedTaskMetadataAttribute"/>).
        /// </summary>
        public static readonly IDictionary<AppliedTaskNumber, int> AppliedTaskNumberTunnelsCount =
            typeof(AppliedTaskNumber).GetFields()
                .Where(f => f.IsLiteral && f.IsDefined(typeof(HwAppliedTaskMetadataAttribute), false))
                .ToDictionary(
                    f => (AppliedTaskNumber)f.GetValue(null),
                    f => ((HwAppliedTaskMetadataAttribute)Attribute.GetCustomAttribute(f, typeof(HwAppliedTaskMetadataAttribute))).TunnelsCount);
    }
}
