/*
 * Chooses the WPF data template for the right-hand content: an IViewModel item's template name is
 * looked up as a resource via ResourceHelper.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Helpers;

namespace Lantevan.WinNcc.WinNcc.TemplateSelectors
{
    /// <summary>
    /// Выбор шаблона отображения правой части по умолчанию
    /// </summary>
    public class RightPartTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(
            object item, DependencyObject container)
        {
            IViewModel contentToDisplay = item as IViewModel;
            // Items that are not IViewModel, or that have a null template name, skip the lookup
            // and get null.
            if ((contentToDisplay != null) &&
                (contentToDisplay.ViewModelTemplate != null))
            {
                return ResourceHelper.GetResource<DataTemplate>(
                    contentToDisplay.ViewModelTemplate);
            }
            return null;
        }
    }
}
