/*
 * Describes a grid-backed list view model: columns and sort column, selection state and mode, and
 * filter, search, busy and refresh flags. It raises events when the collection updates, when data
 * loads and when a filter changes. Hashing, saving and column setup come in through assignable
 * delegate properties.
 */
using System.Collections;
using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public interface ICollectionViewModel : IViewModel, INotifyPropertyChanged
    {
        event System.EventHandler<CollectionUpdatedEventArgs> CollectionUpdated;

        event System.EventHandler<DataLoadedEventArgs> DataLoaded;

        event System.EventHandler<ColumnFilterEventArgs> FilterChanged;

        System.Type CollectionInListViewModelType
        {
            get;
            set;
        }

        GridColumnModel ColumnToSort { get; }

        ColumnModelCollection Columns { get; set; }

        int Count { get; }

        bool UseHasError { get; set; }

        /// <summary>
        /// An assignable Func&lt;string&gt;; the string it yields comes from whatever code set the
        /// delegate.
        /// </summary>
        System.Func<string> GetHashStringDelegate
        {
            get;
            set;
        }

        bool IsBusy
        {
            get;
            set;
        }

        bool IsFilterUsed
        {
            get;
        }

        bool IsSearchPanelEnabled
        {
            get;
            set;
        }

        bool IsSelectionEnabled
        {
            get;
            set;
        }

        bool NeedResort
        {
            get;
            set;
        }

        bool NeedsRefresh
        {
            get;
            set;
        }

        /// <summary>
        /// Takes a string, the same type GetHashStringDelegate yields.
        /// </summary>
        System.Action<string> SaveDataDelegate
        {
            get;
            set;
        }

        /// <summary>
        /// SelectedItem is a single IViewModel, SelectedItems an untyped IEnumerable,
        /// SelectedItemContexts a typed IViewModel sequence, and SelectedItemsCount a separate
        /// count.
        /// </summary>
        IViewModel SelectedItem
        {
            get;
        }

        System.Collections.Generic.IEnumerable<IViewModel> SelectedItemContexts
        {
            get;
        }

        IEnumerable SelectedItems
        {
            get;
        }

        int SelectedItemsCount
        {
            get;
        }

        /// <summary>
        /// Uses WPF's DataGridSelectionMode, which ties this contract to the DataGrid control.
        /// </summary>
        System.Windows.Controls.DataGridSelectionMode SelectionMode
        {
            get;
            set;
        }

        SelectionTypeEnum SelectionType
        {
            get;
            set;
        }

        /// <summary>
        /// Receives a ColumnModelCollection, the same type the Columns property holds.
        /// </summary>
        System.Action<ColumnModelCollection> SetColumnsDelegate
        {
            get;
            set;
        }

        bool ShowColumnsContextMenu
        {
            get;
            set;
        }

        bool ShowItemsContextMenu
        {
            get;
            set;
        }

        bool ShowToolTip
        {
            get;
            set;
        }

        bool UseCheckingBehavior
        {
            get;
            set;
        }

        bool IsSelectedShowsFirst
        {
            get;
        }

        bool RestoreSelectionAfterUpdate
        {
            get;
            set;
        }

        void ClearCheckedItems();

        void ForceUpdate();

        IEnumerable GetFilteredObjects();

        /// <summary>
        /// Returns a plain object, the kind of reference a C# lock statement takes.
        /// </summary>
        object GetLockObject();

        void LoadDataSettings();

        void SaveDataSettings();
    }
}
