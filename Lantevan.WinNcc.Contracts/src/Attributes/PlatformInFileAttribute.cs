/*
 * Stores a regular-expression pattern on a field; the pattern is kept as a string and is neither
 * checked nor compiled here.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PlatformInFileAttribute : Attribute
    {
        public PlatformInFileAttribute(string regexPattern)
        {
            RegexPattern = regexPattern;
        }

        public string RegexPattern { get; private set; }
    }
}
