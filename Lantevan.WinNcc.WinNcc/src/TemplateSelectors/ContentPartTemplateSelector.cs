/*
 * Picks a main-window element's template by looking up the resource key in its
 * ViewTemplateNameLeft among application resources. Non-elements, and keys that are not found,
 * give null.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.WinNcc.TemplateSelectors {
    public class ContentPartTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var element = item as MainWindowElementViewModel;
            if (element != null) {
                return Application.Current.TryFindResource(element.ViewTemplateNameLeft) as DataTemplate;
            }
            return null;
        }
    }
}
