/*
 * Shows an ICollectionViewModel in a WPF DataGrid named grid and keeps the grid, the model and its
 * column models in step. Assigning CollectionModel subscribes the presenter through weak event
 * managers, marks the model visible and gives it SaveGridDataToFile as its save delegate. A
 * DataLoaded event from that model rebuilds the grid columns from the GridColumnModels, applies
 * the model's sort comparer and sets the overlay text. A CollectionUpdated event re-sorts the data
 * and restores the selection from the ids it carries. Row selection, the view models' IsSelected
 * flags and the header check state are kept in sync through two private flags. Column width, sort
 * direction and order are copied back into the column models when the presenter's visibility
 * changes or the model is replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Comparers;
using Lantevan.WinNcc.UICommon.Converters;
using Lantevan.WinNcc.UICommon.CustomControl;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.WeakEvents;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class CollectionModelPresenter : DialogPage, IWeakEventListener
    {
        /// <summary>
        /// Set true by ChangeSelection only while it writes IsSelected flags, and false once it is
        /// done; UpdateModelSelection reads it after its ChangeSelection calls to choose how to
        /// recompute IsHeaderChecked.
        /// </summary>
        private bool isChangeItemsSelectionFromHeader = true;
        /// <summary>
        /// Set by UpdateModelSelection while it recomputes IsHeaderChecked from row selection, so
        /// AllChecked and AllUnchecked then only clear it instead of selecting or unselecting every
        /// row; the key and scroll handlers also reset it.
        /// </summary>
        private bool isChangeItemSelection;
        /// <summary>
        /// Raised when a new CollectionModel is bound and consumed once by SetColumnsWidth, which
        /// then pins every column to its measured width.
        /// </summary>
        private bool shouldSetWidth;

        #region DependencyProperties

        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register(
                "BorderThickness",
                typeof(Thickness),
                typeof(CollectionModelPresenter),
                new UIPropertyMetadata(new Thickness(1)));

        /// <summary>
        /// Every change runs OnModelChanged, which moves the weak event subscription, visibility
        /// and save delegate from the old model to the new one.
        /// </summary>
        public static readonly DependencyProperty CollectionModelProperty =
            DependencyProperty.Register(
                "CollectionModel",
                typeof(ICollectionViewModel),
                typeof(CollectionModelPresenter),
                new UIPropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// True when every item in the grid is selected; written by the selection code, by
        /// ListTargetUpdated and by Ctrl+A.
        /// </summary>
        public static readonly DependencyProperty IsHeaderCheckedProperty =
            DependencyProperty.Register(
                "IsHeaderChecked",
                typeof(bool),
                typeof(CollectionModelPresenter));

        /// <summary>
        /// Filled by SetOverlayText with one of two resource strings, chosen by whether the model
        /// has a filter in use.
        /// </summary>
        public static readonly DependencyProperty OverlayTextProperty =
            DependencyProperty.Register(
                "OverlayText",
                typeof(string),
                typeof(CollectionModelPresenter));

        public static readonly DependencyProperty CanUserSortColumnsProperty =
            DependencyProperty.Register(
                "CanUserSortColumns",
                typeof(bool),
                typeof(CollectionModelPresenter),
                new UIPropertyMetadata(true));

        #endregion

        public CollectionModelPresenter()
        {
            // Must run first, because grid is created by the XAML and is used in the lines below.
            InitializeComponent();

            grid.AutoGenerateColumns = false;

            // Ties IsAcceptButtonVisible to the grid's item count through CountToBooleanConverter,
            // so the accept button follows the number of rows without further code.
            var binding = new Binding("Items.Count")
            {
                Source = grid,
                Converter = new CountToBooleanConverter(),
                Mode = BindingMode.OneWay
            };
            SetBinding(IsAcceptButtonVisibleProperty, binding);

            // Column state is copied from the grid into the column models before the model's
            // IsVisible is updated, so the model already holds the current widths, sort and order
            // when it learns it is hidden or shown.
            IsVisibleChanged += (sender, args) =>
            {
                if (CollectionModel != null)
                {
                    TransferChangesToColumnModels(this);
                    CollectionModel.IsVisible = IsVisible;
                }
            };

            // Sorting goes through OnSorting, which replaces the DataGrid's own sort with a
            // comparer on the collection view.
            grid.Sorting += OnSorting;
        }

        #region Properties

        public Thickness BorderThickness
        {
            get
            {
                return (Thickness)GetValue(BorderThicknessProperty);
            }
            set
            {
                SetValue(BorderThicknessProperty, value);
            }
        }

        public ICollectionViewModel CollectionModel
        {
            get
            {
                return (ICollectionViewModel)GetValue(CollectionModelProperty);
            }
            set
            {
                SetValue(CollectionModelProperty, value);
            }
        }

        public bool IsHeaderChecked
        {
            get
            {
                return (bool)GetValue(IsHeaderCheckedProperty);
            }
            set
            {
                SetValue(IsHeaderCheckedProperty, value);
            }
        }

        public string OverlayText
        {
            get
            {
                return (string)GetValue(OverlayTextProperty);
            }
            set
            {
                SetValue(OverlayTextProperty, value);
            }
        }

        public bool CanUserSortColumns
        {
            get
            {
                return (bool)GetValue(CanUserSortColumnsProperty);
            }
            set
            {
                SetValue(CanUserSortColumnsProperty, value);
            }
        }

        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Получение оповещения по слабому событию
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Events are dispatched by manager type and then by argument or sender type; each
            // matching branch runs.
            if (managerType == typeof(CollectionViewModelEventManager))
            {
                if (e is PropertyChangedEventArgs)
                {
                    OnCollectionPropertyChanged(sender, (PropertyChangedEventArgs)e);
                }

                if (e is CollectionUpdatedEventArgs)
                {
                    OnCollectionUpdated(sender, e as CollectionUpdatedEventArgs);
                }

                // DataLoaded is acted on only when it comes from the currently bound model.
                if (e is DataLoadedEventArgs)
                {
                    if (sender == CollectionModel)
                    {
                        ColumnsModelDataLoaded();
                    }
                }
            }

            // These property changes come from the column models registered in BindObjects.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                if (sender is GridColumnModel)
                {
                    OnColumnModelOnPropertyChanged(sender, e as PropertyChangedEventArgs);
                }
                if (sender is DataGridColumn)
                {
                    ColumnPropertyChanged(sender, e as PropertyChangedEventArgs);
                }
            }

            // Returns true for every event, including ones no branch handled, so the weak event
            // manager treats them all as received.
            return true;
        }
        #endregion

        /// <summary>
        /// Установка шаблонов для столбцов
        /// </summary>
        /// <param name="column"></param>
        /// <param name="defaultCellTemplate"></param>
        private void ApplyTemplateToColumn(DataGridTemplateColumn column, string defaultCellTemplate = "DefaultCellTemplate")
        {
            // Only columns whose Header carries a GridColumnModel get templates; any other column
            // is left as it is.
            var gridColumn = column.Header as GridColumnModel;
            if (gridColumn == null)
            {
                return;
            }
            // A header template is looked up in application resources only when the model names
            // one; TryFindResource gives null rather than an exception for an unknown key.
            if (!string.IsNullOrEmpty(gridColumn.HeaderTemplate))
            {
                column.HeaderTemplate = Application.Current.TryFindResource(gridColumn.HeaderTemplate) as DataTemplate;
            }

            var templateName = gridColumn.TemplateName;
            // A model without its own TemplateName falls back to the given default name; if both
            // are empty, the empty name is passed on unchanged.
            if (string.IsNullOrEmpty(templateName) && !string.IsNullOrEmpty(defaultCellTemplate))
            {
                templateName = defaultCellTemplate;
            }
            column.CellTemplate = ResourceHelper.GetResource<DataTemplate>(templateName);
            // The column can be sorted even when CanUserSortColumns is false for the presenter.
            column.CanUserSort = true;

            // Ширина столбца подбирается под заголовок и элементы
            column.Width = DataGridLength.Auto;
            // A user-set width from the model overrides the Auto width set just above.
            if (gridColumn.IsUserWidth)
            {
                column.Width = gridColumn.Width;
            }


            // SortMemberPath is the model's Name, the same name ApplySort uses to find this column
            // again.
            column.SortMemberPath = gridColumn.Name;
            column.SortDirection = gridColumn.SortDirection;

            // An editing template is set only for editable columns, using the default editing
            // template when the model names none.
            if (gridColumn.IsEditable)
            {
                var cellEditorTemplate = string.IsNullOrEmpty(gridColumn.EditorTemplate)
                    ? ResourceHelper.GetResource<DataTemplate>("DefaultCellEditingTemplate")
                    : ResourceHelper.GetResource<DataTemplate>(gridColumn.EditorTemplate);

                column.CellEditingTemplate = cellEditorTemplate;
            }
        }

        private void SetPropertiesForDataGridColumn(GridColumnModel model, DataGridColumn column)
        {
            // The header holds the column model itself; the rest of this class recovers the model
            // through "Header as GridColumnModel", so this link is what ties each grid column back
            // to its model.
            column.Header = model;
            column.Visibility = model.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            column.IsReadOnly = !model.IsEditable;
            // For template columns, ApplyTemplateToColumn runs afterwards and replaces this width
            // with Auto unless the model's IsUserWidth is set.
            column.Width = model.Width;
        }

        private void BindObjects()
        {
            // Columns are rebuilt from scratch on each data load.
            grid.Columns.Clear();

            //Привязка неуправляемых колонок
            var gridColumnModels = CollectionModel.Columns.OrderBy(col => col.DisplayIndex).ToList();
            // Models are visited in ascending DisplayIndex order.
            foreach (var gridColumnModel in gridColumnModels)
            {
                // DisplayIndex is renumbered to the model's position in the sorted list, so stored
                // indices 3, 7 and 10 become 0, 1 and 2; each Insert in AddColumnToList then
                // targets exactly the current column count.
                gridColumnModel.DisplayIndex = gridColumnModels.IndexOf(gridColumnModel);
                AddColumnToList(CreateDataGridColumnFromColumnModel(gridColumnModel));
                // An empty property name subscribes to every property change of the column model,
                // which ReceiveWeakEvent routes to OnColumnModelOnPropertyChanged.
                PropertyChangedEventManager.AddListener(gridColumnModel, this, String.Empty);
            }

            // The frozen count is set only after all columns exist.
            SetFrozenColumns();
        }

        private void AddColumnToList(DataGridColumn col)
        {
            var gridColumnModel = col.Header as GridColumnModel;
            // A column without a GridColumnModel header is not added.
            if (gridColumnModel != null)
                grid.Columns.Insert(gridColumnModel.DisplayIndex, col);
        }

        private void SetFrozenColumns()
        {
            // Counts frozen and visible models wherever they sit; the DataGrid then freezes that
            // many leading columns in display order.
            grid.FrozenColumnCount = CollectionModel.Columns.Count(column => column.IsFrozen && column.IsVisible);
        }

        /// <summary>
        /// Static, with the presenter passed in, so the static OnModelChanged callback can use it
        /// as well as the instance handler.
        /// </summary>
        private static void TransferChangesToColumnModels(CollectionModelPresenter presenter)
        {
            var columns =
                presenter.grid.Columns.Where(header => header.Header != null);

            foreach (var column in columns)
            {
                var gridColumnModel = column.Header as GridColumnModel;
                if (gridColumnModel != null)
                {
                    // Writes the grid's current width, sort arrow and position back into the model
                    // that owns the column.
                    gridColumnModel.Width = column.Width;
                    gridColumnModel.SortDirection = column.SortDirection;
                    gridColumnModel.DisplayIndex = column.DisplayIndex;
                }
            }
        }

        private void ListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only items that implement IViewModel take part in selection syncing.
            UpdateModelSelection(e.AddedItems.OfType<IViewModel>(), e.RemovedItems.OfType<IViewModel>());
        }

        /// <summary>
        /// Runs after the ItemsSource binding updates the grid, when the sort arrow and header
        /// check state must be set again for the new items.
        /// </summary>
        private void ListTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (CollectionModel != null)
            {
                // The first column model with a sort direction gets its arrow shown again on the
                // matching grid column.
                var sortedColumn = CollectionModel.Columns.FirstOrDefault(column => column.SortDirection != null);
                if (sortedColumn != null)
                {
                    ApplySort(sortedColumn);
                }

                // An empty grid leaves the header unchecked: 0 selected of 0 items gives false.
                IsHeaderChecked = grid.SelectedItems.Count != 0 && grid.SelectedItems.Count == grid.Items.Count;
            }
        }

        private void UpdateModelSelection(
          IEnumerable<IViewModel> addedItems, IEnumerable<IViewModel> removedItems)
        {
            if (CollectionModel == null)
            {
                return;
            }

            // With selection disabled, the grid's cell selection is cleared and the models' flags
            // are left alone.
            if (!CollectionModel.IsSelectionEnabled)
            {
                grid.UnselectAllCells();
                return;
            }

            // Removed items are cleared before added ones are set, so an item listed in both ends
            // up selected.
            ChangeSelection(false, removedItems);
            ChangeSelection(true, addedItems);
            // Distinct keeps a view model that appears twice in the grid from being counted twice.
            var selectedItems = grid.Items.OfType<IViewModel>().Distinct().Where(x => x.IsSelected).ToArray();
            if (!isChangeItemsSelectionFromHeader)
            {
                isChangeItemSelection = true;

                // With 5 items, 3 selected gives false and 5 selected gives true;
                // isChangeItemSelection being set stops the header handlers from acting on this
                // change.
                if (selectedItems.Count() == 0 || selectedItems.Count() < grid.Items.Count)
                {
                    IsHeaderChecked = false;
                }
                if (selectedItems.Count() != 0 && selectedItems.Count() == grid.Items.Count)
                {
                    IsHeaderChecked = true;
                }
            }
            else
            {
                // This branch can only check the header, never clear it.
                if (selectedItems.Count() != 0 && selectedItems.Count() == grid.Items.Count)
                {
                    IsHeaderChecked = true;
                }
            }

            isChangeItemSelection = false;
        }

        private void ChangeSelection(bool check, IEnumerable<IViewModel> models)
        {
            // Marks the loop below as a change driven by this presenter, then clears the mark when
            // the loop ends.
            isChangeItemsSelectionFromHeader = true;
            foreach (var model in models)
            {
                model.IsSelected = check;
            }

            isChangeItemsSelectionFromHeader = false;
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var presenter = d as CollectionModelPresenter;

            // Reassigning the same instance does nothing.
            if (e.OldValue != e.NewValue)
            {
                if (e.OldValue is ICollectionViewModel)
                {
                    var oldModel = e.OldValue as ICollectionViewModel;
                    // The old model is unsubscribed before its column state is saved, its
                    // visibility cleared and its save delegate removed, so it raises nothing more
                    // to this presenter.
                    CollectionViewModelEventManager.RemoveListener(oldModel, d as CollectionModelPresenter);
                    TransferChangesToColumnModels(presenter);
                    oldModel.IsVisible = false;
                    oldModel.SaveDataDelegate = null;
                }

                if (e.NewValue is ICollectionViewModel)
                {
                    var newModel = e.NewValue as ICollectionViewModel;
                    CollectionViewModelEventManager.AddListener(newModel, d as CollectionModelPresenter);
                    newModel.IsVisible = true;
                    // The model can now ask the presenter to export its visible grid content to a
                    // file.
                    newModel.SaveDataDelegate = (d as CollectionModelPresenter).SaveGridDataToFile;

                    // Установим флаг изменения ширины столбцов, когда происходит привязка.
                    // Ширина составных колонок будет установлена, когда отработают внутренние обработчики 
                    // (При прорисовке столбцов все настраивается)
                    presenter.shouldSetWidth = true;
                }
            }
        }

        /// <summary>
        /// Обновление колонки по ивенту
        /// </summary>
        private void ColumnsModelDataLoaded()
        {
            // Does nothing when no model is bound.
            if (CollectionModel == null)
            {
                return;
            }

            // Установка свойств управляемых колонок
            BindObjects();

            // Sorting and overlay text follow the rebuild, so they apply to the new columns.
            SortCollection();
            SetOverlayText();
        }

        private DataGridColumn CreateDataGridColumnFromColumnModel(GridColumnModel model)
        {
            // A model without a TemplateName becomes a text column bound to the property named by
            // the model's Name, with the localized date and time format when the model asks for
            // it; any other model becomes a template column.
            if (string.IsNullOrEmpty(model.TemplateName))
            {
                var column = new DataGridCustomTextColumn { Binding = new Binding(model.Name) };

                if (model.DateTimeFormatRequired)
                {
                    column.Binding.StringFormat = LocalizationManager.Current.GetDateTimeFormatString();
                }

                SetPropertiesForDataGridColumn(model, column);
                // The text element style comes from this presenter's own resources, not the
                // application's.
                column.ElementStyle = Resources["TextColumnStyle"] as Style;
                return column;
            }

            var newColumn = new DataGridTemplateColumn();
            SetPropertiesForDataGridColumn(model, newColumn);
            ApplyTemplateToColumn(newColumn, "DefaultCellTemplate");
            return newColumn;
        }

        private void OnCollectionUpdated(object sender, CollectionUpdatedEventArgs args)
        {
            // The model's lock object is held for the whole update, so the filtered objects are
            // not read while other code holding the same lock changes them.
            lock (CollectionModel.GetLockObject())
            {
                SetOverlayText();

                SortCollection();

                var filteredObjects = CollectionModel.GetFilteredObjects();

                // If the grid shows nothing while the filtered objects do hold items, the
                // ItemsSource binding is told to read its source again.
                if (!grid.HasItems && filteredObjects.OfType<object>().Any())
                {
                    var bindingExpression = grid.GetBindingExpression(ItemsControl.ItemsSourceProperty);
                    if (bindingExpression != null) bindingExpression.UpdateTarget();
                }
                // The selection is cleared first and then rebuilt below from the update's ids.
                if (grid.SelectionMode == DataGridSelectionMode.Single)
                {
                    grid.SelectedItem = null;
                }
                else if (grid.SelectionMode == DataGridSelectionMode.Extended)
                {
                    grid.SelectedItems.Clear();
                }
                // Without RestoreSelectionAfterUpdate the selection stays cleared.
                if (!CollectionModel.RestoreSelectionAfterUpdate)
                {
                    return;
                }
                // When the grid is still empty, its default collection view is refreshed.
                if (!grid.HasItems && grid.ItemsSource != null)
                {
                    var src = CollectionViewSource.GetDefaultView(grid.ItemsSource);
                    if (src != null)
                    {
                        src.Refresh();
                    }
                }
                if (grid.SelectionMode != DataGridSelectionMode.Single)
                {
                    // In multi-select modes, an item is reselected when its Id is among the
                    // update's deduplicated SelectedIds or when its own IsSelected flag is already
                    // set.
                    var selectedItems = args.SelectedIds.Distinct().ToList();
                    foreach (var model in filteredObjects.OfType<DtoObjectViewModel>().Where(model => selectedItems.Contains(model.DtoProxy.Id) || model.IsSelected))
                    {
                        grid.SelectedItems.Add(model);
                    }
                }
                else
                {
                    // In single mode, the first grid item whose Id is in SelectedIds becomes the
                    // selection; with no match the selection is null.
                    grid.SelectedItem =
                            grid.Items.OfType<DtoObjectViewModel>()
                                .FirstOrDefault(ovm => args.SelectedIds.Contains(ovm.DtoProxy.Id));
                }
            }
        }

        private void ColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsVisible changes are acted on.
            if (e.PropertyName == "IsVisible")
            {
                var model = sender as GridColumnModel;
                OnCollectionChanged(model);
            }
        }

        /// <summary>
        /// Обработчик на изменение видимости столбца
        /// </summary>
        private void OnColumnModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a change of IsVisible updates the matching grid column.
            if (args.PropertyName == "IsVisible")
            {
                var model = sender as GridColumnModel;
                OnCollectionChanged(model);
            }
        }

        private void OnCollectionChanged(GridColumnModel model)
        {
            // Grid columns are matched to the model by the Id of the model in their header.
            var columns = grid.Columns.Where(col => ((GridColumnModel)col.Header).Id == model.Id);

            var column = columns.FirstOrDefault();
            if (column != null)
            {
                int index = grid.Columns.IndexOf(column);
                grid.Columns[index].Visibility = model.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnCollectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                var model = sender as GridColumnModel;
                OnCollectionChanged(model);
            }
            // After sorting, the model's NeedResort flag is set back to false; if that raises
            // another notification, the NeedResort check keeps it from sorting again.
            if (e.PropertyName == "NeedResort")
            {
                var collectionModel = sender as ICollectionViewModel;
                if (collectionModel.NeedResort)
                {
                    SortCollection();
                    collectionModel.NeedResort = false;
                }
            }
        }

        /// <summary>
        /// Runs when the header is checked; a check caused by row selection only clears the flag,
        /// while a user check sets every model's flag and then selects all rows.
        /// </summary>
        private void AllChecked(object sender, RoutedEventArgs e)
        {
            if (!isChangeItemSelection)
            {
                ChangeAllItemsSelectionFromHeader(true);
                grid.SelectAll();
            }
            isChangeItemSelection = false;
        }

        /// <summary>
        /// This is the mirror of AllChecked: a user uncheck clears every model's flag and the grid
        /// selection.
        /// </summary>
        private void AllUnchecked(object sender, RoutedEventArgs e)
        {
            if (!isChangeItemSelection)
            {
                ChangeAllItemsSelectionFromHeader(false);
                grid.UnselectAll();
            }

            isChangeItemSelection = false;
        }

        private void ChangeAllItemsSelectionFromHeader(bool check)
        {
            // Only items whose flag differs from the target are passed on.
            var itemsNeedToChange = grid.Items.OfType<IViewModel>().Where(x => x.IsSelected != check);
            ChangeSelection(check, itemsNeedToChange);
        }

        private void OnColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            // Keeps the model's DisplayIndex in step when the user drags a column to a new place.
            var columnModel = e.Column.Header as GridColumnModel;

            if (columnModel != null)
            {
                columnModel.DisplayIndex = e.Column.DisplayIndex;
            }
        }

        private void NoneParameterTypeMenu_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var contextMenu = (ContextMenu)sender;

            // The menu is closed when it becomes hidden or has no items, so an empty menu never
            // stays open.
            if (!(bool)e.NewValue || !contextMenu.HasItems)
            {
                contextMenu.IsOpen = false;
            }
        }

        private void OnListViewItemPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click with nothing selected selects the row under the pointer, so the
            // context menu acts on that row.
            if (grid.SelectedItems != null && grid.SelectedItems.Count == 0)
            {
                var ev = (UIElement)e.OriginalSource;
                var dataGridRow = ev.FindVisualParent<DataGridRow>();
                if (dataGridRow != null)
                {
                    grid.SelectedItem = dataGridRow.DataContext;
                }
            }
            // When the model disables the item context menu, the event is marked handled.
            e.Handled = !CollectionModel.ShowItemsContextMenu;
        }

        private void Grid_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+End pins the column widths once after binding.
            if (e.Key == Key.End && Keyboard.Modifiers == ModifierKeys.Control)
            {
                SetColumnsWidth();
            }

            // Ctrl+A in extended selection mode also checks the header.
            if (e.Key == Key.A && Keyboard.Modifiers == ModifierKeys.Control && CollectionModel.SelectionMode == DataGridSelectionMode.Extended)
            {
                IsHeaderChecked = true;
            }

            // Ctrl+Down moves the selection one row down and moves focus with it; the key is
            // marked handled even on the last row, where nothing moves.
            if (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (grid.SelectedIndex + 1 < grid.Items.Count)
                {
                    grid.SelectedIndex += 1;
                    var row = grid.ItemContainerGenerator.ContainerFromIndex(grid.SelectedIndex) as DataGridRow;
                    if (row != null)
                    {
                        row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    }
                }
                e.Handled = true;
            }

            if (e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+Up is the mirror of Ctrl+Down and does nothing on the first row.
                if (grid.SelectedIndex - 1 >= 0)
                {
                    grid.SelectedIndex -= 1;
                    var row = grid.ItemContainerGenerator.ContainerFromIndex(grid.SelectedIndex) as DataGridRow;
                    row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Up));
                }
                e.Handled = true;
            }

            isChangeItemSelection = false;
        }

        private void Grid_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only scrolling down triggers the one-time width pinning.
            if (e.VerticalChange > 0)
            {
                SetColumnsWidth();
            }

            isChangeItemSelection = false;
        }

        /// <summary>
        /// Установка ширины колонок как предыдущих значений
        /// </summary>
        private void SetColumnsWidth()
        {
            // Runs once per binding: a column sized Auto that measures 120 pixels gets a fixed
            // width of 120, so it stops resizing as other rows come into view.
            if (shouldSetWidth)
            {
                foreach (var dataGridColumn in grid.Columns)
                {
                    // The double ActualWidth converts implicitly to a pixel DataGridLength for
                    // this comparison.
                    if (dataGridColumn.Width != dataGridColumn.ActualWidth)
                    {
                        dataGridColumn.Width = dataGridColumn.ActualWidth;
                    }
                }
                shouldSetWidth = false;
            }
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click toggles the row's selection instead of using the DataGrid's own click
            // selection, which is suppressed by marking the event handled.
            if (!grid.IsFocused)
            {
                grid.Focus();
            }
            var dataGridRow = ((UIElement)sender).FindVisualParent<DataGridRow>();
            dataGridRow.IsSelected = !dataGridRow.IsSelected;
            e.Handled = true;
        }

        private void SetOverlayText()
        {
            // The filter state of the model picks which of the two resource strings is shown.
            OverlayText = CollectionModel.IsFilterUsed ? Properties.Resources.ThisSectionIsEmpty : Properties.Resources.ThisSectionIsEmpty2;
        }

        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the DataGrid's built-in sort; ApplyComparer sorts
            // the collection view instead.
            e.Handled = true;

            SetColumnsWidth();

            var header = e.Column.Header as GridColumnModel;

            if (header != null)
            {
                // Only one column is sorted at a time, so any previously sorted model loses its
                // direction.
                var modelToReset = CollectionModel.Columns.FirstOrDefault(column => column.SortDirection != null);

                if (modelToReset != null)
                {
                    modelToReset.SortDirection = null;
                }

                // Меняем состояние выбранной сортировки
                var direction = e.Column.SortDirection == ListSortDirection.Ascending ?
                    ListSortDirection.Descending : ListSortDirection.Ascending;

                // The direction toggles: Ascending becomes Descending, and Descending or no
                // direction becomes Ascending.
                e.Column.SortDirection = direction;

                header.SortDirection = direction;

                ApplyComparer(header);
            }
        }

        private void ApplyComparer(GridColumnModel model)
        {
            // The default view of the filtered objects is cast to ListCollectionView, the view
            // type that has CustomSort.
            var collectionViewSource = (ListCollectionView)CollectionViewSource.GetDefaultView(CollectionModel.GetFilteredObjects());

            if (collectionViewSource != null && model != null)
            {
                var otherComparer = collectionViewSource.CustomSort as GridColumnComparer;
                var comparer = new GridColumnComparer(model, model.SortDirection, CollectionModel.IsSelectedShowsFirst);

                // Equality here is GridColumnComparer's own; an equal comparer is not reassigned,
                // since reassigning CustomSort sorts the view again.
                if (Equals(otherComparer, comparer))
                {
                    return;
                }

                collectionViewSource.CustomSort = comparer;
            }
        }

        private void ApplySort(GridColumnModel header)
        {
            // Columns are matched by model Name; only the arrow is set here, and the data is not
            // sorted again.
            var current = grid.Columns.FirstOrDefault(col =>
            {
                var columnModel = col.Header as GridColumnModel;
                return columnModel != null && columnModel.Name == header.Name;
            });
            if (current != null)
            {
                current.SortDirection = header.SortDirection;
            }
        }

        private void SortCollection()
        {
            if (CollectionModel != null)
            {
                // A model with no ColumnToSort leaves the current order as it is.
                if (CollectionModel.ColumnToSort != null)
                {
                    ApplyComparer(CollectionModel.ColumnToSort);
                }
            }
        }

        /// <summary>
        /// Сохранить все данные, отображаемые в таблице, в файл
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        private void SaveGridDataToFile(string filePath)
        {
            // An existing file is overwritten.
            using (var sw = new StreamWriter(filePath, false))
            {
                var builder = new StringBuilder();
                // Only visible columns are exported, in the order of grid.Columns; each header is
                // written with the model's string form.
                var columns = grid.Columns.Where(col => col.Visibility == Visibility.Visible).ToArray();
                foreach (var col in columns)
                {
                    builder.Append(col.Header).Append(',');
                }
                // Drops the trailing separator. Leading commas are kept, so an empty first field
                // stays in its own column.
                sw.WriteLine(builder.ToString().TrimEnd(','));
                // Rows off screen may have no container yet, so the item is scrolled into view and
                // the lookup is tried again.
                for (int i = 0; i < grid.Items.Count; i++)
                {
                    var item = grid.Items[i];
                    var row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    if (row == null)
                    {
                        grid.ScrollIntoView(item);
                        row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    }
                    builder = new StringBuilder();
                    foreach (var col in columns)
                    {
                        // A cell whose content is not yet built is scrolled into view by row and
                        // column and read again.
                        var element = col.GetCellContent(row);
                        if (element == null)
                        {
                            grid.ScrollIntoView(item, col);
                            element = col.GetCellContent(row);
                        }
                        var cell = new StringBuilder();
                        // A cell's text is its own text if it is a TextBlock, followed by the text
                        // of all TextBlocks inside it.
                        if (element is TextBlock)
                        {
                            cell.Append(((TextBlock)element).Text);
                        }
                        var s = element.FindVisualChildren<TextBlock>().OfType<TextBlock>().Select(block => block.Text);
                        foreach (var str in s)
                        {
                            cell.Append(str);
                        }
                        // Each field is escaped for the comma separator before it is joined.
                        builder.Append(EscapeCsvField(cell.ToString(), ','));
                        builder.Append(",");
                    }
                    sw.WriteLine(builder.ToString().TrimEnd(','));
                }
                sw.Flush();
            }
        }

        /// <summary>
        /// A cell that holds the separator, a quote or a line break is quoted, its quotes doubled.
        /// </summary>
        internal static string EscapeCsvField(string value, char separator)
        {
            // A field such as 1,5 becomes "1,5", and say "hi" becomes "say ""hi"""; a field with
            // none of these characters is returned unchanged.
            if (value.IndexOfAny(new[] { separator, '"', '\r', '\n' }) < 0)
            {
                return value;
            }
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
