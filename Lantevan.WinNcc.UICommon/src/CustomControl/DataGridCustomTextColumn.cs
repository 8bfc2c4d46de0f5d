using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
	/// <summary>
	/// Класс переписан для того, чтобы заменить в методе GenerateElement создаваемый контрол на наследника от TextBlock,
	/// отображающего текст.
	/// Класс наследуется от DataGridTextColumn - столбцы такого типа отображают текст,
	/// но всё равно, требуется переписать метод PrepareCellForEdit.
	/// </summary>
	public class DataGridCustomTextColumn : DataGridTextColumn
	{
		/// <summary>
		/// Same as DataGridTextColumn, but the cell shows an AutomationTextBlock, so it gets
		/// ellipsis trimming, a tooltip and automation visibility. The editing element is
		/// inherited.
		/// </summary>
		protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
		{
			var textBlock = new AutomationTextBlock();
			SyncProperties(textBlock);
			// In display mode only ElementStyle is used; defaultToElementStyle matters only when
			// editing.
			var style = PickStyle(isEditing: false, defaultToElementStyle: false);

			if (style != null)
				textBlock.Style = style;

			// Without a column binding, any earlier binding on Text is removed.
			ApplyBinding(textBlock, TextBlock.TextProperty);
			return textBlock;
		}

		/// <summary>
		/// Copies dependency properties from the column to the target object
		/// </summary>
		private static void SyncColumnProperty(DependencyObject column,
			DependencyObject content, DependencyProperty contentProperty, DependencyProperty columnProperty)
		{
			// Only values set on the column are copied. A default value clears the cell's local
			// value, so inherited or styled values apply.
			if (DependencyPropertyHelper.GetValueSource(column, columnProperty).BaseValueSource == BaseValueSource.Default)
				content.ClearValue(contentProperty);
			else
				content.SetValue(contentProperty, column.GetValue(columnProperty));
		}

		/// <summary>
		/// Copies the binding from the column into the given property
		/// </summary>
		private void ApplyBinding(DependencyObject target, DependencyProperty property)
		{
			var binding = Binding;

			if (binding != null)
				BindingOperations.SetBinding(target, property, binding);
			else
				BindingOperations.ClearBinding(target, property);
		}

		private Style PickStyle(bool isEditing, bool defaultToElementStyle)
		{
			var style = isEditing ? EditingElementStyle : ElementStyle;

			if (isEditing)
				if (defaultToElementStyle && style == null)
					style = ElementStyle;

			return style;
		}

		private void SyncProperties(FrameworkElement e)
		{
			// Font values go to TextElement attached properties, which TextBlock shares.
			SyncColumnProperty(this, e, TextElement.FontFamilyProperty, FontFamilyProperty);
			SyncColumnProperty(this, e, TextElement.FontSizeProperty, FontSizeProperty);
			SyncColumnProperty(this, e, TextElement.FontStyleProperty, FontStyleProperty);
			SyncColumnProperty(this, e, TextElement.FontWeightProperty, FontWeightProperty);
			SyncColumnProperty(this, e, ForegroundProperty, ForegroundProperty);
		}
	}
}
