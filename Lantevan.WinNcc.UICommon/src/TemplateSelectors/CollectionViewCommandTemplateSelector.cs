/*
 * Chooses the template for an item shown in a collection view. Commands get a template looked up
 * by resource key through ResourceHelper, with a separate key for proxy commands. Any other item
 * gets null, which leaves the choice to WPF's default handling.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    /// <summary>
    /// Выбирает шаблоны для команд в CollectionView
    /// </summary>
    public class CollectionViewCommandTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Возвращает шаблон
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var command = item as CommandBase;
            if (command != null)
            {
                // Only items that are also a CommandBase reach this check, so a ProxyCommand that
                // is not a CommandBase gets null rather than the proxy template.
                if (item is ProxyCommand)
                {
                    return ResourceHelper.GetResource<DataTemplate>("CollectionViewProxyCommandTemplate");
                }
                return ResourceHelper.GetResource<DataTemplate>("CollectionViewGenericCommandTemplate");
            }
            return null;
        }
    }
}
