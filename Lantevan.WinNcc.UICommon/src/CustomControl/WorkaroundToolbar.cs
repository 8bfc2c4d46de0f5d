/*
 * Each time the toolbar's template is applied, queues an InvalidateMeasure at background priority
 * so layout is measured again once the dispatcher is idle.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    public class WorkaroundToolbar : ToolBar
    {
        private delegate void ValidateMeasureJob();

        public override void OnApplyTemplate()
        {
            this.Dispatcher.BeginInvoke(new ValidateMeasureJob(this.InvalidateMeasure), DispatcherPriority.Background);
            base.OnApplyTemplate();
        }
    }
}
