/*
 * Tags a field with an audit event group; AllowMultiple lets one field carry several tags, placing
 * it in several groups.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class AuditEventTypeDescriptionAttribute : Attribute
    {
        public AuditEventTypeDescriptionAttribute(AuditEventGroup auditEventGroup)
        {
            AuditEventGroup = auditEventGroup;
        }

        public AuditEventGroup AuditEventGroup { get; set; }
    }
}
