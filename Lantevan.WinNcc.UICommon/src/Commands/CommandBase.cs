using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;


using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.ModelContracts.WeakEvents;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Unity;

using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    ///     Базовая реализация ICommand
    /// </summary>
    public abstract class CommandBase : ICommandBase, IWeakEventListener
    {
        /// <summary>
        ///     Иконка для всех команд в случае если она не задана в наследуемом классе
        /// </summary>
        private static readonly ImageSource defaultIcon = ResourceHelper.GetResource<ImageSource>("imgApplication_title");

        /// <summary>Клиентские параметры</summary>
        private readonly ClientGlobalParams clientGlobalParams;

        /// <summary>
        ///     Произошла ошибка при выполнении комманды
        /// </summary>
        protected bool executionFailed;

        /// <summary>
        /// Сервис отображения диалогов.
        /// </summary>
        private readonly IDialogService dialogService =
            ModelsFactory.Container.Resolve<IDialogService>();

        /// <summary>Описание ошибки</summary>
        protected string errorDescription = string.Empty;

        /// <summary>
        /// Контекст команды
        /// </summary>
        private IViewModel commandContext;

        /// <summary>
        ///     Иконка для команды
        /// </summary>
        private ImageSource icon;

        /// <summary>
        ///     Выполняется ли сейчас данная команда
        /// </summary>
        private bool isExecuting;

        /// <summary>
        ///     Отображается ли комманда в UI
        /// </summary>
        private bool isVisible = true;

        /// <summary>Режим "Только для чтения"</summary>
        private bool readOnly;

        /// <summary>Идентификатор выполняемого запроса</summary>
        protected Guid requestId = Guid.Empty;

        /// <summary>
        ///     Признак что команда действительно должна выполняться
        /// </summary>
        /// <remarks>
        ///      Добавлен для реализации сценария КЧТ [«Disable» для кнопки]
        /// </remarks>
        protected bool shouldExecute = true;

        /// <summary>
        /// Имя комманды
        /// </summary>
        private string name = Resources.name;

        /// <summary>
        /// Событьия
        /// </summary>
        private ISpecificEventProvider provider = ModelsFactory.Container.Resolve<ISpecificEventProvider>();

        /// <summary>
        /// Сервис.
        /// </summary>
        private IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        /// <summary>
        /// Создает экземпляр класса <see cref="CommandBase"/> с режимом доступа для чтения
        /// </summary>
        internal CommandBase()
        {
            this.clientGlobalParams = ModelsFactory.Container.Resolve<ClientGlobalParams>();
            // The provider resolved in the field initializer is subscribed here. If Unity later
            // injects Provider, the setter subscribes the injected instance as well.
            SpecificEventProviderEventManager.AddListener(this.provider, this);
            this.ParameterType = CommandParameterType.None;
            this.IsContextMenuCommand = true;
            this.IsToolBarCommand = true;
            // The default is the concrete derived type's name, so each command subclass gets a
            // distinct automation ID without setting one.
            this.AutomationId = this.GetType().Name; // По умолчанию равен имени класса
            this.ShowIconAndText = true;      
        }

        /// <summary>
        ///     Событие возникает когда изменяется состояние CanExecute
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // CanExecute is not raised by this class itself. WPF asks again only when
            // CommandManager requeries, for example after input or focus changes. Changes to
            // IsExecuting, shouldExecute or ReadOnly reach bound buttons only then.
            // RequerySuggested holds its handlers weakly.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        ///     Событие возникает когда изменяется свойство комманды
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Добавлять разделитель после команды (в меню или на панели инструментов)
        /// </summary>
        public bool AddSeparatorAfterSelf { get; set; }

        /// <summary>
        ///     ID для поиска элемента в UI для автоматизированных тестов
        /// </summary>
        public string AutomationId { get; set; }

        /// <summary>
        /// Контекст команды
        /// </summary>
        public IViewModel CommandContext
        {
            get { return this.commandContext; }
            set
            {
                this.commandContext = value;
                this.Notify("CommandContext");
            }
        }

        /// <summary>
        ///     Значок в заголовке диалога
        /// </summary>
        public string DialogIcon { get; set; }

        /// <summary>
        /// Сервис отображения диалогов.
        /// </summary>
        public IDialogService DialogService
        {
            get { return this.dialogService; }
        }

        /// <summary>
        ///     Заголовок диалога
        /// </summary>
        public string DialogTitle { get; set; }

        /// <summary>
        ///     Команда разрешенная для использования в режиме доступа только для чтения
        /// </summary>
        public bool EnabledInReadOnlyState { get; set; }

        /// <summary>
        ///     Иконка для команды
        /// </summary>
        public ImageSource Icon
        {
            // Commands without their own icon share a single static image, which is loaded once
            // when the type is first used.
            get { return this.icon ?? defaultIcon; }
            set { this.icon = value; }
        }

        /// <summary>
        /// Свойство указывает на то, нужно отображать элемент управления на панели контестного меню
        /// </summary>
        /// <remarks>
        /// Добавлон для реализации сценария КЧТ [Чувствительность кнопок панели инструментов к выбору элементов СД]
        /// </remarks>
        public bool IsContextMenuCommand {get; set;}

        /// <summary>
        ///     Выполняется ли сейчас данная команда
        /// </summary>
        public bool IsExecuting
        {
            get { return this.isExecuting; }
            protected set
            {
                this.isExecuting = value;
                this.Notify("IsExecuting");
            }
        }

        /// <summary>
        ///     Данная команда является лишь разделителем между командами в меню или на панели управления
        /// </summary>
        public bool IsSeparatorCommand { get; protected set; }

        /// <summary>
        /// Свойство указывает на то, нужно отображать элемент управления на панели инструментов
        /// </summary>
        public bool IsToolBarCommand { get; set; }

        /// <summary>Флаг для того чтобы скрыть команду</summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                // The value is compared first because CanExecute assigns it on every requery.
                // Without the comparison, bound controls would get a PropertyChanged on each
                // requery even when nothing changed.
                if (value != this.isVisible)
                {
                    this.isVisible = value;
                    this.Notify("IsVisible");
                }
            }
        }

        /// <summary>
        ///     Имя команды, если установленно свойство <see cref="ShowIconAndText" />
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.Notify("Name");
            }
        }

        /// <summary>
        ///     Тип параметра, который принимает данная команда
        /// </summary>
        public CommandParameterType ParameterType { get; set; }
        /// <summary>
        ///     Менеджер событий.
        /// </summary>
        [Unity.Dependency]
        public ISpecificEventProvider Provider
        {
            get { return this.provider; }
            set
            {
                this.provider = value;
                if (value != null)
                {
                    // Subscription happens only for a non-null provider. Assigning null stores
                    // null, but no listener is added.
                    SpecificEventProviderEventManager.AddListener(value, this);
                }
            }
        }

        /// <summary>Режим только для чтения</summary>
        public bool ReadOnly 
        {
            get { return this.readOnly; }
            set
            {
                this.readOnly = value;
                // OnReadOnlyChanged is called on every assignment, even when the value is
                // unchanged.
                this.OnReadOnlyChanged();
            }
        }


        /// <summary>
        ///     Сервис.
        /// </summary>
        [Unity.Dependency]
        public IClientService Service
        {
            get { return this.service; }
            set { this.service = value; }
        }

        /// <summary>
        /// Сеттер параметра Columns
        /// </summary>
        public Action<ColumnModelCollection> SetColumns { get; set; }

        /// <summary>
        ///     Отображается ли значок и имя комманды
        /// </summary>
        public bool ShowIconAndText { get; set; }

        /// <summary>
        /// Отображать только имя команды
        /// </summary>
        public bool ShowOnlyText { get; set; }

        /// <summary>
        ///     Отображать ли значок с двойным отступом от границ кнопки
        /// </summary>
        public bool UseDoubleMargin { get; set; }

        /// <summary>
        ///     Проверять ли на соотвествие типа уоманды к типу параметра
        ///     Переопределить если команда любом случае не должна учитывать параметр. Например если в execute ничего нет.
        ///     В любом случае параметр в таком случае передастся.
        /// </summary>
        protected virtual bool CheckCommandParameter
        {
            get { return true; }
        }

        /// <summary>Клиентские параметры</summary>
        protected ClientGlobalParams ClientGlobalParams
        {
            get { return this.clientGlobalParams; }
        }

        /// <summary>
        ///     Описание ошибки
        /// </summary>
        protected string ErrorDescription
        {
            get { return this.errorDescription; }
        }

        /// <summary>
        ///     Произошла ошибка при выполнении комманды
        /// </summary>
        protected bool ExecutionFailed
        {
            get { return this.executionFailed; }
        }

        #region Public methods

        /// <summary>
        ///     Можно ли выполнить команду
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // если команда выполняется, или не разрешена к использованию - выходим
            if (this.IsExecuting || !this.shouldExecute)
            {
                 // A command that is already running, or that is switched off through
                 // shouldExecute, is disabled before the read-only and parameter checks.
                 return false;
            }

            // В режиме доступа только для чтения можно выполнять только определенные команды 
            if (this.ReadOnly && !this.EnabledInReadOnlyState)
            {
                // In read-only mode, only commands marked EnabledInReadOnlyState pass. Every other
                // command is disabled whatever its parameter is.
                return false;
            }

            // Если параметром команды является список, и  разрешен режим работы команды при выбранном одном элементе, то проверяем выбран ли один элемент  
            var collection = parameter as ICollectionViewModel;
            if (collection != null && this.IsContextMenuCommand && this.ParameterType == CommandParameterType.CollectionSelectedItem)
            {
                // This runs on every WPF requery, not only on execution. For context-menu commands
                // that take the selected item, visibility follows the selection: one selected item
                // shows the command, and zero or several hide it. It is set before the switch, so
                // it changes even when a later check returns false.
                this.IsVisible = collection.SelectedItemsCount == 1;              
            }  

            switch (this.ParameterType)
            {
                case CommandParameterType.Collection:
                    // если список не содержит выбранных элементов, то команду выполнить нельзя
                    if (collection != null && collection.SelectedItemsCount < 1)
                    {
                        return false;
                    }

                    return this.CanExecuteCommand(collection);
                case CommandParameterType.SingleValue:
                case CommandParameterType.None:
                    return this.CanExecuteCommand(parameter);

                // В параметрах команды является список, при этом команда срабатыет только если выбран один элемент списка
                case CommandParameterType.CollectionSelectedItem:  
                  // The short-circuit guarantees that SelectedItem is read only when exactly one
                  // item is selected. CanExecuteCommand receives the DTO of that item, not the
                  // collection, which matches what Execute passes.
                  return collection != null && collection.SelectedItemsCount == 1
                                       && this.CanExecuteCommand(collection.SelectedItem.GetContext<BaseDto>().Value);
                default:
                    return this.CanExecuteCommand(parameter);
            }
        }

        /// <summary>
        ///     Выполняет команду. В случае исключения устанавливает ExecutionFailed = true
        /// </summary>
        /// <param name="parameter">Параметр</param>
        public virtual void Execute(object parameter)
        {
            // This is set before any work starts, so CanExecute returns false for the whole run.
            // That blocks a second click from running the command re-entrantly.
            this.IsExecuting = true;
            try
            {
                // When CheckCommandParameter is overridden to false, every parameter type is
                // treated as None. The parameter then reaches ExecuteCommand unchanged, with no
                // type check and no unwrapping of the selected item.
                switch (this.CheckCommandParameter ? this.ParameterType : CommandParameterType.None)
                {
                    // Если тип игнорируется или параметром не передается
                    case CommandParameterType.None:
                        this.ExecuteCommand(parameter);
                        break;

                    // параметром команды является список
                    case CommandParameterType.Collection:
                        // A Collection command passes the collection view model itself to
                        // ExecuteCommand. Any other parameter type throws, and IsExecuting is
                        // still reset by the finally block.
                        if (parameter is ICollectionViewModel)
                        {
                            this.ExecuteCommand(parameter);
                        }
                        else
                        {
                            throw new ArgumentException(Resources.CommandParameterMustBeCollection);
                        }

                        break;

                    // выполняем если список выбраны
                    case CommandParameterType.CollectionSelectedItem:
                        if (parameter is ICollectionViewModel)
                        {
                            var viewModel = parameter as ICollectionViewModel;
                            // As in CanExecute, the derived command receives the selected item's
                            // DTO value rather than the collection view model.
                            this.ExecuteCommand(viewModel.SelectedItem.GetContext<BaseDto>().Value);
                        }
                        else
                        {
                            throw new ArgumentException(Resources.CommandParameterMustBeCollection);
                        }

                        break;

                    // Передается параметрами
                    case CommandParameterType.SingleValue:
                        this.ExecuteCommand(parameter);
                        break;
                }
            }
            catch (TimeoutException)
            {
                /* Если долго не отвечает сервер просто оставим программу в ожидании */
            }
            catch (AggregateException ae)
            {
                // ошибки, не являющиеся таймаутом, пробрасываются дальше
                if (ae.InnerExceptions.All(x => x as TimeoutException == null))
                {
                    // An AggregateException is rethrown only when none of its inner exceptions is
                    // a TimeoutException. If even one is a timeout, the whole aggregate is
                    // swallowed along with any other errors it carries.
                    throw;
                }
            }
            finally
            {
                // This is reset on every exit path, including swallowed timeouts and rethrown
                // errors. Without it, a failed run would leave the command disabled for good.
                this.IsExecuting = false;
            }
        }

        /// <summary>
        ///     Обрабатывает слабые события
        /// </summary>
        /// <param name="managerType">Тип менеджера</param>
        /// <param name="sender">Отправитель</param>
        /// <param name="e">Данные события</param>
        /// <returns></returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Events of SpecificEventProviderEventManager go to the handlers by argument type;
            // PropertyChangedEventManager events (the global parameters) go to
            // OnGlobalParamsPropertyChanged.
            if (managerType == typeof(SpecificEventProviderEventManager))
            {
                if (e is MessageRecievedEventArgs)
                {
                    this.OnMessageReceived(sender, e as MessageRecievedEventArgs);
                }

                // Each argument type is tested on its own rather than with else-if. An args class
                // deriving from another one listed here reaches both handlers.
                if (e is ObjectChangedEventArgs)
                {
                    this.OnObjectChanged(sender, e as ObjectChangedEventArgs);
                }

                if (e is VipNetEventArgs)
                {
                    this.OnEventsOccured(sender, e as VipNetEventArgs);
                }

                if (e is WorkProgressChangedEventArgs)
                {
                    this.OnProgressChanged(sender, (WorkProgressChangedEventArgs)e);
                }
            }

            // Данное событие будет вызываться при каждом вызове OnPropertyChanged. 
            if (managerType == typeof(PropertyChangedEventManager))
            {
                this.OnGlobalParamsPropertyChanged();
            }

            // The result is true for every event, including ones that no branch handles.
            return true;
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Свойство возвращающее true если команда может выполняется при выбранном элементе. Переопределить в наследниках при необходимости.
        /// </summary>
        /// <param name="parameter">Параметр передаваемый команде</param>
        /// <returns>Может ли быть выполнена команда.</returns>
        protected virtual bool CanExecuteCommand(object parameter)
        {
            // By default every parameter type is allowed. Derived commands override this to add
            // their own checks on the value passed in, which for CollectionSelectedItem is the
            // item's DTO.
            switch (this.ParameterType)
            {
                case CommandParameterType.None:
                    return true;
                // Выделеем данный случай явно, для того чтобы можно было дальше заменить его при необходимости на другие CommandParameterType
                case CommandParameterType.Collection:
                case CommandParameterType.SingleValue:
                default:
                    return true;
            }
        }

        /// <summary>
        ///     Выполняет действие команды. Реализуется в наследниках.
        /// </summary>
        /// <param name="parameter">Параметр</param>
        protected abstract void ExecuteCommand(object parameter);
        
        /// <summary>
        ///     Оповесить клиента что свойство изменилось
        /// </summary>
        /// <param name="propertyName">Свойство</param>
        protected void Notify([CallerMemberName]string propertyName = null)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Свойство устарело, рекомендуется использовать метод Notify(string propertyName)
        /// </summary>
        /// <typeparam name="T">Тип</typeparam>
        /// <param name="propertyExpression">Выражение посредством которого получается имя свойства какого либо типа</param>
        protected void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            // Only a plain member access such as () => this.Name is accepted, and it yields
            // "Name". Other bodies, including boxing conversions like () => (object)x, throw with
            // the expression text as the message.
            MemberExpression memberExp = propertyExpression.Body as MemberExpression;

            if (memberExp == null)
            {
                throw new ArgumentException(propertyExpression.Body.ToString());
            }

            this.Notify(memberExp.Member.Name);
        }

        #region Обработчики Событий

        /// <summary>
        ///     Вызывается в случае поступления слабого события от класса<see cref="Lantevan.WinNcc.Common.Sockets.VipnetClientEvents" />
        ///     Рекомендуется переопределять данный метод. Субскрайб WeakEventsEvents.AddListener(ClientGlobalParams.GlobalParametersProvider, this);
        /// </summary>
        /// <param name="sender">Объект отправивший событие</param>
        /// <param name="vipNetEventArgs">Аргументы собатия.</param>
        protected virtual void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
        }

        /// <summary>
        ///     Событие возникает при каждом изменении свойств объекта ClientGlobalParams
        ///     Рекомендуется переопределять данный метод. Субскрайб WeakEventsEvents.AddListener(ClientGlobalParams.GlobalParametersProvider, this);
        /// </summary>
        protected virtual void OnGlobalParamsPropertyChanged()
        {
        }

        /// <summary>
        /// Обрабатывается получение сообщения - например ошибка.
        /// Рекомендуется переопределять данный метод. Субскрайб WeakEventsEvents.AddListener(ClientGlobalParams.GlobalParametersProvider, this);
        /// </summary>
        /// <param name="sender">Объект отправивший событие</param>
        /// <param name="args">Аргументы события</param>
        protected virtual void OnMessageReceived(object sender, MessageRecievedEventArgs args)
        {
        }

        /// <summary>
        /// Обработка получения сообщения об изменении объекта.
        /// Рекомендуется переопределять данный метод. Субскрайб WeakEventsEvents.AddListener(ClientGlobalParams.GlobalParametersProvider, this);
        /// </summary>
        /// <param name="sender">Объект отправивший событие</param>
        /// <param name="args">Аргументы события</param>
        protected virtual void OnObjectChanged(object sender, ObjectChangedEventArgs args)
        {
        }

        /// <summary>
        /// Вызывается в случае завершения выполнения удаленной операции.
        /// Рекомендуется переопределять данный метод. Субскрайб WeakEventsEvents.AddListener(WorkProgressChanged, this);
        /// </summary>
        /// <param name="sender">Источник вызова события.</param>
        /// <param name="args">Аргументы события.</param>
        protected virtual void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
        }

        /// <summary>
        /// Вызывается когда у команды меняется доступность UI. Изменяет свойство CanExecute и вызывает PropertyChanged.
        /// </summary>
        protected virtual void OnReadOnlyChanged()
        {
        }

        /// <summary>
        /// MessageBox уведомляющий что UI в режиме чтения
        /// </summary>
        protected void ShowMessageBoxAboutBlockedUI()
        {
            // The message box shows the block type currently held in the client global parameters.
            CustomMessageBox.Show(new BlockedUIMessageBoxViewModel(this.ClientGlobalParams.BlockType), 400);
        }
        #endregion Обработчики Событий
        #endregion Protected methods
    }
}
