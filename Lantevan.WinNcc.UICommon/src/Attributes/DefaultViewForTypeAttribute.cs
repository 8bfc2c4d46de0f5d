/*
 * Marks a class as a default view for a domain model type, and can be applied more than once.
 */
namespace Lantevan.WinNcc.UICommon.Attributes
{
    using System;

    using Lantevan.WinNcc.Contracts;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DefaultViewForTypeAttribute : Attribute
    {
        public DomainModel ModelType { get; set; }
    }
}
