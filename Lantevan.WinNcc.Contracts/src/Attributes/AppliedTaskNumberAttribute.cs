/*
 * Marks a field, at most once and without inheritance, with a LicenseValidation flag that defaults
 * to true.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class AppliedTaskNumberAttribute : Attribute
    {
        public AppliedTaskNumberAttribute(bool licenseValidation = true)
        {
            LicenseValidation = licenseValidation;
        }

        public bool LicenseValidation { get; private set; }
    }
}
