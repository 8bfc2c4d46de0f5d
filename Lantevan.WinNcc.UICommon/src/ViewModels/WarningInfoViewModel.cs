/*
 * Holds a warning text for the WarningInfoTemplate view and raises a Text change notification on
 * every assignment, even when the value is unchanged.
 */
using Lantevan.WinNcc.UICommon;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class WarningInfoViewModel : ViewModel
    {
        #region Properties

        private string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Notify("Text");
            }
        }
        #endregion

        #region ctor

        public WarningInfoViewModel()
        {
            ViewModelTemplate = "WarningInfoTemplate";
        }

        #endregion
    }
}
