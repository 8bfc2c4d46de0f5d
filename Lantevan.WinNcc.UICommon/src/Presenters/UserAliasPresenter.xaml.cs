/*
 * Dialog page that labels its accept button "Accept" and, once loaded, focuses the element
 * recorded as focused in mainGrid.
 */
using System.Windows.Input;


namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class UserAliasPresenter : DialogPage
    {
        public UserAliasPresenter()
        {
            InitializeComponent();
            AcceptButtonText = Properties.Resources.Accept;
            Loaded += (_, __) =>
            {
                FocusManager.GetFocusedElement(mainGrid).Focus();
            };
        }
    }
}
