/*
 * Attribute that tags a settings class with one SettingsType; allowed once per class and not
 * inherited by subclasses.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Settings
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class SettingsTypeAttribute : Attribute
    {
        public SettingsTypeAttribute(SettingsType settingsType)
        {
            this.SettingsType = settingsType;
        }

        public SettingsType SettingsType { get; private set; }
    }
}
