/*
 * Returns the application-wide TabbedModelTemplate resource for TabbedViewModel items and null for
 * anything else, including null items.
 */
using System.Windows;
using System.Windows.Controls;

using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    public class ObjectDetailsTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            IViewModel model = item as IViewModel;
            // The as-cast turns non-IViewModel items into null, which fails this type test.
            if (model is TabbedViewModel)
                return Application.Current.FindResource(@"TabbedModelTemplate") as DataTemplate;
            else
                return null;
        }
    }
}
