using System.Windows;
using System.Windows.Controls;

using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    /// <summary>
    /// Шаблон редактирования ячейки таблицы лицензии: редактор колонки (EditorTemplate), а для
    /// нередактируемой колонки - обычный шаблон ячейки.
    /// </summary>
    public class LicenseCellEditingDataTemplateSelector : DataTemplateSelector
    {
        private readonly GridColumnModel column;

        public LicenseCellEditingDataTemplateSelector(GridColumnModel column)
        {
            this.column = column;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The editor template is used only for an editable column that names one. An editable
            // column with an empty EditorTemplate falls back to TemplateName, as a read-only
            // column does.
            string key = column.IsEditable && !string.IsNullOrEmpty(column.EditorTemplate) ? column.EditorTemplate : column.TemplateName;
            return ResourceHelper.GetResource<DataTemplate>(key);
        }
    }
}
