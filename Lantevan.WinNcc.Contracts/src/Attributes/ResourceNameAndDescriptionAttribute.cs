/*
 * Holds resource keys for a name and a description and resolves each to localized text on every
 * read; it may be placed on any target, at most once.
 */
using System;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ResourceNameAndDescriptionAttribute : ResourceAttribute
    {
        public ResourceNameAndDescriptionAttribute(string nameResourceKey, string descriptionResourceKey)
        {
            nameKey = nameResourceKey;
            descriptionKey = descriptionResourceKey;
        }

        /// <summary>
        /// Each property resolves independently, so an empty key gives null for that text while the
        /// other can still resolve.
        /// </summary>
        public string Description { get { return GetResourceString(descriptionKey); } }
        public string Name { get { return GetResourceString(nameKey); } }

        private readonly string descriptionKey;
        private readonly string nameKey;
    }
}
