/*
 * Shows applied tasks as a list to choose from, linked through a query link object, using a
 * template without a selector and filtering by the view model. The constructor passes null as the
 * second base argument, and column setup changes only the Name column.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// View model коллекции приложений с установленным признаком выбора
    /// </summary>
    public class ApplicationTasksForNodeViewModel : ChooseObjectsViewModel<AppliedTaskDto, QueryLinkObject>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Контекст модели представления</param>
        public ApplicationTasksForNodeViewModel(IModelContext<BaseDto> model)
            : base(model, null)
        {
            ViewModelTemplate = "ChooseObjectTemplateWithoutSelector";
            FilterByViewModel = true;
        }

        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            foreach (GridColumnModel column in columnCollection)
            {
                // The Name column gets the task-name template and is moved to the first position,
                // while other columns keep their settings.
                if (column.Name.Equals("Name"))
                {
                    column.TemplateName = "TaskNameTemplate";
                    column.DisplayIndex = 0;
                }
            }
        }
    }
}
