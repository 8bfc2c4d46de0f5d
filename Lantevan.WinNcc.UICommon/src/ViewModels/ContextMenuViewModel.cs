/*
 * Wraps one command in a model context so a view model can expose it.
 */
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	public class ContextMenuViewModel : BaseViewModel<ICommand>
	{
	  public ContextMenuViewModel(ICommand command) : base(new ModelContextBase<ICommand>(command))
	  {
	    
	  }
	}
}
