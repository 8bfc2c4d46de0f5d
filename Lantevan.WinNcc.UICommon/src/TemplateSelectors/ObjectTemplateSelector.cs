/*
 * Chooses a template for IViewModel items by the resource key in their ViewModelTemplate, falling
 * back to GenericTemplate when that lookup yields null; other items get null.
 */
using System.Windows;
using System.Windows.Controls;

using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    public class ObjectTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            DataTemplate template;
            if (item is IViewModel)
            {
                template = ResourceHelper.GetResource<DataTemplate>((item as IViewModel).ViewModelTemplate);
                // A key with no matching resource yields null here, so GenericTemplate is used
                // instead.
                if (template == null)
                    template = ResourceHelper.GetResource<DataTemplate>(@"GenericTemplate");
                return template;
            }
            return null;
        }
    }
}
