using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.Commands;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель просмотра лога событий во время выполнения операции
    /// </summary>
    public class OperationProgressLogViewModel : ViewModel, IOperationLogViewModel
    {
        #region Компоненты и переменные

        /// <summary>
        /// The collection is created once and never replaced, so views bound to Events keep
        /// tracking the same instance.
        /// </summary>
        private readonly ObservableCollection<OperationProgressLogMessage> events = new ObservableCollection<OperationProgressLogMessage>();

        /// <summary>
        /// Команда для сохранения лога операции
        /// </summary>
        private readonly SaveOperationLogCommand saveCommand;
        private bool canViewEvents;
        private bool canSaveEvents;

        #endregion

        #region Конструкторы

        public OperationProgressLogViewModel()
        {
            ViewModelTemplate = "OperationProgressLogTemplate";

            // The command receives this view model, so it can read the events and flags it needs
            // to save.
            saveCommand = new SaveOperationLogCommand(this);
        }

        #endregion

        #region Реализация интерфейса IOperationLogViewModel

        /// <summary>
        /// Могут ли быть осмотрены события
        /// </summary>
        public bool CanViewEvents
        {
            get { return canViewEvents; }

            // Each flag change re-queries command state, so buttons bound through CanExecute
            // refresh at once rather than on the next input.
            set
            {
                canViewEvents = value;

                Notify("CanViewEvents");

                // уведомить система, чтобы поменять состояния у команд
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Можно ли сохранить события
        /// </summary>
        public bool CanSaveEvents
        {
            get { return canSaveEvents; }

            set
            {
                canSaveEvents = value;

                Notify("CanSaveEvents");

                // уведомить систему, чтобы поменять состояния у команд
                CommandManager.InvalidateRequerySuggested();
            }
        }

        public ObservableCollection<OperationProgressLogMessage> Events
        {
            get { return events; }
        }

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        public Guid RequestId { get; set; }

        public CommandBase SaveCommand
        {
            get { return saveCommand; }
        }

        /// <summary>
        /// The explicit interface member exposes the same collection as read-only enumeration.
        /// </summary>
        IEnumerable<OperationProgressLogMessage> IOperationLogViewModel.Events
        {
            get { return Events; }
        }

        #endregion
    }
}
