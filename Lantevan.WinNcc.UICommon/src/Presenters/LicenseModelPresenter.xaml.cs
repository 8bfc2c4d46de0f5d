using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.TemplateSelectors;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.License;

namespace Lantevan.WinNcc.UICommon.Presenters
{
	/// <summary>
	/// Логика взаимодействия для LicenseModelPresenter.xaml
	/// </summary>
	public partial class LicenseModelPresenter : DialogPage, IWeakEventListener
	{
		/// <summary>
		/// Текст, который указывается в случае, если в грид не приходят данные
		/// </summary>
		public static readonly DependencyProperty OverlayTextProperty = DependencyProperty.Register("OverlayText", typeof(string), typeof(LicenseModelPresenter),
			new UIPropertyMetadata(Properties.Resources.LicencesNotFound));

		/// <summary>
		/// Отображение фильтра (по умолчанию отображается)
		/// </summary>
		public static readonly DependencyProperty ShowFilterProperty = DependencyProperty.Register("ShowFilter", typeof(bool), typeof(LicenseModelPresenter), new PropertyMetadata(true));

		/// <summary>
		/// Конструктор класса
		/// </summary>
		public LicenseModelPresenter()
		{
			InitializeComponent();
			// Each show or hide copies the grid's current column widths and order into the column
			// models before the view model learns the new visibility, so a later rebuild restores
			// the user's layout.
			IsVisibleChanged += (sender, e) =>
			{
				if (this.DataContext != null)
				{
					var baseLicenseInformationViewModel = this.DataContext as BaseLicenseInformationViewModel;
					TransferChangesToColumnModels(this);
					baseLicenseInformationViewModel.IsVisible = this.IsVisible;
				}
			};
			grid.BeginningEdit += OnBeginningEdit;
		}

		/// <summary>
		/// Коллекция колонок, выводимых в грид
		/// </summary>
		public ColumnModelCollection Columns
		{
			get
			{
				var viewModel = this.DataContext as BaseLicenseInformationViewModel;
				return viewModel.Columns;
			}
		}

		/// <summary>
		/// Текст, который указывается в случае, если в грид не приходят данные
		/// </summary>
		public string OverlayText
		{
			get { return (string)GetValue(OverlayTextProperty); }
			set { SetValue(OverlayTextProperty, value); }
		}

		/// <summary>
		/// Отображение фильтра (по умолчанию отображается)
		/// </summary>
		public bool ShowFilter
		{
			get { return (bool)GetValue(ShowFilterProperty); }
			set { SetValue(ShowFilterProperty, value); }
		}

		/// <summary>
		/// Метод вызывается, когда происходит событие
		/// </summary>
		/// <param name="managerType">Тип события</param>
		/// <param name="sender">Объект, направивший событие</param>
		/// <param name="e">Объект, содержащий аргументы события</param>
		public bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
		{
			if (managerType == typeof(PropertyChangedEventManager) && sender is GridColumnModel)
			{
				OnColumnModelOnPropertyChanged(sender, e as PropertyChangedEventArgs);
			}

			// Returns true for every event, including the ones it ignores.
			return true;
		}

		/// <summary>
		/// Отправляет информацию о ширине колонок и порядке их отображения из грида в ViewModel
		/// </summary>
		/// <param name="presenter">Вид лицензии</param>
		private static void TransferChangesToColumnModels(LicenseModelPresenter presenter)
		{
			// Only columns whose header is a GridColumnModel carry their layout back to a model.
			// The others are skipped.
			foreach (var col in presenter.grid.Columns.Where(header => header.Header != null))
			{
				var columnModel = col.Header as GridColumnModel;
				if (columnModel != null)
				{
					columnModel.Width = col.Width;
					columnModel.DisplayIndex = col.DisplayIndex;
				}
			}
		}

		/// <summary>
		/// Добавить колонку в список
		/// </summary>
		/// <param name="col">колонка</param>
		private void AddColumnToList(DataGridColumn col)
		{
			var columnData = col.Header as GridColumnModel;
			if (columnData != null)
			{
				// Inserting at DisplayIndex only works because BuildColumnList adds columns in
				// ascending, gap-free index order. Each index then equals the number of columns
				// already in the grid.
				grid.Columns.Insert(columnData.DisplayIndex, col);
			}
		}

		/// <summary>
		/// Назначает колонке шаблоны ячейки и заголовка
		/// </summary>
		private void ApplyTemplateToColumn(DataGridTemplateColumn column)
		{
			var columnData = column.Header as GridColumnModel;
			if (columnData == null)
			{
				return;
			}

			if (!string.IsNullOrEmpty(columnData.HeaderTemplate))
			{
				// An unknown resource key gives null, so the column is left with no header
				// template.
				column.HeaderTemplate = Application.Current.TryFindResource(columnData.HeaderTemplate) as DataTemplate;
			}

			// Both selectors get the column model, so cell templates are chosen per column.
			column.CellTemplateSelector = new LicenseCellDataTemplateSelector(columnData);
			column.CellEditingTemplateSelector = new LicenseCellEditingDataTemplateSelector(columnData);
		}

		/// <summary>
		/// Строит список колонок для DataGrid
		/// </summary>
		private void BuildColumnList()
		{
			// Clearing first means a repeated Loaded rebuilds the columns from the models instead
			// of appending duplicates.
			grid.Columns.Clear();
			List<GridColumnModel> columns = Columns.OrderBy(col => col.DisplayIndex).ToList();

			foreach (var column in columns)
			{
				// Renumbers the stored indices to 0..n-1 in sorted order. For example, stored 2,
				// 5, 9 become 0, 1, 2, which keeps the Insert in AddColumnToList in range.
				column.DisplayIndex = columns.IndexOf(column);
				AddColumnToList(CreateDataGridColumnFromColumnModel(column));
				// The weak listener keeps the column models from holding the presenter alive. The
				// empty property name subscribes to every change, and ReceiveWeakEvent narrows
				// this to IsVisible.
				PropertyChangedEventManager.AddListener(column, this, string.Empty);
			}
			// Runs after all columns exist, because the frozen count is taken from the models.
			SetFrozenColumns();
		}

		/// <summary>
		/// Создает колонку на основе ColumnModel
		/// </summary>
		/// <param name="model">UI модель представления колонки</param>
		private DataGridColumn CreateDataGridColumnFromColumnModel(GridColumnModel model)
		{
			var column = new DataGridTemplateColumn
			{
				Header = model,
				IsReadOnly = !model.IsEditable,
				Width = model.Width,
				Visibility = model.IsVisible ? Visibility.Visible : Visibility.Collapsed
			};

			ApplyTemplateToColumn(column);

			return column;
		}

		/// <summary>
		/// Обработчик события DataContextChanged формы
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие</param>
		/// <param name="e">Данные события</param>
		private void LicenseModelPresenter_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.OldValue == e.NewValue)
			{
				return;
			}

			var oldModel = e.OldValue as BaseLicenseInformationViewModel;
			if (oldModel != null)
			{
				oldModel.IsVisible = false;
			}

			// Saves the layout built for the previous context into its column models before the
			// new view model is set up.
			TransferChangesToColumnModels(this);

			var newModel = e.NewValue as BaseLicenseInformationViewModel;

			if (newModel != null)
			{
				// The new model is reinitialised before it is marked visible.
				newModel.ReInitializeContext();
				newModel.IsVisible = true;
			}
		}

		/// <summary>
		/// Обработчик события Loaded формы
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие</param>
		/// <param name="e">Данные события</param>
		private void LicenseModelPresenter_OnLoaded(object sender, RoutedEventArgs e)
		{
			BuildColumnList();
		}

		/// <summary>
		/// Обработчик события начала редактирования ячейки
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие</param>
		/// <param name="e">Данные события</param>
		private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			var datagrid = sender as DataGrid;
            var columnModel = e.Column.Header as GridColumnModel;
            var customLicenseProperty = e.Row.Item as CustomLicenseProperty;
            // Editable cells in the row that is the CA availability row itself never enter edit
            // mode.
            if (customLicenseProperty != null && columnModel != null && columnModel.IsEditable && customLicenseProperty.IsCAAvailability)
            {
                e.Cancel = true;
            }

			var caAvailability = datagrid.Items.OfType<CustomLicenseProperty>().FirstOrDefault(x => x.IsCAAvailability);
			// In Features rows, a column whose value in the CA availability row has the string
			// form "0" cannot be edited.
			if (caAvailability != null && customLicenseProperty != null && caAvailability.Members[columnModel.Name].ToString() == "0" && customLicenseProperty.Category == LicenseCategory.ParametersAdditionRoles)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Обрабатывает собыитие на изменение статуса видимости колонки во ViewModel
		/// </summary>
		/// <param name="model">Представление колонки</param>
		private void OnCollectionChanged(GridColumnModel model)
		{
			var col = grid.Columns.Where(column => ((GridColumnModel)column.Header).Id == model.Id).FirstOrDefault();
			if (col != null)
			{
				var colIndex = grid.Columns.IndexOf(col);
				// Only the visibility changes. The column stays in the grid, so its width and
				// position survive being hidden.
				grid.Columns[colIndex].Visibility = model.IsVisible ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void OnColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
		{
			var columnHeader = e.Column.Header as GridColumnModel;
			if (columnHeader != null)
			{
				// Keeps the model order in step with drag reordering, so the next rebuild restores
				// it.
				columnHeader.DisplayIndex = e.Column.DisplayIndex;
			}
		}

		/// <summary>
		/// Метод обработки события PropertyChanged
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие</param>
		/// <param name="args">Данные события</param>
		private void OnColumnModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "IsVisible")
			{
				var model = sender as GridColumnModel;
				OnCollectionChanged(model);
			}
		}

		/// <summary>
		/// Выделение ячейки и строки при первом нажатии левой кнопки мыши на содержимое ячейки
		/// </summary>
		/// <param name="sender">Объект, сгенерировавший событие</param>
		/// <param name="e">Данные события</param>
		private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var cell = sender as DataGridCell;
			if (cell != null)
			{
				// Read-only cells and cells already editing keep the grid's default click
				// handling.
				if (!cell.IsEditing && !cell.IsReadOnly)
				{
					if (!cell.IsFocused)
					{
						cell.Focus();
					}

					var row = VisualHelper.FindVisualParent<DataGridRow>(cell);
					if (row != null)
					{
						// Clears the selection so that, after the first click, only the clicked
						// cell's row is selected.
						grid.UnselectAll();
						row.IsSelected = true;
					}
				}
			}
		}

		/// <summary>
		/// Устанавливает свойство "Замороженные"(неподвижные)
		/// </summary>
		private void SetFrozenColumns()
		{
			var viewModel = this.DataContext as BaseLicenseInformationViewModel;

			if (viewModel == null)
			{
				return;
			}

			// When freezing is not allowed, FrozenColumnCount is left as it is.
			if (viewModel.CanBeFrozen)
			{
				// Counts frozen visible models, not their positions. For example, 2 such models
				// out of 6 freeze the first 2 grid columns.
				grid.FrozenColumnCount = this.Columns.Count(column => column.IsFrozen && column.IsVisible);
			}
		}
	}
}
