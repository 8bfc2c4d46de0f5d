/*
 * Picks a data template for command items: EmptyCommand gets EmptyCommandTemplate, any other
 * CommandBase gets GenericCommandTemplate, and everything else, including null, gets null.
 */
using System.Windows;
using System.Windows.Controls;

using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    public class CommandTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CommandBase)
            {
                // An EmptyCommand reaches this test only if it is also a CommandBase; otherwise it
                // falls through to null.
                if (item is EmptyCommand)
                    return ResourceHelper.GetResource<DataTemplate>(@"EmptyCommandTemplate");
                else
                    return ResourceHelper.GetResource<DataTemplate>(@"GenericCommandTemplate");
            }
            
            return null;
        }
    }
}
