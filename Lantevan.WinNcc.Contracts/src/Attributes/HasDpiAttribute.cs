/*
 * Marker attribute with no data; only its presence on a field matters.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HasDpiAttribute : Attribute
    {
    }
}
