using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Журнал сеанса: список событий SessionLogViewModel.Events.
    /// </summary>
    public partial class SessionLogPresenter : UserControl
    {
        public SessionLogPresenter()
        {
            InitializeComponent();
        }
    }
}
