/*
 * Chooses the template for each conflict item. Items of the unlinked-segments conflict type get
 * the segments tree template, and everything else gets the general conflicts tree template, both
 * found by key from the container's resources.
 */
using System.Windows;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems;

namespace Lantevan.WinNcc.UICommon.TemplateSelectors
{
    /// <summary>
    /// Селектор шаблонов для рендеринга конфликтов.
    /// </summary>
    public class ConflictDataTemplateSelector : DataTemplateSelector
    {
        #region Implementation of IDataTemplateSelector

        /// <summary>
        /// Возвращает шаблон на основании типа конфликта.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The hard cast throws if the container is not a FrameworkElement. FindResource
            // searches up from this element and throws when the key is not found, so both keys
            // must be defined in a reachable dictionary.
            var element = (FrameworkElement)container;
            var conflictItemViewModel = item as ConflictItemViewModel;
            // Null items and items that are not a ConflictItemViewModel fall through to the
            // general tree template, the same as other conflict types.
            if (conflictItemViewModel != null && conflictItemViewModel.ConflictTypeNumber == ConflictTypeNumber.UnlinkedSegments)
            {
                return (DataTemplate)element.FindResource("ConflictsSigmentsTreeTemplate");
            }
            return (DataTemplate)element.FindResource("ConflictsTreeTemplate");
        }
        #endregion
    }
}
