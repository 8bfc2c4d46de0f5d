/*
 * Links a field to resource keys for a conflict message and its explanation; both texts are looked
 * up anew on every property read, so they follow the current UI culture.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ConflictTypeDescriptionAttribute : ResourceAttribute
    {
        public ConflictTypeDescriptionAttribute(string messageResourceKey, string explanationResourceKey)
        {
            messageKey = messageResourceKey;
            explanationKey = explanationResourceKey;
        }

        /// <summary>
        /// Null when the key is empty or whitespace, or when the resources contain no such key.
        /// </summary>
        public string Explanation { get { return GetResourceString(explanationKey); } }
        public string Message { get { return GetResourceString(messageKey); } }

        private readonly string explanationKey;
        private readonly string messageKey;
    }
}
