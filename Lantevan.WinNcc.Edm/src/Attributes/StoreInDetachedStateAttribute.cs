/*
 * Data-free marker for properties; one property may carry it repeatedly.
 */
using System;

namespace Lantevan.WinNcc.Edm.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class StoreInDetachedStateAttribute : Attribute
    {
    }
}
