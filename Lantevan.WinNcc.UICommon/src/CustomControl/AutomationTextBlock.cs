using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
	/// <summary>
	/// Т.к. автотест не видит дочерние элементы, которые находятся под родительским элемен-
	/// том, если он обладает свойством ToolTip, приходится менять метод создания <see cref="AutomationPeer"/>.
	/// Проходим по дочерним элементам, перехватываем класс <see cref="TextBlockAutomationPeer"/> и в свойстве
	/// IsControlElementCore перегружаем метод базового класса, с тем чтобы всегда возвращал True.
	/// </summary>
	public class AutomationTextBlock : ToolTipTextBlock
	{
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return new ModifiedTextBlockAutomationPeer(this);
		}

		private class ModifiedTextBlockAutomationPeer : TextBlockAutomationPeer
		{
			public ModifiedTextBlockAutomationPeer(TextBlock textBlock) : base(textBlock)
			{
			}

			/// <summary>
			/// Always counting as a control element keeps the block visible to UI Automation when
			/// it sits under a parent with a ToolTip.
			/// </summary>
			protected override bool IsControlElementCore()
			{
				return true;
			}
		}

	}
}
