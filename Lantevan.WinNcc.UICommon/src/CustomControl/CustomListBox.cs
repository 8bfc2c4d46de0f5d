using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
/// <summary>
/// Подкласс элемента listbox позволяющий переключать визуальные элементы 
/// в элементе списка в зависимости от значения свойства IsSelected.
/// </summary>
namespace Lantevan.WinNcc.UICommon.CustomControl
{
    public class CustomListBox : ListBox
    {
        //Свойство для определения цвета заднего фона для элементов в
        // обычном режиме, когда IsSelected устанавливается в False.
        public static readonly DependencyProperty ItemBackgroundProperty = 
            DependencyProperty.Register(
                "ItemBackground",
                typeof(Brush),
                typeof(CustomListBox),
                    new UIPropertyMetadata(
                        new SolidColorBrush(Colors.Transparent)));

        //Высота сроки списка.
        public static readonly DependencyProperty ItemHeightProperty = 
            DependencyProperty.Register(
                "ItemHeight",
                typeof(double),
                typeof(CustomListBox),
                new UIPropertyMetadata(41.0));

        public static readonly DependencyProperty ListItemTemplateProperty=
            DependencyProperty.Register(
                "ListItemTemplate",
                typeof(DataTemplate),
                typeof(CustomListBox),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        //Свойство для определения высоты панели
        public static readonly DependencyProperty PanelHeightProperty =
            DependencyProperty.Register(
                "PanelHeight",
                typeof(double),
                typeof(CustomListBox),
                new UIPropertyMetadata(41.0, PanelHeightChanged));

        //Свойство для выбора элемента шаблона для позиции в 
        // работающем режиме.
        public static readonly DependencyProperty ToolboxItemTemplateProperty =
            DependencyProperty.Register(
                "ToolboxItemTemplate",
                typeof(DataTemplate),
                typeof(CustomListBox),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender));

        //Свойстов для определения сколько элементов будет видимо на панели.
        public static readonly DependencyProperty VisibleItemsProperty =
            DependencyProperty.Register(
                "VisibleItems",
                typeof(int),
                typeof(CustomListBox),
                new FrameworkPropertyMetadata(
                    0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                        FrameworkPropertyMetadataOptions.AffectsArrange |
                        FrameworkPropertyMetadataOptions.AffectsRender,
                    OnVisibleItemsChanged,
                    OnVisibleItemsCoerce));

        static CustomListBox()
        {

            // переопределяет метаданные свойства свойства DefaultStyleKeyProperty..
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomListBox), new FrameworkPropertyMetadata(typeof(CustomListBox)));
        }

        // Устанавливает основной цвет фона для элементов.
        public Brush ItemBackground
        {
            get { return (Brush)GetValue(ItemBackgroundProperty); }
            set { SetValue(ItemBackgroundProperty, value); }
        }

        //Устанавливает высоту элемента.
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        //Получает и устанавливает значение шаблона элемента.
        public DataTemplate ListItemTemplate
        {
            get { return (DataTemplate)GetValue(ListItemTemplateProperty); }
            set { SetValue(ListItemTemplateProperty, value); }
        }

        // устанавливает высоту панели под списком.
        //Панель содержит элементы видимости интеракции с пользователем.
        public double PanelHeight
        {
            get { return (double)GetValue(PanelHeightProperty); }
            set { SetValue(PanelHeightProperty, value); }
        }

        //Получает и устанавливает значение шаблона элемента для
        // режима просмотров списков (Activated).
        public DataTemplate ToolboxItemTemplate
        {
            get { return (DataTemplate)GetValue(ToolboxItemTemplateProperty); }
            set { SetValue(ToolboxItemTemplateProperty, value); }
        }

        //Устанавливает и получает интерактивные элементы 
        //видимые на панели.
        public int VisibleItems
        {
            get { return (int)GetValue(VisibleItemsProperty); }
            set { SetValue(VisibleItemsProperty, value); }
        }

        /// <summary>
        /// Метод для поддержки изменений.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Only height changes trigger work, since item height and panel height drive the
            // control's layout.
            if (sizeInfo.HeightChanged)
            {
                // Обновляет элементы списка, когда высота изменится,
                // так как перекомпоновка списка может не происходить
                // и UI не обновляется.
                this.Items.Refresh();

                // Регулирует размеры контроля после каждого размера.
                SetControlDimensions();
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        // устанавливает выбранный элемент
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Делает контрольный список выбора работоспособным.
            if ((SelectedItem == null) && (e.RemovedItems.Count > 0))
                SelectedItem = e.RemovedItems[0];

            base.OnSelectionChanged(e);
        }

        private static void OnVisibleItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Не делает ничего, если элемент не будет установлен.
            if (e.NewValue != e.OldValue)
            {
                // Устанавливает новый размер элемента.
                CustomListBox ctl = d as CustomListBox;
                // Assumes d is always a CustomListBox; the property is registered only on this
                // type.
                ctl.SetControlDimensions();
            }
        }

        private static object OnVisibleItemsCoerce(DependencyObject d, object basevalue)
        {

            // не допускает значения < 0.
            if ((int)basevalue < 0) return 0;

            return basevalue;
        }

        private static void PanelHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // Устанавливает минимальную высоту выше,
            // чем PanelHeight для 2 фиксированных пикселей (рамка списка).
            if ((double)e.NewValue > 0) (d as CustomListBox).MinHeight = (double)e.NewValue + 4;
        }

        private void SetControlDimensions()
        {

            // устанавливает MaxHeight, если количество элементов и VisibleItems равны,
            // иначе устанавливает фиксированную высоту.
            if ((Items.Count == VisibleItems) && (PanelHeight != 0))
            {
                MaxHeight = (VisibleItems * ItemHeight) + PanelHeight;
            }

            // For example, 3 visible items × 41 + panel 41 gives 164.
            double height = VisibleItems * ItemHeight + PanelHeight;

            // The explicit Height overrides any size set from outside on each height or
            // VisibleItems change.
            Height = height;

            // Устанавливает минимальную высоту равной PanelHeight.
            MinHeight = PanelHeight;

            // Делает рамку резкой.
            InvalidateVisual();
        }
    }
}
