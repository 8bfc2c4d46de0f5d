/*
 * Shows a JournalReportViewModel as a DataGrid whose columns are built from the model's
 * GridColumnModel list. Each column carries its model as Header, so later code can map grid
 * columns back to models. Assigning a model subscribes to its property changes and hands it
 * SaveGridDataToFile as its save delegate; once the control is loaded, it also builds the columns
 * and applies the stored sort. Header clicks are intercepted and turned into a CustomSort comparer
 * on the default view of FilteredItems. Widths, sort directions and column order flow back into
 * the models whenever the model is swapped or the control's visibility changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Lantevan.WinNcc.UICommon.Comparers;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Journals;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Дисплей для представления модели ColumnCollection.
    /// </summary>
    public partial class JournalReportPresenter : UserControl, IWeakEventListener
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса JournalReportPresenter.
        /// </summary>
        public JournalReportPresenter()
        {
            InitializeComponent();

            // Before the visibility flag is forwarded, the grid's current widths, sort arrows and
            // column order are copied into the column models, so a later rebuild restores what the
            // user set.
            this.IsVisibleChanged += (o, a) =>
            {
                if (CollectionModel != null)
                {
                    TransferChangesToColumnModels(this);
                    CollectionModel.IsVisible = IsVisible;
                }
            };

            // Every header click goes through OnSorting, which replaces the DataGrid's built-in
            // sort.
            grid.Sorting += OnSorting;
        }

        private void JournalReportPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // Columns are built before sorting because SortCollection looks up the grid column by
            // name and needs it to exist.
            BuldColumnList();
            SortCollection();
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Old and new values are compared as references, so assigning the same instance again
            // does nothing.
            if (e.OldValue != e.NewValue)
            {
                var oldModel = e.OldValue as JournalReportViewModel;
                var presenter = d as JournalReportPresenter;
                if (oldModel != null)
                {
                    // The outgoing model receives the grid's column state before it is detached.
                    // Its save delegate is cleared so it can no longer write through this grid.
                    TransferChangesToColumnModels(presenter);
                    // An empty property name adds or removes the listener for every property
                    // change of the source.
                    PropertyChangedEventManager.RemoveListener(oldModel, presenter, string.Empty);
                    oldModel.SaveDataDelegate = null;
                }
                var newModel = e.NewValue as JournalReportViewModel;

                if (newModel != null)
                {
                    PropertyChangedEventManager.AddListener(newModel, presenter, string.Empty);
                    if (presenter != null)
                    {
                        newModel.SaveDataDelegate = presenter.SaveGridDataToFile;
                        // If the control is not loaded yet, the Loaded handler builds and sorts
                        // instead.
                        if (presenter.IsLoaded)
                        {
                            presenter.BuldColumnList();
                            presenter.SortCollection();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Перенести размеры из presenter в ViewModels
        /// </summary>
        /// <param name="presenter"></param>
        private static void TransferChangesToColumnModels(JournalReportPresenter presenter)
        {
            // Width, sort direction and display index change when the user resizes, sorts or drags
            // columns, so they are read back from each grid column whose header is a
            // GridColumnModel.
            foreach (var header in presenter.grid.Columns.Where(header => header.Header != null))
            {
                var model = header.Header as GridColumnModel;
                if (model != null)
                {
                    model.Width = header.Width;
                    model.SortDirection = header.SortDirection;
                    model.DisplayIndex = header.DisplayIndex;
                }
            }
        }

        private void AddColumnToList(DataGridColumn col)
        {
            var model = col.Header as GridColumnModel;
            if (model != null)
            {
                // The insert position comes from DisplayIndex. BuldColumnList renumbers the
                // indexes to 0, 1, 2… and adds columns in that order, so each insert lands at the
                // end.
                grid.Columns.Insert(model.DisplayIndex, col);
            }
        }

        private void ApplyComparer(GridColumnModel model)
        {
            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(CollectionModel.FilteredItems);
            if (view != null)
            {
                // Setting CustomSort on a ListCollectionView clears its SortDescriptions and
                // orders the items with the given comparer, here built from the column model and
                // its direction.
                view.CustomSort = new GridColumnStringComparer(model, model.SortDirection);
            }
        }

        private void ApplyTemplateToColumn(DataGridTemplateColumn column)
        {
            var model = column.Header as GridColumnModel;
            if (model == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(model.HeaderTemplate))
            {
                // TryFindResource returns null for a missing key, which leaves the header with no
                // template.
                column.HeaderTemplate = Application.Current.TryFindResource(model.HeaderTemplate) as DataTemplate;
            }

            // Columns without a TemplateName use the resource DefaultCellTemplate.
            var resourceTamplate = string.IsNullOrEmpty(model.TemplateName)
                ? ResourceHelper.GetResource<DataTemplate>("DefaultCellTemplate")
                : ResourceHelper.GetResource<DataTemplate>(model.TemplateName);

            column.CellTemplate = resourceTamplate;
            column.CanUserSort = true;
            // This overrides the width set when the column was created: unless the model marks a
            // user width, the column sizes to its content.
            column.Width = model.IsUserWidth ? model.Width : DataGridLength.Auto;
            // The sort path is the model's Name, the same key SortCollection uses to find the
            // column.
            column.SortMemberPath = model.Name;
            column.SortDirection = model.SortDirection;
        }

        private void BuldColumnList()
        {
            grid.Columns.Clear();
            // Columns are ordered by stored DisplayIndex and then renumbered by position, which
            // closes any gaps. Stored indexes 5, 2 and 9 become 1, 0 and 2, so inserting at
            // DisplayIndex never exceeds the current column count.
            List<GridColumnModel> ts = CollectionModel.Columns.OrderBy(col => col.DisplayIndex).ToList();
            foreach (var t in ts)
            {
                var col = t;
                col.DisplayIndex = ts.IndexOf(col);
                AddColumnToList(CreateDataGridColumnFromColumnModel(col));
                // Each column model is watched so that IsVisible changes reach OnCollectionChanged
                // through ReceiveWeakEvent.
                PropertyChangedEventManager.AddListener(col, this, string.Empty);
            }

            if (grid.Columns.Count > 0)
            {
                // Keyboard text search in the grid matches against the property named by the first
                // column's model.
                TextSearch.SetTextPath(grid, ((GridColumnModel)grid.Columns[0].Header).Name);
            }
        }

        private DataGridColumn CreateDataGridColumnFromColumnModel(GridColumnModel model)
        {
            // The model itself becomes the Header, and every other method finds a column's model
            // by casting Header back to GridColumnModel.
            var column = new DataGridTemplateColumn
                             {
                                 Header = model,
                                 IsReadOnly = true,
                                 Width = model.Width,
                                 Visibility = model.IsVisible ? Visibility.Visible : Visibility.Collapsed
                             };

            ApplyTemplateToColumn(column);
            return column;
        }

        private void OnCollectionChanged(GridColumnModel model)
        {
            // Columns are matched by model Id, not by reference.
            var col = grid.Columns.Where(c => ((GridColumnModel)c.Header).Id == model.Id).FirstOrDefault();
            if (col != null)
            {
                var index = grid.Columns.IndexOf(col);
                grid.Columns[index].Visibility = model.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            }
            // With exactly one visible column left, its model gets CanChangeVisibility false so
            // the last column cannot be hidden; any other count unlocks every column. With three
            // columns, hiding two locks the third, and showing one again unlocks all three.
            if (grid.Columns.Count(i => i.Visibility == Visibility.Visible) == 1)
            {
                col = grid.Columns.Single(i => i.Visibility == Visibility.Visible);
                var header = col.Header as GridColumnModel;
                header.CanChangeVisibility = false;
            }
            else
            {
                foreach (var gridColumn in grid.Columns)
                {
                    var header = gridColumn.Header as GridColumnModel;
                    header.CanChangeVisibility = true;
                }
            }
        }

        private void OnColumnModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsVisible")
            {
                var model = sender as GridColumnModel;
                OnCollectionChanged(model);
            }
        }

        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Marking the event handled stops the DataGrid's own sort, so only the custom comparer
            // orders the rows.
            e.Handled = true;
            var model = e.Column.Header as GridColumnModel;
            if (model != null)
            {
                // Only one column keeps a direction: the first model that has one is cleared, and
                // every other grid column loses its arrow.
                var deletedSortColumn = CollectionModel.Columns.FirstOrDefault(column => column.SortDirection != null);
                if (deletedSortColumn != null)
                {
                    deletedSortColumn.SortDirection = null;
                }
                foreach (var otherColumn in grid.Columns.Where(otherColumn => otherColumn != e.Column))
                {
                    otherColumn.SortDirection = null;
                }

                // The toggle reads the grid column's arrow, not the model's, so clearing the model
                // above does not affect it. No arrow or descending becomes ascending, and
                // ascending becomes descending.
                model.SortDirection = e.Column.SortDirection != ListSortDirection.Ascending
                                          ? ListSortDirection.Ascending
                                          : ListSortDirection.Descending;

                ApplyComparer(model);
                // The grid column takes the new direction so the next click toggles from it.
                e.Column.SortDirection = model.SortDirection;
            }
        }

        private void SaveGridDataToFile(string filePath)
        {
            // The file is overwritten, not appended, and written as UTF-16 through
            // Encoding.Unicode.
            using (var writer = new StreamWriter(filePath, false, Encoding.Unicode))
            {
                var sb = new StringBuilder();
                // Only visible columns are exported, in the order of grid.Columns. The header line
                // writes each column's Header object as text.
                var headers = grid.Columns.Where(col => col.Visibility == Visibility.Visible).ToArray();
                foreach (var header in headers)
                {
                    sb.Append(header.Header);
                    sb.Append(';');
                }

                writer.WriteLine(sb.ToString().TrimEnd(';'));
                for (int i = 0; i < grid.Items.Count; i++)
                {
                    var item = grid.Items[i];
                    // The DataGrid virtualizes rows, so a row outside the viewport may have no
                    // container. Scrolling the item into view realizes the row so its cells can be
                    // read.
                    var row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    if (row == null)
                    {
                        grid.ScrollIntoView(item);
                        row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                    }
                    sb = new StringBuilder();
                    foreach (DataGridColumn col in headers)
                    {
                        FrameworkElement content = col.GetCellContent(row);
                        if (content == null)
                        {
                            // Cell content can likewise be missing for a column scrolled out of
                            // view, so the grid scrolls to that cell and retries.
                            grid.ScrollIntoView(item, col);
                            content = col.GetCellContent(row);
                        }
                        var cell = new StringBuilder();
                        // Cell text joins the content's own text, when it is a TextBlock, with the
                        // text of each descendant TextBlock; hidden descendants contribute
                        // nothing.
                        if (content is TextBlock)
                        {
                            cell.Append((content as TextBlock).Text);
                        }
                        foreach (TextBlock textBlock in VisualHelper.FindVisualChildren<TextBlock>(content).OfType<TextBlock>())
                        {
                            cell.Append(textBlock.IsVisible ? textBlock.Text : string.Empty);
                        }
                        // Each field goes through CollectionModelPresenter.EscapeCsvField with ';'
                        // as the separator, and the trailing separator is trimmed when the line is
                        // written.
                        sb.Append(CollectionModelPresenter.EscapeCsvField(cell.ToString(), ';'));
                        sb.Append(";");
                    }
                    writer.WriteLine(sb.ToString().TrimEnd(';'));
                }
                writer.Flush();
            }
        }

        /// <summary>
        /// Применить сортировку в коллекции из view-модели
        /// </summary>
        private void SortCollection()
        {
            if (CollectionModel != null)
            {

                // Only the first column model with a direction is applied, and the grid column
                // with the same Name gets the matching arrow.
                var columnToSort = CollectionModel.Columns.FirstOrDefault(column => column.SortDirection != null);
                if (columnToSort != null)
                {
                    ApplyComparer(columnToSort);
                    grid.Columns.First(i => ((GridColumnModel)i.Header).Name == columnToSort.Name).SortDirection = columnToSort.SortDirection;
                }
            }
        }

        /// <summary>
        /// Registered under the name CollectionModel, the name of the wrapper below; OnModelChanged
        /// runs on each value change.
        /// </summary>
        public static readonly DependencyProperty JournalReportModelProperty = DependencyProperty.Register(
            "CollectionModel",
            typeof(JournalReportViewModel),
            typeof(JournalReportPresenter),
            new UIPropertyMetadata(null, OnModelChanged));

        public JournalReportViewModel CollectionModel
        {
            get { return (JournalReportViewModel)GetValue(JournalReportModelProperty); }
            set { SetValue(JournalReportModelProperty, value); }
        }

        /// <summary>
        /// Receives events from the centralized event manager.
        /// </summary>
        /// <param name="managerType">The type of the <see cref="T:System.Windows.WeakEventManager"/> calling this method.</param><param name="sender">Object that originated the event.</param><param name="e">Event data.</param>
        /// <returns>
        /// true if the listener handled the event. It is considered an error by the <see cref="T:System.Windows.WeakEventManager"/> handling in WPF to register a listener for an event that the listener does not handle. Regardless, the method should return false if it receives an event that it does not recognize or handle.
        /// </returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Property changes from a column model go to the visibility handling, and any property
            // change from the journal view model re-applies the stored sort. Every call returns
            // true.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                var model = sender as GridColumnModel;
                if (model != null)
                {
                    OnColumnModelOnPropertyChanged(sender, e as PropertyChangedEventArgs);
                }

                if (sender is JournalReportViewModel)
                {
                    // Изменилась коллекция данных - СОРТИРУЕМ!
                    SortCollection();
                }
            }
            return true;
        }
    }
}
