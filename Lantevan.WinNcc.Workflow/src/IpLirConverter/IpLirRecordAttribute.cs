using System;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{    
    /// <summary>
    /// Атрибут, определяющий регулярное выражение для поиска записей. 
    /// Позволяет указывать сразу несколько регулярных выражений.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IpLirRecordAttribute : Attribute
    {
        /// <summary>
        /// Each attribute instance carries one pattern; a class collects several by repeating the
        /// attribute.
        /// </summary>
        public IpLirRecordAttribute(string pattern)
        {
            Pattern = pattern;
        }

        /// <summary>
        /// Регулярное выражение для поиска записей.
        /// </summary>
        public string Pattern { get; private set; }
    }
}
