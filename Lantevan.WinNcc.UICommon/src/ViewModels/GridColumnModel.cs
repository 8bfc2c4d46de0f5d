using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Представляет колонку таблицы.
	/// </summary>
	public class GridColumnModel : INotifyPropertyChanged
	{
		/// <summary>
		/// A new Guid is made for each instance and is left out of Equals, so equal columns still
		/// have different Ids.
		/// </summary>
		private readonly string id = Guid.NewGuid().ToString();

		/// <summary>
		/// Происходит при изменении параметров фильтрации колонки.
		/// </summary>
		public event EventHandler<ColumnFilterEventArgs> FilterChanged;

		/// <summary>
		/// Происходит при изменении значений свойств.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, можно ли менять видимость колонки.
		/// </summary>
		public bool CanChangeVisibility
		{
			get
			{
				return canChangeVisibility;
			}
			set
			{
				canChangeVisibility = value;
				Notify(() => CanChangeVisibility);
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, можно ли менять видимость колонки.
		/// </summary>
		private bool canChangeVisibility = true;

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, можно ли задавать фильтр в колонке.
		/// </summary>
		public bool CanFilter { get; set; }

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, требуется ли преобразовать String-значения в колонке к DateTime-представлению.
		/// </summary>
		public bool DateTimeFormatRequired { get; set; }

		/// <summary>
		/// Возвращает или задаёт отображаемый индекс колонки.
		/// </summary>
		public int DisplayIndex
		{
			get
			{
				return displayIndex;
			}
			set
			{
				displayIndex = value;
				// CallerMemberName fills in "DisplayIndex" here.
				Notify();
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение отображаемого индекса колонки.
		/// </summary>
		private int displayIndex;

		/// <summary>
		/// Возвращает или задаёт отображаемое имя колонки.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// Возвращает или задаёт имя шаблона редактора ячейки.
		/// </summary>
		public string EditorTemplate { get; set; }

		/// <summary>
		/// Возвращает или задаёт значение фильтра колонки.
		/// </summary>
		public string Filter
		{
			get
			{
				return filter;
			}
			set
			{
				// Nothing is raised when the value is unchanged. Null differs from the initial
				// empty string, so setting null still counts as a change.
				if (filter != value)
				{
					filter = value;

					if (FilterChanged != null)
					{
						// FilterChanged is raised before PropertyChanged, so filter handlers
						// already see the new value.
						FilterChanged(this, new ColumnFilterEventArgs { Source = this });
					}

					Notify();
				}
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение фильтра колонки.
		/// </summary>
		private string filter = string.Empty;

		/// <summary>
		/// Возвращает или задаёт имя шаблона фильтра колонки.
		/// </summary>
		public string FilterTemplate { get; set; }

		/// <summary>
		/// Возвращает или задаёт имя шаблона заголовка колонки.
		/// </summary>
		public string HeaderTemplate { get; set; }

		/// <summary>
		/// Возвращает уникальный идентификатор колонки.
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// Возвращает значение, определяющее, является ли состояние фильтра активным.
		/// </summary>
		public bool IsFilterEnabled
		{
			get
			{
				return isFilterEnabled;
			}
			set
			{
				// Unlike Filter, this raises both notifications even when the value is the same,
				// and PropertyChanged comes first here.
				isFilterEnabled = value;
				Notify();

				if (FilterChanged != null)
				{
					FilterChanged(this, new ColumnFilterEventArgs { Source = this });
				}
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, является ли состояние фильтра активным.
		/// </summary>
		private bool isFilterEnabled = true;

		/// <summary>
		/// Возвращает значение, определяющее, является ли значение в колонке редактируемым.
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return isEditable;
			}
			set
			{
				isEditable = value;
				Notify(() => IsEditable);
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, является ли значение в колонке редактируемым.
		/// </summary>
		private bool isEditable;

		/// <summary>
		/// Возвращает значение, определяющее, является ли колонка замороженной.
		/// </summary>
		public bool IsFrozen
		{
			get
			{
				return isFrozen;
			}
			set
			{
				isFrozen = value;
				Notify(() => IsFrozen);
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, является ли колонка замороженной.
		/// </summary>
		private bool isFrozen;

		/// <summary>
		/// Возвращает значение, определяющее, была ли изменена ширина колонки.
		/// </summary>
		public bool IsUserWidth { get; private set; }

		/// <summary>
		/// Возвращает или задаёт значение, определяющее, является ли состояние видимости колонки активным.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
				Notify(() => IsVisible);
			}
		}
		private bool isVisible = true;

		/// <summary>
		/// Возвращает или задаёт имя колонки, для которой производится фильтрация данной.
		/// </summary>
		public string MappedColumnName { get; set; }

		/// <summary>
		/// Возвращает или задаёт имя колонки.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Возвращает значение, определяющее, показывать ли колонку в контекстном меню.
		/// </summary>
		public bool ShowInContextMenu { get; set; }

		/// <summary>
		/// Возвращает или задаёт значение, определяющее направление сортировки в колонке.
		/// </summary>
		public ListSortDirection? SortDirection
		{
			get
			{
				return sortDirection;
			}
			set
			{
				sortDirection = value;
				Notify(() => SortDirection);
			}
		}

		/// <summary>
		/// Возвращает или задаёт значение, определяющее направление сортировки в колонке.
		/// </summary>
		private ListSortDirection? sortDirection;

		/// <summary>
		/// Возвращает или задаёт название свойства, которое должно быть использовано при сортировке.
		/// </summary>
		public string SortValuePropertyName { get; set; }

		/// <summary>
		/// Возвращает или задаёт имя шаблона ячейки.
		/// </summary>
		public string TemplateName { get; set; }

		/// <summary>
		/// Возвращает или задаёт ширину колонки.
		/// </summary>
		public DataGridLength Width
		{
			get
			{
				return width;
			}
			set
			{
				// DataGridLength compares both value and unit type, so 100 pixels and 100 star
				// count as different widths.
				if (width != value)
				{
					width = value;
					// This is set on any real change and never cleared, and Equals takes it into
					// account. Assigning the current value, including the default of 100 pixels,
					// leaves it false.
					IsUserWidth = true;
					Notify(() => Width);
				}
			}
		}

		/// <summary>
		/// Возвращает или задаёт ширину колонки.
		/// </summary>
		private DataGridLength width = 100d;

		/// <summary>
		/// Определяет, равен ли текущий экземпляр <see cref="GridColumnModel"/> другому экземпляру того же типа.
		/// </summary>
		/// <returns>
		/// Значение <c>true</c> если текущий объект равен параметру <paramref name="obj"/>, в другом случае — <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// Requiring the exact runtime type means a derived column never equals a base one,
			// even if every compared field matches.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((GridColumnModel)obj);
		}

		/// <summary>
		/// Служит в качестве хэш-функции по умолчанию.
		/// </summary>
		/// <returns>
		/// Хэш-код для текущего объекта.
		/// </returns>
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "We do not override GetHashCode, but simply use <see cref=\"Object.GetHashCode\">it</see>. I think it is a false positive.")]
		public override int GetHashCode()
		{
			// This hashes exactly the fields Equals compares. Because they all have public
			// setters, changing one while the column sits in a hash-based collection moves it to a
			// different bucket. A column with every flag false and every string null hashes to 0,
			// since false hashes to 0 and 0 * 397 ^ 0 stays 0.
			unchecked
			{
				var hashCode = CanFilter.GetHashCode();
				hashCode = (hashCode * 397) ^ DateTimeFormatRequired.GetHashCode();
				hashCode = (hashCode * 397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (EditorTemplate != null ? EditorTemplate.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (FilterTemplate != null ? FilterTemplate.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (HeaderTemplate != null ? HeaderTemplate.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ IsUserWidth.GetHashCode();
				hashCode = (hashCode * 397) ^ (MappedColumnName != null ? MappedColumnName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ ShowInContextMenu.GetHashCode();
				hashCode = (hashCode * 397) ^ (SortValuePropertyName != null ? SortValuePropertyName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (TemplateName != null ? TemplateName.GetHashCode() : 0);
				return hashCode;
			}
		}

		/// <summary>
		/// Устанавливает значения параметров колонки, соответствующие состоянию "Скрыта".
		/// </summary>
		public void SetHiddenState()
		{
			// The column stays in the context menu and can be switched back, which the invisible
			// state does not allow.
			IsVisible = false;
			CanChangeVisibility = true;
			ShowInContextMenu = true;
		}

		/// <summary>
		/// Устанавливает значения параметров колонки, соответствующие состоянию "Не видна".
		/// </summary>
		public void SetInvisibleState()
		{
			// Внимание! Изменён порядок установки параметров!
			IsVisible = false;
			// Each setter takes effect at once, so handlers see the intermediate states.
			// ShowInContextMenu is an auto-property and raises no PropertyChanged; bindings learn
			// of it only through other notifications.
			ShowInContextMenu = false;
			CanChangeVisibility = false;
		}

		/// <summary>
		/// Устанавливает значения параметров колонки, соответствующие состоянию "Видна".
		/// </summary>
		public void SetVisibleState()
		{
			IsVisible = true;
			CanChangeVisibility = true;
			ShowInContextMenu = true;
		}

		/// <summary>
		/// Возвращает представление об объекте типа <see cref="GridColumnModel"/>.
		/// </summary>
		/// <returns>
		/// Отображаемое имя колонки.
		/// </returns>
		public override string ToString()
		{
			// This returns null if DisplayName was never set.
			return DisplayName;
		}

		/// <summary>
		/// Порождает событие <see cref="PropertyChanged"/>.
		/// </summary>
		/// <param name="propertyName">
		/// <para>Имя метода вызывающего процедуру вида, например:</para>
		/// <para><c>Notify()</c>, в таком случае имя свойства будет взято из имени метода вызывающего процедуру;</para>
		/// <para><c>this.Notify("foo")</c>, в таком случае имя свойства будет <c>foo</c>.</para>
		/// </param>
		protected void Notify([CallerMemberName] string propertyName = null)
		{
			// PropertyChanged is null when there are no subscribers, and it is then skipped.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Порождает событие <see cref="PropertyChanged"/>.
		/// </summary>
		/// <typeparam name="T">
		/// Тип возвращаемого свойством значения.
		/// </typeparam>
		/// <param name="propertyExpression">
		/// Выражение, описывающее объект и свойство для которых порождается событие.
		/// </param>
		/// <exception cref="ArgumentException">
		/// Пареметр <paramref name="propertyExpression"/> — корректное выражение, но не выражение вида <c>Obj =&gt; Obj.Property</c>.
		/// </exception>
		protected void Notify<T>(Expression<Func<T>> propertyExpression)
		{
			// Only a plain member access such as () => IsVisible is accepted. Any other body
			// throws ArgumentException with the text of that body. A null expression fails when
			// Body is read.
			var expression = propertyExpression.Body as MemberExpression;

			if (expression == null)
			{
				throw new ArgumentException(propertyExpression.Body.ToString());
			}

			Notify(expression.Member.Name);
		}

		/// <summary>
		/// Equality covers only the fixed settings of a column. Id, visibility, width, order,
		/// sorting, filter and the editable and frozen flags are left out, so two columns with
		/// different state can still compare equal. Add a field here and in GetHashCode together,
		/// or equal columns may get different hashes.
		/// </summary>
		private bool Equals(GridColumnModel other)
		{
			return CanFilter == other.CanFilter && DateTimeFormatRequired == other.DateTimeFormatRequired && string.Equals(DisplayName, other.DisplayName) && string.Equals(EditorTemplate, other.EditorTemplate) && string.Equals(FilterTemplate, other.FilterTemplate) && string.Equals(HeaderTemplate, other.HeaderTemplate) && IsUserWidth == other.IsUserWidth && string.Equals(MappedColumnName, other.MappedColumnName) && string.Equals(Name, other.Name) && ShowInContextMenu == other.ShowInContextMenu && string.Equals(SortValuePropertyName, other.SortValuePropertyName) && string.Equals(TemplateName, other.TemplateName);
		}
	}
}
