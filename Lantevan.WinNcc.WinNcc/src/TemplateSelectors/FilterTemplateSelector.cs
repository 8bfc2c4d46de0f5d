/*
 * Chooses a grid column's filter template. A column that names its own FilterTemplate gets that
 * application resource, or null if no such key exists. Columns without one fall back to the shared
 * GenericFilterTemplate, and non-column items get null.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.WinNcc.TemplateSelectors
{
    public class FilterTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            GridColumnModel column = item as GridColumnModel;

            if (column == null)
                return null;

            if (!string.IsNullOrEmpty(column.FilterTemplate))
                return Application.Current.TryFindResource(column.FilterTemplate) as DataTemplate;
            else
                return ResourceHelper.GetResource<DataTemplate>("GenericFilterTemplate");
        }
    }
}
