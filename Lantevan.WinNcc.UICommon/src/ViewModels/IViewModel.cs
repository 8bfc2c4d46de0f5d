using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Режим выбора IViewModel (Выбор всех или только удаляемых объектов).
    /// </summary>
    public enum SelectionTypeEnum
    {
        /// <summary>
        /// Выбор всех объектов.
        /// </summary>
        All,
        /// <summary>
        /// Выбор только удаляемых объектов.
        /// </summary>
        OnlyDeletable,
        /// <summary>
        /// Выбор одного объекта (независимо от возможности удаления).
        /// </summary>
        Single,
    }
    /// <summary>
    /// View model interface.
    /// Определяет контракт модели представления.
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Input bindings collection.
        /// Коллекция горячих клавиш и соответствующих им команд.
        /// </summary>
        InputBindingCollection Actions { get; set; }

        /// <summary>
        /// Shows if has child view model that can be deleted.
        /// Показывает, есть ли дочерняя модель, которую можно удалить.
        /// </summary>
        bool CanBeDeleted { get; set; }

        /// <summary>
        /// Child view models collection.
        /// Коллекция дочерних моделей.
        /// </summary>
        ObservableCollection<IViewModel> Children { get; set; }

        /// <summary>
        /// Collection of commands.
        /// Коллекция команд.
        /// </summary>
        IList<ICommand> Commands { get; set; }

        /// <summary>
        /// Mouse cursor.
        /// Курсор
        /// </summary>
        Cursor Cursor { get; set; }

        /// <summary>
        /// Default focused element.
        /// Элемент, на котором по умолчанию расположен фокус ввода.
        /// </summary>
        IInputElement DefaultFocusedElement { get; }

        /// <summary>
        /// View model description.
        /// Описание от пользователя.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Диалоговое окно, в котором отображается данная ViewModel.
        /// </summary>
        Guid DialogId { get; set; }

        /// <summary>
        /// Returns enabled child view models collection.
        /// Возвращает перечислитель дочерних моделей, активных на данный момент.
        /// </summary>
        IEnumerable<IViewModel> EnabledChildren { get; }

        /// <summary>
        /// Показывает, доступна ли ViewModel в режиме ReadOnly.
        /// </summary>
        bool EnabledInReadOnlyState { get; set; }

        /// <summary>
        /// Panes group name.
        /// Наименование группы панелей, в которую входит данная модель представления, если она в ней находится.
        /// Возможные варианты: "Остальные программные интерфейсы" и "Резервные программные интерфейсы"
        /// </summary>
        string GroupName { get; set; }

        /// <summary>
        /// Список наименований групп.
        /// </summary>
        List<string> Groups { get; }

        /// <summary>
        /// Error state.
        /// Признак наличия ошибки.
        /// </summary>
        bool HasError { get; set; }

        /// <summary>
        /// Help topic identifier.
        /// Идентификатор раздела справки.
        /// </summary>
        string HelpTopicIdentifier { get; set; }

        /// <summary>
        /// View model icon.
        /// Иконка ViewModel.
        /// </summary>
        ImageSource Icon { get; set; }

        /// <summary>
        /// Dirty state.
        /// Признак внесения изменений в данные, но пока не сохранённых.
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// Enable state.
        /// Признак разрешения на работу в данный момент.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Shows if all text must be selected on default focused element within view model.
        /// Показывает, нужно ли выделить весь текст в поле ввода того элемента, на котором по умолчанию установлен фокус внутри ViewModel.
        /// </summary>
        bool IsSelectAllTextForDefaultFocusedElement { get; }

        /// <summary>
        /// Selected state within parent view model.
        /// Признак, что ViewModel выбрана у родительской модели представления.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Показывает признак того, что элемент доступен для показа на форме.
        /// </summary>
        bool IsVisible { get; set; }

        /// <summary>
        /// View model name.
        /// Наименование ViewModel.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Требует внимания пользователя.
        /// </summary>
        bool NeedsUserAttention { get; }

        /// <summary>
        /// Parent view model.
        /// Ссылка на родительскую модель представления.
        /// </summary>
        IViewModel Parent { get; set; }

        /// <summary>
        /// Read only state.
        /// Признак доступности только для чтения.
        /// </summary>
        bool ReadOnly { get; set; }

        /// <summary>
        /// Selected child view model.
        /// Дочерняя модель представления, которая в данный момент выбрана.
        /// </summary>
        IViewModel SelectedChild { get; }

        /// <summary>
        /// Наименование выбранной группы панелей.
        /// </summary>
        string SelectedGroup { get; set; }

        /// <summary>
        /// Возвращает коллекцию ViewModel'ей, находящихся в выбранной группе.
        /// </summary>
        List<IViewModel> SelectedGroupItems { get; }

        /// <summary>
        /// Template name.
        /// Имя шаблона View Model.
        /// </summary>
        string ViewModelTemplate { get; set; }

        /// <summary>
        /// Gets context by type.
        /// Возвращает контекст по типу.
        /// </summary>
        /// <typeparam name="T">Тип контекста.</typeparam>
        /// <returns>Контекст.</returns>
        IModelContext<T> GetContext<T>();

        /// <summary>
        /// Возвращает хеш значений в текущей модели представления.
        /// </summary>
        string GetHash();

        /// <summary>
        /// Gets validation error list.
        /// Возвращает коллекцию сообщений об ошибках после валидации.
        /// </summary>
        IEnumerable<string> GetValidationErrors();

        /// <summary>
        /// Saves data in storage.
        /// Сохраняет данные в хранилище.
        /// </summary>
        SaveDataResult SaveData();

        /// <summary>
        /// Createds the collection of objects.
        /// Создает коллекцию объектов.
        /// </summary>
        void PrepareToSave();

    }
}
