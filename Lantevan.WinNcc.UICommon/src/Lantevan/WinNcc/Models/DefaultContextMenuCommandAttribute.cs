/*
 * Same settings as DefaultCommandAttribute under a separate attribute type, with identical
 * constructor arguments and defaults.
 */
using System;

namespace Lantevan.WinNcc.Models
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DefaultContextMenuCommandAttribute : DefaultCommandAttribute
    {
        public DefaultContextMenuCommandAttribute(Type modelType, string nameResourceKey, string automationId = "", string dialogTitleResourceKey = "")
            : base(modelType, nameResourceKey, automationId, dialogTitleResourceKey)
        {
        }
    }
}
