/*
 * Drives a search box that filters a ColumnModelCollection, and pushes typed text into the
 * collection only after input pauses. Each Filter assignment restarts a DispatcherTimer. When the
 * timer fires, the text is copied to the collection's Filter and the timer stops. A weak
 * PropertyChanged subscription to the collection's FilterOverlayText lets the OverflowText binding
 * refresh.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class FilterViewModel : BaseViewModel<ColumnModelCollection>
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();

        private string filter = string.Empty;

        public FilterViewModel(ColumnModelCollection collection)
            : base(new ModelContextBase<ColumnModelCollection>(collection))
        {
            ViewModelTemplate = "CommonSearchBoxTemplate";

            // This goes through the setter, so the timer starts here and writes the same value
            // back to the collection 300 ms later.
            Filter = Context.Value.Filter;

            timer.Interval = TimeSpan.FromMilliseconds(300);

            timer.IsEnabled = false;

            timer.Tick += (_, __) =>
            {
                Context.Value.Filter = Filter;
                // Stopping inside the handler makes each pause produce one push instead of a
                // repeat on every interval.
                timer.IsEnabled = false;
            };

            PropertyChangedEventManager.AddListener(collection, this, "FilterOverlayText");
        }

        public string Filter
        {
            get { return filter; }

            set
            {
                filter = value;

                // Disabling before enabling restarts the countdown, so each keystroke delays the
                // push. Typing "a", "ab" and "abc" within 300 ms sends only "abc".
                timer.IsEnabled = false;
                timer.IsEnabled = true;

                Notify("Filter");
            }
        }

        public TimeSpan Interval
        {
            get { return timer.Interval; }

            set { timer.Interval = value; }
        }

        public string OverflowText
        {
            get { return Context.Value.FilterOverlayText; }
            set { Context.Value.FilterOverlayText = value; }
        }

        // Вью модель и модель создаются без кеша, поэтому колекция колонок будет пересоздаваться на каждом действии пользователя
        // данная подписка позволяет обновлять оповещения из вью модели при изменении в коллекции колонок
        public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof (PropertyChangedEventManager) &&
                sender is ColumnModelCollection && e is PropertyChangedEventArgs)
            {
                Notify(() => OverflowText);
            }

            return true;
        }
    }
}
