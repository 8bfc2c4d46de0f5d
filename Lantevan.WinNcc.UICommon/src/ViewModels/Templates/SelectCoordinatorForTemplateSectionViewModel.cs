/*
 * A base view model for a plan section that holds a coordinator: it shows the coordinator's name
 * and lets the user choose another one in a dialog. The name is read lazily from the service by
 * the section's CoordinatorId and cached in coordinatorName. SetCoordinator writes the chosen id
 * back to the section, clears that cache and raises a change notification, so the next read of
 * CoordinatorName fetches the new name. Section is the context value cast with as, so the context
 * must hold a CoordinatorSection.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.UICommon.Actions;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using Unity;

    /// <summary>
    /// Содержит свойства и методы для проверки и выбора координатора для раздела плана
    /// </summary>
    public abstract class SelectCoordinatorForTemplateSectionViewModel : TemplateSectionViewModel
    {
        /// <summary>
        /// Имя координатора
        /// </summary>
        private string coordinatorName;

        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="context">Контекст</param>
        public SelectCoordinatorForTemplateSectionViewModel(IModelContext<TemplateSection> context)
            : base(context)
        {
            this.ViewModelTemplate = "CoordinatorSelectionForTemplateTemplate";
            this.ShowCoordinators = new DelegateCommand { ExecuteDelegate = this.SetCoordinator };
            // The section counts as changed only when CoordinatorName is among the changed
            // properties; other property changes do not make it dirty.
            this.CheckIsDirty = () => this.ChangedProperties.Any(s => new[] { "CoordinatorName" }.Contains(s));
            // Reading CoordinatorName here already runs the service lookup when the section has an
            // id; with no id the name stays null and the section starts in error.
            this.HasError = string.IsNullOrEmpty(this.CoordinatorName);
        }

        /// <summary>
        /// Возвращает имя координатора
        /// </summary>
        public string CoordinatorName
        {
            get
            {
                // An empty cache means the name has to be loaded; with no CoordinatorId the getter
                // returns null and does not query.
                if (string.IsNullOrEmpty(this.coordinatorName))
                {
                    if (this.Section.CoordinatorId.HasValue)
                    {
                        var q = new QueryObject(DomainModel.Coordinator, false, false);
                        q.Filters["Id"] = this.Section.CoordinatorId;
                        // Single throws unless exactly one coordinator matches the id, so a stored
                        // id must point to an existing coordinator.
                        var coordinator = ViewModel.service.GetEntityObjectsByQuery(q).Cast<CoordinatorDto>().Single();
                        this.coordinatorName = coordinator.Name;
                    }
                }

                return this.coordinatorName;
            }
        }

        /// <summary>
        /// Возвращает команду предоставляющюю пользователю выбор агента
        /// </summary>
        public DelegateCommand ShowCoordinators { get; private set; }

        /// <summary>
        /// Возвращает раздел плана обучения с координатором
        /// </summary>
        private CoordinatorSection Section
        {
            get
            {
                return this.Context.Value as CoordinatorSection;
            }
        }

        /// <summary>
        /// Предоставляет пользователю выбор координатора
        /// </summary>
        /// <param name="o">Параметр команды</param>
        private void SetCoordinator(object o)
        {
            var q = new QueryObject
                        {
                            TargetType = DomainModel.Coordinator
                        };
            // Only coordinators of the service's own network are offered.
            var ncc = ViewModel.service.GetOwnNetwork();
            q.Filters["Network.Id"] = ncc.Id;
            // The current coordinator is excluded, so the chooser offers a different one; with none
            // set, the id is 0 and every coordinator is offered.
            q.Filters.AddProperty("Id", this.Section.CoordinatorId ?? 0, FilterOperator.NotEquals);
            var view = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(new CoordinatorDto())
                           {
                               OperationDescription = Resources.SelectCoordinator, 
                               ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
                           };
            // The query has to be set before Refresh so that the first load already uses these
            // filters.
            view.QueryOfDefaultDataLoader = q;
            view.Refresh();
            view.SelectionMode = System.Windows.Controls.DataGridSelectionMode.Single;
            view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;
            var r = new DialogPageViewModel { ContextView = view };
            r.OkCommand.Name = Resources.Choose;
            r.StatusView = view.StatusView;
            // OK stays disabled until a row is selected; with single selection mode that is
            // exactly one coordinator.
            r.OkCommand.CanExecuteDelegate = e => view.SelectedItems != null && view.SelectedItemsCount > 0;
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), r.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), r.OkCommand));
            var service = ModelsFactory.Container.Resolve<IDialogService>();
            // ShowDialog returns a nullable bool; a false or null result leaves the section
            // untouched.
            if (service.ShowDialog(r) == true)
            {
                var coordinator = view.SelectedItem.GetContext<BaseDto>().Value as CoordinatorDto;
                this.Section.CoordinatorId = coordinator.Id;
                // Clearing the cache makes the getter load the new coordinator's name when the
                // binding re-reads it after Notify.
                this.coordinatorName = null;                
                // A coordinator is now set, so the missing-coordinator error no longer applies.
                this.HasError = false;
                this.Notify(() => this.CoordinatorName);
            }
        }
    }
}
