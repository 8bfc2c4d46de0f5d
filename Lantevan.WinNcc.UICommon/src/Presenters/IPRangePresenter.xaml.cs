/*
 * Dialog page that refreshes its main IP address box from its binding source whenever the page
 * becomes visible.
 */
using System.Windows;
using System.Windows.Data;



namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class IPRangePresenter : DialogPage
    {
        public IPRangePresenter()
        {
            InitializeComponent();
            IsVisibleChanged += (_, __) =>
            {
                if (IsVisible)
                {
                    // Forces the box to re-read its bound Value, so changes made to the source
                    // while the page was hidden appear.
                    BindingOperations.GetBindingExpression(boxMain, CustomControl.IPAddressControl.ValueProperty).UpdateTarget();
                }
            };
        }
    }
}
