using System.Windows;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
	/// <summary>
	/// Обрезает текст с троеточием и добавляет ToolTip, если текст действительно обрезан.
	/// ToolTip добавляется только если он пустой, в остальных случаях не выполняет никаких действий.
	/// </summary>
	public class ToolTipTextBlock : TextBlock
	{
		public bool IsTrimmed
		{
			get
			{
				return (bool)GetValue(IsTrimmedProperty);
			}
			set
			{
				SetValue(IsTrimmedProperty, value); 
			}
		}

		public static readonly DependencyProperty IsTrimmedProperty =
			DependencyProperty.Register("IsTrimmed", typeof(bool), typeof(ToolTipTextBlock),
			new UIPropertyMetadata(false, OnIsTrimmedChanged));

		public ToolTipTextBlock()
		{
			SizeChanged += (sender, args) =>
			{
				// Trimming is checked only for single-line text; wrapped text leaves IsTrimmed
				// unchanged.
				if (TextWrapping != TextWrapping.NoWrap)
					return;

				// An unbounded measure gives the full text width, and margins are subtracted from
				// it. For example, a desired width of 120 with 5 + 5 margins gives 110, which is
				// more than an ActualWidth of 100, so the text is trimmed.
				Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				var size = DesiredSize.Width - Margin.Left - Margin.Right;
				IsTrimmed = size > ActualWidth;
			};

			TextTrimming = TextTrimming.CharacterEllipsis;
		}

		/// <summary>
		/// Если значение <see cref="IsTrimmed"/> стало True и ToolTip пустой - в <see cref="ToolTipService.ToolTipProperty"/> добавляется текст.
		/// Если значение <see cref="IsTrimmed"/> стало False - ToolTip очищается.
		/// </summary>
		private static void OnIsTrimmedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var textBlock = d as ToolTipTextBlock;

			if ((bool)e.NewValue)
			{
				// An empty local value or one equal to the text is dropped first so that a tooltip
				// from a style survives. The text is used only when no tooltip remains.
				var localToolTip = textBlock.ReadLocalValue(ToolTipService.ToolTipProperty);
				if (localToolTip == null || Equals(localToolTip, textBlock.Text))
					textBlock.ClearValue(ToolTipService.ToolTipProperty);
				
				if ((textBlock.ToolTip == null) || (string.IsNullOrEmpty(textBlock.ToolTip.ToString())))
					textBlock.ToolTip = textBlock.Text;

			}
			else
				textBlock.ToolTip = null;
		}
	}
}
