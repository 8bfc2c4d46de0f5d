/*
 * Method-level attribute, at most one per method, carrying a regex pattern and an integer
 * priority.
 */
using System;

namespace Lantevan.WinNcc.DosNccConverter.Attributes
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class RegexRuleAttribute : Attribute
    {
        public int Priority { get; set; }
        
        public string Pattern { get; set; }
    }
}
