namespace Lantevan.WinNcc.WinNcc
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Логика взаимодействия для LeftPaneControl.xaml
    /// </summary>
    public partial class LeftPaneControl
    {
        /// <summary>
        /// Устанавливает или возвращает ширину панели в развернутом состоянии.
        /// </summary>
        public double ExpandedWidth
        {
            // The default is 0, so a pane that never sets this has no expanded width.
            get { return (double) GetValue(ExpandedWidthProperty); }
            set { SetValue(ExpandedWidthProperty, value); }
        }

        /// <summary>
        /// Устанавливает или возвращает информацию о том, развернута ли панель в данный момент.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Устанавливает или возвращает информацию о том, минимизирована ли панель в данный момент.
        /// </summary>
        public bool IsMinimized
        {
            // This flag has no link to IsExpanded. Each keeps its own value, and only this one
            // changes Width.
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        /// <summary>
        /// Устанавливает или возвращает отображаемые в панели объекты.
        /// </summary>
        public IList Items
        {
            // The default is null, so consumers must handle a pane with no list assigned.
            get { return (IList)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// Идентификатор зависимого свойства <see cref="ExpandedWidthProperty"/>.
        /// </summary>
        public static readonly DependencyProperty ExpandedWidthProperty =
            DependencyProperty.Register("ExpandedWidth",
                typeof(double), typeof(LeftPaneControl), new UIPropertyMetadata(0d));

        /// <summary>
        /// Идентификатор зависимого свойства <see cref="IsExpandedProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded",
                typeof(bool), typeof(LeftPaneControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Идентификатор зависимого свойства <see cref="IsMinimizedProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register("IsMinimized",
                typeof(bool), typeof(LeftPaneControl), new UIPropertyMetadata(false, OnIsMinimizedChanged));

        /// <summary>
        /// Minimizing narrows the control to a fixed strip 40 units wide. Clearing the flag
        /// restores the width to ExpandedWidth.
        /// </summary>
        private static void OnIsMinimizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for LeftPaneControl, so d is always this control or
            // a derived one.
            var c = d as LeftPaneControl;
            // The cast is safe because the property is registered as bool with a bool default.
            var isMinimized = (bool) e.NewValue;
            if (isMinimized)
            {
                c.Width = isMinimized ? 40 : c.ExpandedWidth;
            }
            else
            {
                c.Width = c.ExpandedWidth;
            }
        }

        /// <summary>
        /// Идентификатор зависимого свойства <see cref="ItemsProperty"/>.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register("Items",
                typeof(IList), typeof(LeftPaneControl),
                new UIPropertyMetadata(null));


        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LeftPaneControl"/>.
        /// </summary>
        public LeftPaneControl()
        {
            // This loads the XAML and wires the button's Click to BtnExpand_Click.
            InitializeComponent();
        }
        private void BtnExpand_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
