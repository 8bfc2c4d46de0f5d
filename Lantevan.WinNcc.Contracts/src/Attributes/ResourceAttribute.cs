/*
 * Base class for attributes that turn a resource key into text from this assembly's resources.
 */
using System;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.Attributes
{
    public abstract class ResourceAttribute : Attribute
    {
        protected virtual string GetResourceString(string resourceKey = "")
        {
            // A null, empty or whitespace key returns null without a lookup; a key that is not
            // found also gives null from ResourceManager.GetString.
            if (string.IsNullOrWhiteSpace(resourceKey))
                return null;

            return Resources.ResourceManager.GetString(resourceKey);
        }
    }
}
