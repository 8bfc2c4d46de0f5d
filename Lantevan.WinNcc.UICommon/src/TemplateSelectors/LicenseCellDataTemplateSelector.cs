using System.Windows;
using System.Windows.Controls;

using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    /// <summary>
    /// Шаблон ячейки таблицы лицензии: шаблон, названный в модели колонки (TemplateName).
    /// </summary>
    public class LicenseCellDataTemplateSelector : DataTemplateSelector
    {
        private readonly GridColumnModel column;

        /// <summary>
        /// The template is fixed per column, so item and container play no part in the choice.
        /// </summary>
        public LicenseCellDataTemplateSelector(GridColumnModel column)
        {
            this.column = column;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // When the column's template is not found (GetResource returns null), every cell falls
            // back to DefaultLicenseCellTemplate.
            return ResourceHelper.GetResource<DataTemplate>(column.TemplateName)
                   ?? ResourceHelper.GetResource<DataTemplate>("DefaultLicenseCellTemplate");
        }
    }
}
