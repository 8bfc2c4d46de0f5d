using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда-группа: объединяет несколько команд под одной кнопкой (SplitButton).
    /// Выполнение команды открывает список вложенных команд.
    /// </summary>
    public class ProxyCommand : CommandBase
    {
        private DomainModel? domainContext;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="commands">Вложенные команды</param>
        public ProxyCommand(IEnumerable<ICommandBase> commands)
        {
            Commands = new ObservableCollection<ICommandBase>(commands ?? Enumerable.Empty<ICommandBase>());
        }

        /// <summary>Возникает при выполнении команды: кнопка показывает список вложенных команд.</summary>
        public event EventHandler CommandInvoked;

        /// <summary>Вложенные команды.</summary>
        public ObservableCollection<ICommandBase> Commands { get; private set; }

        /// <summary>Тип объектов, к которым относятся вложенные команды.</summary>
        public DomainModel? DomainContext
        {
            get { return domainContext; }
            set
            {
                domainContext = value;
                OnDomainContextChanged(value);
                Notify();
            }
        }

        /// <summary>Текст, который показывается, когда в списке нет команд.</summary>
        public string OverflowText { get; set; }

        /// <summary>Ширина списка по содержимому.</summary>
        public bool FitToContent { get; set; }

        protected override bool CanExecuteCommand(object parameter)
        {
            // The list opens when one of the nested commands can run, or when it is empty and shows
            // OverflowText.
            return Commands.Count == 0 || Commands.Any(command => command.CanExecute(parameter));
        }

        protected override void ExecuteCommand(object parameter)
        {
            CommandInvoked?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDomainContextChanged(DomainModel? value)
        {
        }

        protected override void OnReadOnlyChanged()
        {
            foreach (ICommandBase command in Commands)
            {
                command.ReadOnly = ReadOnly;
            }
        }
    }
}
