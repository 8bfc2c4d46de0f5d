/*
 * Lists the applied task registrations of a network node in a grid whose rows come from an
 * AppliedTaskRegistrationDataLoader. Both constructors run InitializeDefaultValues, which installs
 * the loader, the commands, the Enter and double-click actions, the deletion rule and the column
 * setup delegate. That delegate later passes every column through ConfigureColumn.
 * OnReadOnlyChanged switches between an editable view with checkboxes and multi-row selection and
 * a read-only view with single selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;


namespace Lantevan.WinNcc.UICommon.ViewModels.AppliedTaskTemplateViewModels
{
	/// <summary>
	/// ViewModel списка прикладных задач сетевого узла.
	/// </summary>
	public class AppliedTaskListForNetworkNodeViewModel : QueryCollectionViewModel<AppliedTaskRegistrationDto, QueryObject>
	{
		/// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="model">Модель.</param>
        public AppliedTaskListForNetworkNodeViewModel(IModelContext<BaseDto> model)
            : base(model, null)
        {
            InitializeDefaultValues();
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="model">Модель.</param>
        public AppliedTaskListForNetworkNodeViewModel(BaseDto model)
            : base(model)
        {
            InitializeDefaultValues();
        }

        /// <summary>
        /// Срабатывает при изменении состояния формы на доступна для редактирования / только для чтения.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            // Checkboxes and multi-row selection go together: the editable state enables both, and
            // the read-only state turns checking off and limits selection to one row.
            UseCheckingBehavior = ! ReadOnly;

            SelectionMode = ReadOnly ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
        }

        /// <summary>
        /// Устанавка параметров колонки.
        /// </summary>
		/// <param name="col">Колонка.</param>
        private static void ConfigureColumn(GridColumnModel col)
		{
            // ObjectName => "Наименование"
            if (col.Name.Equals("ObjectName"))
            {
                // Only the cell template of the name column changes and its visibility flags stay
                // as they were; the return keeps it out of the hide-all fallback at the end.
                col.TemplateName = "AppliedTaskNameInListTemplate";
                return; 
            }

			// CodeHex => Идентификатор 
			if (col.Name.Equals("CodeHex"))
			{
				// The identifier starts hidden, but the user may turn it on from the context menu.
				col.IsVisible = false;
                col.CanChangeVisibility = true;
                col.ShowInContextMenu = true;
                return;
			}

            // TaskName  => "Тип задачи"
            if (col.Name.Equals("TaskName"))
            {
                // The task type is forced visible and locked, though it is still listed in the
                // context menu.
                col.IsVisible = true;
                col.CanChangeVisibility = false;
                col.ShowInContextMenu = true;
                return;

            }

            // "MaxVersion" "Макс. ревизия"
            // ExpirationPeriod "Длительность использования ресурсов"
            if (col.Name.Equals("MaxVersion") || col.Name.Equals("ExpirationPeriod"))
            {
                    // These columns keep their existing visibility flags and only get added to the
                    // context menu.
                    col.ShowInContextMenu = true;
                    return;
                }

            // GridColumnModel  "LicenseObjectId"  // Серийный номер (идентификатор) лицензии/сертификата.
            if (col.Name.Equals("LicenseObjectId"))
            {
                // As in the previous branch, only the menu flag changes for the license identifier
                // column.
                col.ShowInContextMenu = true;
                return; 
            }

            
            // Any column not matched above, for example one named Id, ends up hidden, cannot be
            // shown by the user and is left out of the context menu.
            col.IsVisible = false;
            col.CanChangeVisibility = false;
            col.ShowInContextMenu = false;
		}


		/// <summary>
        /// Выполнить начальную инициализацию.
        /// </summary>
        private void InitializeDefaultValues()
        {
            CheckIsDirty = null;
            
            FilterByViewModel = true;
            AddDataLoader(new AppliedTaskRegistrationDataLoader());

			// The add command takes a single value as its parameter, replace is disabled while
			// read-only, properties stays enabled while read-only, and delete uses its defaults;
			// only replace and properties receive this view model as their context.
			Commands = new List<ICommand>
                           {
                               new RegisterAppliedTaskOnNodeCommand
                                   {
                                       Name = Resources.add3,
                                       ParameterType = CommandParameterType.SingleValue
                                   },

                                new ReplaceAppliedTaskOnNodeCommand
                                   {
                                       Name = Resources.Replace,
                                       CommandContext = this,
                                       EnabledInReadOnlyState = false
                                   },

                               new SetAppliedTasRegistrationAdditionalPropertiesCommand{
                                   Name = Resources.Properties2,
                                   CommandContext = this, EnabledInReadOnlyState = true},


                               new DeleteAppliedTaskRegistrationCommand
                                   {
                                       Name = Resources.Remove
                                   }
                              
                           };

			// Enter and a left double-click both run the additional properties command on this
			// list, each through its own command instance bound to this view model.
			Actions.Add(
                ActionManager.CreateAction(
                    new KeyGesture(Key.Return),
                    new SetAppliedTasRegistrationAdditionalPropertiesCommand { CommandContext = this },
                    this, 
                    String.Empty));

            Actions.Add(
                ActionManager.CreateAction(
                    new MouseGesture(MouseAction.LeftDoubleClick),
                    new SetAppliedTasRegistrationAdditionalPropertiesCommand { CommandContext = this },
                    this, 
                    String.Empty));


            // Rows whose task code is Version or Excerpt cannot be deleted: a registration of the
            // Version task yields false, and any other code yields true.
            CanDelete = (AppliedTaskRegistrationDto model) =>
                {
                    // ограничения на VERSION или EXCERPT
                    AppliedTaskNumber code = model.AppliedTask.Code;
                    if (code == AppliedTaskNumber.Version || code == AppliedTaskNumber.Excerpt)
                    {   
                        return false;
                    }
                    return true; 
                };

            SelectionType = SelectionTypeEnum.All;

            // установка параметров колонок.
            SetColumnsDelegate = param =>
            {
                // The delegate ignores its parameter and applies ConfigureColumn to each current
                // column whenever the base class invokes it.
                foreach (var item in Columns)
                {
                    ConfigureColumn(item);
                }
            };
        }
	}
}
