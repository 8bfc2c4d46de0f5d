/*
 * Defines an attribute, applied to itself, usable once on a class, struct or interface and not
 * inherited.
 */
namespace Dapper
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    [AssemblyNeutral]
    internal sealed class AssemblyNeutralAttribute : Attribute
    {
        public AssemblyNeutralAttribute()
        {
        }
    }
}
