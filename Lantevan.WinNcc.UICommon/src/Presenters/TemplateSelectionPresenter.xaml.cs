using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    using System.Linq;

    /// <summary>
    /// Interaction logic for TemplateSelectionPresenter.xaml
    /// </summary>
    public partial class TemplateSelectionPresenter
    {
        /// <summary>
        /// Свойство TemplateSelectionPresenter.ChooseTemplatesCommand
        /// </summary>
        public static readonly DependencyProperty ChooseTemplatesCommandProperty =
            DependencyProperty.Register("ChooseTemplatesCommand", typeof(ICommand), typeof(TemplateSelectionPresenter));

        /// <summary>
        /// Свойство TemplateSelectionPresenter.DeleteTemplatesCommand
        /// </summary>
        public static readonly DependencyProperty DeleteTemplatesCommandProperty =
            DependencyProperty.Register("DeleteTemplatesCommand", typeof(ICommand), typeof(TemplateSelectionPresenter));

        /// <summary>
        /// Свойство TemplateSelectionPresenter.LabelColumnWidth
        /// </summary>
        public static readonly DependencyProperty LabelColumnWidthProperty =
            DependencyProperty.Register("LabelColumnWidth", typeof(int), typeof(TemplateSelectionPresenter), new UIPropertyMetadata(DefaultLabelColumnWidth));

        /// <summary>
        /// Свойство TemplateSelectionPresenter.MoveDownCommand
        /// </summary>
        public static readonly DependencyProperty MoveDownCommandProperty =
            DependencyProperty.Register("MoveDownCommand", typeof(ICommand), typeof(TemplateSelectionPresenter));

        /// <summary>
        /// Свойство TemplateSelectionPresenter.MoveUpCommand
        /// </summary>
        public static readonly DependencyProperty MoveUpCommandProperty =
            DependencyProperty.Register("MoveUpCommand", typeof(ICommand), typeof(TemplateSelectionPresenter));

        /// <summary>
        /// Used as the LabelColumnWidth metadata default, so the label column is 90 wide until a
        /// value is set or bound.
        /// </summary>
        private const int DefaultLabelColumnWidth = 90;

        /// <summary>
        /// Initializes a new instance of the TemplateSelectionPresenter class
        /// </summary>
        public TemplateSelectionPresenter()
        {
            // Must run before the control is used. It builds the ListBox and attaches
            // OnSelectionChanged.
            InitializeComponent();
        }

        /// <summary>
        /// Команда, которая будет вызвана при нажатии кнопки выбора шаблонов
        /// </summary>
        public ICommand ChooseTemplatesCommand
        {
            get
            {
                // Returns null until a command is set or bound. The control registers no default
                // for any of its command properties.
                return (ICommand)GetValue(ChooseTemplatesCommandProperty);
            }

            set
            {
                SetValue(ChooseTemplatesCommandProperty, value);
            }
        }

        /// <summary>
        /// Команда, которая будет вызвана при нажатии кнопки удаления выбранных шаблонов
        /// </summary>
        public ICommand DeleteTemplatesCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteTemplatesCommandProperty);
            }

            set
            {
                SetValue(DeleteTemplatesCommandProperty, value);
            }
        }

        /// <summary>
        /// Ширина колонки с названиями шаблонов
        /// </summary>
        public int LabelColumnWidth
        {
            get
            {
                // The cast is safe because the property is registered as int with an int default,
                // so the value is never null.
                return (int)GetValue(LabelColumnWidthProperty);
            }

            set
            {
                SetValue(LabelColumnWidthProperty, value);
            }
        }

        /// <summary>
        /// Команда, которая будет вызвана при нажатии кнопки перемещения элемента на одну позицию ниже
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                return (ICommand)GetValue(MoveDownCommandProperty);
            }

            set
            {
                SetValue(MoveDownCommandProperty, value);
            }
        }

        /// <summary>
        /// Команда, которая будет вызвана при нажатии кнопки перемещения элемента на одну позицию выше
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                return (ICommand)GetValue(MoveUpCommandProperty);
            }

            set
            {
                SetValue(MoveUpCommandProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the ListBox selection onto each item's IsSelected, so code holding the items can
        /// see the selection without a reference to this control. Only items implementing
        /// IViewModel are touched; other items are skipped.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With single-item selection, moving from one item to another raises one event listing
            // the new item as added and the old one as removed.
            foreach (var viewModel in e.AddedItems.OfType<IViewModel>())
            {
                viewModel.IsSelected = true;
            }

            // Removed items are cleared after added ones. An item that appears in both lists of
            // one event therefore ends up not selected.
            foreach (var viewModel in e.RemovedItems.OfType<IViewModel>())
            {
                viewModel.IsSelected = false;
            }
        }
    }
}
