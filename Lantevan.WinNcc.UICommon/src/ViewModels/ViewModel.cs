/*
 * Abstract base for WPF view models arranged in a tree, where each node holds Children, a Parent,
 * a list of commands and state flags such as ReadOnly, IsSelected and HasError. Notify raises
 * PropertyChanged and then repeats the same property name on a ViewModel parent, so ancestors
 * re-raise changes made below them. The constructor registers the instance with a resolved event
 * provider's weak-event manager, and AddChildView subscribes the parent to each child's
 * PropertyChanged. Both routes end in ReceiveWeakEvent, which dispatches on the argument type to
 * virtual hooks that subclasses override. Three attached properties let XAML mark a default focus
 * element, a select-all flag and validation errors; the first two land in static fields shared by
 * every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.ModelContracts.WeakEvents;
using Lantevan.WinNcc.UICommon.Commands;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Unity;
using IClientService = Lantevan.WinNcc.ModelContracts.IClientService;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public abstract class ViewModel : DependencyObject, IWeakEventListener, INotifyPropertyChanged, IDataErrorInfo, IViewModel
    {
        /// <summary>
        /// Resolved from the container once per instance when the object is created; the
        /// constructor registers this instance as its listener.
        /// </summary>
        private readonly ISpecificEventProvider provider = ModelsFactory.Container.Resolve<ISpecificEventProvider>();

        /// <summary>
        /// Static, so it is shared by every view model; it holds the most recent element that set
        /// DefaultFocusedElement to true.
        /// </summary>
        private static IInputElement defaultFocusedElement;

        /// <summary>
        /// Static and protected, so it is resolved once and shared by all subclasses.
        /// </summary>
        protected static IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        private static bool isSelectAllTextForDefaultFocusedElement;

        private Cursor cursor;

        private String description;

        private Boolean hasError;

        private String helpTopicIdentifier;

        private Boolean isExpanded;

        private Boolean isSelected;

        private Boolean isVisible;

        private String name;

        private IViewModel parent;

        private Boolean readOnly;

        private String selectedGroup;

        private InputBindingCollection actions = new InputBindingCollection();

        private Boolean canBeDeleted = true;

        private IList<ICommand> commands = new List<ICommand>();

        private Boolean enabledInReadOnlyState = true;

        private String groupName = String.Empty;

        private Boolean isEnabled = true;

        private String viewModelTemplate = String.Empty;

        /// <summary>
        /// Typed DependencyObject rather than Boolean. The setter stores the element itself for
        /// true and null for false, and the getter reports whether a value is present.
        /// </summary>
        public static readonly DependencyProperty DefaultFocusedElementProperty = DependencyProperty.RegisterAttached(
            "DefaultFocusedElement", typeof(DependencyObject), typeof(ViewModel),
            new UIPropertyMetadata(null, OnDefaultFocusedElementChanged));

        /// <summary>
        /// Nullable Boolean with a default of false. Its change callback copies the value into
        /// HasError of the element's DataContext view model.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorProperty =
            DependencyProperty.RegisterAttached(
                "HasValidationError", typeof(Boolean?), typeof(ViewModel),
                new FrameworkPropertyMetadata(false, OnHasError));

        public static readonly DependencyProperty IsSelectAllTextForDefaultFocusedElementProperty =
            DependencyProperty.RegisterAttached(
                "IsSelectAllTextForDefaultFocusedElement", typeof(Boolean), typeof(ViewModel),
                new PropertyMetadata(false, OnIsSelectAllTextForDefaultFocusedElementChanged));

        /// <summary>
        /// Children is created before registration, so events delivered through the provider can
        /// already use the collection.
        /// </summary>
        protected ViewModel()
        {
            this.Children = new ObservableCollection<IViewModel>();
            Lantevan.WinNcc.ModelContracts.WeakEvents.
                SpecificEventProviderEventManager.AddListener(this.provider, this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public InputBindingCollection Actions
        {
            get
            {
                return actions;
            }
            set
            {
                actions = value;
            }
        }

        public Boolean CanBeDeleted
        {
            get
            {
                return canBeDeleted;
            }
            set
            {
                canBeDeleted = value;
                // Raises the notification on every set, even when the value is unchanged.
                Notify("CanBeDeleted");
            }
        }

        public ObservableCollection<IViewModel> Children
        {
            get;
            set;
        }

        public IList<ICommand> Commands
        {
            get
            {
                return commands;
            }
            set
            {
                commands = value;
            }
        }

        /// <summary>
        /// Yields only context-menu commands that take a parameter. After each command flagged
        /// AddSeparatorAfterSelf, an EmptyCommand separator follows. The exception is the last
        /// command that is visible and usable in the current read-only state, so no separator
        /// trails the last usable entry. Each separator copies its command's parameter type,
        /// visibility and read-only flags, so a menu that filters on those flags hides the
        /// separator together with its command. Example: A (separator), B (separator, visible, last
        /// usable) yields A, separator, B.
        /// </summary>
        public IEnumerable<CommandBase> ContextMenuCommands
        {
            get
            {
                var contextMenuCommands =
                    this.Commands.OfType<CommandBase>().Where(command => command.IsContextMenuCommand &&
                                                                         command.ParameterType !=
                                                                         CommandParameterType.None).ToArray();

                CommandBase parameterlessCommand =
                    contextMenuCommands.LastOrDefault(command => command.IsVisible &&
                                                                 (!command.ReadOnly ||
                                                                  command.EnabledInReadOnlyState));
                foreach (CommandBase command in contextMenuCommands)
                {
                    yield return command;
                    if (command.AddSeparatorAfterSelf && command != parameterlessCommand)
                        yield return new EmptyCommand {ParameterType = command.ParameterType, IsVisible = command.IsVisible, ReadOnly = command.ReadOnly, EnabledInReadOnlyState = command.EnabledInReadOnlyState};
                }
            }
        }

        /// <summary>
        /// The same cursor is also assigned to Parent. When parents are ViewModels, each setter
        /// passes it on again, so the cursor climbs to the root.
        /// </summary>
        public Cursor Cursor
        {
            get
            {
                return this.cursor;
            }
            set
            {
                this.cursor = value;
                if (Parent != null) Parent.Cursor = value;
                Notify("Cursor");
            }
        }

        public IInputElement DefaultFocusedElement
        {
            get
            {
                return defaultFocusedElement;
            }
        }

        /// <summary>
        /// Falls back to Name when no description has been set or it is empty.
        /// </summary>
        public virtual String Description
        {
            get
            {
                if (!String.IsNullOrEmpty(description))
                    return description;
                return Name;
            }
            set
            {
                description = value;
            }
        }

        public Guid DialogId
        {
            get;
            set;
        }

        /// <summary>
        ///     Получить дочерние элементы, в зависимости от состояния контрола
        /// </summary>
        public IEnumerable<IViewModel> EnabledChildren
        {
            // In read-only mode the result is a lazy filter, evaluated on each enumeration, that
            // keeps only children with EnabledInReadOnlyState. Otherwise it is the Children
            // collection itself.
            get
            {
                if (!ReadOnly)
                {
                    return Children;
                }

                return Children.Where(child => child.EnabledInReadOnlyState);
            }
        }

        /// <summary>
        /// Доступность в состоянии только для чтения
        /// </summary>
        public Boolean EnabledInReadOnlyState
        {
            get
            {
                return enabledInReadOnlyState;
            }
            set
            {
                enabledInReadOnlyState = value;
            }
        }

        /// <summary>
        /// Part of IDataErrorInfo; only subclasses can assign it.
        /// </summary>
        public String Error
        {
            get;
            protected set;
        }

        /// <summary>
        /// When set, GetHash returns this delegate's result instead of building the default string.
        /// </summary>
        public Func<String> GetHashStringDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// Название группы, к которой принадлежит ViewModel
        /// </summary>
        public String GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                groupName = value;
            }
        }


        /// <summary>
        /// Returns each distinct GroupName once, in order of first appearance. Example: children
        /// grouped "A", "B", "A" give ["A", "B"]. A new list is built on every read.
        /// </summary>
        public List<String> Groups
        {
            get
            {
                return Children.Select(child => new {child, child.GroupName}).GroupBy(a => a.GroupName, a => a.child).Select(myGroup => myGroup.Key).
                     ToList();
            }
        }

        /// <summary>
        /// Указывает, содержит ли объект модели представления ошибки.
        /// </summary>
        public Boolean HasError
        {
            get
            {
                return hasError;
            }
            // Notifies on every assignment. The indexer only ever sets this to true; it becomes
            // false only through an explicit set, for example from the HasValidationError
            // callback.
            set
            {
                this.hasError = value;
                Notify("HasError");
            }
        }

        public String HelpTopicIdentifier
        {
            get
            {
                return helpTopicIdentifier;
            }
            // Assigning the current value returns early. No change notification is raised either
            // way.
            set
            {
                if (value == helpTopicIdentifier)
                {
                    return;
                }

                helpTopicIdentifier = value;
            }
        }

        public ImageSource Icon
        {
            get;
            set;
        }

        /// <summary>
        ///     Что-то изменилось в объекте и его нужно сохранить
        /// </summary>
        public virtual Boolean IsDirty
        {
            get;
            set;
        }

        /// <summary>
        /// Определяет, доступен ли элемент пользовательского интерфейса.
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }

        public Boolean IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                Notify("IsExpanded");
            }
        }

        public Boolean IsSelectAllTextForDefaultFocusedElement
        {
            get
            {
                return isSelectAllTextForDefaultFocusedElement;
            }
        }

        public Boolean IsSelected
        {
            get
            {
                return isSelected;
            }
            // The equality guard stops repeated notifications. SelectedChild is raised as well
            // because selection decides what GetSelectedChild finds, and Notify's bubbling makes
            // each ancestor raise it too. The subclass hook runs last, after listeners have been
            // told.
            set
            {
                if (this.isSelected == value)
                    return;

                this.isSelected = value;
                Notify("IsSelected");
                Notify(() => SelectedChild);
                this.IsSelectedChanged(value);
            }
        }

        public Boolean IsVisible
        {
            get
            {
                return isVisible;
            }
            // On becoming visible, every CommandBase that has no CommandContext yet gets this view
            // model as its context; contexts already set are kept. No property notification is
            // raised, and the protected hook runs for both true and false.
            set
            {
                isVisible = value;
                if (value == true)
                {
                    foreach (CommandBase comm in this.Commands.OfType<CommandBase>().Where((CommandBase comm) => comm.CommandContext == null))
                    {
                        comm.CommandContext = this;
                    }
                }
                this.IsVisibleChanged(value);
            }
        }

        public virtual String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                Notify("Name");
            }
        }

        /// <summary>
        /// Computed on each read by the overridable check; NotifyUserAttention tells bindings to
        /// read it again.
        /// </summary>
        public Boolean NeedsUserAttention
        {
            get
            {
                return CheckShouldGetUserAttention();
            }
        }

        /// <summary>
        ///     Команды контекстного меню без параметра
        /// </summary>
        public IEnumerable<CommandBase> ParameterLessContextMenuCommands
        {
            get
            {
                var commands =
                    this.Commands.OfType<CommandBase>().Where(
                        command =>
                        command.IsContextMenuCommand && command.ParameterType == CommandParameterType.None &&
                        (!command.ReadOnly || command.EnabledInReadOnlyState));

                foreach (CommandBase command in commands)
                {
                    yield return command;

                    if (command.AddSeparatorAfterSelf && commands.Last() != command)
                        yield return new EmptyCommand { ParameterType = command.ParameterType, IsVisible = command.IsVisible, ReadOnly = command.ReadOnly, EnabledInReadOnlyState = command.EnabledInReadOnlyState };
                }
            }
        }

        public IViewModel Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                Notify("Parent");
            }
        }

        /// <summary>
        /// Окно находится в состоянии только для чтения
        /// </summary>
        public Boolean ReadOnly
        {
            get
            {
                return readOnly;
            }
            // The value is pushed into every ICommandBase command and every child; children that
            // are ViewModels pass it on through their own setters, so a whole subtree changes. The
            // hook runs after commands and children are updated. EnabledChildren is notified
            // because its filter depends on this flag.
            set
            {
                readOnly = value;

                foreach (ICommandBase command in this.Commands.OfType<ICommandBase>())
                {
                    command.ReadOnly = value;
                }

                foreach (IViewModel child in this.Children)
                {
                    child.ReadOnly = value;
                }

                this.OnReadOnlyChanged();

                Notify("ReadOnly");
                Notify(() => EnabledChildren);
            }
        }

        public IViewModel SelectedChild
        {
            get
            {
                return GetSelectedChild();
            }
        }

        /// <summary>
        /// Changing the group also notifies SelectedGroupItems, whose contents are filtered by this
        /// value.
        /// </summary>
        public String SelectedGroup
        {
            get
            {
                return selectedGroup;
            }
            set
            {
                selectedGroup = value;
                Notify("SelectedGroup");
                Notify(() => SelectedGroupItems);
            }
        }

        /// <summary>
        /// Recomputed on every read from the children whose GroupName equals SelectedGroup.
        /// </summary>
        public List<IViewModel> SelectedGroupItems
        {
            get
            {
                return Children.Where(child => child.GroupName == SelectedGroup).ToList();
            }
        }

        /// <summary>
        /// Toolbar commands that are not also context-menu commands. Unlike the menu lists, a plain
        /// EmptyCommand separator follows every flagged command, including the last one.
        /// </summary>
        public IEnumerable<CommandBase> ToolBarCommands
        {
            get
            {
                var commands = this.commands
                    .OfType<CommandBase>()
                    .Where(command => command.IsToolBarCommand && !command.IsContextMenuCommand);

                foreach (var command in commands)
                {
                    yield return command;

                    if (command.AddSeparatorAfterSelf)
                        yield return new EmptyCommand();
                }
            }
        }

        /// <summary>
        ///     Получает или задает имя шаблона данных, применяемого к дереву.
        /// </summary>
        /// <returns>
        ///     Имя шаблона. Значение по умолчанию — <see langword="String.Empty" />.
        /// </returns>
        public String ViewModelTemplate
        {
            get
            {
                return viewModelTemplate;
            }
            set
            {
                viewModelTemplate = value;
            }
        }

        /// <summary>
        /// IDataErrorInfo entry point. It delegates to ValidateProperty and sets HasError to true
        /// on the first non-empty message. It never resets HasError to false, so a later valid
        /// result leaves the flag set.
        /// </summary>
        public virtual String this[String columnName]
        {
            get
            {
                String error = ValidateProperty(columnName);
                if (!String.IsNullOrEmpty(error))
                {
                    if (!HasError)
                    {
                        HasError = true;
                    }
                }
                return error;
            }
        }

        /// <summary>
        /// Reports true when any value is stored, which SetDefaultFocusedElement makes the element
        /// itself.
        /// </summary>
        public static Boolean GetDefaultFocusedElement(DependencyObject obj)
        {
            return obj.GetValue(DefaultFocusedElementProperty) != null;
        }

        public static Boolean GetHasValidationError(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(HasValidationErrorProperty);
        }

        public static Boolean GetIsSelectAllTextForDefaultFocusedElement(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(IsSelectAllTextForDefaultFocusedElementProperty);
        }

        /// <summary>
        /// Storing the element itself lets the change callback record it as the shared default
        /// focus element. Storing null for false leaves the previously recorded element in place.
        /// </summary>
        public static void SetDefaultFocusedElement(DependencyObject obj, Boolean value)
        {
            obj.SetValue(DefaultFocusedElementProperty, value ? obj : null);
        }

        public static void SetHasValidationError(DependencyObject obj, Boolean value)
        {
            obj.SetValue(HasValidationErrorProperty, value);
        }

        public static void SetIsSelectAllTextForDefaultFocusedElement(DependencyObject obj, Boolean value)
        {
            obj.SetValue(IsSelectAllTextForDefaultFocusedElementProperty, value);
        }

        /// <summary>
        /// Parent is assigned before the child joins Children. The empty property name subscribes
        /// to every property change of the child, and these arrive in ReceiveWeakEvent as
        /// PropertyChangedEventArgs and go on to OnChildPropertyChanged.
        /// </summary>
        public void AddChildView(IViewModel model)
        {
            model.Parent = this;
            PropertyChangedEventManager.AddListener(model, this, String.Empty);
            this.Children.Add(model);
        }

        /// <summary>
        ///     Получение контекста модели
        /// </summary>
        /// <typeparam name="T">Ожидаемый тип объекта окружения</typeparam>
        /// <returns>Контекст</returns>
        public virtual IModelContext<T> GetContext<T>()
        {
            return null;
        }

        /// <summary>
        /// Without a delegate, the hash is the template name, an underscore and the runtime type
        /// name. Example: "Tree" and "Ns.MyViewModel" give "Tree_Ns.MyViewModel". When longer than
        /// 150 characters, leading characters are cut so that the last 150 remain; a 170-character
        /// string loses its first 20.
        /// </summary>
        public virtual String GetHash()
        {
            if (GetHashStringDelegate != null)
                return GetHashStringDelegate();
            else
            {
                const int MaxHashStringLength = 150;
                String hashString = ViewModelTemplate + "_" + this.GetType();
                if (hashString.Length > MaxHashStringLength)
                {
                    int deletesCount = hashString.Length - MaxHashStringLength;
                    hashString = hashString.Remove(0, deletesCount);
                }
                return hashString;
            }
        }


        /// <summary>
        /// Runs the indexer for every public property name of the runtime type and keeps the
        /// non-empty messages. Because of the indexer, any error found also sets HasError to true.
        /// </summary>
        public virtual IEnumerable<String> GetValidationErrors()
        {
            return GetType().GetProperties().Select(prop => this[prop.Name]).Where(propName => !String.IsNullOrEmpty(propName)).ToList();
        }

        /// <summary>
        /// Завершение процессов, предшествующих сохранению модели.
        /// </summary>
        public virtual void PrepareToSave()
        {
        }

        /// <summary>
        /// The type checks are independent rather than else-if, so an argument matching several
        /// types reaches several hooks. Senders are the event provider or children added through
        /// AddChildView. The method always returns true, reporting every event as handled.
        /// </summary>
        public virtual Boolean ReceiveWeakEvent(Type managerType, Object sender, EventArgs e)
        {
            if (e is ObjectChangedEventArgs)
            {
                this.OnObjectChanged(sender, (ObjectChangedEventArgs)e);
            }

            if (e is VipNetEventArgs)
            {
                this.OnEventsOccured(sender, (VipNetEventArgs)e);
            }

            if (e is AssociationEventArgs)
            {
                this.OnAssociationChanged(sender, (AssociationEventArgs)e);
            }

            if (e is WorkProgressChangedEventArgs)
            {
                this.OnProgressChanged(sender, (WorkProgressChangedEventArgs)e);
            }

            if (e is MessageRecievedEventArgs)
            {
                OnMessageRecieved(sender, (MessageRecievedEventArgs)e);
            }

            if (e is PropertyChangedEventArgs)
            {
                OnChildPropertyChanged(sender, (PropertyChangedEventArgs)e);
            }

            if (e is BlockOperationEventArgs)
            {
                OnBlockOperationOccured(sender, (BlockOperationEventArgs)e);
            }

            return true;
        }

        /// <summary>
        /// Сохранение данных во ViewModel.          
        /// </summary>
        /// <returns>Возвращает <c>true</c> в случае успешного сохранения данных.</returns>
        public virtual SaveDataResult SaveData()
        {
            return new SaveDataResult(true);
        }

        protected virtual Boolean CheckShouldGetUserAttention()
        {
            return false;
        }

        /// <summary>
        /// Checks the children in order and stops at the first one that is either selected itself
        /// or reports a selected descendant. Example: child C1 whose own child D is selected, then
        /// C2 selected, returns D because C1 comes first. Returns null when nothing below is
        /// selected.
        /// </summary>
        protected virtual IViewModel GetSelectedChild()
        {
            IViewModel selectedChild = null;
            foreach (IViewModel child in this.Children)
            {
                if (child.IsSelected)
                {
                    selectedChild = child;
                    break;
                }
                if (child.SelectedChild != null)
                {
                    selectedChild = child.SelectedChild;
                    break;
                }
            }

            return selectedChild;
        }

        protected virtual void IsSelectedChanged(Boolean isSelected)
        {
        }

        protected virtual void IsVisibleChangedProtected(Boolean value)
        {

        }

        /// <summary>
        /// Notification and forwarding happen only while this instance has subscribers. If nothing
        /// listens here, a ViewModel parent is not told either. Otherwise the same property name is
        /// raised on the parent, and in turn on each ancestor.
        /// </summary>
        protected virtual void Notify([CallerMemberName] String propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                if (Parent is ViewModel) (Parent as ViewModel).Notify(propertyName);
            }
        }

        /// <summary>
        /// Takes the member name from a lambda such as () =&gt; SelectedChild. A body that is not a
        /// member access throws ArgumentException with the expression text.
        /// </summary>
        protected virtual void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException(propertyExpression.Body.ToString());
            }
            Notify(body.Member.Name);
        }

        /// <summary>
        /// Subclasses call this after state that affects CheckShouldGetUserAttention changes, so
        /// bindings re-read NeedsUserAttention.
        /// </summary>
        protected void NotifyUserAttention()
        {
            this.Notify(() => NeedsUserAttention);
        }

        protected virtual void OnAssociationChanged(Object sender, AssociationEventArgs args)
        {
        }

        protected virtual void OnBlockOperationOccured(Object sender, BlockOperationEventArgs args)
        {
        }

        /// <summary>
        /// When a SettingsViewModel child raises IsSelected and has a non-blank help topic, that
        /// topic is copied to this view model. This happens on both selection and deselection.
        /// </summary>
        protected virtual void OnChildPropertyChanged(Object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var settingsChild = sender as SettingsViewModel;
            if (settingsChild != null && propertyChangedEventArgs.PropertyName == "IsSelected" && !string.IsNullOrWhiteSpace(settingsChild.HelpTopicIdentifier))
            {
                HelpTopicIdentifier = settingsChild.HelpTopicIdentifier;
            }
        }

        protected virtual void OnEventsOccured(Object sender, VipNetEventArgs args)
        {
        }

        protected virtual void OnMessageRecieved(Object sender, MessageRecievedEventArgs e)
        {
        }

        protected virtual void OnObjectChanged(Object sender, ObjectChangedEventArgs args)
        {
        }

        protected virtual void OnProgressChanged(Object sender, WorkProgressChangedEventArgs args)
        {
        }

        protected virtual void OnReadOnlyChanged()
        {
        }

        protected virtual String ValidateProperty(String columnName)
        {
            return null;
        }

        /// <summary>
        /// Null values and values that are not input elements are ignored, so clearing the property
        /// never clears the shared default focus element.
        /// </summary>
        private static void OnDefaultFocusedElementChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var inputElement = e.NewValue as IInputElement;
            if (inputElement == null || e.NewValue == e.OldValue)
            {
                return;
            }

            defaultFocusedElement = inputElement;
        }

        /// <summary>
        /// Acts only on FrameworkElements whose DataContext is a ViewModel. A null new value keeps
        /// that view model's current HasError.
        /// </summary>
        private static void OnHasError(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as FrameworkElement;
            if (target == null)
            {
                return;
            }

            var viewModel = target.DataContext as ViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.HasError = (Boolean?)e.NewValue ?? viewModel.HasError;
        }

        /// <summary>
        /// Parses the new value's text into the static flag, so the latest change from any element
        /// sets it for all view models.
        /// </summary>
        private static void OnIsSelectAllTextForDefaultFocusedElementChanged(
            DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            Boolean value;
            if (e.NewValue != e.OldValue && Boolean.TryParse(e.NewValue.ToString(), out value))
            {
                isSelectAllTextForDefaultFocusedElement = value;
            }
        }

        /// <summary>
        /// Private forwarder from the IsVisible setter to the overridable hook.
        /// </summary>
        private void IsVisibleChanged(Boolean value)
        {
            this.IsVisibleChangedProtected(value);
        }
    }
}
